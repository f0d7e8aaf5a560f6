/*
 * Builds a CDMA2000 analyzer application. The constructor creates its own parameters: radio
 * device, data source, capture-buffer flag and store action, noise floor extension, and the
 * limit-fail and peak calculators. Initialize then reads assembly settings, seeds the platform
 * database, adds measurements chosen by instrument product family, and wires parameter sharing,
 * events and dependency rules. The radio device value drives the external gain selection both in
 * DoStart and on each change. IQ capture runs from the store action through the current
 * measurement into CaptureBuffer, after which a validity flag is recomputed; switching
 * measurements re-enables the data source or resets and disables it.
 */
using Agilent.SA.Application;
using Agilent.SA.Data;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Agilent.Sa.System;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.Acpr;
using Agilent.SA.Measurements.Ccdf;
using Agilent.SA.Measurements.Cdma2kRho;
using Agilent.SA.Measurements.ChannelPower;
using Agilent.SA.Measurements.CodeDomainCdma2k;
using Agilent.SA.Measurements.MonitorSpectrum;
using Agilent.SA.Measurements.OccupiedBW;
using Agilent.SA.Measurements.QpskEvm;
using Agilent.SA.Measurements.Sem;
using Agilent.SA.Measurements.SpuriousEmission;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.NativeMemory.Arrays;
using Keysight.SA.Data;
using Common.DR;
using System;
using System.Collections;
using System.ComponentModel;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;

namespace Agilent.SA.Cdma2kApplication
{
    public partial class Cdma2kApplication : ApplicationBase, IIQCaptureApplication
    {

        /// <summary>
        /// Once a buffer is held here, ReleaseCaptureBuffer disposes it and sets this to null
        /// during ReleaseResources or Dispose, so a reference kept elsewhere must not be used after
        /// either call.
        /// </summary>
        public SingleArray CaptureBuffer { get; set; }
        /// <summary>
        /// Signature of the callback that the "Current Meas To Capture Buffer" immediate action
        /// invokes.
        /// </summary>
        public delegate void DoCurrentMeasToCaptureBufferDelegate();
        /// <summary>
        /// Signature of the callback for the periodic trigger offset display reset action.
        /// </summary>
        private delegate void PeriodicTimerTrigDelayResetImmDel();
        public Hashtable IQDataTable { get; set; }
        /// <summary>
        /// The name, help context and model number are set before InitializeComponent, so the
        /// parameters created there already exist when the host later calls Initialize.
        /// </summary>
        public Cdma2kApplication()
        {
            ApplicationName = "Cdma2k";
            HelpContext = 3533;
            ModelNumber = Agilent.SA.Serialize.SerializeService.Model;
            InitializeComponent();
            

        }


