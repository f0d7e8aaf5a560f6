/*
 * Tests of the Cdma2k mode that build a Cdma2kApplication for a chosen instrument family, start
 * it, and drive it through SCPI lines and soft key clicks on a shown display. They then check the
 * mode's parameters, measurements and panels. InitializeMode sets the family on the static
 * LicenseUtil before the application is constructed, so the family is shared state between tests.
 * Start is a separate step, so a test can change settings between Initialize and Start. Parameters
 * are read by key from the data dictionary and cast to the typed parameter interface, while menus
 * are walked by finding a soft key by its label and clicking it, in the order a user would press
 * them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Agilent.Sa.System;
using Agilent.SA.AppCommon;
using Agilent.SA.Application.Controls;
using Agilent.SA.Cdma2kApplication;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Types;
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
        /// <summary>
        /// The five external gain parameter keys, whose Enabled states are checked together after
        /// Start; the preamp gain is the one that ends up disabled.
        /// </summary>
        private static readonly string[] s_extGains = { "ExtGainPreampDb", "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb" };

        /// <summary>
        /// The family is set before the constructor and Initialize run, so both see it; measName
        /// picks the starting measurement, as in the CXA row with "cdp" that expects CDP.
        /// </summary>
        private static Cdma2kApplication InitializeMode(ProductFamilyEnum family = ProductFamilyEnum.PXA, string measName = null)
        {
            LicenseUtil.InstrumentProductFamily = family;
            Cdma2kApplication app = new Cdma2kApplication();
            app.Initialize(null, measName);
            return app;
        }

        /// <summary>
        /// Tests that must change settings between the two steps call InitializeMode instead.
        /// </summary>
        private static Cdma2kApplication StartMode(ProductFamilyEnum family = ProductFamilyEnum.PXA, string measName = null)
        {
            Cdma2kApplication app = InitializeMode(family, measName);
            app.Start();
            return app;
        }

        /// <summary>
        /// Show creates the controls, so their soft keys can be found and clicked; callers dispose
        /// the display with using.
        /// </summary>
        private static Cdma2kAppDisplay ShowDisplay(Cdma2kApplication app)
        {
            Cdma2kAppDisplay display = new Cdma2kAppDisplay(new InstrumentStyle(), app);
            display.Show();
            return display;
        }

        /// <summary>
        /// A direct cast rather than as, so a key holding another parameter type fails with
        /// InvalidCastException.
        /// </summary>
        private static IParameter<T> Setting<T>(Cdma2kApplication app, string key)
        {
            return (IParameter<T>)app.DataDictionary[key];
        }

        /// <summary>
        /// Depth-first over the children in order: a SoftKey whose text starts with the label is
        /// returned, and any other control, including a non-matching SoftKey, is searched inside.
        /// The first hit wins, and null comes back when nothing matches, which the "Demod"
        /// assertion relies on; the root itself is never tested.
        /// </summary>
        private static SoftKey Key(Control root, string label)
        {
            return root.Controls.Cast<Control>()
                .Select(c => c is SoftKey && c.Text.StartsWith(label) ? (SoftKey)c : Key(c, label))
                .FirstOrDefault(k => k != null);
        }

        /// <summary>
        /// A missing key surfaces as a NullReferenceException here, not as an assertion message.
        /// </summary>
        private static void Press(Control root, string label)
        {
            Key(root, label).PerformClick();
        }

        /// <summary>
        /// Start and the device command must keep both gain parameters at the same value.
        /// </summary>
        private static void AssertExternalGain(Cdma2kApplication app, ExtGain gain)
        {
            Assert.Equal(gain, Setting<ExtGain>(app, "ExtGainEnum").Value);
            Assert.Equal(gain, Setting<ExtGain>(app, "ExternalGainValueSelection").Value);
        }

        /// <summary>
        /// Each row gives the family, an optional starting measurement, the expected current
        /// measurement and the expected measurement names in order; CXA lacks SPE, PST, MON and
        /// WAV, and VXT lacks SPE.
        /// </summary>
        [Theory]
        [InlineData(ProductFamilyEnum.PXA, null, "MON", "CHP ACP SEM SPE OBW CDP RHO PST EVMQ MON WAV")]
        [InlineData(ProductFamilyEnum.VXT, null, "MON", "CHP ACP SEM OBW CDP RHO PST EVMQ MON WAV")]
        [InlineData(ProductFamilyEnum.CXA, null, "CHP", "CHP ACP SEM OBW CDP RHO EVMQ")]
        [InlineData(ProductFamilyEnum.CXA, "cdp", "CDP", "CHP ACP SEM OBW CDP RHO EVMQ")]
        public void InitializeAddsTheFamilysMeasurementsTiedToTheShippedVersion(ProductFamilyEnum family, string measName, string current, string names)
        {
            Cdma2kApplication app = StartMode(family, measName);

            // Sequence equality, so the order of the measurements counts too.
            Assert.Equal(names.Split(' '), app.Measurements.Select(m => m.Name));
            Assert.Equal(current, app.CurrentMeasurement.Name);
            Assert.All(app.Measurements, m => Assert.Equal("Cdma2k.1.0.0", m.MacRelation));
        }

        [Fact]
        public void RadioDeviceCommandAndSoftkeySetTheExternalGain()
        {
            Cdma2kApplication app = StartMode();

            // The command leaves out the optional SENSe and STANdard keywords, and the query
            // spells them short, so both forms must reach the same device setting; a null answer
            // means the command returned no error string.
            Assert.Null(app.ScpiTree.Run(":RADio:DEVice MS"));
            Assert.Equal("MS", app.ScpiTree.Run(":SENS:RAD:STAN:DEV?"));
            AssertExternalGain(app, ExtGain.ExtGainMS);

            // Each press opens the next menu in PanelBase, so the order matters; the last press
            // moves the device from MS to BTS.
            using (Cdma2kAppDisplay display = ShowDisplay(app))
            {
                Press(display, "Mode Setup");
                Press(display.PanelBase, "Radio");
                Press(display.PanelBase, "Device");
            }
            Assert.Equal("BTS", app.ScpiTree.Run(":RAD:STAN:DEV?"));
            AssertExternalGain(app, ExtGain.ExtGainBTS);
        }

        /// <summary>
        /// The stale value is the other device's gain, so the assertion proves that Start
        /// overwrites both gain parameters.
        /// </summary>
        [Theory]
        [InlineData("BTS", ExtGain.ExtGainBTS, ExtGain.ExtGainMS)]
        [InlineData("MS", ExtGain.ExtGainMS, ExtGain.ExtGainBTS)]
        public void StartEnablesTheExternalGainsAndSelectsTheDevicesGain(string device, ExtGain gain, ExtGain stale)
        {
            // Only initialized, because the device and the stale states must be in place before
            // Start runs.
            Cdma2kApplication app = InitializeMode();
            app.ScpiTree.Run(":RAD:DEV " + device);
            Setting<ExtGain>(app, "ExtGainEnum").Value = stale;
            Setting<ExtGain>(app, "ExternalGainValueSelection").Value = stale;
            foreach (string key in s_extGains)
            {
                // Only the preamp gain is left enabled, the inverse of the state asserted after
                // Start, so Start must flip every one.
                Setting<double>(app, key).Enabled = key == "ExtGainPreampDb";
            }

            app.Start();

            AssertExternalGain(app, gain);
            Assert.All(s_extGains, key => Assert.Equal(key != "ExtGainPreampDb", Setting<double>(app, key).Enabled));
        }

        [Fact]
        public void MeasurementSwitchFailsTheLimitsAndSetsTheDataSourceState()
        {
            Cdma2kApplication app = StartMode(measName: "CDP");
            IEnumParameter dataSource = (IEnumParameter)app.DataDictionary["DataSource"];
            // With CDP current, selecting the capture buffer as data source is accepted and the
            // limit failure reads "0".
            Assert.Null(app.ScpiTree.Run(":FEED:DATA CAPTUREBUFFER"));
            Assert.Equal("0", app.ScpiTree.Run(":CALC:CLIM:FAIL?"));

            // The switch to CHP makes the limit failure read "1", returns the data source to
            // RawAdc and disables it.
            app.ScpiTree.Run(":CONF:CHP");
            Assert.Equal("1", app.ScpiTree.Run(":CALC:CLIM:FAIL?"));
            Assert.Equal(DataSourceSoapp.RawAdc, dataSource.Value);
            Assert.False(dataSource.Enabled);
            app.ScpiTree.Run(":FEED:SOUR:STOR");
            // After the switch to CHP, a store leaves no capture buffer.
            Assert.Null(app.CaptureBuffer);

            // Moving to EVMQ enables the data source again.
            app.ScpiTree.Run(":CONF:EVMQ");
            Assert.True(dataSource.Enabled);
        }

        /// <summary>
        /// The rows straddle a threshold: 10752 samples mark the buffer valid, 10751 do not, and
        /// the whole array is copied in both cases.
        /// </summary>
        [Theory]
        [InlineData(10752, true)]
        [InlineData(10751, false)]
        public void StoreCopiesTheIqMeasurementsSamplesToTheCaptureBuffer(int count, bool valid)
        {
            Cdma2kApplication app = StartMode(measName: "CDP");
            ((Measurement)app.CurrentMeasurement).Samples = new float[count];

            // The store copies the current measurement's Samples set above.
            Assert.Null(app.ScpiTree.Run(":FEED:DATA:STOR"));

            Assert.Equal(count, app.CaptureBuffer.Length);
            Assert.Equal(valid, Setting<bool>(app, "IsCaptureBufferValid").Value);
        }

        [Fact]
        public void FrameOffsetDisplayResetAddsTheRunningOffsetToTheSavedOne()
        {
            Cdma2kApplication app = StartMode();
            Setting<double>(app, "Periodic Timer Offset MUI Save").Value = 0.5;
            Setting<double>(app, "Periodic Timer Offset MUI").Value = 0.25;

            // The saved offset 0.5 plus the running offset 0.25 gives 0.75 saved, and the running
            // offset goes back to 0.
            Assert.Null(app.ScpiTree.Run(":TRIG:SEQ:FRAM:OFFS:DISP:RES"));

            Assert.Equal(0.75, Setting<double>(app, "Periodic Timer Offset MUI Save").Value);
            Assert.Equal(0.0, Setting<double>(app, "Periodic Timer Offset MUI").Value);
        }

        [Fact]
        public void DisplayShowsEachMeasurementsViewAndSetsUpSaveRecall()
        {
            Cdma2kApplication app = StartMode();
            using (Cdma2kAppDisplay display = ShowDisplay(app))
            {
                // A PXA start without a measurement name opens on MON, shown as Monitor Spectrum.
                Assert.Equal("Monitor Spectrum", display.ActiveMeasurementView.Text);
                foreach (IMeasurement meas in app.Measurements)
                {
                    // Each CONF switches the active view to one whose text starts with that
                    // measurement's Title.
                    app.ScpiTree.Run(":CONF:" + meas.Name);
                    Assert.StartsWith(meas.Title, display.ActiveMeasurementView.Text);
                }
                app.ScpiTree.Run(":CONF:SEM");
                Assert.EndsWith("(Cdma2k)", display.ActiveMeasurementView.Text);

                // The mode's export panel must carry help contexts 26120 and 26121, and its import
                // panel 26122.
                SaveRecallService saveRecall = (SaveRecallService)InstrumentServiceProvider.GetService<ISaveRecallService>();
                SoappExportPanel export = (SoappExportPanel)saveRecall[SaveRecallPanelType.Export, "Cdma2k"];
                Assert.Equal(26120, export.MeasResultBtn.HelpContext);
                Assert.Equal(26121, export.CaptureBufferBtn.HelpContext);
                Assert.Equal(26122, ((SoappImportPanel)saveRecall[SaveRecallPanelType.Import, "Cdma2k"]).CaptureBufferBtn.HelpContext);

                RecallPanel recall = (RecallPanel)display.PanelBase.AppPanelProvider[typeof(RecallPanel)];
                // Activating the recall panel shows the state button with empty supplemental text
                // and hides the trace update button.
                display.PanelBase.SetContext(new SoftPanelActivationInfo(recall));
                Assert.True(recall.StateButton.Visible);
                Assert.False(recall.TraceUpdateButton.Visible);
                Assert.Equal("", recall.StateButton.SupplementalText);
            }
        }

        [Fact]
        public void InputOutputMenuShowsAndOpensTheDataSource()
        {
            Cdma2kApplication app = StartMode(measName: "RHO");
            using (Cdma2kAppDisplay display = ShowDisplay(app))
            {
                Press(display, "Input/Output");
                // Before any change, the Data Source key names the current source, Inputs.
                Assert.Equal("Inputs", Key(display.PanelBase, "Data Source").SupplementalText);

                Press(display.PanelBase, "Data Source");
                Assert.Equal(3096, Key(display.PanelBase, "Inputs").HelpContext);
                Press(display.PanelBase, "Capture Buffer");

                // The menu is opened again so the key text is read afresh after Capture Buffer was
                // chosen.
                Press(display, "Input/Output");
                Assert.Equal("Capture Buffer", Key(display.PanelBase, "Data Source").SupplementalText);
            }
        }

        [Fact]
        public void ModeSetupMenuBranchesToTheRadioMenu()
        {
            Cdma2kApplication app = StartMode();
            using (Cdma2kAppDisplay display = ShowDisplay(app))
            {
                SoftPanelInfo shown = null;
                // Keeps the last SoftPanelInfo created, so after each press shown holds the info
                // of the menu that press opened.
                display.PanelBase.PanelInfoCreated += (sender, e) => shown = e.SoftPanelInfo;

                Press(display, "Mode Setup");
                Assert.Equal(26100, shown.HelpContext);
                Assert.Equal(26101, Key(display.PanelBase, "Radio").HelpContext);
                // The Mode Setup menu has no Demod key.
                Assert.Null(Key(display.PanelBase, "Demod"));

                Press(display.PanelBase, "Radio");
                Assert.IsType<C2KRadioPanelInfo>(shown);
                // The device still reads BTS here, since this test never changes it.
                Assert.Equal("BTS", Key(display.PanelBase, "Device").SupplementalText);
            }
        }

        [Fact]
        public void ExitFreesTheCaptureBufferAndUnhooksTheEvents()
        {
            Cdma2kApplication app = StartMode(measName: "EVMQ");
            // EVMQ with its data source stored gives a buffer, and ReleaseResources frees it.
            app.ScpiTree.Run(":FEED:DATA:STOR");
            Assert.NotNull(app.CaptureBuffer);
            app.ReleaseResources();
            Assert.Null(app.CaptureBuffer);

            // A second store after the release, then Dispose must also free the buffer.
            app.ScpiTree.Run(":FEED:DATA:STOR");
            app.Dispose();
            Assert.Null(app.CaptureBuffer);

            // After Dispose, the device command and the switch to CHP no longer move the selected
            // gain to MS or the limit failure to "1", as they do in the tests above.
            app.ScpiTree.Run(":RAD:DEV MS");
            app.ScpiTree.Run(":CONF:CHP");
            Assert.Equal(ExtGain.ExtGainBTS, Setting<ExtGain>(app, "ExternalGainValueSelection").Value);
            Assert.Equal("0", app.ScpiTree.Run(":CALC:CLIM:FAIL?"));
        }
    }
}
