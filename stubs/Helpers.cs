// Stand-in for the instrument framework's helpers and types that the Cdma2k mode calls: enums, the
// instrument's family, settings, and host helpers. Plain: only DataCollector, CalcClimitsFail and
// AssemblySettings do real work.
using System;
using System.Collections;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;

namespace Agilent.SA.Types
{
    public enum RadioDevice
    {
        Bts,
        Ms
    }

    public enum ExtGain
    {
        ExtGainBTS,
        ExtGainMS
    }

    /// <summary>
    /// Where the IQ measurements take their data: RawAdc (the display's DataInputs) or the capture buffer.
    /// </summary>
    public enum DataSourceSoapp
    {
        RawAdc,
        CaptureBuffer,
        DataInputs = RawAdc
    }

    public enum PowRfRangeOptCommandType
    {
        MinClip
    }

    public enum OnOffAuto
    {
        Off,
        On,
        Auto
    }

    public enum MeasMode
    {
        AdjacentChannels,
        Cdma2k
    }

    public enum SemTables
    {
        CDMA2000
    }
}

namespace Agilent.Sa.System
{
    public enum ProductFamilyEnum
    {
        PXA,
        CXA,
        CXAm,
        VXT
    }

    public static class LicenseUtil
    {
        /// <summary>
        /// The instrument the mode runs on.
        /// </summary>
        public static ProductFamilyEnum InstrumentProductFamily { get; set; } = ProductFamilyEnum.PXA;
    }
}

namespace Agilent.SA.Utils
{
    public static class IoUtils
    {
        public static bool PreselScpiAvailable
        {
            get { return false; }
        }
    }
}

namespace Agilent.SA.Serialize
{
    public static class SerializeService
    {
        public static string Model
        {
            get { return "N9030B"; }
        }
    }
}

namespace Agilent.SA.Application
{
    /// <summary>
    /// Reads the appSettings of the calling assembly's .dll.config.
    /// </summary>
    public class AssemblySettings
    {
        private readonly KeyValueConfigurationCollection m_settings;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssemblySettings()
        {
            m_settings = ConfigurationManager.OpenExeConfiguration(Assembly.GetCallingAssembly().Location).AppSettings.Settings;
        }

        public string this[string key]
        {
            get { return m_settings[key]?.Value; }
        }
    }

    public static class DataCollector
    {
        /// <summary>
        /// Adds each keyed parameter held in a field of source to the application's DataDictionary,
        /// but for keys already there.
        /// </summary>
        public static void Collect(object source, ApplicationBase app, bool overwrite, ScpiExtender scpi)
        {
            for (Type type = source.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    IParameter param = field.GetValue(source) as IParameter;
                    if (param != null && param.Key != null && app.DataDictionary[param.Key] == null)
                    {
                        app.DataDictionary.Add(param.Key, param);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The limits test result, "Calculate Climits Fail", and its query.
    /// </summary>
    public class CalcClimitsFail
    {
        private BooleanParameter m_fail;

        public CalcClimitsFail(ApplicationBase app)
        {
        }

        public void InitializeDataObject()
        {
            m_fail = new BooleanParameter { Key = "Calculate Climits Fail" };
        }

        public void AddScpi(ScpiTree theTree)
        {
            new ScpiExtender(theTree).SetScpiQuery(m_fail, ":CALCulate:CLIMits:FAIL");
        }
    }

    public class CalcDataCompPeak
    {
        public CalcDataCompPeak(int maxTraceIndex, bool enabled, ApplicationBase app)
        {
        }

        public void AddScpi(ScpiTree theTree)
        {
        }
    }

    public static class MmemCapturedScpiNode
    {
        public static void AddScpiMmemCapturedNode(ScpiTree theTree)
        {
        }
    }

    public class ParameterSharing
    {
        public ParameterSharing(ApplicationBase app, Hashtable sharingTable)
        {
        }

        public void AddCommonParams()
        {
        }
    }

    public static class FixedCfStepHelper
    {
        public static void ConfigDepInfo(ApplicationBase app)
        {
        }
    }

    public static class NoiseReducStateFactory
    {
        public static IOnOffParameter CreateNfeState(bool state)
        {
            return new BooleanParameter { Key = "Noise Floor Extension", Value = state };
        }

        public static void AddNfeScpi(ScpiExtender scpi, IOnOffParameter nfeState, object options)
        {
        }
    }

    public class NoiseReducParamEvents
    {
        public NoiseReducParamEvents(IOnOffParameter nfeState, EventsManager eventsManager)
        {
        }
    }

    public static class AttenParamFactory
    {
        public static IRelativeAmplitudeParameter CreatePeakToAverageRatio(ScpiExtender scpi, double ratio, bool withScpi)
        {
            return new RelativeAmplitudeParameter { Key = "Peak To Average Ratio", Value = ratio };
        }
    }

    public class CommonPreselectorCenter
    {
    }

    public static class ScpiStrings
    {
        public const string SensPowRfPcen = "[:SENSe]:POWer[:RF]:PCENter";
    }
}
