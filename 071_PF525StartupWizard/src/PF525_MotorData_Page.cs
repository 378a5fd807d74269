/*
 * Builds a drive startup wizard page that shows motor nameplate data, with each edit box tied to
 * one drive parameter number. The designer code creates labels, the title and ParameterDescUnits
 * containers that each hold one ParameterTextBox, then places them from localized resources. The
 * constructor that takes the parent wizard copies the parent form's port number into seven of the
 * boxes. On load the page sets label tooltips from cached parameter names, hides the power row
 * when its descriptor marks it hidden, and clears Dirty. Editing the overload current or nameplate
 * volts box clears that box's shown message.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using RADrvWizardControls;
using RADrvAPI;

namespace PF525StartupWizard
{
	public class PF525_MotorData_Page : WizardPage
	{
		/// <summary>
		/// The setter moves the TextChanged subscription to whichever box is assigned. Detaching
		/// from the old box first means a replaced box no longer clears messages, and the null
		/// checks let the property be set to or from null.
		/// </summary>
		protected virtual ParameterTextBox txtMotorOLCurrent
		{
		    get => _txtMotorOLCurrent;

		    set
		    {
		        // A delegate made from the same method on the same instance compares equal, so the
		        // later -= removes the subscription that an earlier += added.
		        EventHandler value1 = UnsetInfoDueToTextChanged;
		        if (_txtMotorOLCurrent != null)
		        {
		            _txtMotorOLCurrent.TextChanged -= value1;
		        }
		        _txtMotorOLCurrent = value;
		        if (_txtMotorOLCurrent != null)
		        {
		            _txtMotorOLCurrent.TextChanged += value1;
		        }
		    }
		}

		/// <summary>
		/// Wired the same way as the overload current box; the other boxes have plain setters, so
		/// editing them leaves any shown message in place.
		/// </summary>
		protected virtual ParameterTextBox txtMotorNPVolts
		{
		    get => _txtMotorNPVolts;

		    set
		    {
		        EventHandler value1 = UnsetInfoDueToTextChanged;
		        if (_txtMotorNPVolts != null)
		        {
		            _txtMotorNPVolts.TextChanged -= value1;
		        }
		        _txtMotorNPVolts = value;
		        if (_txtMotorNPVolts != null)
		        {
		            _txtMotorNPVolts.TextChanged += value1;
		        }
		    }
		}

		protected virtual ParameterTextBox txtMotorNPHertz
		{
		    get => _txtMotorNPHertz;

		    set => _txtMotorNPHertz = value;
		}

		protected virtual Label lblMotorOLCurrent
		{
		    get => _lblMotorOLCurrent;

		    set => _lblMotorOLCurrent = value;
		}

		protected virtual Label lblMotorNPVolts
		{
		    get => _lblMotorNPVolts;

		    set => _lblMotorNPVolts = value;
		}

		protected virtual Label lblMotorNPHertz
		{
		    get => _lblMotorNPHertz;

		    set => _lblMotorNPHertz = value;
		}

		protected virtual Label lblMotorNPFLA
		{
		    get => _lblMotorNPFLA;

		    set => _lblMotorNPFLA = value;
		}

		protected virtual ParameterTextBox txtMotorNPFLA
		{
		    get => _txtMotorNPFLA;

		    set => _txtMotorNPFLA = value;
		}

		internal virtual ParameterDescUnits pduMotorOLCurrent
		{
		    get => _pduMotorOLCurrent;

		    set => _pduMotorOLCurrent = value;
		}

		internal virtual ParameterDescUnits pduMotorNPVolts
		{
		    get => _pduMotorNPVolts;

		    set => _pduMotorNPVolts = value;
		}

		internal virtual ParameterDescUnits pduMotorNPHertz
		{
		    get => _pduMotorNPHertz;

		    set => _pduMotorNPHertz = value;
		}

		internal virtual ParameterDescUnits pduMotorNPFLA
		{
		    get => _pduMotorNPFLA;

		    set => _pduMotorNPFLA = value;
		}

		internal virtual ParameterDescUnits pduMotorNPPoles
		{
		    get => _pduMotorNPPoles;

		    set => _pduMotorNPPoles = value;
		}

		protected virtual ParameterTextBox txtMotorNPPoles
		{
		    get => _txtMotorNPPoles;

		    set => _txtMotorNPPoles = value;
		}

		protected virtual Label lblMotorNPPoles
		{
		    get => _lblMotorNPPoles;

		    set => _lblMotorNPPoles = value;
		}

		internal virtual ParameterDescUnits ParameterDescUnits6
		{
		    get => _ParameterDescUnits6;

		    set => _ParameterDescUnits6 = value;
		}

		protected virtual ParameterTextBox ParameterTextBox2
		{
		    get => _ParameterTextBox2;

		    set => _ParameterTextBox2 = value;
		}

		protected virtual Label Label2
		{
		    get => _Label2;

		    set => _Label2 = value;
		}

		internal virtual ParameterDescUnits ParameterDescUnits7
		{
		    get => _ParameterDescUnits7;

		    set => _ParameterDescUnits7 = value;
		}

		protected virtual ParameterTextBox ParameterTextBox3
		{
		    get => _ParameterTextBox3;

		    set => _ParameterTextBox3 = value;
		}

		protected virtual Label Label3
		{
		    get => _Label3;

		    set => _Label3 = value;
		}

		internal virtual ParameterDescUnits pduMotorNPRPM
		{
		    get => _pduMotorNPRPM;

		    set => _pduMotorNPRPM = value;
		}

		protected virtual ParameterTextBox txtMotorNPRPM
		{
		    get => _txtMotorNPRPM;

		    set => _txtMotorNPRPM = value;
		}

		protected virtual Label lblMotorNPRPM
		{
		    get => _lblMotorNPRPM;

		    set => _lblMotorNPRPM = value;
		}

		internal virtual ParameterDescUnits pduMotorNPPower
		{
		    get => _pduMotorNPPower;

		    set => _pduMotorNPPower = value;
		}

		protected virtual ParameterTextBox txtMotorNPPower
		{
		    get => _txtMotorNPPower;

		    set => _txtMotorNPPower = value;
		}

		protected virtual Label lblMotorNPPower
		{
		    get => _lblMotorNPPower;

		    set => _lblMotorNPPower = value;
		}

		protected virtual Label titleLabel
		{
		    get => _titleLabel;

		    set => _titleLabel = value;
		}

		/// <summary>
		/// Only builds the controls, so every box keeps the port 0 that the designer code assigns.
		/// </summary>
		public PF525_MotorData_Page()
		{
			InitializeComponent();
		}

		
		//UserControl overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			// Child components are disposed only on an explicit Dispose, not during finalization.
			if (disposing)
			{
				if (!(components == null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		//Required by the Windows Form Designer
		private IContainer components;

        /// <summary>
        /// Assigns each box through its property, so the two wired boxes get their TextChanged
        /// handler here. Each box gets a ParameterID of port 0, its parameter number and integer
        /// type, plus a matching ParameterNumber. Layout stays suspended until every control is
        /// configured and added.
        /// </summary>
        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PF525_MotorData_Page));
            this.txtMotorOLCurrent = new RADrvWizardControls.ParameterTextBox();
            this.txtMotorNPVolts = new RADrvWizardControls.ParameterTextBox();
            this.txtMotorNPHertz = new RADrvWizardControls.ParameterTextBox();
            this.lblMotorOLCurrent = new System.Windows.Forms.Label();
            this.lblMotorNPVolts = new System.Windows.Forms.Label();
            this.lblMotorNPHertz = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.lblMotorNPFLA = new System.Windows.Forms.Label();
            this.txtMotorNPFLA = new RADrvWizardControls.ParameterTextBox();
            this.pduMotorOLCurrent = new RADrvWizardControls.ParameterDescUnits();
            this.pduMotorNPVolts = new RADrvWizardControls.ParameterDescUnits();
            this.pduMotorNPHertz = new RADrvWizardControls.ParameterDescUnits();
            this.pduMotorNPFLA = new RADrvWizardControls.ParameterDescUnits();
            this.pduMotorNPPoles = new RADrvWizardControls.ParameterDescUnits();
            this.txtMotorNPPoles = new RADrvWizardControls.ParameterTextBox();
            this.lblMotorNPPoles = new System.Windows.Forms.Label();
            this.ParameterDescUnits6 = new RADrvWizardControls.ParameterDescUnits();
            this.ParameterTextBox2 = new RADrvWizardControls.ParameterTextBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.ParameterDescUnits7 = new RADrvWizardControls.ParameterDescUnits();
            this.ParameterTextBox3 = new RADrvWizardControls.ParameterTextBox();
            this.Label3 = new System.Windows.Forms.Label();
            this.pduMotorNPRPM = new RADrvWizardControls.ParameterDescUnits();
            this.txtMotorNPRPM = new RADrvWizardControls.ParameterTextBox();
            this.lblMotorNPRPM = new System.Windows.Forms.Label();
            this.pduMotorNPPower = new RADrvWizardControls.ParameterDescUnits();
            this.txtMotorNPPower = new RADrvWizardControls.ParameterTextBox();
            this.lblMotorNPPower = new System.Windows.Forms.Label();
            this.pduMotorOLCurrent.SuspendLayout();
            this.pduMotorNPVolts.SuspendLayout();
            this.pduMotorNPHertz.SuspendLayout();
            this.pduMotorNPFLA.SuspendLayout();
            this.pduMotorNPPoles.SuspendLayout();
            this.ParameterDescUnits6.SuspendLayout();
            this.ParameterDescUnits7.SuspendLayout();
            this.pduMotorNPRPM.SuspendLayout();
            this.pduMotorNPPower.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtMotorOLCurrent
            // 
            this.txtMotorOLCurrent.KeepFocusWhenInvalid = false;
            resources.ApplyResources(this.txtMotorOLCurrent, "txtMotorOLCurrent");
            this.txtMotorOLCurrent.Name = "txtMotorOLCurrent";
            this.txtMotorOLCurrent.OverrideParameterBounds = false;
            this.txtMotorOLCurrent.ParameterID = new RADrvAPI.ParameterID(0, 33, RADrvAPI.ParameterType.Integer);
            this.txtMotorOLCurrent.ParameterNumber = 33;
            this.txtMotorOLCurrent.PortNumber = 0;
            this.txtMotorOLCurrent.UserEngMaxValue = "0";
            this.txtMotorOLCurrent.UserEngMinValue = "0";
            this.txtMotorOLCurrent.UserInternalMaxValue = 0;
            this.txtMotorOLCurrent.UserInternalMinValue = 0;
            // 
            // txtMotorNPVolts
            // 
            this.txtMotorNPVolts.KeepFocusWhenInvalid = false;
            resources.ApplyResources(this.txtMotorNPVolts, "txtMotorNPVolts");
            this.txtMotorNPVolts.Name = "txtMotorNPVolts";
            this.txtMotorNPVolts.OverrideParameterBounds = false;
            this.txtMotorNPVolts.ParameterID = new RADrvAPI.ParameterID(0, 31, RADrvAPI.ParameterType.Integer);
            this.txtMotorNPVolts.ParameterNumber = 31;
            this.txtMotorNPVolts.PortNumber = 0;
            this.txtMotorNPVolts.UserEngMaxValue = "0";
            this.txtMotorNPVolts.UserEngMinValue = "0";
            this.txtMotorNPVolts.UserInternalMaxValue = 0;
            this.txtMotorNPVolts.UserInternalMinValue = 0;
            // 
            // txtMotorNPHertz
            // 
            this.txtMotorNPHertz.KeepFocusWhenInvalid = false;
            resources.ApplyResources(this.txtMotorNPHertz, "txtMotorNPHertz");
            this.txtMotorNPHertz.Name = "txtMotorNPHertz";
            this.txtMotorNPHertz.OverrideParameterBounds = false;
            this.txtMotorNPHertz.ParameterID = new RADrvAPI.ParameterID(0, 32, RADrvAPI.ParameterType.Integer);
            this.txtMotorNPHertz.ParameterNumber = 32;
            this.txtMotorNPHertz.PortNumber = 0;
            this.txtMotorNPHertz.UserEngMaxValue = "0";
            this.txtMotorNPHertz.UserEngMinValue = "0";
            this.txtMotorNPHertz.UserInternalMaxValue = 0;
            this.txtMotorNPHertz.UserInternalMinValue = 0;
            // 
            // lblMotorOLCurrent
            // 
            resources.ApplyResources(this.lblMotorOLCurrent, "lblMotorOLCurrent");
            this.lblMotorOLCurrent.Name = "lblMotorOLCurrent";
            // 
            // lblMotorNPVolts
            // 
            resources.ApplyResources(this.lblMotorNPVolts, "lblMotorNPVolts");
            this.lblMotorNPVolts.Name = "lblMotorNPVolts";
            // 
            // lblMotorNPHertz
            // 
            resources.ApplyResources(this.lblMotorNPHertz, "lblMotorNPHertz");
            this.lblMotorNPHertz.Name = "lblMotorNPHertz";
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.Name = "titleLabel";
            // 
            // lblMotorNPFLA
            // 
            resources.ApplyResources(this.lblMotorNPFLA, "lblMotorNPFLA");
            this.lblMotorNPFLA.Name = "lblMotorNPFLA";
            // 
            // txtMotorNPFLA
            // 
            this.txtMotorNPFLA.KeepFocusWhenInvalid = false;
            resources.ApplyResources(this.txtMotorNPFLA, "txtMotorNPFLA");
            this.txtMotorNPFLA.Name = "txtMotorNPFLA";
            this.txtMotorNPFLA.OverrideParameterBounds = false;
            this.txtMotorNPFLA.ParameterID = new RADrvAPI.ParameterID(0, 34, RADrvAPI.ParameterType.Integer);
            this.txtMotorNPFLA.ParameterNumber = 34;
            this.txtMotorNPFLA.PortNumber = 0;
            this.txtMotorNPFLA.UserEngMaxValue = "0";
            this.txtMotorNPFLA.UserEngMinValue = "0";
            this.txtMotorNPFLA.UserInternalMaxValue = 0;
            this.txtMotorNPFLA.UserInternalMinValue = 0;
            // 
            // pduMotorOLCurrent
            // 
            this.pduMotorOLCurrent.Controls.Add(this.txtMotorOLCurrent);
            resources.ApplyResources(this.pduMotorOLCurrent, "pduMotorOLCurrent");
            this.pduMotorOLCurrent.Name = "pduMotorOLCurrent";
            // 
            // pduMotorNPVolts
            // 
            this.pduMotorNPVolts.Controls.Add(this.txtMotorNPVolts);
            resources.ApplyResources(this.pduMotorNPVolts, "pduMotorNPVolts");
            this.pduMotorNPVolts.Name = "pduMotorNPVolts";
            // 
            // pduMotorNPHertz
            // 
            this.pduMotorNPHertz.Controls.Add(this.txtMotorNPHertz);
            resources.ApplyResources(this.pduMotorNPHertz, "pduMotorNPHertz");
            this.pduMotorNPHertz.Name = "pduMotorNPHertz";
            // 
            // pduMotorNPFLA
            // 
            this.pduMotorNPFLA.Controls.Add(this.txtMotorNPFLA);
            resources.ApplyResources(this.pduMotorNPFLA, "pduMotorNPFLA");
            this.pduMotorNPFLA.Name = "pduMotorNPFLA";
            // 
            // pduMotorNPPoles
            // 
            this.pduMotorNPPoles.Controls.Add(this.txtMotorNPPoles);
            resources.ApplyResources(this.pduMotorNPPoles, "pduMotorNPPoles");
            this.pduMotorNPPoles.Name = "pduMotorNPPoles";
            // 
            // txtMotorNPPoles
            // 
            this.txtMotorNPPoles.KeepFocusWhenInvalid = false;
            resources.ApplyResources(this.txtMotorNPPoles, "txtMotorNPPoles");
            this.txtMotorNPPoles.Name = "txtMotorNPPoles";
            this.txtMotorNPPoles.OverrideParameterBounds = false;
            this.txtMotorNPPoles.ParameterID = new RADrvAPI.ParameterID(0, 35, RADrvAPI.ParameterType.Integer);
            this.txtMotorNPPoles.ParameterNumber = 35;
            this.txtMotorNPPoles.PortNumber = 0;
            this.txtMotorNPPoles.UserEngMaxValue = "0";
            this.txtMotorNPPoles.UserEngMinValue = "0";
            this.txtMotorNPPoles.UserInternalMaxValue = 0;
            this.txtMotorNPPoles.UserInternalMinValue = 0;
            // 
            // lblMotorNPPoles
            // 
            resources.ApplyResources(this.lblMotorNPPoles, "lblMotorNPPoles");
            this.lblMotorNPPoles.Name = "lblMotorNPPoles";
            // 
            // ParameterDescUnits6
            // 
            this.ParameterDescUnits6.Controls.Add(this.ParameterTextBox2);
            resources.ApplyResources(this.ParameterDescUnits6, "ParameterDescUnits6");
            this.ParameterDescUnits6.Name = "ParameterDescUnits6";
            // 
            // ParameterTextBox2
            // 
            this.ParameterTextBox2.KeepFocusWhenInvalid = false;
            resources.ApplyResources(this.ParameterTextBox2, "ParameterTextBox2");
            this.ParameterTextBox2.Name = "ParameterTextBox2";
            this.ParameterTextBox2.OverrideParameterBounds = false;
            this.ParameterTextBox2.ParameterID = new RADrvAPI.ParameterID(0, 126, RADrvAPI.ParameterType.Integer);
            this.ParameterTextBox2.ParameterNumber = 126;
            this.ParameterTextBox2.PortNumber = 0;
            this.ParameterTextBox2.UserEngMaxValue = "0";
            this.ParameterTextBox2.UserEngMinValue = "0";
            this.ParameterTextBox2.UserInternalMaxValue = 0;
            this.ParameterTextBox2.UserInternalMinValue = 0;
            // 
            // Label2
            // 
            resources.ApplyResources(this.Label2, "Label2");
            this.Label2.Name = "Label2";
            // 
            // ParameterDescUnits7
            // 
            this.ParameterDescUnits7.Controls.Add(this.ParameterTextBox3);
            resources.ApplyResources(this.ParameterDescUnits7, "ParameterDescUnits7");
            this.ParameterDescUnits7.Name = "ParameterDescUnits7";
            // 
            // ParameterTextBox3
            // 
            this.ParameterTextBox3.KeepFocusWhenInvalid = false;
            resources.ApplyResources(this.ParameterTextBox3, "ParameterTextBox3");
            this.ParameterTextBox3.Name = "ParameterTextBox3";
            this.ParameterTextBox3.OverrideParameterBounds = false;
            this.ParameterTextBox3.ParameterID = new RADrvAPI.ParameterID(0, 126, RADrvAPI.ParameterType.Integer);
            this.ParameterTextBox3.ParameterNumber = 126;
            this.ParameterTextBox3.PortNumber = 0;
            this.ParameterTextBox3.UserEngMaxValue = "0";
            this.ParameterTextBox3.UserEngMinValue = "0";
            this.ParameterTextBox3.UserInternalMaxValue = 0;
            this.ParameterTextBox3.UserInternalMinValue = 0;
            // 
            // Label3
            // 
            resources.ApplyResources(this.Label3, "Label3");
            this.Label3.Name = "Label3";
            // 
            // pduMotorNPRPM
            // 
            this.pduMotorNPRPM.Controls.Add(this.txtMotorNPRPM);
            resources.ApplyResources(this.pduMotorNPRPM, "pduMotorNPRPM");
            this.pduMotorNPRPM.Name = "pduMotorNPRPM";
            // 
            // txtMotorNPRPM
            // 
            this.txtMotorNPRPM.KeepFocusWhenInvalid = false;
            resources.ApplyResources(this.txtMotorNPRPM, "txtMotorNPRPM");
            this.txtMotorNPRPM.Name = "txtMotorNPRPM";
            this.txtMotorNPRPM.OverrideParameterBounds = false;
            this.txtMotorNPRPM.ParameterID = new RADrvAPI.ParameterID(0, 36, RADrvAPI.ParameterType.Integer);
            this.txtMotorNPRPM.ParameterNumber = 36;
            this.txtMotorNPRPM.PortNumber = 0;
            this.txtMotorNPRPM.UserEngMaxValue = "0";
            this.txtMotorNPRPM.UserEngMinValue = "0";
            this.txtMotorNPRPM.UserInternalMaxValue = 0;
            this.txtMotorNPRPM.UserInternalMinValue = 0;
            // 
            // lblMotorNPRPM
            // 
            resources.ApplyResources(this.lblMotorNPRPM, "lblMotorNPRPM");
            this.lblMotorNPRPM.Name = "lblMotorNPRPM";
            // 
            // pduMotorNPPower
            // 
            this.pduMotorNPPower.Controls.Add(this.txtMotorNPPower);
            resources.ApplyResources(this.pduMotorNPPower, "pduMotorNPPower");
            this.pduMotorNPPower.Name = "pduMotorNPPower";
            // 
            // txtMotorNPPower
            // 
            this.txtMotorNPPower.KeepFocusWhenInvalid = false;
            resources.ApplyResources(this.txtMotorNPPower, "txtMotorNPPower");
            this.txtMotorNPPower.Name = "txtMotorNPPower";
            this.txtMotorNPPower.OverrideParameterBounds = false;
            this.txtMotorNPPower.ParameterID = new RADrvAPI.ParameterID(0, 37, RADrvAPI.ParameterType.Integer);
            this.txtMotorNPPower.ParameterNumber = 37;
            this.txtMotorNPPower.PortNumber = 0;
            this.txtMotorNPPower.UserEngMaxValue = "0";
            this.txtMotorNPPower.UserEngMinValue = "0";
            this.txtMotorNPPower.UserInternalMaxValue = 0;
            this.txtMotorNPPower.UserInternalMinValue = 0;
            // 
            // lblMotorNPPower
            // 
            resources.ApplyResources(this.lblMotorNPPower, "lblMotorNPPower");
            this.lblMotorNPPower.Name = "lblMotorNPPower";
            // 
            // PF525_MotorData_Page
            // 
            this.Controls.Add(this.pduMotorNPPower);
            this.Controls.Add(this.lblMotorNPPower);
            this.Controls.Add(this.pduMotorNPRPM);
            this.Controls.Add(this.lblMotorNPRPM);
            this.Controls.Add(this.pduMotorNPPoles);
            this.Controls.Add(this.lblMotorNPPoles);
            this.Controls.Add(this.pduMotorNPFLA);
            this.Controls.Add(this.pduMotorNPHertz);
            this.Controls.Add(this.pduMotorNPVolts);
            this.Controls.Add(this.pduMotorOLCurrent);
            this.Controls.Add(this.lblMotorNPFLA);
            this.Controls.Add(this.lblMotorNPHertz);
            this.Controls.Add(this.lblMotorNPVolts);
            this.Controls.Add(this.lblMotorOLCurrent);
            this.Controls.Add(this.titleLabel);
            this.Name = "PF525_MotorData_Page";
            resources.ApplyResources(this, "$this");
            this.pduMotorOLCurrent.ResumeLayout(false);
            this.pduMotorOLCurrent.PerformLayout();
            this.pduMotorNPVolts.ResumeLayout(false);
            this.pduMotorNPVolts.PerformLayout();
            this.pduMotorNPHertz.ResumeLayout(false);
            this.pduMotorNPHertz.PerformLayout();
            this.pduMotorNPFLA.ResumeLayout(false);
            this.pduMotorNPFLA.PerformLayout();
            this.pduMotorNPPoles.ResumeLayout(false);
            this.pduMotorNPPoles.PerformLayout();
            this.ParameterDescUnits6.ResumeLayout(false);
            this.ParameterDescUnits6.PerformLayout();
            this.ParameterDescUnits7.ResumeLayout(false);
            this.ParameterDescUnits7.PerformLayout();
            this.pduMotorNPRPM.ResumeLayout(false);
            this.pduMotorNPRPM.PerformLayout();
            this.pduMotorNPPower.ResumeLayout(false);
            this.pduMotorNPPower.PerformLayout();
            this.ResumeLayout(false);

        }

        #region Private Instance Fields

		/// <summary>
		/// Backing fields for the control properties above.
		/// </summary>
		private ParameterTextBox _txtMotorOLCurrent;
		private ParameterTextBox _txtMotorNPVolts;
		private ParameterTextBox _txtMotorNPHertz;
		private Label _lblMotorOLCurrent;
		private Label _lblMotorNPVolts;
		private Label _lblMotorNPHertz;
		private Label _lblMotorNPFLA;
		private ParameterTextBox _txtMotorNPFLA;
		private ParameterDescUnits _pduMotorOLCurrent;
		private ParameterDescUnits _pduMotorNPVolts;
		private ParameterDescUnits _pduMotorNPHertz;
		private ParameterDescUnits _pduMotorNPFLA;
		private ParameterDescUnits _pduMotorNPPoles;
		private ParameterTextBox _txtMotorNPPoles;
		private Label _lblMotorNPPoles;
		private ParameterDescUnits _ParameterDescUnits6;
		private ParameterTextBox _ParameterTextBox2;
		private Label _Label2;
		private ParameterDescUnits _ParameterDescUnits7;
		private ParameterTextBox _ParameterTextBox3;
		private Label _Label3;
		private ParameterDescUnits _pduMotorNPRPM;
		private ParameterTextBox _txtMotorNPRPM;
		private Label _lblMotorNPRPM;
		private ParameterDescUnits _pduMotorNPPower;
		private ParameterTextBox _txtMotorNPPower;
		private Label _lblMotorNPPower;
		private Label _titleLabel;

		#endregion

		#region Public Constructors

		/// <summary>
		/// Use this constructor at run time; the parameterless one leaves the boxes on port 0.
		/// </summary>
		public PF525_MotorData_Page(TreeWizardForm parent)
		{
			InitializeComponent();
			// The parent must be a RADrvAPIForm, otherwise the cast throws InvalidCastException.
			portNumber = ((RADrvAPIForm) parent).PortNumber;
			// Replaces the designer's port 0 so each box works with parameters on the parent's
			// port.
			txtMotorOLCurrent.PortNumber = portNumber;
			txtMotorNPVolts.PortNumber = portNumber;
			txtMotorNPHertz.PortNumber = portNumber;
			txtMotorNPFLA.PortNumber = portNumber;
			txtMotorNPPoles.PortNumber = portNumber;
			txtMotorNPRPM.PortNumber = portNumber;
			txtMotorNPPower.PortNumber = portNumber;
		}

		#endregion

		#region Event Handling Code

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			// Stops before any wizard lookups when the page is hosted in the designer.
			if (DesignMode)
			{
				return;
			}
            // Tooltip text takes the form "[P31 - name]", where the name comes from the cached
            // parameter info for this port.
            Wizard.WizardToolTip.SetToolTip(lblMotorNPVolts, "[P31 - " + Wizard.GetCachedParameter(portNumber, 31).pi.strName + "]");
            Wizard.WizardToolTip.SetToolTip(lblMotorNPHertz, "[P32 - " + Wizard.GetCachedParameter(portNumber, 32).pi.strName + "]");
            Wizard.WizardToolTip.SetToolTip(lblMotorOLCurrent, "[P33 - " + Wizard.GetCachedParameter(portNumber, 33).pi.strName + "]");
            Wizard.WizardToolTip.SetToolTip(lblMotorNPFLA, "[P34 - " + Wizard.GetCachedParameter(portNumber, 34).pi.strName + "]");
            Wizard.WizardToolTip.SetToolTip(lblMotorNPPoles, "[P35 - " + Wizard.GetCachedParameter(portNumber, 35).pi.strName + "]");
            Wizard.WizardToolTip.SetToolTip(lblMotorNPRPM, "[P36 - " + Wizard.GetCachedParameter(portNumber, 36).pi.strName + "]");
            Wizard.WizardToolTip.SetToolTip(lblMotorNPPower, "[P37 - " + Wizard.GetCachedParameter(portNumber, 37).pi.strName + "]");
			// Uses the ParameterID overload of the cache lookup. When the power parameter is
			// flagged hidden, the container holding the box and its label are both hidden, and the
			// container is also disabled so the box takes no input.
			if (Wizard.GetCachedParameter(txtMotorNPPower.ParameterID).DescriptorAttributes.bParameterHiddenType)
			{
				pduMotorNPPower.Enabled = false;
				pduMotorNPPower.Visible = false;
				lblMotorNPPower.Visible = false;
			}
			// Cleared last, so setting up the page on load does not leave it marked as changed.
			Dirty = false;
		}

		#endregion

		#region Utility Routines

		//This event is raised when the Text is changed on the page. The
		//clears the message associated with the latest Verify.

		private void UnsetInfoDueToTextChanged(object sender, EventArgs e)
		{
            // An empty message clears whatever message is shown for the box that raised the event.
            Wizard.WizardInfoProvider.SetError((Control) sender, "");
		}
		
		// create eng value from internal value multiplied by passed value
		protected string MultInternaltoEng(int Parameter, double MultFactor)
		{
			int nValue;
			string sValue = "";
			// Reads the cached internal value, scales it and rounds to the nearest integer, with
			// halves going to even. For example, 460 × 0.5 gives 230, and 5 × 0.5 = 2.5 rounds to
			// 2. The checked cast throws OverflowException when the product falls outside the int
			// range.
			nValue = checked((int) Math.Round((Wizard.GetCachedParameter(portNumber, Parameter).pi.nValue*MultFactor)));
			// Converts the scaled internal value into the parameter's engineering-unit text for
			// this port, which the method then returns.
			DeviceAccessObj.ConvertParameterInternalValueToEngineer(portNumber, Parameter,nValue,out sValue);
			return sValue;
		}
		#endregion
	}
}
