/*
 * Validates controller address strings against per-protocol rule tables read from XML text in
 * ValidationRulesRes. ValidateAddress caches the rules for the requested protocol in a shared
 * static DataTable and filters that table to the protocol and controller. It then walks the
 * matching rows in order: a row's address pattern must match the whole address, its data-type list
 * must contain the requested type, and a check specific to the protocol and controller may narrow
 * the decision further. The step results VALIDATION_SKIP and VALIDATION_CONTINUE steer that walk,
 * and the first row that survives every check decides the result from its Supported flag. The
 * cached table and its DefaultView filter are shared by all calls, and the CIP check reads that
 * same filtered view, so it depends on ValidateAddress having set the filter first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using JALROTIX.PVcValidationLibrary.Enumerations;

namespace JALROTIX.PVcValidationLibrary
{
    public static class ValidationLibrary
    {

        #region Constants
        /// <summary>
        /// Codes returned by ValidateAddress: ADDRESS_VALID (0) for an accepted address,
        /// ERROR_BAD_ADDRESS when no rule accepts it or the accepting rule is marked unsupported,
        /// and VALIDATION_FAILURE when rules can't be loaded or any step throws.
        /// </summary>
        public const int ERROR_BAD_DATATYPE = 3016;
        public const int ERROR_BAD_ADDRESS  = 3015;
        public const int ADDRESS_VALID = 0;
        public const int VALIDATION_FAILURE = 1;
        /// <summary>
        /// VALIDATION_SKIP and VALIDATION_CONTINUE are step results passed between the helpers and
        /// are never returned by ValidateAddress: SKIP moves on to the next matching rule, while
        /// CONTINUE lets the current rule go to its next check or accept the address.
        /// </summary>
        public const int VALIDATION_SKIP = 2;
        public const int VALIDATION_CONTINUE = 3;
        #endregion

        #region Private Variables
        /// <summary>
        /// Holds the rules for one protocol at a time, one flattened row per address format;
        /// LoadXML refills it and ValidateAddress filters it through its DefaultView.
        /// </summary>
        private static DataTable m_dtRules;
        /// <summary>
        /// Names the protocol whose rules are in m_dtRules; it starts as DF1, but the table starts
        /// empty, so the first call loads rules whatever protocol it asks for.
        /// </summary>
        private static EnumProtocol m_CurrentProtocol = EnumProtocol.DF1;
        #endregion
        
        #region Constructor
        /// <summary>
        /// Defines the eight rule columns; LoadXML fills rows positionally through ItemArray, so
        /// this column order must stay in step with the array built there.
        /// </summary>
        static ValidationLibrary()
        {
            m_dtRules = new DataTable();
            m_dtRules.Columns.AddRange(new DataColumn[] {    new DataColumn("Protocol", typeof(string)),
                                                        new DataColumn("Controller", typeof(string)),
                                                        new DataColumn("FileType", typeof(int)),
                                                        new DataColumn("AddressFormat", typeof(string)),
                                                        new DataColumn("Supported", typeof(int)),
                                                        new DataColumn("DataType", typeof(string)),
                                                        new DataColumn("Access", typeof(int)),
                                                        new DataColumn("Advanced", typeof(string))
                                                    });
            
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns 0, ERROR_BAD_ADDRESS or VALIDATION_FAILURE. controllerSettings is handed on to
        /// the advanced checks, which read it as a comma-separated string or, for SLC controllers,
        /// also as SLCControllerSettings.
        /// </summary>
        public static int ValidateAddress(String address, EnumProtocol eProtocol, EnumController eController, EnumPVcDataType eDataType, object controllerSettings)
        {
            int code = VALIDATION_FAILURE;

            // Trim runs before the try block, so a null address throws to the caller instead of
            // becoming VALIDATION_FAILURE.
            address = address.Trim();

            try
            {
                // Rules reload only when nothing is cached or the protocol has changed; a failed
                // load returns VALIDATION_FAILURE and leaves m_CurrentProtocol unchanged.
                if (m_dtRules.Rows.Count == 0 || eProtocol != m_CurrentProtocol)
                {
                    var result = LoadXML(eProtocol);
                    if (result == false)
                    {
                        return code;
                    }

                    m_CurrentProtocol = eProtocol;
                }

                string filterString = string.Empty;

                // The filter matches the enum value as a parenthesised number inside the column
                // text; for a protocol value of 3 it reads "Protocol LIKE '*(3)*'", and the
                // parentheses keep "(3)" from matching inside "(13)".
                filterString = string.Format("Protocol LIKE '*({0})*'", (int)eProtocol);
                filterString += string.Format(" AND Controller LIKE '*({0})*'", (int)eController);
                // Setting RowFilter on the shared DefaultView also limits the lookups in
                // ProcessAdvancedRulesCIP, which reads this same view.
                m_dtRules.DefaultView.RowFilter = filterString;


                // Set once a rule passes both the data-type and the advanced checks; if it stays
                // false, the result becomes ERROR_BAD_ADDRESS.
                bool skippedRule = false;

                // Rows are tried in the order LoadXML added them, so when several formats match,
                // the earliest rule that survives its checks decides.
                foreach (DataRowView rowView in m_dtRules.DefaultView)
                {
                    DataRow row = rowView.Row;

                    string AddressFormat = (String)row["AddressFormat"];
                    AddressFormat = AddressFormat.Trim();
                    // Anchoring makes the pattern cover the whole address: a format "abc" becomes
                    // "^abc$", so "xabcx" no longer matches. The advanced checks re-run this
                    // anchored pattern to read its named groups.
                    AddressFormat = AddressFormat.Insert(0, "^");
                    AddressFormat = AddressFormat.Insert(AddressFormat.Length, "$");

                    string strAdvanced = (String)row["Advanced"];
                    string strDataType = (string)row["DataType"];
                    int intFileType = (int)row["FileType"];

                    if (Regex.IsMatch(address, AddressFormat, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
                    {
                        // The data-type check runs first, and only its CONTINUE lets the advanced
                        // rules run, so a rule whose type list lacks eDataType is skipped without
                        // them.
                        int DTCode = ProcessDataType(address, AddressFormat, strDataType, eProtocol, eController, eDataType);
                        if (DTCode == VALIDATION_CONTINUE)
                        {
                            DTCode = ProcessAdvancedRules(address, intFileType, strAdvanced, AddressFormat, eProtocol, eController, controllerSettings);
                        }

                        if (DTCode == VALIDATION_SKIP)
                        {
                            // If there's a subsequent match, that will set the correct value. 
                            continue;
                        }

                        // A rule that passed every check ends the walk: a Supported value of 1
                        // gives 0, and any other value gives ERROR_BAD_ADDRESS.
                        if (DTCode == VALIDATION_CONTINUE)
                        {
                            skippedRule = true;
                            if ((int)row["Supported"] == 1)
                            {
                                code = 0; // Match Found, Valid Address                                 
                                break;
                            }
                            else
                            {
                                code = ERROR_BAD_ADDRESS;
                                break;
                            }
                        }
                        else if (DTCode != VALIDATION_CONTINUE)
                        {
                            // Only ERROR_BAD_ADDRESS from the advanced checks reaches here; it
                            // stops the walk with skippedRule still false, so the result below
                            // becomes ERROR_BAD_ADDRESS.
                            break;
                        }
                    }
                }

                // This also covers an address that no rule pattern matched, and one for which
                // every matching rule was skipped.
                if (!skippedRule)
                    code = ERROR_BAD_ADDRESS;
            }
            catch (Exception)
            {
                // Any exception, such as an invalid pattern in the rules, a number that fails to
                // parse, or controllerSettings cast to the wrong type, is reported as
                // VALIDATION_FAILURE.
                code = VALIDATION_FAILURE;
            }

            return code;
        }

        /// <summary>
        /// The DataType column is a comma-separated list of integer enum values, and the requested
        /// type matches when its number appears as a whole entry. For "1,4", a type with value 4
        /// gives VALIDATION_CONTINUE and value 2 gives VALIDATION_SKIP; "14" does not match value
        /// 4.
        /// </summary>
        private static int ProcessDataType(string address, string addressFormat, string datatypes, EnumProtocol eProtocol, EnumController eController, EnumPVcDataType eDataType)
        {
            int code = VALIDATION_SKIP;

            char[] delimiters = new char[] { ',' };
            string[] arrDatatypes = datatypes.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

            // An empty or comma-only list means the rule applies to no data type.
            if (arrDatatypes.Length == 0)
            {
                return VALIDATION_SKIP;
            }

            if (arrDatatypes.Contains(((int)eDataType).ToString()))
            {
                code = VALIDATION_CONTINUE;
            }

            return code;
        }

        /// <summary>
        /// Dispatches to a family-specific check by protocol and then by controller. Any pairing
        /// not listed keeps VALIDATION_CONTINUE, so that rule is accepted on its pattern and data
        /// type alone. Every branch except SLC casts controllerSettings to string, so an object of
        /// another type throws and ValidateAddress reports VALIDATION_FAILURE.
        /// </summary>
        private static int ProcessAdvancedRules(string address, int fileType, string ruleSettings, string addressFormat, EnumProtocol eProtocol, EnumController eController, object controllerSettings)
        {
            int code = VALIDATION_CONTINUE;

            switch (eProtocol)
            {
                case (EnumProtocol.MODBUS):
                case (EnumProtocol.MODBUS_ASCII):
                case (EnumProtocol.MODBUS_UNSOLICITED):
                case (EnumProtocol.MODBUS_ETHERNET):
                    code = ProcessAdvancedRulesModbus(address, ruleSettings, addressFormat, eProtocol, eController, (string)controllerSettings);
                    break;

                case (EnumProtocol.DF1):

                    switch (eController)
                    {
                        case (EnumController.MICROLOGIX):
                            code = ProcessAdvancedRulesMicroLogix(address, ruleSettings, addressFormat, eProtocol, eController, (string)controllerSettings);
                            break;

                        case (EnumController.SLC_500_FIXED_IO):
                        case (EnumController.SLC_5_01):
                        case (EnumController.SLC_5_02):
                        case (EnumController.SLC_5_03):
                        case (EnumController.SLC_5_04):
                        case (EnumController.SLC_5_05):
                            code = ProcessAdvancedRulesSLC(address, fileType, ruleSettings, addressFormat, eProtocol, eController, controllerSettings);
                            break;

                        case (EnumController.PLC_5):
                            code = ProcessAdvancedRulesPLC5(address, fileType, ruleSettings, addressFormat, eProtocol, eController, (string)controllerSettings);
                            break;
                    }
                    break;

                case (EnumProtocol.CONTROLLOGIX_ETHERNET):

                    switch (eController)
                    {
                        case (EnumController.ENI_MICROLOGIX):
                        case (EnumController.MICROLOGIX_1100):
                        case (EnumController.MICROLOGIX_1400):
                            code = ProcessAdvancedRulesMicroLogix(address, ruleSettings, addressFormat, eProtocol, eController, (string)controllerSettings);
                            break;

                        case (EnumController.ENI_SLC_500_FIXED_IO):
                        case (EnumController.ENI_SLC_500_MODULAR_IO):
                            code = ProcessAdvancedRulesSLC(address, fileType, ruleSettings, addressFormat, eProtocol, eController, controllerSettings);
                            break;

                        case (EnumController.ENI_PLC_5):
                            code = ProcessAdvancedRulesPLC5(address, fileType, ruleSettings, addressFormat, eProtocol, eController, (string)controllerSettings);
                            break;
                    }
                    break;

                case (EnumProtocol.MILEDEX_DH485):

                    switch (eController)
                    {
                        case (EnumController.MICROLOGIX):
                            code = ProcessAdvancedRulesMicroLogix(address, ruleSettings, addressFormat, eProtocol, eController, (string)controllerSettings);
                            break;

                        case (EnumController.SLC_500_FIXED_IO):
                        case (EnumController.SLC_500_MODULAR_IO):
                            code = ProcessAdvancedRulesSLC(address, fileType, ruleSettings, addressFormat, eProtocol, eController, controllerSettings);
                            break;
                    }
                    break;

                case (EnumProtocol.MILEDEX_MICRO800_SERIAL):
                case (EnumProtocol.MILEDEX_MICRO800_ETHERNET):
                    code = ProcessAdvancedRulesCIP(address, ruleSettings, addressFormat, eProtocol, eController, (string)controllerSettings);
                    break;

                case (EnumProtocol.MILEDEX_ETHERNET):

                    switch (eController)
                    {
                        case (EnumController.SLC_5_05_OPEN):
                            code = ProcessAdvancedRulesSLC(address, fileType, ruleSettings, addressFormat, eProtocol, eController, controllerSettings);
                            break;

                        case (EnumController.PLC_5_FAMILY):
                            code = ProcessAdvancedRulesPLC5(address, fileType, ruleSettings, addressFormat, eProtocol, eController, (string)controllerSettings);
                            break;
                    }
                    break;

            }

            return code;
        }

        /// <summary>
        /// The advanced rule has the form "kind,max". With "C", the bit offset words*16+bits must
        /// not exceed max; with "A", words + bits/2 (integer division) must not. Going over gives
        /// VALIDATION_SKIP, so a later rule may still match.
        /// </summary>
        private static int ProcessAdvancedRulesPLC5(string address, int fileType, string ruleSettings, string addressFormat, EnumProtocol eProtocol, EnumController eController, string controllerSettings)
        {
            int code = VALIDATION_CONTINUE;

            // Null settings become empty, so Split yields [""] and index 0 always exists.
            controllerSettings = (controllerSettings == null) ? string.Empty : controllerSettings;

            char[] delimiters = new char[] { ',' };
            string[] ctrlSettings = controllerSettings.Split(delimiters);

            // For these two Ethernet protocols, an empty first settings field rejects the address
            // outright, before any rule is looked at.
            if (eProtocol == EnumProtocol.CONTROLLOGIX_ETHERNET || eProtocol == EnumProtocol.MILEDEX_ETHERNET)
            {
                if (ctrlSettings[0] == "")
                    return ERROR_BAD_ADDRESS;
            }

            if (String.IsNullOrEmpty(ruleSettings))
                return VALIDATION_CONTINUE;


            string[] rules = ruleSettings.Split(delimiters);
            int nBase = 10;
            EnumFileType enumFileType = (EnumFileType)fileType;
            // Input and output file types number words and bits in octal, and the limit in the
            // rule is read in the same base; word "17" is 15 here.
            if (enumFileType == EnumFileType.INPUT || enumFileType == EnumFileType.OUTPUT)
                nBase = 8;

            Match match = Regex.Match(address, addressFormat, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            // Word and bit come from a second match of the anchored pattern; a value that doesn't
            // parse in the chosen base, such as "8" in octal, throws and is caught by
            // ValidateAddress.
            Int32 intWords = Convert.ToInt32(match.Groups["word"].Value, nBase);
            Int32 intBits = Convert.ToInt32(match.Groups["bit"].Value, nBase);

            Int32 intMaxWords = Convert.ToInt32(rules[1], nBase);

            if (rules[0] == "C")
            {
                // Example: with "C,100" in decimal, word 6 bit 5 gives 101, which is over 100 and
                // skipped, while word 6 bit 4 gives exactly 100 and passes.
                if ((intWords * 16) + intBits > intMaxWords)
                {
                    code = VALIDATION_SKIP;
                }
            }
            else if (rules[0] == "A")
            {
                // Example: with "A,10", word 9 bit 3 gives 9 + 1 = 10 and passes, while word 10
                // bit 0 gives 10 + 0 = 10 and also passes.
                if (intWords + (intBits / 2) > intMaxWords)
                {
                    code = VALIDATION_SKIP;
                }
            }

            return code;
        }

        /// <summary>
        /// Settings arrive either as SLCControllerSettings, whose controllerAddress and per-slot
        /// configuration feed the checks, or as a string whose first comma field is used. Slot
        /// limits on input and output need SLCControllerSettings. A two-field "C" or "A" rule
        /// applies to every file type, with values read in decimal.
        /// </summary>
        private static int ProcessAdvancedRulesSLC(string address, int fileType,string ruleSettings, string addressFormat, EnumProtocol eProtocol, EnumController eController, object controllerSettings)
        {
            int code = VALIDATION_CONTINUE;

            SLCControllerSettings slc = null;
            string strSlcCtrlSettings = string.Empty;
            char[] delimiters = new char[] { ',' };
            EnumFileType enumFileType = (EnumFileType)fileType;

            if (controllerSettings is SLCControllerSettings)
            {
                slc = (SLCControllerSettings)controllerSettings;
                strSlcCtrlSettings = slc.controllerAddress;
            }
            else if (controllerSettings is string)
            {
                // A string setting carries no slot configuration, so input and output addresses
                // are accepted here without any limit check.
                if (enumFileType == EnumFileType.INPUT || enumFileType == EnumFileType.OUTPUT)
                    return VALIDATION_CONTINUE;

                string[] splitStr = ((string)controllerSettings).Split(delimiters);
                strSlcCtrlSettings = splitStr[0];
            }

            // For these Ethernet protocols the controller address must be non-empty; settings that
            // are neither type leave it empty and are rejected here.
            if (eProtocol == EnumProtocol.CONTROLLOGIX_ETHERNET || eProtocol == EnumProtocol.MILEDEX_ETHERNET)
            {
                if (strSlcCtrlSettings == "")
                    return ERROR_BAD_ADDRESS;
            }

            if (String.IsNullOrEmpty(ruleSettings))
                return VALIDATION_CONTINUE;

            
            string[] rules = ruleSettings.Split(delimiters);

            if (enumFileType == EnumFileType.INPUT || enumFileType == EnumFileType.OUTPUT)
            {
                // A "SLOT" rule bounds the address by the word counts configured for the slot
                // named in the "slot" group; a slot with no configuration entry is skipped.
                if (rules[0] == "SLOT")
                {
                    Match match = Regex.Match(address, addressFormat, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                    int nSlot = Convert.ToInt32(match.Groups["slot"].Value);
                    if (slc.listSLCConfigData.Any(slot => slot.m_SlotNumber == nSlot))
                    {
                        // Any has already confirmed an entry exists; Single throws if the slot
                        // number appears more than once.
                        int nMaxInputWords = slc.listSLCConfigData.Single(slot => slot.m_SlotNumber == nSlot).m_InputWords;
                        int nMaxOutputWords = slc.listSLCConfigData.Single(slot => slot.m_SlotNumber == nSlot).m_OutputWords;
                        // For these protocols, a slot with zero words in the file's direction is
                        // skipped. Nothing later resets code, so the word and bit checks below can
                        // only confirm the skip.
                        if (eProtocol == EnumProtocol.DF1 || eProtocol == EnumProtocol.CONTROLLOGIX_ETHERNET || eProtocol == EnumProtocol.MILEDEX_ETHERNET)
                        {
                            if ((enumFileType == EnumFileType.INPUT && nMaxInputWords == 0) || (enumFileType == EnumFileType.OUTPUT && nMaxOutputWords == 0))
                                code = VALIDATION_SKIP;
                        }
                        else if (eProtocol == EnumProtocol.MILEDEX_DH485)
                        {
                            // DH485 allows one extra word: with 2 configured input words, word 2
                            // passes and word 3 is skipped.
                            nMaxInputWords++;
                            nMaxOutputWords++;
                        }

                        if (match.Groups["word"].Success)
                        {
                            int nWord = Convert.ToInt32(match.Groups["word"].Value);
                            // Word indices start at zero, so a count of 2 allows words 0 and 1.
                            if ((enumFileType == EnumFileType.INPUT && nWord >= nMaxInputWords) ||
                                (enumFileType == EnumFileType.OUTPUT && nWord >= nMaxOutputWords))
                            {
                                    code = VALIDATION_SKIP;
                            }
                            else if (match.Groups["bit"].Success)
                            {
                                int nBit = Convert.ToInt32(match.Groups["bit"].Value);
                                // With 2 words the limit is 32 bits: word 1 bit 15 gives 31 and
                                // passes, while word 1 bit 16 gives 32 and is skipped.
                                if ((enumFileType == EnumFileType.INPUT && nWord * 16 + nBit >= nMaxInputWords * 16) ||
                                        (enumFileType == EnumFileType.OUTPUT && nWord * 16 + nBit >= nMaxOutputWords * 16))
                                {
                                        code = VALIDATION_SKIP;
                                }
                            }
                        }
                        else if (match.Groups["bit"].Success)
                        {
                            // A bit-only address counts bits from the start of the slot's data:
                            // with 2 words, bits 0 to 31 pass.
                            int nBit = Convert.ToInt32(match.Groups["bit"].Value);
                            if ((enumFileType == EnumFileType.INPUT && nBit >= nMaxInputWords * 16) ||
                                    (enumFileType == EnumFileType.OUTPUT && nBit >= nMaxOutputWords * 16))
                            {
                                code = VALIDATION_SKIP;
                            }
                        } 
                    }
                    else
                    {
                        code = VALIDATION_SKIP;
                    }
                }
            } // if (enumFileType == EnumFileType.INPUT || enumFileType == EnumFileType.OUTPUT)
            
            // Runs after the slot checks whatever the file type, so it can turn CONTINUE into SKIP
            // but never the reverse; word and bit are parsed in decimal here.
            if (rules.Length == 2)
            {
                Match match = Regex.Match(address, addressFormat, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                Int32 intWords = Convert.ToInt32(match.Groups["word"].Value);
                Int32 intBits = Convert.ToInt32(match.Groups["bit"].Value);
                Int32 intMaxWords = Convert.ToInt32(rules[1]);

                if (rules[0] == "C")
                {
                    if ((intWords * 16) + intBits > intMaxWords)
                    {
                        code = VALIDATION_SKIP;
                    }
                }
                else if (rules[0] == "A")
                {
                    // Unlike the PLC-5 check, "A" here doubles the word number: "A,20" with word 9
                    // bit 3 gives 21 and is skipped.
                    if ((intWords * 2) + intBits > intMaxWords)
                    {
                        code = VALIDATION_SKIP;
                    }
                }
            }

            return code;
        }

        /// <summary>
        /// Checks a dotted tag path one segment at a time. Its helper patterns come from the rows
        /// marked NAME, NAMEARRAY, STRING and NAMEARRAYSTRING in the view that ValidateAddress
        /// filtered. If any of these rows is missing, First throws and the result is
        /// VALIDATION_FAILURE.
        /// </summary>
        private static int ProcessAdvancedRulesCIP(string address, string ruleSettings, string addressFormat, EnumProtocol eProtocol, EnumController eController, string controllerSettings)
        {
            int code = VALIDATION_CONTINUE;

            // Any other row, including a helper row that happens to match the address and data
            // type, ends the walk in ValidateAddress with ERROR_BAD_ADDRESS.
            if (ruleSettings != "MAIN")
            {
                return ERROR_BAD_ADDRESS;
            }

            // These patterns are used as stored, without the ^ and $ anchors added to the main
            // format, so they can match part of a segment.
            var query = from rowView in m_dtRules.DefaultView.Cast<DataRowView>()
                        where (string)rowView.Row["Advanced"] == "NAME"
                        select rowView;
            string strNameRule = (string)query.First().Row["AddressFormat"];

            query = from rowView in m_dtRules.DefaultView.Cast<DataRowView>()
                    where (string)rowView.Row["Advanced"] == "NAMEARRAY"
                    select rowView;
            string strNameArrayRule = (string)query.First().Row["AddressFormat"];

            query = from rowView in m_dtRules.DefaultView.Cast<DataRowView>()
                    where (string)rowView.Row["Advanced"] == "STRING"
                    select rowView;
            string strStringRule = (string)query.First().Row["AddressFormat"];

            query = from rowView in m_dtRules.DefaultView.Cast<DataRowView>()
                    where (string)rowView.Row["Advanced"] == "NAMEARRAYSTRING"
                    select rowView;
            string strNameArrayStringRule = (string)query.First().Row["AddressFormat"];


            char[] delimiters = new char[] { '.' };
            // "a.b" gives ["a", "b"], and the empty entries produced by ".." are dropped.
            string[] tagNames = address.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < tagNames.Length; i++)
            {
                string strRuleToUse = string.Empty;
                // Patterns are tried in the order array, string, array-string; the first that
                // matches supplies the name and bit groups.
                if (Regex.IsMatch(tagNames[i], strNameArrayRule, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
                {
                    strRuleToUse = strNameArrayRule;
                }
                else if (Regex.IsMatch(tagNames[i], strStringRule, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
                {
                    strRuleToUse = strStringRule;
                }
                else if (Regex.IsMatch(tagNames[i], strNameArrayStringRule, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
                {
                    strRuleToUse = strNameArrayStringRule;
                }

                // If no segment pattern matched, strRuleToUse is empty and the whole segment is
                // treated as a plain name, checked against the name pattern and length below.
                Match match = Regex.Match(tagNames[i], strRuleToUse, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                string strName = (strRuleToUse == string.Empty) ? tagNames[i] : match.Groups["name"].Value;
                // "name" regex groups should always match, but in instances where a string or array rule is used, the match value may be empty. 
                if (string.IsNullOrEmpty(strName))
                {
                    code = VALIDATION_CONTINUE;
                    break;
                }
                // Names may have 40 characters, or 48 when "Program:" appears anywhere in any
                // case, plus one per whitespace character; "Program:Main Task" gets 48 + 1 = 49.
                int maxLength = Regex.IsMatch(strName, "Program:", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant) == true ? 48 : 40;
                maxLength += Regex.Matches(strName, "\\s").Count;
                // A failing segment rejects the whole address, and later segments are not checked.
                if (Regex.IsMatch(strName, strNameRule, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant) == false || strName.Length > maxLength)
                {
                    code = ERROR_BAD_ADDRESS;
                    break;
                }
                string strBitNum = match.Groups["bit"].Value;

                // A segment with a bit number accepts the address at once, leaving later segments
                // unchecked; if every segment passes, code stays VALIDATION_CONTINUE.
                if (strBitNum != string.Empty)
                {
                    code = VALIDATION_CONTINUE;
                    break;
                }
            }

            return code;
        }

        /// <summary>
        /// Applies the same "kind,max" limit as SLC's two-field rule, with word and bit in decimal:
        /// "C" checks words*16+bits and "A" checks words*2+bits. Here only CONTROLLOGIX_ETHERNET
        /// requires a non-empty first settings field.
        /// </summary>
        private static int ProcessAdvancedRulesMicroLogix(string address, string ruleSettings, string addressFormat, EnumProtocol eProtocol, EnumController eController, string controllerSettings)
        {
            int code = VALIDATION_CONTINUE;

            controllerSettings = (controllerSettings == null) ? string.Empty : controllerSettings;

            char[] delimiters = new char[] { ',' };
            string[] ctrlSettings = controllerSettings.Split(delimiters);
            if (eProtocol == EnumProtocol.CONTROLLOGIX_ETHERNET)
            {
                if (ctrlSettings[0] == "")
                    return ERROR_BAD_ADDRESS;
            }


            if (String.IsNullOrEmpty(ruleSettings))
                return VALIDATION_CONTINUE;


            string[] rules = ruleSettings.Split(delimiters);

            Match match = Regex.Match(address, addressFormat, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            Int32 intWords = Convert.ToInt32(match.Groups["word"].Value);
            Int32 intBits = Convert.ToInt32(match.Groups["bit"].Value);

            Int32 intMaxWords = Convert.ToInt32(rules[1]);

            if (rules[0] == "C")
            {
                // Example: with "C,255", word 15 bit 15 gives exactly 255 and passes, while word
                // 16 bit 0 gives 256 and is skipped.
                if ((intWords * 16) + intBits > intMaxWords)
                {
                    code = VALIDATION_SKIP;
                }
            }
            else if (rules[0] == "A")
            {
                if ((intWords * 2) + intBits > intMaxWords)
                {
                    code = VALIDATION_SKIP;
                }
            }

            return code;
        }

        /// <summary>
        /// Settings and rules are both comma-separated. The first field of each must agree, and the
        /// second rule field is checked against the second settings field. For MODBUS_ETHERNET and
        /// MODBUS_UNSOLICITED, the third settings field also matters.
        /// </summary>
        private static int ProcessAdvancedRulesModbus(string address, string ruleSettings, string addressFormat, EnumProtocol eProtocol, EnumController eController, string controllerSettings)
        {
            int code = VALIDATION_CONTINUE;

            // Unlike the other families, missing settings reject the address, and a rule with no
            // advanced settings is skipped, so a Modbus rule can only accept when it carries
            // advanced settings.
            if (String.IsNullOrEmpty(controllerSettings))
                return ERROR_BAD_ADDRESS;

            if (String.IsNullOrEmpty(ruleSettings))
                return VALIDATION_SKIP;

            char[] delimiters = new char[] { ',' };
            string[] ctrlSettings = controllerSettings.Split(delimiters);
            // Ethernet settings need exactly three fields with a non-empty third; "1,2," is
            // rejected.
            if (eProtocol == EnumProtocol.MODBUS_ETHERNET)
            {
                if (ctrlSettings.Length == 3)
                {
                    if (ctrlSettings[2] == "")
                        return ERROR_BAD_ADDRESS;
                }
                else
                {
                    return ERROR_BAD_ADDRESS;
                }
            }


            string[] rules = ruleSettings.Split(delimiters);

            //If full layout does not match for the given rule settings, skip it
            if (rules[0] != ctrlSettings[0])
            {
                return VALIDATION_SKIP;
            }
            if (rules.Length == 2)
            {
                // A second rule field of "S" or "D" always passes; any other value must equal the
                // second settings field. A mismatch sets SKIP, but the later checks still run and
                // can only leave it as SKIP.
                if (rules[1] != "S" && rules[1] != "D" && rules[1] != ctrlSettings[1])
                {
                    code = VALIDATION_SKIP;
                }
            }

            Int32 intMaxAddr = (ctrlSettings[0] == "0") ? 65536 : 65535;

            Match match = Regex.Match(address, addressFormat, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            string strBase = match.Groups["base"].Value;
            // A "base" group of "H" in any case reads the address in hex; any other value,
            // including an absent group, reads it in decimal.
            int nBase = string.Compare(strBase, "H", true) == 0 ? 16 : 10;

            if (eProtocol == EnumProtocol.MODBUS_UNSOLICITED)
            {
                Int32 intAddress = Convert.ToInt32(match.Groups["address"].Value, nBase);
                // The unsolicited limit is the third settings field in decimal, lowered by one
                // unless the first field is "0", and by one more for a "D" rule. Example: settings
                // "1,x,100" with rule "1,D" gives 100, then 99, then 98, so address 99 is skipped.
                intMaxAddr = Convert.ToInt32(ctrlSettings[2]);

                    intMaxAddr = (ctrlSettings[0] == "0") ? intMaxAddr : intMaxAddr - 1;

                if (rules.Length == 2)
                {
                    intMaxAddr = (rules[1] == "D") ? intMaxAddr - 1 : intMaxAddr;
                }

                if (intAddress > intMaxAddr)
                {
                    code = VALIDATION_SKIP;
                }
                else if (rules.Length == 2)
                {
                    // At exactly the last address, a rule whose second field is neither "S" nor
                    // "D" also limits the bit group to 0 to 15, parsed in the address's base.
                    if (rules[1] != "S" && rules[1] != "D" && intAddress == intMaxAddr)
                    {
                        Int32 intBit = Convert.ToInt32(match.Groups["bit"].Value, nBase);
                        if (intBit > 15)
                        {
                            code = VALIDATION_SKIP;
                        }
                    }
                }
            }
            // For a three-field "S" rule, the start address may be at most max - (length/2 - 1).
            // Max is the third rule field in the address's base, or the unsolicited limit above.
            // Example: max 100, length 10 gives 96, so 97 is skipped.
            if (rules.Length == 3)
            {
                if (rules[1] == "S")
                {
                    intMaxAddr = (eProtocol == EnumProtocol.MODBUS_UNSOLICITED) ? intMaxAddr : Convert.ToInt32(rules[2], nBase);

                    Int32 intAddress = Convert.ToInt32(match.Groups["address"].Value, nBase);
                    Int32 length = Convert.ToInt32(match.Groups["length"].Value, nBase);

                    if ((intAddress) > (intMaxAddr - ((length / 2) - 1)))
                    {
                        code = VALIDATION_SKIP;
                    }
                }
            }

            return code;
        }

        /// <summary>
        /// Extension method on any enum value; it forwards to EnumEx.GetDescriptionFromEnum.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            return EnumEx.GetDescriptionFromEnum(value);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the protocol's XML, lets DataSet.ReadXml infer one table per nesting level, joins
        /// the levels on the _Id relation columns ReadXml adds for nested elements, and flattens
        /// the result into m_dtRules. Inner joins drop any element that has no children at the next
        /// level. Returns false for empty XML or on any exception.
        /// </summary>
        private static bool LoadXML(EnumProtocol eProtocol)
        {
            bool bFlag = false;

            try
            {
                string strXML = GetXMLRules(eProtocol);
                if (string.IsNullOrEmpty(strXML))
                {
                    return bFlag;
                }

                XDocument ruleXmlDocument = XDocument.Parse(strXML);
                DataSet dataSet = new DataSet();
                // Tables 0 to 3 are treated as the protocol, controller, file-type and
                // address-format levels, joined on Protocol_Id, Controller_Id and FileType_Id.
                dataSet.ReadXml(ruleXmlDocument.CreateReader());
                var results = from p in dataSet.Tables[0].AsEnumerable()
                              join c in dataSet.Tables[1].AsEnumerable()
                                                on p.Field<int>("Protocol_Id") equals c.Field<int>("Protocol_Id")
                              join f in dataSet.Tables[2].AsEnumerable()
                                                on c.Field<int>("Controller_Id") equals f.Field<int>("Controller_Id")
                              join b in dataSet.Tables[3].AsEnumerable()
                                                on f.Field<int>("FileType_Id") equals b.Field<int>("FileType_Id")
                              select new
                              {
                                  // Each level supplies its "val" attribute; the innermost level
                                  // also supplies the supported, datatype, access and advanced
                                  // attributes.
                                  Protocol = p.Field<string>("val"),
                                  Controller = c.Field<string>("val"),
                                  FileType = f.Field<string>("val"),
                                  AddressFormat = b.Field<string>("val"),
                                  Supported = b.Field<string>("supported"),
                                  DataType = b.Field<string>("datatype"),
                                  Access = b.Field<string>("access"),
                                  Advanced = b.Field<string>("advanced")
                              };


                // Old rows are cleared before the refill, so the table holds a single protocol's
                // rules.
                m_dtRules.Rows.Clear();
                foreach (var result in results)
                {
                    DataRow dRow = m_dtRules.NewRow();
                    // The order must match the columns defined in the static constructor.
                    // FileType, Supported and Access are converted from text, so a non-numeric
                    // value throws and the load reports false.
                    dRow.ItemArray = new object[] {
                                                        result.Protocol,
                                                        result.Controller,
                                                        Convert.ToInt32(result.FileType),
                                                        result.AddressFormat,
                                                        Convert.ToInt32(result.Supported),
                                                        result.DataType,
                                                        Convert.ToInt32(result.Access),
                                                        result.Advanced
                                                    };
                    m_dtRules.Rows.Add(dRow);
                }

                bFlag = true;
            }
            catch (Exception)
            {
                bFlag = false;
            }

            return bFlag;
        }

        /// <summary>
        /// Maps a protocol to its rule text. MODBUS and MODBUS_ETHERNET share one set, as do the
        /// two Micro800 protocols. Any unlisted protocol gives an empty string, which makes LoadXML
        /// return false and ValidateAddress return VALIDATION_FAILURE.
        /// </summary>
        private static string GetXMLRules(EnumProtocol eProtocol)
        {
            string xmlRules = string.Empty;
            switch (eProtocol)
            {
                case (EnumProtocol.DF1):
                    xmlRules = ValidationRulesRes.df1;
                    break;

                case (EnumProtocol.CONTROLLOGIX_ETHERNET):
                    xmlRules = ValidationRulesRes.controllogix_ethernet;
                    break;

                case (EnumProtocol.MODBUS):
                case (EnumProtocol.MODBUS_ETHERNET):
                    xmlRules = ValidationRulesRes.modbus;
                    break;

                case (EnumProtocol.MODBUS_UNSOLICITED):
                    xmlRules = ValidationRulesRes.modbus_unsolicited;
                    break;

                case (EnumProtocol.MODBUS_ASCII):
                    xmlRules = ValidationRulesRes.modbus_ascii;
                    break;

                case (EnumProtocol.MILEDEX_DH485):
                    xmlRules = ValidationRulesRes.dh485;
                    break;

                case (EnumProtocol.MILEDEX_MICRO800_SERIAL):
                case (EnumProtocol.MILEDEX_MICRO800_ETHERNET):
                    xmlRules = ValidationRulesRes.miledex_cip;
                    break;

                case (EnumProtocol.MILEDEX_ETHERNET):
                    xmlRules = ValidationRulesRes.miledex_ethernet;
                    break;

                default:
                    xmlRules = string.Empty;
                    break;
            }

            return xmlRules;
        }

        #endregion
    }
}
