using System;
using RADrvAPI;

namespace RADrvWizardControls
{
    public class ParameterValue_IDChangeEventArgs : EventArgs
    {
        public ParameterValue_IDChangeEventArgs(ParameterValue_ID value)
        {
            ParameterValueID = value;
        }

        public ParameterValue_ID ParameterValueID { get; }
    }

    public delegate void ParameterValue_IDChangeEventHandler(object sender, ParameterValue_IDChangeEventArgs e);

    public class ParameterValueEventArgs : EventArgs
    {
        public ParameterValueEventArgs(string engineeringValue, int internalValue, int oldInternalValue, int parameterNumber)
        {
            EngineeringValue = engineeringValue;
            InternalValue = internalValue;
            OldInternalValue = oldInternalValue;
            ParameterNumber = parameterNumber;
        }

        public string EngineeringValue { get; }
        public int InternalValue { get; }
        public int OldInternalValue { get; }
        public int ParameterNumber { get; }
    }

    public delegate void ParameterValueEventHandler(object sender, ParameterValueEventArgs e);

    public class ParameterLinkEventArgs : EventArgs
    {
        public ParameterLinkEventArgs(ParameterID id, ParameterID linkID)
        {
            ParameterID = id;
            ParameterLinkID = linkID;
        }

        public ParameterID ParameterID { get; }
        public ParameterID ParameterLinkID { get; }
    }

    public delegate void ParameterLinkEventHandler(object sender, ParameterLinkEventArgs e);

    /// <summary>
    /// The wizard's copy of one drive parameter. Edits change the copy; Apply writes it to the drive.
    /// </summary>
    public class CachedParameter
    {
        readonly DeviceAccess device;

        internal CachedParameter(DeviceAccess device, ParameterID id)
        {
            this.device = device;
            ID = id;
            // The constructor reads at once and throws if the drive has no such parameter. So
            // every instance holds values read from the drive.
            Read();
        }

        public ParameterID ID { get; }
        public ParameterInfo pi { get; private set; }
        public ParameterEngInfo piEng { get; private set; }
        public DescriptorAttributes DescriptorAttributes => pi.Descriptor;
        public int InternalValue => pi.nValue;
        public int DriveInternalValue { get; private set; }
        public string Value => piEng.strEngValue;
        /// <summary>
        /// Compares the edited value with the last value read from or written to the drive.
        /// </summary>
        public bool IsDirty => InternalValue != DriveInternalValue;

        /// <summary>For an indirect parameter, the parameter its value points at.</summary>
        public ParameterID LinkID => ParameterID.FromLinkValue(InternalValue);

        public event ParameterValue_IDChangeEventHandler ParameterValue_IDChangeEvent;
        public event ParameterValueEventHandler ParameterValueChangeEvent;

        void Read()
        {
            ParameterInfo info;
            ParameterEngInfo engInfo;
            if (device.GetParameterInfo(ID, out info, out engInfo) != DeviceAccess.Success)
                throw new ArgumentException("The drive has no parameter " + ID + ".");
            pi = info;
            piEng = engInfo;
            // Every read resets the drive value, so Reload also clears IsDirty.
            DriveInternalValue = info.nValue;
        }

        /// <summary>Sets the value from its engineering text; false when the text is no value of this parameter.</summary>
        public bool SetValue(string engineeringValue)
        {
            int value;
            if (device.ConvertParameterEngineerValueToInternal(ID, engineeringValue, out value) != DeviceAccess.Success)
                return false;
            SetInternalValue(value);
            return true;
        }

        public void SetInternalValue(int value)
        {
            int old = pi.nValue;
            // An unchanged value raises no events.
            if (old == value) return;
            pi.nValue = value;
            string eng;
            device.ConvertParameterInternalValueToEngineer(ID.Port, ID.Number, value, out eng);
            piEng.strEngValue = eng;
            // Raised after both the internal and engineering values are updated, so handlers see a
            // consistent pair.
            Raise(old);
        }

        /// <summary>Tells every control bound to this parameter to show its value again.</summary>
        public void RefreshValue() => Raise(InternalValue);

        void Raise(int old)
        {
            // The value event fires before the ID event. For a refresh or reload, old may equal
            // the new value.
            ParameterValueChangeEvent?.Invoke(this, new ParameterValueEventArgs(Value, InternalValue, old, ID.Number));
            ParameterValue_IDChangeEvent?.Invoke(this, new ParameterValue_IDChangeEventArgs(new ParameterValue_ID(ID, Value, InternalValue, LinkID)));
        }

        /// <summary>Writes an edited value to the drive; returns the drive's status (0 = written or nothing to write).</summary>
        public int Apply()
        {
            // Unchanged or read-only parameters return Success without contacting the drive.
            if (!IsDirty || DescriptorAttributes.bReadOnly) return DeviceAccess.Success;
            int status = device.SetParameterValue(ID, InternalValue);
            // The drive value moves only when the write succeeds. After a failure the parameter
            // stays dirty, so a later Apply tries again.
            if (status == DeviceAccess.Success) DriveInternalValue = InternalValue;
            return status;
        }

        /// <summary>Reads the parameter from the drive again, dropping an edit not yet applied.</summary>
        public void Reload()
        {
            int old = InternalValue;
            Read();
            // Raised even when the value did not change, so bound controls always show the
            // reloaded value.
            Raise(old);
        }
    }
}
