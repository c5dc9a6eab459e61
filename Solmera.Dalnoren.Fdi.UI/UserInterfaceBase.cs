/*
 * Base WPF user control for a UIP hosted as a DTM UI function. The host calls Init, which stores
 * the host services, runs the virtual Init hook for subclasses, moves State from Uninitialized to
 * Initialized and enables the control. A subclass then calls Start to install its tools, root page
 * and view, and the first Loaded event maximizes the host window and performs the first
 * navigation. Closing goes through BeginClose and EndClose, which run the private Close on a
 * delegate and then mark the UIP as Closed. MeasureOverride keeps the measured size within the
 * control's own size limits.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Fdi;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.Fdi.UI
{
    public class UserInterfaceBase : UserControl, IDtmUiFunction
    {
        /// <summary>
        /// Delegate bound to Close, so BeginClose can run it asynchronously and EndClose can wait
        /// for it.
        /// </summary>
        private readonly CloseDel closeDel;
        /// <summary>
        /// Handle from the only allowed BeginClose call. It is never cleared, so a second close
        /// attempt is rejected.
        /// </summary>
        private IAsyncResult closeAsyncResult;
        /// <summary>
        /// Guards OnLoaded, because WPF can raise Loaded more than once, for example when the
        /// control is reattached to a visual tree.
        /// </summary>
        private bool isLoaded;

        public UserInterfaceBase()
        {
            this.MainPage = new MainPageObservableWrapper();

            this.closeDel = new CloseDel(this.Close);
            this.CloseUip = new CloseUipHandler(this.CloseUipCallback);

            // The control stays disabled until Init completes.
            this.IsEnabled = false;
        }

        public string SystemGuiLabel { get; set; } = "Gauge Configuration Suite";

        public TraceEventTypes TraceLevel { get; set; }

        public IStandardActions StandardActions { get; internal set; }

        public IApplicationSpecificActions CustomActions { get; internal set; }
        
        public MainPageObservableWrapper MainPage { get; }

        protected Solmera.Dalnoren.UI.UipState State { get; set; }

        protected Context Context { get; set; }

        protected RegionInfo CurrentCountry { get; set; }

        protected CultureInfo CurrentCulture { get; set; }

        protected IFrame Frame { get; set; }

        protected CloseMeRequestHandler CloseMeRequestCallback { get; set; }

        protected IDeviceAccess DeviceAccess { get; set; }

        protected UipUiTools UipTools { get; set; }

        protected CloseUipHandler CloseUip { get; }

        public void Init(IDeviceAccess deviceAccess,
                         IFrame frame,
                         CloseMeRequestHandler closeMeRequestCallback,
                         Context context,
                         RegionInfo currentCountry,
                         CultureInfo currentCulture)
        {
            // Passes string.Empty as the file name, which GetUipMode maps to Standard, and passes
            // no translate callback.
            this.Init(deviceAccess,
                      frame,
                      closeMeRequestCallback,
                      context,
                      currentCountry,
                      currentCulture,
                      string.Empty,
                      null);
        }

        public void Init(IDeviceAccess deviceAccess,
                         IFrame frame,
                         CloseMeRequestHandler closeMeRequestCallback,
                         Context context,
                         RegionInfo currentCountry,
                         CultureInfo currentCulture,
                         string fileName)
        {
            this.Init(deviceAccess,
                      frame,
                      closeMeRequestCallback,
                      context,
                      currentCountry,
                      currentCulture,
                      fileName,
                      null);
        }

        public void Init(IDeviceAccess deviceAccess,
                         IFrame frame,
                         CloseMeRequestHandler closeMeRequestCallback,
                         Context context,
                         RegionInfo currentCountry,
                         CultureInfo currentCulture,
                         string fileName,
                         TranslateUipEventHandler translateCallback)
        {
            // Init is allowed only once. After a successful call State is Initialized, so any
            // further call throws.
            if (this.State != Solmera.Dalnoren.UI.UipState.Uninitialized)
            {
                throw new InvalidOperationException("Initialization is not allowed in " + this.State + " state.");
            }

            this.Context = context;
            this.CurrentCountry = currentCountry;
            this.CurrentCulture = currentCulture;
            this.Frame = frame;
            this.CloseMeRequestCallback = closeMeRequestCallback;
            this.DeviceAccess = deviceAccess;

            // The subclass hook runs after the host services are stored, so overrides can already
            // use Frame, DeviceAccess and the culture settings.
            this.Init(fileName, translateCallback);

            this.State = Solmera.Dalnoren.UI.UipState.Initialized;
            this.IsEnabled = true;
        }

        public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Closing requires a completed Init.
            if (this.State != Solmera.Dalnoren.UI.UipState.Initialized)
            {
                throw new InvalidOperationException("Deactivation is not allowed in " + this.State + " state.");
            }

            if (this.closeAsyncResult != null)
            {
                throw new InvalidOperationException("BeginClose called more than once.");
            }

            // Close runs off the caller's thread. The caller must keep this handle and pass it to
            // EndClose.
            this.closeAsyncResult = this.closeDel.BeginInvoke(progress, callback, asyncState);
            return this.closeAsyncResult;
        }

        public void EndClose(IAsyncResult asyncResult)
        {
            if (asyncResult == null)
            {
                throw new ArgumentNullException(nameof(asyncResult));
            }

            // Only the handle returned by this instance's BeginClose is accepted.
            if (asyncResult != this.closeAsyncResult)
            {
                throw new ArgumentException("AsyncResult from earlier BeginClose call expected.");
            }

            // Blocks until Close has finished and rethrows any exception that Close raised.
            this.closeDel.EndInvoke(asyncResult);
            this.State = Solmera.Dalnoren.UI.UipState.Closed;
        }

        protected virtual void Init(string fileName, TranslateUipEventHandler translateCallback)
        {
        }

        /// <summary>
        /// The file name is matched case-insensitively. For example, "log.rmbak" gives Diagnostics,
        /// and a null or empty name gives Standard.
        /// </summary>
        protected static UipMode GetUipMode(string fileName)
        {
            // A backup file (.RMBAK) or a history database (.RMDB) opens the UIP in its diagnostics modes

            if (!string.IsNullOrEmpty(fileName) && fileName.EndsWith(".RMBAK", StringComparison.OrdinalIgnoreCase))
            {
                return UipMode.Diagnostics;
            }

            if (!string.IsNullOrEmpty(fileName) && fileName.EndsWith(".RMDB", StringComparison.OrdinalIgnoreCase))
            {
                return UipMode.ParticularDiagnostics;
            }

            return UipMode.Standard;
        }

        /// <summary>
        /// Must be called by the subclass before the control loads. It stores uipTools, which
        /// OnLoaded and Close rely on. The presence of DeviceAccess is passed to startup as a flag.
        /// </summary>
        protected void Start(UipUiTools uipTools, FieldDeviceInfo deviceInformation, UipMode uipMode, IPage rootPage, FrameworkElement rootView, string fileName, Func<uint, int> provideAlertCategory)
        {
            this.UipTools = uipTools;

            string navigationPath = UipStartup.Start(uipTools, deviceInformation, uipMode, this.DeviceAccess != null, fileName, provideAlertCategory);

            // Stores the root page so Close can close it later.
            this.MainPage.Handle = rootPage;
            rootView.DataContext = rootPage;
            this.Content = rootView;

            // The lambda captures the navigation path computed here, so the first navigation can
            // wait until the control is in the visual tree.
            this.Loaded += (sender, e) => this.OnLoaded(navigationPath);
        }

        protected void OnLoaded(string navigationPath)
        {
            if (this.isLoaded)
            {
                return;
            }

            this.isLoaded = true;

            if (Application.Current == null)
            {
                // Creating an Application makes Application.Current non-null from here on.
                new Application();
            }

            // Find the window we're sitting on, set its state to "Maximized" and disable sizing to content

            if (this.Frame != null)
            {
                var window = Window.GetWindow(this);
                window.SizeToContent = SizeToContent.Manual;
                window.WindowState = WindowState.Maximized;
            }

            Logger.Trace(Solmera.Dalnoren.Framework.TraceLevel.UiDebug, "UIP is loaded.");

            // Initiate the first navigation

            this.UipTools.Navigation.ExecuteNavigate(navigationPath, false);
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            // Get the dialog size limits so that the UIP will always honor them

            var limitedAvailableSize = new Size(double.IsInfinity(availableSize.Width)
                                                || double.IsNaN(availableSize.Width)
                                                ? SystemParameters.MaximizedPrimaryScreenWidth * 0.6
                                                : availableSize.Width,
                                                double.IsInfinity(availableSize.Height)
                                                || double.IsNaN(availableSize.Height)
                                                ? SystemParameters.MaximizedPrimaryScreenHeight * 0.6
                                                : availableSize.Height);

            // Measure

            var suggestedSize = new Size(
                this.LimitValue(limitedAvailableSize.Width, this.MinWidth, this.MaxWidth, this.Width),
                this.LimitValue(limitedAvailableSize.Height, this.MinHeight, this.MaxHeight, this.Height));

            // The child content is measured against the limited size instead of the raw available
            // size.
            var measuredSize = base.MeasureOverride(suggestedSize);

            // Return a size that honors the limits of the hosting dialog

            suggestedSize = new Size(Math.Max(measuredSize.Width, suggestedSize.Width), Math.Max(measuredSize.Height, suggestedSize.Height));
            // The result is at least the suggested size, then clamped again, so content that wants
            // more room is still capped by MaxWidth and MaxHeight or by an explicit Width and
            // Height.
            suggestedSize = new Size(
                this.LimitValue(suggestedSize.Width, this.MinWidth, this.MaxWidth, this.Width),
                this.LimitValue(suggestedSize.Height, this.MinHeight, this.MaxHeight, this.Height));

            return suggestedSize;
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// An explicit Width or Height replaces the value. Then max is applied, then min, so min
        /// wins when it exceeds max. For example, value 1152 with min 400, max 1000 and an unset
        /// size gives 1000.
        /// </summary>
        private double LimitValue(double value, double min, double max, double setValue)
        {
            var suggestedValue = value;

            if (!double.IsInfinity(setValue) && !double.IsNaN(setValue))
            {
                suggestedValue = setValue;
            }

            if (!double.IsInfinity(max) && !double.IsNaN(max))
            {
                suggestedValue = Math.Min(suggestedValue, max);
            }

            if (!double.IsInfinity(min) && !double.IsNaN(min))
            {
                suggestedValue = Math.Max(suggestedValue, min);
            }

            return suggestedValue;
        }

        /// <summary>
        /// Relies on UipTools stored by Start. It reports 10% progress at the start and 100% at the
        /// end.
        /// </summary>
        private void Close(ProgressCallback progress)
        {
            var allowNavigateCancel = false;

            if (progress != null)
            {
                progress.Invoke(new ProgressInfo(10));
            }

            if (!allowNavigateCancel)
            {
                this.UipTools.Dialog.Progress.Show();
            }

            // Dispose all custom tools

            foreach (var tool in this.UipTools.CustomTools.Values)
            {
                tool.Dispose();
            }

            // Handle is null when Start never set a root page. In that case the page close is
            // skipped.
            this.MainPage?.Handle?.Close(allowNavigateCancel);

            this.UipTools.Connection.Disconnect();
            // Settings are saved after disconnecting.
            this.UipTools.Settings.SaveSettings();

            if(!allowNavigateCancel)
            {
                this.UipTools.Dialog.Hide();
            }

            // Sets Closed here as well, so State is already Closed once the asynchronous work
            // ends, even before EndClose runs.
            this.State = Solmera.Dalnoren.UI.UipState.Closed;

            if (progress != null)
            {
                progress.Invoke(new ProgressInfo(100));
            }
        }

        private delegate void CloseDel(ProgressCallback progress);

        /// <summary>
        /// Backs the CloseUip handler created in the constructor. It forwards the request to the
        /// host's close callback when Init supplied one.
        /// </summary>
        private void CloseUipCallback()
        {
            if (this.CloseMeRequestCallback != null)
            {
                this.CloseMeRequestCallback();
            }
        }
    }
}
