/*
 * Builds a device's parameter set from an INI description. LoadInfo reads the stream one line at a
 * time and remembers the last [section] header. Entry lines in HREG and IREG become holding or
 * input register parameters with validation rules, Device_Capabilities lines become commands, and
 * the enum and bitfield sections fill named item lists that those parameters share. After the
 * whole stream is read, every unit seen is either linked to a unit parameter or stored as a
 * constant unit text on its parameters. The private static helpers map INI type names, resolve
 * units and register each parameter with the device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Loads device INI file to get standard commands and device parameters
    /// </summary>
    public class DeviceIniFileLoader : IDeviceFileLoader
    {
        /// <summary>
        /// Gets the file name "MMTT_GSW.ini": manufacturer id and device type in hex, GSW revision.
        /// </summary>
        public string GetFileName(FieldDeviceInfo deviceInfo)
        {
            // A direct cast, so any other FieldDeviceInfo throws InvalidCastException. X2 gives
            // upper-case hex padded to two digits: ManufacturerId 0x1A, DeviceType 5 and GSW
            // revision "4.12" give "1A05_4.12.ini". Values above 0xFF give more digits.
            var solmeraDeviceInformation = (SolmeraFieldDeviceInfo)deviceInfo;
            return solmeraDeviceInformation.ManufacturerId.ToString("X2") + solmeraDeviceInformation.DeviceType.ToString("X2") + "_" + solmeraDeviceInformation.GswRevision + ".ini";
        }

        /// <summary>
        /// Loads the registers, units and commands into the model.
        /// </summary>
        public bool Load(StreamReader stream, FieldDeviceModel model)
        {
            // The model has to implement ISolmeraFieldDeviceLoad, otherwise LoadInfo throws
            // ArgumentException. Its result is passed through unchanged.
            return LoadInfo(stream, model);
        }

        /// <summary>
        /// Nothing to remove besides what the model resets.
        /// </summary>
        public void Unload(FieldDeviceModel model)
        {
        }

        /// <summary>
        /// Loads device drom given stream.
        /// </summary>
        /// <param name="stream">Stream for loading device.</param>
        /// <param name="device">Entry point for device.</param>
        /// <returns>Returns 'true' if loading was successful.</returns>
        public bool LoadInfo(StreamReader stream, IFieldDeviceLoad device)
        {
            // Both references point to the same object. device is used for the parameter
            // dictionary and solmeraDevice for registers, commands and units.
            var solmeraDevice = device as ISolmeraFieldDeviceLoad;

            if (solmeraDevice == null)
            {
                throw new ArgumentException("Passed device reference should implement ISolmeraFieldDeviceLoad interface.", "device");
            }

            // These two lists run in parallel. units[i] is a unit text and measurementParams[i]
            // holds the names of parameters declared with it, e.g. units "mA", "bar", "mA" give
            // ["mA","bar"] and [[A,C],[B]].
            var units = new List<string>();
            var measurementParams = new List<List<string>>();

            // Stays empty until the first header, so data lines before any header match no case
            // and are ignored.
            string currentSection = string.Empty;
            // Splitting on both '=' and ',' makes the key before '=' field 0.
            // "HREG_Entry=2,Name,100,FLOAT,0,0,100,mA" gives 9 fields: key, count, id, register,
            // type, default, min, max, unit.
            char[] delimetr = { '=', ',' };
            // Keyed by list name. A list is created when a register entry first names it and is
            // filled later from the ENUM and Bitfield sections. Enum and bitfield lists are kept
            // apart, so one name may be used by both without mixing. 200 is only the starting
            // capacity.
            var enumEntryDictionary = new Dictionary<string, List<ParameterValidationEntry<uint>>>(200);
            var bitEntryDictionary = new Dictionary<string, List<ParameterValidationEntry<uint>>>(200);
            // Each flag is set by any non-blank, non-header line read inside that section, whether
            // or not it is an entry. Together they form the return value.
            var isHregContention = false;
            var isIregContention = false;
            var isDeviceCapabilitesContention = false;
            while (!stream.EndOfStream)
            {
                string line = stream.ReadLine().Trim();

                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                // Takes the text between the first '[' and the last ']' that has no ')' between
                // them. A line without brackets, or with only whitespace inside them, leaves the
                // group empty and is handled as a data line.
                var result = Regex.Match(line, @"\[([^)]*)\]");
                var section = result.Groups[1].Value;

                if (string.IsNullOrWhiteSpace(section))
                {
                    // Section names are matched exactly and with case. Every branch ends in
                    // continue, so only lines from other sections reach the enum/bitfield handling
                    // below.
                    switch (currentSection)
                    {
                        case "HREG":
                            {
                                isHregContention = true;
                                // The key prefix is compared ignoring case. Other keys in this
                                // section are skipped but still count for the section flag.
                                if (!line.StartsWith("HREG_Entry", true, CultureInfo.InvariantCulture))
                                {
                                    continue;
                                }

                                var hregEntry = line.Split(delimetr);
                                // The optional tenth field names a shared enum or bitfield list.
                                // Without it the parameter id is used as the list name.
                                if ((hregEntry.Length != 10) && (hregEntry.Length != 9))
                                {
                                    throw new FormatException("File format is invalid.");
                                }

                                // Parse throws FormatException or OverflowException on text that
                                // is not a 0..65535 number, and LoadInfo passes this on to the
                                // caller.
                                var regN = ushort.Parse(hregEntry[3]);
                                var count = ushort.Parse(hregEntry[1]);
                                var paramId = hregEntry[2];
                                var max = hregEntry[7];
                                var min = hregEntry[6];
                                var def = hregEntry[5];
                                var unit = hregEntry[8];
                                var enumListName = hregEntry.Length == 10 ? hregEntry[9] : paramId;

                                // skip spare and reserved
                                if (paramId.EndsWith("-Spare") || paramId.EndsWith("-Reserved"))
                                {
                                    // Spare and reserved ids are dropped before unit grouping, so
                                    // they never reach the unit handling at the end.
                                    continue;
                                }

                                // skip register already present in input files
                                if (device.GetAllParameters().ContainsKey(paramId))
                                {
                                    // The first definition wins. A name already in the device's
                                    // parameters, including one added by an earlier line of this
                                    // file, keeps its settings, and this line is skipped.
                                    Logger.Trace(TraceLevel.Warning, "Duplicated HREG in ini file: register {0}, '{1}' .", regN, paramId);
                                    continue;
                                }

                                if (!units.Contains(unit))
                                {
                                    units.Add(unit);
                                    measurementParams.Add(new List<string>());
                                }

                                var index = units.IndexOf(unit);
                                // The name is grouped under its unit before the type is checked.
                                // An unknown type then throws, so no grouped name is left without
                                // a parameter.
                                measurementParams[index].Add(paramId);

                                ParameterType parameterType;
                                ushort parameterLength;

                                // Any type text that GetIniParameterType does not know ends the
                                // whole load with FormatException.
                                if (!GetIniParameterType(hregEntry[4], out parameterType, out parameterLength))
                                {
                                    throw new FormatException("File format is invalid.");
                                }

                                var info = new ParameterInfo(paramId, ParameterClass.Device, parameterType, parameterLength);
                                var registerInfo = new RegisterInfo(RegisterType.Holding, regN, count);
                                IParameterValidation validationInfo = null;
                                // Builds the validation from the text fields. Each min, max or
                                // default that cannot be parsed falls back to a fixed value rather
                                // than failing the load.
                                switch (parameterType)
                                {
                                    case ParameterType.Undefined:
                                        continue;
                                    case ParameterType.Float:
                                        float minFloat;
                                        // Parsed with the invariant culture, so "12.5" is read
                                        // with a dot whatever the machine's locale. A failed min
                                        // becomes float.MinValue, a failed max float.MaxValue and
                                        // a failed default 0.
                                        if (!float.TryParse(min, NumberStyles.Float, CultureInfo.InvariantCulture, out minFloat))
                                        {
                                            minFloat = float.MinValue;
                                        }

                                        float maxFloat;
                                        if (!float.TryParse(max, NumberStyles.Float, CultureInfo.InvariantCulture, out maxFloat))
                                        {
                                            maxFloat = float.MaxValue;
                                        }

                                        float defFloat;
                                        if (!float.TryParse(def, NumberStyles.Float, CultureInfo.InvariantCulture, out defFloat))
                                        {
                                            defFloat = 0;
                                        }

                                        validationInfo = new ValueParameterValidation<float>(minFloat, maxFloat, defFloat);
                                        break;
                                    case ParameterType.UnsignedInteger:
                                        uint minInt;
                                        // uint.TryParse uses the current culture and rejects
                                        // signs, so "-1" or an empty field falls back to 0 for min
                                        // and default and to uint.MaxValue for max.
                                        if (!uint.TryParse(min, out minInt))
                                        {
                                            minInt = 0;
                                        }

                                        uint maxInt;
                                        if (!uint.TryParse(max, out maxInt))
                                        {
                                            maxInt = uint.MaxValue;
                                        }

                                        uint defInt;
                                        if (!uint.TryParse(def, out defInt))
                                        {
                                            defInt = 0;
                                        }

                                        validationInfo = new ValueParameterValidation<uint>(minInt, maxInt, defInt);
                                        break;
                                    case ParameterType.Ascii:
                                        uint uintData;
                                        // A numeric default is taken as the raw 32-bit register
                                        // content and turned into up to four characters. A
                                        // non-numeric default is kept as literal text.
                                        if (uint.TryParse(def, out uintData))
                                        {
                                            var registers32 = new RegistersData32();
                                            registers32.PutUInt32(uintData);
                                            def = registers32.GetAscii(0, 4);
                                        }

                                        validationInfo = new StringParameterValidation(0, parameterLength, def);
                                        break;
                                    case ParameterType.ReverseAscii:
                                        // Same as the Ascii case, but the four characters are read
                                        // in reverse order by GetReverseAscii.
                                        if (uint.TryParse(def, out uintData))
                                        {
                                            var registers32 = new RegistersData32();
                                            registers32.PutUInt32(uintData);
                                            def = registers32.GetReverseAscii(0, 4);
                                        }

                                        validationInfo = new StringParameterValidation(0, parameterLength, def);
                                        break;
                                    case ParameterType.PackedAscii:
                                        if (uint.TryParse(def, out uintData))
                                        {
                                            var registers32 = new RegistersData32();
                                            registers32.PutUInt32(uintData);
                                            def = registers32.GetPackedAscii(0, 4);
                                        }

                                        // Three packed bytes carry four characters, so a 6-byte
                                        // field allows (6 / 3) * 4 = 8 characters. Integer
                                        // division makes 7 bytes also give 8, and 2 bytes give 0.
                                        validationInfo = new StringParameterValidation(0, ((parameterLength / 3) * 4), def);
                                        break;
                                    case ParameterType.Date:
                                        // The default is the clock time when the file is loaded,
                                        // unless the default field is a number that GetDate can
                                        // decode. The allowed range is fixed at 1900-01-01 to
                                        // 2155-12-31.
                                        var defDate = DateTime.Now;
                                        if (uint.TryParse(def, out uintData))
                                        {
                                            var registers32 = new RegistersData32();
                                            registers32.PutUInt32(uintData);
                                            defDate = registers32.GetDate(0);
                                        }

                                        validationInfo = new ValueParameterValidation<DateTime>(new DateTime(1900, 1, 1), new DateTime(2155, 12, 31), defDate);
                                        break;
                                    case ParameterType.Enumerated:
                                        if (!uint.TryParse(min, out minInt))
                                        {
                                            minInt = 0;
                                        }

                                        if (!uint.TryParse(max, out maxInt))
                                        {
                                            maxInt = uint.MaxValue;
                                        }

                                        if (!uint.TryParse(def, out defInt))
                                        {
                                            defInt = 0;
                                        }

                                        List<ParameterValidationEntry<uint>> enumEntries;
                                        // Parameters naming the same list, whether HREG or IREG,
                                        // receive the same list object. It stays empty until
                                        // ENUM_Entry lines for that name are read later.
                                        if (enumEntryDictionary.ContainsKey(enumListName))
                                        {
                                            enumEntries = enumEntryDictionary[enumListName];
                                        }
                                        else
                                        {
                                            enumEntries = new List<ParameterValidationEntry<uint>>();
                                            enumEntryDictionary.Add(enumListName, enumEntries);
                                        }

                                        validationInfo = new ValueWithItemsParameterValidation<uint>(minInt, maxInt, defInt, enumEntries);
                                        break;
                                    case ParameterType.Bitfield:
                                        if (!uint.TryParse(min, out minInt))
                                        {
                                            minInt = 0;
                                        }

                                        if (!uint.TryParse(max, out maxInt))
                                        {
                                            maxInt = uint.MaxValue;
                                        }

                                        if (!uint.TryParse(def, out defInt))
                                        {
                                            defInt = 0;
                                        }

                                        List<ParameterValidationEntry<uint>> bitfieldEntries;
                                        // Works like the enumerated case but uses the bitfield
                                        // dictionary, whose items are filled from BitF_Entry
                                        // lines.
                                        if (bitEntryDictionary.ContainsKey(enumListName))
                                        {
                                            bitfieldEntries = bitEntryDictionary[enumListName];
                                        }
                                        else
                                        {
                                            bitfieldEntries = new List<ParameterValidationEntry<uint>>();
                                            bitEntryDictionary.Add(enumListName, bitfieldEntries);
                                        }

                                        validationInfo = new ValueWithItemsParameterValidation<uint>(minInt, maxInt, defInt, bitfieldEntries);
                                        break;
                                }

                                // Registers the parameter and maps it by address into the holding
                                // register table, because registerInfo is of type Holding.
                                AddRegister(info, validationInfo, registerInfo, solmeraDevice);
                                continue;
                            }

                        case "IREG":
                            {
                                isIregContention = true;
                                if (!line.StartsWith("IREG_Entry", true, CultureInfo.InvariantCulture))
                                {
                                    continue;
                                }

                                var iregEntry = line.Split(delimetr);
                                // IREG lines have no min, max or default: key, count, id,
                                // register, type, unit and an optional list name.
                                // "IREG_Entry=2,PV,0,FLOAT,mA" gives 6 fields.
                                if ((iregEntry.Length != 7) && (iregEntry.Length != 6))
                                {
                                    throw new FormatException("File format is invalid.");
                                }

                                var regN = ushort.Parse(iregEntry[3]);
                                var count = ushort.Parse(iregEntry[1]);
                                var paramId = iregEntry[2];
                                var unit = iregEntry[5];
                                var enumListName = iregEntry.Length == 7 ? iregEntry[6] : paramId;

                                // skip spare and reserved
                                if (paramId.EndsWith("-Spare") || paramId.EndsWith("-Reserved"))
                                {
                                    continue;
                                }

                                // skip register already present in input files
                                if (device.GetAllParameters().ContainsKey(paramId))
                                {
                                    Logger.Trace(TraceLevel.Warning, "Duplicated IREG in ini file: register {0}, '{1}' .", regN, paramId);
                                    continue;
                                }

                                if (!units.Contains(unit))
                                {
                                    units.Add(unit);
                                    measurementParams.Add(new List<string>());
                                }

                                var index = units.IndexOf(unit);
                                measurementParams[index].Add(paramId);

                                ParameterType parameterType;
                                ushort parameterLength;

                                if (!GetIniParameterType(iregEntry[4], out parameterType, out parameterLength))
                                {
                                    throw new FormatException("File format is invalid.");
                                }

                                var info = new ParameterInfo(paramId, ParameterClass.Device, parameterType, parameterLength);
                                var registerInfo = new RegisterInfo(RegisterType.Input, regN, count);
                                IParameterValidation validationInfo = null;
                                // Input registers get open ranges and fixed defaults: NaN for
                                // float, 0 for integers and lists, empty text for strings, and the
                                // load time for dates.
                                switch (parameterType)
                                {
                                    case ParameterType.Undefined:
                                        continue;
                                    case ParameterType.Float:
                                        validationInfo = new ValueParameterValidation<float>(float.MinValue, float.MaxValue, float.NaN);
                                        break;
                                    case ParameterType.UnsignedInteger:
                                        validationInfo = new ValueParameterValidation<uint>(0, uint.MaxValue, 0);
                                        break;
                                    case ParameterType.Ascii:
                                    case ParameterType.ReverseAscii:
                                        validationInfo = new StringParameterValidation(0, parameterLength, string.Empty);
                                        break;
                                    case ParameterType.PackedAscii:
                                        validationInfo = new StringParameterValidation(0, ((parameterLength / 3) * 4), string.Empty);
                                        break;
                                    case ParameterType.Date:
                                        validationInfo = new ValueParameterValidation<DateTime>(new DateTime(1900, 1, 1), new DateTime(2155, 12, 31), DateTime.Now);
                                        break;
                                    case ParameterType.Enumerated:
                                        List<ParameterValidationEntry<uint>> enumEntries;
                                        if (enumEntryDictionary.ContainsKey(enumListName))
                                        {
                                            enumEntries = enumEntryDictionary[enumListName];
                                        }
                                        else
                                        {
                                            enumEntries = new List<ParameterValidationEntry<uint>>();
                                            enumEntryDictionary.Add(enumListName, enumEntries);
                                        }

                                        validationInfo = new ValueWithItemsParameterValidation<uint>(0, uint.MaxValue, 0, enumEntries);
                                        break;
                                    case ParameterType.Bitfield:
                                        List<ParameterValidationEntry<uint>> bitfieldEntries;
                                        if (bitEntryDictionary.ContainsKey(enumListName))
                                        {
                                            bitfieldEntries = bitEntryDictionary[enumListName];
                                        }
                                        else
                                        {
                                            bitfieldEntries = new List<ParameterValidationEntry<uint>>();
                                            bitEntryDictionary.Add(enumListName, bitfieldEntries);
                                        }

                                        validationInfo = new ValueWithItemsParameterValidation<uint>(0, uint.MaxValue, 0, bitfieldEntries);
                                        break;
                                }

                                AddRegister(info, validationInfo, registerInfo, solmeraDevice);
                                continue;
                            }

                        case "Device_Capabilities":
                            {
                                isDeviceCapabilitesContention = true;
                                // Every non-blank line in this section is used, with no key check.
                                // Lines with fewer than seven fields throw
                                // IndexOutOfRangeException.
                                var dcEntry = line.Split(delimetr);

                                var name = dcEntry[0];
                                uint dcNumber;
                                // The TryParse result is ignored, so a command number that cannot
                                // be parsed is stored as 0.
                                uint.TryParse(dcEntry[1], out dcNumber);
                                // Field 2 is not read. In each argument pair the default comes
                                // before the type: default in 3, type in 4, then default in 5,
                                // type in 6.
                                var firstArgType = dcEntry[4];
                                var firstArgDefault = dcEntry[3];
                                var secondArgType = dcEntry[6];
                                var secondArgDefault = dcEntry[5];

                                // The first command with a given name wins. Later duplicates are
                                // logged and dropped.
                                if (solmeraDevice.Solmera65kCommands.ContainsKey(name))
                                {
                                    Logger.Trace(TraceLevel.Warning, "Duplicated device command in ini file: {0}.", name);
                                    continue;
                                }

                                solmeraDevice.Solmera65kCommands.Add(name, new Solmera65kCommand(name, dcNumber, firstArgType, firstArgDefault, secondArgType, secondArgDefault));
                                continue;
                            }
                    }

                    // Prefixes are compared ignoring case. The header must contain a colon because
                    // the list name is taken from its second part, e.g. "HREG_ENUM:Modes" feeds
                    // the list "Modes". A header without a colon throws IndexOutOfRangeException.
                    if (currentSection.StartsWith("IREG_Bitfield", true, CultureInfo.InvariantCulture)
                        || currentSection.StartsWith("IREG_ENUM", true, CultureInfo.InvariantCulture)
                        || currentSection.StartsWith("HREG_Bitfield", true, CultureInfo.InvariantCulture)
                        || currentSection.StartsWith("HREG_ENUM", true, CultureInfo.InvariantCulture))
                    {
                        var isIniBitfield = line.StartsWith("BitF_Entry", true, CultureInfo.InvariantCulture);
                        var isEnum = line.StartsWith("ENUM_Entry", true, CultureInfo.InvariantCulture);

                        if (isIniBitfield || isEnum)
                        {
                            var enumEntry = line.Split(delimetr);

                            // Expected form is "ENUM_Entry=Text,Value", which gives key, item text
                            // and value.
                            if (enumEntry.Length != 3)
                            {
                                throw new FormatException("File format is invalid.");
                            }

                            var listName = currentSection.Split(':')[1];

                            if (isEnum)
                            {
                                // Items are stored only if a register entry earlier in the file
                                // has already created this list. An enum section that comes before
                                // the registers that use it adds nothing. Non-numeric values are
                                // dropped, and for a repeated value the first text is kept.
                                if (enumEntryDictionary.ContainsKey(listName))
                                {
                                    uint value;
                                    if (uint.TryParse(enumEntry[2], out value))
                                    {
                                        if (!enumEntryDictionary[listName].Any(p => p.Value == value))
                                        {
                                            enumEntryDictionary[listName].Add(new ParameterValidationEntry<uint>(value, enumEntry[1]));
                                        }
                                    }
                                }
                            }
                            else if (isIniBitfield)
                            {
                                if (bitEntryDictionary.ContainsKey(listName))
                                {
                                    uint value;
                                    // The third field is a bit position, so "BitF_Entry=Alarm,3"
                                    // gives the value 1 << 3 = 8. int.Parse throws on text that is
                                    // not a number. The C# shift uses only the low five bits of
                                    // the count, so 32 gives 1. The round trip through text always
                                    // parses.
                                    if (uint.TryParse((1u << (int.Parse(enumEntry[2]))).ToString(), out value))
                                    {
                                        if (!bitEntryDictionary[listName].Any(p => p.Value == value))
                                        {
                                            bitEntryDictionary[listName].Add(new ParameterValidationEntry<uint>(value, enumEntry[1]));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A header line only switches the current section. All following lines belong
                    // to it until the next header.
                    currentSection = section;
                }
            }

            for (int i = 0; i < units.Count; i++)
            {
                // Returns null when the converter does not know the unit text. In that case the
                // text becomes the constant unit of each parameter in the group.
                IParameter paramOfUnit = GetKnownUnitParameter(units[i], solmeraDevice);

                if (paramOfUnit != null)
                {
                    // Known units are linked through a unit parameter, so the grouped measurement
                    // parameters take their unit from that parameter's value.
                    solmeraDevice.AddUnitRelation(paramOfUnit.Info.Name, measurementParams[i]);
                }
                else
                {
                    foreach (var paramName in measurementParams[i])
                    {
                        // Every name in the groups was added as a parameter or LoadInfo threw
                        // first. The type check keeps the constant unit off Undefined parameters.
                        var parameter = solmeraDevice.GetParameter(paramName);
                        if (parameter.Info.ParameterType != ParameterType.Undefined)
                        {
                            parameter.Unit.ConstantUnit = units[i];
                        }
                    }
                }
            }

            // Returns true only when HREG, IREG and Device_Capabilities each had at least one
            // non-blank line. Parameters and commands already added stay in the device even when
            // this is false.
            return isHregContention && isIregContention && isDeviceCapabilitesContention;
        }

        /// <summary>
        /// Gets device parameter type and lenght in enum <see cref="ParameterType" />.
        /// </summary>
        /// <param name="iniFileType">Parameter type from INI file.</param>
        /// <param name="type"><see cref="ParameterType" />></param>
        /// <param name="size">Parameter's size.</param>
        /// <returns>Returns true if successful.</returns>
        private static bool GetIniParameterType(string iniFileType, out ParameterType type, out ushort size)
        {
            // Type names match exactly and with case. Sizes are in bytes: DWORD, ENUM, Bitfield,
            // FLOAT and HARTDATE take 4, WORD and SENUM take 2.
            switch (iniFileType)
            {
                case "DWORD":
                    type = ParameterType.UnsignedInteger;
                    size = 4;
                    break;
                case "ENUM":
                    type = ParameterType.Enumerated;
                    size = 4;
                    break;
                case "Bitfield":
                    type = ParameterType.Bitfield;
                    size = 4;
                    break;
                case "FLOAT":
                    type = ParameterType.Float;
                    size = 4;
                    break;
                case "HARTDATE":
                    type = ParameterType.Date;
                    size = 4;
                    break;
                case "WORD":
                    type = ParameterType.UnsignedInteger;
                    size = 2;
                    break;
                case "SENUM":
                    type = ParameterType.Enumerated;
                    size = 2;
                    break;
                default:
                    // String types carry their byte size as a suffix. "STR32" gives Ascii of 32
                    // bytes. A bare or unreadable suffix gives 6 for PCKSTR and 4 for STR and
                    // RSTR. "RSTR" does not start with "STR", so it reaches its own branch.
                    if (iniFileType.StartsWith("PCKSTR"))
                    {
                        size = GetStringParameterSize(iniFileType.Remove(0, 6), 6);
                        type = ParameterType.PackedAscii;
                        break;
                    }

                    if (iniFileType.StartsWith("STR"))
                    {
                        size = GetStringParameterSize(iniFileType.Remove(0, 3), 4);
                        type = ParameterType.Ascii;
                        break;
                    }

                    if (iniFileType.StartsWith("RSTR"))
                    {
                        size = GetStringParameterSize(iniFileType.Remove(0, 4), 4);
                        type = ParameterType.ReverseAscii;
                        break;
                    }

                    // Any other name reports failure with Undefined. LoadInfo turns that failure
                    // into a FormatException.
                    type = ParameterType.Undefined;
                    size = 4;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// An empty, negative, non-numeric or over-65535 suffix falls back to defaultSize.
        /// </summary>
        private static ushort GetStringParameterSize(string sizeString, ushort defaultSize = 4)
        {
            ushort size;

            if (!ushort.TryParse(sizeString, out size))
            {
                size = defaultSize;
            }

            return size;
        }

        /// <summary>
        /// Builds the name from the unit type and the unit text. A UnitType value X and the unit
        /// "bar" give "XUnit_bar". An existing parameter with that name is reused, so units shared
        /// across groups or loads map to one parameter.
        /// </summary>
        private static IParameter GetKnownUnitParameter(string unit, ISolmeraFieldDeviceLoad device)
        {
            IParameter parameter = null;

            UnitType knownUnitType = device.UnitConverter.GetKnownUnitType(unit);
            if (knownUnitType != UnitType.Unknown)
            {
                var paramName = knownUnitType + "Unit_" + unit;

                if (device.GetAllParameters().ContainsKey(paramName))
                {
                    parameter = device.GetAllParameters()[paramName];
                }
                else
                {
                    // A new unit parameter is Local and enumerated with a single item. Its min,
                    // max and default all equal the protocol value of the unit, which fixes it to
                    // that one value.
                    var parameterInfo = new ParameterInfo(paramName, ParameterClass.Local, ParameterType.Enumerated, 4);
                    var unitValue = device.UnitConverter.GetKnownProtocolUnitValue(unit);
                    var entries = new List<ParameterValidationEntry<uint>>(){new ParameterValidationEntry<uint>(unitValue, unit)};
                    var validationInfo = new ValueWithItemsParameterValidation<uint>(unitValue, unitValue, unitValue, entries);
                    parameter = ParameterFactory.Create(parameterInfo, validationInfo);
                    device.GetAllParameters().Add(paramName, parameter);
                }
            }

            return parameter;
        }

        /// <summary>
        /// Called only by LoadInfo for each register entry it keeps. It assumes
        /// ParameterFactory.Create, given register info, returns an object that also implements
        /// IRegister.
        /// </summary>
        private static void AddRegister(IParameterInfo info, IParameterValidation validationInfo, IRegisterInfo registerInfo, ISolmeraFieldDeviceLoad device)
        {
            IParameter parameter;
            // A name already present only has its validation updated from the new rules. No second
            // parameter is created and no register address is mapped for it.
            if (device.GetAllParameters().TryGetValue(info.Name, out parameter))
            {
                parameter.Validation.Update(validationInfo);
                return;
            }

            switch (info.ParameterType)
            {
                case ParameterType.UnsignedInteger:
                case ParameterType.Float:
                case ParameterType.Ascii:
                case ParameterType.ReverseAscii:
                case ParameterType.PackedAscii:
                case ParameterType.Date:
                case ParameterType.Enumerated:
                case ParameterType.Bitfield:
                    parameter = ParameterFactory.Create(info, validationInfo, registerInfo);
                    break;
                default:
                    // Undefined and any other type not listed are rejected here, so no such
                    // parameter reaches the device.
                    throw new ArgumentException("Invalid parameter type.", "parameterInfo");
            }

            // The parameter is stored by name before it is mapped by address. Both tables then
            // point to the same object.
            device.GetAllParameters().Add(parameter.Info.Name, parameter);

            var register = (IRegister)parameter;
            // Only Holding and Input are mapped. Any other register type leaves the parameter
            // reachable by name only.
            switch (register.RegisterInfo.RegisterType)
            {
                case RegisterType.Holding:
                    device.HoldingRegisters.Add(register.RegisterInfo.Address, parameter);
                    break;
                case RegisterType.Input:
                    device.InputRegisters.Add(register.RegisterInfo.Address, parameter);
                    break;
            }
        }
    }
}
