// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: UserInterfaceBase (Init parameter, passed on, never invoked).
// The signature is not fixed by any call site; this one is an assumption.

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// Host callback that translates a text of the UIP.
    /// </summary>
    /// <param name="text">The text to translate.</param>
    /// <returns>The translated text.</returns>
    public delegate string TranslateUipEventHandler(string text);
}
