using System;
using System.ComponentModel;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.ParameterEditor.DpiParameterEditor.Properties;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
   /// <summary>
   /// User control that is used to edit the Scaled Value of a DPI Parameter Item.
   /// </summary>
   public class DpiParameterScaledNumber : UserControl, IDpiParamEdit
   {
      /// <summary>
      /// Re-entrancy guard. Writing textBoxScaledValue.Text raises TextChanged. Without the guard,
      /// each displayed value would be parsed back and reported as a user edit.
      /// </summary>
      private enum CurrentTask {
         None = 0,
         UpdatingValue = 1,
         UpdatingText = 2
      }
      private CurrentTask m_currentTask;

      private DpiParameterData m_value;
      private IDpiBasicParameterItem m_item;
      private IContainer components;
      public Label labelUnit;
      public TextBox textBoxScaledValue;
      private Label labelScaledValue;
      private TableLayoutPanel tableLayoutPanel1;

      /// <summary>
      /// Event that triggers when the user changes the value in the control.
      /// </summary>
      public event EventHandler<ResponseMessage<DpiParameterData>> UserChangedValue;

      /// <summary>
      /// Gets the HelpContext property value for this UserControl.
      /// </summary>
      public String HelpContext
      {
         get { return "EditValueParameter"; }
      }

      /// <summary>
      /// Default constructor
      /// </summary>
      public DpiParameterScaledNumber()
      {
         InitializeComponent();
         this.ErrorForCurrentValue = ResultInfo.GetSuccessResult();
      }
		
      /// <summary>
      /// Gets or sets a read-only state on the control.
      /// </summary>      
      public Boolean IsReadOnly
      {
         get { return !this.textBoxScaledValue.Enabled; }
         // Unlike the internal-value editor, this does not force Command parameters to read-only.
         set { this.textBoxScaledValue.Enabled = (!value); }
      }

      /// <summary>
      /// Gets a result that indicates whether the value currently in the editor control is valid.
      /// </summary>      
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public ResultInfo ErrorForCurrentValue
      {
         get; private set;
      }

      /// <summary>
      /// Gets or sets the value represented in the editor control.
      /// </summary>      
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public DpiParameterData Value
      {
         get { return m_value; }
         set
         {
            m_value = value;

            if (this.DesignMode) 
               return;

            this.UpdateTextForValueChange();
         }
      }

      /// <summary>
      /// Gets or sets the parameter item of which is represented in the editor.
      /// </summary>      
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public IDpiBasicParameterItem Item
      {
         get { return m_item; }
         set 
         { 
            m_item = value;
            // Item must not be null here. The unit label is read from Units once, when Item is
            // set. Set Item before Value or any typing, because both update paths dereference
            // m_item.
            this.labelUnit.Text = value.Units.LastRead.Value_Data;
         }
      }

      private void textBoxScaledValue_TextChanged(object sender, EventArgs e)
      {
         if (this.DesignMode)
            return;

         this.UpdateValueForTextChange();
      }

      private void UpdateValueForTextChange()
      {
         lock (this)
         {
            if (m_currentTask != CurrentTask.None)
               return;

            m_currentTask = CurrentTask.UpdatingValue;
         }

         ResponseMessage<DpiParameterData> Message = new ResponseMessage<DpiParameterData>(m_value, DateTime.MinValue);

         DpiParameterData Data = null;

         try
         {
            ResultInfo InfoResult;
            KindredData<DpiParameterData> MaybeData;
            // Scaled text goes through the item's own parser; on failure Data stays null.
            InfoResult = m_item.ScaledValue.TryParse(textBoxScaledValue.Text, out MaybeData);
            if (InfoResult.IsSuccess) Data = MaybeData.Value_Data;
            if (InfoResult.IsSuccess)
            {
               // Validate's response data replaces the parsed value, so listeners see the
               // validated form.
               Message = m_item.ScaledValue.Validate(Data);
               Data = Message.ResponseData;
            }
            else
               Message = new ResponseMessage<DpiParameterData>(null, InfoResult, Data, DateTime.UtcNow);

            /* Save the new value and update state flags */
            ErrorForCurrentValue = Message.ResultInfo;
            // The error and the value are both set before the event, so a listener reading them
            // sees this edit's outcome. m_value may be null after a failed parse.
            m_value = Data;
            // If a listener sets Value during this call, the value is stored, but the text is not
            // rewritten while the guard is set.
            ThreadInvoker.InvokeEvent(UserChangedValue, this, Message);
         }
         finally
         {
            // Cleared in finally so that an exception cannot lock out both update paths for good.
            lock (this)
               m_currentTask = CurrentTask.None;
         }
      }

      private void UpdateTextForValueChange()
      {
         lock (this)
         {
            if (m_currentTask != CurrentTask.None)
               return;

            m_currentTask = CurrentTask.UpdatingText;
         }

         try
         {
            if (m_value == null)
               textBoxScaledValue.Text = Properties.Resources.Invalid_Value;
            else
               textBoxScaledValue.Text = m_item.GetFullScaledData(m_value, false, DateTime.MinValue).Value_String;
         }
         finally
         {
            lock (this)
               m_currentTask = CurrentTask.None;
			
            ErrorForCurrentValue = (m_value == null)
               ? new ResultInfo(new ResultInfoErrorText(Properties.Resources.Invalid_Value, String.Empty))
               : ResultInfo.GetSuccessResult(); /* invalid only when there is no value */
         }
      }
		
      /// <summary>
      /// Releases unmanaged and - optionally - managed resources.
      /// </summary>
      /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
      protected override void Dispose(Boolean disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer Generated Code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent() {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiParameterScaledNumber));
         this.labelUnit = new System.Windows.Forms.Label();
         this.textBoxScaledValue = new System.Windows.Forms.TextBox();
         this.labelScaledValue = new System.Windows.Forms.Label();
         this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
         this.tableLayoutPanel1.SuspendLayout();
         this.SuspendLayout();
         // 
         // labelUnit
         // 
         resources.ApplyResources(this.labelUnit, "labelUnit");
         this.labelUnit.Name = "labelUnit";
         // 
         // textBoxScaledValue
         // 
         resources.ApplyResources(this.textBoxScaledValue, "textBoxScaledValue");
         this.textBoxScaledValue.Name = "textBoxScaledValue";
         this.textBoxScaledValue.TextChanged += new System.EventHandler(this.textBoxScaledValue_TextChanged);
         // 
         // labelScaledValue
         // 
         resources.ApplyResources(this.labelScaledValue, "labelScaledValue");
         this.labelScaledValue.Name = "labelScaledValue";
         // 
         // tableLayoutPanel1
         // 
         resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
         this.tableLayoutPanel1.Controls.Add(this.labelScaledValue, 0, 0);
         this.tableLayoutPanel1.Controls.Add(this.textBoxScaledValue, 0, 1);
         this.tableLayoutPanel1.Controls.Add(this.labelUnit, 1, 1);
         this.tableLayoutPanel1.Name = "tableLayoutPanel1";
         // 
         // DpiParameterScaledNumber
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
         resources.ApplyResources(this, "$this");
         this.Controls.Add(this.tableLayoutPanel1);
         this.Name = "DpiParameterScaledNumber";
         this.tableLayoutPanel1.ResumeLayout(false);
         this.tableLayoutPanel1.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();

      }
		#endregion
   }
}
