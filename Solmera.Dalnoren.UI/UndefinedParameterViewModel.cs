using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A parameter of no known type (or one the device does not have): its value is shown as text and an
    /// entered text is taken as it is.
    /// </summary>
    public class UndefinedParameterViewModel : ParameterViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UndefinedParameterViewModel"/> class.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="handling">How the page treats the parameter.</param>
        public UndefinedParameterViewModel(IParameter parameter, ParameterHandling handling = ParameterHandling.None)
            : base(parameter, handling)
        {
            // The display is filled while the view model is built, so the value shows before any
            // later refresh.
            this.RefreshDisplay(true);
        }

        /// <inheritdoc/>
        protected override object Parse(string text)
        {
            // Any text is accepted, so an earlier validation message is cleared and the text
            // itself becomes the value.
            this.ErrorStatus.Validation.ClearInfo();
            return text;
        }
    }
}
