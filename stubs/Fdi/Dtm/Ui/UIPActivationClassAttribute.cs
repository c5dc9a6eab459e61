// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: the UserInterface class of each UIP (Solmera.Dalnoren.FENVANOR.Hart, .GARTAREX.Fieldbus and .GARTAREX.Hart:
// [UIPActivationClass]); PluginAdapter (GetCustomAttributes(typeof(UIPActivationClassAttribute), true)).

using System;

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// Marks the class of a UIP assembly that the host creates and initializes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class UIPActivationClassAttribute : Attribute
    {
    }
}
