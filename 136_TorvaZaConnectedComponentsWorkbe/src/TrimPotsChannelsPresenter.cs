/*
 * Shows the trim pots of one slot as indexed grid properties. The constructor filters the device's
 * trim pot object down to the pots whose ID encodes this slot. It registers the four per-channel
 * properties only when that slot has at least one pot. Each row index is turned into a trim pot
 * ID, and reads, edits and validation all look the pot up by that ID in the filtered set. Edits
 * are written straight into the pot's data, and the trim pot object is marked as changed before
 * the base presenter handles the value.
 */
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PresentationAndUIRes = SELDALOR.Micro800.Globalization.PresentationAndUIRes;

 namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class TrimPotsChannelsPresenter : UPModulePresenter
    {
        private const string TrimPotIDPropID = "TrimPotID";
        private const string LowerLimitID = "LowerLimit";
        private const string UpperLimitID = "UpperLimit";
        private const string TrimPotValueID = "TrimPotValue";
        /// <summary>
        /// The trim pot object found on the device; the slot filter and every edit work on its
        /// data.
        /// </summary>
        private TrimPot trimPotObj = null;
        /// <summary>
        /// This is a deferred LINQ query, not a snapshot. Count and FirstOrDefault re-run the
        /// filter and the sort over trimPotObj.TrimPots each time they are called.
        /// </summary>
        private IEnumerable<TrimPotData> trimPotDatas = null;

        public TrimPotsChannelsPresenter(int slot)
            : base(slot)
        {
            // This must run before IsDataAvailable, which counts trimPotDatas and would otherwise
            // read a null query.
            this.InitializeTrimPotObjects();
            if (this.IsDataAvailable)
            {
                // When the slot has no pots, ChannelProperties and all four descriptors stay null
                // and nothing is added to SupportedProperties.
                ChannelProperties = new List<IndexedPropDescriptor>();
                DefineChannelProperties(ChannelProperties);
                foreach (PropDescriptor prop in ChannelProperties)
                {
                    this.SupportedProperties.Add(prop);
                }
            }
        }

        private void InitializeTrimPotObjects()
        {
            this.trimPotObj = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_TrimPot, 0xFFFF) as TrimPot;
            // Bits 8 to 12 of an ID hold the slot plus one. For example, ID 0x0203 gives (0x0200
            // >> 8) - 1 = 1, so it belongs to slot 1. Matches are ordered by ascending ID.
            this.trimPotDatas = this.trimPotObj.TrimPots.Where(tpdata => ((tpdata.ID & 0x1F00) >> 8) - 1 == (int)slot).OrderBy(tpdata => tpdata.ID);
        }

        /// <summary>
        /// The number of pots in this slot, counted through the deferred query each time it is
        /// read.
        /// </summary>
        public ushort NoOfTrimPotInCurrentSlot
        {
            get
            {
                return (ushort)this.trimPotDatas.Count();
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IList<IndexedPropDescriptor> ChannelProperties { get; private set; }

        protected bool IsDataAvailable
        {
            get
            {
                return this.NoOfTrimPotInCurrentSlot != 0;
            }
        }

        #region Trimpot ID properties
        public IndexedPropDescriptor<ushort> TrimPotIDProp { get; private set; }
        public IndexedPropDescriptor<ushort> LowerLimitProp { get; private set; }
        public IndexedPropDescriptor<ushort> UpperLimitProp { get; private set; }
        public IndexedPropDescriptor<ushort> TrimPotValueProp { get; private set; }
        #endregion

        protected TrimPot TrimPotObj
        {
            get { return this.trimPotObj; }
        }

        /// <summary>
        /// Creates the four per-channel descriptors and limits each one with its range constant. ID
        /// and value are read-only; the two limits can be edited. When a list is given, they are
        /// appended in display order: ID, lower limit, upper limit, value.
        /// </summary>
        protected void DefineChannelProperties(IList<IndexedPropDescriptor> properties)
        {
            this.TrimPotIDProp = new IndexedPropDescriptor<ushort>(this)
            {
                Text = PresentationAndUIRes.TrimPotsTrimPotIDCaption,
                ValueRangeType = RangeType.Range,
                IsReadOnly = true
            };
            this.TrimPotIDProp.SetValueRange(PPICDConstants.TrimPotID);
            
            this.LowerLimitProp = new IndexedPropDescriptor<ushort>(this)
            {
                Text = PresentationAndUIRes.TrimPotsLowerLimitCaption,
                ValueRangeType = RangeType.Constraint
            };
            this.LowerLimitProp.SetValueRange(PPICDConstants.LowerLimit);

            this.UpperLimitProp = new IndexedPropDescriptor<ushort>(this)
            {
                Text = PresentationAndUIRes.TrimPotsUpperLimitCaption,
                ValueRangeType = RangeType.Constraint
            };
            this.UpperLimitProp.SetValueRange(PPICDConstants.UpperLimit);

            this.TrimPotValueProp = new IndexedPropDescriptor<ushort>(this)
            {
                Text = PresentationAndUIRes.TrimPotsTrimPotValueCaption,
                ValueRangeType = RangeType.Constraint,
                IsReadOnly = true
            };
            this.TrimPotValueProp.SetValueRange(PPICDConstants.TrimPotValue);

            if (properties != null)
            {
                properties.Add(this.TrimPotIDProp);
                properties.Add(this.LowerLimitProp);
                properties.Add(this.UpperLimitProp);
                properties.Add(this.TrimPotValueProp);
            }
        }

        /// <summary>
        /// Maps the row index to a trim pot ID, finds that pot among this slot's pots, and returns
        /// the field that matches the descriptor.
        /// </summary>
        protected override object GetRawValue(IndexedPropDescriptor propDesc, int index)
        {
            object retVal = null;

            if (this.IsDataAvailable)
            {
                ushort trimPotID = this.GetTrimPotID((ushort)index);
                TrimPotData trimPotData = this.GetTrimPotData(trimPotID);
                if (trimPotData != null)
                {
                    if (propDesc == this.TrimPotIDProp)
                    {
                        retVal = trimPotData.ID;
                    }
                    else if (propDesc == this.LowerLimitProp)
                    {
                        retVal = trimPotData.LowerLimit;
                    }
                    else if (propDesc == this.UpperLimitProp)
                    {
                        retVal = trimPotData.UpperLimit;
                    }
                    else if (propDesc == this.TrimPotValueProp)
                    {
                        retVal = trimPotData.Value;
                    }
                }
            }
            // An unknown descriptor, a missing pot or a slot with no pots falls back to the
            // non-indexed base lookup.
            if (retVal == null)
            {
                retVal = base.GetRawValue(propDesc);
            }

            return retVal;
        }

        /// <summary>
        /// The new value is written into the pot's data before the base call, so the data already
        /// holds it when the base runs. Setting ChangedCIPObject records the trim pot object as the
        /// one that was modified. Descriptors other than the two limits and the value go straight
        /// to the base.
        /// </summary>
        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            ushort trimPotID = this.GetTrimPotID((ushort)value.Index);
            TrimPotData trimPotData = this.GetTrimPotData(trimPotID);
            if (value.PropDesc == this.LowerLimitProp)
            {
                trimPotData.LowerLimit = (ushort)value.Value;
                this.ChangedCIPObject = this.TrimPotObj;
            }
            else if (value.PropDesc == this.UpperLimitProp)
            {
                trimPotData.UpperLimit = (ushort)value.Value;
                this.ChangedCIPObject = this.TrimPotObj;
            }
            else if (value.PropDesc == this.TrimPotValueProp)
            {
                trimPotData.Value = (ushort)value.Value;
                this.ChangedCIPObject = this.TrimPotObj;
            }

            base.ChangeValue(value, initiator);
        }

        /// <summary>
        /// Returns false, with the validator's message, when the new value fails a check. A pot
        /// that is not found in this slot passes with an empty message.
        /// </summary>
        public bool Validate(IdentifiedValue value, out string message)
        {
            ushort trimPotID = this.GetTrimPotID((ushort)value.Index);
            TrimPotData trimPotData = this.GetTrimPotData(trimPotID);
            bool retVal = true;
            message = string.Empty;
            if (trimPotData != null)
            {
                ushort valueToValidate = (ushort)value.Value;
                ushort validLowerLimit = trimPotData.LowerLimit;
                ushort validUpperLimit = trimPotData.UpperLimit;
                // A new limit is checked on its own first, then paired with the stored opposite
                // limit. The flag is true when the lower limit is being edited. For example,
                // setting the lower limit to 40 while the stored upper limit is 30 checks the pair
                // (40, 30).
                if (value.PropDesc == this.LowerLimitProp)
                {
                    if (!TrimpotValidation.ValidateLowerLimit(valueToValidate, out message))
                    {
                        retVal = false;
                    }
                    else if (!TrimpotValidation.ValidateLimitsMixture(valueToValidate, validUpperLimit, true, out message))
                    {
                        retVal = false;
                    }
                }
                else if (value.PropDesc == this.UpperLimitProp)
                {
                    if (!TrimpotValidation.ValidateUpperLimit(valueToValidate, out message))
                    {
                        retVal = false;
                    }
                    else if (!TrimpotValidation.ValidateLimitsMixture(validLowerLimit, valueToValidate, false, out message))
                    {
                        retVal = false;
                    }
                }
                else if (value.PropDesc == this.TrimPotValueProp)
                {
                    if (!TrimpotValidation.ValidateTrimPotValue(valueToValidate, out message))
                    {
                        retVal = false;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Guards against the query being unset before the ID lookup runs.
        /// </summary>
        private TrimPotData GetTrimPotData(ushort id)
        {
            if (this.trimPotDatas == null)
            {
                return null;
            }

            // FirstOrDefault returns null when no pot in this slot has the ID.
            return this.trimPotDatas.FirstOrDefault(tp => tp.ID == id);
        }

        /// <summary>
        /// Builds the ID of a voltage channel pot from this presenter's slot and the row index.
        /// GetRawValue, ChangeValue and Validate all get their IDs through this method.
        /// </summary>
        private ushort GetTrimPotID(ushort index)
        {
            return TrimPot.GetTrimPotID(IOObjectStructureElement.eIOType.Channel, (ushort)this.slot, TrimPot.eTrimPotType.Voltage, index);
        }
    }
}
