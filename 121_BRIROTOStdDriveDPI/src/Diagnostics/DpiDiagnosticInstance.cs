using System;
using System.Collections.Generic;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{
	/// <summary>
	///  Diagnostic Item Object
	/// </summary>
	internal abstract class DpiDiagnosticInstance : IDpiDiagnosticInstance, IDpiBasicInternalParItem, IDpiBasicParameterItem
	{
		#region Class ItemInitializeInfo Definition

		/// <summary>
		///  Class ItemInitializeInfo
		///  
		///  This strictly used for passing information on how this DiagnosticInstance is to be initialized
		/// </summary>
		internal class ItemInitializeInfo
		{
			#region Class members

			/// <summary>
			///  flag representing that the item, or pieces above it are initializing from saved data
			/// </summary>
			public bool DbFromSaved;

			/// <summary>
			///  flag representing that the item, or pieces above it are initializing from a connection
			/// </summary>
			public bool DbFromConnection;

			/// <summary>
			///  Flag representing that the language Data is to be initialized from saved-project
			/// </summary>
			public bool LangFromSaved;

			/// <summary>
			///  Flag representing that the langauge Data is to be initialized from connection
			/// </summary>
			public bool LangFromConnection;

			/// <summary>
			///  the definition-data of the entire device -if available
			/// </summary>
			public DpiDiagnosticsDefinitionData FullDefData;

			/// <summary>
			///  the definition data of ONLY this item - if available
			/// </summary>
			public DpiDiagnosticInstanceDefinitionData ItemDefData;

			/// <summary>
			///  the language data of ONLY this item - if available
			/// </summary>
			public DpiDiagnosticInstanceLanguageData ItemLangData;

			/// <summary>
			///  the Online-full data of ONLY this item - if available
			/// </summary>
			public DpiDiagnosticOnlineFull OnlineFull;

			/// <summary>
			///  the progress-task for the overall initialization process
			/// </summary>
			public ProgressTask ProgressTask;

			/// <summary>
			///  filled to reflect the item's overall Progress of Initialization
			/// </summary>
			public InitializeFrom DidInitializeFrom;

			#endregion
		}

		#endregion

		#region Class members

		/// <summary>
		///  common-lock-object for all of this class's members
		/// </summary>
		internal object LockObject_2 = new object();

		/// <summary>
		///  Refrence to our owner, the instance as a whole
		/// </summary>
		internal DpiDiagnosticClass InternalOwner;

		/// <summary>
		///  our name
		/// </summary>
		internal DpiBasicParameterText m_Name;

		/// <summary>
		///  our units
		/// </summary>
		internal DpiBasicParameterText m_Units;

		/// <summary>
		///  object wrapping our full diagnostic-data
		/// </summary>
		internal DpiDiagnosticReadFullValue m_DiagnosticFull;

		/// <summary>
		///  our internal minimum
		/// </summary>
		internal DpiDiagnosticMinMaxDflt m_InternalMinimum;

		/// <summary>
		///  our internal maximum
		/// </summary>
		internal DpiDiagnosticMinMaxDflt m_InternalMaximum;

		/// <summary>
		///  our internal default
		/// </summary>
		internal DpiDiagnosticMinMaxDflt m_InternalDefault;

		/// <summary>
		///  our scaled minimum
		/// </summary>
		internal DpiDiagnosticMinMaxDflt m_ScaledMinimum;

		/// <summary>
		///  our scaled maximum
		/// </summary>
		internal DpiDiagnosticMinMaxDflt m_ScaledMaximum;

		/// <summary>
		///  our scaled default
		/// </summary>
		internal DpiDiagnosticMinMaxDflt m_ScaledDefault;

		/// <summary>
		///  Object wrapping the our internal and scaled value
		/// </summary>
		internal DpiBasicParameterValuePair m_BothValues;

		/// <summary>
		///  our Internal Value
		/// </summary>
		internal DpiBasicParameterValue m_InternalValue;
		/// <summary>
		///  our Scaled Value
		/// </summary>
		internal DpiBasicParameterValue m_ScaledValue;
		/// <summary>
		///  our scaling Multiplier
		/// </summary>
		internal DpiDiagnosticScale<ushort> m_Multiplier;

		/// <summary>
		///  our scaling Base
		/// </summary>
		internal DpiDiagnosticScale<ushort> m_Base;

		/// <summary>
		///  our scaling divisor
		/// </summary>
		internal DpiDiagnosticScale<ushort> m_Divisor;

		/// <summary>
		///  Our Scaling offset
		/// </summary>
		internal DpiDiagnosticScale<short> m_Offset;

		#endregion

		#region Abstract methods

		/// <summary>
		///  returns the internal value represented as a string for the parameter-type<br/>
		///  A bit, for instance will return "1", or "0"
		///  Bit-Enum, 8-bit, 16-bit and 32-bit enums will return their respective names.. regardless of whether they exist in the enum or not
		///  (even if non-exsisting in the enum, they might parse correctly because they are presumably within the ranges for valid inputs)<br/>
		///  Some, like SINT, USINT etc, will return their value as a string -for the C# parser to key off of
		///  Floats -will return the floating-point number as a string -ready for input to parser
		///  Chars -will return the character converted to a number (for input to parser), and the numerical representation of that character in hex-form<br/>
		///  These is because a UI Combo-Box (or enum-ListBox) must show text AND data at the same time -and for a Char-type, its more logical to see its Hexadecimal representation, rather than the ASCII-text<br/>
		///  These values are meant to be ready for "Parsing"
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract string GetInternalPrintedValue(decimal value);

		/// <summary>
		///  returns the internal value represented as a string for the parameter-type<br/>
		///  A bit, for instance will return "1", or "0"
		///  Bit-Enum, 8-bit, 16-bit and 32-bit enums will return their respective names.. regardless of whether they exist in the enum or not
		///  (even if non-exsisting in the enum, they might parse correctly because they are presumably within the ranges for valid inputs)<br/>
		///  Some, like SINT, USINT etc, will return their value as a string -for the C# parser to key off of
		///  Floats -will return the floating-point number as a string -ready for input to parser
		///  Chars -will return the character converted to a number (for input to parser), and the numerical representation of that character in hex-form<br/>
		///  These is because a UI Combo-Box (or enum-ListBox) must show text AND data at the same time -and for a Char-type, its more logical to see its Hexadecimal representation, rather than the ASCII-text<br/>
		///  These values are meant to be ready for "Parsing"
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract string GetInternalPrintedValue(double value);

		/// <summary>
		///  returns the scaled value represented as a string for the parameter-type<br/>
		///  A bit, for instance will return "1", or "0"
		///  Bit-Enum, 8-bit, 16-bit and 32-bit enums will return their respective names.. regardless of whether they exist in the enum or not
		///  (even if non-exsisting in the enum, they might parse correctly because they are presumably within the ranges for valid inputs)<br/>
		///  Some, like SINT, USINT etc, will return their value as a string -for the C# parser to key off of
		///  Floats -will return the floating-point number as a string -ready for input to parser
		///  Chars -will return the character converted to a number (for input to parser), and the numerical representation of that character in hex-form<br/>
		///  These is because a UI Combo-Box (or enum-ListBox) must show text AND data at the same time -and for a Char-type, its more logical to see its Hexadecimal representation, rather than the ASCII-text<br/>
		///  These values are meant to be ready for "Parsing"
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract string GetScaledPrintedValue(decimal value);

		/// <summary>
		///  returns the scaled value represented as a string for the parameter-type<br/>
		///  A bit, for instance will return "1", or "0"
		///  Bit-Enum, 8-bit, 16-bit and 32-bit enums will return their respective names.. regardless of whether they exist in the enum or not
		///  (even if non-exsisting in the enum, they might parse correctly because they are presumably within the ranges for valid inputs)<br/>
		///  Some, like SINT, USINT etc, will return their value as a string -for the C# parser to key off of
		///  Floats -will return the floating-point number as a string -ready for input to parser
		///  Chars -will return the character converted to a number (for input to parser), and the numerical representation of that character in hex-form<br/>
		///  These is because a UI Combo-Box (or enum-ListBox) must show text AND data at the same time -and for a Char-type, its more logical to see its Hexadecimal representation, rather than the ASCII-text<br/>
		///  These values are meant to be ready for "Parsing"
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract string GetScaledPrintedValue(double value);

		/// <summary>
		///  returns the internal-string in internalData
		///  
		///  Strings that are not in the correct form will return an error
		///  Parses into Bit - 1 or 0, Bit-Enum (SINT32) - either from enumList or as number, 8-Bit, 16 Bit or 32bit Enums (SINT)- either name or number for Char- either [4 Hex-digit number] or 'character'
		///   [char prefix followed by 4-hix digit number means UTF16 character, '[character]' - means ASCII]
		///  The latter is because the UI has to display Chars as a number.
		///  Float - a floating point number (C# parser will key off of engineering notation of floats i.e. "1.234e+4)
		/// </summary>
		/// <param name="internalString"></param>
		/// <param name="internalData"></param>
		/// <returns></returns>
		public abstract ResultInfo TryParseInternal(string internalString, out KindredData<DpiParameterData> internalData);

		/// <summary>
		///  returns the scaled-string in scaledData
		///  
		///  Strings that are not in the correct form will return an error
		///  Parses into Bit - 1 or 0, Bit-Enum (SINT32) - either from enumList or as number, 8-Bit, 16 Bit or 32bit Enums (SINT)- either name or number for Char- either [4 Hex-digit number] or 'character'
		///   [char prefix followed by 4-hix digit number means UTF16 character, '[character]' - means ASCII]
		///  The latter is because the UI has to display Chars as a number.
		///  Float - a floating point number (C# parser will key off of engineering notation of floats i.e. "1.234e+4)
		/// </summary>
		/// <param name="scaledString"></param>
		/// <param name="scaledData"></param>
		/// <returns></returns>
		public abstract ResultInfo TryParseScaled(string scaledString, out KindredData<DpiParameterData> scaledData);

		/// <summary>
		///  validates the value of the user-set Internal value
		///  math on this is done in the ScaledValue-object itself
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract ValidateResponse<DpiParameterData> ValidateInternal(DpiParameterData value);

		/// <summary>
		///  validates the scaled value of this parameter
		///  and returns the corresponding internal value
		/// </summary>
		/// <param name="value"></param>
		/// <param name="internalValue"></param>
		/// <returns></returns>
		public abstract ValidateResponse<DpiParameterData> ValidateScaled(KindredData<DpiParameterData> value, out KindredData<DpiParameterData> internalValue);

		/// <summary>
		///  converts an Internal value to a scaled value
		/// </summary>
		/// <param name="internalData"></param>
		/// <param name="scaledData"></param>
		/// <returns></returns>
		public abstract ResultInfo TryConvertInternalToScaled(KindredData<DpiParameterData> internalData, bool isMinMax, out KindredData<DpiParameterData> scaledData);

        /// <summary>
        ///  converts a scaled value to an internal value
        /// </summary>
        /// <param name="scaledData"></param>
        /// <param name="internalData"></param>
        /// <returns></returns>
        public abstract ResultInfo TryConvertScaledToInternal(KindredData<DpiParameterData> scaledData, bool isMinMax, out KindredData<DpiParameterData> internalData);

        /// <summary>
        ///  The method fills up the same format (on-change KindredData) as is filled in when reading an instance.
        /// </summary>
        /// <param name="internalValue"></param>
        /// <param name="isMinMax"></param>
        /// <param name="utcTime"></param>
        /// <returns></returns>
        public abstract KindredData<DpiParameterData> GetFullInternalData(DpiParameterData internalValue, bool isMinMax, DateTime utcTime);

        /// <summary>
        ///  The method fills up the same format (on-change KindredData) as is filled in when reading an instance.
        /// </summary>
        /// <param name="scaledValue"></param>
        /// <param name="isMinMax"></param>
        /// <param name="utcTime"></param>
        /// <returns></returns>
        public abstract KindredData<DpiParameterData> GetFullScaledData(DpiParameterData scaledValue, bool isMinMax, DateTime utcTime);

        #endregion

        #region Properties
        
        /// <summary>
        ///  returns our owner as an "IDpiDiagnosticClass"
        /// </summary>
        public IDpiDiagnosticClass Owner { get { return InternalOwner; } }

        /// <summary>
        ///  returns our owner as an IDpiBasicParameters object
        /// </summary>
        IDpiBasicParameters IDpiBasicParameterItem.Owner { get { return InternalOwner; } }
		
		/// <summary>
		///  returns our owner as an DpiModuleData
		/// </summary>
		public DpiModuleData ModDataOwner { get { return InternalOwner; } }
		
		/// <summary>
		///  gets/sets our Diagnostic-Item's Number (0 -> 255)
		///  this is also the array-index..
		/// </summary>
		public ushort Number { get; private set; }

        /// <summary>
        ///  returns our lock-object (to IDpiBasicInternalParItem)
        /// </summary>
        object IDpiBasicInternalParItem.ItemLockObject { get { return LockObject_2; } }

        /// <summary>
        ///  returns our owner's lock-object (to IDpiBasicInternalParItem)
        /// </summary>
        object IDpiBasicInternalParItem.ParamsLockObject { get { return InternalOwner.LockObject_1; } }

        #endregion

		/// <summary>
		///  Constructor
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="itemNumber"></param>
		public DpiDiagnosticInstance(DpiDiagnosticClass owner, ushort itemNumber)
		{
			InternalOwner = owner;
			Number = itemNumber;

			m_Name = new DpiBasicParameterText(this);
			m_Units = new DpiBasicParameterText(this);
			m_DiagnosticFull = new DpiDiagnosticReadFullValue(this);

			m_InternalMinimum = new DpiDiagnosticMinMaxDflt(this, true);
			m_InternalMaximum = new DpiDiagnosticMinMaxDflt(this, true);
			m_InternalDefault = new DpiDiagnosticMinMaxDflt(this, true);

			m_ScaledMinimum = new DpiDiagnosticMinMaxDflt(this, false);
			m_ScaledMaximum = new DpiDiagnosticMinMaxDflt(this, false);
            m_BothValues = new DpiBasicParameterValuePair(this);
            m_ScaledDefault = new DpiDiagnosticMinMaxDflt(this, false);

			m_InternalValue = new DpiBasicParameterValue(this, true);
			m_ScaledValue = new DpiBasicParameterValue(this, false);

			m_Multiplier = new DpiDiagnosticScale<ushort>(this);
			m_Base = new DpiDiagnosticScale<ushort>(this);
			m_Divisor = new DpiDiagnosticScale<ushort>(this);
			m_Offset = new DpiDiagnosticScale<short>(this);
		}

        /// <summary>
        ///  returns the address of our object wrapping our internal and scaled values
        /// </summary>
        /// <returns></returns>
        public DpiBasicParameterValuePair BothValues { get { return m_BothValues; } }

		/// <summary>
		///  sets the internal value of our object, converts it to the scaled value and stores both..
		///  the changes are added to updatedData (if given)
		/// </summary>
		/// <param name="value"></param>
		/// <param name="timeStamp"></param>
		/// <param name="updatedData"></param>
		/// <returns></returns>
		internal virtual ResultInfo SetValue(uint value, DateTime timeStamp, List<DataChangingDatum> updatedData)
		{
			// The raw uint is interpreted through the current Descriptor, so this must not run
			// before InitializeBasics has set it.
			DpiParameterData intnlData = GetInternalValue(value);
			KindredData<DpiParameterData> internalKd = GetFullInternalData(intnlData, false, timeStamp);

			KindredData<DpiParameterData> scaledKd;
			// On failure nothing is stored and updatedData is left untouched, so the previous pair
			// of values stays current.
			ResultInfo result = TryConvertInternalToScaled(internalKd, false, out scaledKd);
			if (!result.IsSuccess)
				return result;

            // Both halves are stored together under the item lock so a reader never sees an
            // internal value paired with a scaled value from another read.
            lock (LockObject_2)
            {
                m_BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(new BasicParameterValues(internalKd, scaledKd)));
            }

			// updatedData is optional; when null, the new values are stored but no change
			// notifications are queued.
			if (!ReferenceEquals(updatedData, null))
			{
				// Both entries carry the same conversion result, one targeted at the internal
				// value object and one at the scaled value object.
				updatedData.Add(new DataChangingDatum(internalKd, m_InternalValue, result));
				updatedData.Add(new DataChangingDatum(scaledKd, m_ScaledValue, result));
			}

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		///  returns the adress of our name-object -as a translated-string-value
		/// </summary>
		public IDpiBasicParameterText Name { get { return m_Name; } }

		/// <summary>
		///  returns the adress of our units-object -as a translated-string-value
		/// </summary>
		public IDpiBasicParameterText Units { get { return m_Units; } }

		/// <summary>
		///  returns the adress of our "read-full" object (representing all of our diagnostic-params at once)
		/// </summary>
		public IDpiOnlineReadFull OnlineReadFull { get { return m_DiagnosticFull; } }

		/// <summary>
		///  gets our descriptor - as the Diagnostic-Descriptor Type
		/// </summary>
		public DpiDiagnosticDescriptor Descriptor { get; private set; }
        
		/// <summary>
		///  gets our descriptor - as the Basic-Parameters Descriptor Type
		/// </summary>
		DpiParameterDescriptor IDpiBasicParameterItem.Descriptor { get { return (DpiParameterDescriptor)Descriptor; } }
		
		/// <summary>
		///  gets our extended-descriptor - as the Diabnostic-Item's Extended Descriptor type
		/// </summary>
		public DpiDiagnosticExtendedDescriptor ExtendedDescriptor { get; private set; }
        
		/// <summary>
		///  gets our extended-descriptor - as the Basic-Param's Extended Descriptor Type
		/// </summary>
		DpiParameterExtendedDescriptor IDpiBasicParameterItem.ExtendedDescriptor { get { return (DpiParameterExtendedDescriptor)ExtendedDescriptor; } }
        
		/// <summary>
		///  returns the address of our Minimum - in internal-format
		/// </summary>
		public IDpiBasicParameterOnOffInfo<DpiParameterData> MinimumInternalData { get { return m_InternalMinimum; } }

		/// <summary>
		///  returns the address of our Maximum - in internal-format
		/// </summary>
		public IDpiBasicParameterOnOffInfo<DpiParameterData> MaximumInternalData { get { return m_InternalMaximum; } }

		/// <summary>
		///  returns the address of our Default - in internal-format
		/// </summary>
		public IDpiBasicParameterOnOffInfo<DpiParameterData> DefaultInternalData { get { return m_InternalDefault; } }

		/// <summary>
		///  returns the address of our Minimum - in scaled-format
		/// </summary>
		public IDpiBasicParameterOnOffInfo<DpiParameterData> MinimumScaledData { get { return m_ScaledMinimum; } }

		/// <summary>
		///  returns the address of our Maximum - in scaled-format
		/// </summary>
		public IDpiBasicParameterOnOffInfo<DpiParameterData> MaximumScaledData { get { return m_ScaledMaximum; } }

		/// <summary>
		///  returns the address of our Default - in scaled-format
		/// </summary>
		public IDpiBasicParameterOnOffInfo<DpiParameterData> DefaultScaledData { get { return m_ScaledDefault; } }

		/// <summary>
		///  returns the adress of our internal value (as a parameter-type)
		/// </summary>
		public IDpiBasicParameterValue InternalValue { get { return m_InternalValue; } }

		/// <summary>
		///  returns the adress of our scaled value (as a parameter-type)
		/// </summary>
		public IDpiBasicParameterValue ScaledValue { get { return m_ScaledValue; } }

		/// <summary>
		///  returns the adress of our Scaling's multiplier
		/// </summary>
		public IDpiBasicParameterOnOffInfo<ushort> Multiplier { get { return m_Multiplier; } }

		/// <summary>
		///  returns the adress of our Scaling's Base
		/// </summary>
		public IDpiBasicParameterOnOffInfo<ushort> Base { get { return m_Base; } }

		/// <summary>
		///  returns the adress of our Scaling's Divisor
		/// </summary>
		public IDpiBasicParameterOnOffInfo<ushort> Divisor { get { return m_Divisor; } }

		/// <summary>
		///  returns the adress of our Scaling's Offset
		/// </summary>
		public IDpiBasicParameterOnOffInfo<short> Offset { get { return m_Offset; } }

        /// <summary>
        ///  Called when an Offline-value is read; a diagnostic item has no further parts to update
        /// </summary>
		/// <param name="timestamp"></param>
		/// <param name="updates"></param>
        public void UpdatePartsForValueRead(DateTime timestamp, List<DataChangingDatum> updates)
		{
            
		}
        
		/// <summary>
		///  returns the internal-value of this instance as a DpiParameterData type
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		internal DpiParameterData GetInternalValue(uint value)
		{
			return DpiParameterData.Create(value, (DpiParameterDescriptor)Descriptor);
		}
        
		/// <summary>
		///  returns the last-read value of the given minimum/maximum/default object
		/// </summary>
		/// <param name="internalMmd"></param>
		/// <returns></returns>
		public DpiParameterData TraceCurrentOnlineValue(DpiDiagnosticMinMaxDflt internalMmd)
		{
			return internalMmd.LastRead.Value_Data;
		}
        
		/// <summary>
		///  returns the offline-internal-value
		/// </summary>
		/// <returns></returns>
		public DpiParameterData InternalOfflineValueRead()
		{
			return InternalValue.LastRead.Value_Data;
		}

		public bool IsConfigParameter
		{
			get
			{
				return false;
			}
		}

		#region Implementation of IDpiBasicParameterItem

        /// <summary>
        ///  The translator of the item's owner.
        /// </summary>
        public IDpiBasicParameterTranslator OwnerTranslator { get { return InternalOwner.Translator; } }

		#endregion
        
		/// <summary>
		///  Returns the triple of scaling values and the offset
		///  
		///  Internal method - caches should be valid because if a write from the UI is in process,
		///  then the whole UI should already be frozen
		/// </summary>
		/// <param name="baseScale"></param>
		/// <param name="multiplier"></param>
		/// <param name="divisor"></param>
		/// <param name="offset"></param>
		protected internal void GetScales(out ushort baseScale, out ushort multiplier, out ushort divisor, out short offset)
		{
            lock (LockObject_2)
            {
                // All four factors are read in one lock so a conversion never mixes factors from
                // two different reads.
                multiplier = Multiplier.LastRead.Value_Data;
                baseScale = Base.LastRead.Value_Data;
                divisor = Divisor.LastRead.Value_Data;
                offset = Offset.LastRead.Value_Data;
            }
		}
 
		/// <summary>
		///  Create a contextual parameter-instance, by using the Descriptors settings
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="diagNumber"></param>
		/// <param name="descriptor"></param>
		/// <param name="extDescriptor"></param>
		/// <returns></returns>
		internal static DpiDiagnosticInstance Create(DpiDiagnosticClass owner, ushort diagNumber, DpiDiagnosticDescriptor descriptor, DpiDiagnosticExtendedDescriptor extDescriptor)
		{
			// Bit types map to the bit subclass; Byte, Int16 and Int32 become enum instances only
			// when the descriptor's Enum bit is set; Invalid and any unlisted type fall through to
			// the integer subclass.
			switch (((DpiParameterDescriptor)descriptor).ParameterType())
			{
				case DpiParameterType.Invalid:
					break;
				case DpiParameterType.Bool_8:
				case DpiParameterType.Bool_16:
				case DpiParameterType.Bool_32:
					return new DpiDiagnosticInstanceBit(owner, diagNumber); 

				case DpiParameterType.Byte:
				case DpiParameterType.Int16:
					if (((DpiParameterDescriptor)descriptor).IsBitSetUInt32(DpiParameterDescriptor.Enum))
						return new DpiDiagnosticInstanceEnum(owner, diagNumber);
					return new DpiDiagnosticInstanceInt(owner, diagNumber);

				case DpiParameterType.Int32:
					if (((DpiParameterDescriptor)descriptor).IsBitSetUInt32(DpiParameterDescriptor.Enum))
						return new DpiDiagnosticInstanceEnum(owner, diagNumber);
					return new DpiDiagnosticInstanceInt(owner, diagNumber);

				case DpiParameterType.Char:
					return new DpiDiagnosticInstanceChar(owner, diagNumber);
				case DpiParameterType.Single:
					return new DpiDiagnosticInstanceFloat(owner, diagNumber);
			}
			// Fallback for Invalid and every type not listed above, so Create never returns null.
			return new DpiDiagnosticInstanceInt(owner, diagNumber);
		}
        
		#region Initialization/De-Serialization methods

		protected internal virtual ResultInfo Initialize(ItemInitializeInfo itemInfo)
		{
			ResultInfo result = InitializeNameAndUnits(itemInfo);
			// Cancellation is checked before the result, so a cancel during the name read is
			// reported as canceled even if that read also failed.
			if (itemInfo.ProgressTask.Cancel)
				return ResultInfo.GetCanceledResult();
			if (!result.IsSuccess)
				return result;

			// Basics run only after names succeed; a failed text read leaves descriptors and
			// limits unset.
			result = InitializeBasics(itemInfo);
			if (itemInfo.ProgressTask.Cancel)
				return ResultInfo.GetCanceledResult();

			return result;
		}

		/// <summary>
		///  Initializes Name and Units
		/// </summary>
		/// <param name="itemInfo"></param>
		/// <returns></returns>
		private ResultInfo InitializeNameAndUnits(ItemInitializeInfo itemInfo)
		{
			string name;
			string units;
			// Source order: saved language data first, then the already-read online record, then a
			// fresh device read, else empty texts.
			if (!ReferenceEquals(itemInfo.ItemLangData, null))
			{
				name = itemInfo.ItemLangData.Name;
				units = itemInfo.ItemLangData.Units;
			}
			else if (!ReferenceEquals(itemInfo.OnlineFull, null))
			{
				name = itemInfo.OnlineFull.DiagnosticName;
				units = itemInfo.OnlineFull.Units;
			}
			else if (itemInfo.LangFromConnection)
			{
				// International devices supply texts through a separate request; others take them
				// from the full-info record of this item number.
				if (InternalOwner.IsInternational)
				{
					ResponseMessage<InternationalDiagnosticText> moduleDtlResp = InternalOwner.Translator.ReadIntnlDiagnosticItemText(InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number, MessagePriority.High);
                    if (!moduleDtlResp.ResultInfo.IsSuccess)
						return moduleDtlResp.ResultInfo;

					name = moduleDtlResp.ResponseData.Name.TrimNullWhite();
					units = moduleDtlResp.ResponseData.Units.TrimNullWhite();
				}
				else
				{
					ResponseMessage<DpiDiagnosticOnlineFull> moduleDtlResp = InternalOwner.Translator.ReadFullInfo(InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number, MessagePriority.High);
                    if (!moduleDtlResp.ResultInfo.IsSuccess)
						return moduleDtlResp.ResultInfo;

					name = moduleDtlResp.ResponseData.DiagnosticName.TrimNullWhite();
					units = moduleDtlResp.ResponseData.Units.TrimNullWhite();
				}
				// Marks that at least part of this item came from the device, so callers can tell
				// connection-based initialization from saved-only.
				itemInfo.DidInitializeFrom |= InitializeFrom.FromConnection;
			}
			else
			{
				name = string.Empty;
				units = string.Empty;
			}

			// Display text and stored text are set to the same string here, unlike a reload which
			// keeps the untrimmed device text as the second field.
			m_Name.OfflineValue = new KindredData<string>(DateTime.MinValue, name, name);
			m_Units.OfflineValue = new KindredData<string>(DateTime.MinValue, units, units);

			// LastRead starts as the offline value so a freshly initialized item shows its texts
			// before any online read.
			m_Name.LastRead = m_Name.OfflineValue;
			m_Units.LastRead = m_Units.OfflineValue;

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		///  Initializes descriptors, and all limits, scaling params and all internal-values
		/// </summary>
		/// <param name="itemInfo"></param>
		/// <returns></returns>
		private ResultInfo InitializeBasics(ItemInitializeInfo itemInfo)
		{
			KindredData<DpiParameterData> kd;
			// Saved definition data takes precedence; otherwise OnlineFull is required and must
			// not be null, or the else branch fails on its first access.
			if (!ReferenceEquals(itemInfo.ItemDefData, null))
			{
				DpiDiagnosticInstanceDefinitionData defData = itemInfo.ItemDefData;
				Descriptor = defData.Descriptor;
				ExtendedDescriptor = defData.ExtendedDescriptor;

				kd = GetFullInternalData(DpiParameterData.Create(defData.Minimum, (DpiParameterDescriptor)Descriptor), true, DateTime.MinValue);
				m_InternalMinimum.LastRead = kd;

				kd = GetFullInternalData(DpiParameterData.Create(defData.Maximum, (DpiParameterDescriptor)Descriptor), true, DateTime.MinValue);
				m_InternalMaximum.LastRead = kd;

				// Saved data builds the default with isMinMax false, while the online branch below
				// passes true for the same default.
				kd = GetFullInternalData(DpiParameterData.Create(defData.Default, (DpiParameterDescriptor)Descriptor), false, DateTime.MinValue);
				m_InternalDefault.LastRead = kd;

				m_Base.LastRead = new KindredData<ushort>(DateTime.MinValue, defData.Base, defData.Base.ToString(), defData.Base);
				m_Multiplier.LastRead = new KindredData<ushort>(DateTime.MinValue, defData.Multiplier, defData.Multiplier.ToString(), defData.Multiplier);
				m_Divisor.LastRead = new KindredData<ushort>(DateTime.MinValue, defData.Divisor, defData.Divisor.ToString(), defData.Divisor);
				m_Offset.LastRead = new KindredData<short>(DateTime.MinValue, defData.Offset, defData.Offset.ToString(), defData.Offset);
			}
			else
			{
				DpiDiagnosticOnlineFull onlineFull = itemInfo.OnlineFull;
				Descriptor = onlineFull.DpiDiagnosticDescriptor;
				ExtendedDescriptor = onlineFull.DpiDiagnosticExtendedDescriptor;

				kd = GetFullInternalData(DpiParameterData.Create(onlineFull.Minimum, (DpiParameterDescriptor)Descriptor), true, DateTime.MinValue);
				m_InternalMinimum.LastRead = kd;

				kd = GetFullInternalData(DpiParameterData.Create(onlineFull.Maximum, (DpiParameterDescriptor)Descriptor), true, DateTime.MinValue);
				m_InternalMaximum.LastRead = kd;

				kd = GetFullInternalData(DpiParameterData.Create(onlineFull.Default, (DpiParameterDescriptor)Descriptor), true, DateTime.MinValue);
				m_InternalDefault.LastRead = kd;

				m_Base.LastRead = new KindredData<ushort>(DateTime.MinValue, onlineFull.Base, onlineFull.Base.ToString(), onlineFull.Base);
				m_Multiplier.LastRead = new KindredData<ushort>(DateTime.MinValue, onlineFull.Multiplier, onlineFull.Multiplier.ToString(), onlineFull.Multiplier);
				m_Divisor.LastRead = new KindredData<ushort>(DateTime.MinValue, onlineFull.Divisor, onlineFull.Divisor.ToString(), onlineFull.Divisor);
				m_Offset.LastRead = new KindredData<short>(DateTime.MinValue, onlineFull.Offset, onlineFull.Offset.ToString(), onlineFull.Offset);
			}

            // take the default internal value and set it as our value
            m_BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(new BasicParameterValues(DefaultInternalData.LastRead, null)));

			// Byte-level data is shown as decimal except for floats; the value-level data switches
			// to scaled form also whenever the descriptor has decimal places, e.g. two places
			// turns a raw 1234 into a scaled display.
			DataUsage byteUsage = DataUsage.AsDecimal;
			DataUsage valUsage = DataUsage.AsDecimal;

			if (((DpiParameterDescriptor)Descriptor).ParameterType() == DpiParameterType.Single)
			{
				byteUsage = DataUsage.UseScaledData;
				valUsage = DataUsage.UseScaledData;
			}

			if (((DpiParameterDescriptor)Descriptor).GetDecimalPlaces() != 0)
			{
				valUsage = DataUsage.UseScaledData;
			}

			// Internal objects share byteUsage and scaled objects share valUsage so limits,
			// default and value of one kind are always displayed alike.
			m_InternalDefault.DataUsage = byteUsage;
			m_InternalMinimum.DataUsage = byteUsage;
			m_InternalMaximum.DataUsage = byteUsage;
			m_InternalValue.DataUsage = byteUsage;

			m_ScaledDefault.DataUsage = valUsage;
			m_ScaledMinimum.DataUsage = valUsage;
			m_ScaledMaximum.DataUsage = valUsage;
			m_ScaledValue.DataUsage = valUsage;

			return ResultInfo.GetSuccessResult();
		}

		protected internal virtual ResultInfo InitializeScaledValues()
		{
			// Re-runs each stored limit through the subclass's full-data builder so the on-change
			// form is rebuilt now that the Descriptor is known; the default is passed with
			// isMinMax true here, unlike the false used when converting it below.
			m_InternalMinimum.LastRead = GetFullInternalData(TraceCurrentOnlineValue(m_InternalMinimum), true, DateTime.MinValue);
			m_InternalMaximum.LastRead = GetFullInternalData(TraceCurrentOnlineValue(m_InternalMaximum), true, DateTime.MinValue);
			m_InternalDefault.LastRead = GetFullInternalData(TraceCurrentOnlineValue(m_InternalDefault), true, DateTime.MinValue);

			m_Base.LastRead = m_Base.GetFullData(m_Base.LastRead.Value_Data, DateTime.MinValue);
			m_Multiplier.LastRead = m_Multiplier.GetFullData(m_Multiplier.LastRead.Value_Data, DateTime.MinValue);
			m_Divisor.LastRead = m_Divisor.GetFullData(m_Divisor.LastRead.Value_Data, DateTime.MinValue);
			m_Offset.LastRead = m_Offset.GetFullData(m_Offset.LastRead.Value_Data, DateTime.MinValue);

			ResultInfo result;
			KindredData<DpiParameterData> kd;

			// Scaled limits are derived only after the four scaling values above are refreshed,
			// since the conversion reads them through GetScales; reordering these blocks would
			// scale with stale factors.
			result = TryConvertInternalToScaled(m_InternalMinimum.LastRead, true, out kd);
			// Stops at the first failing conversion, leaving later scaled limits with whatever
			// they held before.
			if (!result.IsSuccess)
				return result;
			m_ScaledMinimum.LastRead = kd;

			result = TryConvertInternalToScaled(m_InternalMaximum.LastRead, true, out kd);
			if (!result.IsSuccess)
				return result;
			m_ScaledMaximum.LastRead = kd;

			result = TryConvertInternalToScaled(m_InternalDefault.LastRead, false, out kd);
			if (!result.IsSuccess)
				return result;
			m_ScaledDefault.LastRead = kd;

			return ResultInfo.GetSuccessResult();
		}
        
		/// <summary>
		/// Limits are written back in the raw uint form for the device, while scaling factors are
		/// stored as read.
		/// </summary>
		internal virtual void SaveDefinitionData(ref DpiDiagnosticInstanceDefinitionData definitionData)
		{
			definitionData.Base = m_Base.LastRead.Value_Data;
			definitionData.Descriptor = Descriptor;
			definitionData.Divisor = m_Divisor.LastRead.Value_Data;
			definitionData.ExtendedDescriptor = ExtendedDescriptor;
			definitionData.Multiplier = m_Multiplier.LastRead.Value_Data;
			definitionData.Offset = m_Offset.LastRead.Value_Data;
			definitionData.Minimum = m_InternalMinimum.LastRead.Value_Data.GetUIntToWrite();
			definitionData.Maximum = m_InternalMaximum.LastRead.Value_Data.GetUIntToWrite();
			definitionData.Default = m_InternalDefault.LastRead.Value_Data.GetUIntToWrite();
		}

		internal virtual void SaveLanguageData(ref DpiDiagnosticInstanceLanguageData langData)
		{
			// Saves the offline texts, not the last-read ones, so a project keeps the texts from
			// initialization or reload.
			langData.Name = Name.OfflineValue.Value_Data;
			langData.Units = Units.OfflineValue.Value_Data;
		}

		internal virtual void LoadLanguageData(DpiDiagnosticInstanceLanguageData langData)
		{
            // Assure no thread try read text and write text at the same time.
            lock (LockObject_2)
            {
                m_Name.OfflineValue = new KindredData<string>(DateTime.MinValue, langData.Name, langData.Name);
                m_Units.OfflineValue = new KindredData<string>(DateTime.MinValue, langData.Units, langData.Units);
                // LastRead is replaced only when no name has been read yet; a name already read
                // from the device is kept.
                if (string.IsNullOrEmpty(m_Name.LastRead.Value_Data))
                {
                    m_Name.LastRead = m_Name.OfflineValue;
                    m_Units.LastRead = m_Units.OfflineValue;
                }
            }
		}
        
		internal virtual ResultInfo ReloadLanguageData(ProgressTask progressTask)
		{
			if (InternalOwner.IsInternational)
			{
				ResponseMessage<InternationalDiagnosticText> moduleDtlResp = InternalOwner.Translator.ReadIntnlDiagnosticItemText(InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number, MessagePriority.High);
                if (!moduleDtlResp.ResultInfo.IsSuccess)
					return moduleDtlResp.ResultInfo;

				// Cancellation is checked after the read but before storing, so a canceled reload
				// leaves the existing texts unchanged.
				if (progressTask.Cancel)
					return ResultInfo.GetCanceledResult();

                lock (LockObject_2)
                {
                    // Display text is trimmed of nulls and whitespace while the untrimmed device
                    // text is kept alongside it.
                    m_Name.OfflineValue = new KindredData<string>(DateTime.MinValue, moduleDtlResp.ResponseData.Name.TrimNullWhite(), moduleDtlResp.ResponseData.Name);
                    m_Units.OfflineValue = new KindredData<string>(DateTime.MinValue, moduleDtlResp.ResponseData.Units.TrimNullWhite(), moduleDtlResp.ResponseData.Units);
                    if (string.IsNullOrEmpty(m_Name.LastRead.Value_Data))
                    {
                        m_Name.LastRead = m_Name.OfflineValue;
                        m_Units.LastRead = m_Units.OfflineValue;
                    }
                }
			}
			else
			{
				ResponseMessage<DpiDiagnosticOnlineFull> moduleDtlResp = InternalOwner.Translator.ReadFullInfo(InternalOwner.Port.Number, InternalOwner.IsVirtualDevice, Number, MessagePriority.High);
                if (!moduleDtlResp.ResultInfo.IsSuccess)
					return moduleDtlResp.ResultInfo;

				if (progressTask.Cancel)
					return ResultInfo.GetCanceledResult();

                lock (LockObject_2)
                {
                    m_Name.OfflineValue = new KindredData<string>(DateTime.MinValue, moduleDtlResp.ResponseData.DiagnosticName.TrimNullWhite(), moduleDtlResp.ResponseData.DiagnosticName);
                    m_Units.OfflineValue = new KindredData<string>(DateTime.MinValue, moduleDtlResp.ResponseData.Units.TrimNullWhite(), moduleDtlResp.ResponseData.Units);
                    // As in LoadLanguageData, LastRead follows the reload only while the name is
                    // still empty.
                    if (string.IsNullOrEmpty(m_Name.LastRead.Value_Data))
                    {
                        m_Name.LastRead = m_Name.OfflineValue;
                        m_Units.LastRead = m_Units.OfflineValue;
                    }
                }
			}

			return ResultInfo.GetSuccessResult();
		}
        
		#endregion

	}
}
