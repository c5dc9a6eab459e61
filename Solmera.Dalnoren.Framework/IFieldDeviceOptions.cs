using System.ComponentModel;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The options of a device: write protection and the software options it has.
    /// </summary>
    public interface IFieldDeviceOptions : INotifyPropertyChanged
    {
        bool IsWriteProtected { get; set; }

        bool IsWriteProtectedWithPassword { get; set; }

        bool IsWriteProtectedSoftware { get; set; }

        bool IsWriteProtectedHardware { get; set; }

        /// <summary>
        /// Option names are property names, read by reflection in FieldDeviceOptionsBase. An
        /// unknown or non-bool option gives false.
        /// </summary>
        bool GetBoolOption(string optionName);

        bool TryGetBoolOption(string optionName, out bool optionValue);

        uint GetUintOption(string optionName);
    }
}
