/*
 * Builds the display for the Cdma2k mode and wires its panels together. The constructor registers
 * export and import panels with the save/recall service, adds one view for each measurement the
 * application provides, and trims the recall panel. It then adds a data source panel and
 * subscribes to panel creation. When an I/O panel is created, its data source key shows the
 * current source and opens the data source panel. Help identifiers are set on the created panels,
 * and the mode setup panel is changed so that it offers a radio panel and hides demod selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.Sem;
using Agilent.SA.Measurements.Waveform;
using Agilent.SA.Measurements.SpuriousEmission;
using Agilent.SA.Measurements.MonitorSpectrum;
using Keysight.SA.Data;
using Agilent.SA.Measurements.OccupiedBW;
using Agilent.SA.Measurements.ChannelPower;
using Agilent.SA.Measurements.Ccdf;
using Keysight.Ccl.Api.UI.Scpi;
using Agilent.SA.Measurements.Acpr;
using Agilent.SA.Measurements.CodeDomainCdma2k;
using Agilent.SA.Measurements.QpskEvm;
using Agilent.SA.Measurements.Cdma2kRho;
using Keysight.SA.InstConfInterfaces;
using Agilent.SA.Types;

namespace Agilent.SA.Cdma2kApplication
{
    /// <summary>
    /// Derived Display class
    /// </summary>
	public class Cdma2kAppDisplay : ApplicationView
	{
		/// <summary>
		/// Designer container, released in Dispose when disposing is true.
		/// </summary>
		private Container components;

        /// <summary>
        /// Created in AddSaveRecallStuff and read again by SetupHelpId.
        /// </summary>
        private SoappExportPanel m_soappExportPanel;
        private SoappImportPanel m_soappImportPanel;
        /// <summary>
        /// Created in InitializeDataSource; SetupIOPanelInfo uses it as the branch target of the
        /// data source key, and SetupHelpId sets its help identifiers.
        /// </summary>
        private DataSourcePanel m_dataSourcePanel;


        /// <summary>
        /// Runs only the designer setup, so no panels or views are created and the panel fields
        /// stay null.
        /// </summary>
        public Cdma2kAppDisplay()
		{
			InitializeComponent();
		}

		public Cdma2kAppDisplay( InstrumentStyle theStyle, IApplication theApp )
			: base(theStyle, theApp)
		{
			InitializeComponent();

            // The order matters: SetupHelpId dereferences all three panel fields, so it must run
            // after AddSaveRecallStuff and InitializeDataSource. The handler is subscribed after
            // the data source panel exists, so the branch context it builds never refers to a null
            // panel.
            AddSaveRecallStuff();
			CreateMeasurementDisplay();
            InitializeRecallSoftPanel();
            InitializeDataSource(theApp);
            this.PanelBase.PanelInfoCreated += OnPanelCreated;
            SetupHelpId();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed resources are released only on the disposing path, while the base class is
			// called in both cases.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			// 
			// AppDisplay
			// 
			this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "Cdma2kAppDisplay";
			this.Text = "Form1";

		}
		#endregion

        /// <summary>
        /// Builds and registers an export panel the same way as AddSaveRecallStuff, but keeps no
        /// reference to it and does not add it to Controls.
        /// </summary>
        void CreateExportPanel()
        {
            ISaveRecallUI saveRecallUI = ( ISaveRecallUI )InstrumentServiceProvider.GetService<ISaveRecallService>();
            SoftPanel theExportPanel = new SoappExportPanel( DataDictionary, Application );
            saveRecallUI.Register( SaveRecallPanelType.Export, _application.Name, theExportPanel );                
        }
    
        void AddSaveRecallStuff()
        {
                // The service is cast to ISaveRecallUI, and each panel is registered under its
                // panel type and this application's name.
                ISaveRecallUI saveRecallUI = ( ISaveRecallUI )InstrumentServiceProvider.GetService<ISaveRecallService>();
                m_soappExportPanel = new SoappExportPanel( DataDictionary, Application );
                saveRecallUI.Register( SaveRecallPanelType.Export, _application.Name, m_soappExportPanel );

                m_soappImportPanel = new SoappImportPanel( DataDictionary, Application );
                saveRecallUI.Register( SaveRecallPanelType.Import, _application.Name, m_soappImportPanel );

                // Adding the panels to Controls makes them children of this display.
                this.Controls.Add( m_soappExportPanel );
                this.Controls.Add( m_soappImportPanel );
        }

        void InitializeDataSource( IApplication theApp )
        {
            m_dataSourcePanel = new DataSourcePanel( theApp, DataDictionary );
            Controls.Add( m_dataSourcePanel );
        }

        void OnPanelCreated( object sender, PanelInfoCreatedEventArgs ea )
        {
            // Null event arguments are ignored.
            if( ea == null )
            {
                return; 
            }

            // Only I/O panel info is configured; any other created panel passes through unchanged.
            IOPanelInfo panelInfo = ea.SoftPanelInfo as IOPanelInfo;
            if( panelInfo != null )
            {
                SetupIOPanelInfo( panelInfo );
            }
        }

        void SetupIOPanelInfo( IOPanelInfo info )
        {
            // The key is looked up by name, and if the panel has no such branch key, nothing
            // changes.
            IBranchSoftKeyInfo dataSourceBtn = info.GetSoftKeyInfo( "_dataSourceBtn" ) as IBranchSoftKeyInfo;
            if( dataSourceBtn != null )
            {
                IEnumParameter dataSource = DataDictionary[ "DataSource" ] as IEnumParameter;
                // For example, when the DataSource parameter holds DataInputs the key reads
                // "Inputs"; any other value makes it read "Capture Buffer".
                if( ( ( DataSourceSoapp )dataSource.Value ) == DataSourceSoapp.DataInputs )
                {
                    dataSourceBtn.SupplementalText = "Inputs";
                }
                else
                {
                    dataSourceBtn.SupplementalText = "Capture Buffer";
                }

                dataSourceBtn.Visible = true;
                // Pressing the key opens the data source panel created in the constructor.
                dataSourceBtn.BranchContext = new SoftPanelActivationInfo( m_dataSourcePanel );
            }
        }

        /// <summary>
        /// Sets fixed help identifiers on buttons of the export, import and data source panels, so
        /// these panels must already exist.
        /// </summary>
        private void SetupHelpId()
        {
            m_soappExportPanel.MeasResultBtn.HelpContext = 26120;
            m_soappExportPanel.CaptureBufferBtn.HelpContext = 26121;

            m_soappImportPanel.CaptureBufferBtn.HelpContext = 26122;

            m_dataSourcePanel.HelpContext = 3095;
            m_dataSourcePanel.InputsButton.HelpContext = 3096;
            m_dataSourcePanel.CaptureBufferButton.HelpContext = 3097;
            m_dataSourcePanel.CurrentMeasToCaptureBufferButton.HelpContext = 3099;
        }

		/// <summary>
		/// Adds each measurement's view to the set of possible views
		/// </summary>
		void CreateMeasurementDisplay()
		{
            // Without an application no views are added and the active view stays as it was.
            if( this.Application != null )
            {
                // Each measurement is looked up by its short key, and a key the application does
                // not provide is skipped, so only the available measurements get views.
                IMeasurement meas = this.Application.GetMeasurement( "SPE" );
                if( meas != null )
                {
                    this.AddView( meas, typeof( SpuriousEmissionViewContainer ), null );
                }

                meas = this.Application.GetMeasurement( "WAV" );
                if( meas != null )
                {
                    this.AddView( meas, typeof( Cdma2kWaveformViewContainer ), null );
                }

                meas = this.Application.GetMeasurement( "CHP" );
                if( meas != null )
                {
                    this.AddView( meas, typeof( Cdma2kChpViewContainer ), null );
                }

                meas = this.Application.GetMeasurement( "OBW" );
                if( meas != null )
                {
                    this.AddView( meas, typeof( ObwViewContainer ), null );
                }

                meas = this.Application.GetMeasurement( "EVMQ" );
                if( meas != null )
                {
                    this.AddView( meas, typeof( QpskEvmViewContainer ), null );
                }

                meas = this.Application.GetMeasurement( "MON" );
                if( meas != null )
                {
                    this.AddView( meas, typeof( Cdma2kMonitorSpecViewContainer ), null );
                }

                meas = this.Application.GetMeasurement( "PST" );
                if( meas != null )
                {
                    this.AddView( meas, typeof( CcdfViewContainer ), null );
                }

                meas = this.Application.GetMeasurement( "SEM" );
                if( meas != null )
                {
                    // SEM is the only view given constructor arguments: the measurement, this
                    // display and the Cdma2k mode; every other view gets null.
                    this.AddView( meas, typeof( SemMeasurementViewContainer ), new Object[] { meas, this, MeasMode.Cdma2k } );
                }

                meas = this.Application.GetMeasurement( "CDP" );
                if( meas != null )
                {
                    this.AddView( meas, typeof( CdpCdma2kViewContainer ), null );
                }

                meas = this.Application.GetMeasurement( "ACP" );
                if( meas != null )
                {
                    this.AddView( meas, typeof( AcprViewContainer ), null );
                }

                meas = this.Application.GetMeasurement( "RHO" );
                if( meas != null )
                {
                    this.AddView( meas, typeof( RhoCdma2kViewContainer ), null );
                }

                // The active view is set only when a current view exists after the views are
                // added.
                if( _currentMeasView != null )
                {
                    this.ActiveMeasurementView = _currentMeasView;
                }
            }
		}

        private void InitializeRecallSoftPanel()
        {
            // The recall panel is fetched by type from the panel provider; if it is absent,
            // nothing is changed.
            RecallPanel recallPanel = this.PanelBase.AppPanelProvider[ typeof( RecallPanel ) ] as RecallPanel;
            if( recallPanel != null )
            {
                // Hides the trace update button and clears the state button's supplemental text.
                recallPanel.TraceUpdateButton.Visible = false;
                recallPanel.StateButton.SupplementalText = "";                    
            }
        }

        protected override void ProcessModeSetup()
        {
            // Pairs the mode setup panel type with OnModeSetupPanel, so that handler can adjust
            // the panel when it is activated.
            this.PanelBase.SetContext( new SoftPanelActivationInfo( typeof( ModeSetupPanelInfo ), new EventHandler( OnModeSetupPanel ) ) );
        }

        private void OnModeSetupPanel( Object sender, EventArgs ea )
        {
            // Any sender that is not a ModeSetupPanelInfo is left untouched.
            ModeSetupPanelInfo modeSetup = sender as ModeSetupPanelInfo;
            if( modeSetup != null )
            {
                modeSetup.HelpContext = 26100;          // Mode Setup -> Cdma2k Radio
                modeSetup.RadioKey.HelpContext = 26101;
                // Pressing the radio key opens the C2KRadioPanelInfo panel.
                modeSetup.RadioKey.BranchContext = new SoftPanelActivationInfo( typeof( C2KRadioPanelInfo ) );
                modeSetup.DemodKey.Visible = false;    // Disallow Demod selection
            }
        }
	}
}
