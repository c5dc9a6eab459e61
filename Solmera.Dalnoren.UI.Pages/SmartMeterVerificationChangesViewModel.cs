/*
 * Builds the display rows for the configuration changes of one smart meter verification record and
 * keeps their elapsed-time text current. PrepareConfigurationChanges turns each raw change into a
 * row in one of three ways. Register numbers above DeviceCommandsAddressOffset are decoded as
 * device commands, numbers matching a holding register are converted by the register's parameter
 * type, and anything else is shown as raw numbers. ArrangeChanges then rebuilds string and
 * packed-string rows as whole strings by undoing stored raw changes against the value read from
 * the device, and ArrangeStringDuplicatedChanges merges neighbouring string rows of one register
 * written with the same timestamp. Positions in the storage's RawChanges list, sorted by
 * descending Id, are the reference order for what comes before or after a change, and a one-minute
 * timer re-translates the rows from a timer thread under changesLock.
 */
namespace Solmera.Dalnoren.UI.Pages;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Input;

using Controls.Dialog;

using Framework;

/// <summary>
/// Translate rebuilds the whole list, while the timer only re-translates the rows that exist; the
/// constructor builds the list once, so Changes stays null when the record has no details.
/// </summary>
public class SmartMeterVerificationChangesViewModel : PageBase
{
    /// <summary>
    /// Raw register numbers above this value encode device command numbers; Parse65kCommandChange
    /// subtracts it, so 100060 becomes command 60, while 100000 itself is still looked up as a
    /// register.
    /// </summary>
    private const uint DeviceCommandsAddressOffset = 100000;

    /// <summary>
    /// Shared store taken from CustomTools; its RawChanges list, sorted by descending Id, is where
    /// every position index in this class comes from.
    /// </summary>
    private readonly SmartMeterVerificationStorage storage;
    private readonly SmartMeterVerificationRecord record;
    private readonly DynamicUnitParameterHandler unitHandler;

    /// <summary>
    /// Created once in Load and disposed in Dispose; System.Timers.Timer raises Elapsed on a thread
    /// pool thread, not the UI thread.
    /// </summary>
    private Timer timer;
    private bool disposed;

    /// <summary>
    /// Guards Changes between the rebuild, which replaces the list, and the timer callback, which
    /// iterates it.
    /// </summary>
    private readonly object changesLock = new object();

    public SmartMeterVerificationChangesViewModel(
        UipUiTools uipTools,
        IPage parentPage,
        SmartMeterVerificationRecord record,
        DynamicUnitParameterHandler unitHandler)
        : base(uipTools, parentPage)
    {
        // The cast throws when the registered entry is not a SmartMeterVerificationStorage.
        this.storage = (SmartMeterVerificationStorage)UipTools.CustomTools["SmartMeterVerificationStorage"];

        this.record = record;

        this.BitfieldDetailsCommand = new RelayCommand<object>(this.BitfieldDetailsCommandExecute);

        this.unitHandler = unitHandler;

        // Runs after unitHandler is assigned because float conversion reads it, so the list is
        // ready before the page is shown.
        this.PrepareConfigurationChanges();
    }

    public override string Name => "Empty";

    public ICommand BitfieldDetailsCommand { get; }

    public List<SmartMeterVerificationConfigurationChange> Changes { get; private set; }

    /// <summary>
    /// Rebuilds every row instead of only re-translating, because names, converted values and units
    /// all come from localized resources; the list instance is replaced, so the Changes
    /// notification is raised by hand.
    /// </summary>
    public override void Translate()
    {
        base.Translate();

        this.PrepareConfigurationChanges();

        this.RaisePropertyChanged(nameof(this.Changes));
    }

    /// <summary>
    /// The null check keeps repeated loads from stacking timers; once created, the timer repeats
    /// every 60000 ms until Dispose.
    /// </summary>
    public override void Load()
    {
        base.Load();

        if (this.timer == null)
        {
            this.timer = new Timer(TimeSpan.FromMinutes(1).TotalMilliseconds);
            this.timer.Elapsed += this.OnTimeout;
            this.timer.AutoReset = true;
            this.timer.Start();
        }
    }

    /// <summary>
    /// A second call returns at once. The timer is stopped before it is disposed so no further
    /// Elapsed comes from it; with disposing false nothing is touched.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (this.disposed)
        {
            return;
        }

