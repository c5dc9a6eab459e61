namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The priority of a queued device operation; lower values are served first.
    /// </summary>
    public enum QueuePriority
    {
        RealTime = 0,
        High = 1,
        Normal = 2,
        Low = 3,
        Background = Low
    }
}
