using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Ties the alarm and saturation type of a page (a local enumeration: 0 = Standard, 1 = NAMUR NE 43,
    /// 2 = user defined) to the four loop current limits of the analog output: choosing Standard or NAMUR
    /// puts that set of limits into the four parameters; the type shown follows the limits the device holds.
    /// Its static methods give the entries of the alarm mode enumeration (0 = high alarm, 1 = low alarm)
    /// their texts, with or without the alarm current.
    /// </summary>
    public class AlarmSaturationDataHandler : IDisposable
    {
        /// <summary>
        /// The value of the alarm and saturation type "Standard".
        /// </summary>
        public const uint StandardType = 0;

        /// <summary>
        /// The value of the alarm and saturation type "NAMUR" (NE 43).
        /// </summary>
        public const uint NamurType = 1;

        /// <summary>
        /// The value of the alarm and saturation type "user defined".
        /// </summary>
        public const uint UserDefinedType = 2;

        /// <summary>
        /// The value of the alarm mode "high alarm".
        /// </summary>
        public const uint HighAlarmMode = 0;

        /// <summary>
        /// The value of the alarm mode "low alarm".
        /// </summary>
        public const uint LowAlarmMode = 1;

        /// <summary>
        /// The tolerance within which a device current equals a limit of a set (mA).
        /// </summary>
        private const float Tolerance = 0.001f;

        /// <summary>
        /// The standard limits (mA): high alarm, high saturation, low saturation, low alarm (the defaults of
        /// the device files).
        /// </summary>
        private static readonly float[] StandardLimits = { 21.75f, 20.8f, 3.8f, 3.6f };

        /// <summary>
        /// The NAMUR NE 43 limits (mA): failure at or above 21.0 and at or below 3.6, measurement between 3.8
        /// and 20.5.
        /// </summary>
        private static readonly float[] NamurLimits = { 21.0f, 20.5f, 3.8f, 3.6f };

        private readonly IParameterViewModel alarmSaturationType;
        private readonly IParameterViewModel alarmMode;
        private readonly IParameterViewModel[] limits;
        private bool isUpdating;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmSaturationDataHandler"/> class.
        /// </summary>
        /// <param name="alarmSaturationType">The alarm and saturation type (local enumeration).</param>
        /// <param name="alarmMode">The alarm mode (high or low alarm).</param>
        /// <param name="highAlarmCurrent">The high alarm current.</param>
        /// <param name="highSaturationCurrent">The high saturation current.</param>
        /// <param name="lowSaturationCurrent">The low saturation current.</param>
        /// <param name="lowAlarmCurrent">The low alarm current.</param>
        public AlarmSaturationDataHandler(
            IParameterViewModel alarmSaturationType,
            IParameterViewModel alarmMode,
            IParameterViewModel highAlarmCurrent,
            IParameterViewModel highSaturationCurrent,
            IParameterViewModel lowSaturationCurrent,
            IParameterViewModel lowAlarmCurrent)
        {
            this.alarmSaturationType = alarmSaturationType;
            this.alarmMode = alarmMode;
            this.limits = new[] { highAlarmCurrent, highSaturationCurrent, lowSaturationCurrent, lowAlarmCurrent };

            if (this.alarmSaturationType != null)
            {
                this.alarmSaturationType.PropertyChanged += this.AlarmSaturationTypeChanged;
            }

            this.Init();
        }

        /// <summary>
        /// Gives the alarm mode entries their plain texts ("High alarm", "Low alarm").
        /// </summary>
        /// <param name="alarmMode">The alarm mode parameter.</param>
        public static void SetSimpleAlarmModeItemLabels(IParameterViewModel alarmMode)
        {
            SetItems(alarmMode, new LocalizedString("STR_HighAlarm"), new LocalizedString("STR_LowAlarm"));
        }

        /// <summary>
        /// Gives the alarm mode entries their texts with the alarm current each one drives
        /// ("High alarm (21.75 mA)").
        /// </summary>
        /// <param name="alarmMode">The alarm mode parameter.</param>
        /// <param name="highAlarmCurrent">The high alarm current.</param>
        /// <param name="lowAlarmCurrent">The low alarm current.</param>
        public static void SetAlarmModeItemLabels(IParameterViewModel alarmMode, IParameterViewModel highAlarmCurrent, IParameterViewModel lowAlarmCurrent)
        {
            SetItems(alarmMode, GetItemLabel(HighAlarmMode, highAlarmCurrent), GetItemLabel(LowAlarmMode, lowAlarmCurrent));
        }

        /// <summary>
        /// Gives the text of the alarm mode set, with its alarm current ("Low alarm (3.6 mA)").
        /// </summary>
        /// <param name="alarmMode">The alarm mode parameter.</param>
        /// <param name="highAlarmCurrent">The high alarm current.</param>
        /// <param name="lowAlarmCurrent">The low alarm current.</param>
        /// <returns>The text; the value as shown when it is no alarm mode.</returns>
        public static string GetAlarmModeItemLabel(IParameterViewModel alarmMode, IParameterViewModel highAlarmCurrent, IParameterViewModel lowAlarmCurrent)
        {
            if (alarmMode == null)
            {
                return string.Empty;
            }

            uint mode;
            if (!uint.TryParse(alarmMode.DisplayValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out mode))
            {
                return alarmMode.DisplayValueText;
            }

            switch (mode)
            {
                case HighAlarmMode:
                    return GetItemLabel(HighAlarmMode, highAlarmCurrent).Value;
                case LowAlarmMode:
                    return GetItemLabel(LowAlarmMode, lowAlarmCurrent).Value;
                default:
                    return alarmMode.DisplayValueText;
            }
        }

        /// <summary>
        /// Sets the alarm and saturation type after the limits the device holds: Standard or NAMUR when all
        /// four match that set, otherwise user defined.
        /// </summary>
        public void Init()
        {
            if (this.alarmSaturationType == null || this.disposed)
            {
                return;
            }

            float[] values = new float[this.limits.Length];
            for (int i = 0; i < this.limits.Length; i++)
            {
                if (this.limits[i] == null || this.limits[i].DeviceValue == null)
                {
                    return;
                }

                values[i] = Convert.ToSingle(this.limits[i].DeviceValue, CultureInfo.InvariantCulture);
            }

            uint type = UserDefinedType;
            if (Matches(values, StandardLimits))
            {
                type = StandardType;
            }
            else if (Matches(values, NamurLimits))
            {
                type = NamurType;
            }

            this.isUpdating = true;
            try
            {
                this.alarmSaturationType.DeviceParameter.Value.SetDeviceValue(type);
                this.alarmSaturationType.RefreshValue();
            }
            finally
            {
                this.isUpdating = false;
            }
        }

        /// <summary>
        /// Sets the type again after the device's limits and shows the parameters' texts again (after a
        /// write, a forced read, or a change of the language).
        /// </summary>
        public void Refresh()
        {
            this.Init();

            if (this.alarmSaturationType != null)
            {
                this.alarmSaturationType.RaisePropertyChanged(nameof(IParameterViewModel.DisplayValueText));
            }

            if (this.alarmMode != null)
            {
                this.alarmMode.RaisePropertyChanged(nameof(IParameterViewModel.DisplayValueText));
            }
        }

        /// <summary>
        /// Stops following the alarm and saturation type.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops following the alarm and saturation type.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing && this.alarmSaturationType != null)
            {
                this.alarmSaturationType.PropertyChanged -= this.AlarmSaturationTypeChanged;
            }

            this.disposed = true;
        }

        private static bool Matches(float[] values, float[] set)
        {
            for (int i = 0; i < set.Length; i++)
            {
                if (Math.Abs(values[i] - set[i]) > Tolerance)
                {
                    return false;
                }
            }

            return true;
        }

        private static LocalizedString GetItemLabel(uint mode, IParameterViewModel current)
        {
            string reference = mode == HighAlarmMode ? "STR_HighAlarm" : "STR_LowAlarm";
            if (current == null || string.IsNullOrEmpty(current.DisplayValue))
            {
                return new LocalizedString(reference);
            }

            // The value and unit are no keys of the string table: they go into the format as they are.
            string format = "{0} (" + current.DisplayValue + " " + current.DisplayUnit + ")";
            return new LocalizedStringFormat(format.Replace(" )", ")"), new LocalizedString(reference));
        }

        private static void SetItems(IParameterViewModel alarmMode, LocalizedString highAlarmLabel, LocalizedString lowAlarmLabel)
        {
            var validation = alarmMode?.ValidationInfo as ValueWithItemsParameterValidation<uint>;
            if (validation == null)
            {
                return;
            }

            validation.Items = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(HighAlarmMode, "HighAlarm", highAlarmLabel),
                new LocalizedEnumeratedParameterEntry(LowAlarmMode, "LowAlarm", lowAlarmLabel),
            };

            alarmMode.RaisePropertyChanged(nameof(IParameterViewModel.DisplayValueText));
        }

        private void AlarmSaturationTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.isUpdating || this.disposed || e.PropertyName != nameof(IParameterViewModel.DisplayValue))
            {
                return;
            }

            float[] set;
            switch (this.alarmSaturationType.ValidatedDisplayValue as uint?)
            {
                case StandardType:
                    set = StandardLimits;
                    break;
                case NamurType:
                    set = NamurLimits;
                    break;
                default:
                    // User defined: the limits stay as they are, for the user to enter.
                    return;
            }

            this.isUpdating = true;
            try
            {
                for (int i = 0; i < this.limits.Length; i++)
                {
                    if (this.limits[i] != null)
                    {
                        this.limits[i].DisplayValue = set[i].ToString(CultureInfo.CurrentCulture);
                    }
                }
            }
            finally
            {
                this.isUpdating = false;
            }
        }
    }
}
