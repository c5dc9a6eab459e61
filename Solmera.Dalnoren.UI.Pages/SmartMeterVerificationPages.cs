/*
 * Builds the pages that show smart meter verification results: a list of past records and a detail
 * page for one record. It also provides helpers that find holding registers and rebuild a packed
 * string from logged register changes. The detail view model registers the device parameters it
 * needs. It then turns the record's test-result bit field, the optional proof-test parameters and
 * the device information into a list of summary rows. Both view models start a one-minute timer on
 * Load that refreshes the elapsed-time text, and stop it on Dispose. Row selection and report
 * saving raise events on thread-pool threads; report saving then stores the results in the shared
 * custom tools and navigates to the save-report page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    internal static class SmartMeterVerificationHelper
    {
        /// <summary>
        /// Tries an exact address match first. Otherwise it returns the first register, in
        /// ascending address order, whose span covers the address. In that scan, a register at 100
        /// with Info.Size 8 covers 101 to 103; the start is excluded because an exact match already
        /// handled it. So address 102 returns that register. When nothing matches, register keeps
        /// the default that TryGetValue set, which is null for this interface type, and false is
        /// returned.
        /// </summary>
        internal static bool TryGetRegister(SortedDictionary<uint, IRegister> registers, uint address, out IRegister register)
        {
            if (registers.TryGetValue(address, out register))
            {
                return true;
            }
            // The values are copied into a list before the scan, and the scan stops at the first
            // covering register.
            IEnumerable<IRegister> registerList = registers.Values.ToList();
            foreach (IRegister current in registerList)
            {
                if (current.RegisterInfo.Address < address && address < current.RegisterInfo.Address + current.Info.Size / 2)
                {
                    register = current;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps only parameters that are registers of type HoldingRegister, keyed by address, so
        /// lookups and scans run in address order. SortedDictionary.Add throws ArgumentException if
        /// two holding registers share an address.
        /// </summary>
        internal static SortedDictionary<uint, IRegister> GetSortedHoldingRegisters(IFieldDevice device)
        {
            Dictionary<string, IParameter> allParameters = device.GetAllParameters();
            SortedDictionary<uint, IRegister> holdingRegisters = new SortedDictionary<uint, IRegister>();
            foreach (KeyValuePair<string, IParameter> item in allParameters)
            {
                IRegister register = item.Value as IRegister;
                if (register != null && register.RegisterInfo.RegisterType == RegisterType.HoldingRegister)
                {
                    holdingRegisters.Add((uint)register.RegisterInfo.Address, register);
                }
            }
            return holdingRegisters;
        }

        /// <summary>
        /// Rolls a packed-ASCII string back to its earlier contents by writing each change's
        /// OldValue into the 32-bit slot it touched. Changes are sorted by RegisterNumber and split
        /// into runs whose numbers step by exactly 2. Each run starts from the value the previous
        /// run produced, so all runs add up in the returned string.
        /// </summary>
        internal static string ReplayBackPackedStringChanges(string currentValue, IEnumerable<SmartMeterVerificationRawChange> rawChanges, IRegister register)
        {
            string value = currentValue;
            IEnumerable<SmartMeterVerificationRawChange> orderedChanges = (from r in rawChanges
                                                                       orderby r.RegisterNumber
                                                                       select r).ToList();
            List<List<SmartMeterVerificationRawChange>> runs = new List<List<SmartMeterVerificationRawChange>>();
            List<SmartMeterVerificationRawChange> currentRun = new List<SmartMeterVerificationRawChange>();
            foreach (SmartMeterVerificationRawChange item in orderedChanges)
            {
                // A gap other than 2 closes the current run; register numbers 200, 202 and 206
                // give the runs [200, 202] and [206].
                if (currentRun.Count == 0 || item.RegisterNumber - currentRun[currentRun.Count - 1].RegisterNumber == 2)
                {
                    currentRun.Add(item);
                    continue;
                }
                runs.Add(currentRun);
                currentRun = new List<SmartMeterVerificationRawChange>
                {
                    item
                };
            }
            // The last run is always added. With no changes it is empty, so the loop below still
            // repacks and pads the current value once.
            runs.Add(currentRun);
            foreach (List<SmartMeterVerificationRawChange> run in runs)
            {
                // Character length of the whole register. Info.Size 12 gives 12 * 4 / 3 = 16
                // characters, and integer division drops any remainder.
                int charCount = register.Info.Size * 4 / 3;
                RegistersData32 registersData = new RegistersData32();
                // The whole current value is packed first, so slots without a change keep their
                // present contents.
                registersData.PutPackedAscii(value, value.Length);
                foreach (SmartMeterVerificationRawChange change in run)
                {
                    // The slot index counts 32-bit values from the register's start address; with
                    // Address 200, RegisterNumber 204 gives (204 - 200) / 2 = 2.
                    int registerIndex = (int)(change.RegisterNumber - register.RegisterInfo.Address) / 2;
                    registersData.InsertUInt32(change.OldValue, registerIndex);
                }
                string packedAscii = registersData.GetPackedAscii(0, charCount);
                // Padding with spaces keeps the result at the full register length even when
                // unpacking yields fewer characters.
                value = packedAscii.PadRight(charCount);
            }
            return value;
        }
    }
    /// <summary>
    /// View model for one verification record. It exposes the record, its formatted result rows and
    /// the configuration-changed text, and once loaded it refreshes the elapsed-time row every
    /// minute.
    /// </summary>
    public class SmartMeterVerificationRecordViewModel : DevicePageBase
    {
        private SmartMeterVerificationRecord record;

        private List<SummaryEntryBase> testResults;

        private string configurationChangedValue;

        private SmvDeviceInfo deviceInfo;

        private System.Timers.Timer timer;

        /// <summary>
        /// Guards TestResults between the page rebuild and the timer callback, which runs on a
        /// different thread.
        /// </summary>
        private object resultsLock = new object();

        private bool disposed;

        public override string Name => "Empty";

        public SmartMeterVerificationRecord Record
        {
            get
            {
                return record;
            }
            set
            {
                Set("Record", ref record, value);
            }
        }

        public List<SummaryEntryBase> TestResults
        {
            get
            {
                return testResults;
            }
            private set
            {
                Set("TestResults", ref testResults, value);
            }
        }

        public string ConfigurationChangedValue
        {
            get
            {
                return configurationChangedValue;
            }
            set
            {
                Set("ConfigurationChangedValue", ref configurationChangedValue, value);
            }
        }

        public ICommand RecordDetailsCommand { get; }

        public ICommand PrintSaveReportCommand { get; }

        /// <summary>
        /// Set once in the constructor from the device option named by
        /// deviceInfo.ProfessionalOptionName.
        /// </summary>
        public bool IsReportAvailable { get; }

        /// <summary>
        /// Decides whether the proof-test parameters are registered in the constructor and read in
        /// PrepareTestStatus.
        /// </summary>
        private bool IsProofTestAvailable { get; set; }

        public event SmvRecordSelectedEventHandler RecordDetailsSelected;

        public event SmvRecordSelectedEventHandler RecordDetailsSilentSelected;

        /// <summary>
        /// The parameters must be added before RefreshPage runs, because PrepareTestStatus indexes
        /// base.Parameters by these names.
        /// </summary>
        public SmartMeterVerificationRecordViewModel(UipUiTools uipTools, IPage parentPage, SmartMeterVerificationRecord record, SmvDeviceInfo deviceInfo)
            : base(uipTools, parentPage)
        {
            this.record = record;
            this.deviceInfo = deviceInfo;
            IsReportAvailable = base.UipTools.Device.Options.GetBoolOption(this.deviceInfo.ProfessionalOptionName);
            base.Parameters.AddParameter(this.deviceInfo.SerialNumber);
            base.Parameters.AddParameter(this.deviceInfo.ModelCode);
            foreach (string tag in this.deviceInfo.Tags)
            {
                base.Parameters.AddParameter(tag);
            }
            var isProofTestAvailable = AreAllProofTestRegistersSet();
            IsProofTestAvailable = isProofTestAvailable;
            // The five proof-test parameters are registered only in this case, so
            // PrepareTestStatus checks IsProofTestAvailable before it indexes them.
            if (isProofTestAvailable)
            {
                base.Parameters.AddParameter(this.deviceInfo.ProofTestTypeParameters);
                base.Parameters.AddParameter(this.deviceInfo.ProofTestDateParameters);
                base.Parameters.AddParameter(this.deviceInfo.ProofTestResultParameters);
                base.Parameters.AddParameter(this.deviceInfo.ProofTestCheckSumParameters);
                base.Parameters.AddParameter(this.deviceInfo.DeviceInfoSerialNumberParameters);
            }
            RecordDetailsCommand = new RelayCommand<uint>(RecordDetailsCommandExecute);
            PrintSaveReportCommand = new RelayCommand<string>(SaveReportCommandExecute);
            RefreshPage();
        }

        /// <summary>
        /// Rebuilds the rows in the new language and replaces the shared SmvResults tool so that it
        /// holds the freshly translated rows.
        /// </summary>
        public override void Translate()
        {
            base.Translate();
            RefreshPage();
            base.UipTools.CustomTools["SmvResults"] = new SmvResultsTool(Record, TestResults);
        }

        /// <summary>
        /// The timer is created only on the first Load, so repeated loads start no extra timers.
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, here every 60000 ms because
        /// AutoReset is true.
        /// </summary>
        public override void Load()
        {
            base.Load();
            if (timer == null)
            {
                timer = new System.Timers.Timer(TimeSpan.FromMinutes(1.0).TotalMilliseconds);
                timer.Elapsed += OnTimeout;
                timer.AutoReset = true;
                timer.Start();
            }
        }

        /// <summary>
        /// A second call returns at once, and the timer is stopped and disposed only when disposing
        /// is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                timer?.Stop();
                timer?.Dispose();
            }
            disposed = true;
        }

        protected override void RefreshValuesCallback()
        {
            RefreshPage();
        }

        /// <summary>
        /// The handler is read into a local on the calling thread and invoked on a thread-pool
        /// thread. Subscribers therefore run off the caller's thread, and unsubscribing after this
        /// point does not cancel the call.
        /// </summary>
        private void RecordDetailsCommandExecute(uint id)
        {
            SmvRecordSelectedEventHandler recordDetailsSelected = this.RecordDetailsSelected;
            if (recordDetailsSelected != null)
            {
                ThreadPool.QueueUserWorkItem(delegate
                {
                    SmvRecordSelectedEventArgs e = new SmvRecordSelectedEventArgs(id);
                    recordDetailsSelected(this, e);
                });
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread in this order: it raises RecordDetailsSilentSelected with
        /// the current record's Id, stores the current record and rows as the SmvResults tool, then
        /// navigates.
        /// </summary>
        private void SaveReportCommandExecute(string obj)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                SmvRecordSelectedEventHandler recordDetailsSilentSelected = RecordDetailsSilentSelected;
                if (recordDetailsSilentSelected != null)
                {
                    SmvRecordSelectedEventArgs e = new SmvRecordSelectedEventArgs(record.Id);
                    recordDetailsSilentSelected(this, e);
                }
                base.UipTools.CustomTools["SmvResults"] = new SmvResultsTool(Record, TestResults);
                base.UipTools.Navigation.ExecuteNavigate("SmartMeterVerificationSaveReport", true);
            });
        }

        /// <summary>
        /// Rebuilds all rows and the Changed/Unchanged text from the current Record.
        /// </summary>
        private void RefreshPage()
        {
            PrepareTestStatus();
            ConfigurationChangedValue = (Record.IsConfigurationChanged ? ResourceManager.FindString("STR_Changed") : ResourceManager.FindString("STR_Unchanged"));
        }

        /// <summary>
        /// Each bit of Details.TestResults maps to one row. Bits 0 to 6 read Fail when set and Pass
        /// when clear, and bit 7 reads Yes for level detected when set. For TestResults 0x84, bits
        /// 2 and 7 are set, so Sensor shows Fail, level detected shows Yes, and the other checks
        /// show Pass.
        /// </summary>
        private void PrepareTestStatus()
        {
            List<SummaryEntryBase> list = new List<SummaryEntryBase>();
            uint testResults = Record.Details.TestResults;
            list.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_VerificationDetails")));
            list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_TransmitterElectronics"), GetPassFail(testResults, 0)));
            list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_RadarSignal"), GetPassFail(testResults, 1)));
            list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Sensor"), GetPassFail(testResults, 2)));
            list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Memory"), GetPassFail(testResults, 3)));
            list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Firmware"), GetPassFail(testResults, 4)));
            list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Configuration"), GetPassFail(testResults, 5)));
            list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Auxiliary"), GetPassFail(testResults, 6)));
            // A blank row separates the checks from the level and restart rows.
            list.Add(new SummaryEntryItem(string.Empty, string.Empty));
            list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_LevelDetected"), GetYesNo(testResults, 7)));
            list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_UncontrolledDeviceRestarts"), Record.Details.NumberOfRestarts.ToString()));
            // A new converter is built from the one stored under McuTimestampConverter in
            // CustomTools, and it turns the record's device timestamp into a DateTime.
            McuTimestampConverterTool mcuTimestampConverterTool = new McuTimestampConverterTool((McuTimestampConverterTool)base.UipTools.CustomTools["McuTimestampConverter"]);
            DateTime realTime = mcuTimestampConverterTool.GetRealTime(Record.Timestamp);
            string friendlyElapsedTime = SmvTimestampProvider.GetFriendlyElapsedTime(realTime);
            list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_DeviceOperationTimeSinceVerification"), friendlyElapsedTime));
            // The proof-test section needs the type, result and date values all present. The
            // values are cast directly, so the result must box a uint and the date a DateTime.
            if (IsProofTestAvailable && base.Parameters[deviceInfo.ProofTestTypeParameters].ValidatedDisplayValueConverted != null && base.Parameters[deviceInfo.ProofTestResultParameters].ValidatedDisplayValueConverted != null && base.Parameters[deviceInfo.ProofTestDateParameters].ValidatedDisplayValueConverted != null)
            {
                PtType ptType = (PtType)base.Parameters[deviceInfo.ProofTestTypeParameters].ValidatedDisplayValueConverted;
                // Only types 1 to 7 are accepted; 0 and anything above 7 leave the section out.
                if ((uint)ptType > 0u && (uint)ptType <= 7u)
                {
                    PtDeviceResult ptDeviceResult = new PtDeviceResult
                    {
                        Type = ptType,
                        Result = (uint)base.Parameters[deviceInfo.ProofTestResultParameters].ValidatedDisplayValueConverted,
                        Date = (DateTime)base.Parameters[deviceInfo.ProofTestDateParameters].ValidatedDisplayValueConverted
                    };
                    // A result of 0 reads as Pass, and any other value as Fail.
                    string item = ((ptDeviceResult.Result != 0) ? ResourceManager.FindString("STR_Fail") : ResourceManager.FindString("STR_Pass"));
                    // The section appears only when the stored checksum matches one recomputed
                    // from these values.
                    if (IsProofTestExecuted(ptDeviceResult))
                    {
                        list.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_ProofTestDetails")));
                        list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_PTProcedure"), ProofTestResultHelper.GetProofTestName(ptType), ResourceManager.FindString("STR_PTInfo")));
                        list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_PTPerformedDate"), ptDeviceResult.Date.ToShortDateString(), ResourceManager.FindString("STR_PTInfo")));
                        list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Result"), item, ResourceManager.FindString("STR_PTInfo")));
                    }
                }
            }
            list.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_DeviceInformation")));
            list.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Model"), ResourceManager.FindString(deviceInfo.DeviceName)));
            foreach (string tag in deviceInfo.Tags)
            {
                list.Add(new SummaryEntryItem(ResourceManager.FindString(base.Parameters[tag].DeviceParameter.Info.Name), base.Parameters[tag].DisplayValue));
            }
            list.Add(new SummaryEntryItem(ResourceManager.FindString(base.Parameters[deviceInfo.SerialNumber].DeviceParameter.Info.Name), base.Parameters[deviceInfo.SerialNumber].DisplayValue));
            list.Add(new SummaryEntryItem(ResourceManager.FindString(base.Parameters[deviceInfo.ModelCode].DeviceParameter.Info.Name), base.Parameters[deviceInfo.ModelCode].DisplayValue));
            // The list is fully built before it is assigned, and the assignment holds resultsLock,
            // so RefreshTimestamp never iterates a list while it is being swapped.
            lock (resultsLock)
            {
                TestResults = list;
            }
        }

        /// <summary>
        /// Called from the timer. It finds the elapsed-time row by comparing its label with the
        /// current translation of that label, then updates only that row's Value and leaves the
        /// rest of the list in place. After a language change Translate rebuilds the rows, so the
        /// labels and the lookup text match again.
        /// </summary>
        private void RefreshTimestamp()
        {
            lock (resultsLock)
            {
                string text = ResourceManager.FindString("STR_DeviceOperationTimeSinceVerification");
                {
                    foreach (SummaryEntryBase testResult in TestResults)
                    {
                        if (testResult is SummaryEntryItem summaryEntryItem && summaryEntryItem.Label == text)
                        {
                            McuTimestampConverterTool mcuTimestampConverterTool = new McuTimestampConverterTool((McuTimestampConverterTool)base.UipTools.CustomTools["McuTimestampConverter"]);
                            DateTime realTime = mcuTimestampConverterTool.GetRealTime(Record.Timestamp);
                            string friendlyElapsedTime = SmvTimestampProvider.GetFriendlyElapsedTime(realTime);
                            summaryEntryItem.Value = friendlyElapsedTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// mask = 1 &lt;&lt; bitNumber. For bitNumber 3 the mask is 8, so a status of 0b1010 has
        /// the bit set and returns Fail.
        /// </summary>
        private string GetPassFail(uint status, int bitNumber)
        {
            uint mask = (uint)(1 << bitNumber);
            if ((status & mask) == mask)
            {
                return ResourceManager.FindString("STR_Fail");
            }
            return ResourceManager.FindString("STR_Pass");
        }

        /// <summary>
        /// Uses the same bit test as GetPassFail, with Yes and No in place of Fail and Pass.
        /// </summary>
        private string GetYesNo(uint status, int bitNumber)
        {
            uint mask = (uint)(1 << bitNumber);
            if ((status & mask) == mask)
            {
                return ResourceManager.FindString("STR_Yes");
            }
            return ResourceManager.FindString("STR_No");
        }

        private void OnTimeout(object sender, ElapsedEventArgs e)
        {
            RefreshTimestamp();
        }

        /// <summary>
        /// Recomputes the checksum with PtResultPostman.CalculateChecksum from the proof-test
        /// result and the device serial number, then compares it with the stored checksum. It
        /// returns false when either stored value is missing, and the stored values must box a uint
        /// for the casts.
        /// </summary>
        private bool IsProofTestExecuted(PtDeviceResult ptDeviceResult)
        {
            if (base.Parameters[deviceInfo.ProofTestCheckSumParameters].ValidatedDisplayValueConverted != null && base.Parameters[deviceInfo.DeviceInfoSerialNumberParameters].ValidatedDisplayValueConverted != null)
            {
                uint deviceSerialNumber = (uint)base.Parameters[deviceInfo.DeviceInfoSerialNumberParameters].ValidatedDisplayValueConverted;
                uint checksum = PtResultPostman.CalculateChecksum(ptDeviceResult, deviceSerialNumber);
                object validatedDisplayValueConverted = base.Parameters[deviceInfo.ProofTestCheckSumParameters]?.ValidatedDisplayValueConverted;
                return checksum == (uint)validatedDisplayValueConverted;
            }
            return false;
        }

        private bool AreAllProofTestRegistersSet()
        {
            return !string.IsNullOrEmpty(deviceInfo.ProofTestTypeParameters) || !string.IsNullOrEmpty(deviceInfo.ProofTestDateParameters) || !string.IsNullOrEmpty(deviceInfo.ProofTestResultParameters) || !string.IsNullOrEmpty(deviceInfo.ProofTestCheckSumParameters) || !string.IsNullOrEmpty(deviceInfo.DeviceInfoSerialNumberParameters);
        }
    }
    public partial class SmartMeterVerificationSimpleResultView : LocalizableView
    {

        public SmartMeterVerificationSimpleResultView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
    /// <summary>
    /// One row of the summary list: a record id, a localized result and the elapsed time since a
    /// fixed timestamp.
    /// </summary>
    public class SmartMeterVerificationSummary : ObservableObject
    {
        /// <summary>
        /// The converted time is kept so that Timestamp can be recomputed as elapsed time each time
        /// Translate runs.
        /// </summary>
        private readonly DateTime rawTimestamp;

        private string timestamp;

        public uint Id { get; }

        public LocalizedString Result { get; }

        public string Timestamp
        {
            get
            {
                return timestamp;
            }
            private set
            {
                Set("Timestamp", ref timestamp, value);
            }
        }

        /// <summary>
        /// result is a resource key such as STR_Passed, and the Translate call right after it turns
        /// it into text.
        /// </summary>
        public SmartMeterVerificationSummary(uint id, string result, DateTime timestamp)
        {
            Id = id;
            Result = new LocalizedString(result);
            rawTimestamp = timestamp;
            Translate();
        }

        /// <summary>
        /// Also called every minute by the summary page's timer, which keeps the elapsed-time text
        /// current.
        /// </summary>
        public void Translate()
        {
            Result.Translate();
            Timestamp = SmvTimestampProvider.GetFriendlyElapsedTime(rawTimestamp);
        }
    }
    public partial class SmartMeterVerificationSummaryResultView : LocalizableView
    {

        public SmartMeterVerificationSummaryResultView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
    /// <summary>
    /// View model for the list of all verification records, shown in descending Id order, with the
    /// elapsed times refreshed every minute once loaded.
    /// </summary>
    public class SmartMeterVerificationSummaryResultViewModel : PageBase
    {
        private readonly List<SmartMeterVerificationRecord> records;

        private List<SmartMeterVerificationSummary> summaryResults;

        private System.Timers.Timer timer;

        private bool disposed;

        public override string Name => "Empty";

        public List<SmartMeterVerificationSummary> SummaryResults
        {
            get
            {
                return summaryResults;
            }
            private set
            {
                Set("SummaryResults", ref summaryResults, value);
            }
        }

        public ICommand RecordDetailsCommand { get; }

        public event SmvRecordSelectedEventHandler RecordDetailsSelected;

        /// <summary>
        /// Records are copied into a new list ordered by Id, highest first, so the caller's list is
        /// not reordered.
        /// </summary>
        public SmartMeterVerificationSummaryResultViewModel(UipUiTools uipTools, IPage parentPage, List<SmartMeterVerificationRecord> records)
            : base(uipTools, parentPage)
        {
            this.records = (from r in records
                            orderby r.Id descending
                            select r).ToList();
            RecordDetailsCommand = new RelayCommand<uint>(delegate (uint p)
            {
                RecordDetailsCommanExecute(p);
            });
            // Device timestamps are converted only once, here; later refreshes only recompute the
            // elapsed text from the stored times.
            PrepareSummaryResults();
        }

        public override void Translate()
        {
            base.Translate();
            RefreshSummaryResults();
        }

        /// <summary>
        /// Same one-time timer setup as the detail page: one refresh per minute on a thread-pool
        /// thread.
        /// </summary>
        public override void Load()
        {
            base.Load();
            if (timer == null)
            {
                timer = new System.Timers.Timer(TimeSpan.FromMinutes(1.0).TotalMilliseconds);
                timer.Elapsed += OnTimeout;
                timer.AutoReset = true;
                timer.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                timer?.Stop();
                timer?.Dispose();
            }
            disposed = true;
        }

        private void OnTimeout(object sender, ElapsedEventArgs e)
        {
            RefreshSummaryResults();
        }

        /// <summary>
        /// Uses the same handler snapshot and thread-pool dispatch as the detail page's
        /// RecordDetailsCommandExecute.
        /// </summary>
        private void RecordDetailsCommanExecute(uint id)
        {
            SmvRecordSelectedEventHandler recordDetailsSelected = this.RecordDetailsSelected;
            if (recordDetailsSelected != null)
            {
                ThreadPool.QueueUserWorkItem(delegate
                {
                    SmvRecordSelectedEventArgs e = new SmvRecordSelectedEventArgs(id);
                    recordDetailsSelected(this, e);
                });
            }
        }

        private void PrepareSummaryResults()
        {
            McuTimestampConverterTool mcuTimestampConverterTool = new McuTimestampConverterTool((McuTimestampConverterTool)base.UipTools.CustomTools["McuTimestampConverter"]);
            List<SmartMeterVerificationSummary> list = new List<SmartMeterVerificationSummary>();
            foreach (SmartMeterVerificationRecord record in records)
            {
                uint id = record.Id;
                // Stored as a resource key so that SmartMeterVerificationSummary can translate it
                // again after a language change.
                string result = (record.IsPassed ? "STR_Passed" : "STR_Failed");
                DateTime realTime = mcuTimestampConverterTool.GetRealTime(record.Timestamp);
                list.Add(new SmartMeterVerificationSummary(id, result, realTime));
            }
            SummaryResults = list;
        }

        /// <summary>
        /// Retranslates each row in place instead of rebuilding the list, so the SummaryResults
        /// reference stays the same and only each row's properties change.
        /// </summary>
        private void RefreshSummaryResults()
        {
            foreach (SmartMeterVerificationSummary summaryResult in SummaryResults)
            {
                summaryResult.Translate();
            }
        }
    }

    public partial class SmartMeterVerificationView : LocalizableView
    {
        /// <summary>
        /// Loads the XAML-defined content, then passes the view to ResourceManager.CheckResources.
        /// </summary>
        public SmartMeterVerificationView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
