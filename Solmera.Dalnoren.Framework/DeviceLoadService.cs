/*
 * Loads device description files into a FieldDeviceModel through pluggable file loaders, which run
 * in the order given to the constructor. Load stores the device information on the model and asks
 * each loader for a file name. It tries that name on disk under the external location first, then
 * as an embedded resource in the supplied assembly. The first loader whose file cannot be read
 * from either place ends the load with false. Errors while opening or reading a file are logged
 * and reported as false, and Unload resets the model before letting every loader undo its part.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;


namespace Solmera.Dalnoren.Framework
{
    public class DeviceLoadService
    {
        public DeviceLoadService(string internalLocation, string externalLocation, params IDeviceFileLoader[] loaders)
        {
            InternalDeviceLocation = internalLocation;
            ExternalDeviceLocation = externalLocation;

            // A null loaders array leaves the service with no loaders, so Load then returns true
            // without reading anything.
            if (loaders != null)
            {
                this.loaders.AddRange(loaders);
            }
        }

        public string InternalDeviceLocation { get; }
        public string ExternalDeviceLocation { get; }

        public bool Load(FieldDeviceInfo deviceInformation, FieldDeviceModel model, Assembly deviceFilesAssembly)
        {
            model.DeviceInformation = deviceInformation;
            foreach (var loader in loaders)
            {
                var deviceInfoName = loader.GetFileName(model.DeviceInformation);
                // Data from loaders that already ran stays in the model when a later loader fails,
                // and the remaining loaders are skipped.
                if (!TryLoadDeviceInfo(deviceInfoName, model, loader, deviceFilesAssembly))
                {
                    return false;
                }
            }

            return true;
        }

        public void Unload(FieldDeviceModel model)
        {
            model.Reset();
            foreach (var loader in loaders)
            {
                loader.Unload(model);
            }
        }

        bool LoadDeviceInfoFromFile(string filePath, IDeviceFileLoader loader, DeviceFileLocationType locationType, FieldDeviceModel model, Assembly deviceFilesAssembly)
        {
            var success = false;
            StreamReader sr = null;

            try
            {
                // A missing external file is not an error here: sr stays null and success stays
                // false, so the caller falls back to the internal resource.
                if (locationType == DeviceFileLocationType.External)
                {
                    if (File.Exists(filePath))
                    {
                        sr = new StreamReader(filePath);
                    }
                }
                else
                {
                    // If no resource has this name, the null stream makes the StreamReader
                    // constructor throw, and the catch below logs it and returns false.
                    sr = new StreamReader(deviceFilesAssembly.GetManifestResourceStream(filePath));
                }

                if (sr != null)
                {
                    if (!loader.Load(sr, model))
                    {
                        throw new Exception("Failed to read device info from file");
                    }

                    success = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, "Error loading device file: {0}", filePath);
            }
            finally
            {
                sr?.Close();
            }

            return success;
        }

        bool TryLoadDeviceInfo(string fileName, FieldDeviceModel model, IDeviceFileLoader fileLoader, Assembly deviceFilesAssembly)
        {
            // Paths are joined by plain concatenation, so each location must already end with its
            // separator; for example "dev/" plus "a.xml" gives "dev/a.xml".
            var success = LoadDeviceInfoFromFile(ExternalDeviceLocation + fileName, fileLoader, DeviceFileLocationType.External, model, deviceFilesAssembly);

            if (!success)
            {
                success = LoadDeviceInfoFromFile(InternalDeviceLocation + fileName, fileLoader, DeviceFileLocationType.Internal, model, deviceFilesAssembly);
            }

            return success;
        }

        readonly List<IDeviceFileLoader> loaders = new List<IDeviceFileLoader>();
    }
}
