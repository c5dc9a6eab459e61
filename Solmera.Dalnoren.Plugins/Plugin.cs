/*
 * Finds and hosts a UI plugin assembly for a selected .rmbak or .rmdb file. GetAssemblyPath picks
 * a reader by file extension. Each reader gets a device type and a protocol type from the file and
 * builds the name "deviceName.protocolName.dll". That name is then matched as a suffix against the
 * files in the plugin directory. GetUI creates a PluginAdapter inside a given app domain and hands
 * it the DomainContainer first, so that close requests from the plugin can reach the caller. The
 * plugin's contract then comes back to this side as a FrameworkElement.
 */
namespace Solmera.Dalnoren.Plugins
{
    using System;
    using System.AddIn;
    using System.AddIn.Pipeline;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using Solmera.Dalnoren.Framework;



    /// <summary>
    /// Provides methods which allow using the dll plugin.
    /// </summary>
    public class Plugin
    {

        /// <summary>
        /// Loads the plugin assembly in the given app domain and returns its ui element.
        /// </summary>
        /// <param name="container">The container used to pass close requests back.</param>
        /// <param name="assemblyPath">The plugin assembly's path.</param>
        /// <param name="filePath">The selected file's path.</param>
        /// <param name="domain">The appDomain to load this plugin in</param>
        /// <returns>The found ui.</returns>
        public static FrameworkElement GetUI(DomainContainer container, string assemblyPath, string filePath, AppDomain domain)
        {
            // CreateInstanceAndUnwrap builds the adapter inside the target domain and returns a
            // proxy to it, so the plugin assembly is loaded there and not in the caller's domain.
            PluginAdapter pAdapter = (PluginAdapter)domain.CreateInstanceAndUnwrap(typeof(PluginAdapter).Assembly.FullName, typeof(PluginAdapter).FullName);
            // This must come before GetUI, because the plugin's close handler forwards to this
            // container; since the container is MarshalByRefObject, the event is raised back in
            // the caller's domain.
            pAdapter.SetContainer(container);
            // The adapter sends the UI across the domain boundary as an INativeHandleContract, and
            // this call rebuilds it as a FrameworkElement on this side.
            return FrameworkElementAdapters.ContractToViewAdapter(pAdapter.GetUI(assemblyPath,filePath));
        }

