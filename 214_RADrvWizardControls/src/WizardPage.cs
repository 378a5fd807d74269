using System.Collections.Generic;
using System.Windows.Forms;
using RADrvAPI;

namespace RADrvWizardControls
{
    /// <summary>A control that shows and edits drive parameters on a wizard page.</summary>
    internal interface IParameterControl
    {
        /// <summary>Binds the control to the cached parameters of its (new) ParameterID and shows their values.</summary>
        void DeviceContextSet();

        /// <summary>Moves the edited text into the cache; false (and an error mark) when it is refused.</summary>
        bool Commit();

        IEnumerable<CachedParameter> BoundParameters { get; }
    }

    /// <summary>A page of a drive wizard.</summary>
    public class WizardPage : UserControl
    {
        protected int portNumber;

        internal TreeWizardForm Owner { get; set; }
        public RADrvAPIForm Wizard => Owner as RADrvAPIForm;
        public DeviceAccess DeviceAccessObj => Wizard?.DeviceAccessObj;

        /// <summary>True once the user changed a value on this page that is not applied yet.</summary>
        public bool Dirty { get; set; }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode || Wizard == null) return;
            foreach (var control in ParameterControls(this))
                control.DeviceContextSet();
        }

        public virtual void OnPageShow()
        {
        }

        public virtual void OnPageUnshow()
        {
        }

        /// <summary>Writes the page's edited values to the drive; false when a value was refused.</summary>
        public virtual bool ApplyChanges()
        {
            bool applied = true;
            foreach (var control in ParameterControls(this))
            {
                if (!control.Commit())
                {
                    applied = false;
                    continue;
                }
                foreach (var cp in control.BoundParameters)
                {
                    int status = cp.Apply();
                    if (status != DeviceAccess.Success)
                    {
                        applied = false;
                        Wizard.WizardInfoProvider.SetError((Control)control, "The drive refused the value of " + cp.ID + " (error " + status + ").");
                    }
                }
            }
            if (applied) Dirty = false;
            return applied;
        }

        internal static IEnumerable<IParameterControl> ParameterControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is WizardPage) continue;
                if (child is IParameterControl pc) yield return pc;
                foreach (var inner in ParameterControls(child)) yield return inner;
            }
        }

        internal static WizardPage PageOf(Control control)
        {
            for (var c = control; c != null; c = c.Parent)
                if (c is WizardPage page) return page;
            return null;
        }

        /// <summary>Moves a control's handler from its old cached parameter to the one of the given id (null when unbound).</summary>
        internal static CachedParameter Bind(Control control, ParameterID id, CachedParameter old, ParameterValueEventHandler handler)
        {
            if (old != null) old.ParameterValueChangeEvent -= handler;
            var wizard = PageOf(control)?.Wizard;
            if (wizard == null || id == null || !id.IsValid) return null;
            bool exists;
            wizard.DeviceAccessObj.GetDoesParameterExists(id, out exists);
            if (!exists) return null;
            var cp = wizard.GetCachedParameter(id);
            cp.ParameterValueChangeEvent += handler;
            return cp;
        }

        internal static void MarkEdited(Control control, string error)
        {
            var page = PageOf(control);
            if (page?.Wizard == null) return;
            if (error == null) page.Dirty = true;
            page.Wizard.WizardInfoProvider.SetError(control, error ?? "");
        }
    }
}
