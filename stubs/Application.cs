// Stand-in for the instrument framework's application base that loads a mode: its data dictionary with
// the host's own data, SCPI tree, measurements and lifecycle. Only the members the Cdma2k mode calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.SA.Data;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Common.DR;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.NativeMemory.Arrays;
using Keysight.SA.Data;

namespace Agilent.SA.InstInterfaces
{
    public interface IApplicationInfo
    {
    }

    public interface IMeasurement
    {
        string Name { get; }
        string Title { get; }
        string MacRelation { get; }
    }

    public interface IApplication
    {
        string Name { get; }
        DataDictionary DataDictionary { get; }
        IMeasurement CurrentMeasurement { get; }
        event EventHandler MeasurementSwappedEvent;
        IMeasurement GetMeasurement(string name);
    }
}

namespace Keysight.SA.InstConfInterfaces
{
    public interface IIQCaptureApplication
    {
        SingleArray CaptureBuffer { get; set; }
    }

    public interface IIQCaptureMeasurement
    {
        void StoreRawdataToCaptureBuffer();
    }
}

namespace Keysight.NativeMemory.Arrays
{
    /// <summary>
    /// A copy of a float array, freed by Dispose.
    /// </summary>
    public class SingleArray : IDisposable
    {
        private float[] m_data;

        public SingleArray(float[] data)
        {
            m_data = (float[])data.Clone();
        }

        public int Length
        {
            get { return m_data == null ? 0 : m_data.Length; }
        }

        public void Dispose()
        {
            m_data = null;
        }
    }
}

namespace Agilent.SA.Application
{
    public class EventsManager
    {
    }

    public class ApplicationBase : Component, IApplication
    {
        protected ScpiExtender _scpiExtender;
        protected Hashtable _sharingTable = new Hashtable();

        public ApplicationBase()
        {
            _scpiExtender = new ScpiExtender(ScpiTree);
            ContinuousMode = new BooleanParameter { Key = "Continuous Mode" };

            // The host's own data that a mode reads.
            DataDictionary.Add("PlatformDatabase", new Hashtable());
            DataDictionary.Add("Periodic Timer Offset MUI", new TimeParameter { Key = "Periodic Timer Offset MUI" });
            DataDictionary.Add("ExtGainEnum", new EnumParameter<ExtGain>(false, null) { Key = "ExtGainEnum" });
            foreach (string key in new[] { "ExtGainPreampDb", "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb" })
            {
                DataDictionary.Add(key, new RelativeAmplitudeParameter { Key = key });
            }
        }

        public event EventHandler MeasurementSwappedEvent;

        public string ApplicationName { get; set; }
        public string Name
        {
            get { return ApplicationName; }
        }
        public int HelpContext { get; set; }
        public DataDictionary DataDictionary { get; } = new DataDictionary();
        public ScpiTree ScpiTree { get; } = new ScpiTree();
        public ScpiExtender ScpiExtender
        {
            get { return _scpiExtender; }
        }
        public BooleanParameter ContinuousMode { get; }
        public DependencyResolver DependencyResolver { get; } = new DependencyResolver();
        public EventsManager EventsManager { get; } = new EventsManager();
        public List<IMeasurement> Measurements { get; } = new List<IMeasurement>();
        public IMeasurement CurrentMeasurement { get; private set; }

        public virtual void Initialize(IApplicationInfo appInfo, string measName)
        {
        }

        /// <summary>
        /// Builds the SCPI tree and starts the mode.
        /// </summary>
        public void Start()
        {
            AddScpi(ScpiTree);
            DoStart();
        }

        public virtual void ReleaseResources()
        {
        }

        public IMeasurement GetMeasurement(string name)
        {
            return Measurements.Find(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The user selects a measurement.
        /// </summary>
        private void SelectMeasurement(IMeasurement meas)
        {
            CurrentMeasurement = meas;
            MeasurementSwappedEvent?.Invoke(this, EventArgs.Empty);
        }

        protected void AddMeasurement(IMeasurement meas)
        {
            Measurements.Add(meas);
        }

        protected void SetDefaultOrSelectedMeasurement(IMeasurement defaultMeas, string measName)
        {
            CurrentMeasurement = GetMeasurement(measName) ?? defaultMeas;
        }

        protected virtual void AddScpi(ScpiTree theTree)
        {
            foreach (IMeasurement meas in Measurements)
            {
                theTree.Add(":CONFigure:" + meas.Name, false, argument =>
                {
                    SelectMeasurement(meas);
                    return null;
                });
            }
            theTree.Add(":CONFigure", true, argument => CurrentMeasurement.Name);
        }

        protected void AddInitPauResCommands(ScpiTree theTree)
        {
        }

        protected virtual void DoStart()
        {
        }
    }
}
