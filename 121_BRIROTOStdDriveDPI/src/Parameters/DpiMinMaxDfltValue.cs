/*
 * Presents one value of a parameter in either internal or scaled form, chosen by the flag given at
 * construction. The offline, active offline, last-read and instance values are plain properties
 * set from within the assembly. TraceCurrentOfflineValue asks the owning parameter for current
 * offline data, treating this object as a default when it is one of the owner's default instances,
 * then shapes that data into this object's form. Printing, event source and read source all defer
 * to the owning parameter.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.InternalConverters;
using BRIROTO.StdDrive.DPI.UI;
using ra = BRIROTO.DataModel;
using RaUtil = ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    class DpiMinMaxDfltValue :  IDpiOnOffInfoValue<DpiParameterData>, IDpiBasicParameterOnOffInfo<DpiParameterData>
    {
        private DpiParameterInstance m_owner;
        /// <summary>
        /// Selects the internal form over the scaled form for both tracing and printing.
        /// </summary>
        private bool m_IsInternal;

        #region IDpiMinMaxDfltValue Members

        public DpiMinMaxDfltValue(DpiParameterInstance owner, bool isInternal)
        {
            m_owner = owner;
            m_IsInternal = isInternal;
        }

        public IDpiParameterInstance Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_owner;
            }
        }

        IDpiBasicParameterItem IDpiBasicParameterOnOffInfo<DpiParameterData>.Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_owner;
            }
        }

        public KindredData<DpiParameterData> OfflineValue
        {
            get;
            internal set;
        }

        public KindredData<DpiParameterData> ActiveOfflineValue
        {
            get;
            internal set;
        }

        public ushort ParameterInstance
        {
            get;
            internal set;
        }

        /// <summary>
        /// An internal instance always builds internal data. A scaled instance converts data that
        /// arrives in internal form through TryConvertInternalToScaled and returns whatever that
        /// call leaves in convData; scaled data is wrapped directly. The inverse of isDefault is
        /// passed when building full data.
        /// </summary>
        public KindredData<DpiParameterData> TraceCurrentOfflineValue()
        {
            // Defaults are recognized by reference identity, so only the owner's own
            // DefaultInternalData or DefaultScaledData objects count, not equal copies.
            bool isDefault = Object.ReferenceEquals(this, m_owner.DefaultInternalData) ||
                Object.ReferenceEquals(this, m_owner.DefaultScaledData);
            DpiParameterData data = m_owner.TraceCurrentOfflineValue(this, isDefault);
            if (m_IsInternal)
            {
                return m_owner.GetFullInternalData(data, !isDefault, DateTime.UtcNow);
            }
            else
            {
                if (data.IsInternal)
                {
                    KindredData<DpiParameterData> convData;
                    m_owner.TryConvertInternalToScaled(
                        new KindredData<DpiParameterData>(DateTime.UtcNow, data),
                        isDefault, out convData);
                    return convData;
                }
                else
                {
                    return m_owner.GetFullScaledData(data, !isDefault, DateTime.UtcNow);
                }
            }
        }

        public KindredData<DpiParameterData> LastRead
        {
            get;
            internal set;
        }

        BRIROTO.BasicObjects.KindredData BRIROTO.BasicObjects.IChangingValue.LastRead
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.LastRead;
            }
        }

        public IEventSource EventSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_owner.InternalOwner;
            }
        }

        /// <summary>
        /// The double and decimal overloads both pick internal or scaled printing from
        /// m_IsInternal.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public string GetPrintedValue(double value)
        {
            if (m_IsInternal)
            {
                return m_owner.GetInternalPrintedValue(value);
            }
            else
            {
                return m_owner.GetScaledPrintedValue(value);
            }
        }
        #endregion

        #region IParameterValue Members

        public DataUsage DataUsage
        {
            get;
            internal set;
        }

        #endregion

        #region IDpiBasicOnOffInfoValue Members

        public BRIROTO.BasicObjects.IReadableValue ReadSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // Reads are served by the owner's OnlineReadFull, not by this object.
                return m_owner.OnlineReadFull;
            }
        }

        #endregion

        #region IGraphableReal Members

        public string GetPrintedValue(decimal value)
        {
            if (m_IsInternal)
            {
                return m_owner.GetInternalPrintedValue(value);
            }
            else
            {
                return m_owner.GetScaledPrintedValue(value);
            }
        }

        #endregion
    }
}
