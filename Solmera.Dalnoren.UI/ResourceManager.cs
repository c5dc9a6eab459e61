using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The texts and images of the UIPs by key. "STR_..." keys give texts from the string table embedded in
    /// this assembly (Strings.txt, English; a table Strings.&lt;language&gt;.txt, when embedded, is taken first
    /// for that UI language); "IMG_..." keys give the pack URI of the image of that name (Images/&lt;name&gt;.png
    /// of this assembly) unless the table names another. A key not found is given back as it is.
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>
        /// The name of the embedded English string table, at the end of its manifest resource name.
        /// </summary>
        private const string StringTableName = "Strings.txt";

        private const string StringKeyPrefix = "STR_";

        private const string ImageKeyPrefix = "IMG_";

        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Cached by culture name, ignoring case. The empty name stands for the English table. A
        /// table that is not embedded is cached as an empty dictionary, so it is searched for only
        /// once.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Tables =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets the "STR_..." keys of the UIP's own (English) string table.
        /// </summary>
        internal static IEnumerable<string> StringKeys
        {
            // Only "STR_" keys are listed. "IMG_" or other entries in the same table are left out.
            get { return GetTable(string.Empty).Keys.Where(key => key.StartsWith(StringKeyPrefix, StringComparison.Ordinal)); }
        }

        /// <summary>
        /// Gives the text of a key in the current UI language, or the image URI of an "IMG_" key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The text; the key itself when the table does not hold it.</returns>
        public static string FindString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                // A null key gives an empty string. An empty key gives itself back.
                return key ?? string.Empty;
            }

            string text;
            CultureInfo culture = CultureInfo.CurrentUICulture;
            // Walks from the UI culture up through its parents. For example, "de-CH" tries
            // Strings.de-CH.txt, then Strings.de.txt. The invariant culture has an empty name and
            // ends the loop, so the English table is reached only through FindLocalString.
            while (culture != null && !string.IsNullOrEmpty(culture.Name))
            {
                if (GetTable(culture.Name).TryGetValue(key, out text))
                {
                    return text;
                }

                culture = culture.Parent;
            }

            return FindLocalString(key);
        }

        /// <summary>
        /// Gives the text of a key from the UIP's own (English) string table, whatever the UI language.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The text; the key itself when the table does not hold it.</returns>
        public static string FindLocalString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key ?? string.Empty;
            }

            string text;
            if (GetTable(string.Empty).TryGetValue(key, out text))
            {
                return text;
            }

            if (key.StartsWith(ImageKeyPrefix, StringComparison.Ordinal))
            {
                // An "IMG_" key the table does not name maps by its suffix. For example,
                // "IMG_Save" gives .../Images/Save.png.
                return "pack://application:,,,/Solmera.Dalnoren.UI;component/Images/" + key.Substring(ImageKeyPrefix.Length) + ".png";
            }

            return key;
        }

        /// <summary>
        /// Replaces the "STR_..." keys that a view's XAML sets as texts (text blocks, contents, headers, tool
        /// tips, ...) by their texts in the current UI language, through the whole tree of the element. A key
        /// replaced once is remembered, so that a later call translates the element again.
        /// </summary>
        /// <param name="element">The root element, usually the view itself.</param>
        public static void CheckResources(DependencyObject element)
        {
            if (element == null)
            {
                return;
            }

            var visited = new HashSet<DependencyObject>();
            var pending = new Stack<DependencyObject>();
            pending.Push(element);
            while (pending.Count > 0)
            {
                DependencyObject current = pending.Pop();
                // Skips an object reached a second time, so it is not translated twice.
                if (!visited.Add(current))
                {
                    continue;
                }

                TranslateElement(current);
                // Only the logical tree is walked, so elements created by control templates are
                // not reached.
                foreach (object child in LogicalTreeHelper.GetChildren(current))
                {
                    var childObject = child as DependencyObject;
                    if (childObject != null)
                    {
                        pending.Push(childObject);
                    }
                }
            }
        }

        private static void TranslateElement(DependencyObject element)
        {
            var textBlock = element as TextBlock;
            if (textBlock != null)
            {
                TranslateProperty(element, TextBlock.TextProperty);
            }

            // A HeaderedContentControl is also a ContentControl, so both its Content and its
            // Header are checked.
            if (element is ContentControl)
            {
                TranslateProperty(element, ContentControl.ContentProperty);
            }

            if (element is HeaderedContentControl)
            {
                TranslateProperty(element, HeaderedContentControl.HeaderProperty);
            }

            if (element is HeaderedItemsControl)
            {
                TranslateProperty(element, HeaderedItemsControl.HeaderProperty);
            }

            if (element is DataGridColumn)
            {
                TranslateProperty(element, DataGridColumn.HeaderProperty);
            }

            if (element is FrameworkElement)
            {
                TranslateProperty(element, FrameworkElement.ToolTipProperty);
            }
        }

        private static void TranslateProperty(DependencyObject element, DependencyProperty property)
        {
            var keys = element.GetValue(TranslatedKeys.KeysProperty) as Dictionary<DependencyProperty, string>;
            string key;
            // Once a key is recorded, it is used again. After the first call the property holds
            // the translated text, which no longer starts with "STR_".
            if (keys == null || !keys.TryGetValue(property, out key))
            {
                // Only a text set locally (in XAML) is a key; bound or inherited values are left alone.
                if (element.ReadLocalValue(property) == DependencyProperty.UnsetValue)
                {
                    return;
                }

                key = element.GetValue(property) as string;
                // Only a string value can be a key. Content that is an element is left as it is.
                if (key == null || !key.StartsWith(StringKeyPrefix, StringComparison.Ordinal))
                {
                    return;
                }

                if (keys == null)
                {
                    keys = new Dictionary<DependencyProperty, string>();
                    element.SetValue(TranslatedKeys.KeysProperty, keys);
                }

                keys[property] = key;
            }

            // Sets a local value over the XAML one. From then on the stored key, not the current
            // value, decides the text.
            element.SetValue(property, FindString(key));
        }

        private static Dictionary<string, string> GetTable(string cultureName)
        {
            // The lookup and the load share one lock, so each table is loaded only once even with
            // parallel callers.
            lock (SyncRoot)
            {
                Dictionary<string, string> table;
                if (!Tables.TryGetValue(cultureName, out table))
                {
                    table = LoadTable(string.IsNullOrEmpty(cultureName) ? StringTableName : "Strings." + cultureName + ".txt");
                    Tables.Add(cultureName, table);
                }

                return table;
            }
        }

        /// <summary>
        /// Reads an embedded string table: one "KEY=text" a line; "\n" in a text is a line break; empty lines
        /// and lines starting with '#' are skipped.
        /// </summary>
        private static Dictionary<string, string> LoadTable(string tableName)
        {
            var table = new Dictionary<string, string>(StringComparer.Ordinal);
            Assembly assembly = typeof(ResourceManager).Assembly;
            // Matches the exact name or a ".Strings.txt" suffix, as the manifest name carries the
            // namespace in front. The dot keeps a name such as "MyStrings.txt" from matching. The
            // first match wins.
            string resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(name => name.Equals(tableName, StringComparison.OrdinalIgnoreCase)
                    || name.EndsWith("." + tableName, StringComparison.OrdinalIgnoreCase));
            if (resourceName == null)
            {
                // A missing table gives an empty one, so every key falls through to the next
                // lookup.
                return table;
            }

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0 || line[0] == '#')
                    {
                        continue;
                    }

                    int separator = line.IndexOf('=');
                    // Lines without '=' or with nothing before it are skipped. A '#' counts as a
                    // comment only in the first column.
                    if (separator <= 0)
                    {
                        continue;
                    }

                    string key = line.Substring(0, separator).Trim();
                    // The key is trimmed but the text is not. A later line with the same key
                    // overrides an earlier one.
                    table[key] = line.Substring(separator + 1).Replace("\\n", "\n");
                }
            }

            return table;
        }

        /// <summary>
        /// The keys an element's texts were translated from, kept so that the element can be translated again
        /// (apart from the string lookups, so that these need no WPF).
        /// </summary>
        private static class TranslatedKeys
        {
            /// <summary>
            /// The attached property holding the keys by the property they were set in.
            /// </summary>
            public static readonly DependencyProperty KeysProperty = DependencyProperty.RegisterAttached(
                "Keys", typeof(Dictionary<DependencyProperty, string>), typeof(TranslatedKeys), new PropertyMetadata(null));
        }
    }
}
