using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// The parameter editor of one function block: turns the block's settings into its firmware
    /// parameters and back.
    /// </summary>
    public abstract class FBParamsConfigVMBase : VMBase
    {
        public FBParamsConfigVMBase(FunctionBlockVM parent)
            : base(parent)
        {
            FunctionBlockVm = parent;
            if (parent != null)
            {
                parent.DeleteEvent += OnFunctionBlockDelete;
            }
        }

        public FunctionBlockVM FunctionBlockVm { get; private set; }

        public abstract SafetyParams GetConfigData();

        public abstract void SetConfigData(SafetyParams safetyParams);

        /// <summary>
        /// Takes the view model arguments of a (new) definition of the block.
        /// </summary>
        public virtual void UpdateArguments(string newArguments)
        {
        }

        protected virtual void OnFunctionBlockDelete(VMBase sender)
        {
            FunctionBlockVm.DeleteEvent -= OnFunctionBlockDelete;
        }

        /// <summary>
        /// The blocks to choose from, grouped under the title; the selected item stays the same
        /// object so that a bound selection keeps pointing at it.
        /// </summary>
        protected ListCollectionView GetGroupedFunctionList(FunctionBlockItemVm selected, List<FunctionBlockVM> functions, string groupTitle)
        {
            return GetNullableGroupedFunctionList(selected, functions, groupTitle, null);
        }

        /// <summary>
        /// As GetGroupedFunctionList, with the "none" item first when one is given.
        /// </summary>
        protected ListCollectionView GetNullableGroupedFunctionList(FunctionBlockItemVm selected, List<FunctionBlockVM> functions, string groupTitle, FunctionBlockItemVm noneItem)
        {
            var items = new List<FunctionBlockItemVm>();
            if (noneItem != null)
            {
                items.Add(noneItem);
            }
            foreach (FunctionBlockVM fbVm in functions)
            {
                if (selected != null && selected.FunctionBlockVm == fbVm)
                {
                    selected.Group = groupTitle;
                    items.Add(selected);
                }
                else
                {
                    items.Add(new FunctionBlockItemVm(fbVm, groupTitle));
                }
            }
            if (selected != null && selected != noneItem && !items.Contains(selected))
            {
                items.Add(selected);
            }
            var view = new ListCollectionView(items);
            view.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            return view;
        }
    }

    /// <summary>
    /// Parameters of a logic block: which blocks feed its inputs, and how many inputs it has.
    /// </summary>
    public abstract class LFParamsConfigVMBase : FBParamsConfigVMBase
    {
        public LFParamsConfigVMBase(FunctionBlockVM parent)
            : base(parent)
        {
        }

        public abstract byte Param0 { get; set; }

        public abstract byte Param1 { get; set; }

        public abstract byte Param2 { get; set; }

        protected virtual int MaxInputCount
        {
            get { return 4; }
        }

        protected virtual int MinInputCount
        {
            get { return 2; }
        }

        /// <summary>
        /// The input counts the block may have.
        /// </summary>
        public List<int> InputsNumbers
        {
            get { return Enumerable.Range(MinInputCount, MaxInputCount - MinInputCount + 1).ToList(); }
        }

        /// <summary>
        /// The number of inputs; the block gets as many input pins.
        /// </summary>
        public int SelectedInputNumber
        {
            get { return FunctionBlockVm.InputPinCount; }
            set
            {
                if (value < MinInputCount || value > MaxInputCount || value == FunctionBlockVm.InputPinCount)
                {
                    return;
                }
                FunctionBlockVm.InputPinCount = value;
                OnPropertyChangedAndTriggerDirty("SelectedInputNumber");
            }
        }
    }

    /// <summary>
    /// Parameters of an LLB block: the input blocks, SMF ones in Param0-2 and LLA ones in
    /// Param3-4.
    /// </summary>
    public abstract class LLBParamsConfigVMBase : LFParamsConfigVMBase
    {
        public LLBParamsConfigVMBase(FunctionBlockVM parent)
            : base(parent)
        {
            LlbParams = new LLBParams();
        }

        protected LLBParams LlbParams { get; set; }

        public override byte Param0
        {
            get { return LlbParams.Param0; }
            set { LlbParams.Param0 = value; }
        }

        public override byte Param1
        {
            get { return LlbParams.Param1; }
            set { LlbParams.Param1 = value; }
        }

        public override byte Param2
        {
            get { return LlbParams.Param2; }
            set { LlbParams.Param2 = value; }
        }

        public override SafetyParams GetConfigData()
        {
            var smfInstances = new List<byte>();
            var llaInstances = new List<byte>();
            foreach (InputPinVM pin in FunctionBlockVm.InputPinVMs)
            {
                if (pin.ConnectLines.Count == 0 || pin.ConnectLines[0].VMOutput == null)
                {
                    continue;
                }
                var source = pin.ConnectLines[0].VMOutput.VMParent as FunctionBlockVM;
                if (source == null)
                {
                    continue;
                }
                if (source.FunctionLane == SafetyFunctionLane.LLA)
                {
                    llaInstances.Add((byte)source.InstanceID);
                }
                else
                {
                    smfInstances.Add((byte)source.InstanceID);
                }
            }
            byte param0, param1, param2, param3, param4;
            FWMatrixHelper.ConvertInputsListToLLBParams(smfInstances, llaInstances, out param0, out param1, out param2, out param3, out param4);
            LlbParams.Type = FunctionBlockVm.Type;
            LlbParams.Param0 = param0;
            LlbParams.Param1 = param1;
            LlbParams.Param2 = param2;
            LlbParams.Param3 = param3;
            LlbParams.Param4 = param4;
            return LlbParams.Clone();
        }

        public override void SetConfigData(SafetyParams safetyParams)
        {
            var llbParams = safetyParams as LLBParams;
            if (llbParams != null)
            {
                LlbParams = llbParams.Clone();
            }
        }
    }
}
