/*
 * Tracks a controller's memory budget as uint counters and derives free and overrun figures from
 * them on each read. Code and data share MaxAvailableUserMemory, while data alone is also capped
 * by MaxAvailableMemoryForData. Derived getters clamp at zero rather than letting uint subtraction
 * wrap. Code values convert to 12-byte program steps.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public class MemoryUsage
    {
        public const string DeviceCodeLimit = "DeviceCodeLimit";
        public const string DeviceDataLimit = "DeviceDataLimit";

        /// <summary>
        /// Bytes per program step. Every Steps value divides by it with integer division, so
        /// remainders drop, e.g. 100 bytes of code gives 8 steps.
        /// </summary>
        private const uint Stepmultiple = 12;
        private const uint DefaultRunModeChangeAllocationSize = 2048;

        /// <summary>
        /// Backing value for RunModeChangeAllocationSize, read only while IsRunModeChangeUsageValid
        /// is true.
        /// </summary>
        private uint _RunModeChangeAllocationSize;
        public MemoryUsage()
        {
            MaxAvailableUserMemory = MaxAvailableMemoryForData = 0;
            MemoryUsageByCode = MemoryUsageByData = 0;

            TemporaryVariablesSize = 0;
            TemporaryVariablesUsage = 0;
            TemporaryVariablesAllocatedBytes = 0;

            RunModeChangeReservedSpaceSize = DefaultRunModeChangeAllocationSize;
            RunModeChangeMaxVariableSize = 0;
            RunModeChangeDataUsage = 0;
        }

        public uint MaxAvailableUserMemory { get; set; }
        public uint MaxAvailableMemoryForData { get; set; }
        public uint MemoryUsageByCode { get; set; }
        public uint MemoryUsageByData { get; set; }
        public uint MemoryUsed { get { return MemoryUsageByCode + MemoryUsageByData; } }
        public uint AvailableMemForDataCode
        {
            // Free space in the shared code and data pool, clamped to 0 when usage reaches or
            // passes the total. For example, total 1000 and used 1200 gives 0 instead of a wrapped
            // uint.
            get { return (MaxAvailableUserMemory <= MemoryUsed) ? 0 : MaxAvailableUserMemory - MemoryUsed; }
        }

        public uint MemoryUsageByCodeSteps
        {
            get
            {
                return (MemoryUsageByCode / Stepmultiple);
            }
        }

        //Data
        public uint AvaliableMemForData
        {
            get { return (MaxAvailableMemoryForData <= MemoryUsageByData) ? 0 : MaxAvailableMemoryForData - MemoryUsageByData; }
        }

        //Code
        public uint AvaliableMemForCode
        {
            // Code has no separate cap, so its free space is the shared pool's free space.
            get { return this.AvailableMemForDataCode; }
        }

        public uint AvaliableMemForCodeByStep
        {
            get { return this.AvailableMemForDataCode / Stepmultiple; }
        }

        public uint MaxMemoryForCode
        {
            // Charges data against the total only up to the data cap. For example, with total 1000
            // and data cap 300, data use 200 leaves 800 for code, and data use 400 leaves 700.
            get { return this.MaxAvailableUserMemory - (this.MaxAvailableMemoryForData > this.MemoryUsageByData ? this.MemoryUsageByData : this.MaxAvailableMemoryForData); }
        }

        public uint DataExceedMemory
        {
            get { return (MemoryUsageByData <= MaxAvailableMemoryForData) ? 0 : MemoryUsageByData - MaxAvailableMemoryForData; }
        }

        public uint CodeExceedMemory
        {
            // Measured against MaxMemoryForCode. For example, total 1000, data cap 300, data use
            // 200 and code use 900 gives 900 - 800 = 100 bytes over, which CodeExceedMemoryBySteps
            // turns into 8 steps.
            get { return (MemoryUsageByCode <= MaxMemoryForCode) ? 0 : MemoryUsageByCode - MaxMemoryForCode; }
        }

        public uint CodeExceedMemoryBySteps
        {
            get { return this.CodeExceedMemory / Stepmultiple; }
        }

        public uint TemporaryVariablesSize { get; set; }
        public uint TemporaryVariablesAllocatedBytes { get; set; }
        public uint TemporaryVariablesUsage { get; set; }
        public uint TemporaryVariablesFree
        {
            get { return (TemporaryVariablesAllocatedBytes <= TemporaryVariablesUsage) ? 0 : TemporaryVariablesAllocatedBytes - TemporaryVariablesUsage; }
        }

        public uint RunModeChangeReservedSpaceSize { get; set; }
        public uint RunModeChangeMaxVariableSize { get; set; }
        public uint RunModeChangeAllocationSize
        {
            get
            {
                // Until IsRunModeChangeUsageValid is set, which it is not by default, reads return
                // 2048 whatever value was assigned.
                if (this.IsRunModeChangeUsageValid)
                {
                    return this._RunModeChangeAllocationSize;
                }
                else
                {
                    return DefaultRunModeChangeAllocationSize;
                }
            }

            set
            {
                _RunModeChangeAllocationSize = value;
            }
        }
        public uint RunModeChangeDataUsage { get; set; }
        public uint RunModeChangeFree
        {
            // Uses the getter above, so with the validity flag off, free space is 2048 minus the
            // data usage, clamped at 0.
            get { return (RunModeChangeAllocationSize <= RunModeChangeDataUsage) ? 0 : (RunModeChangeAllocationSize - RunModeChangeDataUsage); }
        }

        public bool IsMemoryUsageByCodeValid { get; set; }
        public bool IsMemoryUsageByDataValid { get; set; }
        public bool IsTemporaryVariablesUsageValid { get; set; }
        public bool IsRunModeChangeUsageValid { get; set; }

        // Embedded file (project files kept on the controller) and retentive data memory, filled by the build like the others.
        public bool IsEmbeddedFileUsageValid { get; set; }
        public uint MaxAvailableEmbeddedFileSize { get; set; }
        public uint MemoryUsageByEmbeddedFileSize { get; set; }
        public uint EmbeddedFileFreeMemorySize
        {
            get { return (MaxAvailableEmbeddedFileSize <= MemoryUsageByEmbeddedFileSize) ? 0 : MaxAvailableEmbeddedFileSize - MemoryUsageByEmbeddedFileSize; }
        }

        public bool IsRetentiveMemoryValid { get; set; }
        public uint MaxRententiveDataMemoryInBytes { get; set; }
        public uint MaxRententiveDataMemoryInBlocks { get; set; }
        public uint MemoryUsageByRetainBytes { get; set; }
        public uint MemoryUsageByRetainBlocks { get; set; }

        /// <summary>The controller has the large user memory.</summary>
        public bool IsLargeMemory { get; set; }

        /// <summary>Bytes of one program step.</summary>
        public uint StepByteNumber
        {
            get { return Stepmultiple; }
        }

        public void Update()
        {
        }
    }
}
