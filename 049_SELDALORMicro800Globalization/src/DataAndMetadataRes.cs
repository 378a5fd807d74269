/*
 * Exposes a fixed set of localized strings and bitmaps as static read-only properties, each
 * fetching one named entry from the assembly's embedded resources at the moment it is read. Every
 * property goes through the same lazily created ResourceManager and passes the shared
 * resourceCulture value, so one Culture setting steers every lookup in the class. String
 * properties call GetString and bitmap properties call GetObject and cast the result to
 * System.Drawing.Bitmap. No call order is required: the first property read of any kind builds the
 * manager, and every later read reuses it. Nothing is cached per entry, so each read performs a
 * fresh lookup against the current culture.
 */
namespace SELDALOR.Micro800.Globalization {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public partial class DataAndMetadataRes {
        
        /// <summary>
        /// Holds the single ResourceManager shared by every property. It stays null until the
        /// ResourceManager getter first runs, and that getter is the only code shown that assigns
        /// it. Once set it is not cleared, so the base name and assembly chosen at first use stay
        /// in force for the life of the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every GetString and GetObject call. It starts as null, and
        /// ResourceManager treats a null culture as the current thread's CurrentUICulture. The
        /// field is static, so a value set through Culture applies to all threads and all callers
        /// at once. Because each getter reads it at call time, a change affects later reads only;
        /// strings and images already returned keep the text or pixels of the culture in force when
        /// they were fetched.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor has no body and the class holds no instance fields, so an instance would
        /// add nothing; all access goes through the static members. Making it internal keeps code
        /// outside this assembly from creating instances. The attribute silences the code-analysis
        /// rule that reports private or internal code with no callers, since nothing in the class
        /// calls this constructor.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DataAndMetadataRes() {
        }
        
