using System;
using System.IO;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Runtime;
using JALROTIX.CommonLibrary.Runtime.ApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using System.Collections.Generic;
using System.Linq;

namespace JALROTIX.PVcScreenEditorPackage
{
	/// <summary>
	/// This class implements the component to hold collection of user defined
	/// objects
	/// </summary>
	public partial class UDOWindowControl : UserControl
	{
		#region Member data;
		/// <summary>
		/// Parent window control
		/// </summary>
		private UserDefinedObjectToolWindow m_ParentToolWnd = null;
		/// <summary>
		/// Selection container
		/// </summary>
		private Microsoft.VisualStudio.Shell.SelectionContainer m_SelContainer = null;
		/// <summary>
		/// Array list for selection items
		/// </summary>
		System.Collections.ArrayList m_SelItems = null;
		#endregion
		#region Constructor/Singleton Access Method

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parentToolWnd">Parent window</param>
		public UDOWindowControl( UserDefinedObjectToolWindow parentToolWnd )
		{
			InitializeComponent();
			m_ParentToolWnd = parentToolWnd;
			//Add ImageList
			m_UDOImageList.Images.Add( PVcScreenEditorPackage.Properties.Resources.UDO );

			//Subscribe for "PanelDeviceSelectionChanged" event
			IScreenEditorService pScreenEditSvc = Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( SScreenEditorService ) )
													as IScreenEditorService;
			// Without the service no subscription is made, and the Add button is then updated only
			// when the list selection changes or the list is reloaded.
			if( pScreenEditSvc != null )
			{
				EventHandler<EventArgs> handler = new EventHandler<EventArgs>( OnPanelDeviceSelectionChanged );
				// This keeps the Add button in step with the panel device selection in the
				// designer.
				pScreenEditSvc.SubscribePVcScreenEditorEvent( PVcScreenEditorEventType.PanelDeviceSelectionChanged, handler );
			}
		}
		#endregion Constructor

		#region Interface Methods

		/// <summary>
		/// This method refreshes current controlcontent
		/// </summary>
		public void InitializeEditor()
		{
			//UDO Collection ie instance of System.Collections.Generic.List<Device>
			//in Serialize Manager is accessed
			bool bStat = false;

			IPVcScreenManager pScreenManager = Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( PVcBridgePackage.Interfaces.SPVcBridgeServices ) )
				as IPVcScreenManager;
			// Returning before Clear means the list keeps its previous items when the service or
			// the collection is unavailable.
			if( pScreenManager == null )
			{
				return;
			}

			List<Device> devices = null;
			bStat = pScreenManager.GetUDOCollection( out devices );
			if( !bStat )
			{
				return;
			}

			// Clear the UDO Listctrl
			m_UDOListView.Clear();

