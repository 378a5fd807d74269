/*
 * Immutable set of access flags, data type and scaling values for one parameter: every property
 * has a private setter and is assigned only by the constructors.
 */
using System;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    [Serializable]
    public class DsiParameterDescriptor
    {
        public Boolean ReadOnly { get; private set; }
        public Boolean ReadOnlyIfRunning { get; private set; }
        public Boolean Hidden { get; private set; }
        public DsiParameterType ParameterType { get; private set; }
        public Boolean RamOnly { get; private set; }
        public ushort ScaleMultiplier { get; private set; }
        public ushort ScaleBase { get; private set; }
        public ushort ScaleDivisor { get; private set; }
        public short ScaleOffset { get; private set; }

        /// <summary>
        /// False unless the ten-argument constructor is given true.
        /// </summary>
        public Boolean NotDatalinkIn { get; private set; }

        /// <summary>
        /// Stores each argument unchanged; no argument is validated or adjusted.
        /// </summary>
        public DsiParameterDescriptor(Boolean readOnly, Boolean readOnlyIfRunning, Boolean hidden, DsiParameterType parameterType, Boolean ramOnly, ushort scaleMultiplier, ushort scaleBase, ushort scaleDivisor, short scaleOffset, Boolean notDatalinkIn)
        {
            this.ReadOnly = readOnly;
            this.ReadOnlyIfRunning = readOnlyIfRunning;
            this.Hidden = hidden;
            this.ParameterType = parameterType;
            this.RamOnly = ramOnly;
            this.ScaleMultiplier = scaleMultiplier;
            this.ScaleBase = scaleBase;
            this.ScaleDivisor = scaleDivisor;
            this.ScaleOffset = scaleOffset;
            this.NotDatalinkIn = notDatalinkIn;
        }
        /// <summary>
        /// Overload for callers without the datalink flag; it forwards every argument and sets
        /// NotDatalinkIn to false.
        /// </summary>
        public DsiParameterDescriptor(Boolean readOnly, Boolean readOnlyIfRunning, Boolean hidden, DsiParameterType parameterType, Boolean ramOnly, ushort scaleMultiplier, ushort scaleBase, ushort scaleDivisor, short scaleOffset)
            : this(readOnly, readOnlyIfRunning, hidden, parameterType, ramOnly, scaleMultiplier, scaleBase, scaleDivisor, scaleOffset, false)
        {
        }
    }
}
