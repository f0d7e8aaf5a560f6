// Stand-in for the instrument framework's display: the application window with the current
// measurement's view, the host hardkeys "Mode Setup" and "Input/Output", the softkey panel, panel infos,
// the soft panels a mode uses, and save/recall registration. Only the members the Cdma2k mode calls.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application.Controls;
using Agilent.SA.Data;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Keysight.SA.Data;

namespace Agilent.SA.InstInterfaces
{
    public enum SaveRecallPanelType
    {
        Export,
        Import
    }

    public interface ISaveRecallService
    {
    }

    public interface ISaveRecallUI
    {
        void Register(SaveRecallPanelType type, string appName, SoftPanel panel);
    }

    /// <summary>
    /// Keeps the panels that modes register for the Save/Recall menus.
    /// </summary>
    public class SaveRecallService : ISaveRecallService, ISaveRecallUI
    {
        private readonly Dictionary<string, SoftPanel> m_panels = new Dictionary<string, SoftPanel>();

        public SoftPanel this[SaveRecallPanelType type, string appName]
        {
            get { return m_panels[type + " " + appName]; }
        }

        public void Register(SaveRecallPanelType type, string appName, SoftPanel panel)
        {
            m_panels[type + " " + appName] = panel;
        }
    }

    public static class InstrumentServiceProvider
    {
        private static readonly SaveRecallService s_saveRecallService = new SaveRecallService();

        public static T GetService<T>()
        {
            return (T)(object)s_saveRecallService;
        }
    }
}

namespace Agilent.SA.AppCommon
{
    public interface IBranchSoftKeyInfo
    {
        string SupplementalText { get; set; }
        bool Visible { get; set; }
        SoftPanelActivationInfo BranchContext { get; set; }
    }

    /// <summary>
    /// A softkey: it branches to another panel, or steps the enum setting it is bound to.
    /// </summary>
    public class SoftKeyInfo : IBranchSoftKeyInfo
    {
        public SoftKeyInfo(string name, string label)
        {
            Name = name;
            Label = label;
        }

        public string Name { get; }
        public string Label { get; }
        public string SupplementalText { get; set; }
        public bool Visible { get; set; } = true;
        public int HelpContext { get; set; }
        public SoftPanelActivationInfo BranchContext { get; set; }
        public string SettingKey { get; set; }
    }

    public class SoftPanelInfo
    {
        public int HelpContext { get; set; }
        public List<SoftKeyInfo> SoftKeys { get; } = new List<SoftKeyInfo>();

        public SoftKeyInfo GetSoftKeyInfo(string name)
        {
            return SoftKeys.Find(k => k.Name == name);
        }

        protected SoftKeyInfo AddKey(string name, string label)
        {
            SoftKeyInfo key = new SoftKeyInfo(name, label);
            SoftKeys.Add(key);
            return key;
        }
    }

    public class IOPanelInfo : SoftPanelInfo
    {
        public IOPanelInfo()
        {
            AddKey("_dataSourceBtn", "Data Source").Visible = false;
        }
    }

    public class ModeSetupPanelInfo : SoftPanelInfo
    {
        public ModeSetupPanelInfo()
        {
            RadioKey = AddKey("_radioBtn", "Radio");
            DemodKey = AddKey("_demodBtn", "Demod");
        }

        public SoftKeyInfo RadioKey { get; }
        public SoftKeyInfo DemodKey { get; }
    }

    /// <summary>
    /// What a softkey panel shows: a soft panel, or a panel info of a type with a handler called on it.
    /// </summary>
    public class SoftPanelActivationInfo
    {
        public SoftPanelActivationInfo(SoftPanel panel)
        {
            Panel = panel;
        }

        public SoftPanelActivationInfo(Type panelInfoType, EventHandler handler = null)
        {
            PanelInfoType = panelInfoType;
            Handler = handler;
        }

        public SoftPanel Panel { get; }
        public Type PanelInfoType { get; }
        public EventHandler Handler { get; }
    }

