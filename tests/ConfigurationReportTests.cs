using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Fieldbus;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Hart;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages.ServiceTools;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// What the configuration reports read: the template each UIP ships (read the way its ConfigurationReportCreator reads
    /// it) and the logo of the title pages. The creators themselves hold WPF types and do not load under Mono.
    /// </summary>
    public class ConfigurationReportTests
    {
        /// <summary>
        /// The line prefixes of ConfigurationReportCreatorBase.ProcessString that name no device parameter.
        /// </summary>
        private static readonly string[] NoParameterPrefixes = { "HEADER1_", "HEADER2_", "HEADER3_", "TEXT_", "TEXTBOLD_", "PAGEBREAK_", "CTL_", "LOCAL_" };

        /// <summary>
        /// The items the report creators label with a string of their own instead of the item's parameter or bit name.
        /// </summary>
        private static readonly string[] OwnLabelItems = { "DeviceInfo-ApplSWVerNum", "CM_Display-LCDDisplayItems:UserDefined", "DeviceInfo-SwFuncActive:HLA_Support", "CM_HostData-Scratch_49" };

        /// <summary>
        /// FieldDevice needs an options object. This one adds nothing to FieldDeviceOptionsBase, so
        /// only its defaults apply.
        /// </summary>
        private sealed class Options : FieldDeviceOptionsBase
        {
        }

        /// <summary>
        /// One row per report creator: the creator type, whose assembly holds both the device files
        /// and the template; a data service of the device's protocol; the device info to load; and
        /// the template's manifest resource name.
        /// </summary>
        public static IEnumerable<object[]> Templates()
        {
            yield return new object[]
            {
                typeof(GARTAREX.Hart.ConfigurationReportCreator), new SolmeraHartDeviceDataService(),
                new SolmeraFieldDeviceInfo(ProtocolType.Hart, 0x26, 0x7A, 1, "1D0", "1.0"),
                "Solmera.Dalnoren.GARTAREX.Hart.Pages.ServiceTools.Maintenance.Backup.ConfigurationReport.267Acfgrpt.txt",
            };
            yield return new object[]
            {
                typeof(GARTAREX.Fieldbus.ConfigurationReportCreator), new SolmeraFieldbusDeviceDataService(),
                new SolmeraFieldDeviceInfo(ProtocolType.Fieldbus, 0x1151, 0x5408, 1, "1D0", "1.0"),
                "Solmera.Dalnoren.GARTAREX.Fieldbus.Pages.ServiceTools.Maintenance.Backup.ConfigurationReport.11515408cfgrpt.txt",
            };
            yield return new object[]
            {
                typeof(FENVANOR.Hart.ConfigurationReportCreator), new SolmeraHartDeviceDataService(),
                new SolmeraFieldDeviceInfo(ProtocolType.Hart, 0x26, 0x93, 1, "1B0", "1.0"),
                "Solmera.Dalnoren.FENVANOR.Hart.Pages.ServiceTools.Maintenance.Backup.ConfigurationReport.2693cfgrpt.txt",
            };
        }

        [Theory]
        [MemberData(nameof(Templates))]
        public void ShippedTemplateNamesOnlyParametersOfTheDeviceFiles(Type creator, DeviceDataService dataService, SolmeraFieldDeviceInfo info, string resourceName)
        {
            using (var device = new FieldDevice(null, new Options()) { DataService = dataService })
            {
                // Device files are looked up among the embedded resources of the creator's own
                // assembly. The prefix ends in a dot so that file names can follow it directly.
                device.InternalDeviceLocation = creator.Assembly.GetName().Name + ".DeviceFiles.";
                device.LoadDeviceInfo(info, creator.Assembly);
                Dictionary<string, IParameter> parameters = device.GetAllParameters();

                // A renamed or missing template fails here by name, before the template reader is
                // reached.
                Assert.Contains(resourceName, creator.Assembly.GetManifestResourceNames());
                List<string> template = ReportSerializationHelper.GetConfigTemplateFromRes(resourceName, null);

                // An item is "<parameter>" or "<bit field>:<bit>", optionally followed by "|<value>|<sign>|<parameter[:bit]>".
                var unknown = new List<string>();
                var unlabelled = new List<string>();
                // Lines starting with ";" are comments in the template.
                foreach (string line in template.Where(line => !line.StartsWith(";", StringComparison.Ordinal)))
                {
                    string[] fields = line.Split('|');
                    // Lines with these prefixes carry text or layout in their first field, not a
                    // parameter.
                    bool namesParameter = !NoParameterPrefixes.Any(prefix => line.StartsWith(prefix, StringComparison.Ordinal));

                    // The label is the text of the bit name, else of the parameter name; a plain word may stand as it is.
                    string labelKey = fields[0].Split(':').Last();
                    // A label counts as missing when FindString hands back the key itself. Keys
                    // whose letters after the first are all lower case ("Level", unlike
                    // "PM_Level") may stand as plain words.
                    if (namesParameter && !OwnLabelItems.Contains(fields[0])
                        && ResourceManager.FindString(labelKey) == labelKey && !labelKey.Skip(1).All(char.IsLower))
                    {
                        unlabelled.Add(labelKey);
                    }

                    // Field 3 names the parameter an item depends on. It is trimmed because the
                    // template may pad the field with spaces.
                    if ((namesParameter && !Resolves(fields[0], parameters))
                        || (fields.Length > 3 && !Resolves(fields[3].Trim(), parameters)))
                    {
                        unknown.Add(line);
                    }
                }

                // At least one line must be a bare known parameter. Without this, a template of
                // only comments and prefixed lines would pass with both lists empty.
                Assert.Contains(template, line => parameters.ContainsKey(line));
                Assert.Empty(unknown);
                Assert.Empty(unlabelled);
            }
        }

        [Fact]
        public void TitlePageLogoShipsAtThePathTheReportsName()
        {
            // pack://application:,,,/Solmera.Dalnoren.UI;component/Resources/Images/Velledex_Logo.png
            var assembly = typeof(ResourceManager).Assembly;
            // WPF build resources sit in "<assembly>.g.resources" with lower-case keys, so the
            // lower-case form of the pack path is compared.
            using (var reader = new System.Resources.ResourceReader(assembly.GetManifestResourceStream("Solmera.Dalnoren.UI.g.resources")))
            {
                Assert.Contains("resources/images/velledex_logo.png", reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key));
            }
        }

        /// <summary>
        /// Whether a parameter (and bit, as the report's bit field drawing finds it) of a template item is in the device files.
        /// </summary>
        private static bool Resolves(string item, Dictionary<string, IParameter> parameters)
        {
            string[] nameAndBit = item.Split(':');
            IParameter parameter;
            // An item whose parameter is not in the device files never resolves, whatever its bit
            // part.
            if (!parameters.TryGetValue(nameAndBit[0], out parameter))
            {
                return false;
            }

            // Without a bit, the parameter alone is enough. With one, the parameter must be a bit
            // field and its items must hold that bit name; the type check comes first so that the
            // cast only meets bit fields.
            return nameAndBit.Length == 1
                || (parameter.Info.ParameterType == ParameterType.Bitfield
                    && ((ValueWithItemsParameterValidation<uint>)new BitfieldParameterViewModel(parameter).ValidationInfo).Items.Any(entry => entry.Name == nameAndBit[1]));
        }
    }
}
