namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using Framework;

    /// <summary>
    ///   Represents the Verify Level page in the General-Start button.
    /// </summary>
    /// <seealso cref="GsVerifyLevelViewModel" />
    public class GsVerifyLevelFieldbusViewModel : GsVerifyLevelViewModel
    {
        /// <summary>
        /// Re-entry guard: a refresh requested while one is running returns at once, and its
        /// callback is never invoked.
        /// </summary>
        private bool isRefreshing;
        internal GsVerifyLevelFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
        }

        /// <summary>
        ///   Gets a value indicating whether the PV-range as percent label is shown or hidden.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the PV-range as percent label is to be shown; otherwise, <c>false</c>.
        /// </value>
        public bool IsRangePercentLabelShown
        {
            // The Fieldbus page never shows the percent label.
            get { return false; }
        }

        protected override void RefreshValuesSync(Action operationCallback)
        {
            if (isRefreshing)
            {
                return;
            }

            this.isRefreshing = true;

            this.UipTools.Dialog.Progress.Show();
            try
            {
            //// Update the actual level first so as not to jump around a lot in the chart.
            UpdateActualLevel(true);

            // The echo list is updated only when the device is not write-protected; the base
            // refresh runs either way.
            if (!this.UipTools.Device.Options.IsWriteProtected)
            {
                //// Retrieve the new list of echoes.
                UpdateEchoesListTask();
            }

            base.RefreshValuesSync(operationCallback);
            }
            finally
            {
            this.UipTools.Dialog.Progress.Hide();

            // Cleared in the finally block so that a refresh that throws does not block every
            // later refresh.
            this.isRefreshing = false;
            }
        }

        /// <summary>
        ///   Updates the current values for the underlying device parameters.
        /// </summary>
        /// <param name="operationCallback">
        ///   The callback to be executed when the operation ends; if all parameters have been initialized and have valid
        ///   readings.
        /// </param>
        /// <remarks>
        ///   Should be executed within the context of an asynchronous method.
        /// </remarks>
        protected override void ForceRefreshValuesSync(Action operationCallback)
        {
            if (isRefreshing)
            {
                return;
            }

            this.isRefreshing = true;

            this.UipTools.Dialog.Progress.Show();
            try
            {
            if (!this.UipTools.Device.Options.IsWriteProtected)
            {
                UpdateEchoesListTask();
            }

            base.ForceRefreshValuesSync(operationCallback);
            }
            finally
            {
            this.UipTools.Dialog.Progress.Hide();

            this.isRefreshing = false;
            }
        }

        /// <summary>
        /// The scale runs from 0 to the reference height. If the converted value is not a float,
        /// Range100 stays 0. For example, a height of 6.5f gives Range0 0 and Range100 6.5.
        /// </summary>
        protected override void UpdatePvRangeInfo()
        {
            double rangePv = 0;

            IParameterViewModel heightParameter = ReferenceHeightParameter;
            object dispValConv = heightParameter.ValidatedDisplayValueConverted;

            if (dispValConv is float)
            {
                float fVal = (float)dispValConv;
                rangePv = fVal;
            }

            Range0 = 0;
            Range100 = rangePv;
        }
    }
}
