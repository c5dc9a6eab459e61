namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The state of a measured variable as its status parameter reports it; pages colour the variable by it.
    /// </summary>
    public enum ParameterStatusState
    {
        /// <summary>The status did not change.</summary>
        NoChange,

        /// <summary>The value is good.</summary>
        Good,

        /// <summary>Same as <see cref="Good"/>.</summary>
        Normal = Good,

        /// <summary>Same as <see cref="Good"/>.</summary>
        Ok = Good,

        /// <summary>Same as <see cref="Good"/>.</summary>
        Valid = Good,

        /// <summary>The value is usable but of limited quality.</summary>
        Fair,

        /// <summary>The value is uncertain.</summary>
        Poor,

        /// <summary>The value is unstable.</summary>
        Unstable,

        /// <summary>The value is simulated.</summary>
        Simulated,

        /// <summary>Same as <see cref="Simulated"/>: the pages name the simulation bit of a status so too.</summary>
        Warning = Simulated,

        /// <summary>Same as <see cref="Simulated"/>: the pages name the simulation bit of a status so too.</summary>
        Unavailable = Simulated,

        /// <summary>The value is bad.</summary>
        Bad,

        /// <summary>Same as <see cref="Bad"/>.</summary>
        Invalid = Bad,

        /// <summary>The value is in error.</summary>
        Error,
    }
}
