/*
 * Represents one configured motion axis: a user name, a logical id and a PTO object holding that
 * axis's channel settings, tied to the owning CIPMotion for lookups. Whether the axis is assigned
 * is stored only in Pto.AxisActivationFlag, and IsAxisUnAssigned exposes it inverted. Switching
 * channel copies the [ReadOnly] port properties from the owner's DefaultPtos entry into this Pto
 * and then changes its id. GetPTOChangeInfo lists those same properties as current-versus-new
 * value pairs without changing anything. CopyMotorLimitsInfoFrom takes over another axis's
 * editable settings and raises PairingInfoChanged only when they differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using System.Reflection;

namespace SELDALOR.Micro800.Motion
{
    public partial class CIPMotion
    {      
        /// <summary>
        /// Axis class
        /// </summary>
        [Serializable]
        public class Axis : IAxisBase
        {
            /// <summary>
            /// Owning container; supplies ConfiguredAxis, DefaultPtos and the list of read-only PTO
            /// property names. It is null after the single-argument constructor, so name checks,
            /// channel changes and change previews need one of the other constructors.
            /// </summary>
            private CIPMotion cipMotion;
            // =========================
            #region properties of Axis class
            public PTO Pto { get; set; }       // The PTO Channel

            /// <summary>
            /// Compared case-insensitively against other axes by IsAxisNameAssigned and
            /// CIPMotion.GetConfiguredAxis.
            /// </summary>
            public String Name { get; set; }      // The user defined axis name

            /// <summary>
            /// Written into this axis's two-word header entry in the download packet and read back
            /// from it; GetAxisLogicalId looks for free values from 0 up to DefaultPtos.Count - 1.
            /// </summary>
            public UInt16 LogicalAxisId { get; set; }
            #endregion properties of Axis class
            // =========================

            #region member variables of Axis class
            [NonSerialized]
            private EventHandler PairingInfoChangedEvent;       // event that notifies when values of the object were changed.
            #endregion member variables of Axis class

            #region methods of Axis class
            /// <summary>
            /// Gets or sets a value indicating whether the axis has no PTO assigned.
            /// </summary>
            public bool IsAxisUnAssigned
            {
                // No backing field: the value is the inverse of Pto.AxisActivationFlag, so Pto
                // must be set before this is read or written, and the activation bit sent to the
                // device follows it directly.
                get
                {
                    return !Pto.AxisActivationFlag;
                }
                set
                {
                    Pto.AxisActivationFlag = !value;
                }
            }

            /// <summary>
            /// Creates an assigned axis with logical id 0.
            /// </summary>
            public Axis(CIPMotion cipMotion, PTO pto)
                : this(cipMotion, pto, 0, false)
            {
            }

            public Axis(CIPMotion cipMotion, PTO pto, UInt16 logicalID)
                : this(cipMotion, pto, logicalID, false)
            {
            }

            public Axis(CIPMotion cipMotion, PTO pto, UInt16 logicalID, bool isAxisUnAssigned)
            {
                // Pto has to be assigned before IsAxisUnAssigned, whose setter writes through to
                // it. Passing false, as both shorter overloads do, sets the PTO's activation flag
                // to true.
                this.Pto = pto;
                this.IsAxisUnAssigned = isAxisUnAssigned;
                this.cipMotion = cipMotion;
                this.LogicalAxisId = logicalID;
            }

            /// <summary>
            /// Leaves the owner null and the logical id at 0; only members that do not reach
            /// cipMotion can be used on such an axis.
            /// </summary>
            public Axis(PTO pto)
            {
                this.Pto = pto;
                this.IsAxisUnAssigned = false;
            }

            /// <summary>
            /// Changes the PTO of the axis
            /// </summary>
            /// <param name="newPtoID"></param>
            public void ChangePTOChannel(string newPtoID)
            {
                //Passing -1 denotes that we are trying to deselect the PTO
                if (newPtoID == "-1")
                {
                    // Deselecting only clears the activation flag; the PTO id and its ports keep
                    // their current values.
                    IsAxisUnAssigned = true;
                    return;
                }

                IsAxisUnAssigned = false;
                int nChannel = -1;
                try
                {
                    nChannel = int.Parse(newPtoID);
                }
                catch (Exception)
                {
                    //Invalid new PTO Id. Abort!
                    return;
                }

                if (nChannel != -1)
                {
                    // The channel number doubles as the index into DefaultPtos, so ids are
                    // expected to match list positions. The read-only ports are copied from that
                    // entry before MotionPtoId changes; for example "2" copies the ports of
                    // DefaultPtos[2] and sets MotionPtoId to 2.
                    UpdatePTOReadonlyProperty(nChannel);
                    this.Pto.MotionPtoId = UInt16.Parse(newPtoID);
                }
            }

            /// <summary>
            /// Returns a value indicating whether the name has been used by another axis.
            /// </summary>
            /// <param name="name">name to be checked</param>
            /// <returns>
            /// Returns true if name has been used, otherwise false.
            /// </returns>
            public bool IsAxisNameAssigned(string name)
            {
                // Searches every configured axis with a case-insensitive comparison; this axis is
                // included when it is in the list, so its own current name counts as used.
                return cipMotion.ConfiguredAxis.Exists(
                    axis => (string.Compare(axis.Name, name, true) == 0));
            }



            /// <summary>
            /// Get the PTO change information for this axis
            /// </summary>
            /// <param name="newPto">New PTO id that this axis is trying to select</param>
            public List<PTOChangeInfo> GetPTOChangeInfo(string newPto)
            {
                int intNewPTO = 0;
                try
                {
                    intNewPTO = int.Parse(newPto);
                }
                catch (Exception)
                {
                    // Returns null rather than an empty list when the id is not a number.
                    return null;
                }

                List<PTOChangeInfo> lstInfo = new List<PTOChangeInfo>();
                // One entry per property name the owner collected as [ReadOnly]; each such port in
                // PTO has a case below, and a name without a case would still be added with null
                // strings.
                foreach (string propertyName in cipMotion.readonlyPTOProperties)
                {
                    PTOChangeInfo info = new PTOChangeInfo();

                    PropertyInfo pto_property = typeof(PTO).GetProperty(propertyName);
                    // Values go through ToString and int.Parse, which suits the UInt16 port
                    // properties; the new value comes from DefaultPtos at the position given by
                    // the requested id. Example: a current PTOPort of 0 and a target PTOPort of 1
                    // yield the output format string filled with 0 and with 1.
                    int oldVal = int.Parse(pto_property.GetValue(this.Pto, null).ToString());
                    int newVal = int.Parse(pto_property.GetValue(cipMotion.DefaultPtos[intNewPTO], null).ToString());
                    switch (propertyName)
                    {
                        case "PTOPort":
                            info.PropertyName = PresentationAndUIRes.MotionAxisGeneralPulseOutputCaption;
                            // Pulse and direction ports use the device output format; the
                            // remaining four cases use the device input format.
                            info.CurrentValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceOutputStringFormat, oldVal);
                            info.NewValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceOutputStringFormat, newVal);
                            break;

                        case "PTODirPort":
                            info.PropertyName = PresentationAndUIRes.MotionAxisGeneralDirectionOutputCaption;
                            info.CurrentValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceOutputStringFormat, oldVal);
                            info.NewValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceOutputStringFormat, newVal);
                            break;

                        case "TouchProPort":
                            info.PropertyName = PresentationAndUIRes.MotionAxisGeneralTouchProbeInputCaption;
                            info.CurrentValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceInputStringFormat, oldVal);
                            info.NewValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceInputStringFormat, newVal);
                            break;

                        case "LowerLimPort":
                            // Limit rows join two resource captions with a space: the lower or
                            // upper hard limit caption followed by the switch input caption.
                            info.PropertyName = string.Format("{0} {1}", PresentationAndUIRes.MotionAxisLimitsLowerHardLimitCaption, PresentationAndUIRes.MotionAxisLimitsSwitchInputCaption);
                            info.CurrentValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceInputStringFormat, oldVal);
                            info.NewValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceInputStringFormat, newVal);
                            break;

                        case "UpperLimPort":
                            info.PropertyName = string.Format("{0} {1}", PresentationAndUIRes.MotionAxisLimitsUpperHardLimitCaption, PresentationAndUIRes.MotionAxisLimitsSwitchInputCaption);
                            info.CurrentValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceInputStringFormat, oldVal);
                            info.NewValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceInputStringFormat, newVal);
                            break;

                        case "HomeSenPort":
                            info.PropertyName = PresentationAndUIRes.MotionAxisHomingHomeSwitchInputCaption;
                            info.CurrentValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceInputStringFormat, oldVal);
                            info.NewValue = string.Format(PresentationAndUIRes.MotionAxisGeneralDeviceInputStringFormat, newVal);
                            break;
                    }

                    lstInfo.Add(info);
                }

                return lstInfo;
            }

            /// <summary>
            /// Call this method to raise the parinfo change event
            /// </summary>
            public void OnPairingInfoChanged()
            {
                // Handlers run synchronously on the calling thread with empty EventArgs; nothing
                // happens when there are no subscribers.
                if (this.PairingInfoChangedEvent != null)
                {
                    this.PairingInfoChangedEvent(this, new EventArgs());
                }
            }

            #region Handler to events.
            /// <summary>
            /// This event shall be fired when the pairing info is changed.
            /// </summary>
            public event EventHandler PairingInfoChanged
            {
                add
                {
                    // Lock-free subscribe: a combined delegate is built from the value last seen
                    // and published only if the field still holds that value; if another thread
                    // changed it meanwhile, CompareExchange returns the newer delegate and the
                    // loop retries with it.
                    EventHandler oldHandler;
                    EventHandler currHandler = this.PairingInfoChangedEvent;

                    do
                    {
                        oldHandler = currHandler;
                        EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                        currHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.PairingInfoChangedEvent, newHandler, oldHandler);
                    }
                    while (currHandler != oldHandler);
                }
                remove
                {
                    // Same retry loop as add, using Delegate.Remove; removing a handler that was
                    // never added leaves the list as it was.
                    EventHandler oldHandler;
                    EventHandler currHandler = this.PairingInfoChangedEvent;

                    do
                    {
                        oldHandler = currHandler;
                        EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                        currHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.PairingInfoChangedEvent, newHandler, oldHandler);
                    }
                    while (currHandler != oldHandler);
                }
            }
            #endregion Handler to events.

            /// <summary>
            /// Gets the first logical axis id that is not used by a configured axis.
            /// </summary>
            /// <returns>The first free logical axis id, or 0xffff if none.</returns>
            private UInt16 GetAxisLogicalId()
            {
                // 0xffff is returned when there is no owner or every id from 0 to
                // DefaultPtos.Count - 1 is taken. Example: with four default PTOs and axes holding
                // ids 0 and 2, the loop stops at 1.
                UInt16 firstAvailableAxis = 0xffff;

                if (this.cipMotion != null)
                {
                    for (UInt16 axisIndex = 0; axisIndex < this.cipMotion.DefaultPtos.Count; axisIndex++)
                    {
                        if (this.cipMotion.configuredAxis.Exists(
                                axis => axis.LogicalAxisId == axisIndex
                                ) == false
                            )
                        {
                            firstAvailableAxis = axisIndex;
                            break;
                        }
                    }
                }

                return firstAvailableAxis;
            }

            private void UpdatePTOReadonlyProperty(int nChannel)
            {
                // Copies each [ReadOnly] property of DefaultPtos[nChannel] into this axis's Pto by
                // reflection, so the port wiring follows the new channel while the editable
                // settings stay; nChannel must be a valid index.
                foreach (string propertyName in cipMotion.readonlyPTOProperties)
                {
                    PropertyInfo pto_property = typeof(PTO).GetProperty(propertyName);
                    object value = pto_property.GetValue(cipMotion.DefaultPtos[nChannel], null);
                    pto_property.SetValue(this.Pto, value, null);
                }
            }

            #region CopyMotorLimitsInfoFrom
            /// <summary>
            /// Copies the motor (and limits, dynamics) pairing info from axis passed in.
            /// This method copies that motor pairing info to this axis.
            /// </summary>
            /// <param name="axis">The axis to copy the pairing info from.</param>
            /// <param name="configChange">if any of the parinfo values were changed this parameter is set to <c>true</c></param>
            public void CopyMotorLimitsInfoFrom(IAxisBase axis, ref bool configChange)
            {
                // Reset first so that every early return reports no change.
                configChange = false;
                if (axis == null)
                {
                    return;
                }

                Axis otherAxis = axis as Axis;
                if (otherAxis == null)
                {
                    return;
                }

                // PTO.Equals compares only the editable settings, so axes that differ just in
                // channel, [ReadOnly] ports or activation state count as equal and nothing is
                // copied.
                if (this.Pto.Equals(otherAxis.Pto) == true)
                {
                    return;
                }

                // Copy skips ports outside the device's input or output count and raises the PTO's
                // own PropertyChanged; this axis's PairingInfoChanged is raised after it.
                this.Pto.Copy(otherAxis.Pto);
                configChange = true;
                this.OnPairingInfoChanged();
            }
            #endregion

            /// <summary>
            /// Builds a new Axis with the same owner, the same Pto object, logical id, unassigned
            /// state and name; PairingInfoChanged subscribers are not carried over.
            /// </summary>
            public Axis DeepCopy()
            {
                return new Axis(
                                cipMotion,
                                this.Pto,
                                this.LogicalAxisId,
                                this.IsAxisUnAssigned)
                            {
                                Name = this.Name
                            };
            }

            /// <summary>
            /// Display strings for one row of a channel-change preview built by GetPTOChangeInfo:
            /// the localized property caption and the formatted current and new values.
            /// </summary>
            public class PTOChangeInfo
            {
                public string PropertyName
                {
                    get;
                    set;
                }

                public string CurrentValue
                {
                    get;
                    set;
                }

                public string NewValue
                {
                    get;
                    set;
                }
            }
            #endregion methods of Axis class
            // =========================
        }
    }
}
