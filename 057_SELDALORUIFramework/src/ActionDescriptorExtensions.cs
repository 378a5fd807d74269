/*
 * Hands out one cached enable setter per WinForms component, creating it on first request and
 * dropping it when the component is disposed. When called from another thread, the setter marshals
 * the Enabled change to the component's UI thread with BeginInvoke; tool strip items use their
 * owning strip's thread. A component that is neither a control nor an owned tool strip item gets
 * null, and nothing is cached for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    internal static class ActionDescriptorExtensions
    {
        /// <summary>
        /// Static; each entry is removed when its component is disposed.
        /// </summary>
        private static Dictionary<Component, Action<bool>> SetEnabledDelegates = new Dictionary<Component, Action<bool>>();

        internal static Action<bool> FetchSetEnabledDelegate(this Component component)
        {
            Action<bool> retVal = null;
            // A cache hit returns the same delegate instance each time, which lets callers
            // deduplicate by reference.
            if (SetEnabledDelegates.ContainsKey(component))
            {
                retVal = SetEnabledDelegates[component];
            }
            else if (component is Control)
            {
                var control = component as Control;
                retVal = (isEnabled) =>
                {
                    if (control.InvokeRequired)
                    {
                        control.BeginInvoke(new Action(() => control.Enabled = isEnabled));
                    }
                    else
                    {
                        control.Enabled = isEnabled;
                    }
                };
                SetEnabledDelegates.Add(component, retVal);
                // Removing the entry on dispose keeps the static dictionary from holding disposed
                // components.
                component.Disposed += (sender, e) => SetEnabledDelegates.Remove(component);
            }
            else if (component is ToolStripItem)
            {
                var item = component as ToolStripItem;
                // Without an owner there is no control to marshal through, so null is returned,
                // nothing is cached, and a later call tries again.
                if (item.Owner != null)
                {
                    retVal = (isEnabled) =>
                    {
                        // Owner is read when the setter runs, not when it was created, so an item
                        // moved to another strip uses its current strip.
                        if (item.Owner.InvokeRequired)
                        {
                            item.Owner.BeginInvoke(new Action(() => item.Enabled = isEnabled));
                        }
                        else
                        {
                            item.Enabled = isEnabled;
                        }
                    };
                    SetEnabledDelegates.Add(component, retVal);
                    component.Disposed += (sender, e) => SetEnabledDelegates.Remove(component);
                }
            }
            return retVal;
        }
    }
}
