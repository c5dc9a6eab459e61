namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The state a page gives the quality information of a parameter (<see cref="ErrorDetailsQuality"/>).
    /// </summary>
    public enum ErrorDetailsQualityState
    {
        /// <summary>No quality information.</summary>
        None,

        /// <summary>The value is good.</summary>
        Ok,

        /// <summary>The value is good, without error.</summary>
        GoodNoError = Ok,

        /// <summary>The value was read.</summary>
        Read,

        /// <summary>The value did not change.</summary>
        NoChange,

        /// <summary>The value is not verified.</summary>
        UnVerified,

        /// <summary>The state is not known.</summary>
        Unknown,

        /// <summary>The value carries a warning.</summary>
        Warning,

        /// <summary>The value is not available.</summary>
        Unavailable,

        /// <summary>The value is bad.</summary>
        Bad,

        /// <summary>An operation on the value failed.</summary>
        Failure,

        /// <summary>The source of the value is in error.</summary>
        SourceError,

        /// <summary>The value is in error.</summary>
        Error,
    }
}
