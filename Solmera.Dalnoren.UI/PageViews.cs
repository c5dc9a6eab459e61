using System;
using System.Collections.Generic;
using System.Reflection;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The one lookup of the view that shows a page; the root views, the tabbed pages, the wizards and the dialogs
    /// show their pages through it (<see cref="PageViewSelector"/>). FooView shows FooViewModel, also
    /// FooHartViewModel, FooFieldbusViewModel, FooViewModelHart and FooViewModelBase (when there is no FooHartView),
    /// FooPageBase and the pages derived from these; the proof test wizards (PtFeatureAViewModel, ...) are shown by
    /// PtFeatureView, the GARTAREX Fieldbus UpgradeViewModel (no UpgradeView beside it) by DeviceInfoUpgradeView, the
    /// verification record by SmartMeterVerificationSimpleResultView, GARTAREX HART's device setup display tab
    /// (DeviceSetupDisplayViewModel, no DeviceSetupDisplayView) by DeviceSetupDisplayHartView. The view
    /// is looked for in the namespace and assembly of the page type, of its base types, then of the UIP (its assembly,
    /// whose name is its namespace, and the views linked into it from GARTAREX HART: DiagOverviewView); the page
    /// bases of this assembly have no views. A page may have none (startup pages).
    /// </summary>
    public static class PageViews
    {
        private static readonly string[] ProtocolNames = { "Hart", "Fieldbus" };

        private static readonly string[] PageSuffixes = { "ViewModel", "PageBase" };

        private static readonly Dictionary<string, string> OtherViewNames = new Dictionary<string, string>
        {
            { "ProofTestWizardRootPage", "PtFeatureView" },
            { "Solmera.Dalnoren.GARTAREX.Fieldbus.UpgradeViewModel", "DeviceInfoUpgradeView" },
            { "Solmera.Dalnoren.GARTAREX.DeviceSetupDisplayViewModel", "DeviceSetupDisplayHartView" },
            { "SmartMeterVerificationRecordViewModel", "SmartMeterVerificationSimpleResultView" },
        };

        // The namespace of the views that a UIP links in from GARTAREX HART: DiagOverviewView, the overview of a backup file
        private const string LinkedViewNamespace = "Solmera.Dalnoren.GARTAREX.Hart";

        /// <summary>
        /// Finds the view type of a page type.
        /// </summary>
        /// <param name="pageType">The type of the page (its view model).</param>
        /// <param name="uipAssembly">The UIP assembly, or null.</param>
        /// <returns>The view type; null when the page has none.</returns>
        public static Type FindViewType(Type pageType, Assembly uipAssembly)
        {
            var places = new List<KeyValuePair<Assembly, string>>();
            // Stops at this assembly, whose page bases have no views. Places are listed from the
            // most derived type up.
            for (Type type = pageType; type != null && type.Assembly != typeof(PageViews).Assembly; type = type.BaseType)
            {
                places.Add(new KeyValuePair<Assembly, string>(type.Assembly, type.Namespace));
            }

            if (uipAssembly != null)
            {
                // The UIP assembly's name is used as its namespace.
                places.Add(new KeyValuePair<Assembly, string>(uipAssembly, uipAssembly.GetName().Name));
                places.Add(new KeyValuePair<Assembly, string>(uipAssembly, LinkedViewNamespace));
            }

            // For each type, most derived first, every name is tried in every place. The first
            // type found wins.
            for (Type type = pageType; type != null && type.Assembly != typeof(PageViews).Assembly; type = type.BaseType)
            {
                // Strips the generic arity: "FooViewModel`1" becomes "FooViewModel".
                foreach (string viewName in GetViewNames(type.Name.Split('`')[0], type.FullName))
                {
                    foreach (KeyValuePair<Assembly, string> place in places)
                    {
                        // With false, a missing type gives null instead of an exception.
                        Type viewType = place.Key.GetType(place.Value + "." + viewName, false);
                        if (viewType != null)
                        {
                            return viewType;
                        }
                    }
                }
            }

            return null;
        }

        private static IEnumerable<string> GetViewNames(string pageName, string fullName)
        {
            string viewName;
            // The explicit names come first, by short name or by full name.
            if (OtherViewNames.TryGetValue(pageName, out viewName) || OtherViewNames.TryGetValue(fullName, out viewName))
            {
                yield return viewName;
            }

            foreach (string suffix in PageSuffixes)
            {
                // The first occurrence counts, and a name that starts with the suffix or lacks it
                // is skipped. Examples: "FooViewModelBase" gives stem "Foo", then "FooView".
                // "FooHartViewModel" gives "FooHartView", then "FooView".
                int index = pageName.IndexOf(suffix, StringComparison.Ordinal);
                if (index <= 0)
                {
                    continue;
                }

                string stem = pageName.Substring(0, index);
                yield return stem + "View";
                foreach (string protocol in ProtocolNames)
                {
                    // The protocol is stripped only from the end of the stem.
                    if (stem.EndsWith(protocol, StringComparison.Ordinal))
                    {
                        yield return stem.Substring(0, stem.Length - protocol.Length) + "View";
                    }
                }
            }
        }
    }
}
