using System;
using System.Reflection;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Loads device parameters from XML and INI file
    /// </summary>
    public class SolmeraDeviceInformationLoader : DeviceInformationLoader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SolmeraDeviceInformationLoader" /> class.
        /// </summary>
        /// <param name="deviceFileLoader">Device file loader.</param>
        /// <param name="iniFileLoader">Device Ini file loader.</param>
        public SolmeraDeviceInformationLoader(IDeviceFileLoader deviceFileLoader, IDeviceFileLoader iniFileLoader)
            : base(deviceFileLoader)
        {
            IniFileLoader = iniFileLoader;
        }

        /// <summary>
        /// Gets the Device Ini file loader.
        /// </summary>
        protected IDeviceFileLoader IniFileLoader { get; }

        /// <summary>
        /// Loads the device information.
        /// </summary>
        /// <param name="deviceInformation">Device information entry.</param>
        /// <param name="device">Device object.</param>
        /// <param name="deviceFilesAssembly">Assembly with device description XMLs.</param>
        /// <returns>Return 'true' if loading was successful.</returns>
        public override bool LoadDeviceInfo(FieldDeviceInfo deviceInformation, IFieldDeviceLoad device, Assembly deviceFilesAssembly)
        {
            // Only SolmeraFieldDeviceInfo carries the revision fields needed to build both file
            // names. Any other type, or null, throws.
            var solmeraDeviceInformation = deviceInformation as SolmeraFieldDeviceInfo;
            if (solmeraDeviceInformation == null)
            {
                throw new ArgumentException("Passed device information should be SolmeraFieldDeviceInfo class.", "deviceInformation");
            }

            //// Load Frame
            // Search frame file in external location
            // Frame file name has format "DDTT_RR.xml", where DD - Manufacturer ID(Hex value), TT - Device TYpe (Hex value), RR - Device Revision in HEX format.
            var frameFilename = solmeraDeviceInformation.ManufacturerId.ToString("X2") + solmeraDeviceInformation.DeviceType.ToString("X2") + "_" + solmeraDeviceInformation.DeviceRevision.ToString("X2") + ".xml";

            //// Load Ini file
            // Search Ini file in external location
            // Ini file name has format "DDTT_GWS.ini" where DD - Manufacturer ID(Hex value), TT - Device TYpe (Hex value), GWS - Generic Write only software revision, e.g. 4.12.
            var iniFilename = solmeraDeviceInformation.ManufacturerId.ToString("X2") + solmeraDeviceInformation.DeviceType.ToString("X2") + "_" + solmeraDeviceInformation.GswRevision + ".ini";

            // With ManufacturerId 0x1A, DeviceType 0x05 and DeviceRevision 3, the frame file is
            // "1A05_03.xml". X2 gives at least two uppercase hex digits. The INI is tried first,
            // and the frame XML is looked up only if the INI loaded.
            var isIniLoaded = this.TryLoadDeviceInfo(iniFilename, device, this.IniFileLoader, deviceFilesAssembly);
            var isFrameLoaded = false;

            if (isIniLoaded)
            {
                // load frame from xml.
                isFrameLoaded = this.TryLoadDeviceInfo(frameFilename, device, this.DeviceFileLoader, deviceFilesAssembly);
            }

            // Success needs both files. isFrameLoaded stays false whenever the INI failed.
            return isFrameLoaded && isIniLoaded;
        }

        /// <summary>
        /// Tries the device's external location, then its internal one, with the given loader.
        /// Returns false only if both attempts fail.
        /// </summary>
        private bool TryLoadDeviceInfo(string fileName, IFieldDeviceLoad device, IDeviceFileLoader fileLoader, Assembly deviceFilesAssembly)
        {
            // External is tried first, so a file found there wins over the internal copy. The
            // location is joined to the file name without a separator, so it must end with one.
            var loaded = this.LoadDeviceInfoFromFile(device.ExternalDeviceLocation + fileName, fileLoader, DeviceFileLocationType.External, device, deviceFilesAssembly);
            if (!loaded)
            {
                // Search device xml in internal location
                loaded = this.LoadDeviceInfoFromFile(device.InternalDeviceLocation + fileName, fileLoader, DeviceFileLocationType.Internal, device, deviceFilesAssembly);
            }

            return loaded;
        }
    }
}
