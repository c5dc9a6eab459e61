/*
 * Lets a request render itself as a command's data bytes.
 */
namespace Solmera.Dalnoren.Fieldbus
{
    public interface IMessageDataRequest
    {
        byte[] ToCommandDataBytes();
    }
}
