using System;
using System.IO;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// Finds the device description files of a UIP part in the checkout, for a device's ExternalDeviceLocation.
    /// </summary>
    internal static class TestDeviceFiles
    {
        public static string Folder(string part)
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(folder.FullName, part)))
            {
                folder = folder.Parent;
            }

            return Path.Combine(folder.FullName, part, "DeviceFiles") + Path.DirectorySeparatorChar;
        }
    }
}
