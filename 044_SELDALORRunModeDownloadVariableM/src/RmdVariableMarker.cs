using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

using ZalveLia.Acf.Control;
using ZalveLia.CCW.RMD.Vsx;
using SELDALOR.RunModeDownload.VariableMarker;

namespace SELDALOR.RunModeDownload.VariableMarker
{
    /// <summary>
    /// This class wraps several Marking services provided by the DM. Mark a variable with a Rmd attribute.
    /// </summary>
    public class RmdVariableMarker : IVariableMarker
    {
//--------------------------------------------------------------------------------------------------
//    FIELDS
//--------------------------------------------------------------------------------------------------
        #region FIELDS

        private object _synObj = new object();

        #endregion


//--------------------------------------------------------------------------------------------------
//    PROPERTIES and other functions
//--------------------------------------------------------------------------------------------------
        #region PROPERTIES

        /// <summary>
        /// Secondary IAcfService that extends the services on the 'variable' object of ACF ies
        /// as such this is not an ACF ies service, but a custom 3rd party variable property marking service.
        /// </summary>
        protected IRmdVariableMarking RmdVariableMarking;

        /// <summary>
        /// When null, every variable passes; otherwise variables it rejects are neither counted nor
        /// marked.
        /// </summary>
        private System.Func<IAcfVariable, bool> _predicate;

        #endregion

//--------------------------------------------------------------------------------------------------
//    CONSTRUCTORS
//--------------------------------------------------------------------------------------------------
        #region CONSTRUCTORS

        public RmdVariableMarker(System.Func<IAcfVariable, bool> predicate)
            : this(predicate, null)
        {
        }

        public RmdVariableMarker(System.Func<IAcfVariable, bool> predicate, IRmdVariableMarking rmdVariableMarkingSrv)
        {
            this.RmdVariableMarking = rmdVariableMarkingSrv;
            this._predicate = predicate;
        }

        #endregion


//--------------------------------------------------------------------------------------------------
//    METHODS
//--------------------------------------------------------------------------------------------------
        #region METHODS

        /// <summary>
        /// Update the variable's Rmd property to be the same as it's refcount->Rmd property
        /// </summary>
        /// <param name="varName"></param>
        public void UpdateVariableRmdRestrictState(string varName)
        {
            if (null == this.RmdVariableMarkingSrv)
            {
                return;
            }

            IAcfVariable acfVar = AcfUtil.GetIAcfVariable(varName);
            if (acfVar == null)
            {
                return;
            }

            // Variables rejected by the filter keep whatever mark they already have.
            if (this._predicate != null && !(this._predicate(acfVar)))
            {
                return;
            }

            string rootVarName = AcfUtil.GetVariableRootName(varName);
            // Counts are keyed by root name, so every member of a structured variable shares one
            // count with its root.
            RmdVariableReferenceCount refCount = FindReferenceCountObj(rootVarName);
            // No entry or a zero count means nothing references the variable, so the mark is
            // cleared.
            if (refCount == null || refCount.ReferenceCount == 0)
            {
                UnmarkVariable(acfVar);
                return;
            }

            MarkVariable(acfVar);
        }

        public void MarkVariableWithRefCount(string varName)
        {
            // Without the marking service nothing is counted either, so counts and marks stay in
            // step.
            if (null == this.RmdVariableMarkingSrv)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(varName))
            {
                return;
            }

            IAcfVariable acfVar = GetAcfVariable(varName);
            if (acfVar == null)
            {
                return;
            }

            if (this._predicate != null && !(this._predicate(acfVar)))
            {
                return;
            }

            // The count is raised before marking; marking an already marked variable is skipped in
            // MarkVariable.
            this.IncrementReferenceCount(varName);
            this.MarkVariable(acfVar);
        }

        public void UnmarkVariableWithRefCount(string varName)
        {
            if (null == this.RmdVariableMarkingSrv)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(varName))
            {
                return;
            }


            IAcfVariable acfVar = GetAcfVariable(varName);
            if (acfVar == null)
            {
                return;
            }

            if (this._predicate != null && !(this._predicate(acfVar)))
            {
                return;
            }

            // A variable with no entry returns zero here, so an unmatched remove still clears the
            // mark.
            int incRef = this.DecrementReferenceCount(varName);

            // Other parts still reference the variable, so the mark stays.
            if (incRef > 0)
            {
                // we should still be referencing the variable
                return;
            }

