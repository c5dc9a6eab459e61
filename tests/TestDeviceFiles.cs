using System;
using System.IO;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// Finds the device description files of a UIP project in the checkout, for a device's ExternalDeviceLocation.
    /// </summary>
    internal static class TestDeviceFiles
    {
        public static string Folder(string project)
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the output folder to the nearest ancestor that holds the project.
            while (!Directory.Exists(Path.Combine(folder.FullName, project)))
            {
                folder = folder.Parent;
            }

            // Ends with a separator so file names can be appended directly.
            return Path.Combine(folder.FullName, project, "DeviceFiles") + Path.DirectorySeparatorChar;
        }
    }
}
