/*
 * Builds a wizard page where the user picks the drive's speed reference source, and shows a
 * settings panel that matches that choice. The handler for the speed reference indirect reads the
 * linked parameter's port and number. It then picks one of six bottom panels, and for analog
 * inputs on a port it rebinds the panel's controls to that port's parameters. The min/max bounds
 * of the speed fields follow the units and pole-pair cached parameters. The analog panel draws an
 * input-to-speed graph, linear or square-root, from fields shared by SetupNewGraph and
 * LineEquation. The analog actual value is polled through an acquisition object that is started
 * when the page is shown and disposed when it is hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using RADrvAPI;               //this is call RADrvAPI.dll with defines the API methods for accessing drive parameters
using RADrvWizardControls;


namespace PF755_StartupWizard
{
	public partial class PF755_Reference : RADrvWizardControls.WizardPage
	{
        /// <summary>
        /// Slower refresh interval passed to StartUpdates after the first update arrives; the first
        /// request uses 501.
        /// </summary>
        private const int m_UpdateMS    =  1002;
		/// <summary>
		/// Compared with the internal value of port 0 parameter 300; equal means RPM units,
		/// anything else means Hz.
		/// </summary>
		private const int RPM_ID_VALUE = 1; // ParameterID value for RPM in the units list

    	/// <summary>
    	/// Page collection that adds and removes encoder pages when the Aux Vel Fdbk link changes;
    	/// only the wizard constructor sets it, and never in design mode.
    	/// </summary>
    	private iPF750_encoderAddRemovable myparent;


        //***************************************
        // Variables used to watch Units changes.  Changes from RPM to HZ or vice versa.
        //
        protected bool m_isRPM = false;
        //***************************************



        //***************************************
        // Variables used to watch Aux Vel Fdbk.
        //
        protected ParameterID m_pidOldAuxVelFdbkkLinked = null;
        //***************************************

        //***************************************
        //
        protected ParameterID PID_ActualVal = null;
        /// <summary>
        /// Starts high and is lowered to HMI_FirmwareUpdate by the first update handler, which
        /// moves polling to the slower interval.
        /// </summary>
        private RADrvAPI.UpdatePriority m_UpdatePriority = UpdatePriority.HMI_HighPriority_Update;
        /// <summary>
        /// Created lazily by StartActualValUpdate and disposed and set to null by
        /// StopActualValUpdate, so at most one object exists at a time.
        /// </summary>
        protected RADrvAPI.IRAAcquisitionUpdate m_AcqUpdate = null;
        /// <summary>
        /// Counts every CommLost event; written only to the trace output.
        /// </summary>
        protected int m_commLossTotal = 0;
        /// <summary>
        /// Goes up on each CommLost and back to zero on each good update or regained comm.
        /// </summary>
        protected int m_commLossSinceLastGood = 0;
        /// <summary>
        /// Counts both value updates and comm events, regained or lost.
        /// </summary>
        protected int m_totalUpdates = 0;
        /// <summary>
        /// Set after StartUpdates succeeds and cleared by StopActualValUpdate; returned by
        /// StartActualValUpdate.
        /// </summary>
        private bool m_bActualValUpdateStarted = false;
        /// <summary>
        /// Filled once in OnLoad; StartActualValUpdate reads it to pick the starting update
        /// priority.
        /// </summary>
        private bool m_bIsOnline = false;
        //***************************************


        //***************************************
        // Variables used to store the Input Setup graph
        //
        private int m_nP6AnalogNum = -1;
        /// <summary>
        /// True when the selected analog input's bit in port parameter 45 is set; it selects the 0
        /// to 20 graph axis instead of -10 to 10.
        /// </summary>
        private bool m_bP6IsCurrent = false;

        /// <summary>
        /// Slope and intercept of the analog-in to speed-ref line; they stay NaN until
        /// SetupNewGraph first gets two distinct input points.
        /// </summary>
        double m_line_m = Double.NaN;
        double m_line_b = Double.NaN;
        //***************************************

        //***************************************
        //
        bool m_LineSqrt = false;
        /// <summary>
        /// Cleared at the start of every SetupNewGraph and set only once all the line fields below
        /// are filled, so LineEquation returns NaN for a half-built state.
        /// </summary>
        bool m_LineParamsValid = false;
        /// <summary>
        /// Input axis ends (dYMin/dYMax) that the square-root formula scales against.
        /// </summary>
        double m_LineInputMin = 0;
        double m_LineInputMax = 0;
        double m_LineInputRange = 0;
        /// <summary>
        /// Values of the linear line at the input axis ends and their difference; the square-root
        /// curve is mapped into this output span.
        /// </summary>
        double m_LineLinearOutputAtInputMin = 0;
        double m_LineLinearOutputAtInputMax = 0;
        double m_LineLinearOutputRange = 0;
        /// <summary>
        /// Lower and upper speed references; square-root output is clamped to them. They are only
        /// refreshed in the square-root branch.
        /// </summary>
        double m_LineRangeMin = 0;
        double m_LineRangeMax = 0;
        //***************************************

        #region Constructors
        public PF755_Reference()
        {
           // Parameterless constructor; it skips the parent wizard and does not hide the bottom
           // panels.
           InitializeComponent();
            // The MOP description-units controls take their IDs from the matching indirect
            // controls, so they show units for the same parameter.
            P3DIMOPIncDescUnits.ParameterID = P3DIMOPIncParamIndir.ParameterID;
            P3DIMOPDecDescUnits.ParameterID = P3DIMOPDecParamIndir.ParameterID;
        }

        /// <summary>
        /// Runtime constructor. The parent is stored only outside design mode; if it is missing,
        /// P5AuxVelFdbkSelParamIndir_ParameterLinkIDChange cannot add or remove encoder pages.
        /// </summary>
        public PF755_Reference(iPF750_encoderAddRemovable mywizard)
        {
            if (!this.DesignMode)
            {
                myparent = mywizard;
            }

            InitializeComponent();
            // Hides the contents of all six bottom panels until the speed reference handler picks
            // one.
            EnableBottomPanel(null);
            P3DIMOPIncDescUnits.ParameterID = P3DIMOPIncParamIndir.ParameterID;
            P3DIMOPDecDescUnits.ParameterID = P3DIMOPDecParamIndir.ParameterID;
        }
        #endregion Constructors

        #region On Load, Show, Hide, Unshow
        protected override void OnLoad(EventArgs e)
        {
            // Bounds override is set on every speed field before base.OnLoad runs, so the bounds
            // that ModifyMinMax writes later are in effect instead of the parameter's own limits.
            P1DIPresetSpeed1TB.OverrideParameterBounds = true;
            P1DIPresetSpeed2TB.OverrideParameterBounds = true;
            P1DIPresetSpeed3TB.OverrideParameterBounds = true;
            P1DIPresetSpeed4TB.OverrideParameterBounds = true;
            P1DIPresetSpeed5TB.OverrideParameterBounds = true;
            P1DIPresetSpeed6TB.OverrideParameterBounds = true;
            P1DIPresetSpeed7TB.OverrideParameterBounds = true;
            P4SpeedRefAStptTB.OverrideParameterBounds = true;
            P6SpeedRefAHiTB .OverrideParameterBounds = true;
            P6SpeedRefALowTB .OverrideParameterBounds = true;

            base.OnLoad(e);

            // Subscribes to changes of the speed reference indirect, then calls the handler once
            // with empty arguments. The handler ignores its arguments and reads ParameterLinkID
            // itself, so this picks the first panel.
            CachedParameter cp = Wizard.GetCachedParameter(P_1SpeedRefParamIndir.ParameterID);
            cp.ParameterValue_IDChangeEvent += new ParameterValue_IDChangeEventHandler(cp_ParameterValue_IDChangeEvent);
            cp_ParameterValue_IDChangeEvent(this, new ParameterValue_IDChangeEventArgs(new ParameterValue_ID(null, null, 0, null)));


            //************************************
            // The scaling functions use this to convert
            //
            cp = Wizard.GetCachedParameter(new ParameterID(0, 31, false, false));
            // A pole-pair change moves the RPM bounds (7200 divided by pole pairs), so the bounds
            // and the graph are both rebuilt.
            cp.ParameterValue_IDChangeEvent += new ParameterValue_IDChangeEventHandler(poles_Value_IDChangeEvent);
            //************************************


            //************************************
            // The scaling functions use this to convert
            //
            cp = Wizard.GetCachedParameter(new ParameterID(0, 300, ParameterType.RAParamLong));
            // A units change rebuilds the bounds, the graph and the Aux Vel Fdbk units label.
            cp.ParameterValue_IDChangeEvent += new ParameterValue_IDChangeEventHandler(hertz_ParameterValue_IDChangeEvent);
            m_isRPM = cp.InternalValue == RPM_ID_VALUE;
            //************************************




            ModifyMinMax();



            //************************************
            // For the Aux Vel Fdbk encoder select to be added / removed dynamically.
            //
            m_pidOldAuxVelFdbkkLinked = null;
            
            // Watches the Aux Vel Fdbk select parameter. The handler is then run once so the
            // encoder page for the current link is added; at that point the remembered link is
            // null, so the first call always adds.
            cp = Wizard.GetCachedParameter(P5AuxVelFdbkSelParamIndir.ParameterID);
            cp.ParameterValueChangeEvent += new ParameterValueEventHandler(P5AuxVelFdbkSelParamIndir_ParameterLinkIDChange);

			P5AuxVelFdbkSelParamIndir_ParameterLinkIDChange(this,new RADrvWizardControls.ParameterValueEventArgs("", 0, 0, 0));
            ParameterID pidAuxVelFdbkSelLinkedId = P5AuxVelFdbkSelParamIndir.ParameterID; 

            // Tooltip text is "[P<number> - <name>]", taken from the indirect's parameter ID and
            // its cached name.
            Wizard.WizardToolTip.SetToolTip( P5AuxVelFdbkSelLabel, "[P" + pidAuxVelFdbkSelLinkedId.Number + " - " + Wizard.GetCachedParameter(pidAuxVelFdbkSelLinkedId).pi.strName + "]");
            //************************************

            DeviceAccessObj.IsDeviceOnline(out m_bIsOnline);
        }
     

        /// <summary>
        /// Each time the page is shown, polling of the analog actual value resumes and the Aux Vel
        /// Fdbk units are refreshed.
        /// </summary>
        public override void OnPageShow()
        {
            base.OnPageShow();
            StartActualValUpdate();
            ToggleDescriptionUnits();
    
        }

        /// <summary>
        /// Polling is stopped and the acquisition object disposed whenever the page is left;
        /// OnPageShow makes a new one.
        /// </summary>
        public override void OnPageUnshow()
        {
            base.OnPageUnshow();
            StopActualValUpdate();
        }
        #endregion On Load, Show, Hide, Unshow

        #region Change Units of Aux Vel Feedback

        /// <summary>
        /// Pole pairs feed the RPM bounds, which the graph's Y axis reads from P6SpeedRefAHiTB, so
        /// the bounds are reset before the graph is redrawn.
        /// </summary>
        private void poles_Value_IDChangeEvent(object sender, ParameterValue_IDChangeEventArgs e)
        {
            ModifyMinMax();
            SetupNewGraph();
        }


        private void hertz_ParameterValue_IDChangeEvent(object sender, ParameterValue_IDChangeEventArgs e)
        {
            ModifyMinMax();
            SetupNewGraph();
            ToggleDescriptionUnits();
        }

        //First will determine which units is selected and  accordingly it will make the changes.
        private void ToggleDescriptionUnits()
        {
            string unitUsed = GetDescriptionUnit();
            this.P5AuxVelFdbkDescUnits.Units = unitUsed;

        }


        /// <summary>
        /// Reads parameter 300 fresh on each call instead of using m_isRPM.
        /// </summary>
        private string GetDescriptionUnit()
        {
            CachedParameter cp = Wizard.GetCachedParameter(new ParameterID(0, 300, ParameterType.RAParamLong)); //find the parameter # 300
            bool bIsRPM = cp.InternalValue == RPM_ID_VALUE;
            if (bIsRPM == false)
            {
                return PF755_StartupWizardResources.PF755_StartupWizard2.Hz;
            }
            else
            {
                return PF755_StartupWizardResources.PF755_StartupWizard2.RPM;
            }
        } 
        #endregion Change Units of Aux Vel Feedback

        #region MinMax
        /// <summary>
        /// Chooses bounds by units and applies them to the ten speed fields. In RPM, presets and
        /// the Speed Ref A Hi/Low fields get ±7200/pole pairs, rounded to two places. For example,
        /// 3 pole pairs gives -2400 to 2400, and 7 gives -1028.57 to 1028.57. The setpoint gets
        /// ±14120.0. In Hz, the presets and Hi/Low get ±60.0 and the setpoint ±480.0.
        /// </summary>
        protected void ModifyMinMax()
        {

            CachedParameter cp = Wizard.GetCachedParameter(new ParameterID(0, 300, ParameterType.RAParamLong)); //find the parameter # 300
            bool bIsRPM = cp.InternalValue == RPM_ID_VALUE;



            string unitLocale;
            string minStringLocale;
            string maxStringLocale;
            string presetAndReferenceMinLocale;
            string presetAndReferenceMaxLocale;


            // Pole pairs are read as an integer, but the division below is done in double, so the
            // result keeps its fraction until it is rounded.
            int nPolePairs = Wizard.GetCachedParameter(new ParameterID(0, 31, ParameterType.RAParamLong)).InternalValue;

            if (bIsRPM)
            {
                unitLocale = PF755_StartupWizardResources.PF755_StartupWizard2.RPM;

                double polePairCalc = -7200.0 / nPolePairs  ;
                double roundedPresetAndRefMinCalc = System.Math.Round(polePairCalc, 2);//rounds to hundredths place if needed

                minStringLocale = roundedPresetAndRefMinCalc.ToString();
                maxStringLocale = System.Math.Round(-(polePairCalc), 2).ToString();

                presetAndReferenceMinLocale = "-14120" + System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + "0";
                presetAndReferenceMaxLocale = "14120" + System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + "0";
            }
            else
            {
                unitLocale = PF755_StartupWizardResources.PF755_StartupWizard2.Hz;

                minStringLocale = "-60" + System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + "0";
                maxStringLocale = "60" + System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + "0";
                presetAndReferenceMinLocale = "-480" + System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + "0";
                presetAndReferenceMaxLocale = "480" + System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + "0";
            }



            SetMinMax(ref P1DIPresetSpeed1TB, maxStringLocale, minStringLocale);  // Preset Speed 1
            SetMinMax(ref P1DIPresetSpeed2TB, maxStringLocale, minStringLocale);  // Preset Speed 2
            SetMinMax(ref P1DIPresetSpeed3TB, maxStringLocale, minStringLocale);  // Preset Speed 3
            SetMinMax(ref P1DIPresetSpeed4TB, maxStringLocale, minStringLocale);  // Preset Speed 4
            SetMinMax(ref P1DIPresetSpeed5TB, maxStringLocale, minStringLocale);  // Preset Speed 5
            SetMinMax(ref P1DIPresetSpeed6TB, maxStringLocale, minStringLocale);  // Preset Speed 6
            SetMinMax(ref P1DIPresetSpeed7TB, maxStringLocale, minStringLocale);  // Preset Speed 7

            SetMinMax(ref P4SpeedRefAStptTB, presetAndReferenceMaxLocale, presetAndReferenceMinLocale);  // Speed Ref A Stpt
            SetMinMax(ref P6SpeedRefAHiTB, maxStringLocale, minStringLocale);  // Speed Ref A Hi
            SetMinMax(ref P6SpeedRefALowTB, maxStringLocale, minStringLocale);  // Speed Ref A Low


            //Set Descript Units
            P1DIPresetSpeed1DescUnits.Units = unitLocale;
            P1DIPresetSpeed2DescUnits.Units = unitLocale;
            P1DIPresetSpeed3DescUnits.Units = unitLocale;
            P1DIPresetSpeed4DescUnits.Units = unitLocale;
            P1DIPresetSpeed5DescUnits.Units = unitLocale;
            P1DIPresetSpeed6DescUnits.Units = unitLocale;
            P1DIPresetSpeed7DescUnits.Units = unitLocale;


            P4SpeedRefAstptDescUnits.Units = unitLocale;
            P6SpeedRefAHiDescUnits.Units = unitLocale;
            P6SpeedRefALowDescUnits.Units = unitLocale;



            // Recorded after the bounds are applied, so it matches the units the fields now use.
            m_isRPM = bIsRPM;
        }



        /// <summary>
        /// Only fields bound to a valid parameter ID are touched. If the cached engineering value
        /// lies outside the new range, it is reset to the nearest bound in both the text and the
        /// cache, and an error icon tells the user the old and new value. The new bounds are then
        /// stored on the textbox. For example, a cached 3000 against a new max of 1800 becomes
        /// 1800.
        /// </summary>
        public void SetMinMax(ref ParameterTextBox myTextBox, string newMax, string newMin)  //Initially max and min are set in the textbox.
        {
            if (myTextBox.ParameterID.IsValid == true)
            {
                if (Convert.ToDouble(Wizard.GetCachedParameter(myTextBox.ParameterID).piEng.strEngValue) > Convert.ToDouble(newMax))
                {
                    Wizard.WizardInfoProvider.SetError(myTextBox, String.Format(PF755_StartupWizardResources.PF755_StartupWizard2.NewMaxChange,Wizard.GetCachedParameter(myTextBox.ParameterID).piEng.strEngValue, newMax));
                    myTextBox.Text = newMax;
                    Wizard.SetCachedParameter(myTextBox.ParameterID, newMax);
                }
                else if (Convert.ToDouble(Wizard.GetCachedParameter(myTextBox.ParameterID).piEng.strEngValue) < Convert.ToDouble(newMin))
                {
                    Wizard.WizardInfoProvider.SetError(myTextBox, String.Format(PF755_StartupWizardResources.PF755_StartupWizard2.NewMinChange, Wizard.GetCachedParameter(myTextBox.ParameterID).piEng.strEngValue, newMin));
                    myTextBox.Text = newMin;
                    Wizard.SetCachedParameter(myTextBox.ParameterID, newMin);
                }
                // Bounds are stored even when the value was already in range, so the textbox and
                // the graph axis both see the current limits.
                myTextBox.UserEngMaxValue = newMax;
                myTextBox.UserEngMinValue = newMin;
            }

        }
        #endregion MinMax

        #region Reference Selection
        /// <summary>
        /// Re-entry guard: changes made while handling a link change, such as rebinding the P6
        /// controls, can raise this event or redraw requests again. While it is set, nested calls
        /// return at once and SetupNewGraph does nothing.
        /// </summary>
        private bool Executing_cp_ParameterValue_IDChangeEvent = false;
        /// <summary>
        /// Decides which bottom panel to show from the port and number that the speed reference
        /// indirect links to. On port 0 it maps the parameter number to a panel. On a port above 0
        /// it checks the device and, for the listed analog devices, rebinds the analog panel and
        /// works out the input's bit. The graph is redrawn only after the guard is cleared.
        /// </summary>
        private void cp_ParameterValue_IDChangeEvent(object sender, ParameterValue_IDChangeEventArgs e)
        {
            if (Executing_cp_ParameterValue_IDChangeEvent)
            {
                return;
            }
            Executing_cp_ParameterValue_IDChangeEvent = true;

            bool bRet;
            bool bGraphChanged = false;
            ParameterID PID = P_1SpeedRefParamIndir.ParameterLinkID;
            // If the linked parameter does not exist on the device, all panels are hidden and the
            // guard is cleared before the early return.
            Wizard.DeviceAccessObj.GetDoesParameterExists(PID, out bRet);



            if (bRet == false)
            {
                // If the parameter value is invalid do nothing, turn the 
                //       the other panel off just in case someone is using one
                // of the optional encoder boards.
                EnableBottomPanel(null);
                Executing_cp_ParameterValue_IDChangeEvent = false;
                return;
            }




            // Drive-local links: number 0 hides everything; 546, 134 and 558 each open one panel;
            // 571-577 open the preset panel; 871-878 open the port panel. Any other number hides
            // all panels.
            if (PID.Port == 0)    // The parameter that was linked in the reference is on the drive itself.
            {
                //Next deals with the different reference select

                switch (PID.Number)
                {
                    case 0:             //==>Zero reference is set.
                        EnableBottomPanel(null);
                        break;
                    case 546:
                        EnableBottomPanel(P4_SpdRefAStptPanel);
                        break;
                    case 134:
                        EnableBottomPanel(P5_AuxVelFdbkPanel);
                        break;
                    case 571:
                    case 572:
                    case 573:
                    case 574:
                    case 575:
                    case 576:
                    case 577:
                        EnableBottomPanel(P1_PresetSpeedPanel);
                        break;
                    case 558:
                        EnableBottomPanel(P3_MOPPanel);
                        break;
                    case 871:
                    case 872:
                    case 873:
                    case 874:
                    case 875:
                    case 876:
                    case 877:
                    case 878:
                        EnableBottomPanel(P2_PortPanel);
                        // Maps the parameter number to a port. Numbers below 877 subtract 870, so
                        // 871→1 and 876→6. Numbers 877 and 878 subtract 864, giving ports 13 and
                        // 14.
                        int nPortNumber = PID.Number < 877 ? (PID.Number - 870) : (PID.Number - 864);


                        int slavePort, master, device;
                        bool bMultNodeBoard;
                        string wizardName, wizardAssem;

                        try
                        {
                            // Any failure while querying the port leaves the name empty, so the
                            // label still shows the port number followed by " - ".
                            DeviceAccessObj.GetPortDeviceInfo(nPortNumber, out slavePort, out master, out device, out bMultNodeBoard, out wizardName, out wizardAssem);
                        }
                        catch
                        {
                            //If an error occurred, just ignore
                            wizardName = "";
                        }

                        if (wizardName == null)
                        {
                            wizardName = "";
                        }




                        P2RefPortValLabel.Text = nPortNumber.ToString() + " - " + wizardName.Trim();
                        break;
                    default:
                        EnableBottomPanel(null);
                        break;
                }//End Switch(Param ID #)
            }//End ==port

            else if (PID.Port > 0)
            {
                int nPortNum = PID.Port;
                int nParamNum = PID.Number;


                int nMySlavePort, master, device;
                bool b_master;
                string wizName, wizAssem;


                // Device info for the linked port decides whether the analog panel applies; this
                // call has no try/catch.
                DeviceAccessObj.GetPortDeviceInfo(nPortNum, out nMySlavePort, out master, out device, out b_master, out wizName, out wizAssem);


                // Only these master/device combinations open the analog panel. For any other
                // device on the port, no panel call is made here, so the previous panel stays as
                // it was.
                if (master == 160 && (device == 1 || device == 2 || device == 3 || device == 5 || device == 6 || device == 7 || device == 37 || device == 38 || device == 39 || device == 41 || device == 42 || device == 43))
                {
                    EnableBottomPanel(P6_AnalogIOPanel);

                    // This is an udated process to only send the Param ID once because this just does a lot of work
                    if (P6ActualValueTB.ParameterID != new ParameterID(nPortNum, nParamNum, ParameterType.RAParamFloat))
                    {
                        // Chained assignments give each description-units control the same ID as
                        // its input control. The IDs are the linked number plus 0 to 3 on the
                        // port, so a link to 50 binds 50, 51, 52 and 53. The square-root check is
                        // always port parameter 46.
                        P6ActualValueLabelDescUnits.ParameterID = P6ActualValueTB.ParameterID = new ParameterID(nPortNum, nParamNum + 0, ParameterType.RAParamFloat);
                        P6AnalogInHiDescUnits.ParameterID = P6AnalogInHiTB.ParameterID = new ParameterID(nPortNum, nParamNum + 1, ParameterType.RAParamFloat);
                        P6AnalogInLowDescUnits.ParameterID = P6AnalogInLowTB.ParameterID = new ParameterID(nPortNum, nParamNum + 2, ParameterType.RAParamFloat);
                        P6AnalogInLossActionDescUnits.ParameterID = P6AnalogInLossActionCB.ParameterID = new ParameterID(nPortNum, nParamNum + 3, ParameterType.RAParamFloat);
                        P6AnalogInSqrtDescUnits.ParameterID = P6AnalogInSqrtCheck.ParameterID = new ParameterID(nPortNum, 46, ParameterType.RAParamFloat);

                        // The actual-value ID now points at the newly linked input, and polling is
                        // restarted for it even if the page is not shown.
                        PID_ActualVal = P6ActualValueTB.ParameterID;
                        StartActualValUpdate();



                        // Must call clear and set device context for all the new cached 
                        // parameters handled by the textboxes or comboboxes.  If done
                        // otherwise the min and max may not be set properly because of
                        // trying to set them before the cached parameter has come back on-line.
                        P6ActualValueLabelDescUnits.DeviceContextSet();
                        // Each rebound control gets its device context set again; the existing
                        // comment above gives the reason.
                        P6ActualValueTB.DeviceContextSet();

                        P6AnalogInHiDescUnits.DeviceContextSet();
                        P6AnalogInHiTB.DeviceContextSet();

                        P6AnalogInLowDescUnits.DeviceContextSet();
                        P6AnalogInLowTB.DeviceContextSet();

                        P6AnalogInLossActionDescUnits.DeviceContextSet();
                        P6AnalogInLossActionCB.DeviceContextSet();
                    }


                    //*************************************
                    // Calculate the bitnumber for this analog input
                    // based on the param id for which analog input was selected.
                    //
                    m_nP6AnalogNum = -1;


                    ParameterName_ID[] pIDs;
                    // The analog input number is the index of the linked parameter among the
                    // port's candidates for the speed reference indirect. If the link's number is
                    // third in the list, the input is 2.
                    Wizard.DeviceAccessObj.GetParametersForIndirects(nPortNum, P_1SpeedRefParamIndir.ParameterID, out pIDs);
                    for (int i = 0; i < pIDs.Length; i++)
                    {
                        if (pIDs[i].ParameterID.Number == nParamNum)
                        {
                            m_nP6AnalogNum = i;
                            break;
                        }
                    }

                    // Since this should be found on every port, 
                    // m_nP6AnalogNum should not be -1.
                    if (m_nP6AnalogNum > -1)
                    {
                        // The input number names the panel heading and picks which bit of
                        // parameter 46 the square-root checkbox controls.
                        P6AnalogIOLabel.Text = string.Format(PF755_ReferencesResources.PF755_References_Page2.PortXAnalogInXSetup, nPortNum.ToString(), m_nP6AnalogNum.ToString());
                        P6AnalogInSqrtCheck.BitNumber = m_nP6AnalogNum;
                        P6AnalogInSqrtDescUnits.DeviceContextSet();
                        P6AnalogInSqrtCheck.DeviceContextSet();

                        CachedParameter CP = Wizard.GetCachedParameter(new ParameterID(nPortNum, 45, ParameterType.RAParamFloat));
                        string strUnitUnit;
                        // Bit m_nP6AnalogNum of port parameter 45 picks current or voltage. For
                        // input 1 the mask is 2, so a value of 3 means current (mA) and 1 means
                        // voltage. This also sets the graph's X axis through m_bP6IsCurrent.
                        if ((CP.InternalValue & (1 << m_nP6AnalogNum)) == (1 << m_nP6AnalogNum))
                        {
                            P6AnalogTypeValLabel.Text = PF755_ReferencesResources.PF755_References_Page2.Current;
                            strUnitUnit = PF755_ReferencesResources.PF755_References_Page2.mA;
                            m_bP6IsCurrent = true;
                        }
                        else
                        {
                            P6AnalogTypeValLabel.Text = PF755_ReferencesResources.PF755_References_Page2.Voltage;
                            strUnitUnit = PF755_ReferencesResources.PF755_References_Page2.Volt;
                            m_bP6IsCurrent = false;
                        }


                        P6AnalogInHiDescUnits.Units = strUnitUnit;
                        P6AnalogInLowDescUnits.Units = strUnitUnit;
                        P6ActualValueLabelDescUnits.Units = strUnitUnit;
                        // The graph is marked for redraw rather than drawn here, because
                        // SetupNewGraph returns at once while the guard is still set.
                        bGraphChanged = true;
                    }
                    //*************************************
                }// If 160
            }// If > 0
            else
            {
                EnableBottomPanel(null);
            }
            // The guard is cleared before the redraw for the same reason.
            Executing_cp_ParameterValue_IDChangeEvent = false;

            if (bGraphChanged)
                SetupNewGraph();

        }
        #endregion Reference Selection

        #region Set Up New Graph
        /// <summary>
        /// Rebuilds the analog-in to speed-ref graph from the P6 fields. Every early return hides
        /// the graph or leaves it cleared. The line goes through (InHi, SpdRefHi) and (InLow,
        /// SpdRefLow). The X axis runs 0 to 20 for current or -10 to 10 for voltage, and the Y axis
        /// takes the bounds of P6SpeedRefAHiTB. The computed fields are what LineEquation evaluates
        /// for each point.
        /// </summary>
        protected void SetupNewGraph()
        {
            if (Executing_cp_ParameterValue_IDChangeEvent)
                return;

            m_LineParamsValid = false;


            // A disabled graph or any unbound input, speed or square-root control hides the graph.
            if (!P6RefInputGraph.Enabled ||
                !P6AnalogInHiTB.ParameterID.IsValid || !P6AnalogInLowTB.ParameterID.IsValid || !P6SpeedRefAHiTB.ParameterID.IsValid ||
                !P6SpeedRefALowTB.ParameterID.IsValid || !P6AnalogInSqrtCheck.ParameterID.IsValid)
            {
                P6RefInputGraph.ClearGraph();
                P6RefInputGraph.ShowGraph = false;
                P6RefInputGraph.Enabled = false;
                return;
            }

            // Get cached parameters to make sure the required parameters exist 
            // to draw the graph.
            CachedParameter CPAnalogInHi, CPAnalogInLow, CPSpdRefHi, CPSpdRefLow, CPSquareRoot;
            try
            {
                CPAnalogInHi = Wizard.GetCachedParameter(P6AnalogInHiTB.ParameterID);
                CPAnalogInLow = Wizard.GetCachedParameter(P6AnalogInLowTB.ParameterID);
                CPSpdRefHi = Wizard.GetCachedParameter(P6SpeedRefAHiTB.ParameterID);
                CPSpdRefLow = Wizard.GetCachedParameter(P6SpeedRefALowTB.ParameterID);
                CPSquareRoot = Wizard.GetCachedParameter(P6AnalogInSqrtCheck.ParameterID);
                // The result is discarded, but because it is inside the try, a failed lookup of
                // port parameter 45 takes the same hide-graph path as the others.
                Wizard.GetCachedParameter(new ParameterID(P6AnalogInSqrtCheck.ParameterID.Port, 45, ParameterType.RAParamFloat));
            }
            catch (Exception)
            {
                // One of the parameters was not found.  Do not draw the graph.
                P6RefInputGraph.ClearGraph();
                P6RefInputGraph.ShowGraph = false;
                P6RefInputGraph.Enabled = false;
                return;
            }
            //********************************


            // Clear the current graph and set it to draw
            P6RefInputGraph.ClearGraph();
            // The graph is shown and enabled before the text fields are parsed. If parsing fails
            // below, the graph stays visible but empty.
            P6RefInputGraph.ShowGraph = true;
            P6RefInputGraph.Enabled = true;



            // Update the axis labels
            double dYMin = m_bP6IsCurrent ? 0 : -10;
            double dYMax = m_bP6IsCurrent ? 20 : 10;

            double dInHi, dInLow, dSpdRefHi, dSpdRefLow;
            try
            {
                // The Y axis covers the whole allowed speed range from SetMinMax, not just the
                // Hi/Low values, so the line sits inside the drive's limits.
                P6RefInputGraph.YAxisRangeZeroTo = Convert.ToDouble(P6SpeedRefAHiTB.UserEngMaxValue);
                P6RefInputGraph.YAxisRangeToZero = Convert.ToDouble(P6SpeedRefAHiTB.UserEngMinValue);
                P6RefInputGraph.XAxisRangeZeroTo = Convert.ToDouble(dYMax);
                P6RefInputGraph.XAxisRangeToZero = Convert.ToDouble(dYMin);

                // The current text of the fields is used rather than the cached values, so edits
                // not yet written are graphed; text that does not parse leaves the graph blank.
                dInHi = Convert.ToDouble(P6AnalogInHiTB.Text);
                dInLow = Convert.ToDouble(P6AnalogInLowTB.Text);
                dSpdRefHi = Convert.ToDouble(P6SpeedRefAHiTB.Text);
                dSpdRefLow = Convert.ToDouble(P6SpeedRefALowTB.Text);
            }
            catch
            {
                return;
            }

            P6RefInputGraph.XAxisLabel = P6AnalogInHiDescUnits.Units;
            P6RefInputGraph.YAxisLabel = P6SpeedRefALowDescUnits.Units;


            //****************************************
            // Add the vertical line indicating the speed ref ranges
            //
            double x1 = dSpdRefHi;
            // Speed refs and analog inputs are ordered so the ranges hold, whether Hi is above Low
            // or below it.
            double x2 = dSpdRefLow;
            double dLineRangeMin = x1 < x2 ? x1 : x2;
            double dLineRangeMax = x1 < x2 ? x2 : x1;
            double dInRangeMin = dInHi < dInLow ? dInHi : dInLow;
            double dInRangeMax = dInHi < dInLow ? dInLow : dInHi;
            //****************************************




            //****************************************
            // Add the lines representing the Analog In to Speed Ref curve
            //
            double dRangeMin1 = dLineRangeMin;
            double dRangeMax1 = dLineRangeMax;
            double dV1 = dInRangeMin;
            double dV2 = dInRangeMax;
            // When the two input points are within 0.0001 of each other, the slope would divide by
            // nearly zero. Instead a vertical line is drawn at InHi across the speed range, and
            // m_LineParamsValid stays false.
            if (dInHi - dInLow < 0.0001 && dInHi - dInLow > -0.0001)
            {
                // If the signals are V1 and V2 and V1 == V2 then do not draw the graph
                //     because we would be dividing by zero.
                P6RefInputGraph.AddVerticalLine("AlgInSpeedRef", dInHi, dRangeMin1, dRangeMax1, "", Pens.Black);
                return;
            }
            else
            {
                // Regular linear
                m_line_m = (x2 - x1) / (dInLow - dInHi);
                m_line_b = x1 - dInHi * m_line_m;
            }





            //*************************************
            // Check the square root enable bit
            //
            int nBitSqrt = 1 << P6AnalogInSqrtCheck.BitNumber;
            // The square-root bit is read from the raw cached value of parameter 46, using the bit
            // number set when the input was selected.
            if ((CPSquareRoot.pi.nValue & (nBitSqrt)) == nBitSqrt)
            {
                // Square root enabled
                m_LineSqrt = true;

                // Axis ends are the input span for the curve. In the example, on voltage, Min=-10
                // and Max=10 give a range of 20, output at Min of -60 and an output range of 120.
                m_LineInputMin = (double)dYMin;
                m_LineInputMax = (double)dYMax;
                m_LineInputRange = m_LineInputMax - m_LineInputMin;

                m_LineLinearOutputAtInputMin = m_line_m * (double)m_LineInputMin + m_line_b;
                m_LineLinearOutputAtInputMax = m_line_m * (double)m_LineInputMax + m_line_b;
                m_LineLinearOutputRange = m_line_m * (m_LineInputMax - m_LineInputMin);

                // Clamp limits are refreshed only here, since only the square-root formula uses
                // them.
                m_LineRangeMin = dLineRangeMin;
                m_LineRangeMax = dLineRangeMax;

                // Set only after every field is filled, because the graph can call LineEquation as
                // soon as the line is added.
                m_LineParamsValid = true;

                try
                {
                    // The curve is drawn only over the ordered input range; graph errors are
                    // swallowed, leaving just the axes.
                    P6RefInputGraph.AddEquationLine("AlgInSpeedRef", dV1, dV2, new CustomGraph.EquationLineFunction(this.LineEquation), Pens.Black);

                }
                catch (Exception)
                {
                    // SetupNewGraph threw an exception...do not draw curve
                }
            }
            else
            {
                // Standard linear
                m_LineSqrt = false;

                m_LineInputMin = (double)dYMin;
                m_LineInputMax = (double)dYMax;
                m_LineInputRange = m_LineInputMax - m_LineInputMin;

                m_LineLinearOutputAtInputMin = m_line_m * (double)m_LineInputMin + m_line_b;
                m_LineLinearOutputAtInputMax = m_line_m * (double)m_LineInputMax + m_line_b;
                m_LineLinearOutputRange = m_line_m * (m_LineInputMax - m_LineInputMin);

                m_LineParamsValid = true;

                try
                {
                    P6RefInputGraph.AddEquationLine("AlgInSpeedRef", dV1, dV2, new CustomGraph.EquationLineFunction(this.LineEquation), Pens.Black);

                }
                catch (Exception)
                {
                    // SetupNewGraph threw an exception...do not draw curve
                }
            }
            //*************************************

        }

        /// <summary>
        /// Callback for the graph. It returns NaN (no point) until SetupNewGraph has finished a
        /// valid line. Linear mode returns m·x+b with no clamp. Square-root mode maps the input
        /// through a square root scaled to the axis end on its side of zero. The result is fed into
        /// the linear output span and clamped to the speed-ref range.
        /// </summary>
        public double LineEquation(double x)
        {
            if (m_LineParamsValid)
            {
                if (m_LineSqrt)
                {
                    //***************************************
                    //   Handle square root equation
                    if (m_LineInputRange == 0 || m_LineInputMax == 0 || (x < 0 && m_LineInputMin == 0))
                    {
                        // Cannot divide by zero, do not draw a graph point
                        //	or in input range is negative and max input is zero
                        //  which causes sqrt to be imaginary so do not draw 
                        //  a graph point
                        return double.NaN;
                    }

                    double dCalcdOutput;
                    // Worked example with the numbers above: x=2.5 gives sqrt(0.25)·10 = 5, plus
                    // 10 is 15, times 120/20 is 90, minus 60 is 30; linear would give 15. For
                    // x=-2.5, sqrt(0.25)·(-10) = -5, plus 10 is 5, times 6 is 30, minus 60 is -30,
                    // which is clamped to 0.
                    if (x < 0)
                        dCalcdOutput = (System.Math.Sqrt(x / m_LineInputMin) * m_LineInputMin - m_LineInputMin) * m_LineLinearOutputRange / m_LineInputRange + m_LineLinearOutputAtInputMin;
                    else
                        dCalcdOutput = (System.Math.Sqrt(x / m_LineInputMax) * m_LineInputMax - m_LineInputMin) * m_LineLinearOutputRange / m_LineInputRange + m_LineLinearOutputAtInputMin;

                    if (dCalcdOutput < m_LineRangeMin)
                        dCalcdOutput = m_LineRangeMin;
                    if (dCalcdOutput > m_LineRangeMax)
                        dCalcdOutput = m_LineRangeMax;

                    return dCalcdOutput;
                    //***************************************
                }
                else
                {
                    //***************************************
                    //   Handle linear (non square root) equation
                    //
                    return m_line_m * x + m_line_b;
                    //***************************************
                }
            }
            return double.NaN;
        } 

        private bool IsDoubleValid(Double i)
        {
            return !Double.IsNaN(i) && !Double.IsInfinity(i);
        }
        #endregion Set up New Graph

        #region Enable Bottom Panel Portion
        /// <summary>
        /// Changes only the child controls' Enabled and Visible, not the panel itself, and assigns
        /// only when a value differs.
        /// </summary>
        protected void SetEnablePanel(Panel enablePanel, bool enabled)
        {
            foreach (Control _ctrl in enablePanel.Controls)
            {
                if (_ctrl.Enabled != enabled)
                {
                    _ctrl.Enabled = enabled;
                }
                if (_ctrl.Visible != enabled)
                {
                    _ctrl.Visible = enabled;
                }
            }
        }

        /// <summary>
        /// Brings the chosen panel to the front and turns on its children while turning off those
        /// of the other five; null turns off all six.
        /// </summary>
        protected void EnableBottomPanel(Panel enablePanel)
        {
            if (enablePanel != null)
            {
                enablePanel.BringToFront();
            }
            SetEnablePanel(P1_PresetSpeedPanel, enablePanel == P1_PresetSpeedPanel);
            SetEnablePanel(P2_PortPanel, enablePanel == P2_PortPanel);
            SetEnablePanel(P3_MOPPanel, enablePanel == P3_MOPPanel);
            SetEnablePanel(P4_SpdRefAStptPanel, enablePanel == P4_SpdRefAStptPanel);
            SetEnablePanel(P5_AuxVelFdbkPanel, enablePanel == P5_AuxVelFdbkPanel);
            SetEnablePanel(P6_AnalogIOPanel, enablePanel == P6_AnalogIOPanel);
        }
        #endregion Enable Bottom Panel Portion


        #region Param Change Data

        /// <summary>
        /// On a link change it subscribes the selection handler to the indirect's cached parameter
        /// and runs it at once with the current value and link.
        /// </summary>
        private void P_1SpeedRefParamIndir_ParameterLinkChangeEvent(object sender, ParameterLinkEventArgs e)
        {
            CachedParameter CP = Wizard.GetCachedParameter(P_1SpeedRefParamIndir.ParameterID);
            CP.ParameterValue_IDChangeEvent += new ParameterValue_IDChangeEventHandler(cp_ParameterValue_IDChangeEvent);
            cp_ParameterValue_IDChangeEvent(this, new ParameterValue_IDChangeEventArgs(new ParameterValue_ID(P_1SpeedRefParamIndir.ParameterID, CP.Value, CP.DriveInternalValue, P_1SpeedRefParamIndir.ParameterLinkID)));
        }

        /// <summary>
        /// Redraws when any analog or speed field text changes, once the four bound IDs are valid;
        /// SetupNewGraph checks the rest itself.
        /// </summary>
        private void P6ParamChange_TextChanged(object sender, EventArgs e)
        {
            if (P6AnalogInHiTB.ParameterID.IsValid && P6AnalogInLowTB.ParameterID.IsValid && P6SpeedRefAHiTB.ParameterID.IsValid && P6SpeedRefALowTB.ParameterID.IsValid)
            {
                SetupNewGraph();
            }
        }
        #endregion Param Change Data

        #region Aux Vel Fdbk
        /// <summary>
        /// When the Aux Vel Fdbk link differs from the one remembered, the parent first removes the
        /// encoder page for the old link and then adds one for the new link with this page. Remove
        /// comes before the remembered value is replaced, so it receives the old ID.
        /// </summary>
        private void P5AuxVelFdbkSelParamIndir_ParameterLinkIDChange(object sender, RADrvWizardControls.ParameterValueEventArgs e)
		{
			if (m_pidOldAuxVelFdbkkLinked != P5AuxVelFdbkSelParamIndir.ParameterLinkID)
			{
				myparent.RemoveEncoderPage(P5AuxVelFdbkSelParamIndir.ParameterID,m_pidOldAuxVelFdbkkLinked);
				m_pidOldAuxVelFdbkkLinked = P5AuxVelFdbkSelParamIndir.ParameterLinkID;
				myparent.AddEncoderPage(P5AuxVelFdbkSelParamIndir.ParameterID,P5AuxVelFdbkSelParamIndir.ParameterLinkID,this);
			}
		}
        #endregion Aux Vel Fdbk


        #region Actual Vel Feedback
        /// <summary>
        /// Starts polling PID_ActualVal if the device has it. On first use it creates the
        /// acquisition object with LostCommEvent, adds the ID and seeds the cached value from a
        /// direct read so the box is not blank until the first update. It then starts at 501 with
        /// high priority when online. It returns the started flag, which stays true from an earlier
        /// start until StopActualValUpdate clears it.
        /// </summary>
        public bool StartActualValUpdate()
        {
            bool bExists = false;
            DeviceAccessObj.GetDoesParameterExists(PID_ActualVal, out bExists);
            if (bExists == true)
            {
                List<ParameterID> pids = new List<ParameterID>();
                pids.Add(PID_ActualVal);


                if (m_AcqUpdate == null)
                {
                    m_AcqUpdate = DeviceAccessObj.GetNewAcquisitionUpdate(LostCommEvent);
                    m_AcqUpdate.ParametersUpdate += new Parameters_ValIDEventHandler(m_AcqUpdate_ParametersUpdate);
                }

                // The ID is added on every call; the object is reused when it already exists.
                m_AcqUpdate.Parameters.AddUpdate(pids);


                if (m_bIsOnline == true)
                    m_UpdatePriority = UpdatePriority.HMI_HighPriority_Update;
                else
                    m_UpdatePriority = UpdatePriority.HMI_FirmwareUpdate;


                string strValue = "";
                DeviceAccessObj.GetParameterEngineerValueString(PID_ActualVal, out strValue);
                CachedParameter cp = Wizard.GetCachedParameter(P6ActualValueTB.ParameterID);
                cp.SetValue(strValue);

                m_AcqUpdate.Parameters.StartUpdates(501, m_UpdatePriority);
                m_bActualValUpdateStarted = true;
            }

            return m_bActualValUpdateStarted;
        }


        /// <summary>
        /// Stops updates only if the object holds any IDs. It then removes the actual-value ID,
        /// unsubscribes and disposes, so no update arrives on a disposed object. The flag is
        /// cleared even when no object existed.
        /// </summary>
        public void StopActualValUpdate()
        {
            if (m_AcqUpdate != null)
            {
                List<ParameterID> pids = new List<ParameterID>();
                m_AcqUpdate.Parameters.GetUpdate(out pids);
                if (pids.Count >= 1)
                {
                    m_AcqUpdate.Parameters.StopUpdates();
                }


                if (PID_ActualVal != null)
                {
                    List<ParameterID> removePIDs = new List<ParameterID>();
                    removePIDs.Add(PID_ActualVal);

                    m_AcqUpdate.Parameters.RemoveUpdate(removePIDs);
                }

                m_AcqUpdate.ParametersUpdate -= new Parameters_ValIDEventHandler(m_AcqUpdate_ParametersUpdate);
                m_AcqUpdate.Dispose();
                m_AcqUpdate = null;
            }
            m_bActualValUpdateStarted = false;
        }


        /// <summary>
        /// With no actual-value ID, it only counts the update and resets the loss streak. Otherwise
        /// it copies the matching engineering value into the textbox's cached parameter. IDs are
        /// matched by hash code.
        /// </summary>
        private void m_AcqUpdate_ParametersUpdate(object sender, Parameters_ValIDEventArgs e)
        {
            if (PID_ActualVal == null)
            {
                m_totalUpdates++;
                m_commLossSinceLastGood = 0;
                return;
            }
            else
            {
                foreach (ParameterValue_ID myPID_VID in e.ParameterInfo)//These are asynchronous returns
                {
                    if (PID_ActualVal.GetHashCode() == myPID_VID.ParameterID.GetHashCode())
                    {
                        CachedParameter cp = Wizard.GetCachedParameter(P6ActualValueTB.ParameterID);
                        cp.SetValue(myPID_VID.EngineeringValue);
                        cp.RefreshValue();
                        m_totalUpdates++;
                        m_commLossSinceLastGood = 0;
                        break;
                    }
                }
            }

            // The first update received at high priority switches polling to HMI_FirmwareUpdate at
            // m_UpdateMS; later updates find the lower priority and skip this.
            if (m_UpdatePriority == UpdatePriority.HMI_HighPriority_Update)
            {
                m_AcqUpdate.Parameters.StopUpdates();


                m_UpdatePriority = UpdatePriority.HMI_FirmwareUpdate;

                m_AcqUpdate.Parameters.StartUpdates(m_UpdateMS, m_UpdatePriority);
            }
        }


        /// <summary>
        /// Only counts and traces. A loss bumps the total, the streak and the loss count. A regain
        /// bumps the total and is logged before the streak is reset, so the trace shows how long
        /// the streak was.
        /// </summary>
        void LostCommEvent(object sender, RADrvAPI.CommLostEventArgs e)
        {
            string strDebug = "port = " + e.PortNumber;
            if (PID_ActualVal != null)
            {
                strDebug = "ParamID = " + PID_ActualVal.ToString();
            }

            if (e.CommLossType == RADrvAPI.CommLostTypes.CommLost)
            {
                m_totalUpdates++;
                m_commLossSinceLastGood++;
                m_commLossTotal++;
                Trace.WriteLine("Comm Loss in ParameterIndirectsLinkedTextBox, " + strDebug + ", CommLosEventArgs = " + e.CommLossType + ", " + m_totalUpdates.ToString() + ", " + m_commLossTotal.ToString() + ", " + m_commLossSinceLastGood.ToString());
            }
            else
            {
                m_totalUpdates++;
                Trace.WriteLine("Comm Regained in ParameterIndirectsLinkedTextBox, " + strDebug + ", CommLosEventArgs = " + e.CommLossType + ", " + m_totalUpdates.ToString() + ", " + m_commLossTotal.ToString() + ", " + m_commLossSinceLastGood.ToString());
                m_commLossSinceLastGood = 0;
            }
        }
        #endregion Actual Vel Feedback
    }
}
