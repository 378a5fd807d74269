namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    /// <summary>
    /// Holds the product ID values of a CIP identity.
    /// </summary>
    public class CIPProductID
    {
        /// <summary>
        /// CIP-assigned vendor ID code.
        /// </summary>
        public const ushort VendorID_AB = 0x0001;

        /// <summary>
        /// CIP-assigned device type for PLC products (occupies bit field 0x00FF).
        /// </summary>
        public const ushort DeviceTye_PLC       = 0x0e;
        /// <summary>
        /// Marks an unrecognised device type. It fills the whole one-byte 0x00FF field described
        /// above.
        /// </summary>
        public const ushort DeviceTye_UNKNOWN   = 0xff; 

        /// <summary>
        /// Default ID instance construction for PLC products.
        /// </summary>
        /// <param name="productName">user defined product name</param>
        /// <param name="productCode">proudct code index</param>
        /// <param name="revision">firmware/os revision</param>
        /// <returns>a new instance</returns>
        public static CIPProductID ABPLCProductID(string productName, ushort productCode, MajorMinorRevision revision)
        {
            // Vendor and device type are fixed here, so the result always satisfies
            // IsABPLCProductID.
            return new CIPProductID(VendorID_AB, DeviceTye_PLC, productCode, revision, productName);
        }

        /* set up members of the ID structure
         * 
         */
        public CIPProductID(ushort vendorID, ushort deviceType, ushort productCode, MajorMinorRevision revision, string productName)
        {
            VendorID = vendorID;
            DeviceType = deviceType;
            ProductCode = productCode;
            Revision = revision;
            this.Name = productName;
        }

        /// <summary>
        /// Identity fields are set only by the constructor. This keeps Equals, GetHashCode and
        /// UniqueKey stable while an instance is held in a set or dictionary.
        /// </summary>
        public ushort VendorID { get; private set; }
        public ushort DeviceType { get; private set; }
        public ushort ProductCode { get; private set; }
        public MajorMinorRevision Revision { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// True only for vendor 0x0001 with device type 0x0e. Product code and revision are not
        /// checked.
        /// </summary>
        public bool IsABPLCProductID
        {
            get {
                return (VendorID == VendorID_AB &&
                            DeviceType == DeviceTye_PLC);
            }
        }

        /// <summary>
        /// Returns true when Major and Minor Revisions are the same.
        /// </summary>
        /// <param name="target">The target to compare.</param>
        /// <returns>True when Major and Minor Revision are equal.</returns>
        public bool IsCompatibleWithMajorRevision(CIPProductID target)
        {
            // A null target yields false. Only the major revision is compared; minor differences
            // still count as compatible when product code, device type and vendor match.
            bool result = false;

            if (target != null)
            {
                result = (Revision.MajorRev == target.Revision.MajorRev &&
                          ProductCode == target.ProductCode &&
                          DeviceType == target.DeviceType &&
                          VendorID == target.VendorID);
            }

            return result;
        }

        /// <summary>
        /// Gets a compatibility code describing mismatches between two product IDs.
        /// </summary>
        /// <param name="online">Code from online device (as retrieved by auto-discovery).</param>
        /// <param name="config">Code describing expected state of device.</param>
        /// <returns>Code describing compatibility.</returns>
        public static DeviceCompatibilityCode GetConnectionCompatibilityCode(CIPProductID online, CIPProductID config)
        {
            // Flags accumulate with |, so several mismatches can be reported together. For
            // example, an older major revision and a different product code give 0x0009. A null on
            // either side gives Invalid alone.
            DeviceCompatibilityCode result = DeviceCompatibilityCode.OK;

            if (online != null && config != null)
            {
                // operational test:  
                //   Minor revisions are relaxed, but device cannot provide firmware
                //   that is older than what the configurator has marked the device as!
                if (online.Revision.MajorRev < config.Revision.MajorRev)
                {
                    result |= DeviceCompatibilityCode.Revision;
                }
                if (online.ProductCode != config.ProductCode)
                {
                    result |= DeviceCompatibilityCode.ProductCode;
                }
                if (online.DeviceType != config.DeviceType)
                {
                    result |= DeviceCompatibilityCode.ProductType;
                }
                if (online.VendorID != config.VendorID)
                {
                    result |= DeviceCompatibilityCode.VendorID;
                }
            }
            else
            {
                result = DeviceCompatibilityCode.Invalid;
            }

            return result;
        }

        public override string ToString()
        {
            // X2 pads to at least two hex digits and prints wider values in full, so product 0x123
            // shows as 123.
            return string.Format("vendor={0:X2} dev_type={1:X2} product={2:X2} rev={3} [{4}]",
                VendorID, DeviceType, ProductCode, Revision.ToString(), Name ?? string.Empty);
        }

        /// <summary>
        /// Gets a string suitable for use as a database or collection key that uniquely identifies this product (not an instance).
        /// </summary>
        public string UniqueKey
        {
            get
            {
                // Built from the same four fields that Equals compares. Equal instances therefore
                // share a key, and minor revisions of one product collapse onto a single entry.
                return DeviceConfigurationServiceInterface.CIPStandard.GenerateDeviceKey(VendorID, DeviceType, ProductCode, Revision.MajorRev);
            }
        }

        /// <summary>
        /// Gets a string containing the name of the product (no version). Suitable for UI.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Gets a string uniquely identifying the current OS revision and name. Suitable for UI.
        /// </summary>
        public string DisplayNameWithVersion
        {
            get
            {
                // string.Format renders a null Name as empty text.
                return string.Format("{0} [{1}]", Name, Revision.FWOSRevisionString);
            }
        }

        /// <summary>
        /// Determines if an object can be treated as an equivalent product.
        /// <para/>
        /// Compatible instances may differ in <see cref="MajorMinorRevision.MinorRev"/> or <see cref="MajorMinorRevision.AppendedRev"/>,
        /// but all other members must match exactly.
        /// </summary>
        /// <param name="obj">The other instance.</param>
        /// <returns>True if equivalent, otherwise False.</returns>
        public override bool Equals(object obj)
        {
            bool result = false;
            var o = obj as CIPProductID;

            if (o != null)
            {
                // Minor and appended revisions are ignored, so revisions 2.1 and 2.7 of one
                // product are equal.
                result = (ProductCode == o.ProductCode &&
                          DeviceType == o.DeviceType &&
                          VendorID == o.VendorID &&
                          Revision.MajorRev == o.Revision.MajorRev);
            }

            return result;
        }

        /// <summary>
        /// Calculates a hash code suitable for use in hash algorithms and data structures.
        /// </summary>
        /// <returns>The calculated hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes only fields that Equals compares, so equal instances hash alike. The shifts
            // move ProductCode to bit 7, DeviceType to bit 17 and VendorID to bit 23, and
            // overlapping bits are XORed.
            int hash = Revision.MajorRev;
            hash ^= ProductCode << 7;
            hash ^= DeviceType << 17;
            hash ^= VendorID << 23;

            return hash;
        }

        /// <summary>
        /// Values are bit flags and combine. Invalid takes the top bit. The Other* names are
        /// aliases, so OtherProductRev == Revision.
        /// </summary>
        public enum DeviceCompatibilityCode : uint
        {
            OK              = 0x0000,
            Revision        = 0x0001,
            VendorID        = 0x0002,
            ProductType     = 0x0004,
            ProductCode     = 0x0008,
            Invalid         = 0x80000000,
            // The connected controller's names; OtherProductName has no value given: the next free bit.
            None            = OK,
            OtherProductRev = Revision,
            OtherDeviceType = ProductType,
            OtherProductCode = ProductCode,
            OtherProductName = 0x0010
        }

    }

    public class CIPProductInstanceID : CIPProductID
    {
        /// <summary>
        /// cipKey must not be null. Its vendor, type, code, revision and name become the base
        /// identity.
        /// </summary>
        public CIPProductInstanceID(uint serial, CIPProductID cipKey, string userAssignedName)
            : base(cipKey.VendorID, cipKey.DeviceType, cipKey.ProductCode, cipKey.Revision, cipKey.Name)
        {
            SerialNumber = serial;
            UserAssignedName = userAssignedName;
        }

        public uint SerialNumber {     get; private set;    }

        public string UserAssignedName {     get; set;    }

        public override string ToString()
        {
            return string.Format("{0} serial_no={1:D} [{2}]", base.ToString(), SerialNumber, UserAssignedName ?? string.Empty);
        }

        /// <summary>
        /// Compares a physical unit by serial number and vendor only, so the same unit still
        /// matches after a firmware or product code change. Only CIPProductInstanceID objects can
        /// match here.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool result = false;
            var o = obj as CIPProductInstanceID;

            if (o != null) {
                result = (SerialNumber == o.SerialNumber &&     VendorID == o.VendorID);
            }

            return result;
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares.
            int hash = (int)SerialNumber;
            hash ^= VendorID << 23;
            return hash;
        }
    }
}