            UnmarkVariable(acfVar);
        }


        /// <summary>
        /// Clear the reference counts of all variables
        /// </summary>
        public static void ResetReferenceCount()
        {
            // The list is static, so this clears the counts of every marker instance without
            // taking any lock.
            _variableReferenceCounts.Clear();
        }

        #endregion



        #region OVERRIDES AND VIRTUAL METHODS

        /// <summary>
        /// Get the IAcfVariable from the given variable name
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        protected virtual IAcfVariable GetAcfVariable(string varName)
        {
            return AcfUtil.GetIAcfVariable(varName);
        }

        protected virtual string GetAcfVariableName(IAcfVariable acfVar)
        {
            return AcfUtil.GetVariableName(acfVar);
        }

        /// <summary>
        /// The singleton instance of the variable marking service
        /// </summary>
        protected virtual IRmdVariableMarking RmdVariableMarkingSrv
        {
            get
            {
                if (this.RmdVariableMarking == null)
                {
                    // The service is fetched on first use and cached; a null result is fetched
                    // again on the next call.
                    this.RmdVariableMarking = AcfUtil.GetRmdVariableMarkingService();
                }

                return this.RmdVariableMarking;
            }
        }

        #endregion


        #region PRIVATE METHODS

        private void MarkVariable(IAcfVariable acfVar)
        {
            // Marking is skipped when the variable is already marked, so repeated adds cost one
            // query.
            if (RmdVariableMarkingSrv.IsMarkedVariable(acfVar))
            {
                return;
            }

            RmdVariableMarkingSrv.MarkVariable(acfVar);
        }

        private void UnmarkVariable(IAcfVariable acfVar)
        {
            if (!RmdVariableMarkingSrv.IsMarkedVariable(acfVar))
            {
                return;
            }

            // The whole entry is dropped before unmarking, so the next add recreates it with a
            // count of one.
            string acfVarName = GetAcfVariableName(acfVar);
            // Removal here matches names ignoring case, while lookups match them exactly.
            ResetReferenceCount(acfVarName);

            RmdVariableMarkingSrv.UnmarkVariable(acfVar);
        }

        /// <summary>
        /// Increment the variable reference count. If the variable does not have a reference count, it will create one
        /// that is initialised with a reference count of 1.
        /// </summary>
        /// <param name="varName">The variable name</param>
        private void IncrementReferenceCount(string varName)
        {
            // The lock is the static list itself, which is shared by all markers.
            lock (_variableReferenceCounts)
            {
                string rootVarName = AcfUtil.GetVariableRootName(varName);

                RmdVariableReferenceCount refCnt = FindReferenceCountObj(rootVarName);
                if (refCnt == null)
                {
                    // A new entry already counts one, so it is not incremented again.
                    _variableReferenceCounts.Add(new RmdVariableReferenceCount(rootVarName));
                }
                else
                {
                    refCnt.IncrementReference();
                }

                return;
            }
        }

        private int DecrementReferenceCount(string varName)
        {
            int refCount = 0;

            lock (_variableReferenceCounts)
            {
                string rootVarName = AcfUtil.GetVariableRootName(varName);
                RmdVariableReferenceCount refCnt = FindReferenceCountObj(rootVarName);

                if (refCnt != null)
                {
                    refCount = refCnt.DecrementReference();
                }
            }
            return refCount;
        }

        /// <summary>
        /// Remove all the reference count for the variable
        /// </summary>
        /// <param name="varName"></param>
        private static void ResetReferenceCount(string varName)
        {
            if (_variableReferenceCounts == null)
            {
                return;
            }

            if (_variableReferenceCounts.Count > 0)
            {
                string targetName = AcfUtil.GetVariableRootName(varName);
                // Only the entry for this root name is removed; other variables keep their counts.
                lock (_variableReferenceCounts)
                {
                    _variableReferenceCounts.RemoveAll(refCnt => 0 == string.Compare(refCnt.VariableName, targetName, StringComparison.OrdinalIgnoreCase));
                }
            }
        }

        /// <summary>
        /// Find the given RmdVariableReferenceCount in the internal list.
        /// </summary>
        /// <param name="targetName">target variable name</param>
        /// <returns>return the found reference count or null if not found</returns>
        private static RmdVariableReferenceCount FindReferenceCountObj(string targetName)
        {
            // Exact, case-sensitive match: names differing only in case get separate entries.
            RmdVariableReferenceCount rdmRefCount = _variableReferenceCounts.Find(refCnt => string.Compare(refCnt.VariableName, targetName, StringComparison.Ordinal) == 0);
            return rdmRefCount;
        }

        #endregion
        
        #region STATIC FIELDS

        /// <summary>
        /// Shared by all markers, so counts survive a new marker being created.
        /// </summary>
        static List<RmdVariableReferenceCount> _variableReferenceCounts = new List<RmdVariableReferenceCount>();

        #endregion
    }
}
