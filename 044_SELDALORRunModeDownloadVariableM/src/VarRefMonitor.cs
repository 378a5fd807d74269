/*
 * Relays reference changes from registered consumers to one marker that keeps per-variable
 * reference counts and the Rmd mark. Register subscribes the handler to a consumer's event. Each
 * event is dispatched by action: added names go through MarkVariableWithRefCount and removed names
 * through UnmarkVariableWithRefCount. The marker is created on first use with a filter that limits
 * marking to user-defined variables. Its counts live in a static list shared by every marker.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.RunModeDownload.VariableMarker
{
    public class VarRefMonitor : IVarRefMonitor
    {
        private RmdVariableMarker _variableMarker = null;

        /// <summary>
        /// Created when the type initialises, so every consumer registered through it feeds the
        /// same marker.
        /// </summary>
        public static VarRefMonitor Instance = new VarRefMonitor();

        /// <summary>
        /// Return a delegate that will validate the acf variable
        /// </summary>
        /// <remarks>Only the user defined variables should be used for the download restriction feature.</remarks>
        /// <returns></returns>
        protected virtual Func<ZalveLia.Acf.Control.IAcfVariable, bool> GetFilter()
        {
            // Only the user defined variables should be used for the download restriction feature
            return AcfUtil.IsUserDefinedVar;
        }

        protected virtual RmdVariableMarker VariableMarker
        {
            get
            {
                if (this._variableMarker == null)
                {
                    // GetFilter is read once, on first access, so an override must not depend on
                    // state set after that point.
                    this._variableMarker = new RmdVariableMarker(this.GetFilter());
                }

                return this._variableMarker;
            }
        }

        private void VarRefChanged(object sender, VarRefChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }


            switch (e.VarChangeAction)
            {
                case VarRefChangedAction.Add:
                    foreach (string varName in e.VariableNames)
                    {
                        DoAdd(varName);
                    }
                    break;

                case VarRefChangedAction.Remove:
                    foreach (string varName in e.VariableNames)
                    {
                        DoRemove(varName);
                    }
                    break;

                // Old names go first: replacing X with X drops its count from 1 to 0, unmarks it
                // if marked and clears the count. Add then recreates the count at 1 and marks it
                // again.
                case VarRefChangedAction.Replace:

                    foreach (string original in e.OriginalVarNames)
                    {
                        DoRemove(original);
                    }

                    foreach (string varName in e.VariableNames)
                    {
                        DoAdd(varName);
                    }
                    break;

                default:
                    break;
            }

            return;
        }

        private void DoAdd(string varName)
        {
            if (string.IsNullOrWhiteSpace(varName))
            {
                return;
            }

            this.VariableMarker.MarkVariableWithRefCount(varName);
        }

        private void DoRemove(string varName)
        {
            if (string.IsNullOrWhiteSpace(varName))
            {
                return;
            }

            this.VariableMarker.UnmarkVariableWithRefCount(varName);
        }

        public void Register(IVariableConsumer varConsumer)
        {
            if (varConsumer == null)
            {
                return;
            }

            // Registering the same consumer twice attaches the handler twice, so each change is
            // counted twice.
            varConsumer.VariableReferenceChanged += VarRefChanged;
        }
    }
}
