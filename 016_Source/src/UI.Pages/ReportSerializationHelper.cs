using System.Globalization;
using System.Linq;
using System.Text;

namespace Solmera.Dalnoren.UI.Pages.ServiceTools
{
    /// <summary>
    /// Reads the texts of the configuration report templates: a template line names its text either by a
    /// string table key ("STR_Level") or in English words ("HEADER2_Supply Voltage Low Alert"), which stand for
    /// the key made of the words ("STR_SupplyVoltageLowAlert").
    /// </summary>
    public static class ReportSerializationHelper
    {
        /// <summary>
        /// The prefix of the string table keys.
        /// </summary>
        private const string KeyPrefix = "STR_";

        /// <summary>
        /// Gives the text of a template in the current language.
        /// </summary>
        /// <param name="text">A string table key, or the English words of a text.</param>
        /// <returns>The text from the string table; the given text when the table holds no text for it.</returns>
        public static string GetTextLocalization(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text ?? string.Empty;
            }

            string trimmed = text.Trim();
            if (trimmed.StartsWith(KeyPrefix, System.StringComparison.Ordinal))
            {
                return ResourceManager.FindString(trimmed);
            }

            string key = ToKey(trimmed);
            string localized = ResourceManager.FindString(key);
            return localized == key ? trimmed : localized;
        }

        /// <summary>
        /// Makes the string table key of English words: "STR_" and the words, each beginning with an upper
        /// case letter, without spaces and punctuation.
        /// </summary>
        private static string ToKey(string words)
        {
            var key = new StringBuilder(KeyPrefix);
            foreach (string word in words.Split(new[] { ' ', '-', '_', '/' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                string letters = new string(word.Where(char.IsLetterOrDigit).ToArray());
                if (letters.Length > 0)
                {
                    key.Append(char.ToUpper(letters[0], CultureInfo.InvariantCulture)).Append(letters.Substring(1));
                }
            }

            return key.ToString();
        }
    }
}
