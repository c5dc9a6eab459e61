using System.Globalization;
using System.Threading;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The language of the UIP (<see cref="UipUiTools.Localization"/>).
    /// </summary>
    public class UiLocalization
    {
        private readonly UipUiTools uipTools;

        /// <summary>
        /// Initializes a new instance of the <see cref="UiLocalization"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="culture">The culture the host asked for.</param>
        public UiLocalization(UipUiTools uipTools, CultureInfo culture)
        {
            this.uipTools = uipTools;
            // Without a culture from the host, the thread's UI culture at construction time is
            // taken.
            this.CurrentCulture = culture ?? CultureInfo.CurrentUICulture;
        }

        /// <summary>
        /// Gets the culture the UIP's texts are shown in.
        /// </summary>
        public CultureInfo CurrentCulture { get; private set; }

        /// <summary>
        /// Gets the two letter language code of the current culture ("en", "de", ...).
        /// </summary>
        public string CurrentLocale
        {
            get
            {
                return this.CurrentCulture.TwoLetterISOLanguageName;
            }
        }

        /// <summary>
        /// Takes the language of the settings (if set), makes it the UI culture and translates all pages.
        /// </summary>
        public void Translate()
        {
            GeneralUipSettings settings = this.uipTools.Settings;
            // A language code in the settings overrides the host's culture; an unknown code is
            // logged and the previous culture is kept.
            if (settings != null && !string.IsNullOrEmpty(settings.LanguageCode))
            {
                try
                {
                    this.CurrentCulture = CultureInfo.GetCultureInfo(settings.LanguageCode);
                }
                catch (CultureNotFoundException)
                {
                    Logger.Trace(TraceLevel.Warning, "Unknown language code '{0}' in the settings.", settings.LanguageCode);
                }
            }

            // The culture is set on the calling thread only, and before the pages translate, so
            // texts looked up during Translate come in the new language.
            Thread.CurrentThread.CurrentUICulture = this.CurrentCulture;
            // Without navigation or a root page, only the culture changes.
            this.uipTools.Navigation?.RootPage?.Translate();
        }
    }
}
