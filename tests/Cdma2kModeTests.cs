using System.Linq;
using Agilent.Sa.System;
using Agilent.SA.Cdma2kApplication;
using Agilent.SA.Measurements;
using Keysight.SA.Data;
using Xunit;

namespace Cdma2kTests
{
    /// <summary>
    /// The mode's jobs, driven as the example host drives them. One class: the instrument family is
    /// the host's static state, so the tests run one after another.
    /// </summary>
    public class Cdma2kModeTests
    {
        private static Cdma2kApplication StartMode(ProductFamilyEnum family = ProductFamilyEnum.PXA, string measName = null)
        {
            LicenseUtil.InstrumentProductFamily = family;
            Cdma2kApplication app = new Cdma2kApplication();
            app.Initialize(null, measName);
            app.Start();
            return app;
        }

        private static IParameter<T> Setting<T>(Cdma2kApplication app, string key)
        {
            return (IParameter<T>)app.DataDictionary[key];
        }

        [Theory]
        [InlineData(ProductFamilyEnum.PXA, null, "MON", "CHP ACP SEM SPE OBW CDP RHO PST EVMQ MON WAV")]
        [InlineData(ProductFamilyEnum.VXT, null, "MON", "CHP ACP SEM OBW CDP RHO PST EVMQ MON WAV")]
        [InlineData(ProductFamilyEnum.CXA, null, "CHP", "CHP ACP SEM OBW CDP RHO EVMQ")]
        [InlineData(ProductFamilyEnum.CXA, "cdp", "CDP", "CHP ACP SEM OBW CDP RHO EVMQ")]
        public void InitializeAddsTheFamilysMeasurementsTiedToTheShippedVersion(ProductFamilyEnum family, string measName, string current, string names)
        {
            Cdma2kApplication app = StartMode(family, measName);

            Assert.Equal(names.Split(' '), app.Measurements.Select(m => m.Name));
            Assert.Equal(current, app.CurrentMeasurement.Name);
            Assert.All(app.Measurements, m => Assert.Equal("Cdma2k.1.0.0", m.MacRelation));
        }

        [Theory]
        [InlineData(10752, true)]
        [InlineData(10751, false)]
        public void StoreCopiesTheIqMeasurementsSamplesToTheCaptureBuffer(int count, bool valid)
        {
            Cdma2kApplication app = StartMode(measName: "CDP");
            ((Measurement)app.CurrentMeasurement).Samples = new float[count];

            Assert.Null(app.ScpiTree.Run(":FEED:DATA:STOR"));

            Assert.Equal(count, app.CaptureBuffer.Length);
            Assert.Equal(valid, Setting<bool>(app, "IsCaptureBufferValid").Value);
        }
    }
}
