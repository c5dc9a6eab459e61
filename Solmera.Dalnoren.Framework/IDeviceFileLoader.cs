using System.IO;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Reads a device file into a device or a device model.
    /// </summary>
    public interface IDeviceFileLoader
    {
        /// <summary>
        /// Gets the name of the device file for the device.
        /// </summary>
        string GetFileName(FieldDeviceInfo deviceInfo);

        /// <summary>
        /// Loads the file into the device.
        /// </summary>
        bool LoadInfo(StreamReader stream, IFieldDeviceLoad device);

        /// <summary>
        /// Loads the file into the model.
        /// </summary>
        bool Load(StreamReader stream, FieldDeviceModel model);

        /// <summary>
        /// Removes what the loader added to the model.
        /// </summary>
        void Unload(FieldDeviceModel model);
    }
}
