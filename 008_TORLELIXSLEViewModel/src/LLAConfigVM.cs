/*
 * View models that turn a function block's input connections into the three bytes of an LLAParams
 * object. The base class holds one LLAParams instance, and its Param0 to Param2 properties read
 * and write that instance directly. GetConfigData gathers connected instance ids, converts them
 * with FWMatrixHelper.ConvertSMFListToLLAParams, stamps the block type and returns that same
 * instance. The muting variant takes its ids from the mute block wired to its only input pin
 * instead of from InputsConfigs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public abstract class LLAParamsConfigVMBase : LFParamsConfigVMBase
    {
        #region Constructors
        public LLAParamsConfigVMBase(FunctionBlockVM parent)
            : base(parent)
        {
            // Created here so the Param getters never dereference null before SetConfigData runs.
            LlaParams = new LLAParams();
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the configuration parameters for logical AND.
        /// </summary>
        protected LLAParams LlaParams { get; set; }

        #region Configuration Parameters
        /// <summary>
        /// Gets or sets the 3rd parameter of the configuration parameters.
        /// </summary>
        public override byte Param2
        {
            get { return LlaParams.Param2; }
            set
            {
                // Notification fires only on a real change, so assigning the current value raises
                // nothing.
                if (LlaParams.Param2 != value)
                {
                    LlaParams.Param2 = value;
                    OnPropertyChanged("Param2");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 2nd parameter of the configuration parameters.
        /// </summary>
        public override byte Param1
        {
            get { return LlaParams.Param1; }
            set
            {
                if (LlaParams.Param1 != value)
                {
                    LlaParams.Param1 = value;
                    OnPropertyChanged("Param1");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 1st parameter of the configuration parameters.
        /// </summary>
        public override byte Param0
        {
            get { return LlaParams.Param0; }
            set
            {
                if (LlaParams.Param0 != value)
                {
                    LlaParams.Param0 = value;
                    OnPropertyChanged("Param0");
                }
            }
        }

        #endregion Configuration Parameters
        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the configuration data as LLAParams object.
        /// </summary>
        /// <returns>the gotten data.</returns>
        public override SafetyParams GetConfigData()
        {
            // Null entries are dropped, so for InputsConfigs {3, null, 7} the converter receives
            // [3, 7].
            var connectedInstanceIds = FunctionBlockVm.InputsConfigs.Where(element => element.HasValue).Select<byte?, byte>(element => element.Value);
            FWMatrixHelper.ConvertSMFListToLLAParams(connectedInstanceIds.ToList(), out var param0, out var param1, out var param2);
            // These writes go to LlaParams itself, not through this view model's setters, so no
            // property change is raised.
            LlaParams.Type = FunctionBlockVm.Type;
            LlaParams.Param2 = param2;
            LlaParams.Param1 = param1;
            LlaParams.Param0 = param0;

            // The returned object is this view model's own LlaParams, so later edits to Param0 to
            // Param2 show up in what the caller holds.
            return LlaParams;
        }

        /// <summary>
        /// Assigns the input safetyParams to this configuration view model.
        /// </summary>
        /// <param name="safetyParams">the input SafetyParams object.</param>
        public override void SetConfigData(SafetyParams safetyParams)
        {
            // Anything that is not LLAParams, including null, is ignored; assignment goes through
            // the setters so bindings are notified.
            var lhaParams = safetyParams as LLAParams;
            if (lhaParams != null)
            {
                Param2 = lhaParams.Param2;
                Param1 = lhaParams.Param1;
                Param0 = lhaParams.Param0;
            }
        }

        #endregion Methods
    }


    public class LLAORWithMuteParamsConfigVM : LLAParamsConfigVMBase
    {
        public LLAORWithMuteParamsConfigVM(FunctionBlockVM parent)
                : base(parent)
        {
        }

        /// <summary>
        /// Minimum and maximum are both 1, so exactly one input pin is allowed.
        /// </summary>
        protected override int MaxInputCount => 1;

        protected override int MinInputCount => 1;

        private List<byte> GetConnectedFBInstanceIDs()
        {
            List<byte> instanceIds = new List<byte>();
            try
            {
                // Expects pin 0 to have a connection line whose output belongs to a
                // MuteFunctionBlockVM; otherwise an exception here or below is caught and
                // rethrown.
                InputPinVM inputPinVm = FunctionBlockVm.InputPinVMs[0];
                MuteFunctionBlockVM muteFB = inputPinVm.ConnectLines[0].VMOutput.VMParent as MuteFunctionBlockVM;

                bool isOverrideConfigured = muteFB.MutingConfigVm.IsOverrideEnabled;

                // Ids are consecutive from the mute block's id, e.g. 10 gives [10, 11], plus 12
                // when override is enabled.
                instanceIds.Add((byte)muteFB.InstanceID);
                instanceIds.Add((byte)(muteFB.InstanceID + 1));
                if (isOverrideConfigured)
                {
                    instanceIds.Add((byte)(muteFB.InstanceID + 2));
                }

                return instanceIds;
            }
            catch (Exception exception)
            {
                var error = $"Exception occurred while get the instance Id list for the function '{FunctionBlockVm.ShortName}'-Instance Id '{FunctionBlockVm.InstanceID}', detailed information is: {exception.Message}";
                // Logged at Debug level, then rethrown as a plain Exception carrying only the
                // composed message.
                Logger.Debug(error);
                throw new Exception(error);
            }
        }

        public override SafetyParams GetConfigData()
        {
            // InputsConfigs is not consulted here; the ids come only from the connected mute
            // block.
            FWMatrixHelper.ConvertSMFListToLLAParams(this.GetConnectedFBInstanceIDs(), out var param0, out var param1, out var param2);
            LlaParams.Type = FunctionBlockVm.Type;
            LlaParams.Param2 = param2;
            LlaParams.Param1 = param1;
            LlaParams.Param0 = param0;

            return LlaParams;
        }
    }
}
