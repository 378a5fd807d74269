/*
 * Edits one DPI drive parameter in a dialog. Setting ParameterItem picks an edit control from the
 * parameter's descriptor and sets up the value, numeric and link tabs. It then starts 500 ms
 * polling of the parameter's full read and, when the device has a network IO, of its device-active
 * source. Polled results are posted to the thread that created the form, where they feed
 * UpdateValues and UpdateReadOnly before the OK button state is recomputed. The first user change
 * to a value or link stops polling and clears m_sendReadUpdates, so later reads cannot overwrite
 * edits; lockObject guards that flag, the device reference and the control values.
 */
using System;
using System.Windows.Forms;
using ElnoVan;
using ElnoVan.Types;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.ParameterEditor.Controls;
using BRIROTO.GUI.ParameterEditor.DpiParameterEditor.Properties;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.NetworkIo;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor {

    public partial class DpiParameterEditorForm : Form {

        #region Class Members

        /// <summary>
        /// Host used only to show help topics; it stays null with the two-argument constructor, and
        /// help requests then do nothing.
        /// </summary>
        private IBaseUserControl.IUDCHost _udcHost;
	    private string _linkHelp = "ParameterLinks";
        private string _attributeHelp = "ParameterAttributes";
        
		/// <summary>
		/// Help context taken from the chosen value edit control; used when the value or numeric
		/// tab is shown.
		/// </summary>
		private string m_editorHelpContext;

		/// <summary>
		/// Null when the device has no network IO or after SetDisplayMode, which turns off the
		/// running-lock check.
		/// </summary>
		private IDpiDeviceActive m_deviceActive;
		private IDpiBasicParameterItem m_parameterItem;
		private TimedUpdates m_timedUpdate;

		/// <summary>
		/// OK stays disabled until a value or link change sets this.
		/// </summary>
		private bool m_userMadeChange;
		/// <summary>
		/// True when the parameter had a non-zero link at open, so PromptIfLinkError checks the
		/// value once after the user removes the link.
		/// </summary>
		private bool m_startedLinked;

		/// <summary>
		/// Captured on the creating thread so timer callbacks can be posted back to it.
		/// </summary>
		private ThreadInvoker m_mainInvoker = ThreadInvoker.Current;
		private Object lockObject = new Object();
		/// <summary>
		/// Once false, UpdateValues ignores calls that would load the last read value or link.
		/// </summary>
		private bool m_sendReadUpdates = true;

		/// <summary>
		/// Tab shown before the current selection change; used to detect leaving the link tab.
		/// </summary>
		private TabPage m_prevSelectedPage;

		#endregion

		#region Construction

		public DpiParameterEditorForm() {
			InitializeComponent();

			// Callbacks come only when data changed and is available.
			m_timedUpdate = new TimedUpdates(new TimeSpan(0, 0, 0, 0, 500),
				MessagePriority.Medium, DataInvalidation.InvalidateOnGetReadRequest, CallbackData.IfDataChanged,
				CallbackFrequency.UpdateOnlyIfDataAvailable);

			m_timedUpdate.Update += m_timedUpdate_Update;

			m_prevSelectedPage = tabControlHost.SelectedTab;
		}

		/// <summary>
		/// DeviceHelp must be set before the item, because the ParameterItem setter passes it to
		/// the editors through InitializeEditor.
		/// </summary>
		public DpiParameterEditorForm(IDpiBasicParameterItem item, string deviceHelp) : this() {
            DeviceHelp = deviceHelp;
			ParameterItem = item;
		}

		public DpiParameterEditorForm(IDpiBasicParameterItem item, string deviceHelp, IBaseUserControl.IUDCHost host) : this() {
			_udcHost = host;
			DeviceHelp = deviceHelp;
			ParameterItem = item;
		}

		/// <summary>
		/// Chooses the value editor in this order: indirect parameters get a parameter-reference
		/// editor; enum, long enum and bitmask get a bit/enum editor; byte, signed byte and word
		/// configuration parameters get a value-enum editor; other byte, signed byte, word,
		/// boolean, dword and float parameters get a scaled number editor. For example, a word
		/// without the configuration bit gets the scaled number editor. If no control was set, the
		/// method returns before wiring the other tabs.
		/// </summary>
		private void InitializeEditor() {
			var control = paramValueEdit;
			var editor = (IDpiParameterEditor)paramValueEdit;

			// True for configuration parameters; for byte, signed byte and word types it selects
			// the value-enum editor.
			var value = m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.IsConfigurationParameter);
			// Must use indirect editor
			var isIndirect = m_parameterItem.ExtendedDescriptor.IsIndirect();

			if(m_parameterItem.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.IsParameterIndirected) || isIndirect) {
				paramValueEdit.EditControl = new DpiParameterEditParRef();
			} else if(m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiEnum || m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiLongEnum ||
                m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiBitmask) {
                paramValueEdit.EditControl = new DpiParameterBitEnum();
			} else if((m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiByte 
                || m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiSByte || m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiWord) 
                && value) {
				paramValueEdit.EditControl = new DpiParameterValueEnum();
			} else if(m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiByte
                || m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiSByte || m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiWord
                || m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiBoolean || m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiDWord
                || m_parameterItem.Descriptor.ParameterType() == DpiParameterType.DpiFloat) {
				paramValueEdit.EditControl = new DpiParameterScaledNumber();
			}

			if(paramValueEdit.EditControl.IsNull()) {
				return;
			}

			editor.ParameterHelp = DeviceHelp;
			editor.ParameterItem = ParameterItem;
			
			editor.ValueChanged += editor_ValueChanged;

			m_editorHelpContext = (paramValueEdit.EditControl as IDpiParamEdit).HelpContext;

			control.Margin = new Padding();

			// Only indirect parameters keep the numeric tab; otherwise the field is nulled, which
			// is why every later use checks it for null.
			if(isIndirect) {
				paramNumericEdit.EditControl = new DpiParameterIndirectNumeric();
				paramNumericEdit.ParameterHelp = DeviceHelp;
				paramNumericEdit.ParameterItem = ParameterItem;

				paramNumericEdit.Padding = new Padding();

				paramNumericEdit.ValueChanged += editor_ValueChanged;
			} else {
				tabControlHost.TabPages.Remove(tabPageNumericEdit);
				paramNumericEdit = null;
			}

			// Link init
			var parameterInstance = m_parameterItem as IDpiParameterInstance;

			// The link tab goes for read-only parameters, items that are not parameter instances,
			// and owners without link support; parameterLink is then null.
			if(m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.ReadOnly) || parameterInstance.IsNull() || !parameterInstance.Owner.IsLinksSupported) {
				tabControlHost.TabPages.Remove(tabPageLink);
				parameterLink = null;
			} else {
				parameterLink.ValueChanged += parameterLink_ValueChanged;

				// A non-zero link at open makes the link tab the first tab and the previous page,
				// so leaving it runs the link check.
				if(parameterInstance.Link.LastRead.Value_Data != 0) {
					tabControlHost.SelectedTab = tabPageLink;
					m_prevSelectedPage = tabControlHost.SelectedTab;

					m_startedLinked = true;
				}
			}
			// /Link init

			UpdateReadOnly(false);
			// Null arguments make UpdateValues load the last read value and link.
			UpdateValues(null, null);

			// Matches the editor widths to the attributes page when that page is wider; otherwise
			// the value editor grows by one and the numeric editor takes the attributes width plus
			// one.
			if(dpiParameterAttributes.Width > paramValueEdit.Width) {
				paramValueEdit.Width = dpiParameterAttributes.Width;

				if(paramNumericEdit.IsNotNull()) {
					paramNumericEdit.Width = dpiParameterAttributes.Width; 
				}
			} else {
				paramValueEdit.Width += 1;

				if(paramNumericEdit.IsNotNull()) {
					paramNumericEdit.Width = dpiParameterAttributes.Width + 1;
				}
			}
		}

		#endregion

		public string DeviceHelp { get; private set; }

		public IDpiBasicParameterItem ParameterItem {
			get {
				return m_parameterItem;
			}
			set {
				m_parameterItem = value;

				Text = String.Format(Resources.EditorTitle, value.Number, value.Name.OfflineValue.Value_String);

				dpiParameterAttributes.ParameterItem = ParameterItem;
				// Assigned here, before InitializeEditor may remove the link tab and null this
				// field.
				parameterLink.ParameterItem = ParameterItem;

				// The read set is replaced, so it holds this parameter's full read plus, when the
				// owner has a network IO, the device-active source.
				m_timedUpdate.ReadUpdates.Clear();
				m_timedUpdate.ReadUpdates.Add(value.OnlineReadFull);

				IDpiNetworkIo networkIo;

				if(value.Owner.Owner.Data_TryGetValue(out networkIo)) {
					m_deviceActive = networkIo.DeviceActive;

					m_timedUpdate.ReadUpdates.Add(m_deviceActive.ReadSource);
				}

				image_PortLocked1.DeviceRootNode = m_parameterItem.Owner.Node;

				// Controls are wired before polling starts, so the first callback finds them
				// ready.
				InitializeEditor();

				m_timedUpdate.StartUpdates();
			}
		}

		/// <summary>
		/// Locks each present editor with no explanation text; the next UpdateReadOnly call
		/// recomputes these settings.
		/// </summary>
		public bool ForceReadOnly {
			set {
				paramValueEdit.SetReadOnly(value, String.Empty);

				if(paramNumericEdit.IsNotNull()) {
					paramNumericEdit.SetReadOnly(value, String.Empty);
				}

				if(parameterLink.IsNotNull()) {
					parameterLink.SetReadOnly(value, String.Empty);
				}
			}

		}

		#region Methods

		/// <summary>
		/// Value editors are locked when forced or by a chain of checks: non-volatile parameter,
		/// drive running with a stop-only parameter, non-zero link, write-locked port. The text
		/// comes from the first check that locks, so a linked non-volatile parameter shows the
		/// not-changeable text. The link editor only follows forceReadOnly, with empty text.
		/// </summary>
		private void UpdateReadOnly(Boolean forceReadOnly) {
			var readOnly = forceReadOnly;
			var buttonsReadOnly = forceReadOnly;
			var readOnlyText = String.Empty;
			var buttonsReadOnlyText = String.Empty;

			if(!m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.VolatileParameter)) {
				if(!readOnly) {
					readOnlyText = Resources.ValueEditNotChangeable;
				}

				readOnly = true;
			}

			lock(lockObject) {
				// Drive locked
				if(!forceReadOnly && m_deviceActive.IsNotNull()) {
					var driveLocked = m_deviceActive.LastRead.Value_Data;

					// Running lock
					if(driveLocked && m_parameterItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.CanOnlyChangeWhenStop)) {
						if(!readOnly) {
							readOnlyText = Resources.ValueEditRunReadOnly;
						}

						readOnly = true;
					}
				}
			}

			// Link lock
			if(parameterLink.IsNotNull() && parameterLink.Link != 0) {
				if(!readOnly) {
					readOnlyText = String.Format(Resources.ValueEditLinked, parameterLink.Link);
				}

				readOnly = true;
			}

			// Hardware lock
			if(image_PortLocked1.IsWriteLocked) {
				if(!readOnly) {
					readOnlyText = Resources.ValueEditWriteMasked;
				}

				readOnly = true;
			}

			paramValueEdit.SetReadOnly(readOnly, readOnlyText);

			if(paramNumericEdit.IsNotNull()) {
				paramNumericEdit.SetReadOnly(readOnly, readOnlyText);
			}


			if(parameterLink.IsNotNull()) {
				parameterLink.SetReadOnly(buttonsReadOnly, buttonsReadOnlyText);
			}
		}

		/// <summary>
		/// A null value or link means use the last read; either null returns without change once
		/// m_sendReadUpdates is false, so only explicit values reach the controls then.
		/// </summary>
		private void UpdateValues(DpiParameterData value, UInt16? link) {
			lock(lockObject){
				if(value == null) {
					if(!m_sendReadUpdates) return;

					value = m_parameterItem.InternalValue.LastRead.Value_Data;
				}

				if(link.HasValue == false) {
					if(!m_sendReadUpdates) return;

					link = 0;

					if(parameterLink.IsNotNull()) {
						link = ((IDpiParameterInstance)m_parameterItem).Link.LastRead.Value_Data;
					}
				}

				paramValueEdit.InternalValue = value;

				if(paramNumericEdit.IsNotNull()) {
					paramNumericEdit.InternalValue = value;
				}

				if(parameterLink.IsNotNull()) {
					parameterLink.Link = link.Value;
				}
			}
		}

		/// <summary>
		/// Needs a user change. With an editable link, the link must be valid and the value editors
		/// are checked only when the link is 0; for example link 5 with an invalid value still
		/// enables OK. Otherwise the value editor must be writable and valid.
		/// </summary>
		private void UpdateOkButton() {
			var valid = m_userMadeChange;

			if(parameterLink != null && !parameterLink.ReadOnly) {
				valid &= parameterLink.IsValid;

				if(parameterLink.Link == 0) {
					valid &= paramValueEdit.IsValid;

					if(paramNumericEdit != null) {
						valid &= paramNumericEdit.IsValid;
					}
				}
			} else {
				valid &= !paramValueEdit.ReadOnly;
				valid &= paramValueEdit.IsValid;

				if(paramNumericEdit != null) {
					valid &= paramNumericEdit.IsValid;
				}
			}

			buttonOK.Enabled = valid;
		}

		/// <summary>
		/// Polling stops and the device source is dropped under the lock, so no later callback can
		/// change the shown value or read-only state; the value is shown with link 0 and Cancel
		/// takes OK's caption.
		/// </summary>
		public void SetDisplayMode(DpiParameterData value) {
			lock(lockObject) {
				m_sendReadUpdates = false;

				m_timedUpdate.StopUpdates();
				m_deviceActive = null;
			}

			UpdateValues(value, 0);
			UpdateReadOnly(true);

			buttonCancel.Text = buttonOK.Text;
			buttonOK.Visible = false;
		}

		#endregion

		#region EventHandling

		/// <summary>
		/// The link check may replace the value first. The link is written before the value, and a
		/// failed link write returns before any value write; the value is written only when its
		/// editor is writable.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e) {
			if(parameterLink.IsNotNull()) {
				PromptIfLinkError();
			}
			
			if(parameterLink != null && !parameterLink.ReadOnly) {
				ResultInfo resultInfo1 = parameterLink.WriteValue();

				if(!resultInfo1.IsSuccess) {
					TaskManager.ShowIfError(resultInfo1, this);

					return;
				}
			}

			if(!paramValueEdit.ReadOnly) {
				var result = ((IDpiParameterEditor) paramValueEdit).WriteValue();

				if(result.IsSuccess) {
					DialogResult = DialogResult.OK;

					Close();
				} else if(result.IsCanceled) {
					return;
				} else {
					var form = new ResultInfoForm(result);

					form.ShowDialog(this);
				}
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;

			Close();
		}

		#region TimedUpdates

		/// <summary>
		/// Raised off the UI thread; the handler is posted without waiting.
		/// </summary>
		private void m_timedUpdate_Update(object sender, TimedUpdateEventArgs e) {
			m_mainInvoker.BeginThreadInvoke(new Action<TimedUpdateEventArgs>(TimedUpdate_GUI), e);
		}

		private void TimedUpdate_GUI(TimedUpdateEventArgs e) {
			// A posted call can run after the form has closed.
			if(IsDisposed || Disposing) {
				return;
			}

			lock(lockObject) {
				foreach(var update in e.CurrentUpdates) {
					// A full read refreshes values; a device-active read recomputes the running
					// lock.
					if(ReferenceEquals(update.DataSource, m_parameterItem.OnlineReadFull)) {
						UpdateValues(null, null);
					} else if(!ReferenceEquals(m_deviceActive, null) && ReferenceEquals(m_deviceActive.ReadSource, update.DataSource)) {
						UpdateReadOnly(false);
					}
				}

				UpdateOkButton();
			}
		}

		#endregion

		/// <summary>
		/// The sender's value is pushed to both editors with the current link, keeping the value
		/// and numeric tabs in sync.
		/// </summary>
		private void editor_ValueChanged(object sender, EventArgs e) {
			lock(lockObject) {
				m_sendReadUpdates = false;

				m_timedUpdate.StopUpdates();
			}

			m_userMadeChange = true;

			var controlData = ((IDpiParameterValueEditor)sender).InternalValue;
			ushort link = 0;

			if(parameterLink != null) {
				link = parameterLink.Link;
			}

			UpdateValues(controlData, link);

			UpdateOkButton();
		}

		/// <summary>
		/// A link change only recomputes locks; a non-zero link locks the value editors.
		/// </summary>
		private void parameterLink_ValueChanged(object sender, EventArgs e) {
			lock(lockObject) {
				m_sendReadUpdates = false;

				m_timedUpdate.StopUpdates();
			}

			m_userMadeChange = true;

			UpdateReadOnly(false);
			UpdateOkButton();
		}

		/// <summary>
		/// Leaving the link tab runs the link check, so a value left out of range after unlinking
		/// is corrected before another tab shows.
		/// </summary>
		private void tabControlHost_Selecting(object sender, TabControlCancelEventArgs e) {
			if(m_prevSelectedPage.IsNull()) {
				m_prevSelectedPage = e.TabPage;
				return;
			}

			if(ReferenceEquals(m_prevSelectedPage, tabPageLink) && !ReferenceEquals(e.TabPage, tabPageLink)) {
				PromptIfLinkError();
			}

			m_prevSelectedPage = e.TabPage;
		}

		/// <summary>
		/// Acts once, when the parameter started linked and the link is now 0. An invalid value
		/// becomes the closest limit or the default, as chosen in a dialog unless it is suppressed.
		/// Closest means max when above max, else min: with range 0..100, 150 becomes 100 and -5
		/// becomes 0. The value and link are always applied, and being non-null they bypass the
		/// read flag.
		/// </summary>
		private void PromptIfLinkError() {
			var pValue = paramValueEdit.InternalValue;
			var link = parameterLink.Link;

			if(m_startedLinked && link == 0) {
				m_startedLinked = false;

				if(!m_parameterItem.InternalValue.Validate(pValue).ResultInfo.IsSuccess) {
					var useClosestValue = OutOfRangeFromLinkDlg.DefaultUseClosestValue;

					if(!OutOfRangeFromLinkDlg.DontShowDialog) {
						var dlg = new OutOfRangeFromLinkDlg();

						dlg.Initialize((IDpiParameterInstance)m_parameterItem);
						dlg.ShowDialog(this);

						useClosestValue = dlg.UseClosestValue;
					}

					if(useClosestValue) {

						if(pValue > m_parameterItem.MaximumInternalData.LastRead.Value_Data) {
							pValue = m_parameterItem.MaximumInternalData.LastRead.Value_Data;
						} else {
							pValue = m_parameterItem.MinimumInternalData.LastRead.Value_Data;
						}

					} else {
						pValue = m_parameterItem.DefaultInternalData.LastRead.Value_Data;
					}
				}
			}

			UpdateValues(pValue, link);
		}

		/// <summary>
		/// The link and attribute tabs have fixed topics; the others use the editor's context.
		/// </summary>
		private void DpiParameterEditorForm_HelpRequested(object sender, HelpEventArgs e) {
			string helpTopic;

			if (tabControlHost.SelectedTab == tabPageLink)
				helpTopic = _linkHelp;
			else if (tabControlHost.SelectedTab == tabPageAttributes)
				helpTopic = _attributeHelp;
			else
				helpTopic = m_editorHelpContext;

			_udcHost?.DisplayHelpTopic(helpTopic);
		}
		
		#endregion
		
    }
}
