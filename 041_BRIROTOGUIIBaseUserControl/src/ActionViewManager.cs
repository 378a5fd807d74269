/*
 * Keeps a table of open action views keyed by window id, each holding its window, its
 * ViewItemHost, the user control inside and the device name that feeds the title. CreateActionView
 * either builds a new window through the abstract CreateNewWindow, ShowWindow and
 * UpdateWindowTitle hooks or reuses a still valid one and only updates its module port. The
 * update, close and reconnection methods look windows up by the id CreateActionView returned.
 * Subclasses supply the concrete window type and its show, close, validity and focus behaviour.
 */
using BRIROTO.BasicObjects;
using ElnoVan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace BRIROTO.GUI.IBaseUserControl
{
    public abstract class ActionViewManager<TWindow> where TWindow : class
    {

        /// <summary>
        /// Per-window record stored in m_viewItems; Caption is rebuilt from it every time the title
        /// is refreshed.
        /// </summary>
        private class WindowInfo
        {
            public int ViewGroupId;
            public TWindow ViewItem;

            public string DeviceName;
            public IBaseUserControl BaseUserControl;
            public UserControl ActionUserControl;            
            public  ViewItemHost ViewItemHost;

            public string Caption
            {
                get
                {
                    // Example: DisplayTitle "Parameters" and DeviceName "Drive 1" give "Parameters
                    // - Drive 1"; a null BaseUserControl with the same name gives " - Drive 1".
                    string ret = this.BaseUserControl.IsNull() ? string.Empty : this.BaseUserControl.DisplayTitle;
                    if (!string.IsNullOrEmpty(this.DeviceName))
                    {
                        ret += string.Format(" - {0}", this.DeviceName);
                    }
                    return ret;
                }
            }
        }

        private Dictionary<int, WindowInfo> m_viewItems = new Dictionary<int, WindowInfo>();
        /// <summary>
        /// Interlocked.Increment returns the incremented value, so the first id handed out is 2 and
        /// ids only grow.
        /// </summary>
        private int m_nextWindowId = 1;

        /// <summary>
        /// A zero nViewID, an unknown id or an invalid window makes a new window with a fresh id;
        /// otherwise the existing id is kept. Returns the window id, or 0 when the entry vanished
        /// while the port was being set.
        /// </summary>
        public int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl, ModulePort currentModulePort, string strDeviceName, bool modal)
        {
            WindowInfo windowInfo = null;
            bool isWindowValid = false;
            if (nViewID != 0)
            {
                if (m_viewItems.TryGetValue(nViewID, out windowInfo))
                {
                    isWindowValid = IsWindowValid(windowInfo.ViewItem);
                }
            }
            int nWindowID = nViewID;
            if (!isWindowValid)
            {
                nWindowID = Interlocked.Increment(ref m_nextWindowId);
                if (nViewID != 0)
                {
                    // The stale entry is dropped so a dead window is not found again under its old
                    // id.
                    m_viewItems.Remove(nViewID);
                }
            }
            else
            {
                if (windowInfo.IsNull() || !IsWindowValid(windowInfo.ViewItem))
                {
                    return 0;
                }
            }

            // typeOfUserControl needs a public parameterless constructor, must derive from
            // UserControl and must implement IBaseUserControl, or the casts below throw
            // InvalidCastException.
            UserControl actionUserControl = (UserControl)Activator.CreateInstance(typeOfUserControl);

            IBaseUserControl baseUserControl = (IBaseUserControl)(object)actionUserControl;
            if (!isWindowValid)
            {
                windowInfo = new WindowInfo()
                {
                    ViewItemHost = new ViewItemHost(),
                    DeviceName = strDeviceName,
                    ActionUserControl = actionUserControl,
                    BaseUserControl = baseUserControl,
                    ViewGroupId = nViewGroupID
                };
                windowInfo.ViewItemHost.ActionUserControl = actionUserControl;

                windowInfo.ViewItem = CreateNewWindow(windowInfo.ViewItemHost);
                // The entry is added before the port is set so the ContainsKey check below can
                // tell whether it was removed meanwhile.
                m_viewItems.Add(nWindowID, windowInfo);


                if (baseUserControl.IsNotNull())
                {
                    baseUserControl.CurrentModulePort = currentModulePort;
                    if (!m_viewItems.ContainsKey(nWindowID))
                    {
                        // changing the baseUserControl.CurrentModulePort shut down the communications on the ViewItem, UI needs to be updated       
                        return 0;
                    }
                }

                UpdateWindowTitle(windowInfo.ViewItem, windowInfo.Caption);

                if (modal)
                {
                    // The modal show is handed to ThreadInvoker with the window, flag and id;
                    // after ShowWindow returns the entry is removed, and this path returns the id
                    // without calling BringWindowToFront.
                    ThreadInvoker.Current.BeginThreadInvoke((Action<TWindow, bool, int>)((w, b, n) =>
                        {
                            this.ShowWindow(w, b);
                            m_viewItems.Remove(nWindowID);
                        }), windowInfo.ViewItem, modal, nWindowID);
                    return nWindowID;
                }

                ShowWindow(windowInfo.ViewItem, modal);
            }
            else
            {
                // For an existing window only the port of its shown control is updated; the newly
                // created user control is not attached, so it is disposed, and the title is left unchanged.
                actionUserControl.Dispose();
                if (windowInfo.BaseUserControl.IsNotNull())
                {
                    windowInfo.BaseUserControl.CurrentModulePort = currentModulePort;
                    if (!m_viewItems.ContainsKey(nWindowID))
                    {
                        // changing the baseUserControl.CurrentModulePort shut down the communications on the ViewItem, UI needs to be updated       
                        return 0;
                    }
                }
            }

            BringWindowToFront(windowInfo.ViewItem);

            return nWindowID;
        }

        /// <summary>
        /// Returns 0 for an unknown id, otherwise sets the port, refreshes the title and returns
        /// the same id.
        /// </summary>
        public int UpdateActionViewModulePort(int nViewID, ModulePort currentModulePort)
        {
            WindowInfo windowInfo = null;
            if (!m_viewItems.TryGetValue(nViewID, out windowInfo))
            {
                return 0;
            }
            windowInfo.BaseUserControl.CurrentModulePort = currentModulePort;
            UpdateWindowTitle(windowInfo.ViewItem, windowInfo.Caption);
            return nViewID;
        }

        /// <summary>
        /// Returns 0 for an unknown id; the new name shows in the title at once through Caption.
        /// </summary>
        public int UpdateActionViewDeviceName(int nViewID, string strDeviceName)
        {
            WindowInfo windowInfo = null;
            if (!m_viewItems.TryGetValue(nViewID, out windowInfo))
            {
                return 0;
            }

            windowInfo.DeviceName = strDeviceName;
            UpdateWindowTitle(windowInfo.ViewItem, windowInfo.Caption);
            return nViewID;
        }

        /// <summary>
        /// Returns the id itself when nothing is tracked under it, 1 when CloseWindow fails and 0
        /// on success; the entry is removed before closing, so even a failed close leaves it
        /// untracked.
        /// </summary>
        public int CloseActionView(int nViewID)
        {
            WindowInfo windowInfo = null;
            if (!m_viewItems.TryGetValue(nViewID, out windowInfo))
            {
                // already closed, doesn't count as an error
                return nViewID;
            }
            m_viewItems.Remove(nViewID);
            ResultInfo ret = CloseWindow(windowInfo.ViewItem, true);

            if (!ret.IsSuccess)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Every tracked host switches between its progress screen and its user control according
        /// to e.
        /// </summary>
        public void ToggleReconnectionScreen(TaskEventArgs e, string dialogTitle)
        {
            foreach (WindowInfo windowInfo in m_viewItems.Values)
            {
                windowInfo.ViewItemHost.ToggleReconnectScreen(e);
            }

        }

        public ResultInfo CloseAllActionViews(int nViewGroupID, bool deleting)
        {
            // Group 0 selects every view. The matches are copied into a list first so entries can
            // be removed from m_viewItems inside the loop without breaking the enumeration.
            var viewsToClose = new List<KeyValuePair<int, WindowInfo>>(m_viewItems.Where(kvi => kvi.Value.ViewGroupId == nViewGroupID || nViewGroupID == 0));

            ResultInfo ret = ResultInfo.GetSuccessResult();
            foreach (KeyValuePair<int, WindowInfo> viewItem in viewsToClose)
            {
                // Without deleting, entries stay tracked and the windows are only closed by
                // CloseWindow.
                if (deleting)
                {
                    m_viewItems.Remove(viewItem.Key);
                }
                // Each window's result is merged into ret with the ResultInfo | operator, starting
                // from success.
                ret |= CloseWindow(viewItem.Value.ViewItem, deleting);
            }
            return ret;
        }

        protected abstract TWindow CreateNewWindow(ViewItemHost userControl);

        protected abstract bool IsWindowValid(TWindow viewItem);
        protected abstract void BringWindowToFront(TWindow viewItem);
        protected abstract void ShowWindow(TWindow viewItem, bool modal);
        protected abstract void UpdateWindowTitle(TWindow viewItem, string title);
        protected abstract ResultInfo CloseWindow(TWindow viewItem, bool deleting);
    }

}
