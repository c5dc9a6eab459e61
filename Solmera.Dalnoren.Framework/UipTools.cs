using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Solmera.Dalnoren.Framework
{
    public class UipTools
    {
        private readonly CloseUipHandler closeUip;

        /// <summary>
        /// No argument is checked, so any of them may be null, including closeUip.
        /// </summary>
        public UipTools(IConnection connection, IFieldDevice device, Assembly deviceAssembly, IFileAccessService fileAccess, ISettings settings, CultureInfo currentCulture, CloseUipHandler closeUip)
        {
            Connection = connection;
            Device = device;
            DeviceAssembly = deviceAssembly;
            FileAccess = fileAccess;
            Settings = settings;
            CurrentCulture = currentCulture;
            // Each instance starts with its own empty dictionary.
            CustomTools = new Dictionary<string, IUipTool>();
            this.closeUip = closeUip;
        }

        /// <summary>
        /// Gets the connection associated with the <see cref="FieldDevice"/>.
        /// </summary>
        public IConnection Connection { get; }

        /// <summary>
        /// Gets the field device being configured.
        /// </summary>
        public IFieldDevice Device { get; }

        /// <summary>
        /// Gets the assembly containing the loaded UIP.
        /// </summary>
        public Assembly DeviceAssembly { get; }

        /// <summary>
        /// Gets the file access service, to operate with files and directories.
        /// </summary>
        public IFileAccessService FileAccess { get; }

        /// <summary>
        /// Gets the settings service, with operation access.
        /// </summary>
        public ISettings Settings { get; }

        /// <summary>
        /// Get the culture used for translations in the UIP.
        /// </summary>
        public CultureInfo CurrentCulture { get; }

        /// <summary>
        /// Gets the custom tools registered in the UIP tools.
        /// </summary>
        public Dictionary<string, IUipTool> CustomTools { get; }

        /// <summary>
        /// Calling this function will halte the communication and close the UIP
        /// </summary>
        public void CloseUip()
        {
            // A missing close delegate is logged as an error instead of throwing.
            if (closeUip != null)
            {
                closeUip();
            }
            else
            {
                Logger.Trace(TraceLevel.Error, "Close delegate is null.");
            }
        }


    }
}