			// Iterate through the devices
			string deviceName = string.Empty;
			// A true status from GetUDOCollection is taken to mean the list is non-null.
			foreach( Device device in devices )
			{
				deviceName = string.Empty;
				// The name is reset on every pass so that a failed lookup leaves this item with an
				// empty name rather than the previous device's name.
				pScreenManager.GetUDOName( device.Id, out deviceName );
				// Image index 0 is the UDO image added in the constructor, so that image must stay
				// first in the list.
				ListViewItem item = new ListViewItem( deviceName, 0 );
				item.Tag = device;
				// Item.Name is the key used later for the delete prompt, the export file name and
				// the import name-clash check.
				item.Name = deviceName;
				m_UDOListView.Items.Add( item );
			}
			// Clearing the list drops the selection, so the button states must be recomputed.
			RefreshToolStripButtons();
		}
		#endregion Interface Method

		#region Event Handlers
		/// <summary>
		/// Event handler for ToolstripRefresh button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_RefreshUDOTSButton_Click( object sender, EventArgs e )
		{
			//Call Initialize
			InitializeEditor();
		}

		/// <summary>
		/// Event handler for PanelDeviceSelectionChanged event
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="args">Event arguments</param>
		private void OnPanelDeviceSelectionChanged( object sender, EventArgs args )
		{
			// Only the Add button depends on the panel device selection, but all button states are
			// recomputed together.
			RefreshToolStripButtons();
		}

		/// <summary>
		/// Event Handler for the MouseUp event of the UDO list view.
		/// </summary>
		/// <param name="sender">Event sender - The UDO list view</param>
		/// <param name="e">Mouse event arguments object</param>
		void m_UDOListView_MouseUp( object sender, MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Right )
			{
				IScreenEditorService pScreenEditSvc = Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( SScreenEditorService ) )
					as IScreenEditorService;
				if( pScreenEditSvc == null )
				{
					return;
				}

				// The hit test is taken before checking the selection so that a right click on
				// empty space, or on an item other than the selected one, shows no menu.
				ListViewHitTestInfo iYetCommon = m_UDOListView.HitTest( e.Location );
				// MultiSelect is false in the designer, so the selection holds at most one item
				// and this is the only case that can open the menu.
				if( m_UDOListView.SelectedItems.Count == 1 )
				{
					var listViewItem = m_UDOListView.SelectedItems[ 0 ];
					// Make sure the item selected by the right click is also the selected item so
					// that the context menu opens for the correct item
					if( listViewItem.Equals( iYetCommon.Item ) )
					{
						menuUDOContext.Show( m_UDOListView, e.Location );
					}
				}
			}
		}

		/// <summary>
		/// This method is called when a new UDO is created.
		/// </summary>
		/// <param name="udoId">The UDO ID</param>
		/// <param name="udoName">The UDO Name</param>
		public void OnNewUDOAdded( int udoId, string udoName )
		{
			// The arguments are not used; the whole list is reloaded from the library.
			InitializeEditor();
		}

		/// <summary>
		/// This method is called when the Add UDO button is pressed.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event parameters</param>
		void m_AddUDOTSButton_Click( object sender, EventArgs e )
		{
			IScreenEditorService pScreenEditSvc = Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( SScreenEditorService ) )
													as IScreenEditorService;
			if( pScreenEditSvc == null )
			{
				return;
			}
			// Add an object to the library
			pScreenEditSvc.AddUDOToLibrary();
	   }

		/// <summary>
		/// This method is called when user double clicks on a UDO in the UDO Collection.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Mouse event</param>
		void m_UDOListView_MouseDoubleClick( object sender, MouseEventArgs e )
		{
			IScreenEditorService pScreenEditSvc = Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( SScreenEditorService ) )
													as IScreenEditorService;
			if( pScreenEditSvc == null )
			{
				return;
			}

			ListViewHitTestInfo iYetCommon = m_UDOListView.HitTest( e.Location );
			if( m_UDOListView.SelectedItems.Count == 1 )
			{
				var listViewItem = m_UDOListView.SelectedItems[ 0 ];
				// Make sure the item under the double click is also the selected item so
				// that the correct UDO is created
				if( listViewItem.Equals( iYetCommon.Item ) )
				{
					// Every item's Tag is a Device, as set in InitializeEditor.
					pScreenEditSvc.CreateUDO( ( ( Device )listViewItem.Tag ).Id );
				}
			}
		}

		/// <summary>
		/// Event handler for UDO list view item drag
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_UDOListView_ItemDrag( object sender, ItemDragEventArgs e )
		{
			// Only bother dragging if the left mouse button is down
			if( e.Button == MouseButtons.Left )
			{
				ListViewItem udoItem = e.Item as ListViewItem;
				if( udoItem != null )
				{
					// The drag data is the Device object itself, offered only as a copy, so a drop
					// target must accept a Device.
					Device udoDevice = udoItem.Tag as Device;
					if( udoDevice != null )
					{
						DoDragDrop( udoItem.Tag, DragDropEffects.Copy );
					}
				}
			}
		}

		/// <summary>
		/// Event handler for AddToScreen context menu item
		/// </summary>
		/// <param name="sender">Event Sender</param>
		/// <param name="e">Event arguments</param>
		private void m_AddToScreenMenu_Click( object sender, EventArgs e )
		{
			// Obtain the current screen editor
			IScreenEditorService pScreenEditSvc = Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( SScreenEditorService ) )
													as IScreenEditorService;
			if( pScreenEditSvc == null )
			{
				return;
			}

			// No hit test is needed here because the menu only opens when the selected item was
			// under the click.
			if( m_UDOListView.SelectedItems.Count == 1 )
			{
				var listViewItem = m_UDOListView.SelectedItems[ 0 ];
				pScreenEditSvc.CreateUDO( ( ( Device )listViewItem.Tag ).Id );
			}
		}

		/// <summary>
		/// Event handler for DelUDO tool strip button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_DelUDOTSButton_Click( object sender, EventArgs e )
		{
			DeleteUDO();
		}

		/// <summary>
		/// This method deletes a UDO from the Library.
		/// </summary>
		private void DeleteUDO()
		{
			IPVcScreenManager pScreenManager = Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( PVcBridgePackage.Interfaces.SPVcBridgeServices ) )
				as IPVcScreenManager;

			if( pScreenManager == null )
			{
				return;
			}

			//Get the selected UDO from the list view
			if( m_UDOListView.SelectedItems.Count == 1 )
			{
				//Prompt the user for deletion confirmation
				string delDevMsg = string.Format( PVcScreenEditorPkgStrRes.UDODeleteConfirm, m_UDOListView.SelectedItems[ 0 ].Name );

				// Removal happens only on Yes, and this method does not reload the list itself.
				if( MessageBox.Show( delDevMsg, PVcScreenEditorPkgStrRes.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
				{
					//Invoke RemoveUDOFromLibrary of Serialize Manager
					pScreenManager.RemoveUDOFromLibrary( ( ( Device )m_UDOListView.SelectedItems[ 0 ].Tag ).Id, m_UDOListView.SelectedItems[ 0 ].Name );
				}
			}
		}

		/// <summary>
		/// This method is called when a UDo deleted
		/// </summary>
		/// <param name="udoId">The UDO ID</param>
		/// <param name="udoName">The UDO Name</param>
		public void OnUDODeleted( int udoId, string udoName )
		{
			// The arguments are not used; the whole list is reloaded from the library.
			InitializeEditor();
		}

		/// <summary>
		/// Event Handler for "Delete" context menu item.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event parameters</param>
		void m_DeleteMenu_Click( object sender, EventArgs e )
		{
			// Call the deletion routine
			DeleteUDO();
		}

		/// <summary>
		/// This event handler is called when user clicks on ExportUDO button
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event parameters</param>
		void m_ExportUDOTSButton_Click( object sender, EventArgs e )
		{
			//Call ExportUDO
			ExportUDO();
		}

		/// <summary>
		/// This event handler is called when user clicks on Export context menu item
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event parameters</param>
		void m_ExportMenu_Click( object sender, EventArgs e )
		{
			//Call ExportUDO
			ExportUDO();
		}

		/// <summary>
		/// This method exports UDO to a zip file
		/// </summary>
		private void ExportUDO()
		{
			// The cursor is captured first so it is restored on every path, including a cancelled
			// dialog.
			Cursor prevCurs = Cursor.Current;

			//Check whether 1 UDO is selected for export
			if( m_UDOListView.SelectedItems.Count == 1 )
			{
				//Obtain SaveFileDialog with UDO Name as filename
				var udoItem = m_UDOListView.SelectedItems[ 0 ];
				string udoName = udoItem.Name;
				string openFileName = string.Empty;
				string pathName = string.Empty;
				string pTargetPath = string.Empty;

				SaveFileDialog pSaveFileDialog = new SaveFileDialog();
				pSaveFileDialog.Filter = PVcScreenEditorPkgStrRes.PVcUDODialogFilter;
				// The UDO name is the default file name, but the package is always built from
				// udoName, whichever file name is chosen.
				pSaveFileDialog.FileName = udoName;
				if( pSaveFileDialog.ShowDialog() == DialogResult.OK )
				{
					//Change cursor to WaitCursor
					Cursor.Current = Cursors.WaitCursor;

					//Obtain openFileName pathName from pSaveFileDialog object
					pTargetPath = pSaveFileDialog.FileName;
					openFileName = Path.GetFileNameWithoutExtension( pTargetPath );
					pathName = Path.GetDirectoryName( pTargetPath );

					//Create AppController instance
					AppController pAppController = new AppController();

					//Invoke AppPackUDOFile to export the UDO to zip
					pAppController.AppPackUDOFile( udoName, pTargetPath );
				}
			}

			//Restore cursor
			Cursor.Current = prevCurs;
		}

		/// <summary>
		/// This event handler is called when user clicks on ImportUDO button
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event parameters</param>
		void m_ImportUDOTSButton_Click( object sender, EventArgs e )
		{
			//Call ImportUDO
			ImportUDO();
		}

		/// <summary>
		/// This method imports UDO from a zip file
		/// </summary>
		private void ImportUDO()
		{
			bool bStat = false;
			Cursor prevCurs = Cursor.Current;

			IPVcScreenManager pScreenManager = Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( PVcBridgePackage.Interfaces.SPVcBridgeServices ) )
				as IPVcScreenManager;
			if( pScreenManager != null )
			{
				//Obtain OpenFileDialog for the UDO file
				string openFileName = string.Empty;
				string pathName = string.Empty;

				OpenFileDialog pOpenFileDialog = new OpenFileDialog();
				pOpenFileDialog.Filter = PVcScreenEditorPkgStrRes.PVcUDODialogFilter;
				if( pOpenFileDialog.ShowDialog() == DialogResult.OK )
				{
					string onlyFileWithExt = pOpenFileDialog.FileName;
					// Unpacking takes the bare name and the folder separately; a file Pump1 with
					// any extension in D:\Pkg gives "Pump1" and "D:\Pkg".
					openFileName = Path.GetFileNameWithoutExtension( onlyFileWithExt );
					pathName = Path.GetDirectoryName( onlyFileWithExt );
					// The import goes ahead by default; only an existing object with the same name
					// can stop it below.
					bStat = true;

					//Check whether the UDO with same name exists
					var udoItems = from ListViewItem element in m_UDOListView.Items.OfType<ListViewItem>()
								   where element.Name.Equals( openFileName, StringComparison.OrdinalIgnoreCase )
								   select element;

					// The match ignores case against the file name without extension, and only
					// exactly one match prompts; with no match, or several, the unpack runs
					// without asking.
					if( udoItems.Count() == 1 )
					{
						//Prompt for overwrite existing UDO with confirmation
						if( MessageBox.Show( PVcScreenEditorPkgStrRes.OverWriteUDO, PVcScreenEditorPkgStrRes.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
						{
							//Call RemoveUDOFromLibrary of Serialize Manager
							Device udoDevice = ( Device )udoItems.First().Tag;
							int nUDOID = udoDevice.Id;
							// The existing object is removed before unpacking, so it is gone even
							// if the unpack below returns false.
							pScreenManager.RemoveUDOFromLibrary( nUDOID, udoItems.First().Name );
							bStat = true;
						}
						else
						{
							// Declining the overwrite cancels the whole import.
							bStat = false;
						}
					}

					//Check whether to unpack UDO
					if( bStat )
					{
						//Change cursor to WaitCursor
						Cursor.Current = Cursors.WaitCursor;

						//Create AppController instance
						AppController pAppController = new AppController();

						//Invoke AppUnPackUDOFile to import the UDO from zip
						bStat = pAppController.AppUnPackUDOFile( openFileName, pathName );

						// The list is reloaded only after a successful unpack.
						if( bStat )
						{
							//Update UDOCollection
							InitializeEditor();
						}
					}
				}
			}

			//Restore cursor
			Cursor.Current = prevCurs;
		}

		/// <summary>
		/// This method is trigged when ItemSelectionChanged event of m_UDOListView
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event argument</param>
		private void m_UDOListView_ItemSelectionChanged( object sender, ListViewItemSelectionChangedEventArgs e )
		{
			RefreshToolStripButtons();
		}

		/// <summary>
		/// This method refreshes UDO toolstrip buttons
		/// </summary>
		private void RefreshToolStripButtons()
		{
			//Enable/disable ToolStripButtons
			if( m_UDOListView.SelectedItems.Count == 0 )
			{
				// Delete and export need a selected item; import and refresh stay enabled.
				m_DelUDOTSButton.Enabled = false;
				m_ExportUDOTSButton.Enabled = false;
			}
			else
			{
				m_DelUDOTSButton.Enabled = true;
				m_ExportUDOTSButton.Enabled = true;
			}

			// Obtain the current screen editor
			IScreenEditorService pScreenEditSvc = Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( SScreenEditorService ) )
													as IScreenEditorService;
			// Without the service the Add button keeps whatever state it had.
			if( pScreenEditSvc == null )
			{
				return;
			}

			if( pScreenEditSvc.GetSelectedPanelDeviceCount() > 0 )
			{
				// Enable the Add toolstrip button only if a panel device is selected in the Panel designer
				m_AddUDOTSButton.Enabled = true;
			}
			else
			{
				// Disable the Add toolstrip button
				m_AddUDOTSButton.Enabled = false;
			}
		}
		#endregion
	}
}