        if (disposing)
        {
            this.timer?.Stop();
            this.timer?.Dispose();
        }

        this.disposed = true;
    }

    /// <summary>
    /// Builds rows from record.Details.Changes in their given order, then passes them through
    /// ArrangeChanges and ArrangeStringDuplicatedChanges. With no details or no change list it
    /// returns without touching Changes. The work runs outside the lock and only the final
    /// assignment is locked, so the timer sees either the old list or the new one.
    /// </summary>
    private void PrepareConfigurationChanges()
    {
        if (this.record.Details == null || this.record.Details.Changes == null)
        {
            return;
        }

        var registers =
            SmartMeterVerificationHelper.GetSortedHoldingRegisters(this.UipTools.Device);
        // Uses its own converter built from the shared McuTimestampConverter tool; the cast fails
        // if that entry has another type.
        var converter =
            new McuTimestampConverterTool((McuTimestampConverterTool)this.UipTools.CustomTools["McuTimestampConverter"]);

        var changes = new List<SmartMeterVerificationConfigurationChange>();
        foreach (var change in this.record.Details.Changes)
        {
            var id = change.Id.ToString();
            // Device timestamp turned into a DateTime; the row shows it later as elapsed time.
            var timestamp = converter.GetRealTime(change.Timestamp);
            ILocalizable name;
            string oldValue;
            string newValue;
            // Stays null for command and unknown rows, which also keeps the row's parameter null
            // below.
            IRegister register = null;
            if (change.RegisterNumber > DeviceCommandsAddressOffset)
            {
                this.Parse65kCommandChange(change, out name, out oldValue, out newValue);
            }
            else if (SmartMeterVerificationHelper.TryGetRegister(registers, change.RegisterNumber, out register))
            {
                name = new LocalizedString(register.Info.Name);

                // Position of this change in the storage list sorted by descending Id, found with
                // IndexOf, so it is -1 when the record's change object is not in that list;
                // GetConvertedValue uses it to find the index-parameter value in effect at the
                // change.
                var allChanges = this.storage.RawChanges.OrderByDescending(r => r.Id).ToList();
                var index = allChanges.IndexOf(change);

                oldValue = this.GetConvertedValue(register, change.OldValue, index);
                newValue = this.GetConvertedValue(register, change.NewValue, index);
            }
            else
            {
                // Unknown register: the number itself is the name and both values stay raw
                // decimal.
                name = new LocalizedString(change.RegisterNumber.ToString());
                oldValue = change.OldValue.ToString();
                newValue = change.NewValue.ToString();
            }

            IParameterViewModel parameter = null;
            if (register != null)
            {
                // Each register row gets its own cache holding the live parameter for that
                // register, handed to the row as Parameter.
                var cache = new ParameterCache(this.UipTools.Device);
                cache.AddParameter(register.Info.Name);
                parameter = cache[register.Info.Name];
            }

            changes.Add(new SmartMeterVerificationConfigurationChange(id, timestamp, name, oldValue, newValue, parameter, change));
        }

        lock (this.changesLock)
        {
            // ArrangeChanges must run first, replacing string fragments by whole strings, before
            // rows of one string write are merged.
            this.Changes = this.ArrangeStringDuplicatedChanges(this.ArrangeChanges(changes));
        }
    }

    /// <summary>
    /// Runs on the timer thread; only re-translates existing rows, refreshing their elapsed-time
    /// text, and tolerates a null list.
    /// </summary>
    private void RefreshConfigurationChanges()
    {
        lock (this.changesLock)
        {
            foreach (SmartMeterVerificationConfigurationChange change in this.Changes ?? Enumerable.Empty<SmartMeterVerificationConfigurationChange>())
            {
                change.Translate();
            }
        }
    }

    /// <summary>
    /// Returns a new list with the same rows in the same order, replacing old and new values of
    /// StringParameter and PackedStringParameter rows by the whole string before and after the
    /// change. Other rows, ReverseStringParameter ones and unknown registers included, are kept as
    /// they are; replacement rows copy all other fields from the original.
    /// </summary>
    private List<SmartMeterVerificationConfigurationChange> ArrangeChanges(
        List<SmartMeterVerificationConfigurationChange> changes)
    {
        var registers =
            SmartMeterVerificationHelper.GetSortedHoldingRegisters(this.UipTools.Device);

        var result = new List<SmartMeterVerificationConfigurationChange>();
        foreach (var change in changes)
        {
            IRegister register;
            if (SmartMeterVerificationHelper.TryGetRegister(registers, change.RawChange.RegisterNumber, out register))
            {
                if (register.Info.ParameterType == ParameterType.StringParameter ||
                    register.Info.ParameterType == ParameterType.PackedStringParameter)
                {
                    string oldValue;
                    string newValue;
                    // Plain strings hold two characters per register and are undone change by
                    // change; packed strings are undone in groups that share a timestamp.
                    if (register.Info.ParameterType == ParameterType.StringParameter)
                    {
                        oldValue = this.GetStringValueBeforeChange(change, register);
                        newValue = this.GetStringValueAfterChange(change, register);
                    }
                    else
                    {
                        oldValue = this.GetPackedStringValueBeforeChange(change, register);
                        newValue = this.GetPackedStringValueAfterChange(change, register);
                    }

                    var newChange = new SmartMeterVerificationConfigurationChange(
                        change.Id,
                        change.RawTimestamp,
                        change.Name,
                        oldValue,
                        newValue,
                        change.Parameter,
                        change.RawChange);

                    result.Add(newChange);
                    continue;
                }
            }

            result.Add(change);
        }

        return result;
    }

    /// <summary>
    /// Walks the rows in order, holding back the last string row. A following string row for the
    /// same register address with the same raw timestamp is folded into it: the merged row takes
    /// the later row's Id, timestamp, name, OldValue, Parameter and raw change, and the held row's
    /// NewValue. For example rows A then B from one write become one row with B's OldValue and A's
    /// NewValue. Any other row flushes the held one first.
    /// </summary>
    private List<SmartMeterVerificationConfigurationChange> ArrangeStringDuplicatedChanges(
        List<SmartMeterVerificationConfigurationChange> changes)
    {
        var registers =
            SmartMeterVerificationHelper.GetSortedHoldingRegisters(this.UipTools.Device);

        var result = new List<SmartMeterVerificationConfigurationChange>();

        SmartMeterVerificationConfigurationChange previousChange = null;
        IRegister prevRegister = null;
        foreach (var change in changes)
        {
            IRegister register;
            if (SmartMeterVerificationHelper.TryGetRegister(registers, change.RawChange.RegisterNumber, out register))
            {
                if (register.Info.ParameterType == ParameterType.StringParameter ||
                    register.Info.ParameterType == ParameterType.PackedStringParameter)
                {
                    // First string row seen: hold it back instead of adding it.
                    if (previousChange == null)
                    {
                        previousChange = change;
                        prevRegister = register;
                        continue;
                    }

                    // Only address and raw timestamp are compared, and merging can chain, so three
                    // fragments of one write become one row; prevRegister keeps its value because
                    // the address already matches.
                    if (prevRegister.RegisterInfo.Address == register.RegisterInfo.Address &&
                        previousChange.RawChange.Timestamp == change.RawChange.Timestamp)
                    {
                        previousChange = new SmartMeterVerificationConfigurationChange(
                            change.Id,
                            change.RawTimestamp,
                            change.Name,
                            change.OldValue,
                            previousChange.NewValue,
                            change.Parameter,
                            change.RawChange);
                    }
                    else
                    {
                        // Different register or different write: the held row is final and the new
                        // one is held instead.
                        result.Add(previousChange);
                        previousChange = change;
                        prevRegister = register;
                    }

                    continue;
                }
            }

            // A non-string row ends any held string row first so the output keeps the input order.
            if (previousChange != null)
            {
                result.Add(previousChange);
                previousChange = null;
                prevRegister = null;
            }

            result.Add(change);
        }

        // Flushes a string row that was last in the input.
        if (previousChange != null)
        {
            result.Add(previousChange);
        }

        return result;
    }

    /// <summary>
    /// Formats one raw 32-bit value by the register's parameter type; types without a case fall
    /// back to the decimal text of value. index is a position in the storage list sorted by
    /// descending Id and matters only for float registers with a dynamic unit.
    /// </summary>
    private string GetConvertedValue(IRegister register, uint value, int index)
    {
        ParameterType parameterType = register.Info.ParameterType;
        string newValue = value.ToString();
        switch (parameterType)
        {
            case ParameterType.FloatParameter:
                // The 32 bits are read back as a float, not converted numerically.
                var floatValues = new RegistersData32();
                floatValues.PutUInt32(value);
                float floatValue = floatValues.GetFloat(0);

                // A standalone float parameter carrying the register's device and constant units,
                // so the shown value goes through the same unit conversion as the live parameter.
                IParameter floatParam = ParameterFactory.Create("floatParameter", ParameterType.FloatParameter);
                floatParam.Unit.DeviceUnit = register.Unit.DeviceUnit;
                floatParam.Unit.ConstantUnit = register.Unit.ConstantUnit;

                IParameter presentationUnit = this.UipTools.Device.GetPresentationUnit(register.Unit.DeviceUnit);
                // Registers named in RangeUnitParameters use the range converter; all others use
                // the model's normal unit converter.
                IUnitConverter converter =
                    this.UipTools.Device.Model.RangeUnitParameters.Contains(register.Info.Name)
                        ? this.UipTools.Device.Model.RangeUnitConverter
                        : this.UipTools.Device.Model.UnitConverter;

                IParameterViewModel floatViewModel =
                    new FloatParameterViewModel(
                        floatParam,
                        presentationUnit,
                        ParameterHandling.Normal,
                        converter);
                // Validation is copied from the register before the value is set.
                floatParam.Validation.Update(register.Validation);
                floatViewModel.DeviceParameter.Value.SetDeviceValue(floatValue);

                var unitHandlerParameters = this.unitHandler.Parameters;

                // The register's unit depends on an index parameter, so the unit shown has to be
                // the one selected when the change was made.
                if (unitHandlerParameters.ContainsKey(register.Info.Name))
                {
                    var cache = new ParameterCache(this.UipTools.Device);
                    string indexParameterName = unitHandlerParameters[register.Info.Name].IndexParameter;

                    uint indexValue;
                    // With no stored change of the index parameter, the live index parameter is
                    // read from the device by name instead.
                    if (!this.TryGetIndexParameterValue(indexParameterName, index, out indexValue))
                    {
                        cache.AddParameter(indexParameterName);
                    }
                    else
                    {
                        // Otherwise a synthetic parameter holding the historic index value stands
                        // in, and the name passed on becomes indexParameter so the handler links
                        // to it.
                        var param = ParameterFactory.Create(
                            "indexParameter",
                            ParameterType.UnsignedIntegerParameter);

                        IParameterViewModel indexParameter = new UnsignedIntegerParameterViewModel(
                            param,
                            ParameterHandling.Normal);
                        indexParameter.DeviceParameter.Value.SetDeviceValue(indexValue);

                        cache.AddParameter(indexParameter);

                        indexParameterName = "indexParameter";
                    }

                    // Refresh comes before UpdateUnitMapping so the index value is in the cache
                    // when the unit is chosen; DisplayValue and DisplayUnit are read only after
                    // the mapping.
                    cache.AddParameter(floatViewModel);
                    cache.Refresh();

                    DynamicUnitParameterHandler handler =
                        this.CreateDynamicUnitHandler("floatParameter", indexParameterName, register.Info.Name);
                    handler.UpdateUnitMapping(cache, "floatParameter", false);

                    newValue = floatViewModel.DisplayValue + " " + floatViewModel.DisplayUnit;
                    cache.Dispose();
                }
                else
                {
                    newValue = floatViewModel.DisplayValue + " " + floatViewModel.DisplayUnit;
                }

                break;
            // Four ASCII characters from the 32-bit value, padded to exactly 4 so string
            // rebuilding can splice fixed-width pieces; the reverse and packed cases follow the
            // same pattern with their own decoding.
            case ParameterType.StringParameter:
                var stringValues = new RegistersData32();
                stringValues.PutUInt32(value);
                newValue = stringValues.GetAscii(0, 4);
                newValue = newValue.PadRight(4);
                break;
            case ParameterType.ReverseStringParameter:
                var reverseStringValues = new RegistersData32();
                reverseStringValues.PutUInt32(value);
                newValue = reverseStringValues.GetReverseAscii(0, 4);
                newValue = newValue.PadRight(4);
                break;
            case ParameterType.PackedStringParameter:
                var packedStringValues = new RegistersData32();
                packedStringValues.PutUInt32(value);
                newValue = packedStringValues.GetPackedAscii(0, 4);
                newValue = newValue.PadRight(4);
                break;
            // Only the date part is shown, in the current culture's short date format.
            case ParameterType.DateParameter:
                var dateValues = new RegistersData32();
                dateValues.PutUInt32(value);
                DateTime date = dateValues.GetDate(0);
                newValue = date.ToShortDateString();
                break;
            case ParameterType.EnumeratedParameter:
                // Validation is copied from the register before the value is set, so the display
                // text comes from the register's list of values.
                IParameter enumParam = ParameterFactory.Create("enumParameter", ParameterType.EnumeratedParameter);
                enumParam.Validation.Update(register.Validation);
                IParameterViewModel enumViewModel = new EnumeratedParameterViewModel(enumParam);
                enumViewModel.DeviceParameter.Value.SetDeviceValue(value);

                newValue = enumViewModel.DisplayValueText;
                break;
            // Shown as unsigned decimal; for IntegerParameter the value is not reinterpreted as
            // signed.
            case ParameterType.UnsignedIntegerParameter:
            case ParameterType.IntegerParameter:
                newValue = value.ToString();
                break;
        }

        return newValue;
    }

    /// <summary>
    /// Produces the name and the old and new texts for a device command, whose number is
    /// RegisterNumber minus DeviceCommandsAddressOffset. Every branch assigns all three out values.
    /// </summary>
    private void Parse65kCommandChange(
        SmartMeterVerificationRawChange change,
        out ILocalizable name,
        out string oldValue,
        out string newValue)
    {
        uint cmdNumber = change.RegisterNumber - DeviceCommandsAddressOffset;

        Dictionary<string, Solmera65kCommand> solmera65KCommands = this.UipTools.Device.Model.Solmera65kCommands;

        // FirstOrDefault on the dictionary yields a default pair with null Key and Value when no
        // command has this number, which the checks below test.
        var cmd = solmera65KCommands
            .Where(kvp => kvp.Value.CommandNumber == cmdNumber)
            .FirstOrDefault();

        // Commands 3 and 5 share one label; only the new value is a float, shown with three
        // decimals and the milliamp unit string.
        if (cmdNumber == 3 || cmdNumber == 5)
        {
            name = new LocalizedStringFormat("{0} (" + cmdNumber + ")", new LocalizedString("STR_CalibrateAnalogOut"));
            oldValue = change.OldValue.ToString();
            var values = new RegistersData32();
            values.PutUInt32(change.NewValue);
            var floatValue = values.GetFloat(0);
            newValue = $"{floatValue:0.000} {ResourceManager.FindString("STR_mA")}";
        }
        else if (cmdNumber == 60)
        {
            // The old value is masked; the new value names the write-protection mode, any value
            // other than 0, 1 or 2 is shown like 0, and a missing resource gives an empty string.
            name = new LocalizedStringFormat("{0} (" + cmdNumber + ")", new LocalizedString(cmd.Key));
            oldValue = "****";
            switch (change.NewValue)
            {
                case 0:
                    newValue = ResourceManager.FindString("STR_DisableWriteProtect") ?? "";
                    break;
                case 1:
                    newValue = ResourceManager.FindString("STR_WriteProtectWithPassword") ?? "";
                    break;
                case 2:
                    newValue = ResourceManager.FindString("STR_WriteProtectNoPassword") ?? "";
                    break;
                default:
                    newValue = ResourceManager.FindString("STR_DisableWriteProtect") ?? "";
                    break;
            }
        }
        else if (cmd.Key != null && cmd.Value != null)
        {
            // Known command: the first argument type sets the old value's format and the second
            // argument type the new value's, so a FLOAT second argument shows 1.5 as 1.500.
            name = new LocalizedStringFormat("{0} (" + cmdNumber + ")", new LocalizedString(cmd.Key));
            if (cmd.Value.FirstArgType == "FLOAT")
            {
                var values = new RegistersData32();
                values.PutUInt32(change.OldValue);
                var floatValue = values.GetFloat(0);
                oldValue = $"{floatValue:0.000}";
            }
            else
            {
                oldValue = change.OldValue.ToString();
            }

            if (cmd.Value.SecondArgType == "FLOAT")
            {
                var values = new RegistersData32();
                values.PutUInt32(change.NewValue);
                var floatValue = values.GetFloat(0);
                newValue = $"{floatValue:0.000}";
            }
            else
            {
                newValue = change.NewValue.ToString();
            }
        }
        else
        {
            // Unknown command number: a generic label plus the number, both values raw decimal.
            name = new LocalizedStringFormat("{0}: " + cmdNumber, new LocalizedString("STR_Command"));
            oldValue = change.OldValue.ToString();
            newValue = change.NewValue.ToString();
        }
    }

    /// <summary>
    /// Opens the bitfield details dialog modally for the row passed as command parameter; null or
    /// any other type does nothing.
    /// </summary>
    private void BitfieldDetailsCommandExecute(object parameter)
    {
        if (parameter != null)
        {
            var change = parameter as SmartMeterVerificationConfigurationChange;
            if (change != null)
            {
                IDialogPage page = new SmvChangesBitfieldDetailsViewModel(
                     this.UipTools, this, change);

                this.UipTools.Dialog.ShowModal(page);
            }
        }
    }

    /// <summary>
    /// Elapsed handler, running on a thread pool thread.
    /// </summary>
    private void OnTimeout(object sender, ElapsedEventArgs e)
    {
        this.RefreshConfigurationChanges();
    }

    /// <summary>
    /// Builds a one-parameter handler that maps the unit of dynamicParameter from the value of
    /// indexParameter, using the templateName entry of unitHandler as pattern, with its index
    /// mapping first remapped from the device dynamic range unit to the presentation one. The
    /// caller checks that templateName is present before calling.
    /// </summary>
    private DynamicUnitParameterHandler CreateDynamicUnitHandler(
        string dynamicParameter,
        string indexParameter,
        string templateName)
    {
        DynamicUnitParameter template = this.unitHandler.Parameters[templateName];

        IParameter srcRange = this.UipTools.Device.GetParameter("DeviceDynamicRangeUnit");
        IParameter dstRange = this.UipTools.Device.GetParameter("PresentationDynamicRangeUnit");

        Dictionary<uint, DynamicUnitParameterInfo> remappedIndexMapping =
            template.GetRemappedIndexMapping(srcRange, dstRange);

        var handler = new DynamicUnitParameterHandler(template.UnitTypeMapping);
        handler.AddParameter(
            new DynamicUnitParameter(
                dynamicParameter,
                indexParameter,
                remappedIndexMapping,
                template.UnitTypeMapping));

        return handler;
    }

    /// <summary>
    /// Finds the value the named index parameter had at position index of the storage list sorted
    /// by descending Id. The loop runs from the end of the list toward 0: a matching change after
    /// index supplies its NewValue, the last one visited winning, and if none exists the first
    /// match at or before index supplies its OldValue. Returns false when the parameter is not a
    /// register or has no stored change.
    /// </summary>
    private bool TryGetIndexParameterValue(string parameterName, int index, out uint value)
    {
        var unitFound = false;
        value = 0;
        var register = this.UipTools.Device.GetParameter(parameterName) as IRegister;
        if (register != null)
        {
            var allChanges = this.storage.RawChanges.OrderByDescending(r => r.Id).ToList();
            var regAddr = register.RegisterInfo.Address;
            for (int i = allChanges.Count - 1; i >= 0; i--)
            {
                var change = allChanges[i];
                // Example: Ids 9, 8, 7, 6, 5 at positions 0 to 4, index 2, index register changed
                // at Ids 5 and 8: position 4 stores Id 5's NewValue and position 2 stops the loop.
                // With index -1 it never stops early, and the match nearest position 0 gives its
                // NewValue.
                if (i <= index && unitFound)
                {
                    break;
                }

                if (change.RegisterNumber != regAddr)
                {
                    continue;
                }

                value = i > index ? change.NewValue : change.OldValue;
                unitFound = true;
            }
        }

        return unitFound;
    }

    private string GetStringValueAfterChange(
        SmartMeterVerificationConfigurationChange change,
        IRegister register)
    {
        return this.GetStringValueForChange(change, register, false);
    }

    private string GetStringValueBeforeChange(
        SmartMeterVerificationConfigurationChange change,
        IRegister register)
    {
        return this.GetStringValueForChange(change, register, true);
    }

    /// <summary>
    /// Rebuilds a plain string register's full text from the live display value, padded to Size
    /// characters, by undoing stored changes from position 0 upward, each in-range change writing
    /// its OldValue into its slice. Undoing stops before the given change when isChangeIncluded is
    /// false, giving the text after it, or after it when true, giving the text before it. If the
    /// change is not in the list, the live text is returned.
    /// </summary>
    private string GetStringValueForChange(
        SmartMeterVerificationConfigurationChange change,
        IRegister register,
        bool isChangeIncluded)
    {
        var cache = new ParameterCache(this.UipTools.Device);
        cache.AddParameter(register.Info.Name, ParameterHandling.Normal);
        cache.Refresh();

        string value = cache[register.Info.Name].DisplayValue;
        value = value.PadRight(register.Info.Size);

        var allChanges = this.storage.RawChanges.OrderByDescending(r => r.Id).ToList();
        var index = allChanges.IndexOf(change.RawChange);

        int minReg = register.RegisterInfo.Address;
        // Each register holds two characters, so the range covers Size / 2 registers, e.g. address
        // 200 and Size 10 give registers 200 to 204.
        int maxReg = register.RegisterInfo.Address + (register.Info.Size / 2);
        for (int i = 0; i < allChanges.Count; i++)
        {
            if (i < index || (i == index && isChangeIncluded))
            {
                if (allChanges[i].RegisterNumber >= minReg && allChanges[i].RegisterNumber < maxReg)
                {
                    // Each raw value carries four characters from its register's slot on and is
                    // cut near the end, e.g. register 204 of that range starts at 8 and keeps 2.
                    var startIndex = ((int)allChanges[i].RegisterNumber - minReg) * 2;
                    var length = register.Info.Size - startIndex;
                    if (length > 4)
                    {
                        length = 4;
                    }
                    string oldValue = this.GetConvertedValue(register, allChanges[i].OldValue, i);
                    if (length < 4)
                    {
                        oldValue = oldValue.Substring(0, length);
                    }

                    value = value.Remove(startIndex, length);
                    value = value.Insert(startIndex, oldValue);
                }
            }
            else if ((i == index && !isChangeIncluded) || i > index)
            {
                break;
            }
        }

        return value;
    }

    /// <summary>
    /// Packed string text after the change: starts from the live display value, padded to Size * 4
    /// / 3 characters (12 gives 16), and undoes stored changes at positions before the change.
    /// In-range changes are grouped while they share the timestamp of the group's first entry, and
    /// each group goes to ReplayBackPackedStringChanges as one piece; an out-of-range entry or a
    /// new timestamp closes a group.
    /// </summary>
    private string GetPackedStringValueAfterChange(
        SmartMeterVerificationConfigurationChange change,
        IRegister register)
    {
        var cache = new ParameterCache(this.UipTools.Device);
        cache.AddParameter(register.Info.Name, ParameterHandling.Normal);
        cache.Refresh();

        string value = cache[register.Info.Name].DisplayValue;
        value = value.PadRight((register.Info.Size * 4) / 3);

        var allChanges = this.storage.RawChanges.OrderByDescending(r => r.Id).ToList();
        var index = allChanges.IndexOf(change.RawChange);

        int minReg = register.RegisterInfo.Address;
        int maxReg = register.RegisterInfo.Address + (register.Info.Size / 2);
        var isFound = false;
        var start = 0;
        var end = 0;
        for (int i = 0; i < allChanges.Count; i++)
        {
            if (i < index)
            {
                if (allChanges[i].RegisterNumber >= minReg && allChanges[i].RegisterNumber < maxReg)
                {
                    if (isFound)
                    {
                        if (allChanges[start].Timestamp == allChanges[i].Timestamp)
                        {
                            end = i;
                        }
                        else
                        {
                            value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(
                                value, allChanges.GetRange(start, end - start + 1), register);
                            start = i;
                            end = i;
                        }
                    }
                    else
                    {
                        start = i;
                        end = i;
                        isFound = true;
                    }
                }
                else if (isFound)
                {
                    value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(
                        value, allChanges.GetRange(start, end - start + 1), register);
                    isFound = false;
                }
            }
            else
            {
                // At the change's own position the loop ends. An open group is replayed first only
                // when this entry is in range and has a different timestamp; in every other case,
                // a group sharing the change's timestamp included, it is left as it is.
                if (allChanges[i].RegisterNumber < minReg ||
                    allChanges[i].RegisterNumber >= maxReg ||
                    !isFound ||
                    allChanges[start].Timestamp == allChanges[i].Timestamp)
                {
                    break;
                }
                else
                {
                    value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(
                        value, allChanges.GetRange(start, end - start + 1), register);
                    break;
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Packed string text before the change: same grouping as the after case, but the change's own
    /// position is included and past it the group keeps growing while entries share its timestamp,
    /// so the whole write containing the change is undone. A new timestamp or an out-of-range entry
    /// replays the group and stops, and an in-range entry with no open group stops without
    /// replaying.
    /// </summary>
    private string GetPackedStringValueBeforeChange(
        SmartMeterVerificationConfigurationChange change,
        IRegister register)
    {
        var cache = new ParameterCache(this.UipTools.Device);
        cache.AddParameter(register.Info.Name, ParameterHandling.Normal);
        cache.Refresh();

        string value = cache[register.Info.Name].DisplayValue;
        value = value.PadRight((register.Info.Size * 4) / 3);

        var allChanges = this.storage.RawChanges.OrderByDescending(r => r.Id).ToList();
        var index = allChanges.IndexOf(change.RawChange);

        int minReg = register.RegisterInfo.Address;
        int maxReg = register.RegisterInfo.Address + (register.Info.Size / 2);
        var isFound = false;
        var start = 0;
        var end = 0;
        for (int i = 0; i < allChanges.Count; i++)
        {
            if (i <= index)
            {
                if (allChanges[i].RegisterNumber >= minReg && allChanges[i].RegisterNumber < maxReg)
                {
                    if (isFound)
                    {
                        if (allChanges[start].Timestamp == allChanges[i].Timestamp)
                        {
                            end = i;
                        }
                        else
                        {
                            value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(
                                value, allChanges.GetRange(start, end - start + 1), register);
                            start = i;
                            end = i;
                        }
                    }
                    else
                    {
                        start = i;
                        end = i;
                        isFound = true;
                    }
                }
                else if (isFound)
                {
                    value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(
                        value, allChanges.GetRange(start, end - start + 1), register);
                    isFound = false;
                }
            }
            else
            {
                if (allChanges[i].RegisterNumber >= minReg && allChanges[i].RegisterNumber < maxReg)
                {
                    if (isFound)
                    {
                        if (allChanges[start].Timestamp == allChanges[i].Timestamp)
                        {
                            end = i;
                            continue;
                        }
                        else
                        {
                            value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(
                                value, allChanges.GetRange(start, end - start + 1), register);
                            isFound = false;
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else if (isFound)
                {
                    value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(
                        value, allChanges.GetRange(start, end - start + 1), register);
                    isFound = false;
                    break;
                }
            }
        }

        // A group still open when the list runs out is replayed here.
        if (isFound)
        {
            value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(
                value, allChanges.GetRange(start, end - start + 1), register);
            isFound = false;
        }

        return value;
    }
}

/// <summary>
/// Display row for one change. Everything is fixed at construction except Timestamp, the
/// elapsed-time text that Translate recomputes; the constructor calls Translate so it is filled at
/// once, which requires a non-null Name.
/// </summary>
public class SmartMeterVerificationConfigurationChange : ObservableObject
{
    private string timestamp;

    public SmartMeterVerificationConfigurationChange(
        string id,
        DateTime timestamp,
        ILocalizable name,
        string oldValue,
        string newValue,
        IParameterViewModel parameter,
        SmartMeterVerificationRawChange rawChange)
    {
        this.Id = id;
        this.RawTimestamp = timestamp;
        this.Name = name;
        this.OldValue = oldValue;
        this.NewValue = newValue;
        this.Parameter = parameter;
        this.RawChange = rawChange;

        this.Translate();
    }

    public string Id { get; }

    public DateTime RawTimestamp { get; }

    public string Timestamp
    {
        get => this.timestamp;
        // Goes through the base Set helper with the property name, as this text changes after
        // construction.
        private set => this.Set(nameof(this.Timestamp), ref this.timestamp, value);
    }

    public ILocalizable Name { get; }

    public string OldValue { get; }

    public string NewValue { get; }

    public IParameterViewModel Parameter { get; }

    /// <summary>
    /// The raw change the row was built from; the arrange steps read its register number and
    /// timestamp, and the list lookups find it by this object.
    /// </summary>
    public SmartMeterVerificationRawChange RawChange { get; }

    /// <summary>
    /// Called by the constructor, by the parent's timer every minute and again whenever the parent
    /// rebuilds its rows.
    /// </summary>
    public void Translate()
    {
        this.Name.Translate();
        this.Timestamp = SmvTimestampProvider.GetFriendlyElapsedTime(this.RawTimestamp);
    }
}
