/*
 * Concrete loader that adds no members, so all its behavior comes from DeviceXmlFileLoaderBase.
 */
namespace Solmera.Dalnoren.Framework
{
    public class GenericXmlFileLoader : DeviceXmlFileLoaderBase
    {
    }
}
