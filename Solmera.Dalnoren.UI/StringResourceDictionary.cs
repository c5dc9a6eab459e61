using System.Windows;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The texts of the string table as resources ("STR_..." keys, in the current UI language), for the controls that
    /// look texts up with FindResource; the libraries' Resources/Strings/strings_en.xaml are this dictionary.
    /// </summary>
    public class StringResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringResourceDictionary"/> class with the texts of all keys.
        /// </summary>
        public StringResourceDictionary()
        {
            // Each key is filled once, when the dictionary is built, so a later change of language
            // does not reach these values.
            foreach (string key in ResourceManager.StringKeys)
            {
                // The indexer overwrites, so a key listed twice keeps the last text found.
                this[key] = ResourceManager.FindString(key);
            }
        }
    }
}
