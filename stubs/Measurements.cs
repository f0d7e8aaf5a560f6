// Stand-in for the instrument framework's measurements and their views. A measurement has a name, a
// title, its MAC relation and the samples of its last acquisition (which the example host fills); the
// IQ-capture ones (CDP, RHO, EVMQ) copy those samples into the application's capture buffer. A view is a
// plain control showing the measurement's title. No measuring is done.
using System.Drawing;
using System.Windows.Forms;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Keysight.NativeMemory.Arrays;
using Keysight.SA.InstConfInterfaces;
using Xsa.Measurement.Core;

namespace Xsa.Measurement.Core
{
    public class MeasConfig
    {
        public bool SupportBBIQ { get; set; }
        public bool SupportAuxWB { get; set; }
    }

    public class WaveformMeasConfig : MeasConfig
    {
    }
}

namespace Agilent.SA.Measurements
{
    public class Measurement : IMeasurement
    {
        public Measurement(string name, string title, IApplication app)
        {
            Name = name;
            Title = title;
            Application = app;
        }

        public string Name { get; }
        public string Title { get; }
        public string MacRelation { get; private set; }
        protected IApplication Application { get; }

        /// <summary>
        /// The samples of the last acquisition.
        /// </summary>
        public float[] Samples { get; set; } = new float[0];

        public void ConstructRelationWithMac(string relation)
        {
            MacRelation = relation;
        }

        public void SetupHandler(bool a, bool b, double c, bool d, OnOffAuto e)
        {
        }
    }

    public class IQCaptureMeasurement : Measurement, IIQCaptureMeasurement
    {
        public IQCaptureMeasurement(string name, string title, IApplication app)
            : base(name, title, app)
        {
        }

        public void StoreRawdataToCaptureBuffer()
        {
            IIQCaptureApplication app = (IIQCaptureApplication)Application;
            app.CaptureBuffer?.Dispose();
            app.CaptureBuffer = new SingleArray(Samples);
        }
    }

    public class MeasurementView : Label
    {
        public MeasurementView(IMeasurement meas)
        {
            Text = meas.Title;
            Dock = DockStyle.Fill;
            TextAlign = ContentAlignment.MiddleCenter;
            Font = new Font(FontFamily.GenericSansSerif, 20);
        }
    }
}

namespace Agilent.SA.Measurements.SpuriousEmission
{
    public class SpuriousEmissionMeasurement : Measurement
    {
        public SpuriousEmissionMeasurement(string name, IApplication app, MeasConfig config, MeasMode mode)
            : base(name, "Spurious Emissions", app)
        {
        }
    }

    public class SpuriousEmissionViewContainer : MeasurementView
    {
        public SpuriousEmissionViewContainer(IMeasurement meas)
            : base(meas)
        {
        }
    }
}

namespace Agilent.SA.Measurements.Waveform
{
    public class WaveformMeas : Measurement
    {
        public WaveformMeas(IApplication app, WaveformMeasConfig config)
            : base("WAV", "Waveform", app)
        {
        }
    }

    public class Cdma2kWaveformViewContainer : MeasurementView
    {
        public Cdma2kWaveformViewContainer(IMeasurement meas)
            : base(meas)
        {
        }
    }
}

namespace Agilent.SA.Measurements.ChannelPower
{
    public class ChpMeasurement : Measurement
    {
        public ChpMeasurement(IApplication app, MeasConfig config, MeasMode mode)
            : base("CHP", "Channel Power", app)
        {
        }
    }

    public class Cdma2kChpViewContainer : MeasurementView
    {
        public Cdma2kChpViewContainer(IMeasurement meas)
            : base(meas)
        {
        }
    }
}

namespace Agilent.SA.Measurements.OccupiedBW
{
    public class ObwMeasurement : Measurement
    {
        public ObwMeasurement(IApplication app, MeasConfig config, MeasMode mode)
            : base("OBW", "Occupied BW", app)
        {
        }
    }

    public class ObwViewContainer : MeasurementView
    {
        public ObwViewContainer(IMeasurement meas)
            : base(meas)
        {
        }
    }
}

namespace Agilent.SA.Measurements.QpskEvm
{
    public class QpskEvmMeasurement : IQCaptureMeasurement
    {
        public QpskEvmMeasurement(string name, IApplication app, MeasConfig config, MeasMode mode)
            : base(name, "QPSK EVM", app)
        {
        }
    }

    public class QpskEvmViewContainer : MeasurementView
    {
        public QpskEvmViewContainer(IMeasurement meas)
            : base(meas)
        {
        }
    }
}

namespace Agilent.SA.Measurements.MonitorSpectrum
{
    public class MonitorSpecMeasurement : Measurement
    {
        public MonitorSpecMeasurement(IApplication app, MeasConfig config, MeasMode mode, double span)
            : base("MON", "Monitor Spectrum", app)
        {
        }
    }

    public class Cdma2kMonitorSpecViewContainer : MeasurementView
    {
        public Cdma2kMonitorSpecViewContainer(IMeasurement meas)
            : base(meas)
        {
        }
    }
}

namespace Agilent.SA.Measurements.Ccdf
{
    public class CcdfMeasurement : Measurement
    {
        public CcdfMeasurement(IApplication app, MeasConfig config, MeasMode mode)
            : base("PST", "Power Stat CCDF", app)
        {
        }
    }

    public class CcdfViewContainer : MeasurementView
    {
        public CcdfViewContainer(IMeasurement meas)
            : base(meas)
        {
        }
    }
}

namespace Agilent.SA.Measurements.Sem
{
    public class SemMeasurement : Measurement
    {
        public SemMeasurement(IApplication app, MeasConfig config, MeasMode mode, SemTables tables)
            : base("SEM", "Spectrum Emission Mask", app)
        {
        }
    }

    /// <summary>
    /// Shows its measurement mode beside the title.
    /// </summary>
    public class SemMeasurementViewContainer : MeasurementView
    {
        public SemMeasurementViewContainer(IMeasurement meas, ApplicationView view, MeasMode mode)
            : base(meas)
        {
            Text += " (" + mode + ")";
        }
    }
}

namespace Agilent.SA.Measurements.CodeDomainCdma2k
{
    public class CdpCdma2kMeasurement : IQCaptureMeasurement
    {
        public CdpCdma2kMeasurement(string name, IApplication app, MeasConfig config)
            : base(name, "Code Domain Power", app)
        {
        }
    }

    public class CdpCdma2kViewContainer : MeasurementView
    {
        public CdpCdma2kViewContainer(IMeasurement meas)
            : base(meas)
        {
        }
    }
}

namespace Agilent.SA.Measurements.Acpr
{
    public class AcprMeasurement : Measurement
    {
        public AcprMeasurement(IApplication app, MeasConfig config, MeasMode mode, int maxOffsets)
            : base("ACP", "ACP", app)
        {
        }
    }

    public class AcprViewContainer : MeasurementView
    {
        public AcprViewContainer(IMeasurement meas)
            : base(meas)
        {
        }
    }
}

namespace Agilent.SA.Measurements.Cdma2kRho
{
    public class RhoCdma2kMeasurement : IQCaptureMeasurement
    {
        public RhoCdma2kMeasurement(string name, IApplication app, MeasConfig config)
            : base(name, "Mod Accuracy (Rho)", app)
        {
        }
    }

    public class RhoCdma2kViewContainer : MeasurementView
    {
        public RhoCdma2kViewContainer(IMeasurement meas)
            : base(meas)
        {
        }
    }
}
