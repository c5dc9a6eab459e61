using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// How a page treats a parameter it shows: whether it is read from the device, polled, edited and written,
    /// kept only locally, or converted to the presentation unit. The basic behaviours are single flags; the
    /// other names are the combinations the pages use.
    /// </summary>
    [Flags]
    public enum ParameterHandling
    {
        /// <summary>Not read, not written, not polled: the value is only held.</summary>
        None = 0,

        /// <summary>Read from the device when the page refreshes its values.</summary>
        Read = 0x01,

        /// <summary>Edited on the page and written to the device when the page applies its changes.</summary>
        Write = 0x02,

        /// <summary>Read again periodically while the page is shown.</summary>
        Poll = 0x04,

        /// <summary>A value of the UIP itself: never read from or written to the device.</summary>
        Local = 0x08,

        /// <summary>Shown in the presentation unit, converted from and to the device unit.</summary>
        ConvertChangeUnit = 0x10,

        /// <summary>Shown only: the user never edits it.</summary>
        DisplayOnly = 0x20,

        /// <summary>Read each time it is accessed instead of taking the cached device value.</summary>
        ReadNewEachAccess = 0x40,

        /// <summary>Its device value changes are listened for and shown at once.</summary>
        EventListening = 0x80,

        /// <summary>Read from the device, then edited and written: the usual handling.</summary>
        Normal = Read | Write,

        /// <summary>Same as <see cref="Normal"/>.</summary>
        Standard = Normal,

        /// <summary>Same as <see cref="Normal"/>.</summary>
        ReadWrite = Normal,

        /// <summary>Same as <see cref="Normal"/>.</summary>
        Read_Write = Normal,

        /// <summary>Same as <see cref="Normal"/>.</summary>
        ReadAndWrite = Normal,

        /// <summary>Read and written, mapped between device and page values.</summary>
        ReadAndWriteMap = Normal,

        /// <summary>Edited on the page and written: same as <see cref="Normal"/>.</summary>
        EditOnPage = Normal,

        /// <summary>Read and written; its error status is reported on the page.</summary>
        HANDLE_ERROR = Normal,

        /// <summary>Read and written; the entered value is validated before writing.</summary>
        ValidateValue = Normal,

        /// <summary>Read and written, shown as radio buttons.</summary>
        IsRadioButton = Normal,

        /// <summary>Read on change and written: same as <see cref="Normal"/>.</summary>
        OnChange = Normal,

        /// <summary>Read and written; takes the device value when the page is downloaded.</summary>
        UseDeviceValueDownload = Normal,

        /// <summary>Written only when the page is left after arming: same as <see cref="Normal"/>.</summary>
        WriteOnArmAndExit = Normal,

        /// <summary>Kept as read once and written: same as <see cref="Normal"/>.</summary>
        Preserved = Normal,

        /// <summary>Written at once on change: same as <see cref="Normal"/>.</summary>
        Immediate = Normal,

        /// <summary>Written and refreshed after writing: same as <see cref="Normal"/>.</summary>
        NeedUpdate = Normal,

        /// <summary>Read and written without limits on the entered value beyond its validation.</summary>
        Unlimited = Normal,

        /// <summary>Read and written, its value kept between page visits.</summary>
        Keep = Normal,

        /// <summary>Read and written, the page changes with its value.</summary>
        ChangePage = Normal,

        /// <summary>Read and written; the page is told when it changes.</summary>
        StaticAndWriteObserver = Normal | EventListening,

        /// <summary>Read only: shown, never written.</summary>
        ReadOnly = Read | DisplayOnly,

        /// <summary>Same as <see cref="ReadOnly"/>.</summary>
        Readonly = ReadOnly,

        /// <summary>Same as <see cref="ReadOnly"/>.</summary>
        readOnly = ReadOnly,

        /// <summary>Same as <see cref="ReadOnly"/> (the input, read only).</summary>
        I = ReadOnly,

        /// <summary>Same as <see cref="ReadOnly"/>.</summary>
        IsDisplayOnly = ReadOnly,

        /// <summary>Same as <see cref="ReadOnly"/>.</summary>
        OnlyDisplayable = ReadOnly,

        /// <summary>Same as <see cref="ReadOnly"/>.</summary>
        IsDisplayed = ReadOnly,

        /// <summary>Same as <see cref="ReadOnly"/>.</summary>
        ReadForDisplay = ReadOnly,

        /// <summary>Same as <see cref="ReadOnly"/>.</summary>
        DisplayValue = ReadOnly,

        /// <summary>Same as <see cref="ReadOnly"/>.</summary>
        Visible = ReadOnly,

        /// <summary>Shown as its raw binary value, read only.</summary>
        BinaryValueView = ReadOnly,

        /// <summary>Shown as its raw value, read only.</summary>
        Raw = ReadOnly,

        /// <summary>A unit parameter, read only.</summary>
        Units = ReadOnly,

        /// <summary>A unit parameter, read only.</summary>
        Unit = ReadOnly,

        /// <summary>A GARTAREX unit parameter whose enumeration identifiers are kept, read only.</summary>
        R5408ReadOnlyWithIdentifiers = ReadOnly,

        /// <summary>The device's values, read only.</summary>
        DeviceValues = ReadOnly,

        /// <summary>Read once when the page loads.</summary>
        ReadOnce = ReadOnly,

        /// <summary>Read when the page asks for it.</summary>
        ReadOnRequest = ReadOnly,

        /// <summary>Same as <see cref="ReadOnRequest"/>.</summary>
        OnRequest = ReadOnRequest,

        /// <summary>Same as <see cref="ReadOnRequest"/>.</summary>
        ReadOnDemand = ReadOnRequest,

        /// <summary>Read first, before the other parameters of the page.</summary>
        ReadFirst = ReadOnly,

        /// <summary>Read from the device, read only.</summary>
        ReadFromDevice = ReadOnly,

        /// <summary>Same as <see cref="ReadFromDevice"/>.</summary>
        GetFromDevice = ReadOnly,

        /// <summary>Read while no other process runs, read only.</summary>
        ReadNotInProcess = ReadOnly,

        /// <summary>Read, shown, and the user is asked to update it elsewhere.</summary>
        DisplayAndPromptUpdate = ReadOnly,

        /// <summary>Shown and updated whenever it changes.</summary>
        ShowAndUpdateValue = ReadOnly | EventListening,

        /// <summary>Only the cached device value is shown.</summary>
        Cached = ReadOnly,

        /// <summary>The cached device value is shown and refreshed on request.</summary>
        UpdatableCached = ReadOnly,

        /// <summary>Read once, static while the page is shown.</summary>
        Static = ReadOnly,

        /// <summary>Only changes are reported, read only.</summary>
        OnlyChanges = ReadOnly | EventListening,

        /// <summary>Taken directly from the device data, read only.</summary>
        DirectData = ReadOnly,

        /// <summary>Read again on each refresh of the page.</summary>
        Refresh = ReadOnly | ReadNewEachAccess,

        /// <summary>Same as <see cref="Refresh"/>.</summary>
        Refreshable = Refresh,

        /// <summary>Volatile with time: read again on each refresh.</summary>
        VolatileTime = Refresh,

        /// <summary>Polled while the page is shown, read only.</summary>
        Polled = ReadOnly | Poll,

        /// <summary>Same as <see cref="Polled"/>.</summary>
        Polling = Polled,

        /// <summary>Same as <see cref="Polled"/>.</summary>
        Continuous = Polled,

        /// <summary>Same as <see cref="Polled"/>.</summary>
        Dynamic = Polled,

        /// <summary>Same as <see cref="Polled"/>.</summary>
        Monitored = Polled,

        /// <summary>Written only, never read back.</summary>
        WriteOnly = Write,

        /// <summary>Same as <see cref="WriteOnly"/>.</summary>
        WriteToDevice = Write,

        /// <summary>Held in the device's shadow values only, read only.</summary>
        ShadowOnly = ReadOnly,

        /// <summary>Kept only in the UIP: never read or written.</summary>
        LocalOnly = Local,

        /// <summary>A local value the user enters in the presentation unit.</summary>
        UserConvertedValue = Local | ConvertChangeUnit,

        /// <summary>A required entry of the page: read and written.</summary>
        Required = Normal,

        /// <summary>Neither read nor written by the page.</summary>
        Ignore = None,

        /// <summary>The handling is not known: neither read nor written.</summary>
        Undefined = None,

        /// <summary>All behaviours: read, written, polled.</summary>
        All = Read | Write | Poll | ConvertChangeUnit | EventListening,
    }
}
