/*
 * Immutable pairing of a device unit parameter with its presentation unit parameter, which dynamic
 * unit mappings look up by unit type.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class UnitParameterPair
    {
        public UnitParameterPair(IParameter deviceUnit, IParameter presentationUnit)
        {
            DeviceUnit = deviceUnit;
            PresentationUnit = presentationUnit;
        }

        public IParameter DeviceUnit { get; }
        public IParameter PresentationUnit { get; }
    }
}