    public class PanelInfoCreatedEventArgs : EventArgs
    {
        public PanelInfoCreatedEventArgs(SoftPanelInfo info)
        {
            SoftPanelInfo = info;
        }

        public SoftPanelInfo SoftPanelInfo { get; }
    }
}

namespace Agilent.SA.Application.Controls
{
    public class InstrumentStyle
    {
    }

    public class SoftKey : Button
    {
        private readonly string m_label;
        private string m_supplementalText;

        public SoftKey(string label)
        {
            m_label = label;
            Text = label;
            Width = 150;
            Height = 45;
        }

        public int HelpContext { get; set; }

        public string SupplementalText
        {
            get { return m_supplementalText; }
            set
            {
                m_supplementalText = value;
                Text = m_label + Environment.NewLine + value;
            }
        }
    }

    /// <summary>
    /// A panel of softkeys, hidden until the softkey panel shows it.
    /// </summary>
    public class SoftPanel : FlowLayoutPanel
    {
        public SoftPanel()
        {
            Visible = false;
            FlowDirection = FlowDirection.TopDown;
            AutoSize = true;
        }

        public int HelpContext { get; set; }

        protected SoftKey AddKey(string label, EventHandler click = null)
        {
            SoftKey key = new SoftKey(label);
            key.Click += click;
            Controls.Add(key);
            return key;
        }
    }

    public class RecallPanel : SoftPanel
    {
        public RecallPanel()
        {
            StateButton = AddKey("State");
            StateButton.SupplementalText = "From File";
            TraceUpdateButton = AddKey("Trace Update");
        }

        public SoftKey StateButton { get; }
        public SoftKey TraceUpdateButton { get; }
    }

    public class SoappExportPanel : SoftPanel
    {
        public SoappExportPanel(DataDictionary dataDictionary, IApplication app)
        {
            MeasResultBtn = AddKey("Meas Results");
            CaptureBufferBtn = AddKey("Capture Buffer");
        }

        public SoftKey MeasResultBtn { get; }
        public SoftKey CaptureBufferBtn { get; }
    }

    public class SoappImportPanel : SoftPanel
    {
        public SoappImportPanel(DataDictionary dataDictionary, IApplication app)
        {
            CaptureBufferBtn = AddKey("Capture Buffer");
        }

        public SoftKey CaptureBufferBtn { get; }
    }

    /// <summary>
    /// Data Source menu: Inputs or Capture Buffer, and Current Meas to Capture Buffer.
    /// </summary>
    public class DataSourcePanel : SoftPanel
    {
        public DataSourcePanel(IApplication app, DataDictionary dataDictionary)
        {
            InputsButton = AddKey("Inputs", (s, e) => ((IEnumParameter)dataDictionary["DataSource"]).Value = DataSourceSoapp.RawAdc);
            CaptureBufferButton = AddKey("Capture Buffer", (s, e) => ((IEnumParameter)dataDictionary["DataSource"]).Value = DataSourceSoapp.CaptureBuffer);
            CurrentMeasToCaptureBufferButton = AddKey("Current Meas to Capture Buffer",
                (s, e) => ((ImmediateAction)dataDictionary["Current Meas To Capture Buffer"]).Run());
        }

        public SoftKey InputsButton { get; }
        public SoftKey CaptureBufferButton { get; }
        public SoftKey CurrentMeasToCaptureBufferButton { get; }
    }

    /// <summary>
    /// The softkey panel at the window's right.
    /// </summary>
    public class PanelBase : FlowLayoutPanel
    {
        private readonly DataDictionary m_dataDictionary;

        public PanelBase(DataDictionary dataDictionary)
        {
            m_dataDictionary = dataDictionary;
            FlowDirection = FlowDirection.TopDown;
            Dock = DockStyle.Right;
            Width = 160;
            AppPanelProvider[typeof(RecallPanel)] = new RecallPanel();
        }

        public event EventHandler<PanelInfoCreatedEventArgs> PanelInfoCreated;

        public Dictionary<Type, SoftPanel> AppPanelProvider { get; } = new Dictionary<Type, SoftPanel>();

