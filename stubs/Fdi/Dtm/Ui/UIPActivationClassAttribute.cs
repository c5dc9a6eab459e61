// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: 010 .../Fdi/UserInterface.xaml.cs ([UIPActivationClass]); 013 .../GARTAREX/Hart/UserInterface.xaml.cs
// ([global::Fdi.Dtm.Ui.UIPActivationClass]); 008 .../PluginAdapter.cs (GetCustomAttributes(typeof(UIPActivationClassAttribute), true)).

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
