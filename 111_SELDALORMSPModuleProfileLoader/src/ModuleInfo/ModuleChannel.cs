/*
 * Byte counts and offsets for a module's inputs, outputs, status and controls, plus counts of
 * unused inputs and outputs. Each value is limited to the range 0 to 255, and only code in this
 * assembly can set them.
 */
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.ModuleInfo
{
    internal class ModuleChannel : IModuleChannel
    {
        public byte NumOfInputs { get; internal set; }

        public byte InputsOffset { get; internal set; }

        public byte NumOfInputConfigGrps { get; internal set; }

        public byte NumOfOutputs { get; internal set; }

        public byte OutputsOffset { get; internal set; }

        public byte NumOfOutputConfigGrps { get; internal set; }

        public byte NumOfStatus { get; internal set; }

        public byte StatusOffset { get; internal set; }

        public byte NumOfControls { get; internal set; }

        public byte ControlOffset { get; internal set; }

        public byte NumOfUnusedInputs { get; internal set; }

        public byte NumOfUnusedOutputs { get; internal set; }
    }
}
