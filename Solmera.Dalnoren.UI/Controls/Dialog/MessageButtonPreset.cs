namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// The set of buttons a message dialog shows (in the order they appear, left to right).
    /// </summary>
    public enum MessageButtonPreset
    {
        /// <summary>
        /// An OK button.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// An OK button (upper-case name).
        /// </summary>
        OK = Ok,

        /// <summary>
        /// An OK button only.
        /// </summary>
        OkOnly = Ok,

        /// <summary>
        /// An OK button only.
        /// </summary>
        OkButton = Ok,

        /// <summary>
        /// OK and Cancel buttons.
        /// </summary>
        OkCancel = 1,

        /// <summary>
        /// OK and Cancel buttons (upper-case name).
        /// </summary>
        OKCancel = OkCancel,

        /// <summary>
        /// Cancel and OK buttons.
        /// </summary>
        CancelOk = 2,

        /// <summary>
        /// Yes and No buttons.
        /// </summary>
        YesNo = 3,

        /// <summary>
        /// Yes, No and Cancel buttons.
        /// </summary>
        YesNoCancel = 4,

        /// <summary>
        /// Cancel, Yes and No buttons.
        /// </summary>
        CancelYesNo = 5,

        /// <summary>
        /// Retry and Cancel buttons.
        /// </summary>
        RetryCancel = 6,

        /// <summary>
        /// Abort, Retry and Ignore buttons.
        /// </summary>
        AbortRetryIgnore = 7,

        /// <summary>
        /// Close and Retry buttons.
        /// </summary>
        CloseRetry = 8,

        /// <summary>
        /// A Close button.
        /// </summary>
        Close = 9,

        /// <summary>
        /// A Cancel button.
        /// </summary>
        Cancel = 10,

        /// <summary>
        /// An Abort button.
        /// </summary>
        Abort = 11,

        /// <summary>
        /// A Retry button.
        /// </summary>
        Retry = 12,

        /// <summary>
        /// An Accept button.
        /// </summary>
        Accept = 13,

        /// <summary>
        /// An Accept button.
        /// </summary>
        AcceptButton = Accept,

        /// <summary>
        /// A Done button.
        /// </summary>
        Done = 14,

        /// <summary>
        /// A Yes button.
        /// </summary>
        Yes = 15,

        /// <summary>
        /// A No button.
        /// </summary>
        No = 16,
    }
}
