/*
 * A base user control that attaches to a set of presenters, listens to their value-change and
 * refresh events, and routes each one to an overridable hook on the control's own thread. On load,
 * subclasses supply presenters through GetPresenters, each is registered through AddPresenter, and
 * UpdatePresenterInfo runs once; after load, each add, remove or replace that changes the set runs
 * it again. Value changes pass a per-property sequence check, so an older change is dropped before
 * HandleValueChanged sees it. When the handle is destroyed for good, presenters are detached and
 * the collection becomes null, after which presenter calls do nothing. Mouse entry sets a help
 * keyword.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;

using SELDALOR.Logger;

namespace SELDALOR.UI.Framework
{
    [Designer(
        "System.Windows.Forms.Design.UserControlDocumentDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
        typeof(System.ComponentModel.Design.IRootDesigner))]
    [DefaultEvent("Load")]
    [Designer(typeof(System.Windows.Forms.Design.ControlDesigner))]
    [DesignerCategory("UserControl")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
    public class CCWUserControl : UserControl
    {
        #region User Controls Members
        private IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CCWUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Name = "CCWUserControl";
            this.Size = new System.Drawing.Size(480, 230);
            this.MouseEnter += new System.EventHandler(this.CCWUserControl_MouseEnter);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion

        /// <summary>
        /// Shared by all instances and created by the Logger property on first use.
        /// </summary>
        private static CCWLogger logger;
        /// <summary>
        /// Holds the highest SequenceNumber accepted so far for each property descriptor. Entries
        /// are only added or raised, never removed, so they last for the life of the control.
        /// </summary>
        private Dictionary<PropDescriptor, ulong> lastValueChangeSeqNum = new Dictionary<PropDescriptor, ulong>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    // GetCurrentMethod is this getter, which is declared here, so the logger is
                    // always typed on CCWUserControl, even when a subclass triggers it.
                    logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        public CCWUserControl()
        {
            // Stays false until OnLoad ends, so presenters added before load do not each trigger
            // UpdatePresenterInfo; OnLoad runs it once instead.
            this.IsLoaded = false;
            this.InitializeComponent();
            // In design mode Presenters stays null, so every add, remove, replace and get returns
            // early.
            if (false == this.DesignMode)
            {
                this.Presenters = new List<PresenterBase>();
            }
        }

        public ICollection<PresenterBase> Presenters { get; private set; }

        private bool IsLoaded { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Each presenter from GetPresenters goes through AddPresenter while IsLoaded is still
            // false, so UpdatePresenterInfo runs once after the loop rather than once per
            // presenter.
            if (false == this.DesignMode)
            {
                foreach (PresenterBase presenter in GetPresenters())
                {
                    this.AddPresenter(presenter);
                }
                this.UpdatePresenterInfo();
            }
            // Runs in design mode too, and before IsLoaded is set.
            InitializeControlText();
            this.IsLoaded = true;
        }

        /// <summary>
        /// Unless the handle is only being recreated, every presenter is detached here so that none
        /// keeps this control alive through its event handlers. Presenters is then set to null,
        /// which turns all later Add, Remove, Replace and Get calls into no-ops.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (null != this.Presenters && !this.RecreatingHandle)
            {
                foreach (PresenterBase presenter in this.Presenters)
                {
                    presenter.RemoveConsumer(this);
                    presenter.ValueChanged -= new EventHandler<ValueChangedEventArgs>(Presenter_ValueChanged);
                    presenter.DataRefreshing -= new EventHandler(this.Presenter_DataRefreshing);
                    presenter.DataRefreshed -= new EventHandler(this.Presenter_DataRefreshed);
                }
                this.Presenters.Clear();
                this.Presenters = null;
            }
            base.OnHandleDestroyed(e);
        }

        private void Presenter_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Events that arrive after teardown are ignored. When a presenter raises from another
            // thread, BeginInvoke queues the work onto the control's thread without blocking the
            // raiser. The sender becomes null if it is not a PresenterBase.
            if (null == Presenters) { return; }
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<PresenterBase, ValueChangedEventArgs>(HandleSequentialValueChanged),
                    sender as PresenterBase, e);
            }
            else
            {
                HandleSequentialValueChanged(sender as PresenterBase, e);
            }
        }

        private void Presenter_DataRefreshing(object sender, EventArgs e)
        {
            if (null == Presenters) { return; }
            if (this.InvokeRequired)
            {
                // A refresh brackets the data: ResetPresenterInfo runs when it starts and
                // UpdatePresenterInfo when it ends.
                this.BeginInvoke(new Action(this.ResetPresenterInfo));
            }
            else
            {
                this.ResetPresenterInfo();
            }
        }

        private void Presenter_DataRefreshed(object sender, EventArgs e)
        {
            if (null == Presenters) { return; }
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(this.UpdatePresenterInfo));
            }
            else
            {
                this.UpdatePresenterInfo();
            }
        }

        private void CCWUserControl_MouseEnter(object sender, EventArgs e)
        {
            // The keyword is looked up by GetHelpItemName, which returns the control's Name unless
            // a subclass overrides it.
            string helpKeyworld = TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext.HelpTopicProvider.Instance.GetTopic(this.GetHelpItemName());
            TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext.CCWHelpContextProvider.Instance.SetKeyword(helpKeyworld);
        }

        protected virtual void InitializeControlText()
        {
        }

        protected virtual IEnumerable<PresenterBase> GetPresenters()
        {
            // The default supplies no presenters, so a plain instance loads with an empty set.
            return new List<PresenterBase>();
        }

        public void AddPresenter(PresenterBase presenter)
        {
            // Listens to value changes and to refreshes.
            this.AddPresenter(presenter, true, true);
        }

        public void AddPresenter(PresenterBase presenter, bool listenForValueChanged, 
            bool listenForDataRefreshed)
        {
            // A null presenter is ignored, and so is any call made after teardown or in design
            // mode. Adding the same presenter twice stores it twice and subscribes twice: each
            // refresh is then handled twice, and the second copy of each value change is dropped
            // by the sequence check because its number equals the one just recorded.
            if (null == presenter || null == Presenters)
            {
                return;
            }
            this.Presenters.Add(presenter);
            if (listenForValueChanged)
            {
                presenter.ValueChanged += new EventHandler<ValueChangedEventArgs>(Presenter_ValueChanged);
            }
            if (listenForDataRefreshed)
            {
                presenter.DataRefreshing += new EventHandler(this.Presenter_DataRefreshing);
                presenter.DataRefreshed += new EventHandler(this.Presenter_DataRefreshed);
            }
            // AddConsumer is called even when both listen flags are false, so the presenter still
            // records this control as a consumer.
            presenter.AddConsumer(this);
            if (this.IsLoaded)
            {
                this.UpdatePresenterInfo();
            }
        }

        public void RemovePresenter(PresenterBase presenter)
        {
            if (null == presenter || null == Presenters)
            {
                return;
            }

            this.Presenters.Remove(presenter);
            presenter.RemoveConsumer(this);
            // All three handlers are unsubscribed, whatever flags AddPresenter was given.
            presenter.ValueChanged -= new EventHandler<ValueChangedEventArgs>(Presenter_ValueChanged);
            presenter.DataRefreshing -= new EventHandler(this.Presenter_DataRefreshing);
            presenter.DataRefreshed -= new EventHandler(this.Presenter_DataRefreshed);
            if (this.IsLoaded)
            {
                this.UpdatePresenterInfo();
            }
        }

        public void ReplacePresenter(PresenterBase oldPresenter, PresenterBase newPresenter)
        {
            if (null == Presenters)
            {
                return;
            }

            bool updateInfo = false;
            // Passing the same presenter twice changes nothing and skips the update. A null on
            // either side makes this a pure add or a pure remove.
            if (oldPresenter != newPresenter)
            {
                if (null != oldPresenter)
                {
                    this.Presenters.Remove(oldPresenter);
                    oldPresenter.RemoveConsumer(this);
                    oldPresenter.ValueChanged -= new EventHandler<ValueChangedEventArgs>(Presenter_ValueChanged);
                    oldPresenter.DataRefreshing -= new EventHandler(this.Presenter_DataRefreshing);
                    oldPresenter.DataRefreshed -= new EventHandler(this.Presenter_DataRefreshed);
                    updateInfo = true;
                }
                if (null != newPresenter)
                {
                    this.Presenters.Add(newPresenter);
                    // A new presenter is always subscribed to both value changes and refreshes,
                    // unlike AddPresenter with its flags.
                    newPresenter.ValueChanged += new EventHandler<ValueChangedEventArgs>(Presenter_ValueChanged);
                    newPresenter.DataRefreshing += new EventHandler(this.Presenter_DataRefreshing);
                    newPresenter.DataRefreshed += new EventHandler(this.Presenter_DataRefreshed);
                    newPresenter.AddConsumer(this);
                    updateInfo = true;
                }
            }
            if (this.IsLoaded && updateInfo)
            {
                this.UpdatePresenterInfo();
            }
        }

        protected virtual void ResetPresenterInfo()
        {
        }

        protected virtual void UpdatePresenterInfo()
        {
        }

        protected T GetPresenter<T>() where T : PresenterBase
        {
            if (null == Presenters)
            {
                return default(T);
            }
            // Presenters is a List, so this returns the earliest-added presenter of type T, or
            // null when there is none or after teardown.
            return this.Presenters.OfType<T>().FirstOrDefault();
        }

        private void HandleSequentialValueChanged(PresenterBase presenter, ValueChangedEventArgs e)
        {
            // The first change seen for a property is always accepted. Example: after 5 is
            // accepted for a property, 4 and a second 5 are dropped, while 6 is accepted and
            // recorded. The number is stored before the hook runs, so a change raised from inside
            // the hook is compared against it.
            if (this.lastValueChangeSeqNum.ContainsKey(e.NewValue.PropDesc)
                && e.SequenceNumber <= this.lastValueChangeSeqNum[e.NewValue.PropDesc])
            {
                Logger.DebugFormat("Discarding out-of-sequence value change for [{0}].", e.NewValue.PropDesc);
            }
            else
            {
                this.lastValueChangeSeqNum[e.NewValue.PropDesc] = e.SequenceNumber;
                this.HandleValueChanged(presenter, e);
            }
        }

        /// <summary>
        /// Receives only changes that passed the sequence check, on the control's own thread.
        /// </summary>
        protected virtual void HandleValueChanged(PresenterBase presenter, ValueChangedEventArgs e)
        {
        }

        protected virtual string GetHelpItemName()
        {
            // Default help item is the control's Name.
            return this.Name;
        }
    }
}
