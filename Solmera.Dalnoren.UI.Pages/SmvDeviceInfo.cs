using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// This class defines all information about a device required to identify correct records.
    /// </summary>
    public class SmvDeviceInfo
    {
        /// <summary>
        /// Gets or sets the device name.
        /// </summary>
        public string DeviceName
        {
            // These are plain auto-properties with no defaults. The strings and Tags stay null
            // until assigned, and nothing here validates the '|'-separated formats.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the list of device tags.
        /// </summary>
        public List<string> Tags
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the device serial number.
        /// </summary>
        public string SerialNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the device model code.
        /// </summary>
        public string ModelCode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the option name that allows the use of SMV for professional users.
        /// </summary>
        public string ProfessionalOptionName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the object handling dynamic unit parameters.
        /// </summary>
        public DynamicUnitParameterHandler UnitHandler
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the string separated with '|' containing parameters used to retrieve
        /// the proof test type.
        /// </summary>
        public string ProofTestTypeParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the string separated with '|' containing parameters used to retrieve
        /// the proof test date.
        /// </summary>
        public string ProofTestDateParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the string separated with '|' containing parameters used to retrieve
        /// the proof test result.
        /// </summary>
        public string ProofTestResultParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the string separated with '|' containing parameters used to retrieve
        /// the proof test checksum.
        /// </summary>
        public string ProofTestCheckSumParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the string separated with '|' containing parameters used to retrieve
        /// the device Serial Number.
        /// </summary>
        public string DeviceInfoSerialNumberParameters
        {
            get;
            set;
        }
    }
}
