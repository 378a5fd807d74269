/*
 * Extends the toolbox's DA address space element with the target addressing, type and network data
 * needed to reach a controller variable, and maintains the root's elements hashtable as a lookup
 * by name. Keys are full item names with spaces removed and lower-cased. AddChild registers
 * children, while AddOrChangeChild and GetExistingElement rebuild the same dotted name by walking
 * parents up to DaRoot. When a poll-mode element whose kind is still UNKNOWN is added,
 * HandleAddedToAddressSpace finds its parent by name and copies that parent's addressing into it
 * for bit-field, __LV, __PV, __LS and indexed items.
 */
namespace ZalveLia.OPC.DA
{
    using System;
    using System.Collections;
    using Softing.OPCToolbox;
    using Softing.OPCToolbox.Server;

    /// <summary>
    /// Summary description for ZalveLiaDaAddressSpaceElement.
    /// </summary>
    public class ZalveLiaDaAddressSpaceElement : DaAddressSpaceElement
    {
        /// <summary>
        /// Keyed by DaProperty.Id; filled by AddProperty and read by QueryProperties.
        /// </summary>
        private Hashtable m_properties = new Hashtable();

        // Project elements
        // for now, we can only have variables and used function calls
        public virtual EnumIsaProjectElement IsaProjectElement { get; set; }

        // Memory elements
        public virtual EnumIsaVarMemory IsaVarMemory { get; set; }

        /// <summary>
        /// Used as the address of __PV items, including __PV bit fields, whose parent is not
        /// substituted.
        /// </summary>
        public virtual uint IsaVarPhysicalVa { get; set; }

        /// <summary>
        /// Plain backing field; the virtual property around it adds no logic.
        /// </summary>
        private uint isaVarVa;

        public virtual uint IsaVarVa
        {
            get { return this.isaVarVa; }
            set { this.isaVarVa = value; }
        }
        /// <summary>
        /// Copied only into bit-field children by HandleAddedToAddressSpace.
        /// </summary>
        private uint isaVarVaIndirect;

        public virtual uint IsaVarVaIndirect
        {
            get { return this.isaVarVaIndirect; }
            set { this.isaVarVaIndirect = value; }
        }

        /// <summary>
        /// Also copied only into bit-field children.
        /// </summary>
        public virtual uint IsaVarVaOffsetIndirect { get; set; }

        /// <summary>
        /// For __LS items a non-zero block address takes precedence over the variable address.
        /// </summary>
        public virtual uint IsaBlockVa { get; set; }

        public virtual uint IsaVarSize { get; set; }

        public virtual uint IsaBlockSize { get; set; }

        /// <summary>
        /// To know whether it is a real zalvelia variable (instead of 'inherited' dummy one)
        /// can only be set up to 2 levels hierarchy (i.e. getting X.y.z)
        /// </summary>
        public bool CommElement { get; set; }

        public virtual IsaVariableIXLSimpleType IsaVarIXLSimpleType { get; set; }

        // For some complex variables, we will know the complex type
        public virtual IsaProType IsaVarObjectType { get; set; }

        // for ethernet variables
        public virtual string IsaTargetIp { get; set; }

        /// <summary>
        /// Copied into children only when the network name starts with "ISARSI", except for __LS
        /// items, which copy it unconditionally.
        /// </summary>
        public virtual netParamRSI IsaRSIParameter { get; set; }

        public virtual string IsaNetwork { get; set; }

        public virtual UInt16 IsaTargetResNb { get; set; }

        // this one would be used in the status getting interface
        public virtual UInt32 IsaResPouNb { get; set; }

        // for bit
        public virtual bool isBitField { get; set; }

        // For __PV access (substitute for multitasking)
        // Sometimes, it may happen that there is NO substitute,
        // in which case we will see __PV with the same address as actual physical
        public virtual bool isSubstituted { get; set; }

        // Temporary: to account for variables that are 'read disabled' (meaning,
        // they are reachable but masked with __VARIABLEIDS.df1/df2)
        // This is to be used only in a READ operation (which we don't do that often)
        public virtual bool ReadDisable { get; set; }