        /// <summary>
        /// The Advanced setting hides this property from default completion lists in the editor; it
        /// remains public and callable like any other member.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            // Builds the manager on first access and returns the stored one afterwards. Trace: the
            // first read of, say, ConfigObjects calls this getter, finds resourceMan null,
            // constructs a manager and stores it; a second read of ACDError finds the field set
            // and skips construction.
            get {
                // ReferenceEquals does a plain reference test against null, with no operator
                // overloads involved. There is no lock around the check and the assignment, so two
                // threads that reach this line together before the first assignment can each
                // construct a manager; both use the same base name and assembly, and whichever
                // write lands last is the one kept in the field.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the fully qualified name under which the neutral
                    // .resources data is embedded in the assembly that contains this type. A
                    // mismatch does not fail here: construction still succeeds, and the error
                    // appears on the first GetString or GetObject as a
                    // MissingManifestResourceException. Culture-specific entries are looked up in
                    // satellite assemblies found relative to this main assembly.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SELDALOR.Micro800.Globalization.DataAndMetadataRes", typeof(DataAndMetadataRes).Assembly);
                    // The field is written only after the constructor has returned, so it goes
                    // straight from null to a finished manager; building into a local first keeps
                    // the shared field from ever being assigned a partly set-up value.
                    resourceMan = temp;
                }
                // From the second call onward this is the only line that does work in the getter,
                // so reading any property after the first costs one null test plus the lookup
                // itself.
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Lets callers pin all lookups in this class to one culture instead of the thread's UI
        /// culture. Also hidden from default completion lists, like ResourceManager.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns null until something assigns a culture, which signals that lookups
                // follow CurrentUICulture rather than a fixed culture.
                return resourceCulture;
            }
            set {
                // Accepts any value, null included, without checks. Assigning null returns the
                // class to following CurrentUICulture. Example: after setting a specific culture
                // such as fr-FR, each lookup tries fr-FR, then the neutral fr, then the invariant
                // resources in the main assembly, and uses the first set that contains the key.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Bitmap getters use GetObject because the entry is not text. If the key is absent from
        /// every culture in the fallback chain, GetObject returns null and the cast passes that
        /// null through without an exception; if the entry exists but holds some other type, the
        /// cast throws InvalidCastException. Each read performs a fresh lookup, so a caller that
        /// paints the image repeatedly can keep the returned reference rather than reading the
        /// property again.
        /// </summary>
        public static System.Drawing.Bitmap ACDError {
            get {
                // resourceCulture is passed here as well, so images follow the same culture
                // fallback as strings and a culture-specific image, when one is present, takes
                // precedence over the neutral one.
                object obj = ResourceManager.GetObject("ACDError", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// String getters call GetString with the key spelled exactly as the property name.
        /// GetString returns null when no culture in the fallback chain holds the key, and it
        /// throws InvalidOperationException if the entry exists but is not a string. The lookup
        /// uses only the literal key, so renaming the property alone keeps it working, while
        /// editing the literal without changing the resource entry makes the property return null.
        /// </summary>
        public static string ASCIIAppendCharFiledInvalidInputErrorInfo {
            get {
                return ResourceManager.GetString("ASCIIAppendCharFiledInvalidInputErrorInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// The members are listed alphabetically by name without regard to case, as with
        /// ASCIINumOfAppendCharsError placed after ASCIIAppendCharFiledInvalidInputErrorInfo, so a
        /// new entry's position follows from its key.
        /// </summary>
        public static string ASCIINumOfAppendCharsError {
            get {
                return ResourceManager.GetString("ASCIINumOfAppendCharsError", resourceCulture);
            }
        }
        
        public static string ASCIINumOfTermCharsError {
            get {
                return ResourceManager.GetString("ASCIINumOfTermCharsError", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps its spelling as written; the default ResourceManager comparison is
        /// case-sensitive and exact, so the literal must match the resource entry character for
        /// character.
        /// </summary>
        public static string ASCIITermCharFiledInvalidInputErrorInfo {
            get {
                return ResourceManager.GetString("ASCIITermCharFiledInvalidInputErrorInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Controller and Plugin header captions are two separate keys; each getter reads only
        /// its own entry, so changing the text of one leaves the other untouched.
        /// </summary>
        public static string BuildTaskControllerSerialPortHeaderCaption {
            get {
                return ResourceManager.GetString("BuildTaskControllerSerialPortHeaderCaption", resourceCulture);
            }
        }
        
        public static string BuildTaskPluginSerialPortHeaderCaption {
            get {
                return ResourceManager.GetString("BuildTaskPluginSerialPortHeaderCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every string property here, this returns the stored text as is, with no trimming,
        /// formatting or caching applied by the class.
        /// </summary>
        public static string ConfigObjects {
            get {
                return ResourceManager.GetString("ConfigObjects", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Datalog entries that follow are independent lookups; nothing in this class groups,
        /// validates or combines them, so each caller picks the single message it needs.
        /// </summary>
        public static string DatalogArrayDimensionLargeSubElementMessage {
            get {
                return ResourceManager.GetString("DatalogArrayDimensionLargeSubElementMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// DataSetExceedMaximum and DataSetVariableExceedMaximumRecipeList are distinct keys, even
        /// though the second names a recipe list within the Datalog group; each returns only its
        /// own entry.
        /// </summary>
        public static string DatalogBuildDataSetExceedMaximumMessage {
            get {
                return ResourceManager.GetString("DatalogBuildDataSetExceedMaximumMessage", resourceCulture);
            }
        }
        
        public static string DatalogBuildDataSetVariableExceedMaximumRecipeListMessage {
            get {
                return ResourceManager.GetString("DatalogBuildDataSetVariableExceedMaximumRecipeListMessage", resourceCulture);
            }
        }
        
        public static string DatalogBuildStringTypeLimitExceededMessage {
            get {
                return ResourceManager.GetString("DatalogBuildStringTypeLimitExceededMessage", resourceCulture);
            }
        }
        
        public static string DatalogBuildVariableNotExistMessage {
            get {
                return ResourceManager.GetString("DatalogBuildVariableNotExistMessage", resourceCulture);
            }
        }
        
        public static string DatalogInvalidDataTypeMessage {
            get {
                return ResourceManager.GetString("DatalogInvalidDataTypeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The five DatalogRecipeSeparator keys (Comma, SemiColon, Space, Tab, Undefined) are
        /// fetched like any other string, so what they return is the resource text for the current
        /// culture, not a character produced by code. A caller that compares this value against a
        /// fixed character depends on the resource text and can see different results under
        /// different cultures.
        /// </summary>
        public static string DatalogRecipeSeparatorComma {
            get {
                return ResourceManager.GetString("DatalogRecipeSeparatorComma", resourceCulture);
            }
        }
        
        public static string DatalogRecipeSeparatorSemiColon {
            get {
                return ResourceManager.GetString("DatalogRecipeSeparatorSemiColon", resourceCulture);
            }
        }
        
        public static string DatalogRecipeSeparatorSpace {
            get {
                return ResourceManager.GetString("DatalogRecipeSeparatorSpace", resourceCulture);
            }
        }
        
        public static string DatalogRecipeSeparatorTab {
            get {
                return ResourceManager.GetString("DatalogRecipeSeparatorTab", resourceCulture);
            }
        }
        
        /// <summary>
        /// Undefined is a key of its own, read the same way as the other four separators; this
        /// class does not fall back to it when another separator entry is missing, since a missing
        /// entry simply yields null.
        /// </summary>
        public static string DatalogRecipeSeparatorUndefined {
            get {
                return ResourceManager.GetString("DatalogRecipeSeparatorUndefined", resourceCulture);
            }
        }
        
        /// <summary>
        /// DatalogStringTypeLimitExceededMessage and DatalogBuildStringTypeLimitExceededMessage
        /// above are separate keys that may hold different text; each getter reads only its own
        /// name.
        /// </summary>
        public static string DatalogStringTypeLimitExceededMessage {
            get {
                return ResourceManager.GetString("DatalogStringTypeLimitExceededMessage", resourceCulture);
            }
        }
        
        public static string DatalogStructureNotSupportMessage {
            get {
                return ResourceManager.GetString("DatalogStructureNotSupportMessage", resourceCulture);
            }
        }
        
        public static string DatalogUserDefinedNotSupportMessage {
            get {
                return ResourceManager.GetString("DatalogUserDefinedNotSupportMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// DatalogWriteDLGFileFailMessage and RecipeWriteDLGFileFailMessage further down are
        /// separate entries; a change to one resource string does not carry over to the other.
        /// </summary>
        public static string DatalogWriteDLGFileFailMessage {
            get {
                return ResourceManager.GetString("DatalogWriteDLGFileFailMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The DataProtection entries start here. As elsewhere, each getter is a single keyed
        /// lookup with no arguments, so any values a message refers to must be inserted by the
        /// caller.
        /// </summary>
        public static string DataProtectionDimensionNotSupportMessage {
            get {
                return ResourceManager.GetString("DataProtectionDimensionNotSupportMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is used exactly as spelled in the literal; lookups are exact by name, so the
        /// resource entry must carry the same spelling for this property to return text rather than
        /// null.
        /// </summary>
        public static string DataProtectionGlobalVatiableSupport {
            get {
                return ResourceManager.GetString("DataProtectionGlobalVatiableSupport", resourceCulture);
            }
        }
        
        public static string DataProtectionStructureNotSupportMessage {
            get {
                return ResourceManager.GetString("DataProtectionStructureNotSupportMessage", resourceCulture);
            }
        }
        
        public static string DataProtectionSubElementNotSupportMessage {
            get {
                return ResourceManager.GetString("DataProtectionSubElementNotSupportMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Any limit named in this key belongs to the resource text or the callers; the getter
        /// contains no numeric check of its own.
        /// </summary>
        public static string DataProtectionTwentyCharactersErrorMessage {
            get {
                return ResourceManager.GetString("DataProtectionTwentyCharactersErrorMessage", resourceCulture);
            }
        }
        
        public static string DataProtectionUserDefinedNotSupportMessage {
            get {
                return ResourceManager.GetString("DataProtectionUserDefinedNotSupportMessage", resourceCulture);
            }
        }
        
        public static string DataProtectionVariableNotExistMessage {
            get {
                return ResourceManager.GetString("DataProtectionVariableNotExistMessage", resourceCulture);
            }
        }
        
        public static string DataProtectionVariablePresentErrorMessage {
            get {
                return ResourceManager.GetString("DataProtectionVariablePresentErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// DeviceImages is a string property, not a Bitmap, even though the neighbouring image
        /// properties are Bitmaps; it uses GetString, which throws InvalidOperationException if the
        /// stored entry is not a string.
        /// </summary>
        public static string DeviceImages {
            get {
                return ResourceManager.GetString("DeviceImages", resourceCulture);
            }
        }
        
        /// <summary>
        /// The DeviceInfo entries start here. Names ending in Format are returned unchanged like
        /// the rest; this class fills in no placeholders, so any String.Format call and its
        /// arguments are the caller's job.
        /// </summary>
        public static string DeviceInfoACDCapabilityMismatch {
            get {
                return ResourceManager.GetString("DeviceInfoACDCapabilityMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every Format entry, this yields raw resource text; if the caller formats it with
        /// fewer arguments than the text expects, String.Format throws FormatException at that call
        /// site, not here.
        /// </summary>
        public static string DeviceInfoAutoNegotiateChangeFormat {
            get {
                return ResourceManager.GetString("DeviceInfoAutoNegotiateChangeFormat", resourceCulture);
            }
        }
        
        public static string DeviceInfoCapabilityMismatch {
            get {
                return ResourceManager.GetString("DeviceInfoCapabilityMismatch", resourceCulture);
            }
        }
        
        public static string DeviceInfoDuplexityChangeFormat {
            get {
                return ResourceManager.GetString("DeviceInfoDuplexityChangeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// The AccessDenied and FileNotFound messages are plain text entries; this getter performs
        /// no file access and raises no I/O error itself.
        /// </summary>
        public static string DeviceInfoErrorAccessDeniedMessage {
            get {
                return ResourceManager.GetString("DeviceInfoErrorAccessDeniedMessage", resourceCulture);
            }
        }
        
        public static string DeviceInfoErrorFileNotFoundMessage {
            get {
                return ResourceManager.GetString("DeviceInfoErrorFileNotFoundMessage", resourceCulture);
            }
        }
        
        public static string DeviceInfoGatewayAddressChangeFormat {
            get {
                return ResourceManager.GetString("DeviceInfoGatewayAddressChangeFormat", resourceCulture);
            }
        }
        
        public static string DeviceInfoIPAddressChangeFormat {
            get {
                return ResourceManager.GetString("DeviceInfoIPAddressChangeFormat", resourceCulture);
            }
        }
        
        public static string DeviceInfoMaxLcdVariableMessage {
            get {
                return ResourceManager.GetString("DeviceInfoMaxLcdVariableMessage", resourceCulture);
            }
        }
        
        public static string DeviceInfoPortStateChangeFormat {
            get {
                return ResourceManager.GetString("DeviceInfoPortStateChangeFormat", resourceCulture);
            }
        }
        
        public static string DeviceInfoSpeedChangeFormat {
            get {
                return ResourceManager.GetString("DeviceInfoSpeedChangeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starup is the spelling used in both the property names and the key literals of this
        /// pair, so the resource entries must be named with the same spelling.
        /// </summary>
        public static string DeviceInfoStarupDHCPToStaticFormat {
            get {
                return ResourceManager.GetString("DeviceInfoStarupDHCPToStaticFormat", resourceCulture);
            }
        }
        
        public static string DeviceInfoStarupStaticToDHCPFormat {
            get {
                return ResourceManager.GetString("DeviceInfoStarupStaticToDHCPFormat", resourceCulture);
            }
        }
        
        public static string DeviceInfoSubnetMaskChangeFormat {
            get {
                return ResourceManager.GetString("DeviceInfoSubnetMaskChangeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// The DF1 entries start here. No range bounds appear in this class; any numbers shown to
        /// the user come from the resource text or from arguments the caller supplies.
        /// </summary>
        public static string DF1ACKTimeOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1ACKTimeOutRangeMessage", resourceCulture);
            }
        }
        
        public static string DF1ENQRetriesOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1ENQRetriesOutRangeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Retires is spelled the same way in the property name and the key, as is the later
        /// DF1TransmitRetiresOutRangeMessage, so both resource entries must match that spelling.
        /// </summary>
        public static string DF1NAKRetiresOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1NAKRetiresOutRangeMessage", resourceCulture);
            }
        }
        
        public static string DF1RTSOffDelayOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1RTSOffDelayOutRangeMessage", resourceCulture);
            }
        }
        
        public static string DF1RTSSendDelayOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1RTSSendDelayOutRangeMessage", resourceCulture);
            }
        }
        
        public static string DF1StationAddressOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1StationAddressOutRangeMessage", resourceCulture);
            }
        }
        
        public static string DF1TransmitRetiresOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1TransmitRetiresOutRangeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the bitmap stored for this key, cast to Bitmap; a missing key yields null rather
        /// than an exception, so drawing code that uses the result directly is exposed to a null
        /// reference.
        /// </summary>
        public static System.Drawing.Bitmap EthernetPortDisabled {
            get {
                object obj = ResourceManager.GetObject("EthernetPortDisabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// ExpansionIO_2085_Empty and ExpansionIO_2085_End are two separate image entries fetched
        /// independently; reading one does not load the other.
        /// </summary>
        public static System.Drawing.Bitmap ExpansionIO_2085_Empty {
            get {
                object obj = ResourceManager.GetObject("ExpansionIO_2085_Empty", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ExpansionIO_2085_End {
            get {
                object obj = ResourceManager.GetObject("ExpansionIO_2085_End", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// ExpansionUnknownModuleMessage is separate from UPMUnknonwModuleMessage further down; the
        /// two keys share no lookup and may hold different text.
        /// </summary>
        public static string ExpansionUnknownModuleMessage {
            get {
                return ResourceManager.GetString("ExpansionUnknownModuleMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the entries around it, a missing resource gives null here, which callers showing
        /// the message need to tolerate.
        /// </summary>
        public static string LogicalValuesDownloadFail {
            get {
                return ResourceManager.GetString("LogicalValuesDownloadFail", resourceCulture);
            }
        }
        
        /// <summary>
        /// The MB entries start here, beginning with the out-of-range messages; the checks those
        /// messages describe are not performed in this class.
        /// </summary>
        public static string MBBroadcastPauseOutRangeMessage {
            get {
                return ResourceManager.GetString("MBBroadcastPauseOutRangeMessage", resourceCulture);
            }
        }
        
        public static string MBInterCharTimeoutOutRangeMessage {
            get {
                return ResourceManager.GetString("MBInterCharTimeoutOutRangeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The MBMapping entries that follow form the largest run of related messages; each is
        /// still one keyed GetString call with no shared logic beyond the manager and culture.
        /// </summary>
        public static string MBMappingAddressCanNotResolvedMessage {
            get {
                return ResourceManager.GetString("MBMappingAddressCanNotResolvedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// MBMappingAddressEmptyMessage and MBMappingEmptyAddressMessage further down are different
        /// keys with different property names; each reads only its own entry.
        /// </summary>
        public static string MBMappingAddressEmptyMessage {
            get {
                return ResourceManager.GetString("MBMappingAddressEmptyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// MBMappingAddressExceedRangeMessage and the next property,
        /// MBMappingAddressExceedRangMessage, differ only by one letter in the key; they are
        /// separate entries and a change to one resource string does not alter the other.
        /// </summary>
        public static string MBMappingAddressExceedRangeMessage {
            get {
                return ResourceManager.GetString("MBMappingAddressExceedRangeMessage", resourceCulture);
            }
        }
        
        public static string MBMappingAddressExceedRangMessage {
            get {
                return ResourceManager.GetString("MBMappingAddressExceedRangMessage", resourceCulture);
            }
        }
        
        public static string MBMappingAddressExistMessage {
            get {
                return ResourceManager.GetString("MBMappingAddressExistMessage", resourceCulture);
            }
        }
        
        public static string MBMappingArrayDefinitionMisMatchMessage {
            get {
                return ResourceManager.GetString("MBMappingArrayDefinitionMisMatchMessage", resourceCulture);
            }
        }
        
        public static string MBMappingArrayDimensionLargeSubElementMessage {
            get {
                return ResourceManager.GetString("MBMappingArrayDimensionLargeSubElementMessage", resourceCulture);
            }
        }
        
        public static string MBMappingArrayDimensionMisMatchMessage {
            get {
                return ResourceManager.GetString("MBMappingArrayDimensionMisMatchMessage", resourceCulture);
            }
        }
        
        public static string MBMappingArrayElementTypeNotMatchedMessage {
            get {
                return ResourceManager.GetString("MBMappingArrayElementTypeNotMatchedMessage", resourceCulture);
            }
        }
        
        public static string MBMappingArraySizeMismatchMessage {
            get {
                return ResourceManager.GetString("MBMappingArraySizeMismatchMessage", resourceCulture);
            }
        }
        
        public static string MBMappingArrayVariableDefinitionErrorMessage {
            get {
                return ResourceManager.GetString("MBMappingArrayVariableDefinitionErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// MBMappingCanNotGetHandleMessage and VAResolverCannotGetHandleMessage near the end are
        /// independent keys that differ in case, and since lookups are case-sensitive they remain
        /// two separate entries.
        /// </summary>
        public static string MBMappingCanNotGetHandleMessage {
            get {
                return ResourceManager.GetString("MBMappingCanNotGetHandleMessage", resourceCulture);
            }
        }
        
        public static string MBMappingDataTypeMismatchMessage {
            get {
                return ResourceManager.GetString("MBMappingDataTypeMismatchMessage", resourceCulture);
            }
        }
        
        public static string MBMappingDataTypeUnsupportedMessage {
            get {
                return ResourceManager.GetString("MBMappingDataTypeUnsupportedMessage", resourceCulture);
            }
        }
        
        public static string MBMappingEmptyAddressMessage {
            get {
                return ResourceManager.GetString("MBMappingEmptyAddressMessage", resourceCulture);
            }
        }
        
        public static string MBMappingFailedToGetVAMessage {
            get {
                return ResourceManager.GetString("MBMappingFailedToGetVAMessage", resourceCulture);
            }
        }
        
        public static string MBMappingHoldingRegisterInvalidMessage {
            get {
                return ResourceManager.GetString("MBMappingHoldingRegisterInvalidMessage", resourceCulture);
            }
        }
        
        public static string MBMappingInputRegisterInvalidMessage {
            get {
                return ResourceManager.GetString("MBMappingInputRegisterInvalidMessage", resourceCulture);
            }
        }
        
        public static string MBMappingInvalidAddressMessage {
            get {
                return ResourceManager.GetString("MBMappingInvalidAddressMessage", resourceCulture);
            }
        }
        
        public static string MBMappingInvalidCastMessage {
            get {
                return ResourceManager.GetString("MBMappingInvalidCastMessage", resourceCulture);
            }
        }
        
        public static string MBMappingInvalidDataTypeOrSizeMessage {
            get {
                return ResourceManager.GetString("MBMappingInvalidDataTypeOrSizeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Names ending in Caption and in Message are handled identically; both are plain strings
        /// fetched with GetString, and the suffix has no effect on the lookup.
        /// </summary>
        public static string MBMappingInvalidFieldCaption {
            get {
                return ResourceManager.GetString("MBMappingInvalidFieldCaption", resourceCulture);
            }
        }
        
        public static string MBMappingInvalidInputMessage {
            get {
                return ResourceManager.GetString("MBMappingInvalidInputMessage", resourceCulture);
            }
        }
        
        public static string MBMappingMaximumCountMessage {
            get {
                return ResourceManager.GetString("MBMappingMaximumCountMessage", resourceCulture);
            }
        }
        
        public static string MBMappingModbusMappingCaption {
            get {
                return ResourceManager.GetString("MBMappingModbusMappingCaption", resourceCulture);
            }
        }
        
        public static string MBMappingNotArraySubElementMessage {
            get {
                return ResourceManager.GetString("MBMappingNotArraySubElementMessage", resourceCulture);
            }
        }
        
        public static string MBMappingNotGeneratedMessage {
            get {
                return ResourceManager.GetString("MBMappingNotGeneratedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// MBMappingResourceHandleMessage parallels VAResolverResourceHandleMessage, and
        /// MBMappingSymbolTableNotExistMessage parallels VAResolverSymbolTableNotExistMessage; each
        /// pair is two distinct entries.
        /// </summary>
        public static string MBMappingResourceHandleMessage {
            get {
                return ResourceManager.GetString("MBMappingResourceHandleMessage", resourceCulture);
            }
        }
        
        public static string MBMappingSubElementDataTypeMessage {
            get {
                return ResourceManager.GetString("MBMappingSubElementDataTypeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// SubElementDataTypeMessage and SubElementDataTypeMisMatchMessage are adjacent but
        /// separate keys; their alphabetical order puts the shorter name first because e sorts
        /// before i.
        /// </summary>
        public static string MBMappingSubElementDataTypeMisMatchMessage {
            get {
                return ResourceManager.GetString("MBMappingSubElementDataTypeMisMatchMessage", resourceCulture);
            }
        }
        
        public static string MBMappingSubElementNotSupportMessage {
            get {
                return ResourceManager.GetString("MBMappingSubElementNotSupportMessage", resourceCulture);
            }
        }
        
        public static string MBMappingSupportedArrayDimensionTypeMessage {
            get {
                return ResourceManager.GetString("MBMappingSupportedArrayDimensionTypeMessage", resourceCulture);
            }
        }
        
        public static string MBMappingSymbolTableNotExistMessage {
            get {
                return ResourceManager.GetString("MBMappingSymbolTableNotExistMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key has no Message suffix, unlike its neighbours; the lookup depends only on the
        /// exact literal, so the suffix rule applies nowhere in this class.
        /// </summary>
        public static string MBMappingUnknownDataTypeOrRange {
            get {
                return ResourceManager.GetString("MBMappingUnknownDataTypeOrRange", resourceCulture);
            }
        }
        
        public static string MBMappingVariableNameEmptyMessage {
            get {
                return ResourceManager.GetString("MBMappingVariableNameEmptyMessage", resourceCulture);
            }
        }
        
        public static string MBMappingVariableNotExistMessage {
            get {
                return ResourceManager.GetString("MBMappingVariableNotExistMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled Messsge, matching the property name; the resource entry must carry
        /// the same spelling, otherwise this property returns null.
        /// </summary>
        public static string MBMappingVariableNotSupportedMesssge {
            get {
                return ResourceManager.GetString("MBMappingVariableNotSupportedMesssge", resourceCulture);
            }
        }
        
        public static string MBMappingVariableTypeNotMatchMessage {
            get {
                return ResourceManager.GetString("MBMappingVariableTypeNotMatchMessage", resourceCulture);
            }
        }
        
        public static string MBMappingVariableUsedMessage {
            get {
                return ResourceManager.GetString("MBMappingVariableUsedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The remaining MB entries cover response timing, RTS delays and the MBSL unit address;
        /// none of them compares any value, they only supply text.
        /// </summary>
        public static string MBResponseTimerOutRangeMessage {
            get {
                return ResourceManager.GetString("MBResponseTimerOutRangeMessage", resourceCulture);
            }
        }
        
        public static string MBRTSPostDelayOutRangeMessage {
            get {
                return ResourceManager.GetString("MBRTSPostDelayOutRangeMessage", resourceCulture);
            }
        }
        
        public static string MBRTSPreDelayOutRangeMessage {
            get {
                return ResourceManager.GetString("MBRTSPreDelayOutRangeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sorted by name without regard to case, MBSLUnitAddressInvalidMessage comes after the
        /// MBRTS entries because s follows r.
        /// </summary>
        public static string MBSLUnitAddressInvalidMessage {
            get {
                return ResourceManager.GetString("MBSLUnitAddressInvalidMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The nine Micro8xx bitmap entries begin here. Each is a separate key read with GetObject
        /// and cast to Bitmap, so the set of available images is fixed by the properties listed and
        /// the resource entries behind them.
        /// </summary>
        public static System.Drawing.Bitmap Micro810_200px {
            get {
                object obj = ResourceManager.GetObject("Micro810_200px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Micro810_LCD comes after Micro810_200px because the digit 2 sorts before the letter L;
        /// both are independent keys.
        /// </summary>
        public static System.Drawing.Bitmap Micro810_LCD {
            get {
                object obj = ResourceManager.GetObject("Micro810_LCD", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Micro820_20pt_200px {
            get {
                object obj = ResourceManager.GetObject("Micro820_20pt_200px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// The Micro830 images run 10pt, 16pt, 24pt, 48pt in textual order, which here also matches
        /// numeric order because every number has two digits.
        /// </summary>
        public static System.Drawing.Bitmap Micro830_10pt_200px {
            get {
                object obj = ResourceManager.GetObject("Micro830_10pt_200px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Micro830_16pt_200px {
            get {
                object obj = ResourceManager.GetObject("Micro830_16pt_200px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Micro830_24pt_200px {
            get {
                object obj = ResourceManager.GetObject("Micro830_24pt_200px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Micro830_48pt_200px {
            get {
                object obj = ResourceManager.GetObject("Micro830_48pt_200px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Micro850_24pt_200px {
            get {
                object obj = ResourceManager.GetObject("Micro850_24pt_200px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Micro850_48pt_200px {
            get {
                object obj = ResourceManager.GetObject("Micro850_48pt_200px", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// The Recipe entries start here and mirror several Datalog names
        /// (ArrayDimensionLargeSubElement, StringTypeLimitExceeded, WriteDLGFileFail); the shared
        /// wording does not link them, as each key is looked up on its own.
        /// </summary>
        public static string RecipeArrayDimensionLargeSubElementMessage {
            get {
                return ResourceManager.GetString("RecipeArrayDimensionLargeSubElementMessage", resourceCulture);
            }
        }
        
        public static string RecipeBuildRecipeListExceedMaximumMessage {
            get {
                return ResourceManager.GetString("RecipeBuildRecipeListExceedMaximumMessage", resourceCulture);
            }
        }
        
        public static string RecipeBuildStringTypeLimitExceededMessage {
            get {
                return ResourceManager.GetString("RecipeBuildStringTypeLimitExceededMessage", resourceCulture);
            }
        }
        
        public static string RecipeBuildVariableExceedMaximumRecipeListMessage {
            get {
                return ResourceManager.GetString("RecipeBuildVariableExceedMaximumRecipeListMessage", resourceCulture);
            }
        }
        
        public static string RecipeBuildVariableNotExistMessage {
            get {
                return ResourceManager.GetString("RecipeBuildVariableNotExistMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// RecipeInvalidAccessMessage and RecipeInvalidAccessRightsMessage are two entries; a
        /// caller that wants the rights message must read the second property, since this one
        /// returns only its own key.
        /// </summary>
        public static string RecipeInvalidAccessMessage {
            get {
                return ResourceManager.GetString("RecipeInvalidAccessMessage", resourceCulture);
            }
        }
        
        public static string RecipeInvalidAccessRightsMessage {
            get {
                return ResourceManager.GetString("RecipeInvalidAccessRightsMessage", resourceCulture);
            }
        }
        
        public static string RecipeInvalidDataTypeMessage {
            get {
                return ResourceManager.GetString("RecipeInvalidDataTypeMessage", resourceCulture);
            }
        }
        
        public static string RecipeStringTypeLimitExceededMessage {
            get {
                return ResourceManager.GetString("RecipeStringTypeLimitExceededMessage", resourceCulture);
            }
        }
        
        public static string RecipeStructureNotSupportMessage {
            get {
                return ResourceManager.GetString("RecipeStructureNotSupportMessage", resourceCulture);
            }
        }
        
        public static string RecipeWriteDLGFileFailMessage {
            get {
                return ResourceManager.GetString("RecipeWriteDLGFileFailMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two RMC power-failure messages are separate keys for before and during the write of
        /// changes; this class holds no state that picks between them.
        /// </summary>
        public static string RMCPowerFailureBeforeWritingChangesMsg {
            get {
                return ResourceManager.GetString("RMCPowerFailureBeforeWritingChangesMsg", resourceCulture);
            }
        }
        
        public static string RMCPowerFailureDuringWritingChangesMsg {
            get {
                return ResourceManager.GetString("RMCPowerFailureDuringWritingChangesMsg", resourceCulture);
            }
        }
        
        /// <summary>
        /// SuperTDB and its two NotSupport messages are plain strings; SuperTDB itself has neither
        /// a Message nor a Caption suffix but is read in the same way.
        /// </summary>
        public static string SuperTDB {
            get {
                return ResourceManager.GetString("SuperTDB", resourceCulture);
            }
        }
        
        public static string SuperTDBControlNotSupportMessage {
            get {
                return ResourceManager.GetString("SuperTDBControlNotSupportMessage", resourceCulture);
            }
        }
        
        public static string SuperTDBSlotNotSupportMessage {
            get {
                return ResourceManager.GetString("SuperTDBSlotNotSupportMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The SystemStatus entries start here and run to the end of the Wdt pair. No code in this
        /// class maps a status code to one of these properties; it only returns the text for the
        /// one that is read.
        /// </summary>
        public static string SystemStatusBaseHardFaultMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusBaseHardFaultMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusBaseTypeMismatchMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusBaseTypeMismatchMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusDataConversionMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusDataConversionMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusDataOverFlowMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusDataOverFlowMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusEiiMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusEiiMajorErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ExpansionIO status messages that follow are separate from the ExpansionIO_2085
        /// images above; strings and bitmaps share only the manager and culture.
        /// </summary>
        public static string SystemStatusExpansionIOBaudrateErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusExpansionIOBaudrateErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusExpansionIOCommunicationFaultMessage {
            get {
                return ResourceManager.GetString("SystemStatusExpansionIOCommunicationFaultMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusExpansionIOConfigurationFaultMessage {
            get {
                return ResourceManager.GetString("SystemStatusExpansionIOConfigurationFaultMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusExpansionIODetectionErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusExpansionIODetectionErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusExpansionIOMasterErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusExpansionIOMasterErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusExpansionIOMaxNumModuleExceedMessage {
            get {
                return ResourceManager.GetString("SystemStatusExpansionIOMaxNumModuleExceedMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusExpansionIOModuleFaultMessage {
            get {
                return ResourceManager.GetString("SystemStatusExpansionIOModuleFaultMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusExpansionIOPowerFailureMessage {
            get {
                return ResourceManager.GetString("SystemStatusExpansionIOPowerFailureMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusExpansionIOTerminatorMissingMessage {
            get {
                return ResourceManager.GetString("SystemStatusExpansionIOTerminatorMissingMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// FatalHard and FatalSoft are two keys read independently; which one is shown is decided
        /// entirely by the caller.
        /// </summary>
        public static string SystemStatusFatalHardMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusFatalHardMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusFatalSoftMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusFatalSoftMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusFlashFailureMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusFlashFailureMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusHscMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusHscMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusIdxAddrOutOfDataSpaceMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusIdxAddrOutOfDataSpaceMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusInvalidDoyParaMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusInvalidDoyParaMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusInvalidTowParaMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusInvalidTowParaMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusIOCfgFileMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusIOCfgFileMajorErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// IOCfg and IoemCfg sort in this order because c precedes e once case is ignored; the
        /// case-sensitive lookup still needs each literal exactly as written.
        /// </summary>
        public static string SystemStatusIoemCfgMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusIoemCfgMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusMemoryResourceIssueMessage {
            get {
                return ResourceManager.GetString("SystemStatusMemoryResourceIssueMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The MM status messages run from here through MMUprogIncompatible; MemoryResourceIssue
        /// just above sorts before them because e precedes m once case is ignored.
        /// </summary>
        public static string SystemStatusMMEmptyErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMMEmptyErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusMMHardFaultMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMMHardFaultMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusMMNotFoundErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMMNotFoundErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusMMPasswordMismatchErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMMPasswordMismatchErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusMMProjectIncompatibleErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMMProjectIncompatibleErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusMMTransferMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMMTransferMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusMMUprogCorruptMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMMUprogCorruptMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusMMUprogIncompatibleMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMMUprogIncompatibleMajorErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The four Motion configuration messages (Axis, General, Logic, MismatchResource) are
        /// independent lookups with no shared formatting.
        /// </summary>
        public static string SystemStatusMotionConfigAxisErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMotionConfigAxisErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusMotionConfigGeneralErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMotionConfigGeneralErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusMotionConfigLogicErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMotionConfigLogicErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusMotionConfigMismatchResourceErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusMotionConfigMismatchResourceErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusNestingExceedMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusNestingExceedMajorErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// NoFault is fetched the same way as the error entries around it; the getter makes no
        /// distinction between fault and no-fault text.
        /// </summary>
        public static string SystemStatusNoFaultMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusNoFaultMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusNvramFailureMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusNvramFailureMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusPowerDownInfoWrittenFailedMessage {
            get {
                return ResourceManager.GetString("SystemStatusPowerDownInfoWrittenFailedMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusSPICommunicationFailedMessage {
            get {
                return ResourceManager.GetString("SystemStatusSPICommunicationFailedMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusStiMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusStiMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusUnexpectedHardwareInterruptMessage {
            get {
                return ResourceManager.GetString("SystemStatusUnexpectedHardwareInterruptMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusUnexpectedMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusUnexpectedMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusUnknownMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusUnknownMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusUnsupportedInstMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusUnsupportedInstMajorErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UPIO and Upm entries differ in case, which affects only the property and key names;
        /// sorted without regard to case, UPIO precedes Upm because i precedes m.
        /// </summary>
        public static string SystemStatusUPIOCfgMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusUPIOCfgMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusUPIOHardMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusUPIOHardMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusUpmCfgMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusUpmCfgMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusUpmHardMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusUpmHardMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusUpmUIMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusUpmUIMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusUprogIncompatibleMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusUprogIncompatibleMajorErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Integrityr is spelled that way in both the property name and the key, so the resource
        /// entry must match that spelling for text to be returned.
        /// </summary>
        public static string SystemStatusUprogIntegrityrMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusUprogIntegrityrMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusUserCreateMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusUserCreateMajorErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two Wdt entries close the SystemStatus group; like all its members they return text
        /// only and read no device state.
        /// </summary>
        public static string SystemStatusWdtExpiredMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusWdtExpiredMajorErrorMessage", resourceCulture);
            }
        }
        
        public static string SystemStatusWdtHardFaultMajorErrorMessage {
            get {
                return ResourceManager.GetString("SystemStatusWdtHardFaultMajorErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The TCPIP entries start here. These Invalid messages supply text only; no address
        /// parsing or validation happens in this class.
        /// </summary>
        public static string TCPIPInvalidGatewayAddressMessage {
            get {
                return ResourceManager.GetString("TCPIPInvalidGatewayAddressMessage", resourceCulture);
            }
        }
        
        public static string TCPIPInvalidIPMessage {
            get {
                return ResourceManager.GetString("TCPIPInvalidIPMessage", resourceCulture);
            }
        }
        
        public static string TCPIPInvalidSubnetMaskMessage {
            get {
                return ResourceManager.GetString("TCPIPInvalidSubnetMaskMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The BOOTP, DHCP and Static startup captions are three separate keys; choosing which one
        /// to show from a startup mode is the caller's job.
        /// </summary>
        public static string TCPIPObjectBOOTPStartupCaption {
            get {
                return ResourceManager.GetString("TCPIPObjectBOOTPStartupCaption", resourceCulture);
            }
        }
        
        public static string TCPIPObjectDHCPStartupCaption {
            get {
                return ResourceManager.GetString("TCPIPObjectDHCPStartupCaption", resourceCulture);
            }
        }
        
        public static string TCPIPObjectStaticStartupCaption {
            get {
                return ResourceManager.GetString("TCPIPObjectStaticStartupCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Trimpot entries start here. LowerLimitExceedUpperLimit and UpperLimitUnderLowerLimit
        /// below are distinct keys, so a caller checking limits can report the error from either
        /// side with its own text.
        /// </summary>
        public static string TrimpotBuildErrorDescription {
            get {
                return ResourceManager.GetString("TrimpotBuildErrorDescription", resourceCulture);
            }
        }
        
        public static string TrimpotLowerLimitExceedUpperLimit {
            get {
                return ResourceManager.GetString("TrimpotLowerLimitExceedUpperLimit", resourceCulture);
            }
        }
        
        public static string TrimpotLowerLimitOutRangeMessage {
            get {
                return ResourceManager.GetString("TrimpotLowerLimitOutRangeMessage", resourceCulture);
            }
        }
        
        public static string TrimpotUpperLimitOutRangeMessage {
            get {
                return ResourceManager.GetString("TrimpotUpperLimitOutRangeMessage", resourceCulture);
            }
        }
        
        public static string TrimpotUpperLimitUnderLowerLimit {
            get {
                return ResourceManager.GetString("TrimpotUpperLimitUnderLowerLimit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Outrange is written in lower case here, unlike OutRange in the neighbouring keys; since
        /// lookups are case-sensitive, the entry must be named with exactly this casing.
        /// </summary>
        public static string TrimpotValueOutrangeMessage {
            get {
                return ResourceManager.GetString("TrimpotValueOutrangeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UP_2080 bitmaps start here: sixteen module names, each with a plain entry and an
        /// _ICO entry, plus UP_2080_UNKNOWN. The _ICO suffix makes no difference to the getter;
        /// both forms are read with GetObject and cast to Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap UP_2080_DNET20 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_DNET20", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_DNET20_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_DNET20_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_IF2 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_IF2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_IF2_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_IF2_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_IF4 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_IF4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_IF4_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_IF4_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_IQ4 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_IQ4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_IQ4_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_IQ4_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// UP_2080_IQ4_ICO sorts before UP_2080_IQ4OB4 because the underscore precedes o when names
        /// are compared in lower case; each of these is still its own key.
        /// </summary>
        public static System.Drawing.Bitmap UP_2080_IQ4OB4 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_IQ4OB4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_IQ4OB4_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_IQ4OB4_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_IQ4OV4 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_IQ4OV4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_IQ4OV4_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_IQ4OV4_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Like every image getter, this returns null when the key is absent and throws
        /// InvalidCastException when the entry is not a Bitmap, so callers that load module images
        /// in a loop see one of these two outcomes per missing or wrong entry.
        /// </summary>
        public static System.Drawing.Bitmap UP_2080_MEMBAK_RTC {
            get {
                object obj = ResourceManager.GetObject("UP_2080_MEMBAK_RTC", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_MEMBAK_RTC_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_MEMBAK_RTC_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_MOT_HSC {
            get {
                object obj = ResourceManager.GetObject("UP_2080_MOT_HSC", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_MOT_HSC_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_MOT_HSC_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_OB4 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_OB4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_OB4_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_OB4_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_OF2 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_OF2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_OF2_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_OF2_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_OV4 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_OV4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_OV4_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_OV4_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_OW4I {
            get {
                object obj = ResourceManager.GetObject("UP_2080_OW4I", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_OW4I_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_OW4I_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_RTD2 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_RTD2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_RTD2_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_RTD2_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_SERIALISOL {
            get {
                object obj = ResourceManager.GetObject("UP_2080_SERIALISOL", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_SERIALISOL_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_SERIALISOL_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_TC2 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_TC2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_TC2_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_TC2_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_TRIMPOT6 {
            get {
                object obj = ResourceManager.GetObject("UP_2080_TRIMPOT6", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap UP_2080_TRIMPOT6_ICO {
            get {
                object obj = ResourceManager.GetObject("UP_2080_TRIMPOT6_ICO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// UP_2080_UNKNOWN has no _ICO counterpart among the properties listed, so code that builds
        /// an _ICO key name from a module name has no matching property to read for this one.
        /// </summary>
        public static System.Drawing.Bitmap UP_2080_UNKNOWN {
            get {
                object obj = ResourceManager.GetObject("UP_2080_UNKNOWN", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// UPMNumberMoreThanMaxNumber carries no limit in code; any maximum the message mentions is
        /// part of the resource text or the caller's arguments.
        /// </summary>
        public static string UPMNumberMoreThanMaxNumber {
            get {
                return ResourceManager.GetString("UPMNumberMoreThanMaxNumber", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unknonw is the spelling used in both the property name and the key, so the resource
        /// entry must match it exactly.
        /// </summary>
        public static string UPMUnknonwModuleMessage {
            get {
                return ResourceManager.GetString("UPMUnknonwModuleMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// UserInterruptInvalidMessage is a standalone string entry read like the others, with no
        /// group of related keys around it.
        /// </summary>
        public static string UserInterruptInvalidMessage {
            get {
                return ResourceManager.GetString("UserInterruptInvalidMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The VAResolver entries that close the class parallel several MBMapping names; they are
        /// separate keys, so changing a resource string in one group leaves the other group's text
        /// as it was.
        /// </summary>
        public static string VAResolverAddressCannotResolvedMessage {
            get {
                return ResourceManager.GetString("VAResolverAddressCannotResolvedMessage", resourceCulture);
            }
        }
        
        public static string VAResolverCannotGetHandleMessage {
            get {
                return ResourceManager.GetString("VAResolverCannotGetHandleMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// GeneralFail is the broadest message in this group; the getter does not fall back to it
        /// when another VAResolver key is missing, because GetString simply returns null for that
        /// key.
        /// </summary>
        public static string VAResolverGeneralFailMessage {
            get {
                return ResourceManager.GetString("VAResolverGeneralFailMessage", resourceCulture);
            }
        }
        
        public static string VAResolverResourceHandleMessage {
            get {
                return ResourceManager.GetString("VAResolverResourceHandleMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// As with every property in the class, this read goes through the shared manager and
        /// resourceCulture, so it follows whatever Culture was last set, or CurrentUICulture when
        /// Culture is null.
        /// </summary>
        public static string VAResolverSymbolTableNotExistMessage {
            get {
                return ResourceManager.GetString("VAResolverSymbolTableNotExistMessage", resourceCulture);
            }
        }
    }
}
