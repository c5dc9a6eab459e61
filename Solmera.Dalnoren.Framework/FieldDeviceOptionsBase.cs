using System.Reflection;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Options are public properties found by reflection on the runtime type, so any public
    /// property a subclass adds can be read by its name.
    /// </summary>
    public abstract class FieldDeviceOptionsBase : ObservableObject, IFieldDeviceOptions
    {
        #region public properties for write protection
        /// <summary>
        /// A value indication whether the device is write protected
        /// </summary>
        public bool IsWriteProtected
        {
            get => isWriteProtected;
            set => Set(nameof(IsWriteProtected), ref isWriteProtected, value);
        }

        /// <summary>
        /// A value indication whether the device is write protected with password
        /// </summary>
        public bool IsWriteProtectedWithPassword
        {
            get => isWriteProtectedWithPassword;
            set => Set(nameof(IsWriteProtectedWithPassword), ref isWriteProtectedWithPassword, value);
        }

        /// <summary>
        /// A value indication whether the device is write protected by software
        /// </summary>
        public bool IsWriteProtectedSoftware
        {
            get => isWriteProtectedSoftware;
            set => Set(nameof(IsWriteProtectedSoftware), ref isWriteProtectedSoftware, value);
        }

        /// <summary>
        /// A value indication whether the device is write protected by hardware
        /// </summary>
        public bool IsWriteProtectedHardware
        {
            get => isWriteProtectedHardware;
            set => Set(nameof(IsWriteProtectedHardware), ref isWriteProtectedHardware, value);
        }

        private bool isWriteProtected = false;
        private bool isWriteProtectedWithPassword = false;
        private bool isWriteProtectedSoftware = false;
        private bool isWriteProtectedHardware = false;
        #endregion

        #region public properties for bluetooth and Gasbox
        /// <summary>
        /// NaN marks a range as not set. Test it with float.IsNaN, because NaN compares equal to
        /// nothing, not even itself.
        /// </summary>
        private float distanceRangeFrom = float.NaN;

        public float DistanceRangeFrom
        {
            get => distanceRangeFrom;
            set => Set(nameof(DistanceRangeFrom), ref distanceRangeFrom, value);
        }

        private float distanceRangeTo = float.NaN;

        public float DistanceRangeTo
        {
            get => distanceRangeTo;
            set => Set(nameof(DistanceRangeTo), ref distanceRangeTo, value);
        }
        #endregion

        #region get Options
        /// <summary>
        /// Get bool option
        /// </summary>
        /// <param name="optionName"></param>
        /// <returns>option value as bool</returns>
        public bool GetBoolOption(string optionName)
        {
            // The lookup is case-sensitive. A null name, or a name matching more than one
            // property, throws here, outside the try.
            PropertyInfo pi = GetType().GetProperty(optionName);
            if (pi != null)
            {
                try
                {
                    // The unboxing cast needs a bool property. Any other type, an indexer, or a
                    // throwing getter ends in the catch and yields false.
                    return (bool)pi.GetValue(this, null);
                }
                catch
                {
                    // saver this way
                }
            }
            // An unknown name and a non-bool property both give false. TryGetBoolOption tells
            // these cases apart from a real false.
            return false;
        }

        /// <summary>
        /// Try get bool option
        /// </summary>
        /// <param name="optionName">the option name of the option</param>
        /// <param name="optionValue">the bool option value</param>
        /// <returns>true if success</returns>
        public bool TryGetBoolOption(string optionName, out bool optionValue)
        {
            PropertyInfo pi = GetType().GetProperty(optionName);
            if (pi != null)
            {
                try
                {
                    optionValue = (bool)pi.GetValue(this, null);
                    // This returns true only when a bool was actually read.
                    return true;
                }
                catch
                {
                    // saver this way
                }
            }
            optionValue = false;
            return false;
        }

        /// <summary>
        /// Get uint option
        /// </summary>
        /// <param name="optionName"></param>
        /// <returns>option value as uint</returns>
        public uint GetUintOption(string optionName)
        {
            PropertyInfo pi = GetType().GetProperty(optionName);
            if (pi != null)
            {
                // There is no catch here. Unboxing needs exactly uint, so an int or other property
                // throws InvalidCastException. An unknown name gives 0.
                return (uint)pi.GetValue(this, null);
            }
            return 0;
        }
        #endregion
    }
}
