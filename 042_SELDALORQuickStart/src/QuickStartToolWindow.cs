/*
 * Hosts the Quick Start view in a tool window and reacts to frame notifications. The constructor
 * pairs the view with a new view model. When the frame is shown, the model is refreshed. When it
 * becomes undocked, it is centred using its new size.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SELDALOR.QuickStart
{
	/// <summary>
	/// Persistence GUID that identifies this window's frame to the shell.
	/// </summary>
	[Guid(GuidList.guidToolWindowPersistanceString)]
	public class QuickStartToolWindow : ToolWindowPane, IVsWindowFrameNotify3
	{
		private QuickStartControl view;

		public QuickStartToolWindow() :
			base(null)
		{
			this.Caption = Resources.ToolWindowTitle;
			this.BitmapResourceID = 301;
			this.BitmapIndex = 0;
			view = new QuickStartControl();
			view.DataContext = new QuickStartViewModel();
			base.Content = view;
		}

		#region IVsWindowFrameNotify3 Members

		public int OnClose(ref uint pgrfSaveOptions)
		{
			return VSConstants.S_OK;
		}

		public int OnDockableChange(int fDockable, int x, int y, int w, int h)
		{
			if (fDockable == 0)
			{
				TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility.CentralizeFrame(this, w, h);
			}
			return VSConstants.S_OK;
		}

		public int OnMove(int x, int y, int w, int h)
		{
			return VSConstants.S_OK;
		}

		public int OnShow(int fShow)
		{
			// Refresh re-raises the startup preference change so bindings pick up the stored value
			// again.
			if (fShow == (int)__FRAMESHOW.FRAMESHOW_WinShown)
			{
				(view.DataContext as QuickStartViewModel).Refresh();
			}
			return VSConstants.S_OK;
		}

		public int OnSize(int x, int y, int w, int h)
		{
			return VSConstants.S_OK;
		}

		#endregion
	}
}
