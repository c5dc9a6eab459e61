/*
 * Checks the device description loaders against small inline files: DeviceXmlFileLoader and
 * GenericXmlFileLoader read XML parameters, relations, collections and arrays into a
 * FieldDeviceModel, DeviceIniFileLoader reads register sections, enum and bitfield lists and
 * commands, and DeviceLoadService chooses between an external file and an embedded resource. Each
 * test builds a fresh model with NewModel, feeds text through Reader and inspects the validations
 * and links of the result. The tests expect FormatException for malformed input and a false result
 * for an incomplete file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Solmera.Dalnoren.Framework;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    public class DeviceFileTests
    {
        /// <summary>
        /// Four parameters plus links between them: PM_Level takes its unit from PM_LengthUnit and
        /// is refreshed when it changes, the collection mixes a parameter reference with a literal,
        /// and the array entry refers to PM_Count through ref-index.
        /// </summary>
        private const string XmlFile = @"<Device><Parameters>
  <Parameter name='PM_LengthUnit' type='Enum' default='41'><Entry value='41' label='m' /><Entry value='40' label='ft' /></Parameter>
  <Parameter name='PM_Level' type='Float' min='-1.5' max='40' default='2.5' />
  <Parameter name='PM_Tag' type='PackedAscii' size='6' />
  <Parameter name='PM_Count' type='Uint' class='Local' min='1' max='9' />
</Parameters><Relations>
  <UnitRelations><UnitRelation name='PM_LengthUnit'><Entry name='PM_Level' /></UnitRelation></UnitRelations>
  <RefreshRelations><RefreshRelation name='PM_LengthUnit'><Entry name='PM_Level' /></RefreshRelation></RefreshRelations>
</Relations>
<Collections><Collection name='Levels'><Entry name='level' value='PM_Level' /><Entry name='fixed' value='7' /></Collection></Collections>
<Arrays><Array name='Counts'><Entry index='0' value='PM_Count' ref-index='PM_Count' /></Array></Arrays></Device>";

        /// <summary>
        /// Besides the two good PM_Level and PM_Mode entries, the HREG section holds a dashed
        /// PM-Spare and a second PM_Level that the loader must not register. IREG entries carry no
        /// default or range, and ENUM and Bitfield entries name the section with their items.
        /// </summary>
        private const string IniFile = @"[HREG]
HREG_Entry1=2,PM_Level,100,FLOAT,1.5,0,30,m
HREG_Entry2=2,PM_Mode,102,ENUM,1,0,3,na,ModeList
HREG_Entry3=2,PM_Code,104,STR4,1094861636,0,0,na
HREG_Entry4=2,PM-Spare,106,DWORD,0,0,0,na
HREG_Entry5=2,PM_Level,120,FLOAT,0,0,1,m
[IREG]
IREG_Entry1=2,PV_Distance,10,FLOAT,m
IREG_Entry2=2,PV_Temperature,12,FLOAT,C
IREG_Entry3=2,PV_Status,14,Bitfield,na,StatusBits
[HREG_ENUM:ModeList]
ENUM_Entry1=Auto,1
ENUM_Entry2=Manual,2
[IREG_Bitfield:StatusBits]
BitF_Entry1=Fault,0
BitF_Entry2=Warning,3
[Device_Capabilities]
CMD_Reset=65001,0,5,UINT8,7,FLOAT";

        private static FieldDeviceModel NewModel() => new FieldDeviceModel(
            new GenericUnitConverter(new CommonTemperatureConverter()), new GenericUnitConverter(new RangeTemperatureConverter()), null);

        private static StreamReader Reader(string text) => new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));

        /// <summary>
        /// Asserts the exact validation type of a parameter and returns it typed, so a wrong type
        /// fails here instead of as a cast error later.
        /// </summary>
        private static T Validation<T>(FieldDeviceModel model, string name) => Assert.IsType<T>(model.Parameters[name].Validation);

        [Fact]
        public void XmlFileFillsParametersRelationsCollectionsAndArrays()
        {
            FieldDeviceModel model = NewModel();
            Assert.True(new DeviceXmlFileLoader().Load(Reader(XmlFile), model));
            Assert.Equal(4, model.Parameters.Count);
            var level = Validation<ValueParameterValidation<float>>(model, "PM_Level");
            Assert.Equal(new[] { -1.5f, 40f, 2.5f }, new[] { level.MinValue, level.MaxValue, level.DefaultValue });
            Assert.Equal(new[] { "m", "ft" }, Validation<ValueWithItemsParameterValidation<uint>>(model, "PM_LengthUnit").Items.Select(i => i.Name));
            // PackedAscii size 6 means 6 bytes of 6-bit characters, 48 bits in all, so the string
            // may hold 8 characters.
            Assert.Equal(8, Validation<StringParameterValidation>(model, "PM_Tag").MaxLength);
            Assert.Equal(ParameterClass.Local, model.Parameters["PM_Count"].Info.ParameterClass);
            // The unit relation links PM_Level to the PM_LengthUnit parameter object itself, not
            // to a copy or a name.
            Assert.Same(model.Parameters["PM_LengthUnit"], model.Parameters["PM_Level"].Unit.DeviceUnit);
            Assert.Same(model.Parameters["PM_Level"], Assert.Single(model.RefreshRelations["PM_LengthUnit"].Children));
            // A collection value that names a parameter resolves to that object; any other value
            // stays a plain string.
            Assert.Same(model.Parameters["PM_Level"], model.Collections["Levels"].EntryList["level"].Value);
            Assert.Equal("7", model.Collections["Levels"].EntryList["fixed"].Value);
            Assert.Same(model.Parameters["PM_Count"], Assert.Single(model.Arrays["Counts"].EntryList).RefIndex);
        }

        [Theory]
        [InlineData("<Parameter name='PM_X' type='Double' />")]
        [InlineData("<Parameter name='PM_X' min='1' />")]
        public void XmlParameterWithoutKnownTypeIsRefused(string parameter)
        {
            string xml = "<Device><Parameters>" + parameter + "</Parameters></Device>";
            // An unknown type and a missing type are both format errors, not parameters to skip.
            Assert.Throws<FormatException>(() => new DeviceXmlFileLoader().Load(Reader(xml), NewModel()));
        }

        [Fact]
        public void GenericXmlLoaderAddsToTheModelAndUpdatesKnownParameters()
        {
            FieldDeviceModel model = NewModel();
            new DeviceXmlFileLoader().Load(Reader(XmlFile), model);
            const string second = @"<Device><Parameters>
  <Parameter name='PM_Level' type='Float' max='20' />
  <Parameter name='PM_DisplayUnit' type='Bitfield'><Entry value='1' label='Metric' /></Parameter>
</Parameters><Relations>
  <PresentationUnitRelations><PresentationUnitRelation name='PM_DisplayUnit'><Entry name='PM_LengthUnit' /></PresentationUnitRelation></PresentationUnitRelations>
  <ForceRefreshRelations><RefreshRelation name='PM_DisplayUnit'><Entry name='PM_Count' /></RefreshRelation></ForceRefreshRelations>
</Relations><Collections><Collection name='Ignored'><Entry name='a' value='1' /></Collection></Collections></Device>";
            // The second file is merged into the loaded model: PM_Level keeps its entry but gets
            // max 20, PM_DisplayUnit is added, the new relations point at objects already present,
            // and its collection is ignored, leaving only Levels.
            Assert.True(new GenericXmlFileLoader().LoadInfo(Reader(second), model));
            Assert.Equal(5, model.Parameters.Count);
            Assert.Equal(20f, Validation<ValueParameterValidation<float>>(model, "PM_Level").MaxValue);
            Assert.Equal("Metric", Assert.Single(Validation<ValueWithItemsParameterValidation<uint>>(model, "PM_DisplayUnit").Items).Name);
            Assert.Same(model.UnitRelations["PM_LengthUnit"], Assert.Single(model.PresentationUnitRelations["PM_DisplayUnit"].Relations));
            Assert.Same(model.Parameters["PM_Count"], Assert.Single(model.ForceRefreshRelations["PM_DisplayUnit"].Children));
            Assert.Equal(new[] { "Levels" }, model.Collections.Keys);
        }

        [Fact]
        public void IniFileFillsRegistersUnitsAndCommands()
        {
            FieldDeviceModel model = NewModel();
            Assert.True(new DeviceIniFileLoader().Load(Reader(IniFile), model));
            var level = (IRegister)model.HoldingRegisters[100];
            Assert.Equal("PM_Level", level.Info.Name);
            Assert.Equal(RegisterType.Holding, level.RegisterInfo.RegisterType);
            // Max 30 comes from the first PM_Level entry; the later entry at register 120 with max
            // 1 changes nothing, and neither it nor PM-Spare gets a register of its own.
            Assert.Equal(30f, Validation<ValueParameterValidation<float>>(model, "PM_Level").MaxValue);
            Assert.Equal(new ushort[] { 100, 102, 104 }, model.HoldingRegisters.Keys);
            Assert.False(model.Parameters.ContainsKey("PM-Spare"));
            // The STR4 default is written as a number in the file and is expected back as this
            // four-letter text.
            Assert.Equal("DCBA", Validation<StringParameterValidation>(model, "PM_Code").DefaultValue);
            Assert.Equal(new[] { "Auto", "Manual" }, Validation<ValueWithItemsParameterValidation<uint>>(model, "PM_Mode").Items.Select(i => i.Name));
            Assert.Equal(new ushort[] { 10, 12, 14 }, model.InputRegisters.Keys);
            // Bit numbers 0 and 3 become item values 1 << 0 = 1 and 1 << 3 = 8.
            Assert.Equal(new[] { 1u, 8u }, Validation<ValueWithItemsParameterValidation<uint>>(model, "PV_Status").Items.Select(i => i.Value));
            // Unit m becomes one shared LengthUnit_m parameter for holding and input registers
            // alike; C maps to TemperatureUnit_C, and na stays a plain unit label.
            Assert.Same(model.Parameters["LengthUnit_m"], level.Unit.DeviceUnit);
            Assert.Same(model.Parameters["LengthUnit_m"], model.Parameters["PV_Distance"].Unit.DeviceUnit);
            Assert.Equal("TemperatureUnit_C", model.Parameters["PV_Temperature"].Unit.DeviceUnit.Info.Name);
            Assert.Equal("na", model.Parameters["PM_Mode"].Unit.ToString());
            Solmera65kCommand reset = model.Solmera65kCommands["CMD_Reset"];
            Assert.Equal(65001u, reset.CommandNumber);
            // In a capability entry the first argument's default comes before its type, and
            // likewise for the second, so 5,UINT8,7,FLOAT gives UINT8 with 5 and FLOAT with 7.
            Assert.Equal(new[] { "UINT8", "5", "FLOAT", "7" }, new[] { reset.FirstArgType, reset.FirstArgDefault, reset.SecondArgType, reset.SecondArgDefault });
        }

        [Fact]
        public void IniFileWithoutCapabilitiesSectionIsIncomplete()
        {
            // Cuts the text just before the capabilities section; without that section Load
            // reports the file as incomplete.
            string ini = IniFile.Substring(0, IniFile.IndexOf("[Device_Capabilities]", StringComparison.Ordinal));
            Assert.False(new DeviceIniFileLoader().Load(Reader(ini), NewModel()));
        }

        [Theory]
        [InlineData("HREG_Entry1=2,PM_Level,100,FLOAT,1.5,0,30")]
        [InlineData("HREG_Entry1=2,PM_Level,100,QWORD,1.5,0,30,m")]
        public void MalformedIniEntryIsRefused(string entry)
        {
            // The first entry lacks its unit field; the second names a type the loader does not
            // know.
            Assert.Throws<FormatException>(() => new DeviceIniFileLoader().Load(Reader("[HREG]\n" + entry), NewModel()));
        }

        // Loads device type deviceType rev 2 ("XX_02.xml"): external folder first, then this assembly's Data\ resources.
        private static FieldDeviceModel LoadWithService(string folder, ushort deviceType, string externalFile = null)
        {
            if (externalFile != null)
            {
                // The external name is the device type in two hex digits plus the revision, so
                // 0xE5 gives E5_02.xml.
                File.WriteAllText(Path.Combine(folder, deviceType.ToString("X2") + "_02.xml"), externalFile);
            }
            var model = NewModel();
            // Embedded files are looked up under the Data. prefix of this test assembly; the
            // external folder is given with a trailing separator.
            var service = new DeviceLoadService("Solmera.Dalnoren.Tests.Data.", folder + Path.DirectorySeparatorChar, new DeviceXmlFileLoader());
            bool loaded = service.Load(new FieldDeviceInfo(ProtocolType.Hart, 0x37, deviceType, 2, "1.0"), model, typeof(DeviceFileTests).Assembly);
            // Null tells the caller that no source could be loaded.
            return loaded ? model : null;
        }

        private static void InTempFolder(Action<string> test)
        {
            // A new folder for each call, removed in finally even when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try { test(folder); }
            finally { Directory.Delete(folder, true); }
        }

        [Fact]
        public void LoadServicePrefersAReadableExternalFile() => InTempFolder(folder =>
        {
            // A readable external file wins over the embedded one, and the model records the
            // device type it was asked for.
            FieldDeviceModel model = LoadWithService(folder, 0xE5, "<Device><Parameters><Parameter name='PM_External' type='Uint' /></Parameters></Device>");
            Assert.Equal(new[] { "PM_External" }, model.Parameters.Keys);
            Assert.Equal(0xE5, model.DeviceInformation.DeviceType);
            // Now the external file holds an unknown type, so the service falls back to the
            // embedded resource, which defines PM_Internal.
            model = LoadWithService(folder, 0xE5, "<Device><Parameters><Parameter name='PM_X' type='Double' /></Parameters></Device>");
            Assert.Equal(new[] { "PM_Internal" }, model.Parameters.Keys);
        });

        [Fact]
        public void LoadServiceFallsBackToTheEmbeddedFileOrFails() => InTempFolder(folder =>
        {
            // With no external file, the embedded E5 file gives PM_Internal a max of 9; for E6
            // neither source loads, so the result is null.
            Assert.Equal(9u, Validation<ValueParameterValidation<uint>>(LoadWithService(folder, 0xE5), "PM_Internal").MaxValue);
            Assert.Null(LoadWithService(folder, 0xE6));
        });
    }
}
