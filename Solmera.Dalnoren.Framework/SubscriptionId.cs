namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Defines unique identifier.
    /// </summary>
    public sealed class SubscriptionId : BaseId<SubscriptionId>
    {
    }
}
