using log4net;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Diagnostic extension of the <see cref="DsiParameterItemValueEnum"/>
    /// </summary>
    class DsiDiagnosticItemValueEnum : DsiParameterItemValueEnum, IDsiDiagnosticEnumItem
    {
        private static ILog logger = LogManager.GetLogger(typeof(DsiDiagnosticItemValueEnum));

        /// <summary>
        /// Internal-use constructor (limited parameters avoid ambiguous overloading with DsiParameterItem.cs)
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="parameter"></param>
        protected internal DsiDiagnosticItemValueEnum(DsiParameters owner, ushort parameter)
            : base(owner, parameter)
        {
        }

        new public IDsiDiagnostics Owner { get { return base.Owner as IDsiDiagnostics; } }

        /// <summary>
        /// Type save accessor
        /// </summary>
        public new IDsiDiagnosticValue<DsiInternalValue> InternalValue { get { return base.InternalValue as IDsiDiagnosticValue<DsiInternalValue>; } }

        /// <summary>
        /// Type save accessor
        /// </summary>
        public new IDsiDiagnosticValue<DsiScaledValue> ScaledValue { get { return base.ScaledValue as IDsiDiagnosticValue<DsiScaledValue>; } }

        /// <summary>
        /// Both factory overrides yield diagnostic value types so the typed InternalValue and
        /// ScaledValue accessors do not return null.
        /// </summary>
        protected override DsiParameterInternalValue CreateInternal(KindredData<DsiInternalValue> value)
        {
            return new DsiDiagnosticInternalValue(this, value);
        }

        protected override DsiParameterScaledValue CreateScaled(KindredData<DsiScaledValue> value)
        {
            return new DsiDiagnosticScaledValue(this, value);
        }
    }
}
