/*
 * Describes one reference change: the action, the variable names it concerns and, for a replace,
 * the names being replaced.
 */
using System;
using System.Collections.Generic;

namespace SELDALOR.RunModeDownload.VariableMarker
{
    public enum VarRefChangedAction
    {
        Add = 0,
        Remove,
        /// <summary>
        /// Update and Rename below share this value, so a switch case on Replace covers all three,
        /// and they cannot be told apart at run time.
        /// </summary>
        Replace,
        // The data model's names for a replace (new names for old ones).
        Update = Replace,
        Rename = Replace
    }

    public class VarRefChangedEventArgs : EventArgs
    {
        private readonly VarRefChangedAction _changeAction;
        private readonly IEnumerable<string> _varName;
        private readonly IEnumerable<string> _oriVarName;

        /// <summary>
        /// oriVarNames defaults to null, and the handler in VarRefMonitor reads it only for
        /// Replace, as the old names to remove.
        /// </summary>
        public VarRefChangedEventArgs(VarRefChangedAction changeAction, IList<string> varNames, IList<string> oriVarNames = null)
        {
            _changeAction = changeAction;
            _varName = varNames;
            _oriVarName = oriVarNames;
        }

        public VarRefChangedAction VarChangeAction
        {
            get
            {
                return _changeAction;
            }
        }

        public IEnumerable<string> VariableNames
        {
            get
            {
                return _varName;
            }
        }

        public IEnumerable<string> OriginalVarNames
        {
            get
            {
                return _oriVarName;
            }
        }
    }
}
