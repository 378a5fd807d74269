/*
 * Models one drive parameter as a set of value holders: internal and scaled forms of the current
 * value, minimum, maximum and default, the name and units text, a link, and base, multiplier,
 * divisor and offset scales. Initialize fills them from saved definition data, an offline full
 * record or translator reads; InitializeLink_1 and InitializeScaledValues_1 are separate follow-up
 * steps. Limits, scales and links can name another parameter number, and the Trace methods resolve
 * those numbers through the owner's Parameters map. The update methods rewrite holders and report
 * changes as DataChangingDatum entries, taking the owner's LockObject_1 before the item's
 * LockObject_2 when both are held.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.RatingTable;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
	/// <summary>
	/// Shared base for every parameter data type. Subclasses supply formatting, parsing, validation
	/// and the internal-to-scaled conversions. This class keeps the holders, resolves references to
	/// other parameters and drives initialization and updates.
	/// </summary>
	internal abstract class DpiParameterInstance : IDpiParameterInstance, IDpiBasicInternalParItem, IDpiBasicParameterItem
	{
		#region Nested Types
		/// <summary>
		/// Carries the inputs for one Initialize call and returns one output. The flags and data
		/// objects choose where definition and language data are taken from, and the initialize
		/// steps OR their source bits into DidInitializeFrom.
		/// </summary>
		internal class ItemInitializeInfo
		{
			/// <summary>
			/// When false, InitializeDefaultLink always reads the default link from the translator,
			/// whatever the other flags say.
			/// </summary>
			public bool DbFromSaved;

			/// <summary>
			/// Matters only together with a virtual device and a FullData saved before
			/// DpiModuleData.Version1; in that case the default link is read from the translator
			/// even though saved data exists.
			/// </summary>
			public bool DbFromConnection;

			public bool LangFromSaved;

			/// <summary>
			/// Consulted only when ItemLangData and OfflineFull are both null; when true, the name
			/// and units are read through the translator.
			/// </summary>
			public bool LangFromConnection;

			/// <summary>
			/// Only its SavedVersion is read here, in the default-link version check, and only
			/// after an IsNull test.
			/// </summary>
			public DpiParameterDefinitionData FullData;

			/// <summary>
			/// Used as the basics source when ItemDefData is null, so at least one of the two must
			/// be set. It is also the second choice for the name and units.
			/// </summary>
			public DpiOfflineFull OfflineFull;

			/// <summary>
			/// Preferred source for descriptors, limits, scales and reference numbers. On the saved
			/// path it also supplies the default link.
			/// </summary>
			public DpiParameterInstanceDefinitionData ItemDefData;

			public DpiParameterInstanceLanguageData ItemLangData;

			/// <summary>
			/// Its Cancel flag is polled after each step and after each translator read, so a long
			/// initialization can stop between steps.
			/// </summary>
			public ProgressTask ProgressTask;

			/// <summary>
			/// Output flags: Online is added when a translator read supplied data, and Saved when
			/// the default link came from ItemDefData.
			/// </summary>
			public InitializeFrom DidInitializeFrom;
		}
		#endregion

		#region Local Variables
		/// <summary>
		/// Parameter class that owns this item. It provides the Parameters map used to resolve
		/// references, LockObject_1, the translator, the port and device capability flags.
		/// </summary>
		internal DpiParameterClass InternalOwner;
		internal DpiBasicParameterText m_Name;
		internal DpiBasicParameterText m_Units;
		internal DpiOnlineFullValue m_OnlineFull;
		internal DpiMinMaxDfltValue m_InternalMinimum;
		internal DpiMinMaxDfltValue m_InternalMaximum;
		internal DpiMinMaxDfltValue m_InternalDefault;
		internal DpiMinMaxDfltValue m_ScaledMinimum;
		internal DpiMinMaxDfltValue m_ScaledMaximum;
		internal DpiMinMaxDfltValue m_ScaledDefault;
		internal DpiBasicParameterValuePair m_BothValues;
		internal DpiBasicParameterValue m_InternalValue;
		internal DpiBasicParameterValue m_ScaledValue;
		internal DpiLinkValue m_Link;
		internal DpiUScaleValue m_Multiplier;
		internal DpiUScaleValue m_Base;
		internal DpiUScaleValue m_Divisor;
		internal DpiSScaleValue m_Offset;
		/// <summary>
		/// Parameter number the link is reset to. InitializeLink_1 and a forced
		/// UpdateItemToDefault_Unlocked1 copy it into m_Link. Because TraceOfflineValue_1 treats
		/// link 0 as the end of the chain, a zero default means no link.
		/// </summary>
		internal UInt16 m_DefaultLink;
		internal UInt16 m_number;

		/// <summary>
		/// Per-item lock over this parameter's holders. UpdatePartsForValueRead and
		/// InitializeLink_1 take the owner's LockObject_1 first and this one second; keeping that
		/// order everywhere avoids two threads each holding one lock while waiting for the other.
		/// </summary>
		internal object LockObject_2 = new object();
		#endregion

		#region Constructor
		/// <summary>
		/// Only builds empty holders bound to this item. The internal ones get true and the scaled
		/// ones false. Descriptor and all values stay unset until Initialize runs, so conversions
		/// before that use the default descriptor.
		/// </summary>
		public DpiParameterInstance(DpiParameterClass owner, UInt16 parNumber)
		{
			InternalOwner = owner;
			Number = parNumber;

			m_Name = new DpiBasicParameterText(this);
			m_Units = new DpiBasicParameterText(this);
			m_OnlineFull = new DpiOnlineFullValue(this);
			m_InternalMinimum = new DpiMinMaxDfltValue(this, true);
			m_InternalMaximum = new DpiMinMaxDfltValue(this, true);
			m_InternalDefault = new DpiMinMaxDfltValue(this, true);
			m_ScaledMinimum = new DpiMinMaxDfltValue(this, false);
			m_ScaledMaximum = new DpiMinMaxDfltValue(this, false);
            m_BothValues = new DpiBasicParameterValuePair(this);
            m_ScaledDefault = new DpiMinMaxDfltValue(this, false);
			// The field is declared as the basic value type, but it holds a DpiParameterValue in
			// both internal and scaled forms.
			m_InternalValue = new DpiParameterValue(this, true);
			m_ScaledValue = new DpiParameterValue(this, false);
			m_Link = new DpiLinkValue(this);
			m_Multiplier = new DpiUScaleValue(this);
			m_Base = new DpiUScaleValue(this);
			m_Divisor = new DpiUScaleValue(this);
			m_Offset = new DpiSScaleValue(this);
		}
		#endregion

		#region abstract methods
		/// <summary>
		/// The printing, parsing and validation members below are filled in per data type by the
		/// subclasses that Create chooses from the descriptor.
		/// </summary>
		public abstract String GetInternalPrintedValue(Decimal value);

		public abstract String GetInternalPrintedValue(Double value);

		public abstract String GetScaledPrintedValue(Decimal value);

		public abstract String GetScaledPrintedValue(Double value);

		public abstract ResultInfo TryParseInternal(String internalString, out KindredData<DpiParameterData> internalData);

		public abstract ResultInfo TryParseScaled(String scaledString, out KindredData<DpiParameterData> scaledData);

		public abstract ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value);

		/// <summary>
		/// Validates a scaled entry and also hands back the matching internal value, so callers do
		/// not have to convert it a second time.
		/// </summary>
		public abstract ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> scaledData, out KindredData<DpiParameterData> internalValue);

		/// <summary>
		/// The isValue flag is false for the current value and true for minimum and maximum. It is
		/// mostly false for the default, though the reference-driven refresh in
		/// UpdatePartsForValueRead passes true.
		/// </summary>
		public abstract ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, Boolean isValue, out KindredData<DpiParameterData> scaledData);

		public abstract ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, Boolean isValue, out KindredData<DpiParameterData> internalData);

		/// <summary>
		/// Wraps a bare value with its timestamp. Initialization passes DateTime.MinValue, while
		/// the update paths pass the time of the read or reset.
		/// </summary>
		public abstract KindredData<DpiParameterData> GetFullInternalData(DpiParameterData internalValue, bool isMinMax, DateTime utcTime);

        public abstract KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime);
        #endregion

        #region IDpiBasicInternalParItem Interface
        /// <summary>
        /// Value holders reach their locks through these two members. ItemLockObject guards this
        /// parameter only, and ParamsLockObject is the owner-wide lock.
        /// </summary>
        Object IDpiBasicInternalParItem.ItemLockObject
        {
            get { return LockObject_2; }

        }

        Object IDpiBasicInternalParItem.ParamsLockObject
        {
            get { return InternalOwner.LockObject_1; }
        }
        #endregion

        #region Parameter Properties
		/// <summary>
		/// Returns the same owner object as the explicit interface member and ModDataOwner; only
		/// the static type differs.
		/// </summary>
		public IDpiParameterClass Owner
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return InternalOwner;
			}
		}

        IDpiBasicParameters IDpiBasicParameterItem.Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return InternalOwner;
            }
        }
		#endregion

		#region DpiModuleData Properties
		public DpiModuleData ModDataOwner
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return InternalOwner;
			}
		}
		#endregion

        #region Basic Interface
        public UInt16 Number
        {
            get { return m_number; }

            private set { m_number = value; }
        }

        /// <summary>
        /// Follows this parameter's link chain to the end, then reinterprets the raw 32-bit result
        /// with this item's Descriptor.
        /// </summary>
        public DpiParameterData InternalOfflineValueRead()
		{
			return GetInternalValue(TraceOfflineValue_1());
		}
		#endregion

		#region Interface Properties
        public IDpiBasicParameterTranslator OwnerTranslator
        {
            get { return InternalOwner.Translator; }
        }

        /// <summary>
        /// Holds the internal and scaled current value as one pair, so a reader never sees one
        /// updated without the other. It is written by SetValue_2, by a forced default reset and
        /// during InitializeBasics.
        /// </summary>
        public DpiBasicParameterValuePair BothValues
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_BothValues;
            }
        }

		public IDpiBasicParameterText Name
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Name;
			}
		}

		IDpiBasicParameterText IDpiBasicParameterItem.Name
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Name;
			}
		}

		public IDpiBasicParameterText Units
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Units;
			}
		}

		IDpiBasicParameterText IDpiBasicParameterItem.Units
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Units;
			}
		}

		public IDpiOnlineReadFull OnlineReadFull
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_OnlineFull;
			}
		}

		/// <summary>
		/// Set only by InitializeBasics. GetInternalValue, Create's type choice, link support and
		/// data usage all read it, so it must be set before values are converted.
		/// </summary>
		public DpiParameterDescriptor Descriptor
		{
			get;
			private set;
		}

		/// <summary>
		/// Its CurrentValueIsDefault bit makes TraceCurrentOfflineValue return the current value as
		/// the default.
		/// </summary>
		public DpiParameterExtendedDescriptor ExtendedDescriptor
		{
			get;
			private set;
		}

		/// <summary>
		/// Copied from the definition data or offline record during InitializeBasics, and written
		/// back by SaveDefinitionData.
		/// </summary>
		public UInt16 HelpObjectInstance
		{
			get;
			private set;
		}

		public Byte FormulaNumber
		{
			get;
			private set;
		}

		public IDpiOnOffInfoValue<DpiParameterData> MinimumInternalData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_InternalMinimum;
			}
		}

		/// <summary>
		/// The explicit interface members here and below return the same holder objects as the
		/// public properties, typed for the basic interface.
		/// </summary>
		IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MinimumInternalData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_InternalMinimum;
			}
		}

		public IDpiOnOffInfoValue<DpiParameterData> MaximumInternalData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_InternalMaximum;
			}
		}

		IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MaximumInternalData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_InternalMaximum;
			}
		}

		public IDpiOnOffInfoValue<DpiParameterData> DefaultInternalData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_InternalDefault;
			}
		}

		IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.DefaultInternalData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_InternalDefault;
			}
		}

		public IDpiOnOffInfoValue<DpiParameterData> MinimumScaledData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_ScaledMinimum;
			}
		}

		IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MinimumScaledData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_ScaledMinimum;
			}
		}

		public IDpiOnOffInfoValue<DpiParameterData> MaximumScaledData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_ScaledMaximum;
			}
		}

		IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.MaximumScaledData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_ScaledMaximum;
			}
		}

		public IDpiOnOffInfoValue<DpiParameterData> DefaultScaledData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_ScaledDefault;
			}
		}

		IDpiBasicParameterOnOffInfo<DpiParameterData> IDpiBasicParameterItem.DefaultScaledData
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_ScaledDefault;
			}
		}

		public IDpiBasicParameterValue InternalValue
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_InternalValue;
			}
		}

		public IDpiBasicParameterValue ScaledValue
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_ScaledValue;
			}
		}

		/// <summary>
		/// True only when the Writable bit is set and NotRecallable is clear; it is computed once
		/// at the end of InitializeBasics.
		/// </summary>
		public bool IsConfigParameter
		{
			get;
			private set;
		}

		public IDpiLinkValue Link
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Link;
			}
		}

		/// <summary>
		/// Parameter number the link returns to on a forced reset, also included as a dependency in
		/// UpdateItemToDefault_Unlocked1.
		/// </summary>
		public UInt16 DefaultLink
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_DefaultLink;
			}
		}

		/// <summary>
		/// The four scale holders each keep an offline constant plus an optional parameter
		/// reference; TraceOfflineScale_1 chooses between them.
		/// </summary>
		public IDpiOnOffInfoValue<UInt16> Multiplier
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Multiplier;
			}
		}

		IDpiBasicParameterOnOffInfo<UInt16> IDpiBasicParameterItem.Multiplier
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Multiplier;
			}
		}

		public IDpiOnOffInfoValue<UInt16> Base
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Base;
			}
		}

		IDpiBasicParameterOnOffInfo<UInt16> IDpiBasicParameterItem.Base
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Base;
			}
		}

		public IDpiOnOffInfoValue<UInt16> Divisor
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Divisor;
			}
		}

		IDpiBasicParameterOnOffInfo<UInt16> IDpiBasicParameterItem.Divisor
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Divisor;
			}
		}

		public IDpiOnOffInfoValue<Int16> Offset
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Offset;
			}
		}

		IDpiBasicParameterOnOffInfo<Int16> IDpiBasicParameterItem.Offset
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Offset;
			}
		}
        #endregion

		#region Private & Protected Methods
        /// <summary>
        /// Turns a raw 32-bit device value into internal data using Descriptor, stamps it with
        /// timeStamp and converts it to scaled. If the conversion fails, that result is returned
        /// and nothing is stored or reported. Otherwise the pair is stored and, when a list is
        /// given, one change record each is appended for the internal and scaled holders.
        /// </summary>
        internal virtual ResultInfo SetValue_2(UInt32 value, DateTime timeStamp, List<DataChangingDatum> updatedData)
        {
            DpiParameterData InternalValue = GetInternalValue(value);

            KindredData<DpiParameterData> InternalData = GetFullInternalData(InternalValue, false, timeStamp),
                                          ScaledData;
            ResultInfo Result = TryConvertInternalToScaled(InternalData, false, out ScaledData);

            if (!Result.IsSuccess)
            {
                return Result;
            }

            // Only the pair store is locked; the conversions above work on local values and need
            // no lock.
            lock (LockObject_2)
            {
                m_BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(new BasicParameterValues(InternalData, ScaledData)));
            }

            if (updatedData != null)
            {
                updatedData.Add(new DataChangingDatum(InternalData, m_InternalValue, Result));
                updatedData.Add(new DataChangingDatum(ScaledData, m_ScaledValue, Result));
            }

            return ResultInfo.GetSuccessResult();
        }

		/// <summary>
		/// Resets minimum, maximum, default and, when needed, the value from rating data. Every
		/// parameter this one refers to is processed first, so a limit taken from another parameter
		/// is already reset when it is traced here. The changes dictionary is keyed by holder, so
		/// writing a holder again replaces its earlier record.
		/// </summary>
		internal void UpdateItemToDefault_Unlocked1(HashSet<UInt16> updatedItems, Dictionary<IUpdateValue, DataChangingDatum> changes, Dictionary<UInt16, ParameterData> ratingData, DateTime timestamp, bool forceReset)
		{
			// Visited set: it stops repeat work and breaks cycles. For example, if A's minimum
			// refers to B and B's default refers to A, the nested call back into A returns here at
			// once.
			if (!updatedItems.Add(Number))
			{
				return;
			}

			// Update every parameter this one depends on first.
			List<UInt16> referencedItems = new List<UInt16>();
			// Reference numbers that are not in the owner's Parameters map are skipped by the
			// TryGetValue below.
			referencedItems.Add(m_InternalMinimum.ParameterInstance);
			referencedItems.Add(m_InternalMaximum.ParameterInstance);
			referencedItems.Add(m_InternalDefault.ParameterInstance);
			referencedItems.Add(m_Base.ParameterInstance);
			referencedItems.Add(m_Multiplier.ParameterInstance);
			referencedItems.Add(m_Divisor.ParameterInstance);
			referencedItems.Add(m_Offset.ParameterInstance);
			// The link's current target and the default link target are dependencies too, because
			// this value is traced through them.
			referencedItems.Add(m_Link.LastRead.Value_Data);
			referencedItems.Add(DefaultLink);

			IDpiParameterInstance item;

			foreach (UInt16 itemNumber in referencedItems)
			{
				if (InternalOwner.Parameters.TryGetValue(itemNumber, out item))
				{
					((DpiParameterInstance)item).UpdateItemToDefault_Unlocked1(updatedItems, changes, ratingData, timestamp, forceReset);
				}
			}

			lock (LockObject_2)
			{
				KindredData<DpiParameterData> internalData, scaledData;
				DpiParameterData value;
				ParameterData ratingItem;
				ResultInfo Result = ResultInfo.GetSuccessResult();

				// A forced reset on a device that supports links also puts the link back to
				// DefaultLink and records that change.
				if (forceReset && InternalOwner.IsLinksSupported)
				{
					KindredData<UInt16> linkData = m_Link.GetFullData2(DefaultLink, timestamp);

					m_Link.SetLastRead_Unlocked_1(linkData);
					changes[m_Link] = new DataChangingDatum(linkData, m_Link, Result);
				}

				// When not forced, the value is reset only if it still equals the old default,
				// either active or last read. Example: default 50 and value 50 gives a reset, so a
				// new rating default of 60 moves the value to 60; a value of 70 is left alone. The
				// nested calls have already run, so this local change does not spread to them.
				if (!forceReset)
				{
					forceReset = m_InternalValue.LastRead.Value_Data == m_InternalDefault.ActiveOfflineValue.Value_Data
								 || m_InternalValue.LastRead.Value_Data == m_InternalDefault.LastRead.Value_Data;
				}

				// Without a rating entry for this number, an entry is built from the currently
				// traced offline limits, so the steps below just refresh the same values with new
				// timestamps.
				if (!ratingData.TryGetValue(Number, out ratingItem))
				{
					ratingItem = new ParameterData(Number,
												   (Int32)TraceCurrentOfflineValue(m_InternalMinimum, false).GetUIntToWrite(),
												   (Int32)TraceCurrentOfflineValue(m_InternalMaximum, false).GetUIntToWrite(),
												   (Int32)TraceCurrentOfflineValue(m_InternalDefault, true).GetUIntToWrite());
				}

				// Minimum
				value = DpiParameterData.Create((UInt32)ratingItem.MinValue, Descriptor);
				internalData = GetFullInternalData(value, true, timestamp);
				m_InternalMinimum.LastRead = internalData;
				m_InternalMinimum.ActiveOfflineValue = internalData;
				changes[m_InternalMinimum] = new DataChangingDatum(internalData, m_InternalMinimum, Result);

				// The internal limit is stored even when the scaled conversion fails; the scaled
				// holder then keeps its previous value and no scaled change is recorded.
				if (TryConvertInternalToScaled(internalData, true, out scaledData).IsSuccess)
				{
					m_ScaledMinimum.LastRead = scaledData;
					m_ScaledMinimum.ActiveOfflineValue = scaledData;
					changes[m_ScaledMinimum] = new DataChangingDatum(scaledData, m_ScaledMinimum, Result);
				}

				// Maximum
				value = DpiParameterData.Create((UInt32)ratingItem.MaxValue, Descriptor);
				internalData = GetFullInternalData(value, true, timestamp);
				m_InternalMaximum.LastRead = internalData;
				m_InternalMaximum.ActiveOfflineValue = internalData;
				changes[m_InternalMaximum] = new DataChangingDatum(internalData, m_InternalMaximum, Result);

				if (TryConvertInternalToScaled(internalData, true, out scaledData).IsSuccess)
				{
					m_ScaledMaximum.LastRead = scaledData;
					m_ScaledMaximum.ActiveOfflineValue = scaledData;
					changes[m_ScaledMaximum] = new DataChangingDatum(scaledData, m_ScaledMaximum, Result);
				}

				// Default
				value = DpiParameterData.Create((UInt32)ratingItem.DefaultValue, Descriptor);
				internalData = GetFullInternalData(value, false, timestamp);
				m_InternalDefault.LastRead = internalData;
				m_InternalDefault.ActiveOfflineValue = internalData;
				changes[m_InternalDefault] = new DataChangingDatum(internalData, m_InternalDefault, Result);

				// The value itself is reset only when the scaled default converted, so an internal
				// and scaled pair is never stored with one side missing.
				if (TryConvertInternalToScaled(internalData, false, out scaledData).IsSuccess)
				{
					m_ScaledDefault.LastRead = scaledData;
					m_ScaledDefault.ActiveOfflineValue = scaledData;
					changes[m_ScaledDefault] = new DataChangingDatum(scaledData, m_ScaledDefault, Result);

					if (forceReset)
					{
						changes[m_InternalValue] = new DataChangingDatum(internalData, m_InternalValue, Result);
						changes[m_ScaledValue] = new DataChangingDatum(scaledData, m_ScaledValue, Result);
						m_BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(new BasicParameterValues(internalData, scaledData)));
					}
				}
			}
		}

		/// <summary>
		/// After a value read, rebuilds the scales, default, minimum, maximum, name and units from
		/// their offline sources and references, and appends a change record for each. Both locks
		/// are held, owner first. Then, for each parameter in ParametersForParInstance under this
		/// number, the limits it flags are traced and recorded again.
		/// </summary>
		public void UpdatePartsForValueRead(DateTime timestamp, List<DataChangingDatum> updates)
		{
			DpiParameterData value;
			UInt16 scale;
			Int16 offset;
			KindredData<DpiParameterData> data;
			ReadOnlySortedList<UInt16, DpiParRefUse> parRefs;
			IDpiParameterInstance refItem;
			KindredData<DpiParameterData> internalData, scaledData;
			ResultInfo refResult;

			lock (InternalOwner.LockObject_1)
			{
				lock (LockObject_2)
				{
					ResultInfo Result = ResultInfo.GetSuccessResult();

					// Basic Scales
					scale = TraceOfflineScale_1(m_Base);
					// The resolved scale value becomes LastRead; OfflineValue keeps the stored
					// constant so it can be saved unchanged.
					m_Base.LastRead = m_Base.GetFullData(scale, timestamp);
					updates.Add(new DataChangingDatum(m_Base.LastRead, m_Base, Result));

					scale = TraceOfflineScale_1(m_Multiplier);
					m_Multiplier.LastRead = m_Multiplier.GetFullData(scale, timestamp);
					updates.Add(new DataChangingDatum(m_Multiplier.LastRead, m_Multiplier, Result));

					scale = TraceOfflineScale_1(m_Divisor);
					m_Divisor.LastRead = m_Divisor.GetFullData(scale, timestamp);
					updates.Add(new DataChangingDatum(m_Divisor.LastRead, m_Divisor, Result));

					offset = TraceOfflineScale_1(m_Offset);
					m_Offset.LastRead = m_Offset.GetFullData(offset, timestamp);
					updates.Add(new DataChangingDatum(m_Offset.LastRead, m_Offset, Result));

					// Default
					value = TraceCurrentOfflineValue(m_InternalDefault, true);
					data = GetFullInternalData(value, false, timestamp);
					m_InternalDefault.LastRead = data;
					m_InternalDefault.ActiveOfflineValue = data;
					updates.Add(new DataChangingDatum(m_InternalDefault.LastRead, m_InternalDefault, Result));

					TryConvertInternalToScaled(m_InternalDefault.LastRead, false, out data);
					m_ScaledDefault.LastRead = data;
					m_ScaledDefault.ActiveOfflineValue = data;
					updates.Add(new DataChangingDatum(data, m_ScaledDefault, Result));

					// Minimum
					value = TraceCurrentOfflineValue(m_InternalMinimum, false);
					data = GetFullInternalData(value, true, timestamp);
					m_InternalMinimum.LastRead = data;
					m_InternalMinimum.ActiveOfflineValue = data;
					updates.Add(new DataChangingDatum(m_InternalMinimum.LastRead, m_InternalMinimum, Result));

					TryConvertInternalToScaled(m_InternalMinimum.LastRead, true, out data);
					m_ScaledMinimum.LastRead = data;
					m_ScaledMinimum.ActiveOfflineValue = data;
					updates.Add(new DataChangingDatum(data, m_ScaledMinimum, Result));

					// Maximum
					value = TraceCurrentOfflineValue(m_InternalMaximum, false);
					data = GetFullInternalData(value, true, timestamp);
					m_InternalMaximum.LastRead = data;
					m_InternalMaximum.ActiveOfflineValue = data;
					updates.Add(new DataChangingDatum(m_InternalMaximum.LastRead, m_InternalMaximum, Result));

					TryConvertInternalToScaled(m_InternalMaximum.LastRead, true, out data);
					m_ScaledMaximum.LastRead = data;
					m_ScaledMaximum.ActiveOfflineValue = data;
					updates.Add(new DataChangingDatum(data, m_ScaledMaximum, Result));

					// Name & Units
					m_Name.LastRead = m_Name.OfflineValue;
					updates.Add(new DataChangingDatum(m_Name.LastRead, m_Name, Result));

					m_Units.LastRead = m_Units.OfflineValue;
					updates.Add(new DataChangingDatum(m_Units.LastRead, m_Units, Result));
				}

				refResult = ResultInfo.GetSuccessResult();

				// Each entry pairs a parameter number with flags naming which limits it affects.
				// An entry whose number is missing from Parameters is skipped. Example: two
				// present entries both flagged Mininum make this instance's minimum be traced
				// twice and recorded twice.
				if (InternalOwner.ParametersForParInstance.TryGetValue(Number, out parRefs))
				{
					foreach (KeyValuePair<UInt16, DpiParRefUse> parRef in parRefs)
					{
						if (!InternalOwner.Parameters.TryGetValue(parRef.Key, out refItem))
						{
							continue;
						}

						if ((parRef.Value & DpiParRefUse.Mininum) == DpiParRefUse.Mininum)
						{
							value = TraceCurrentOfflineValue(m_InternalMinimum, false);
							internalData = GetFullInternalData(value, true, timestamp);
							m_InternalMinimum.LastRead = internalData;
							m_InternalMinimum.ActiveOfflineValue = internalData;
							updates.Add(new DataChangingDatum(internalData, m_InternalMinimum, refResult));

							if (TryConvertInternalToScaled(internalData, true, out scaledData).IsSuccess)
							{
								m_ScaledMinimum.LastRead = scaledData;
								m_ScaledMinimum.ActiveOfflineValue = scaledData;
								updates.Add(new DataChangingDatum(scaledData, m_ScaledMinimum, refResult));
							}
						}

						if ((parRef.Value & DpiParRefUse.Maximum) == DpiParRefUse.Maximum)
						{
							value = TraceCurrentOfflineValue(m_InternalMaximum, false);
							internalData = GetFullInternalData(value, true, timestamp);
							m_InternalMaximum.LastRead = internalData;
							m_InternalMaximum.ActiveOfflineValue = internalData;
							updates.Add(new DataChangingDatum(internalData, m_InternalMaximum, refResult));

							if (TryConvertInternalToScaled(internalData, true, out scaledData).IsSuccess)
							{
								m_ScaledMaximum.LastRead = scaledData;
								m_ScaledMaximum.ActiveOfflineValue = scaledData;
								updates.Add(new DataChangingDatum(scaledData, m_ScaledMaximum, refResult));
							}
						}

						if ((parRef.Value & DpiParRefUse.Default) == DpiParRefUse.Default)
						{
							value = TraceCurrentOfflineValue(m_InternalDefault, true);
							internalData = GetFullInternalData(value, true, timestamp);
							m_InternalDefault.LastRead = internalData;
							m_InternalDefault.ActiveOfflineValue = internalData;
							updates.Add(new DataChangingDatum(internalData, m_InternalDefault, refResult));

							if (TryConvertInternalToScaled(internalData, true, out scaledData).IsSuccess)
							{
								m_ScaledDefault.LastRead = scaledData;
								m_ScaledDefault.ActiveOfflineValue = scaledData;
								updates.Add(new DataChangingDatum(scaledData, m_ScaledDefault, refResult));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reinterprets a raw 32-bit value as this parameter's type through Descriptor.
		/// </summary>
		internal DpiParameterData GetInternalValue(UInt32 value)
		{
			return DpiParameterData.Create(value, Descriptor);
		}

		/// <summary>
		/// Resolves an unsigned scale. If the scale refers to no parameter (0) or to one not in the
		/// map, its own offline constant is used. Otherwise the value comes from the referenced
		/// parameter's link chain, narrowed to UInt16. Example: divisor reference 0 with offline 10
		/// gives 10.
		/// </summary>
		internal UInt16 TraceOfflineScale_1(DpiScaleValue<UInt16> scale)
		{
			IDpiParameterInstance item;

			if (scale.ParameterInstance == 0 || !InternalOwner.Parameters.TryGetValue(scale.ParameterInstance, out item))
			{
				return scale.OfflineValue.Value_Data;
			}

			DpiParameterInstance instance = (DpiParameterInstance)item;

			return (UInt16)instance.GetInternalValue(instance.TraceOfflineValue_1());
		}

		/// <summary>
		/// Same resolution for the signed offset, narrowed to Int16.
		/// </summary>
		internal Int16 TraceOfflineScale_1(DpiScaleValue<Int16> scale)
		{
			IDpiParameterInstance item;

			if (scale.ParameterInstance == 0 || !InternalOwner.Parameters.TryGetValue(scale.ParameterInstance, out item))
			{
				return scale.OfflineValue.Value_Data;
			}

			DpiParameterInstance instance = (DpiParameterInstance)item;

			return (Int16)instance.GetInternalValue(instance.TraceOfflineValue_1());
		}

		/// <summary>
		/// Resolves the active offline value of a limit or default. A default flagged
		/// CurrentValueIsDefault is simply the current internal value. A valid reference returns
		/// the referenced parameter's link-chain value read with this item's Descriptor. Otherwise
		/// the holder's own ActiveOfflineValue is used.
		/// </summary>
		public DpiParameterData TraceCurrentOfflineValue(DpiMinMaxDfltValue internalMmd, bool isDflt)
		{
			if (isDflt && (ExtendedDescriptor & DpiParameterExtendedDescriptor.CurrentValueIsDefault) == DpiParameterExtendedDescriptor.CurrentValueIsDefault)
			{
				return InternalValue.LastRead.Value_Data;
			}

			IDpiParameterInstance item;

			if (internalMmd.ParameterInstance == 0 || !InternalOwner.Parameters.TryGetValue(internalMmd.ParameterInstance, out item))
			{
				return internalMmd.ActiveOfflineValue.Value_Data;
			}

			return GetInternalValue(((DpiParameterInstance)item).TraceOfflineValue_1());
		}

		/// <summary>
		/// Runs in this order: basics, name and units, default link. Cancellation is checked after
		/// each step, even one that failed, so a cancel is reported in place of that step's error.
		/// </summary>
		protected internal virtual ResultInfo Initialize(ItemInitializeInfo itemInfo)
		{
			ResultInfo Result = InitializeBasics(itemInfo);

			if (itemInfo.ProgressTask.Cancel)
			{
				return ResultInfo.GetCanceledResult();
			}

			if (!Result.IsSuccess)
			{
				return Result;
			}

			Result = InitializeNameAndUnits(itemInfo);

			if (itemInfo.ProgressTask.Cancel)
			{
				return ResultInfo.GetCanceledResult();
			}

			if (!Result.IsSuccess)
			{
				return Result;
			}

			// The default link comes last because its link-support test reads Descriptor, which
			// InitializeBasics sets.
			Result = InitializeDefaultLink(itemInfo);

			if (itemInfo.ProgressTask.Cancel)
			{
				return ResultInfo.GetCanceledResult();
			}

			return Result;
		}

		/// <summary>
		/// Sets m_DefaultLink only when the device supports links and the descriptor does not mark
		/// this parameter as NotALinkSink. Otherwise m_DefaultLink stays unchanged and no source
		/// flag is added.
		/// </summary>
		private ResultInfo InitializeDefaultLink(ItemInitializeInfo itemInfo)
		{
			if ((Owner.DeviceInfo.SupportBits.ConstantOptions & DpiProductSupportOptions.ParmSupportsLinks) != 0
				&& (Descriptor & DpiParameterDescriptor.NotALinkSink) == 0)
			{
				// If the file was saved from a virtual device with an older file version
				// and the file opened online, we want to use the translator to get the 
				// values because this combination of versions use different data
				// for the default link.
				if ((InternalOwner.IsVirtualDevice && !itemInfo.FullData.IsNull() && itemInfo.FullData.SavedVersion < DpiModuleData.Version1 && itemInfo.DbFromConnection)
					|| itemInfo.DbFromSaved == false)
				{
					// Reads from the device when saved data should not be used, or when the
					// virtual-device, old-version and connection combination applies.
					ResponseMessage<LinkDefault> linkResponse = InternalOwner.Translator.ReadDpiLinkDefault(
								InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number);

					if (!linkResponse.ResultInfo.IsSuccess)
					{
						// A BadValue answer is treated as a link default of 0. Any other failure
						// ends initialization with that result.
						if (linkResponse.ResultInfo is DpiResultInfo
							&& ((DpiResultInfo)linkResponse.ResultInfo).ErrorCode == DpiError.BadValue)
						{
							// The default raw value for a link will be zero.
							linkResponse.ResponseData = new LinkDefault() { Value = 0, Default = 0 };
						}
						else
						{
							return linkResponse.ResultInfo;
						}
					}

					// Checked before storing, so a cancel leaves m_DefaultLink unchanged.
					if (itemInfo.ProgressTask.Cancel)
					{
						return ResultInfo.GetCanceledResult();
					}

					m_DefaultLink = linkResponse.ResponseData.Default;
					itemInfo.DidInitializeFrom |= InitializeFrom.Online;
				}
				else
				{
					// Saved path: the number stored by SaveDefinitionData is reused.
					m_DefaultLink = itemInfo.ItemDefData.DefaultLink;
					itemInfo.DidInitializeFrom |= InitializeFrom.Saved;
				}
			}

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Picks the text source in this order: saved language data, the offline full record (used
		/// untrimmed), then a translator read when LangFromConnection is set, and empty strings
		/// otherwise. Both the offline and the displayed text are set, stamped DateTime.MinValue.
		/// </summary>
		private ResultInfo InitializeNameAndUnits(ItemInitializeInfo itemInfo)
		{
			String name, units;

			if (itemInfo.ItemLangData != null)
			{
				name = itemInfo.ItemLangData.Name;
				units = itemInfo.ItemLangData.Units;
			}
			else if (itemInfo.OfflineFull != null)
			{
				name = itemInfo.OfflineFull.ParameterName;
				units = itemInfo.OfflineFull.Units;
			}
			else if (itemInfo.LangFromConnection)
			{
				// International devices answer a separate text request; both requests return a
				// name and units that are trimmed of nulls and white space.
				if (InternalOwner.IsInternational)
				{
					ResponseMessage<InternationalParmText> textResponse = InternalOwner.Translator.ReadOfflineInternationalParmText(
								InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number);

					if (!textResponse.ResultInfo.IsSuccess)
					{
						return textResponse.ResultInfo;
					}

					name = textResponse.ResponseData.Name.TrimNullWhite();
					units = textResponse.ResponseData.Units.TrimNullWhite();
				}
				else
				{
					ResponseMessage<DpiOfflineFull> textResponse = InternalOwner.Translator.ReadOfflineReadFull(
								InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number);

					if (!textResponse.ResultInfo.IsSuccess)
					{
						return textResponse.ResultInfo;
					}

					name = textResponse.ResponseData.ParameterName.TrimNullWhite();
					units = textResponse.ResponseData.Units.TrimNullWhite();
				}

				// We want to remember where we read this data from in case we 
				// need to read it again.
				itemInfo.DidInitializeFrom |= InitializeFrom.Online;
			}
			else
			{
				name = String.Empty;
				units = String.Empty;
			}

			m_Name.OfflineValue = new KindredData<String>(DateTime.MinValue, name, name);
			m_Units.OfflineValue = new KindredData<String>(DateTime.MinValue, units, units);

			m_Name.LastRead = m_Name.OfflineValue;
			m_Units.LastRead = m_Units.OfflineValue;

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Loads descriptors, offline limits, scales, reference numbers, the help instance and the
		/// formula number from ItemDefData, or from OfflineFull when there is no definition data.
		/// Each limit gets the same data in its offline, active and last-read slots. The scales
		/// only get their offline constant; InitializeScaledValues_1 fills their LastRead later.
		/// </summary>
		private ResultInfo InitializeBasics(ItemInitializeInfo itemInfo)
		{
			KindredData<DpiParameterData> data;

			if (itemInfo.ItemDefData != null)
			{
				DpiParameterInstanceDefinitionData defData = itemInfo.ItemDefData;

				Descriptor = defData.Descriptor;
				ExtendedDescriptor = defData.ExtendedDescriptor;

				// Minimum
				data = GetFullInternalData(DpiParameterData.Create(defData.OfflineMinimum, Descriptor), true, DateTime.MinValue);
				m_InternalMinimum.OfflineValue = data;
				m_InternalMinimum.ActiveOfflineValue = data;
				m_InternalMinimum.LastRead = data;
				m_InternalMinimum.ParameterInstance = defData.MinimumInstance;

				// Maximum
				data = GetFullInternalData(DpiParameterData.Create(defData.OfflineMaximum, Descriptor), true, DateTime.MinValue);
				m_InternalMaximum.OfflineValue = data;
				m_InternalMaximum.ActiveOfflineValue = data;
				m_InternalMaximum.LastRead = data;
				m_InternalMaximum.ParameterInstance = defData.MaximumInstance;

				// Default
				data = GetFullInternalData(DpiParameterData.Create(defData.OfflineDefault, Descriptor), false, DateTime.MinValue);
				m_InternalDefault.OfflineValue = data;
				m_InternalDefault.ActiveOfflineValue = data;
				m_InternalDefault.LastRead = data;
				m_InternalDefault.ParameterInstance = defData.DefaultInstance;

				// Basic Scales
				m_Base.OfflineValue = new KindredData<UInt16>(DateTime.MinValue, defData.Base, defData.Base.ToString(), defData.Base);
				m_Base.ParameterInstance = defData.BaseInstance;

				m_Multiplier.OfflineValue = new KindredData<UInt16>(DateTime.MinValue, defData.Multiplier, defData.Multiplier.ToString(), defData.Multiplier);
				m_Multiplier.ParameterInstance = defData.MultiplierInstance;

				m_Divisor.OfflineValue = new KindredData<UInt16>(DateTime.MinValue, defData.Divisor, defData.Divisor.ToString(), defData.Divisor);
				m_Divisor.ParameterInstance = defData.DivisorInstance;

				m_Offset.OfflineValue = new KindredData<Int16>(DateTime.MinValue, defData.Offset, defData.Offset.ToString(), defData.Offset);
				m_Offset.ParameterInstance = defData.OffsetInstance;

                HelpObjectInstance = defData.HelpInstance;
                FormulaNumber = defData.FormulaNumber;
			}
			else
			{
				DpiOfflineFull fullData = itemInfo.OfflineFull;

				Descriptor = fullData.DpiDescriptor;
				ExtendedDescriptor = fullData.DpiExtendedDescriptor;

				// Minimum
				data = GetFullInternalData(DpiParameterData.Create(fullData.Minimum, Descriptor), true, DateTime.MinValue);
				m_InternalMinimum.OfflineValue = data;
				m_InternalMinimum.ActiveOfflineValue = data;
				m_InternalMinimum.LastRead = data;
				m_InternalMinimum.ParameterInstance = fullData.OnlineMinParameter;

				// Maximum
				data = GetFullInternalData(DpiParameterData.Create(fullData.Maximum, Descriptor), true, DateTime.MinValue);
				m_InternalMaximum.OfflineValue = data;
				m_InternalMaximum.ActiveOfflineValue = data;
				m_InternalMaximum.LastRead = data;
				m_InternalMaximum.ParameterInstance = fullData.OnlineMaxParameter;

				// Default
				data = GetFullInternalData(DpiParameterData.Create(fullData.Default, Descriptor), false, DateTime.MinValue);
				m_InternalDefault.OfflineValue = data;
				m_InternalDefault.ActiveOfflineValue = data;
				m_InternalDefault.LastRead = data;
				m_InternalDefault.ParameterInstance = fullData.OnlineDefaultParameter;

				// Basic Scales
				m_Base.OfflineValue = new KindredData<UInt16>(DateTime.MinValue, fullData.Base, fullData.Base.ToString(), fullData.Base);
				m_Base.ParameterInstance = fullData.BaseParameter;

				m_Multiplier.OfflineValue = new KindredData<UInt16>(DateTime.MinValue, fullData.Multiplier, fullData.Multiplier.ToString(), fullData.Multiplier);
				m_Multiplier.ParameterInstance = fullData.MultiplierParameter;

				m_Divisor.OfflineValue = new KindredData<UInt16>(DateTime.MinValue, fullData.Divisor, fullData.Divisor.ToString(), fullData.Divisor);
				m_Divisor.ParameterInstance = fullData.DivisorParameter;

				m_Offset.OfflineValue = new KindredData<Int16>(DateTime.MinValue, fullData.Offset, fullData.Offset.ToString(), fullData.Offset);
				m_Offset.ParameterInstance = fullData.OffsetParameter;

                HelpObjectInstance = fullData.HelpInstance;
                FormulaNumber = fullData.FormulaNumber;
            }

            // Create the one value.
            m_ScaledDefault.OfflineValue = new KindredData<DpiParameterData>(DateTime.MinValue, m_InternalDefault.OfflineValue.Value_Data.ScaleValue(1, 1, 1, 0, 0));
            m_ScaledDefault.ActiveOfflineValue = m_ScaledDefault.OfflineValue;

            // The current value starts out as the default pair until a device read or SetValue_2
            // replaces it.
            m_BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(new BasicParameterValues(DefaultInternalData.ActiveOfflineValue, DefaultScaledData.ActiveOfflineValue)));

            IsConfigParameter = ((Descriptor & DpiParameterDescriptor.NotRecallable) == 0)
						        && ((Descriptor & DpiParameterDescriptor.Writable) == DpiParameterDescriptor.Writable);

            // A Single type makes both forms floating, and nonzero decimal places make only the
            // scaled form floating. Example: an Int16 with 2 decimal places gives internal Integer
            // and scaled Floating.
            DataUsage intUsage = DataUsage.Integer,
                      scaleUsage = DataUsage.Integer;

            if (Descriptor.ParameterType() == DpiParameterType.Single)
			{
				intUsage = DataUsage.Floating;
				scaleUsage = DataUsage.Floating;
			}

			if (Descriptor.GetDecimalPlaces() != 0)
			{
                scaleUsage = DataUsage.Floating;
			}

            m_InternalDefault.DataUsage = intUsage;
			m_InternalMinimum.DataUsage = intUsage;
			m_InternalMaximum.DataUsage = intUsage;
			m_InternalValue.DataUsage = intUsage;
			m_ScaledDefault.DataUsage = scaleUsage;
			m_ScaledMinimum.DataUsage = scaleUsage;
			m_ScaledMaximum.DataUsage = scaleUsage;
			m_ScaledValue.DataUsage = scaleUsage;

			return ResultInfo.GetSuccessResult();
		}
		
		/// <summary>
		/// Puts the link on the default target with a MinValue timestamp. It must run after
		/// InitializeDefaultLink has set m_DefaultLink.
		/// </summary>
		protected internal virtual void InitializeLink_1()
		{
			lock (InternalOwner.LockObject_1)
			{
				lock (LockObject_2)
				{
					m_Link.SetLastRead_Unlocked_1(m_Link.GetFullData2(m_DefaultLink, DateTime.MinValue));
				}
			}
		}

		/// <summary>
		/// First refreshes the internal limits' LastRead and the scales' LastRead through their
		/// references. It then converts each internal limit's OfflineValue, not the traced
		/// LastRead, into all three scaled slots and copies the reference number. It stops at the
		/// first failed conversion, so later scaled limits keep their previous values. It takes no
		/// locks.
		/// </summary>
		protected internal virtual ResultInfo InitializeScaledValues_1()
		{
			m_InternalMinimum.LastRead = GetFullInternalData(TraceCurrentOfflineValue(m_InternalMinimum, false), true, DateTime.MinValue);
			m_InternalMaximum.LastRead = GetFullInternalData(TraceCurrentOfflineValue(m_InternalMaximum, false), true, DateTime.MinValue);
			m_InternalDefault.LastRead = GetFullInternalData(TraceCurrentOfflineValue(m_InternalDefault, true), true, DateTime.MinValue);
			m_Base.LastRead = m_Base.GetFullData(TraceOfflineScale_1(m_Base), DateTime.MinValue);
			m_Multiplier.LastRead = m_Multiplier.GetFullData(TraceOfflineScale_1(m_Multiplier), DateTime.MinValue);
			m_Divisor.LastRead = m_Divisor.GetFullData(TraceOfflineScale_1(m_Divisor), DateTime.MinValue);
			m_Offset.LastRead = m_Offset.GetFullData(TraceOfflineScale_1(m_Offset), DateTime.MinValue);

			ResultInfo Result;
			KindredData<DpiParameterData> ScaledData;

			Result = TryConvertInternalToScaled(m_InternalMinimum.OfflineValue, true, out ScaledData);

			if (!Result.IsSuccess)
			{
				return Result;
			}

			m_ScaledMinimum.OfflineValue = ScaledData;
			m_ScaledMinimum.ActiveOfflineValue = ScaledData;
			m_ScaledMinimum.LastRead = ScaledData;
			m_ScaledMinimum.ParameterInstance = m_InternalMinimum.ParameterInstance;

			Result = TryConvertInternalToScaled(m_InternalMaximum.OfflineValue, true, out ScaledData);

			if (!Result.IsSuccess)
			{
				return Result;
			}

			m_ScaledMaximum.OfflineValue = ScaledData;
			m_ScaledMaximum.ActiveOfflineValue = ScaledData;
			m_ScaledMaximum.LastRead = ScaledData;
			m_ScaledMaximum.ParameterInstance = m_InternalMaximum.ParameterInstance;

			Result = TryConvertInternalToScaled(m_InternalDefault.OfflineValue, false, out ScaledData);

			if (!Result.IsSuccess)
			{
				return Result;
			}

			m_ScaledDefault.OfflineValue = ScaledData;
			m_ScaledDefault.ActiveOfflineValue = ScaledData;
			m_ScaledDefault.LastRead = ScaledData;
			m_ScaledDefault.ParameterInstance = m_InternalDefault.ParameterInstance;

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Inverse of the ItemDefData branch of InitializeBasics. It writes offline constants and
		/// reference numbers, not resolved or last-read values, and stores limits in the raw 32-bit
		/// form that DpiParameterData.Create reads back.
		/// </summary>
		internal virtual void SaveDefinitionData(ref DpiParameterInstanceDefinitionData definitionData)
		{
			definitionData.Base = m_Base.OfflineValue.Value_Data;
			definitionData.BaseInstance = m_Base.ParameterInstance;
			definitionData.DefaultInstance = m_InternalDefault.ParameterInstance;
			definitionData.DefaultLink = m_DefaultLink;
			definitionData.Descriptor = Descriptor;
			definitionData.Divisor = m_Divisor.OfflineValue.Value_Data;
			definitionData.DivisorInstance = m_Divisor.ParameterInstance;
			definitionData.ExtendedDescriptor = ExtendedDescriptor;
			definitionData.FormulaNumber = FormulaNumber;
            definitionData.HelpInstance = HelpObjectInstance;
			definitionData.MaximumInstance = m_InternalMaximum.ParameterInstance;
			definitionData.MinimumInstance = m_InternalMinimum.ParameterInstance;
			definitionData.Multiplier = m_Multiplier.OfflineValue.Value_Data;
			definitionData.MultiplierInstance = m_Multiplier.ParameterInstance;
			definitionData.OfflineDefault = m_InternalDefault.OfflineValue.Value_Data.GetUIntToWrite();
			definitionData.OfflineMaximum = m_InternalMaximum.OfflineValue.Value_Data.GetUIntToWrite();
			definitionData.OfflineMinimum = m_InternalMinimum.OfflineValue.Value_Data.GetUIntToWrite();
			definitionData.Offset = m_Offset.OfflineValue.Value_Data;
			definitionData.OffsetInstance = m_Offset.ParameterInstance;
		}

		/// <summary>
		/// Saves the offline text, so a name shown from another source is not persisted.
		/// </summary>
		internal virtual void SaveLanguageData(ref DpiParameterInstanceLanguageData langData)
		{
			langData.Name = Name.OfflineValue.Value_Data;
			langData.Units = Units.OfflineValue.Value_Data;
		}

		/// <summary>
		/// Replaces the offline text under the item lock. The displayed text is replaced only when
		/// the displayed name is null or empty; the units follow the name's test, so text already
		/// shown is kept.
		/// </summary>
		internal virtual void LoadLanguageData(DpiParameterInstanceLanguageData langData)
		{
			lock (LockObject_2)
			{
				m_Name.OfflineValue = new KindredData<String>(DateTime.MinValue, langData.Name, langData.Name);
				m_Units.OfflineValue = new KindredData<String>(DateTime.MinValue, langData.Units, langData.Units);

				if (String.IsNullOrEmpty(m_Name.LastRead.Value_Data))
				{
					m_Name.LastRead = m_Name.OfflineValue;
					m_Units.LastRead = m_Units.OfflineValue;
				}
			}
		}

        /// <summary>
        /// Rereads the name and units from the device using the same request choice as
        /// initialization. A failure or cancel returns before anything is stored. The trimmed text
        /// becomes the value and the untrimmed text the second argument, and the displayed-text
        /// rule is the one LoadLanguageData uses.
        /// </summary>
        internal virtual ResultInfo ReloadLanguageData(ProgressTask progressTask)
		{
			if (InternalOwner.IsInternational)
			{
				ResponseMessage<InternationalParmText> textResponse = InternalOwner.Translator.ReadOfflineInternationalParmText(
							InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number);

				if (!textResponse.ResultInfo.IsSuccess)
				{
					return textResponse.ResultInfo;
				}

				if (progressTask.Cancel)
				{
					return ResultInfo.GetCanceledResult();
				}

				lock (LockObject_2)
				{
					m_Name.OfflineValue = new KindredData<String>(DateTime.MinValue, textResponse.ResponseData.Name.TrimNullWhite(), textResponse.ResponseData.Name);
					m_Units.OfflineValue = new KindredData<String>(DateTime.MinValue, textResponse.ResponseData.Units.TrimNullWhite(), textResponse.ResponseData.Units);

					if (String.IsNullOrEmpty(m_Name.LastRead.Value_Data))
					{
						m_Name.LastRead = m_Name.OfflineValue;
						m_Units.LastRead = m_Units.OfflineValue;
					}
				}
			}
			else
			{
				ResponseMessage<DpiOfflineFull> textResponse = InternalOwner.Translator.ReadOfflineReadFull(
							InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number);

				if (!textResponse.ResultInfo.IsSuccess)
				{
					return textResponse.ResultInfo;
				}

				if (progressTask.Cancel)
				{
					return ResultInfo.GetCanceledResult();
				}

				lock (LockObject_2)
				{
                    m_Name.OfflineValue = new KindredData<String>(DateTime.MinValue, textResponse.ResponseData.ParameterName.TrimNullWhite(), textResponse.ResponseData.ParameterName);
                    m_Units.OfflineValue = new KindredData<String>(DateTime.MinValue, textResponse.ResponseData.Units.TrimNullWhite(), textResponse.ResponseData.Units);

					if (String.IsNullOrEmpty(m_Name.LastRead.Value_Data))
					{
						m_Name.LastRead = m_Name.OfflineValue;
						m_Units.LastRead = m_Units.OfflineValue;
					}
				}
			}

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Follows the chain of link targets from this parameter and returns the raw value of the
		/// last parameter reached. Example: P10 links to 20, P20 links to 30, and P30 has link 0,
		/// so P30's value is returned. If P30 linked back to 10, or to a missing 99, the loop logs,
		/// stops, and still returns P30's value.
		/// </summary>
		internal UInt32 TraceOfflineValue_1()
		{
			DpiParameterData data;
			HashSet<UInt16> usedItems;
			IDpiParameterInstance item;
			UInt16 link;

			// Only the owner lock is taken, because the chain crosses other parameters' holders.
			// Monitor locks are re-entrant, so callers that already hold it can call this.
			lock (InternalOwner.LockObject_1)
			{
				data = InternalValue.LastRead.Value_Data;
				usedItems = new HashSet<UInt16>();
				usedItems.Add(Number);
				item = this;

				while ((link = item.Link.LastRead.Value_Data) != 0)
				{
					// Wherever we process an item we should make sure we don't try
					// to process it a second time.
					if (!usedItems.Add(link))
					{
						if (DpiParameterClass.logger.IsErrorEnabled)
						{
							DpiParameterClass.logger.Error("Link Sink produces a cycle - including: " + link);
						}

						break;
					}

					if (!InternalOwner.Parameters.TryGetValue(link, out item))
					{
						if (DpiParameterClass.logger.IsErrorEnabled)
						{
							DpiParameterClass.logger.Error("Link Sink does not point to a parameter: " + link);
						}

						break;
					}

					data = item.InternalValue.LastRead.Value_Data;
				}
			}

			return data.GetUIntToWrite();
		}

        /// <summary>
        /// All four are read under one lock, so a conversion never mixes scales from before and
        /// after an update.
        /// </summary>
        protected internal void GetScales_2(out UInt16 baseScale, out UInt16 multiplier, out UInt16 divisor, out Int16 offset)
        {
            lock (LockObject_2)
            {
                multiplier = Multiplier.LastRead.Value_Data;
                baseScale = Base.LastRead.Value_Data;
                divisor = Divisor.LastRead.Value_Data;
                offset = Offset.LastRead.Value_Data;
            }
        }

        //this needs to be a static method to build the right type of parameter instance.
        // Doing it as a constructor leads to double parameters, with one of the wrong type.
        internal static DpiParameterInstance Create(DpiParameterClass owner, UInt16 parNumber, DpiParameterDescriptor descriptor, DpiParameterExtendedDescriptor extDescriptor)
        {
            // Returns null when the ParameterExists bit is missing, so callers must expect no
            // instance for that number.
            if ((descriptor & DpiParameterDescriptor.ParameterExists) != DpiParameterDescriptor.ParameterExists)
            {
                return null;
            }

            switch (descriptor.ParameterType())
            {
                // Unknown types fall through to the integer implementation, like Invalid.
                default:
                case DpiParameterType.Invalid:
                    return new DpiParameterInstanceInt(owner, parNumber);

                case DpiParameterType.Bool_8:
                case DpiParameterType.Bool_16:
                case DpiParameterType.Bool_32:
                    return new DpiParameterInstanceBit(owner, parNumber);

                case DpiParameterType.Byte:
                case DpiParameterType.Int16:
                    if ((descriptor & DpiParameterDescriptor.Enum) == DpiParameterDescriptor.Enum)
                    {
                        return new DpiParameterInstanceEnum(owner, parNumber);
                    }

                    return new DpiParameterInstanceInt(owner, parNumber);

                // For Int32 the order of checks matters: enum first, then indirect, then extended
                // parameter reference, then plain integer.
                case DpiParameterType.Int32:
                    if ((descriptor & DpiParameterDescriptor.Enum) == DpiParameterDescriptor.Enum)
                    {
                        return new DpiParameterInstanceEnum(owner, parNumber);
                    }

                    if (extDescriptor.IsIndirect())
                    {
                        return new DpiParameterInstanceIndirect(owner, parNumber);
                    }
                    
                    if ((extDescriptor & DpiParameterExtendedDescriptor.ExtendedParameterRef) == DpiParameterExtendedDescriptor.ExtendedParameterRef)
                    {
                        return new DpiParameterInstanceExtParRef(owner, parNumber);
                    }

                    return new DpiParameterInstanceInt(owner, parNumber);
             
                case DpiParameterType.Char:
                    return new DpiParameterInstanceChar(owner, parNumber);

                case DpiParameterType.Single:
                    return new DpiParameterInstanceFloat(owner, parNumber);
            }
        }
		#endregion
	}
}