        public void SetContext(SoftPanelActivationInfo activation)
        {
            if (activation.Panel != null)
            {
                Controls.Clear();
                activation.Panel.Visible = true;
                Controls.Add(activation.Panel);
                return;
            }
            SoftPanelInfo info = (SoftPanelInfo)Activator.CreateInstance(activation.PanelInfoType);
            activation.Handler?.Invoke(info, EventArgs.Empty);
            PanelInfoCreated?.Invoke(this, new PanelInfoCreatedEventArgs(info));
            ShowKeys(info);
        }

        private void ShowKeys(SoftPanelInfo info)
        {
            Controls.Clear();
            foreach (SoftKeyInfo keyInfo in info.SoftKeys.FindAll(k => k.Visible))
            {
                IEnumParameter setting = keyInfo.SettingKey == null ? null : m_dataDictionary[keyInfo.SettingKey] as IEnumParameter;
                SoftKey key = new SoftKey(keyInfo.Label) { HelpContext = keyInfo.HelpContext };
                key.SupplementalText = setting != null ? setting.Value.ToString().ToUpperInvariant() : keyInfo.SupplementalText;
                key.Click += (sender, e) =>
                {
                    if (keyInfo.BranchContext != null)
                    {
                        SetContext(keyInfo.BranchContext);
                    }
                    else if (setting != null)
                    {
                        Array values = Enum.GetValues(setting.Value.GetType());
                        setting.Value = values.GetValue((Array.IndexOf(values, setting.Value) + 1) % values.Length);
                        ShowKeys(info);
                    }
                };
                Controls.Add(key);
            }
        }
    }
}

namespace Agilent.SA.Application
{
    /// <summary>
    /// The application window: the current measurement's view, following measurement switches, the
    /// softkey panel and the host hardkeys.
    /// </summary>
    public class ApplicationView : Form
    {
        protected IApplication _application;
        protected Control _currentMeasView;
        private readonly Dictionary<IMeasurement, Control> m_views = new Dictionary<IMeasurement, Control>();
        private readonly Panel m_viewArea = new Panel { Dock = DockStyle.Fill };
        private Control m_activeView;

        public ApplicationView()
        {
        }

        public ApplicationView(InstrumentStyle theStyle, IApplication theApp)
        {
            _application = theApp;
            PanelBase = new PanelBase(theApp.DataDictionary);
            FlowLayoutPanel hardkeys = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 50 };
            hardkeys.Controls.Add(new SoftKey("Mode Setup"));
            hardkeys.Controls.Add(new SoftKey("Input/Output"));
            hardkeys.Controls[0].Click += (sender, e) => ProcessModeSetup();
            hardkeys.Controls[1].Click += (sender, e) => PanelBase.SetContext(new SoftPanelActivationInfo(typeof(IOPanelInfo)));
            Controls.Add(m_viewArea);
            Controls.Add(PanelBase);
            Controls.Add(hardkeys);
            theApp.MeasurementSwappedEvent += (sender, e) => ActiveMeasurementView = m_views[theApp.CurrentMeasurement];
        }

        public IApplication Application
        {
            get { return _application; }
        }

        public DataDictionary DataDictionary
        {
            get { return _application.DataDictionary; }
        }

        public PanelBase PanelBase { get; }

        public Control ActiveMeasurementView
        {
            get { return m_activeView; }
            set
            {
                m_viewArea.Controls.Clear();
                m_viewArea.Controls.Add(value);
                m_activeView = value;
            }
        }

        public void AddView(IMeasurement meas, Type viewType, object[] args)
        {
            Control view = (Control)Activator.CreateInstance(viewType, args ?? new object[] { meas });
            m_views[meas] = view;
            if (meas == _application.CurrentMeasurement)
            {
                _currentMeasView = view;
            }
        }

        protected virtual void ProcessModeSetup()
        {
            PanelBase.SetContext(new SoftPanelActivationInfo(typeof(ModeSetupPanelInfo)));
        }
    }
}