        /// <summary>
        /// Returns null if the extension is neither .rmbak nor .rmdb, if no name can be derived, or
        /// if no file in the directory matches.
        /// </summary>
        public static string GetAssemblyPath(string filePath, string pluginDirectory)
        {
            string dllNameToSearch = null;
            // The extension is compared after ToUpper, so "data.RmBak" takes this branch as well.
            if (filePath.ToUpper().EndsWith(".RMBAK")) //the plugin is meant to relate to a backup file
            {
                dllNameToSearch = GetAssemblyNameForBackupFile(filePath);
            }
            else if (filePath.ToUpper().EndsWith(".RMDB")) //the plugin is meant to relate to a database file
            {
                dllNameToSearch = GetAssemblyNameForDatabaseFile(filePath);
            }

            if (!string.IsNullOrEmpty(dllNameToSearch))
            {
                return SearchFileBySuffix(pluginDirectory, dllNameToSearch);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first path, in the order Directory.GetFiles yields them, whose full path
        /// ends with the suffix. That means "XA.B.dll" also matches the suffix "A.B.dll". The
        /// result is null if the directory does not exist or nothing matches.
        /// </summary>
        private static string SearchFileBySuffix(string directoryPath, string fileNameSuffix)
        {
            if (Directory.Exists(directoryPath))
            {
                string[] files = Directory.GetFiles(directoryPath);
                foreach (string singleFilePath in files)
                {
                    if (singleFilePath.EndsWith(fileNameSuffix))
                    {
                        return singleFilePath;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Treats the file as text lines of the form key=value and returns null unless both values
        /// resolve to specified types.
        /// </summary>
        private static string GetAssemblyNameForBackupFile(string filePath)
        {
            string assemblyName = null;
            if (filePath.ToUpper().EndsWith(".RMBAK")) //the plugin is meant to relate to a backup file
            {
                string[] allLines = File.ReadAllLines(filePath);
                // Prefix matching means the first line starting with "Protocol" or "DeviceType" is
                // used, even if the key continues past that prefix.
                string protocol = allLines.FirstOrDefault(x => x.StartsWith("Protocol"));
                string deviceType = allLines.FirstOrDefault(x => x.StartsWith("DeviceType"));
                if (!string.IsNullOrEmpty(protocol) && !string.IsNullOrEmpty(deviceType))
                {
                    // Only the text between the first and second '=' is kept, and it is not
                    // trimmed, so "Protocol=3" gives "3" and "Protocol = 3" gives " 3".
                    string[] deviceParts = deviceType.Split('=');
                    string[] protocolParts = protocol.Split('=');
                    if (deviceParts.Length > 1 && protocolParts.Length > 1)
                    {
                        string protocolNum = protocolParts[1];
                        string deviceNum = deviceParts[1];

                        DeviceType deviceTypeFound = DeviceTypeProvider.GetDeviceType(deviceNum);
                        string deviceName = DeviceTypeProvider.GetName(deviceTypeFound);

                        ProtocolType protocolFound = ProtocolTypeProvider.GetProtocolType(protocolNum);
                        string protocolName = ProtocolTypeProvider.GetName(protocolFound);

                        // Either value resolving to Unspecified leaves the result null, so no
                        // search is made for a partly unknown name.
                        if ((protocolFound != ProtocolType.UnSpecified) && (deviceTypeFound != DeviceType.Unspecified))
                        {
                            assemblyName = (deviceName + "." + protocolName + ".dll");
                        }
                    }
                }
            }
            return assemblyName;
        }

        /// <summary>
        /// Reads only the first row of the DbHeader table. Any exception from opening, querying or
        /// reading, such as a missing table or a column of the wrong type, is caught and leaves the
        /// result null.
        /// </summary>
        private static string GetAssemblyNameForDatabaseFile(string filePath)
        {
            string assemblyName = null;
            if (filePath.ToUpper().EndsWith(".RMDB")) //the plugin is meant to relate to a database file
            {
                try
                {
                    // start a db connection
                    using (System.Data.SQLite.SQLiteConnection connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + filePath))
                    {
                        connection.Open();
                        //read the header from database
                        using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand("SELECT ProtocolType, Manufacturer, DeviceType FROM DbHeader", connection))
                        {
                            using (System.Data.SQLite.SQLiteDataReader reader = command.ExecuteReader())
                            {
                                // An empty table gives no row, so null is returned.
                                if (reader.Read())
                                {
                                    //protocol type
                                    int protocolTypeValue = reader.GetInt32(0);
                                    // A number the ProtocolType enum does not define becomes
                                    // UnSpecified, which makes the name below null.
                                    int protocolType = Enum.IsDefined(typeof(ProtocolType), protocolTypeValue) ? protocolTypeValue : (int)ProtocolType.UnSpecified;

                                    //device/manufacturer type
                                    long manufacturer = reader.GetInt64(1);
                                    // The device type is resolved from the protocol, the
                                    // manufacturer and the device code taken together, not from
                                    // the device code alone.
                                    long deviceType = reader.GetInt64(2);

                                    string protocolName = ProtocolTypeProvider.GetName((ProtocolType)protocolType);

                                    DeviceType deviceTypeFound = DeviceTypeProvider.GetDeviceType((ProtocolType)protocolType, manufacturer, deviceType);
                                    string deviceName = DeviceTypeProvider.GetName(deviceTypeFound);

                                    assemblyName = (protocolType != (int)ProtocolType.UnSpecified) && (deviceTypeFound != DeviceType.Unspecified) ? deviceName + "." + protocolName + ".dll" : null;

                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
            return assemblyName;
        }
    }
}
