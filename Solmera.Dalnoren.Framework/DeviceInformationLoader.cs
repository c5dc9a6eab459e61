using System;
using System.IO;
using System.Reflection;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Provides the facilities for loading the device information from a given device and set of device files.
    /// </summary>
    public class DeviceInformationLoader
    {
        /// <summary>
        /// Initializes the DeviceInformationLoader object.
        /// </summary>
        /// <param name="deviceFileLoader">
        /// An object that can properly load the parameters for a device from a definition file.
        /// </param>
        public DeviceInformationLoader(IDeviceFileLoader deviceFileLoader)
        {
            DeviceFileLoader = deviceFileLoader;
        }

        /// <summary>
        /// The engine which loads the parameters from the xml file.
        /// </summary>
        protected IDeviceFileLoader DeviceFileLoader { get; }

        /// <summary>
        /// Handles loading the parameterization file for a device.
        /// </summary>
        /// <param name="deviceInformation">The Device Information previously loaded for the device.</param>
        /// <param name="device">The device for which the definitions are to be loaded.</param>
        /// <param name="deviceFilesAssembly">The assembly which holds the embedded resources, which contain the device files.</param>
        /// <returns>A value indicating whether the file load was successful or not.</returns>
        public virtual bool LoadDeviceInfo(FieldDeviceInfo deviceInformation, IFieldDeviceLoad device, Assembly deviceFilesAssembly)
        {
            //
            // The device files are stored in two locations. The external location is given precedence.
            // Try and load the device from the external location first.
            //
            // The file name is constructed as follows: Mfg Id, Dev Type, '_', Dev Rev in HEX
            // Ex: 8000180B_01.xml
            //
            string fileName = deviceInformation.ManufacturerId.ToString("X2") + deviceInformation.DeviceType.ToString("X2") + "_" +
                deviceInformation.DeviceRevision.ToString("X2") + ".xml";

            bool returnValue = false;

            //
            // Keep trying to load the device until both locations are exhausted or the device file
            // is properly loaded.
            //
            returnValue = LoadDeviceInfoFromFile(device.ExternalDeviceLocation + fileName, DeviceFileLoader, DeviceFileLocationType.External, device, deviceFilesAssembly);
            // The internal copy is tried whenever the external attempt returns false. That covers
            // a missing file, an unreadable file and one that fails to parse.
            if (!returnValue)
            {
                returnValue = LoadDeviceInfoFromFile(device.InternalDeviceLocation + fileName, DeviceFileLoader, DeviceFileLocationType.Internal, device, deviceFilesAssembly);
            }

            return returnValue;
        }

        /// <summary>
        /// Handles loading the parameterization file and definitions for the given device.
        /// </summary>
        /// <param name="filePath">The path (including file name) to the file to load.</param>
        /// <param name="fileLoader">The object the will load the parameterizations and relations from the text stream.</param>
        /// <param name="locationType">The file location type (External or Internal).</param>
        /// <param name="device">The device for the transducing DD to load.</param>
        /// <param name="deviceFilesAssembly">The assembly which holds the embedded resources, which contain the device files.</param>
        /// <returns>A value indicating whether the file was successfully loaded and interpretted.</returns>
        protected bool LoadDeviceInfoFromFile(String filePath, IDeviceFileLoader fileLoader, DeviceFileLocationType locationType, IFieldDeviceLoad device, Assembly deviceFilesAssembly)
        {
            StreamReader deviceFile = null;

            bool returnValue = false;
            try
            {
                if (locationType == DeviceFileLocationType.External)
                {
                    // A missing external file is not logged. The method just returns false so the
                    // caller falls back to the internal copy.
                    if (System.IO.File.Exists(filePath))
                    {
                        deviceFile = new StreamReader(filePath);
                    }
                }
                else
                {
                    // GetManifestResourceStream returns null for a missing resource name, and
                    // StreamReader then throws. The catch below turns that into a false return.
                    // The combined path must match the embedded resource name exactly.
                    deviceFile = new StreamReader(deviceFilesAssembly.GetManifestResourceStream(filePath));
                }

                if (deviceFile != null)
                {
                    if (fileLoader.LoadInfo(deviceFile, device))
                    {
                        returnValue = true;
                    }
                    else
                    {
                        // Throwing here sends a failed parse through the same catch as I/O errors,
                        // so it is logged and the method returns false.
                        throw new Exception("Failed to read device info from file");
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception is swallowed here, so callers only ever see false and never the
                // cause.
                Logger.Trace(ex, "Error loading device file: {0}", filePath);
            }
            finally
            {
                // The reader is closed on success, on a failed parse and on an exception alike. It
                // stays null when no external file exists.
                if (deviceFile != null) deviceFile.Close();
            }

            return returnValue;
        }
    }
}
