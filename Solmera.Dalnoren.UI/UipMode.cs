namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The mode a UIP is started in; it decides which menu the root page shows.
    /// </summary>
    public enum UipMode
    {
        /// <summary>
        /// Standard mode: the UIP configures and diagnoses a connected device.
        /// </summary>
        Standard = 0,

        /// <summary>
        /// Diagnostics mode: the UIP shows a backup file (.RMBAK).
        /// </summary>
        Diagnostics = 1,

        /// <summary>
        /// Particular diagnostics mode: the UIP shows an echo curve history database (.RMDB).
        /// </summary>
        ParticularDiagnostics = 2,

        /// <summary>
        /// Name the FENVANOR UIP uses for <see cref="Standard"/>.
        /// </summary>
        Offline = Standard,

        /// <summary>
        /// Name the FENVANOR UIP uses for <see cref="Diagnostics"/> (backup file).
        /// </summary>
        OnlineBackup = Diagnostics,

        /// <summary>
        /// Name the FENVANOR UIP uses for <see cref="ParticularDiagnostics"/> (echo curve database).
        /// </summary>
        OnlineEchoCurve = ParticularDiagnostics
    }
}