        /// <summary>
        /// Passed to CalcDataCompPeak as its trace index limit.
        /// </summary>
        public const int MAX_NUM_OF_TRACE_INDEX = 50;
        public const double DIVS_TO_CENTER_FREQ_STEP = 1000.0;
        /// <summary>
        /// Written into the platform database as "CFDefault" during Initialize, giving 1e9.
        /// </summary>
        public const double MAX_CENTER_FREQ_STEP = 1000000000.0;
        public const double MIN_CENTER_FREQ_STEP = 1000.0;
        public const double STEP_CENTER_FREQ_STEP = 10000.0;
        public const double RPG_CENTER_FREQ_STEP = 1000.0;
        public const double CHIP_RATE_DEFAULT = 1.2288E6;
        public const double SAMPLE_RATE_DEFAULT = 9.6E6;
        public const int NUM_OF_CHIPS_PER_SLOT = 1536;
        /// <summary>
        /// Threshold for UpdateStatusForCaptureBuffer: a buffer of 10752 samples or more is valid,
        /// while 10751 samples gives false.
        /// </summary>
        public const int NUM_OF_SAMPLES_PER_SLOT_DEFAULT = 10752;
        /// <summary>
        /// Created in InitializeParameterSharing, after all measurements have been added.
        /// </summary>
        private ParameterSharing m_ParameterSharing = null;
        /// <summary>
        /// Fetched from DataDictionary under "PlatformDatabase" in Initialize; null until then.
        /// </summary>
        private System.Collections.Hashtable m_platformDB;
        private SpuriousEmissionMeasurement m_spurEmissionMeasurement;
        private QpskEvmMeasurement m_qpskEvmMeasurement;
        private Agilent.SA.Measurements.Waveform.WaveformMeas m_Waveform;
        private ChpMeasurement m_chpMeasurement;
        private ObwMeasurement m_obwMeasurement;
        private MonitorSpecMeasurement m_monitorSpecMeasurement;
        private CcdfMeasurement m_ccdfMeasurement;
        private CdpCdma2kMeasurement m_cdpMeasurement;
        private SemMeasurement m_semMeasurement;
        private AcprMeasurement m_acprMeasurement;
        private RhoCdma2kMeasurement m_rhoMeasurement;
        private CalcDataCompPeak m_calcDataCompPeak;
        private IEnumParameter<RadioDevice> m_deviceSelection;
        private IRelativeAmplitudeParameter m_peakToMeanRatio;
        /// <summary>
        /// Accumulates the periodic timer offsets cleared by DoPeriodicTrigOffsetReset, limited to
        /// -10 to 10 seconds.
        /// </summary>
        protected ITimeParameter m_periodicTimerOffsetMUISave;
        private ImmediateAction m_periodicTimerTriggerOffsetReset;
        private IEnumParameter m_optAttenMinClip;
        /// <summary>
        /// Along with the four gain fields below, looked up by key in DoStart; each stays null if
        /// the key holds no IRelativeAmplitudeParameter.
        /// </summary>
        private IRelativeAmplitudeParameter m_extGainPreamp;   
        private IRelativeAmplitudeParameter m_extGainMS;
        private IRelativeAmplitudeParameter m_extGainBTS;
        private IRelativeAmplitudeParameter m_extGainLossMS;
        private IRelativeAmplitudeParameter m_extGainLossBTS;
        /// <summary>
        /// Tracks the radio device: ExtGainBTS for Bts, ExtGainMS for anything else.
        /// </summary>
        private IEnumParameter m_extGainValueSelect;
        private CommonPreselectorCenter m_commonPreselCenter;
        private ImmediateAction m_preselectorCenter;
        private IOnOffParameter m_noiseFloorExtension;
        private NoiseReducParamEvents m_noiseReducParamEvents;
        /// <summary>
        /// Created in InitializeComponent; it adds its own SCPI nodes in AddScpi.
        /// </summary>
        private CalcClimitsFail m_calcClimitsFail = null;
        /// <summary>
        /// Looked up after DataCollector runs in Initialize; MeasurementSwitched writes it.
        /// </summary>
        private IBooleanParameter m_calcClimitsFailResult;

        // IIQCaptureApplication
        private IEnumParameter m_dataSource;
        /// <summary>
        /// Its callback stores the current measurement's raw data and then refreshes
        /// m_isCaptureBufferValid.
        /// </summary>
        private ImmediateAction m_currentMeasToCaptureBuffer;
        /// <summary>
        /// Not saved or recalled; recomputed from CaptureBuffer by UpdateStatusForCaptureBuffer.
        /// </summary>
        private IBooleanParameter m_isCaptureBufferValid;

        private string ModelNumber;

        /// <summary>
        /// The capture buffer is disposed before the base releases its own resources.
        /// </summary>
        public override void ReleaseResources()
        {
            ReleaseCaptureBuffer();
            base.ReleaseResources();
        }

        /// <summary>
        /// Setting the property to null after disposing makes a second call a no-op, so
        /// ReleaseResources followed by Dispose does not dispose the buffer twice.
        /// </summary>
        private void ReleaseCaptureBuffer()
        {
            if (CaptureBuffer != null)
            {
                CaptureBuffer.Dispose();
                CaptureBuffer = null;
            }
        }

        /// <summary>
        /// Handlers are detached only on the disposing path, but the capture buffer is released on
        /// both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MeasurementSwappedEvent -= MeasurementSwitched;
                if (m_deviceSelection != null) 
                {
                    m_deviceSelection.ValueChanged -= DeviceSelection_ValueChanged;
                }
            }

