using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Solmera.Dalnoren.Framework;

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
        /// Reads a configuration report template from a file: one template line a line, blank lines left out.
        /// </summary>
        /// <param name="filePath">The template file.</param>
        /// <returns>The template lines; null if the file could not be read.</returns>
        public static List<string> GetConfigTemplateFromFile(string filePath)
        {
            // Any read failure ends in null rather than an exception, so callers must test the
            // result for null.
            try
            {
                // Whitespace-only lines count as blank and are dropped, so every entry is a
                // template line.
                return File.ReadAllLines(filePath).Where(line => !string.IsNullOrWhiteSpace(line)).ToList();
            }
            catch (Exception exception)
            {
                Logger.Trace(exception, "The report template file '{0}' could not be read.", filePath);
                return null;
            }
        }

        /// <summary>
        /// Reads the default configuration report template, a resource of the UIP assembly (the calling assembly,
        /// else the loaded assembly holding a resource of that name), and writes it to <paramref name="filePath"/>
        /// for the user to change, if a file path is given.
        /// </summary>
        /// <param name="resourceName">The full name of the template resource.</param>
        /// <param name="filePath">The file to write the template to, or null.</param>
        /// <returns>The template lines, blank lines left out; null if there is no such resource.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetConfigTemplateFromRes(string resourceName, string filePath)
        {
            // GetCallingAssembly names the caller only because the NoInlining attribute keeps this
            // method from being inlined. If it were inlined, the caller's caller would be found
            // instead.
            Assembly assembly = FindResourceAssembly(Assembly.GetCallingAssembly(), resourceName);
            if (assembly == null)
            {
                Logger.Trace(TraceLevel.Error, "There is no report template resource '{0}'.", resourceName);
                return null;
            }

            string text;
            // The assembly was chosen because it lists this resource name, so the stream opened
            // here is not null.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            // A failed write is only logged. The template is still returned from the resource.
            if (!string.IsNullOrEmpty(filePath))
            {
                try
                {
                    File.WriteAllText(filePath, text);
                }
                catch (Exception exception)
                {
                    Logger.Trace(exception, "The report template file '{0}' could not be written.", filePath);
                }
            }

            // Splits on both Windows and Unix line ends. "\r\n" is listed first so it wins over
            // "\n" and leaves no stray '\r'. Blank lines are dropped as in the file reader.
            return text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Where(line => !string.IsNullOrWhiteSpace(line)).ToList();
        }

        /// <summary>
        /// Gives the text of a template in the current language.
        /// </summary>
        /// <param name="text">A string table key, or the English words of a text.</param>
        /// <returns>The text from the string table; the given text when the table holds no text for it.</returns>
        public static string GetTextLocalization(string text)
        {
            // Null gives the empty string. Blank text is returned as it is, untrimmed.
            if (string.IsNullOrWhiteSpace(text))
            {
                return text ?? string.Empty;
            }

            string trimmed = text.Trim();
            // The prefix is matched ordinally, so "str_Level" does not count as a key. A key is
            // passed to the string table as it stands.
            if (trimmed.StartsWith(KeyPrefix, System.StringComparison.Ordinal))
            {
                return ResourceManager.FindString(trimmed);
            }

            // Example: "Supply Voltage Low Alert" gives "STR_SupplyVoltageLowAlert".
            string key = ToKey(trimmed);
            string localized = ResourceManager.FindString(key);
            // A result equal to the key is taken as a miss, and the trimmed words are shown
            // instead of the key.
            return localized == key ? trimmed : localized;
        }

        /// <summary>
        /// Finds the assembly holding a resource: the given one, else a loaded one.
        /// </summary>
        private static Assembly FindResourceAssembly(Assembly callingAssembly, string resourceName)
        {
            // The calling assembly is tried first. If it lacks the resource, the first loaded
            // assembly holding it is used.
            if (callingAssembly != null && callingAssembly.GetManifestResourceNames().Contains(resourceName))
            {
                return callingAssembly;
            }

            // Dynamic assemblies are skipped because GetManifestResourceNames throws
            // NotSupportedException on them.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic)
                .FirstOrDefault(assembly => assembly.GetManifestResourceNames().Contains(resourceName));
        }

        /// <summary>
        /// Makes the string table key of English words: "STR_" and the words, each beginning with an upper
        /// case letter, without spaces and punctuation.
        /// </summary>
        private static string ToKey(string words)
        {
            var key = new StringBuilder(KeyPrefix);
            // Spaces, hyphens, underscores and slashes separate words, and other punctuation is
            // stripped from inside a word. Example: "Low-level/Alarm (Hi)" gives
            // "STR_LowLevelAlarmHi".
            foreach (string word in words.Split(new[] { ' ', '-', '_', '/' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                string letters = new string(word.Where(char.IsLetterOrDigit).ToArray());
                // A word made only of punctuation adds nothing to the key.
                if (letters.Length > 0)
                {
                    // Only the first character is raised and the rest keep their case, so "mA
                    // value" gives "STR_MAValue". The invariant culture keeps the upper-casing the
                    // same in every UI language.
                    key.Append(char.ToUpper(letters[0], CultureInfo.InvariantCulture)).Append(letters.Substring(1));
                }
            }

            return key.ToString();
        }
    }
}