        // this one is useful for complex variable types
        // say the user fills in 'X.y.z' on its link, we have 'X'
        // and 'y' in the address space, but not 'z', which will result
        // in bad quality reply for the link considered (since we want to be able
        // to select individually this mask)
        public virtual IsaVariableIXLSimpleType ElementOriginalType { get; set; }
        // To get the bit field position (0 to 15, 0 being lsb)
        // before being used in masking operation
        public virtual byte BitFieldPosition { get; set; }

        /// <summary>
        /// Applies the defaults every element starts with. Keeping the project kind UNKNOWN here is
        /// what lets HandleAddedToAddressSpace derive the element's data from its parent when it is
        /// added.
        /// </summary>
        public ZalveLiaDaAddressSpaceElement(string anItemID, string aName, uint anUserData, IntPtr anObjectHandle, IntPtr aParentHandle)
            :
                base(anItemID, aName, anUserData, anObjectHandle, aParentHandle)
        {
            this.IsaProjectElement = EnumIsaProjectElement.UNKNOWN;

            this.IsaVarMemory = EnumIsaVarMemory.UNKNOWN;

            this.IsaVarPhysicalVa = 0;

            this.IsaVarIXLSimpleType = IsaVariableIXLSimpleType.IsaUnknown;

            this.IsaVarVa = 0;
            this.IsaBlockVa = 0;
            this.IsaTargetIp = "";
            this.IsaTargetResNb = 0;
            this.IsaNetwork = "";

            this.IsaVarSize = 0;
            this.IsaBlockSize = 0;

            this.isBitField = false;
            this.isSubstituted = false;
            this.ReadDisable = false;
            this.ElementOriginalType = IsaVariableIXLSimpleType.IsaUnknown;
            // 0xFF lies outside the 0 to 15 range noted above, so it marks that no bit position
            // has been set.
            this.BitFieldPosition = 0xFF;

            this.CommElement = true;

            this.IsaVarObjectType = null;
            // Each element gets its own RSI parameter object until it is assigned its parent's.
            this.IsaRSIParameter = new netParamRSI(16);

            // Subscribed so that HandleAddedToAddressSpace runs when the toolbox adds this
            // element.
            this.AddedToAddressSpace += new AddedToAddressSpace(HandleAddedToAddressSpace);
        }

        /// <summary>
        /// Only subscribes to the event. None of the defaults above are applied, so properties keep
        /// their type defaults, such as null strings and a null RSI parameter.
        /// </summary>
        public ZalveLiaDaAddressSpaceElement()
        {
            this.AddedToAddressSpace += new AddedToAddressSpace(HandleAddedToAddressSpace);
        }

        public override bool AddChild(AddressSpaceElement aChild)
        {
            // The base add runs first and its result is returned, but the child is registered in
            // the root table whatever that result is.
            bool retVal = base.AddChild(aChild);

            // Here we add to the hastable for the IsaDaAddressSpaceRoot
            // 'ItemId' is the full name of branches and leaf
            IsaDaAddressSpaceRoot theRoot = (IsaDaAddressSpaceRoot)Application.Instance.DaAddressSpaceRoot;
            // The child must be a ZalveLiaDaAddressSpaceElement or the cast throws. For example,
            // ItemId "Res1.My Var" is stored under the key "res1.myvar".
            string full_name = ((ZalveLiaDaAddressSpaceElement)aChild).ItemId.Replace(" ", "");
            // On a duplicate key the first element registered stays in the table.
            if (!theRoot.elements.ContainsKey(full_name.ToLowerInvariant()))
            {
                theRoot.elements.Add(full_name.ToLowerInvariant(), aChild);
            }

            return retVal;
        }

