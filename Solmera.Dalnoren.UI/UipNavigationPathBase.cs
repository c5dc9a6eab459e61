namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Base of the classes that name a UIP's navigation paths (the keys of its page map) as constants.
    /// Path elements are separated by '\'; the first element names the page (or a menu category),
    /// the following ones are read by the page itself (sub page, variable, file path).
    /// </summary>
    public abstract class UipNavigationPathBase
    {
    }
}
