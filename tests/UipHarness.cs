using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Fdi.DeviceAccess;
using Fdi.Host;
using Solmera.Dalnoren.Fdi.UI;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// A UIP started as its UserInterface.Init starts it (UipStart, then UipStartup), less the view: the pages run on
    /// the dispatcher of the thread <see cref="Run"/> gives it, which <see cref="Navigate"/> pumps until the navigation is done.
    /// </summary>
    internal sealed class UipHarness : IUiDialogService, IUiMessageDialog, IUiProgressDialog, IDisposable
    {
        private DispatcherFrame frame;

        private UipHarness(string uip, IDeviceAccess host, UipMode uipMode, string fileName)
        {
            // Every UIP gets one fixed culture, so the display values the tests compare do not
            // follow the machine's settings.
            var culture = CultureInfo.GetCultureInfo("en-US");
            FieldDeviceInfo deviceInformation;
            RootPageBase rootPage;
            // Both GARTAREX UIPs use GARTAREX's alert categories, and only the FENVANOR case
            // replaces them.
            Func<uint, int> provideAlertCategory = GARTAREX.AlertCategoryProvider.ProvideAlertCategory;
            switch (uip)
            {
                case "GARTAREX.Hart":
                    deviceInformation = GARTAREX.Hart.UipStart.DeviceInformation;
                    rootPage = GARTAREX.Hart.UipStart.CreateRootPage(host, culture, null, this, uipMode);
                    break;
                case "GARTAREX.Fieldbus":
                    deviceInformation = GARTAREX.Fieldbus.UipStart.DeviceInformation;
                    rootPage = GARTAREX.Fieldbus.UipStart.CreateRootPage(host, culture, null, this, uipMode);
                    break;
                // Any name other than the two GARTAREX ones starts the FENVANOR HART UIP.
                default:
                    deviceInformation = FENVANOR.Hart.UipStart.DeviceInformation;
                    rootPage = FENVANOR.Hart.UipStart.CreateRootPage(host, culture, null, this, uipMode);
                    provideAlertCategory = new FENVANOR.AlertInformationProvider().ProvideAlertCategory;
                    break;
            }

            this.Tools = rootPage.UipTools;
            this.DeviceInformation = deviceInformation;
            // host != null tells the startup it is online. The file start tests pass no host.
            this.StartPath = UipStartup.Start(this.Tools, deviceInformation, uipMode, host != null, fileName, provideAlertCategory);
        }

        public UipUiTools Tools { get; }

        public FieldDeviceInfo DeviceInformation { get; }

        public string StartPath { get; }

        public List<string> Messages { get; } = new List<string>();

        public List<string> Visited { get; } = new List<string>();

        public bool IsProgressShown { get; private set; }

        public IUiMessageDialog Message => this;

        public IUiProgressDialog Progress => this;

        /// <summary>
        /// Starts a UIP and runs a test of it on a thread of its own, whose dispatcher ends with it (and with it the
        /// page callbacks still queued).
        /// </summary>
        public static void Run(string uip, IDeviceAccess host, Action<UipHarness> test, UipMode uipMode = UipMode.Standard, string fileName = "")
        {
            // This is set on the test thread and read here only after Join, so no lock is needed.
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var harness = new UipHarness(uip, host, uipMode, fileName))
                    {
                        test(harness);
                    }
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            }) { IsBackground = true };
            thread.Start();
            // Two minutes leaves room beyond the one minute that Navigate and RunUntil each wait.
            if (!thread.Join(TimeSpan.FromMinutes(2)))
            {
                throw new TimeoutException("The UIP did not finish.");
            }

            if (failure != null)
            {
                // The exception is wrapped so the test's own stack trace is kept as the inner
                // exception.
                throw new AggregateException(failure);
            }
        }

        /// <summary>
        /// A HART host whose device (a new one unless given) is the UIP's, with the given software revision.
        /// </summary>
        public static HostDeviceAccess HartHost(ushort deviceType, uint softwareRevision, SimulatedHartDevice device = null)
        {
            // Passing a device lets a test set it up first. Its identity and revision are
            // overwritten either way.
            device = device ?? new SimulatedHartDevice();
            device.Identity.ManufacturerId = 0x26;
            device.Identity.DeviceType = deviceType;
            device.Identity.UniversalRevision = 5;
            device.Identity.DeviceRevision = 1;
            device.SetRegister(SimulatedRegisterType.Input, 1200, softwareRevision);
            return new HostDeviceAccess(device);
        }

        /// <summary>
        /// A Foundation Fieldbus host whose device is the GARTAREX of software revision 1D0, with the block parameters
        /// the startup reads (units m, m3, m/s, degC; blocks in auto mode; not write locked).
        /// </summary>
        public static HostDeviceAccess FieldbusHost()
        {
            var device = new SimulatedFieldbusDevice();
            var revision = new RegistersData16();
            // The revision is put as a UInt32 across 16-bit registers, the form the simulated
            // Fieldbus device takes.
            revision.PutUInt32(0x1D0);
            device.SetRegisters(SimulatedRegisterType.Input, 1200, revision.Data);
            device.SetBlockParameter(1120, 0, new byte[] { 0x03, 0xF2 });
            device.SetBlockParameter(1121, 0, new byte[] { 0x04, 0x0A });
            device.SetBlockParameter(1122, 0, new byte[] { 0x04, 0x25 });
            device.SetBlockParameter(1123, 0, new byte[] { 0x03, 0xE9 });
            device.SetBlockParameter(1018, 0, new byte[] { 0, 0 });
            // 1 means unlocked, and the write protection test expects 2 after locking.
            device.SetBlockParameter(1034, 0, new byte[] { 1 });
            device.SetBlockParameter(1060, 0, Encoding.ASCII.GetBytes("GARTAREX".PadRight(32)));
            foreach (uint modeBlock in new uint[] { 1005, 1105, 1145 })
            {
                device.AddModeBlock(modeBlock, 0x10);
            }

            return new HostDeviceAccess(device);
        }

        /// <summary>
        /// Navigates to a path and runs the pages' work until the page of <paramref name="until"/> is shown and has read
        /// its values (and, if <paramref name="afterCallback"/>, has shown them), a message is shown, or a minute has passed.
        /// </summary>
        public string Navigate(string path, string until, bool afterCallback = false)
        {
            // Each navigation gets a new frame. ShowModal stops whichever frame is current, so a
            // message also ends the wait.
            this.frame = new DispatcherFrame();
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            bool read = false;
            PropertyChangedEventHandler idle = (sender, e) =>
            {
                // The page is still talking to the device, so this waits for its next change.
                if (((DevicePageBase)sender).IsCommunicationBusy)
                {
                    return;
                }

                // On the UIP thread, the change comes from the page's callback or from the direct
                // call below. On any other thread, it comes from the read itself.
                if (dispatcher.CheckAccess())
                {
                    // Shown: the page had nothing to read, or its callback shows what it read
                    if (e == null || read)
                    {
                        this.frame.Continue = false;
                    }
                }
                else if (afterCallback)
                {
                    // This waits for the callback, which raises the change again on the UIP
                    // thread.
                    read = true;
                }
                else
                {
                    // Read: stops before the page's callback, which the page queues next
                    dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => this.frame.Continue = false));
                }
            };
            EventHandler navigated = (sender, e) =>
            {
                this.Visited.Add(this.Tools.Navigation.CurrentPath);
                var page = ((IRootPage)this.Tools.Navigation.RootPage).CurrentPage as DevicePageBase;
                if (this.Tools.Navigation.CurrentPath == until && page != null)
                {
                    page.PropertyChanged += idle;
                    // This is called once with no event, for a page that is already idle and would
                    // raise no change.
                    idle(page, null);
                }
            };
            this.Tools.Navigation.Navigated += navigated;
            // The timer fires once, after a minute, on a pool thread. So the frame is stopped
            // through the dispatcher.
            using (new Timer(state => dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => this.frame.Continue = false)), null, 60000, Timeout.Infinite))
            {
                // The navigation is queued rather than called, so it runs inside the pushed frame
                // and its callbacks are pumped.
                dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => this.Tools.Navigation.ExecuteNavigate(path)));
                Dispatcher.PushFrame(this.frame);
            }

            // The handler is removed so later navigations do not attach the idle handler again.
            this.Tools.Navigation.Navigated -= navigated;
            return this.Tools.Navigation.CurrentPath;
        }

        /// <summary>
        /// Runs the pages' work (the callbacks queued on the UIP's thread) until a condition holds or a minute has passed.
        /// </summary>
        public bool RunUntil(Func<bool> done)
        {
            // Each pass pumps the queued work, then sleeps 10 ms. A minute without the condition
            // returns false.
            for (DateTime end = DateTime.Now.AddMinutes(1); !done(); Thread.Sleep(10))
            {
                if (DateTime.Now > end)
                {
                    return false;
                }

                this.frame = new DispatcherFrame();
                // Background priority runs after all work queued at higher priority, so the frame
                // ends once that work is done.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => this.frame.Continue = false));
                Dispatcher.PushFrame(this.frame);
            }

            return true;
        }

        public void Dispose()
        {
            // As the UIP's close: the custom tools first
            foreach (IUipTool tool in this.Tools.CustomTools.Values)
            {
                tool.Dispose();
            }

            this.Tools.Navigation.CloseAll();
            this.Tools.Connection.Disconnect();
        }

        /// <summary>
        /// Dialog pages are never shown; each one returns None.
        /// </summary>
        public DialogResult ShowModal(IDialogPage page) => DialogResult.None;

        public void Hide()
        {
        }

        public MessageResult ShowModal(string title, string message) => this.ShowModal(title, message, null, MessageButtonPreset.Ok, MessageIcon.Info);

        public MessageResult ShowModal(string title, string message, string details, MessageButtonPreset buttons) => this.ShowModal(title, message, details, buttons, MessageIcon.Info);

        public MessageResult ShowModal(string title, string message, string details, MessageButtonPreset buttons, MessageIcon icon)
        {
            // The details follow the message, which is why the tests match with StartsWith.
            this.Messages.Add(message + " " + details);
            if (this.frame != null)
            {
                this.frame.Continue = false;
            }

            // Every YesNo question is answered Yes, and every other message Ok.
            return buttons == MessageButtonPreset.YesNo ? MessageResult.Yes : MessageResult.Ok;
        }

        void IUiProgressDialog.Show()
        {
            // Only whether progress is shown is kept. Texts and cancel callbacks are dropped.
            this.IsProgressShown = true;
        }

        void IUiProgressDialog.Show(string text)
        {
            this.IsProgressShown = true;
        }

        void IUiProgressDialog.Show(string text, CancelProgressCallback cancelCallback)
        {
            this.IsProgressShown = true;
        }

        void IUiProgressDialog.UpdateText(string text)
        {
        }

        void IUiProgressDialog.Hide()
        {
            this.IsProgressShown = false;
        }

        void IUiProgressDialog.Hide(int waitTime)
        {
            this.IsProgressShown = false;
        }

        void IUiProgressDialog.Hide(bool closeOnlyIfCancelPressed, int hideTimerMSec)
        {
            this.IsProgressShown = false;
        }
    }
}