            ReleaseCaptureBuffer();
            base.Dispose(disposing);
        }

        /// <summary>
        /// If the current measurement does not implement IIQCaptureMeasurement, nothing is stored
        /// and the validity flag keeps its old value.
        /// </summary>
        public void DoCurrentMeasToCaptureBuffer()
        {
            IIQCaptureMeasurement measObj = CurrentMeasurement as IIQCaptureMeasurement;
            if (measObj != null)
            {
                // Do measurement action first
                measObj.StoreRawdataToCaptureBuffer();

                // The measurement action must include at least an "Immediate" state. 
                // So we have to update the status after the measurement action complete.
                UpdateStatusForCaptureBuffer();
            }
        }

        /// <summary>
        /// A null buffer or one shorter than NUM_OF_SAMPLES_PER_SLOT_DEFAULT sets the flag false.
        /// </summary>
        public void UpdateStatusForCaptureBuffer()
        {
            m_isCaptureBufferValid.Value = (CaptureBuffer != null && CaptureBuffer.Length >= NUM_OF_SAMPLES_PER_SLOT_DEFAULT);
        }

        /// <summary>
        /// CalcClimitsFail Test display after measurement gets switched
        /// </summary>
        private void MeasurementSwitched(object sender, EventArgs e)
        {
            // Set true on every swap; the handler is subscribed only after Initialize has assigned
            // this field, so it is non-null when the event fires.
            m_calcClimitsFailResult.Value = true;

            // Enable state for IIQCaptureApplication.
            IIQCaptureMeasurement measObj = CurrentMeasurement as IIQCaptureMeasurement;
            if (measObj != null)
            {
                m_dataSource.Enabled = true;
            }
            else
            {
                // The value goes back to RawAdc before disabling, so a measurement without capture
                // support is not left on another source it cannot change.
                m_dataSource.Value = DataSourceSoapp.RawAdc;
                m_dataSource.Enabled = false;
            }
        }

        /// <summary>
        /// Runs from the constructor. It creates the radio device parameter (default Bts, SCPI
        /// command with a RADio:DEVice alias), the data source (default RawAdc, with FEED:SOURce as
        /// an alias of FEED:DATA) and the buffer validity flag. It registers the store action in
        /// DataDictionary under two SCPI commands. It also sets up the noise floor extension state
        /// with its SCPI and event wrapper and builds the limit-fail and peak calculators.
        /// </summary>
        private void InitializeComponent()
        {
            // Create data objects

            // Radio Device            
            this.m_deviceSelection = new EnumParameter<RadioDevice>(true, null);
            this.m_deviceSelection.AllowReentrantCalls = false;
            this.m_deviceSelection.CustomerVisible = true;
            this.m_deviceSelection.DefaultValue = RadioDevice.Bts;
            this.m_deviceSelection.DisabledErrorMessage = "";
            this.m_deviceSelection.FormatProvider = null;
            this.m_deviceSelection.Key = "Radio Device";
            this.m_deviceSelection.Value = RadioDevice.Bts;
            this.m_deviceSelection.WrapAround = true;
            m_deviceSelection.SaveRecallType = SaveRecallType.StopApp;
            this._scpiExtender.SetScpiCommand(this.m_deviceSelection, "[:SENSe]:RADio:STANdard:DEVice");
            this._scpiExtender.SetScpiAlias(this.m_deviceSelection, "[:SENSe]:RADio:DEVice", true, true);
            this._scpiExtender.SetScpiQuery(this.m_deviceSelection, "[:SENSe]:RADio:STANdard:DEVice");

            // Optimize Mechanical Atten Range
            this.m_optAttenMinClip = new EnumParameter<PowRfRangeOptCommandType>(true, null);
            this.m_optAttenMinClip.DefaultValue = PowRfRangeOptCommandType.MinClip;
            this.m_optAttenMinClip.DisabledErrorMessage = "";
            this.m_optAttenMinClip.FormatProvider = null;
            this.m_optAttenMinClip.Key = "Optimize Mechanical Atten Range";
            this.m_optAttenMinClip.Value = m_optAttenMinClip.DefaultValue;
            this.m_optAttenMinClip.WrapAround = true;
            m_optAttenMinClip.SaveRecallType = SaveRecallType.None;


            m_peakToMeanRatio = AttenParamFactory.CreatePeakToAverageRatio(_scpiExtender, 12.5, false);
            
            // Create data for IIQCaptureApplication
            this.m_dataSource = new EnumParameter<DataSourceSoapp>(true, null);
            this.m_dataSource.Key = "DataSource";
            this.m_dataSource.DefaultValue = DataSourceSoapp.RawAdc;
            this.m_dataSource.Value = m_dataSource.DefaultValue;
            m_dataSource.SaveRecallType = SaveRecallType.StopApp;
            this._scpiExtender.SetScpiCommand(this.m_dataSource, "[:SENSe]:FEED:DATA");
            this._scpiExtender.SetScpiQuery(this.m_dataSource, "[:SENSe]:FEED:DATA");
            this._scpiExtender.SetScpiAlias(this.m_dataSource, "[:SENSe]:FEED:SOURce", true, true);

            this.m_isCaptureBufferValid = new BooleanParameter();
            this.m_isCaptureBufferValid.Key = "IsCaptureBufferValid";
            this.m_isCaptureBufferValid.DefaultValue = false;
            this.m_isCaptureBufferValid.Value = m_isCaptureBufferValid.DefaultValue;
            m_isCaptureBufferValid.SaveRecallType = SaveRecallType.None;

            this.m_currentMeasToCaptureBuffer = new ImmediateAction();
            this.m_currentMeasToCaptureBuffer.CallbackDelegate = new DoCurrentMeasToCaptureBufferDelegate(DoCurrentMeasToCaptureBuffer);
            this.DataDictionary.Add("Current Meas To Capture Buffer", m_currentMeasToCaptureBuffer);
            this._scpiExtender.SetImmediateActionCommand(m_currentMeasToCaptureBuffer, "[:SENSe]:FEED:DATA:STORe");
            this._scpiExtender.SetImmediateActionCommand(m_currentMeasToCaptureBuffer, "[:SENSe]:FEED:SOURce:STORe");

            m_noiseFloorExtension = NoiseReducStateFactory.CreateNfeState(false);
            NoiseReducStateFactory.AddNfeScpi(_scpiExtender, m_noiseFloorExtension, null);
			// Initialize member objects
            m_noiseReducParamEvents = new NoiseReducParamEvents(m_noiseFloorExtension, EventsManager);


            m_calcClimitsFail = new CalcClimitsFail(this);
            m_calcClimitsFail.InitializeDataObject();

            m_calcDataCompPeak = new CalcDataCompPeak(MAX_NUM_OF_TRACE_INDEX, true, this);
        }

        /// <summary>
        /// The order matters. Data objects exist before measurements are added, measurements exist
        /// before parameter sharing and mode-specific objects, and the limit result lookup and the
        /// swap subscription come before events and dependencies are initialised.
        /// </summary>
        public override void Initialize(IApplicationInfo appInfo, string measName)
        {
            base.Initialize(appInfo, measName);
           

            AssemblySettings settings = new AssemblySettings();
            var port = settings["macFactoryPort"];
            var host = settings["macFactoryHost"];
            var mode = settings["macFactoryMode"];
            // Appended to "Cdma2k." for each measurement's ConstructRelationWithMac call.
            string appVer = settings["ApplicationVersion"];

            // SafeGet retrieves the shared table; the CF step default is then written straight
            // into it.
            m_platformDB = DataDictionary.SafeGet<Hashtable>("PlatformDatabase"); 
            m_platformDB["CFDefault"] = MAX_CENTER_FREQ_STEP;

            // Sets continuous mode and creates the offset, external gain and preselector objects
            // that later dependency rules and DoStart read.
            InitializeDataObjects();
			// Initialize and add Measurements.
            if (LicenseUtil.InstrumentProductFamily != ProductFamilyEnum.CXA &&
                LicenseUtil.InstrumentProductFamily != ProductFamilyEnum.CXAm)
            {
                // Non-CXA families get the full set; spurious emission is skipped on VXT, and
                // monitor spectrum is the fallback measurement.
                AddChpMeasurement(appVer);    // chp    
                AddAcprMeasurement(appVer);   // acpr
                AddSem(appVer);               // sem
                if (LicenseUtil.InstrumentProductFamily != ProductFamilyEnum.VXT)
                {
                    AddSpurEmission(appVer);  // spe
                }
                AddObwMeasurement(appVer);    // obw
                AddCodeDomain(appVer);        // cdp cdma 2000
                AddRhoMeasurement(appVer);    // Rho cdma 2000
                AddCcdf(appVer);              // Ccdf
                AddQpskEvmMeasurement(appVer);// qpsk 
                AddSpectrum(appVer);          // Spectrum
                AddWaveform(appVer);
                // measName, when given, picks the starting measurement; otherwise monitor spectrum
                // is used.
                SetDefaultOrSelectedMeasurement(m_monitorSpecMeasurement, measName);
            }
            else
            {
                // CXA and CXAm get seven measurements, without spurious emission, CCDF, spectrum
                // or waveform, and fall back to channel power.
                AddChpMeasurement(appVer);    // chp    
                AddAcprMeasurement(appVer);   // acpr
                AddSem(appVer);               // sem
                AddObwMeasurement(appVer);    // obw
                AddCodeDomain(appVer);        // cdp cdma 2000
                AddRhoMeasurement(appVer);    // Rho cdma 2000
                AddQpskEvmMeasurement(appVer);// qpsk 
                SetDefaultOrSelectedMeasurement(m_chpMeasurement, measName);
            }

            // Collects the limit-fail calculator's data objects into this application with its
            // SCPI extender.
            DataCollector.Collect(m_calcClimitsFail, this, false, ScpiExtender);
            // Do Parameter Sharing 
            InitializeParameterSharing();

            InitializeDataObjectByMode();

            // The as-cast leaves this null if the key holds another type, which would make
            // MeasurementSwitched throw.
            m_calcClimitsFailResult = DataDictionary["Calculate Climits Fail"] as IBooleanParameter;

            MeasurementSwappedEvent += MeasurementSwitched;
            InitializeEvents();
            AddDependencyInfos();
            // Init runs after every DependencyInfo has been added in AddDependencyInfos.
            DependencyResolver.Init();
			
        }

        /// <summary>
        /// Spurious emission is created under the name "SPE" and uses the same SetupHandler
        /// arguments as channel power, OBW, SEM and ACPR.
        /// </summary>
        private void AddSpurEmission(string appVer)
        {
            m_spurEmissionMeasurement = new SpuriousEmissionMeasurement(
                "SPE",
                this,
                new Xsa.Measurement.Core.MeasConfig(),
                MeasMode.AdjacentChannels
                );

            m_spurEmissionMeasurement.ConstructRelationWithMac("Cdma2k." + appVer);
            m_spurEmissionMeasurement.SetupHandler(false, true, 0.0, false, OnOffAuto.Off);

            AddMeasurement(m_spurEmissionMeasurement);
        }

        private void AddWaveform(string appVer)
        {
            // The waveform measurement takes its own WaveformMeasConfig and, unlike the other
            // measurements, no MeasMode or SetupHandler call.
            Xsa.Measurement.Core.WaveformMeasConfig config = new Xsa.Measurement.Core.WaveformMeasConfig();
            m_Waveform = new Agilent.SA.Measurements.Waveform.WaveformMeas(this, config);
            m_Waveform.ConstructRelationWithMac("Cdma2k." + appVer);
            AddMeasurement(m_Waveform);
        }


        private void AddChpMeasurement(string appVer)
        {
            m_chpMeasurement = new ChpMeasurement(
                this,
                new Xsa.Measurement.Core.MeasConfig(),
                MeasMode.AdjacentChannels
                );

            m_chpMeasurement.ConstructRelationWithMac("Cdma2k." + appVer);
            m_chpMeasurement.SetupHandler(false, true, 0.0, false, OnOffAuto.Off);

            AddMeasurement(m_chpMeasurement);
        }


        private void AddObwMeasurement(string appVer)
        {
            m_obwMeasurement = new ObwMeasurement(
                this,
                new Xsa.Measurement.Core.MeasConfig(),
                MeasMode.AdjacentChannels
                );

            m_obwMeasurement.ConstructRelationWithMac("Cdma2k." + appVer);
            m_obwMeasurement.SetupHandler(false, true, 0.0, false, OnOffAuto.Off);

            AddMeasurement(m_obwMeasurement);
        }

        /// <summary>
        /// The config enables baseband IQ input for the QPSK EVM measurement, named "EVMQ".
        /// </summary>
        private void AddQpskEvmMeasurement(string appVer)
        {
            Xsa.Measurement.Core.MeasConfig config = new Xsa.Measurement.Core.MeasConfig();
            config.SupportBBIQ = true;
            m_qpskEvmMeasurement = new QpskEvmMeasurement("EVMQ", this, config, MeasMode.AdjacentChannels);
            m_qpskEvmMeasurement.ConstructRelationWithMac("Cdma2k." + appVer);
            AddMeasurement(m_qpskEvmMeasurement);
        }

        private void AddSpectrum(string appVer)
        {
            // Monitor spectrum is built with an extra 2.5E6 constructor value.
            m_monitorSpecMeasurement = new MonitorSpecMeasurement(
                this,
                new Xsa.Measurement.Core.MeasConfig(),
                MeasMode.AdjacentChannels, 2.5E6
                );

            m_monitorSpecMeasurement.ConstructRelationWithMac("Cdma2k." + appVer);
            AddMeasurement(m_monitorSpecMeasurement);
        }
        private void AddCcdf(string appVer)
        {
            // CCDF enables both baseband IQ and auxiliary wideband input.
            var config = new Xsa.Measurement.Core.MeasConfig
            {
                SupportBBIQ = true,
                SupportAuxWB = true
            };
            m_ccdfMeasurement = new CcdfMeasurement(this, config, MeasMode.AdjacentChannels);
            m_ccdfMeasurement.ConstructRelationWithMac("Cdma2k." + appVer);
            AddMeasurement(m_ccdfMeasurement);
        }

        private void AddSem(string appVer)
        {
            // SEM is built with the CDMA2000 mask tables.
            m_semMeasurement = new SemMeasurement(
                this,
                new Xsa.Measurement.Core.MeasConfig(),
                MeasMode.AdjacentChannels,
                SemTables.CDMA2000);

            m_semMeasurement.ConstructRelationWithMac("Cdma2k." + appVer);
            m_semMeasurement.SetupHandler(false, true, 0.0, false, OnOffAuto.Off);

            AddMeasurement(m_semMeasurement);
        }

        private void AddCodeDomain(string appVer)
        {
            // Code domain, like Rho and QPSK EVM, enables baseband IQ input.
            Xsa.Measurement.Core.MeasConfig config = new Xsa.Measurement.Core.MeasConfig();
            config.SupportBBIQ = true;
            m_cdpMeasurement = new CdpCdma2kMeasurement("CDP", this, config);
            m_cdpMeasurement.ConstructRelationWithMac("Cdma2k." + appVer);
            AddMeasurement(m_cdpMeasurement);
        }

        private void AddAcprMeasurement(string appVer)
        {
            // ACPR is built with an extra constructor value of 12.
            m_acprMeasurement = new AcprMeasurement(
                this,
                new Xsa.Measurement.Core.MeasConfig(),
                MeasMode.AdjacentChannels, 12);

            m_acprMeasurement.ConstructRelationWithMac("Cdma2k." + appVer);
            m_acprMeasurement.SetupHandler(false, true, 0.0, false, OnOffAuto.Off);

            AddMeasurement(m_acprMeasurement);
        }

        private void AddRhoMeasurement(string appVer)
        {
            Xsa.Measurement.Core.MeasConfig config = new Xsa.Measurement.Core.MeasConfig();
            config.SupportBBIQ = true;
            m_rhoMeasurement = new RhoCdma2kMeasurement("RHO", this, config);
            m_rhoMeasurement.ConstructRelationWithMac("Cdma2k." + appVer);
            AddMeasurement(m_rhoMeasurement);
        }

        void InitializeDataObjects()
        {
            // Because continuous mode gets overriden by GerneralSettingsApp
            // header file, saying, 
            // ContinuousMode.Value = ((IParameter)state).Value;
            // This overriding behavior cannot be automatted at this moment.
            // So we have to set the values here for default contruction, preset, and recall.
            ContinuousMode.Value = true;
            // Continuous mode is kept only until the application stops, like the radio device and
            // data source.
            ContinuousMode.SaveRecallType = SaveRecallType.StopApp;


            m_periodicTimerOffsetMUISave = new TimeParameter();
            this.m_periodicTimerOffsetMUISave.Accuracy = Keysight.Ccl.Api.UI.AccuracyFactory.Fixed(7);
            this.m_periodicTimerOffsetMUISave.AllowReentrantCalls = false;
            this.m_periodicTimerOffsetMUISave.CustomerVisible = true;
            this.m_periodicTimerOffsetMUISave.DefaultValue = 0.0;
            this.m_periodicTimerOffsetMUISave.DisabledErrorMessage = "";
            this.m_periodicTimerOffsetMUISave.DisplayName = "Offset";
            this.m_periodicTimerOffsetMUISave.DynamicMax = null;
            this.m_periodicTimerOffsetMUISave.DynamicMin = null;
            this.m_periodicTimerOffsetMUISave.EntryQuantizer = null;
            this.m_periodicTimerOffsetMUISave.FormatString = "{0:A7}s";
            this.m_periodicTimerOffsetMUISave.MinValue = -10.0;
            this.m_periodicTimerOffsetMUISave.MaxValue = 10.0;
            this.m_periodicTimerOffsetMUISave.Key = "Periodic Timer Offset MUI Save";
            this.m_periodicTimerOffsetMUISave.NanAllowed = false;
            this.m_periodicTimerOffsetMUISave.Value = m_periodicTimerOffsetMUISave.DefaultValue;

            // Its callback is DoPeriodicTrigOffsetReset, reached through the
            // FRAMe:OFFSet:DISPlay:RESet SCPI command.
            this.m_periodicTimerTriggerOffsetReset = new ImmediateAction();
            this.m_periodicTimerTriggerOffsetReset.CallbackDelegate = new PeriodicTimerTrigDelayResetImmDel(DoPeriodicTrigOffsetReset);
            base.ScpiExtender.SetImmediateActionCommand(m_periodicTimerTriggerOffsetReset,
                ":TRIGger[:SEQuence]:FRAMe:OFFSet:DISPlay:RESet");
            
            // The default ExtGainBTS matches the radio device default of Bts, so the two agree
            // before DoStart runs.
            this.m_extGainValueSelect = new EnumParameter<ExtGain>(false, null);
            this.m_extGainValueSelect.Key = "ExternalGainValueSelection";
            this.m_extGainValueSelect.DefaultValue = ExtGain.ExtGainBTS;
            this.m_extGainValueSelect.Value = m_extGainValueSelect.DefaultValue;
            m_extGainValueSelect.SaveRecallType = SaveRecallType.StopApp;

            // Registered so DoPeriodicTrigOffsetReset and other lookups by key can find these
            // objects.
            DataDictionary.Add("Periodic Timer Offset MUI Save", m_periodicTimerOffsetMUISave);           
            DataDictionary.Add("ExternalGainValueSelection", m_extGainValueSelect);


            // The action is always added to DataDictionary, but it gets its SCPI command only when
            // preselector SCPI is available.
            m_preselectorCenter = new ImmediateAction();
            DataDictionary.Add("Preselector Center", m_preselectorCenter);
            
            if (Utils.IoUtils.PreselScpiAvailable)
            {
                _scpiExtender.SetImmediateActionCommand(m_preselectorCenter, ScpiStrings.SensPowRfPcen);
            }
        }

        void InitializeEvents()
        {
            // Subscribed in Initialize and removed again in Dispose.
            m_deviceSelection.ValueChanged += new EventHandler(DeviceSelection_ValueChanged);
        }

        /// <summary>
        /// Folds the running offset into the saved display total. For example, a saved 0.001 s and
        /// a running 0.0005 s become a saved 0.0015 s and a running 0.
        /// </summary>
        private void DoPeriodicTrigOffsetReset()
        {
            //Get the running off set value and save it for display purposes.        
            var offsetMui = DataDictionary.SafeGet<ITimeParameter>("Periodic Timer Offset MUI");

            // The add must come before the zeroing, or the running value would be lost.
            m_periodicTimerOffsetMUISave.Value += offsetMui.Value;
            offsetMui.Value = 0.0;
        }


        private void InitializeParameterSharing()
        {
            // Built from _sharingTable after all measurements exist, with the common parameter set
            // added.
            m_ParameterSharing = new ParameterSharing(this, _sharingTable);
            m_ParameterSharing.AddCommonParams();
        }

        private void AddDependencyInfos()
        {
            FixedCfStepHelper.ConfigDepInfo(this);
            DependencyResolver.Add(new RadioDeviceDepInfo(DataDictionary));
            // The external gain rule declares RadioDeviceDepInfo as its dependency, so it follows
            // that rule when the resolver runs.
            DependencyInfo extGainRadioDeviceDep = new ExtGainEnumDepInfo(DataDictionary, new Type[] { typeof(RadioDeviceDepInfo) });
            DependencyResolver.Add(extGainRadioDeviceDep);
        }
        /// <summary>
        /// The base tree comes first, then INIT pause/resume, the limit and peak calculator nodes
        /// and the MMEM captured-data node.
        /// </summary>
        protected override void AddScpi(ScpiTree theTree)
        {
            base.AddScpi(theTree);
            AddInitPauResCommands(theTree);
            m_calcClimitsFail.AddScpi(theTree);
            m_calcDataCompPeak.AddScpi(theTree);
            MmemCapturedScpiNode.AddScpiMmemCapturedNode(theTree);
        }

        /// <summary>
        /// The preamp gain is disabled and the MS/BTS gains and losses are enabled, each skipped if
        /// its key is absent. The gain enum and its mirror are then set from the radio device
        /// before the base start runs.
        /// </summary>
        protected override void DoStart()
        {
            m_extGainPreamp = DataDictionary["ExtGainPreampDb"] as IRelativeAmplitudeParameter;
            if (m_extGainPreamp != null)
            {
                m_extGainPreamp.Enabled = false;
            }
            m_extGainMS = DataDictionary["ExtGainMsDb"] as IRelativeAmplitudeParameter;
            if (m_extGainMS != null)
            {
                m_extGainMS.Enabled = true;
            }
            m_extGainBTS = DataDictionary["ExtGainBtsDb"] as IRelativeAmplitudeParameter;
            if (m_extGainBTS != null)
            {
                m_extGainBTS.Enabled = true;
            }
            m_extGainLossMS = DataDictionary["ExtGainMsLossDb"] as IRelativeAmplitudeParameter;
            if (m_extGainLossMS != null)
            {
                m_extGainLossMS.Enabled = true;
            }
            m_extGainLossBTS = DataDictionary["ExtGainBtsLossDb"] as IRelativeAmplitudeParameter;
            if (m_extGainLossBTS != null)
            {
                m_extGainLossBTS.Enabled = true;
            }
            // SafeGet is used here rather than an as-cast because the value is set unconditionally
            // below.
            IEnumParameter extGainEnum = DataDictionary.SafeGet<IEnumParameter>("ExtGainEnum");
            if ( IsBase() )
            {
                extGainEnum.Value = ExtGain.ExtGainBTS;
                m_extGainValueSelect.Value = ExtGain.ExtGainBTS;
            }
            else
            {
                extGainEnum.Value = ExtGain.ExtGainMS;
                m_extGainValueSelect.Value = ExtGain.ExtGainMS;
            }
            base.DoStart();
        }

        /// <summary>
        /// Keeps the gain selection in step when the radio device changes after start; unlike
        /// DoStart, it leaves "ExtGainEnum" to the dependency rule.
        /// </summary>
        private void DeviceSelection_ValueChanged(object sender, EventArgs e)
        {
            if ( IsBase() )
            {
                m_extGainValueSelect.Value = ExtGain.ExtGainBTS;
            }
            else
            {
                m_extGainValueSelect.Value = ExtGain.ExtGainMS;
            }
        }

        /// <summary>
        /// Any device other than Bts counts as mobile.
        /// </summary>
        private Boolean IsBase()
        {
            return m_deviceSelection.Value == RadioDevice.Bts;
        }
    }
}
