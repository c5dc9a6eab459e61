namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Asks the host to close the UIP.
    /// </summary>
    public delegate void CloseUipHandler();
}
