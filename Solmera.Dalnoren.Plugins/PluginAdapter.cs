/*
 * Runs inside the plugin's app domain. It loads the plugin assembly, builds its UI object, wires
 * the plugin's close request to a DomainContainer, and returns the UI as a contract that can cross
 * back to the host. The null lifetime service keeps the remote adapter from expiring.
 */
namespace Solmera.Dalnoren.Plugins
{
    using System;
    using System.AddIn;
    using System.AddIn.Contract;
    using System.AddIn.Pipeline;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using Fdi.DeviceAccess;
    using Fdi.Dtm.Ui;
    using Fdi.Frame;
    using System.Globalization;
    using System.Linq;

    [AddInAdapter]
    public class PluginAdapter : ContractBase
    {
        private DomainContainer closeCallback;

        public override object InitializeLifetimeService()
        {
            return null;
        }
        public INativeHandleContract GetUI(string assemblyPath, string filePath)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            // The UI class is the first type that carries UIPActivationClassAttribute, with
            // inherited attributes counted.
            Type eddltype = assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttributes(typeof(UIPActivationClassAttribute), true).Length > 0);
            object eddlobject = assembly.CreateInstance(eddltype.FullName);
            if (eddlobject != null)
            {
                // These are passed in the order of the Init signature below; unused slots stay
                // null.
                object[] initParams = { null, 
                                  null,
                                  new CloseMeRequestHandler(CloseMeRequestCallback),
                                  Context.Editor,
                                  null,
                                  new CultureInfo("en-GB", false), //goes to ui constructor to be used as global info
                                  filePath}; //goes to utility constructor to be used as akt path
                // Init is looked up by its exact seven-parameter signature. If no such overload
                // exists, it is not called and the object is returned uninitialized.
                MethodInfo initFunc = eddltype.GetMethod("Init", new Type[] { typeof(IDeviceAccess), typeof(IFrame), typeof(CloseMeRequestHandler), typeof(Context), typeof(RegionInfo), typeof(CultureInfo), typeof(string) });
                if (initFunc != null)
                {
                    initFunc.Invoke(eddlobject, initParams); 
                }
                // The object must be a FrameworkElement; it is wrapped so it can cross the domain
                // boundary.
                return FrameworkElementAdapters.ViewToContractAdapter((FrameworkElement)eddlobject);
            }
            return null;
        }
        public void SetContainer(DomainContainer container)
        {
            this.closeCallback = container;
        }

        /// <summary>
        /// This relies on SetContainer having been called first, which Plugin.GetUI does before it
        /// requests the UI.
        /// </summary>
        private void CloseMeRequestCallback()
        {
            this.closeCallback.OnEventInvoke();
        }

    }
}
