namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System;
    using System.Threading;

    using Solmera.Dalnoren.Database.GARTAREX;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    /// <summary>
    /// ConfigStartupDeviceConvert.
    /// </summary>
    public class ConfigStartupDeviceConvertViewModel : DevicePageBase
    {
        /// <summary>
        /// XML file converter.
        /// </summary>
        private XmlFileConverter converter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigStartupDeviceConvertViewModel" /> class.
        /// </summary>
        /// <param name="uipTools">The UIP uiTools.</param>
        /// <param name="parentPage">The page parent.</param>
        public ConfigStartupDeviceConvertViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Startup";
        }

        /// <summary>
        /// Gets the page reference.
        /// </summary>
        /// <value>
        /// The page reference.
        /// </value>
        public override string Name
        {
            get
            {
                return "StartupDeviceConvert";
            }
        }

        /// <summary>
        /// Close this page.
        /// </summary>
        /// <param name="silentMode">A value indicating whether to close in silent mode (without any calling of popup menues if command is connected to popup menues). </param>
        public override void Close(bool silentMode)
        {
            // converter is set only once RefreshValuesSync has started a conversion, so it can be
            // null here. An active conversion is stopped before the base close runs.
            if (this.converter != null && this.converter.IsActive)
            {
                this.converter.Stop();
            }

            base.Close(silentMode);
        }

        /// <summary>
        /// Refresh values from device.
        /// </summary>
        /// <param name="operationCallback">The operation callback.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            this.UnlockCommunication();

            // Wait for DB Manager initialization
            // then start conversion from XML files.
            DateTime startTime = DateTime.Now;
            // Elapsed time is held as a DateTime built from the span's ticks so it can be
            // formatted as HH:mm:ss. For example, 90 seconds shows as 00:01:30. Past 24 hours the
            // hours start again from 00.
            DateTime elapsedTime = new DateTime(0);
            Logger.Trace(TraceLevel.Debug, "Old xml files are detected, conversion is needed, waiting for database initialization...");
            string conversionMsg = ResourceManager.FindString("STR_ConversionIsNeedMessage");
            string waitMsg = ResourceManager.FindString("STR_WaitForDatabaseStartupMessage");
            string elapsedTimeMsg = ResourceManager.FindString("STR_ElapsedTime");
            string fileProcessedMsg = ResourceManager.FindString("STR_FilesProcessed");
            DatabaseManager databaseManager = (DatabaseManager)this.UipTools.CustomTools["DataManager"];
            bool dbIsOk = databaseManager.IsInitialized;

            // If not already initialized, wait for the DB Manager initialization.
            if (!dbIsOk)
            {
                // The handler only flips the captured local. The loop below polls that local
                // rather than blocking on the event.
                EventHandler init = (o, args) =>
                {
                    dbIsOk = true;
                };
                databaseManager.Initialized += init;
                this.UipTools.Dialog.Progress.Show(conversionMsg + "\n" + waitMsg);
                // 600 tries of 200 ms give 120 s. When they run out, the loop ends and conversion
                // starts even if Initialized was never raised.
                int tries = 600; // 2 min if 200ms sleep
                while (!dbIsOk && tries > 0)
                {
                    Thread.Sleep(200);
                    tries--;
                    elapsedTime = new DateTime((DateTime.Now - startTime).Ticks);
                    this.UipTools.Dialog.Progress.UpdateText(conversionMsg + "\n" + waitMsg + " " + elapsedTimeMsg + ": " + elapsedTime.ToString("HH:mm:ss"));
                }

                // Detached on both exits, whether the event fired or the tries ran out.
                databaseManager.Initialized -= init;
                Logger.Trace(TraceLevel.Debug, "Database initialization complete, waiting time was " + elapsedTime.ToString("HH:mm:ss") + " ms.");
            }
            else
            {
                Logger.Trace(TraceLevel.Debug, "Database initialization already complete, no wait was needed.");
            }

            // Now convert.
            startTime = DateTime.Now;
            elapsedTime = new DateTime(0);
            this.converter = new XmlFileConverter();
            int count;
            // The result and count are not used here. The load page navigates to this page only
            // after the same check returned true.
            this.converter.IsNeedToConvert(databaseManager.GetHeader()?.SerialNumber, out count);
            this.converter.Run(databaseManager);

            // Blocks this refresh until IsActive turns false, updating the progress text every 250
            // ms.
            while (this.converter.IsActive)
            {
                Thread.Sleep(250);
                elapsedTime = new DateTime((DateTime.Now - startTime).Ticks);
                string progressText = conversionMsg + "\n" + fileProcessedMsg + string.Format(": {0} / {1}", this.converter.CurrentFilesCount, this.converter.TotalFilesCount) + ".  " + elapsedTimeMsg + ": " + elapsedTime.ToString("HH:mm:ss");
                this.UipTools.Dialog.Progress.UpdateText(progressText);
            }

            if (operationCallback != null)
            {
                operationCallback();
            }
        }

        /// <summary>
        /// Refresh values callback.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Go to configuration.
            this.UipTools.Dialog.Progress.Hide();
            // The load page leaves the progress dialog open when it navigates here, so it is
            // closed only after conversion has finished.
            this.UipTools.Navigation.ExecuteNavigate("Overview\\PrimaryVariables", false);
        }
    }
}
