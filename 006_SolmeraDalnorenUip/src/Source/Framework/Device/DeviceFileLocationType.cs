namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Where a device file is read from: the device folder on disk or the UIP assembly's resources.
    /// </summary>
    public enum DeviceFileLocationType
    {
        Internal,
        External
    }
}
