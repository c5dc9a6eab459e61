namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// Called when the user presses the Cancel button of a progress dialog.
    /// </summary>
    public delegate void CancelProgressCallback();
}