        public bool AddOrChangeChild(AddressSpaceElement aChild)
        {
            try
            {
                // Here we add to the hastable for the IsaDaAddressSpaceRoot
                // 'ItemId' is the full name of branches and leaf
                IsaDaAddressSpaceRoot theRoot = (IsaDaAddressSpaceRoot)Application.Instance.DaAddressSpaceRoot;

                // The name is built from the child upward: child "z" added to "y", whose parent
                // "X" sits under DaRoot, gives "X.y.z" and the key "x.y.z".
                string full_name = aChild.Name;
                full_name = full_name.Insert(0, ".");
                full_name = full_name.Insert(0, this.Name);
                AddressSpaceElement myParent = this.GetParent();
                while (true)
                {
                    // Stops at the first missing parent or at the one named DaRoot; neither
                    // contributes to the name.
                    if (myParent == null || myParent.Name == "DaRoot")
                    {
                        break;
                    }
                    else
                    {
                        full_name = full_name.Insert(0, ".");
                        full_name = full_name.Insert(0, myParent.Name);
                    }

                    myParent = myParent.GetParent();
                }

                // Same normalisation as AddChild: spaces are removed here and lower case is
                // applied at lookup.
                full_name = full_name.Replace(" ", "");

                if (theRoot.elements.ContainsKey(full_name.ToLowerInvariant()))
                {
                    // 'change element' session 2014-10-09:
                    // update data related to variable type and size
                    ZalveLiaDaAddressSpaceElement existingElement = (ZalveLiaDaAddressSpaceElement)theRoot.elements[full_name.ToLowerInvariant()];
                    // Only type, size and address data are refreshed. The existing element keeps
                    // its network, target and bit-field data, and aChild itself is not attached.
                    existingElement.IsaBlockSize = ((ZalveLiaDaAddressSpaceElement)aChild).IsaBlockSize;
                    existingElement.IsaBlockVa = ((ZalveLiaDaAddressSpaceElement)aChild).IsaBlockVa;
                    existingElement.IsaVarObjectType = ((ZalveLiaDaAddressSpaceElement)aChild).IsaVarObjectType;
                    existingElement.IsaVarVa = ((ZalveLiaDaAddressSpaceElement)aChild).IsaVarVa;
                    existingElement.IsaVarSize = ((ZalveLiaDaAddressSpaceElement)aChild).IsaVarSize;
                    existingElement.IsaVarIXLSimpleType = ((ZalveLiaDaAddressSpaceElement)aChild).IsaVarIXLSimpleType;
                    // An element that is changed this way becomes readable again.
                    existingElement.ReadDisable = false;
                    // False here means the existing element was updated, not that anything failed.
                    return false;
                }
                else
                {
                    // New children go through AddChild, which registers them under their own
                    // ItemId.
                    this.AddChild(aChild);
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with a mini dump and reported as false, the same value
                // an update returns.
                OpcForm.OPCLog.Error("AddOrChangeChild exception:" + e.ToString());
                OpcCrashDump.CreateMiniDump(this.ToString());
                return false;
            }
        }

        public ZalveLiaDaAddressSpaceElement GetExistingElement(AddressSpaceElement anElement)
        {
            try
            {
                // Here we look up the hashtable of the IsaDaAddressSpaceRoot
                // 'ItemId' is the full name of branches and leaf
                IsaDaAddressSpaceRoot theRoot = (IsaDaAddressSpaceRoot)Application.Instance.DaAddressSpaceRoot;

                // Builds the key exactly as AddOrChangeChild does, so both methods find the same
                // entry for the same name.
                string full_name = anElement.Name;
                full_name = full_name.Insert(0, ".");
                full_name = full_name.Insert(0, this.Name);
                AddressSpaceElement myParent = this.GetParent();
                while (true)
                {
                    if (myParent == null || myParent.Name == "DaRoot")
                    {
                        break;
                    }
                    else
                    {
                        full_name = full_name.Insert(0, ".");
                        full_name = full_name.Insert(0, myParent.Name);
                    }

                    myParent = myParent.GetParent();
                }

                full_name = full_name.Replace(" ", "");

                if (theRoot.elements.ContainsKey(full_name.ToLowerInvariant()))
                {
                    // This element already exist
                    ZalveLiaDaAddressSpaceElement existingElement = (ZalveLiaDaAddressSpaceElement)theRoot.elements[full_name.ToLowerInvariant()];
                    // Returns the registered instance, not anElement.
                    return existingElement;
                }
                else
                {
                    // This one never existed
                    return null;
                }
            }
            catch (Exception e)
            {
                // Failures are logged with a mini dump and return null, the same result as "not
                // found".
                OpcForm.OPCLog.Error("GetExistingElement exception:" + e.ToString());
                OpcCrashDump.CreateMiniDump(this.ToString());
                return null;
            }
        }

        /// <summary>
        /// This find is more versatile than the one in our ZalveLiaDaAddressSpaceRoot class
        /// </summary>
        /// <param name="anElementID"></param>
        /// <returns></returns>
        private AddressSpaceElement FindDaAddressSpaceElementData(string anElementID, ArrayList childrenList)
        {
            // Session 2017-04-10: improved performance event further
            IsaDaAddressSpaceRoot theRoot = (IsaDaAddressSpaceRoot)Application.Instance.DaAddressSpaceRoot;
            // A missing key, or an entry of another type, yields null through the hashtable
            // indexer and the as cast.
            string full_name = anElementID.Replace(" ", "");
            return theRoot.elements[full_name.ToLowerInvariant()] as ZalveLiaDaAddressSpaceElement;
        }

        public void HandleAddedToAddressSpace()
        {
            // Applies only to elements whose project kind is still UNKNOWN, and then only in POLL
            // mode.
            if (this.IsaProjectElement == EnumIsaProjectElement.UNKNOWN)
            {
                if (this.IoMode == EnumIoMode.POLL)
                {
                    IsaDaAddressSpaceRoot root = (IsaDaAddressSpaceRoot)Application.Instance.DaAddressSpaceRoot;
                    // The parent is the element whose ItemId is everything before the last dot:
                    // for "X.Y.3" that is "X.Y", looked up as "x.y".
                    ZalveLiaDaAddressSpaceElement pElt = FindDaAddressSpaceElementData(this.ItemId.Substring(0, Math.Max(0, this.ItemId.LastIndexOf("."))), Application.Instance.DaAddressSpaceRoot.GetChildren()) as ZalveLiaDaAddressSpaceElement;
                    bool found = false;
                    int index = this.ItemId.LastIndexOf(".");
                    // The index > 0 test skips items with no dot or with a leading dot.
                    if (index > 0)
                    {
                        string _number = this.ItemId.Substring(index + 1);
                        byte __number = 0xFF;
                        // A last segment that parses as a byte (0 to 255) marks a bit field, so
                        // "X.Y.3" gives bit 3. The root's Boolean type must also be known.
                        bool isNumber = Byte.TryParse(_number, out __number);
                        if (isNumber && root.BooleanType != null)
                        {
                            this.isBitField = true;
                            // A bit field reads its parent's storage, so the parent's addresses
                            // and block are copied.
                            this.IsaVarVa = pElt.IsaVarVa;
                            this.IsaVarVaIndirect = pElt.IsaVarVaIndirect;
                            this.IsaVarVaOffsetIndirect = pElt.IsaVarVaOffsetIndirect;
                            this.IsaBlockVa = pElt.IsaBlockVa;
                            this.IsaBlockSize = pElt.IsaBlockSize;
                        }
                        else
                        {
                            // Otherwise a "__PV_n" suffix, in either case, also names a bit field.
                            // Here n is the text after the last underscore, so "X.__PV_5" gives
                            // bit 5 of the parent X.
                            if (this.ItemId.Contains("__pv_") || this.ItemId.Contains("__PV_"))
                            {
                                string _number2 = this.ItemId.Substring(this.ItemId.LastIndexOf("_") + 1);
                                isNumber = Byte.TryParse(_number2, out __number);
                                if (isNumber && root.BooleanType != null)
                                {
                                    this.isBitField = true;
                                    if (!pElt.isSubstituted)
                                    {
                                        // Without substitution the parent's physical address is
                                        // used; otherwise its substitute address is used.
                                        this.IsaVarVa = pElt.IsaVarPhysicalVa;
                                    }
                                    else
                                    {
                                        this.IsaVarVa = pElt.IsaVarVa;
                                    }
                                }
                            }
                        }

                        if (this.isBitField)
                        {
                            // The parent's type is kept in ElementOriginalType, while the element
                            // itself is exposed as a Boolean.
                            if (pElt.IsaVarObjectType != null)
                            {
                                this.ElementOriginalType = pElt.IsaVarObjectType.PlcType;
                            }
                            this.BitFieldPosition = __number;
                            this.IsaVarIXLSimpleType = root.BooleanType.PlcType;
                            this.IsaVarSize = root.BooleanType.IsaSize;
                            this.Datatype = typeof(Boolean);
                            this.IsaProjectElement = EnumIsaProjectElement.VARIABLE;
                            this.IsaNetwork = pElt.IsaNetwork;
                            // Only the endpoint for the network type is copied: the IP for names
                            // starting with "ETCP", or the RSI parameters for "ISARSI".
                            if (IsaNetwork.StartsWith("ETCP"))
                            {
                                this.IsaTargetIp = pElt.IsaTargetIp;
                            }
                            else if (IsaNetwork.StartsWith("ISARSI"))
                            {
                                this.IsaRSIParameter = pElt.IsaRSIParameter;
                            }
                            this.IsaTargetResNb = pElt.IsaTargetResNb;
                            this.IsaVarObjectType = root.BooleanType;
                            found = true;
                        }
                    }
                
                    // Items that are not bit fields are matched by suffix; an item that matches
                    // none of the suffixes keeps its UNKNOWN kind.
                    if (!found)
                    {
                        // The ItemId is stored upper-cased from here on, so the suffix tests below
                        // ignore case and the element's ID changes case.
                        this.ItemId = this.ItemId.ToUpperInvariant();
                        // "__LV" items and indexed items ending in "]" take the parent's type, the
                        // size of that type and the parent's address.
                        if (this.ItemId.EndsWith(".__LV") || this.ItemId.EndsWith("]"))
                        {
                            if (pElt.IsaVarObjectType != null)
                            {
                                this.IsaVarIXLSimpleType = pElt.IsaVarObjectType.PlcType;
                                this.IsaVarSize = pElt.IsaVarObjectType.IsaSize;
                            }
                            this.Datatype = pElt.Datatype;
                            this.IsaProjectElement = EnumIsaProjectElement.VARIABLE;
                            this.IsaNetwork = pElt.IsaNetwork;
                            if (IsaNetwork.StartsWith("ETCP"))
                            {
                                this.IsaTargetIp = pElt.IsaTargetIp;
                            }
                            else if (IsaNetwork.StartsWith("ISARSI"))
                            {
                                this.IsaRSIParameter = pElt.IsaRSIParameter;
                            }
                            this.IsaTargetResNb = pElt.IsaTargetResNb;
                            this.IsaVarVa = pElt.IsaVarVa;
                            this.IsaVarObjectType = pElt.IsaVarObjectType;
                            found = true;
                        }
                        else if (this.ItemId.EndsWith(".__PV"))
                        {
                            if (pElt.IsaVarObjectType != null)
                            {
                                this.IsaVarIXLSimpleType = pElt.IsaVarObjectType.PlcType;
                                // Unlike the __LV branch, the size here comes from the parent
                                // variable rather than from its type.
                                this.IsaVarSize = pElt.IsaVarSize;
                            }
                            this.Datatype = pElt.Datatype;
                            this.IsaProjectElement = EnumIsaProjectElement.VARIABLE;
                            this.IsaNetwork = pElt.IsaNetwork;
                            if (IsaNetwork.StartsWith("ETCP"))
                            {
                                this.IsaTargetIp = pElt.IsaTargetIp;
                            }
                            else if (IsaNetwork.StartsWith("ISARSI"))
                            {
                                this.IsaRSIParameter = pElt.IsaRSIParameter;
                            }
                            this.IsaTargetResNb = pElt.IsaTargetResNb;
                            this.IsaVarObjectType = pElt.IsaVarObjectType;
                            // Uses the same address choice as the __PV bit-field branch.
                            if (!pElt.isSubstituted)
                            {
                                this.IsaVarVa = pElt.IsaVarPhysicalVa;
                            }
                            else
                            {
                                this.IsaVarVa = pElt.IsaVarVa;
                            }
                            found = true;
                        }
                        else if (this.ItemId.EndsWith(".__LS"))
                        {
                            if (pElt.IsaVarObjectType != null)
                            {
                                this.ElementOriginalType = pElt.IsaVarObjectType.PlcType;
                            }
                            this.Datatype = typeof(Boolean);
                            // Marked VARIABLE_LOCKED and typed Boolean, and the parent's type is
                            // recorded, as for bit fields.
                            this.IsaProjectElement = EnumIsaProjectElement.VARIABLE_LOCKED;
                            this.IsaTargetIp = pElt.IsaTargetIp;
                            this.IsaRSIParameter = pElt.IsaRSIParameter;
                            this.IsaNetwork = pElt.IsaNetwork;
                            this.IsaTargetResNb = pElt.IsaTargetResNb;
                            // A non-zero block address means the block is addressed, with the
                            // block's size; otherwise the variable's own address and size are
                            // used.
                            if (pElt.IsaBlockVa != 0)
                            {
                                this.IsaVarVa = pElt.IsaBlockVa;
                                this.IsaVarSize = pElt.IsaBlockSize;
                            }
                            else
                            {
                                this.IsaVarVa = pElt.IsaVarVa;
                                this.IsaVarSize = pElt.IsaVarSize;
                            }
                            // The memory kind is copied only for __LS items.
                            this.IsaVarMemory = pElt.IsaVarMemory;
                            this.IsaVarObjectType = root.BooleanType;
                            this.IsaVarIXLSimpleType = root.BooleanType.PlcType;
                            found = true;
                        }
                    }
                }
            }
        }

        public override void Change(bool isActive, int anUpdateRate)
        {
            // Session 2013-11-22: to account for performance and total loading time indicator
            if (!MyCreator.elementLoadingDone)
            {
                // Until loading is flagged as done, every call overwrites the activation time, so
                // it ends up holding the last activation before that point.
                MyCreator.elementActivationTime = DateTime.UtcNow;
                MyCreator.elementLoadingStarted = true;
            }

            // The base change runs on every call, after the timing fields have been updated.
            base.Change(isActive, anUpdateRate);
        }

        public void GetPropertyValue(IsaRequest aRequest)
        {
            // Only property 101 is answered, with the fixed text "description", GOOD quality and
            // the current UTC time; any other ID gets E_OPC_INVALID_PID.
            if (aRequest.PropertyId == 101)
            {
                aRequest.Value = new ValueQT("description", EnumQuality.GOOD, DateTime.UtcNow);
                aRequest.Result = EnumResultCode.S_OK;
            }
            else
            {
                aRequest.Result = EnumResultCode.E_OPC_INVALID_PID;
            }
        }


        public override int QueryProperties(out ArrayList aPropertyList)
        {
            // An element without properties reports a null list rather than an empty one. The
            // return value is 0 in both cases, and the list follows the hashtable's order.
            if (m_properties.Count > 0)
            {
                aPropertyList = new ArrayList();
                aPropertyList.AddRange(m_properties.Values);
            }
            else
            {
                aPropertyList = null;
            }
            return 0;
        }

        public int AddProperty(DaProperty aProperty)
        {
            // A null property returns 1 and adds nothing; a second property with an existing ID
            // makes Hashtable.Add throw.
            if (aProperty != null)
            {
                m_properties.Add(aProperty.Id, aProperty);
                return 0;
            }
            return 1;
        }
    }
}
