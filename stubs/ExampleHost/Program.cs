// Example of the FDI host's part, for trying a UIP by hand on Windows (not the vendor's code).
// It does what an FDI host does: creates the UIP's UserInterface, calls Init with the host's device access and
// frame, and shows it in a window. The device access is the stand-in host with a simulated device.
//
//   ExampleHost [GARTAREX.Hart | GARTAREX.Fieldbus | FENVANOR.Hart] [backup or history database file]
//
// Without a file the UIP starts on the simulated device; with a .rmbak or .rmdb file it opens the file (no device).

using System;
using System.Globalization;
using System.Windows;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Solmera.Dalnoren.Fdi.UI;

namespace Fdi.Host.Example
{
    /// <summary>
    /// Starts a UIP in a window on the stand-in host.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Address of the software options register ("DeviceInfo-SwFuncActive", an input register) of the device files.
        /// </summary>
        private const ushort SoftwareOptionsAddress = 1212;

        [STAThread]
        public static void Main(string[] args)
        {
            string uip = args.Length > 0 ? args[0] : "GARTAREX.Hart";
            string fileName = args.Length > 1 ? args[1] : string.Empty;

            UserInterfaceBase userInterface;
            IDeviceAccess deviceAccess = null;
            switch (uip)
            {
                case "GARTAREX.Fieldbus":
                    userInterface = new Solmera.Dalnoren.GARTAREX.Fieldbus.UserInterface();
                    deviceAccess = new HostDeviceAccess(new SimulatedFieldbusDevice(SimulatedRegisterType.Input, SoftwareOptionsAddress));
                    break;
                case "FENVANOR.Hart":
                    userInterface = new Solmera.Dalnoren.FENVANOR.Hart.UserInterface();
                    deviceAccess = new HostDeviceAccess(new SimulatedHartDevice(SimulatedRegisterType.Input, SoftwareOptionsAddress));
                    break;
                default:
                    userInterface = new Solmera.Dalnoren.GARTAREX.Hart.UserInterface();
                    deviceAccess = new HostDeviceAccess(new SimulatedHartDevice(SimulatedRegisterType.Input, SoftwareOptionsAddress));
                    break;
            }

            var application = new Application();
            var window = new Window { Title = "Solmera Dalnoren " + uip, Content = userInterface, Width = 1200, Height = 800 };
            userInterface.Init(
                string.IsNullOrEmpty(fileName) ? deviceAccess : null,
                new HostFrame(),
                window.Close,
                Context.Editor,
                RegionInfo.CurrentRegion,
                CultureInfo.CurrentCulture,
                fileName);
            application.Run(window);
        }
    }
}
