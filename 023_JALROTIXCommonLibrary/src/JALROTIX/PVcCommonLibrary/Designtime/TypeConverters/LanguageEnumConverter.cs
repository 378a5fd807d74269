/*
 * Converts between EnumLanguage members and display texts taken from PVcCommonLibraryStrRes, as a
 * TypeConverter built on EnumConverter. Each text is copied into a readonly instance field when
 * the converter is created. ConvertFrom trims an incoming string and compares it with those fields
 * one at a time in a fixed order. ConvertTo checks the enum value against each member in the same
 * order and returns the matching field. Both directions throw ArgumentException when nothing
 * matches, and pass every other kind of input to the base class. A text converts back to its
 * member only if it differs from every text tested before it and is unchanged by trimming.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Security.Permissions;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.CommonLibrary;

namespace JALROTIX.PVcCommonLibrary.Designtime.TypeConverters
{
    /// <summary>
    /// Each public readonly field pairs one EnumLanguage member with a resource text. Most read a
    /// key named after the member, but some do not: CHINESE_CHINA reads Lang_ChinesePRC,
    /// SPANISH_INTERNATIONAL_SORT reads Lang_SpanishSpain, and BASQUE_ES, CATALAN_ES, FINNISH_FI
    /// and GREEK_GR read keys with no region part. These are instance fields with initializers, so
    /// the texts are read once per converter object and stay fixed for its lifetime. Adding a
    /// language needs a field, a ConvertFrom branch and a ConvertTo branch, all naming the same
    /// member.
    /// </summary>
    public class LanguageEnumConverter : EnumConverter
    {
#region Member Data

		// AFRIKAANS_SOUTH_AFRICA
        public readonly string AFRIKAANS_SOUTH_AFRICA	=	PVcCommonLibraryStrRes.Lang_AfrikaansSouthAfrica;

		// ALBANIAN_ALBANIA
        public readonly string ALBANIAN_ALBANIA	=	PVcCommonLibraryStrRes.Lang_AlbanianAlbania;

		// ARABIC_SAUDI_ARABIA
        public readonly string ARABIC_SAUDI_ARABIA	=	PVcCommonLibraryStrRes.Lang_ArabicSaudiArabia;

		// ARABIC_IRAQ
        public readonly string ARABIC_IRAQ	=	PVcCommonLibraryStrRes.Lang_ArabicIraq;

		// ARABIC_EGYPT
        public readonly string ARABIC_EGYPT	=	PVcCommonLibraryStrRes.Lang_ArabicEgypt;

		// ARABIC_LIBYA
        public readonly string ARABIC_LIBYA	=	PVcCommonLibraryStrRes.Lang_ArabicLibya;

		// ARABIC_ALGERIA
        public readonly string ARABIC_ALGERIA	=	PVcCommonLibraryStrRes.Lang_ArabicAlgeria;

		// ARABIC_MOROCCO
        public readonly string ARABIC_MOROCCO	=	PVcCommonLibraryStrRes.Lang_ArabicMorocco;

		// ARABIC_TUNISIA
        public readonly string ARABIC_TUNISIA	=	PVcCommonLibraryStrRes.Lang_ArabicTunisia;

		// ARABIC_OMAN
        public readonly string ARABIC_OMAN	=	PVcCommonLibraryStrRes.Lang_ArabicOman;

		// ARABIC_YEMEN
        public readonly string ARABIC_YEMEN	=	PVcCommonLibraryStrRes.Lang_ArabicYemen;

		// ARABIC_SYRIA
        public readonly string ARABIC_SYRIA	=	PVcCommonLibraryStrRes.Lang_ArabicSyria;

		// ARABIC_JORDAN
        public readonly string ARABIC_JORDAN	=	PVcCommonLibraryStrRes.Lang_ArabicJordan;

		// ARABIC_LEBANON
        public readonly string ARABIC_LEBANON	=	PVcCommonLibraryStrRes.Lang_ArabicLebanon;

		// ARABIC_KUWAIT
        public readonly string ARABIC_KUWAIT	=	PVcCommonLibraryStrRes.Lang_ArabicKuwait;

		// ARABIC_UAE
        public readonly string ARABIC_UAE	=	PVcCommonLibraryStrRes.Lang_ArabicUAE;

		// ARABIC_BAHRAIN
        public readonly string ARABIC_BAHRAIN	=	PVcCommonLibraryStrRes.Lang_ArabicBahrain;

		// ARABIC_QATAR
        public readonly string ARABIC_QATAR	=	PVcCommonLibraryStrRes.Lang_ArabicQatar;


		// AZERI_LATIN
        public readonly string AZERI_LATIN	=	PVcCommonLibraryStrRes.Lang_AzeriLatin;


		// AZERI_CYRILLIC
        public readonly string AZERI_CYRILLIC	=	PVcCommonLibraryStrRes.Lang_AzeriCyrillic;

		// BASQUE_ES
        public readonly string BASQUE_ES	=	PVcCommonLibraryStrRes.Lang_Basque;

		// BELARUSIAN_BELARUS
        public readonly string BELARUSIAN_BELARUS	=	PVcCommonLibraryStrRes.Lang_BelarusianBelarus;

		// BOSNIAN_BOSNIA_AND_HERZEGOVINA_LATIN
        public readonly string BOSNIAN_BOSNIA_AND_HERZEGOVINA_LATIN	=	PVcCommonLibraryStrRes.Lang_BosnianBosniaAndHerzegovinaLatin;

		// BULGARIAN_BULGARIA
        public readonly string BULGARIAN_BULGARIA	=	PVcCommonLibraryStrRes.Lang_BulgarianBulgaria;

		// CATALAN_ES
        public readonly string CATALAN_ES	=	PVcCommonLibraryStrRes.Lang_Catalan;

		// CHINESE_TAIWAN
        public readonly string CHINESE_TAIWAN	=	PVcCommonLibraryStrRes.Lang_ChineseTaiwan;

		// CHINESE_CHINA
        public readonly string CHINESE_CHINA	=	PVcCommonLibraryStrRes.Lang_ChinesePRC;

		// CHINESE_HONG_KONG_SAR_PRC
        public readonly string CHINESE_HONG_KONG_SAR_PRC	=	PVcCommonLibraryStrRes.Lang_ChineseHongKongSAR;

		// CHINESE_MACAO_SAR
        public readonly string CHINESE_MACAO_SAR	=	PVcCommonLibraryStrRes.Lang_ChineseMacaoSAR;

		// CHINESE_SINGAPORE
        public readonly string CHINESE_SINGAPORE	=	PVcCommonLibraryStrRes.Lang_Chinese_Singapore;

		// CROATIAN_CROATIA
        public readonly string CROATIAN_CROATIA	=	PVcCommonLibraryStrRes.Lang_CroatianCroatia;

		// CROATIAN_BOSNIA_AND_HERZEGOVINA_LATIN
        public readonly string CROATIAN_BOSNIA_AND_HERZEGOVINA_LATIN	=	PVcCommonLibraryStrRes.Lang_CroatianBosniaAndHerzegovinaLatin;

		// CZECH_CZECH_REPUBLIC
        public readonly string CZECH_CZECH_REPUBLIC	=	PVcCommonLibraryStrRes.Lang_CzechCzechRepublic;

		// DANISH_DENMARK
        public readonly string DANISH_DENMARK	=	PVcCommonLibraryStrRes.Lang_DanishDenmark;

		// DUTCH_NETHERLANDS
        public readonly string DUTCH_NETHERLANDS	=	PVcCommonLibraryStrRes.Lang_DutchNetherlands;

		// DUTCH_BELGIUM
        public readonly string DUTCH_BELGIUM	=	PVcCommonLibraryStrRes.Lang_DutchBelgium;

		// ENGLISH_UNITED_STATES
        public readonly string ENGLISH_UNITED_STATES	=	PVcCommonLibraryStrRes.Lang_EnglishUnitedStates;

		// ENGLISH_UNITED_KINGDOM
        public readonly string ENGLISH_UNITED_KINGDOM	=	PVcCommonLibraryStrRes.Lang_EnglishUnitedKingdom;

		// ENGLISH_AUSTRALIA
        public readonly string ENGLISH_AUSTRALIA	=	PVcCommonLibraryStrRes.Lang_EnglishAustralia;

		// ENGLISH_CANADA
        public readonly string ENGLISH_CANADA	=	PVcCommonLibraryStrRes.Lang_EnglishCanada;

		// ENGLISH_NEW_ZEALAND
        public readonly string ENGLISH_NEW_ZEALAND	=	PVcCommonLibraryStrRes.Lang_EnglishNewZealand;

		// ENGLISH_IRELAND
        public readonly string ENGLISH_IRELAND	=	PVcCommonLibraryStrRes.Lang_EnglishIreland;

		// ENGLISH_SOUTH_AFRICA
        public readonly string ENGLISH_SOUTH_AFRICA	=	PVcCommonLibraryStrRes.Lang_EnglishSouthAfrica;

		// ENGLISH_JAMAICA
        public readonly string ENGLISH_JAMAICA	=	PVcCommonLibraryStrRes.Lang_EnglishJamaica;

		// ENGLISH_CARIBBEAN
        public readonly string ENGLISH_CARIBBEAN	=	PVcCommonLibraryStrRes.Lang_EnglishCaribbean;

		// ENGLISH_BELIZE
        public readonly string ENGLISH_BELIZE	=	PVcCommonLibraryStrRes.Lang_EnglishBelize;

		// ENGLISH_TRINIDAD
        public readonly string ENGLISH_TRINIDAD	=	PVcCommonLibraryStrRes.Lang_EnglishTrinidad;

		// ENGLISH_ZIMBABWE
        public readonly string ENGLISH_ZIMBABWE	=	PVcCommonLibraryStrRes.Lang_EnglishZimbabwe;

		// ENGLISH_PHILIPPINES
        public readonly string ENGLISH_PHILIPPINES	=	PVcCommonLibraryStrRes.Lang_EnglishPhilippines;

		// ESTONIAN_ESTONIA
        public readonly string ESTONIAN_ESTONIA	=	PVcCommonLibraryStrRes.Lang_EstonianEstonia;

		// FINNISH_FI
        public readonly string FINNISH_FI	=	PVcCommonLibraryStrRes.Lang_Finnish;

		// FRENCH_FRANCE
        public readonly string FRENCH_FRANCE	=	PVcCommonLibraryStrRes.Lang_FrenchFrance;

		// FRENCH_BELGIUM
        public readonly string FRENCH_BELGIUM	=	PVcCommonLibraryStrRes.Lang_FrenchBelgium;

		// FRENCH_CANADA
        public readonly string FRENCH_CANADA	=	PVcCommonLibraryStrRes.Lang_FrenchCanada;

		// FRENCH_SWITZERLAND
        public readonly string FRENCH_SWITZERLAND	=	PVcCommonLibraryStrRes.Lang_FrenchSwitzerland;

		// FRENCH_LUXEMBOURG
        public readonly string FRENCH_LUXEMBOURG	=	PVcCommonLibraryStrRes.Lang_FrenchLuxembourg;

		// FRENCH_MONACO
        public readonly string FRENCH_MONACO	=	PVcCommonLibraryStrRes.Lang_FrenchMonaco;

		// GALICIAN_GALICIA
        public readonly string GALICIAN_GALICIA	=	PVcCommonLibraryStrRes.Lang_GalicianGalicia;

		// GERMAN_GERMANY
        public readonly string GERMAN_GERMANY	=	PVcCommonLibraryStrRes.Lang_GermanGermany;

		// GERMAN_SWITZERLAND
        public readonly string GERMAN_SWITZERLAND	=	PVcCommonLibraryStrRes.Lang_GermanSwitzerland;

		// GERMAN_AUSTRIA
        public readonly string GERMAN_AUSTRIA	=	PVcCommonLibraryStrRes.Lang_GermanAustria;

		// GERMAN_LUXEMBOURG
        public readonly string GERMAN_LUXEMBOURG	=	PVcCommonLibraryStrRes.Lang_GermanLuxembourg;

		// GERMAN_LIECHTENSTEIN
        public readonly string GERMAN_LIECHTENSTEIN	=	PVcCommonLibraryStrRes.Lang_GermanLiechtenstein;

		// GREEK_GR
        public readonly string GREEK_GR	=	PVcCommonLibraryStrRes.Lang_Greek;

		// HUNGARIAN_HUNGARY
        public readonly string HUNGARIAN_HUNGARY	=	PVcCommonLibraryStrRes.Lang_HungarianHungary;

		// ICELANDIC_ICELAND
        public readonly string ICELANDIC_ICELAND	=	PVcCommonLibraryStrRes.Lang_IcelandicIceland;

		// INDONESIAN_INDONESIA
        public readonly string INDONESIAN_INDONESIA	=	PVcCommonLibraryStrRes.Lang_IndonesianIndonesia;

		// ITALIAN_ITALY
        public readonly string ITALIAN_ITALY	=	PVcCommonLibraryStrRes.Lang_ItalianItaly;

		// ITALIAN_SWITZERLAND
        public readonly string ITALIAN_SWITZERLAND	=	PVcCommonLibraryStrRes.Lang_ItalianSwitzerland;

		// JAPANESE_JAPAN
        public readonly string JAPANESE_JAPAN	=	PVcCommonLibraryStrRes.Lang_JapaneseJapan;

		// KAZAKH_KAZAKHSTAN
        public readonly string KAZAKH_KAZAKHSTAN	=	PVcCommonLibraryStrRes.Lang_KazakhKazakhstan;

		// KOREAN_KOREA
        public readonly string KOREAN_KOREA	=	PVcCommonLibraryStrRes.Lang_KoreanKorea;


		// KYRGYZ_KYRGYZSTAN
        public readonly string KYRGYZ_KYRGYZSTAN	=	PVcCommonLibraryStrRes.Lang_KyrgyzKyrgyzstan;

		// LATVIAN_LATVIA
        public readonly string LATVIAN_LATVIA	=	PVcCommonLibraryStrRes.Lang_LatvianLatvia;

		// LITHUANIAN_LITHUANIA
        public readonly string LITHUANIAN_LITHUANIA	=	PVcCommonLibraryStrRes.Lang_LithuanianLithuania;

		// MACEDONIAN_FYROM
        public readonly string MACEDONIAN_FYROM	=	PVcCommonLibraryStrRes.Lang_MacedonianFYROM;

		// MALAY_MALAYSIA
        public readonly string MALAY_MALAYSIA	=	PVcCommonLibraryStrRes.Lang_MalayMalaysia;

		// MALAY_BRUNEI_DARUSSALAM
        public readonly string MALAY_BRUNEI_DARUSSALAM	=	PVcCommonLibraryStrRes.Lang_MalayBruneiDarussalam;

		// MALTESE_MALTA
        public readonly string MALTESE_MALTA	=	PVcCommonLibraryStrRes.Lang_MalteseMalta;

		// MONGOLIAN_MONGOLIA
        public readonly string MONGOLIAN_MONGOLIA	=	PVcCommonLibraryStrRes.Lang_MongolianMongolia;

		// NORWEGIAN_BOKMAL
        public readonly string NORWEGIAN_BOKMAL	=	PVcCommonLibraryStrRes.Lang_NorwegianBokmal;

		// NORWEGIAN_NYNORSK
        public readonly string NORWEGIAN_NYNORSK	=	PVcCommonLibraryStrRes.Lang_NorwegianNynorsk;

		// POLISH_POLAND
        public readonly string POLISH_POLAND	=	PVcCommonLibraryStrRes.Lang_PolishPoland;

		// PORTUGUESE_BRAZIL
        public readonly string PORTUGUESE_BRAZIL	=	PVcCommonLibraryStrRes.Lang_PortugueseBrazil;

		// PORTUGUESE_PORTUGAL
        public readonly string PORTUGUESE_PORTUGAL	=	PVcCommonLibraryStrRes.Lang_PortuguesePortugal;

		// ROMANIAN_ROMANIA
        public readonly string ROMANIAN_ROMANIA	=	PVcCommonLibraryStrRes.Lang_RomanianRomania;

		// RUSSIAN_RUSSIA
        public readonly string RUSSIAN_RUSSIA	=	PVcCommonLibraryStrRes.Lang_RussianRussia;

		// SERBIAN_SERBIA_AND_MONTENEGRO_CYRILLIC
        public readonly string SERBIAN_SERBIA_AND_MONTENEGRO_CYRILLIC	=	PVcCommonLibraryStrRes.Lang_SerbianSerbiaAndMontenegroCyrillic;

		// SERBIAN_BOSNIA_AND_HERZEGOVINA_CYRILLIC
        public readonly string SERBIAN_BOSNIA_AND_HERZEGOVINA_CYRILLIC	=	PVcCommonLibraryStrRes.Lang_SerbianBosniaAndHerzegovinaCyrillic;

		// SERBIAN_SERBIA_AND_MONTENEGRO_LATIN
        public readonly string SERBIAN_SERBIA_AND_MONTENEGRO_LATIN	=	PVcCommonLibraryStrRes.Lang_SerbianSerbiaAndMontenegroLatin;

		// SERBIAN_BOSNIA_AND_HERZEGOVINA_LATIN
        public readonly string SERBIAN_BOSNIA_AND_HERZEGOVINA_LATIN	=	PVcCommonLibraryStrRes.Lang_SerbianBosniaAndHerzegovinaLatin;

		// SLOVAK_SLOVAKIA
        public readonly string SLOVAK_SLOVAKIA	=	PVcCommonLibraryStrRes.Lang_SlovakSlovakia;

		// SLOVENIAN_SLOVENIA
        public readonly string SLOVENIAN_SLOVENIA	=	PVcCommonLibraryStrRes.Lang_SlovenianSlovenia;

		// SPANISH_TRADITIONAL_SORT
        public readonly string SPANISH_TRADITIONAL_SORT	=	PVcCommonLibraryStrRes.Lang_SpanishTraditionalSort;

		// SPANISH_INTERNATIONAL_SORT
        public readonly string SPANISH_INTERNATIONAL_SORT	=	PVcCommonLibraryStrRes.Lang_SpanishSpain;

		// SPANISH_MEXICO
        public readonly string SPANISH_MEXICO	=	PVcCommonLibraryStrRes.Lang_SpanishMexico;

		// SPANISH_GUATEMALA
        public readonly string SPANISH_GUATEMALA	=	PVcCommonLibraryStrRes.Lang_SpanishGuatemala;

		// SPANISH_COSTA_RICA
        public readonly string SPANISH_COSTA_RICA	=	PVcCommonLibraryStrRes.Lang_SpanishCostaRica;

		// SPANISH_PANAMA
        public readonly string SPANISH_PANAMA	=	PVcCommonLibraryStrRes.Lang_SpanishPanama;

		// SPANISH_DOMINICAN_REPUBLIC
        public readonly string SPANISH_DOMINICAN_REPUBLIC	=	PVcCommonLibraryStrRes.Lang_SpanishDominicanRepublic;

		// SPANISH_VENEZUELA
        public readonly string SPANISH_VENEZUELA	=	PVcCommonLibraryStrRes.Lang_SpanishVenezuela;

		// SPANISH_COLOMBIA
        public readonly string SPANISH_COLOMBIA	=	PVcCommonLibraryStrRes.Lang_SpanishColombia;

		// SPANISH_PERU
        public readonly string SPANISH_PERU	=	PVcCommonLibraryStrRes.Lang_SpanishPeru;

		// SPANISH_ARGENTINA
        public readonly string SPANISH_ARGENTINA	=	PVcCommonLibraryStrRes.Lang_SpanishArgentina;

		// SPANISH_ECUADOR
        public readonly string SPANISH_ECUADOR	=	PVcCommonLibraryStrRes.Lang_SpanishEcuador;

		// SPANISH_CHILE
        public readonly string SPANISH_CHILE	=	PVcCommonLibraryStrRes.Lang_SpanishChile;

		// SPANISH_URUGUAY
        public readonly string SPANISH_URUGUAY	=	PVcCommonLibraryStrRes.Lang_SpanishUruguay;

		// SPANISH_PARAGUAY
        public readonly string SPANISH_PARAGUAY	=	PVcCommonLibraryStrRes.Lang_SpanishParaguay;

		// SPANISH_BOLIVIA
        public readonly string SPANISH_BOLIVIA	=	PVcCommonLibraryStrRes.Lang_SpanishBolivia;

		// SPANISH_EL_SALVADOR
        public readonly string SPANISH_EL_SALVADOR	=	PVcCommonLibraryStrRes.Lang_SpanishElSalvador;

		// SPANISH_HONDURAS
        public readonly string SPANISH_HONDURAS	=	PVcCommonLibraryStrRes.Lang_SpanishHonduras;

		// SPANISH_NICARAGUA
        public readonly string SPANISH_NICARAGUA	=	PVcCommonLibraryStrRes.Lang_SpanishNicaragua;

		// SPANISH_PUERTO_RICO
        public readonly string SPANISH_PUERTO_RICO	=	PVcCommonLibraryStrRes.Lang_SpanishPuertoRico;

		// SWAHILI_KENYA
        public readonly string SWAHILI_KENYA	=	PVcCommonLibraryStrRes.Lang_SwahiliKenya;

		// SWEDISH_SWEDEN
        public readonly string SWEDISH_SWEDEN	=	PVcCommonLibraryStrRes.Lang_SwedishSweden;

		// SWEDISH_FINLAND
        public readonly string SWEDISH_FINLAND	=	PVcCommonLibraryStrRes.Lang_SwedishFinland;

		// TATAR_RUSSIA
        public readonly string TATAR_RUSSIA	=	PVcCommonLibraryStrRes.Lang_TatarRussia;

		// TURKISH_TURKEY
        public readonly string TURKISH_TURKEY	=	PVcCommonLibraryStrRes.Lang_TurkishTurkey;

		// UKRAINIAN_UKRAINE
        public readonly string UKRAINIAN_UKRAINE	=	PVcCommonLibraryStrRes.Lang_UkrainianUkraine;


		// UZBEK_UZBEKISTAN_LATIN
        public readonly string UZBEK_UZBEKISTAN_LATIN	=	PVcCommonLibraryStrRes.Lang_UzbekUzbekistanLatin;

		// UZBEK_UZBEKISTAN_CYRILLIC
        public readonly string UZBEK_UZBEKISTAN_CYRILLIC	=	PVcCommonLibraryStrRes.Lang_UzbekUzbekistanCyrillic;
#endregion

        /// <summary>
        /// Passing typeof(EnumLanguage) ties EnumConverter to that enum, so the base behaviour
        /// reached at the ends of ConvertFrom and ConvertTo works on EnumLanguage values. The body
        /// is empty because all state lives in the field initializers. C# runs those initializers
        /// before this base constructor call, so every text is loaded before any conversion can
        /// happen.
        /// </summary>
        public LanguageEnumConverter() : base(typeof(EnumLanguage))
        {
        }

		// ------------------------------------------------------------
		// Method: ConvertFrom
		// ------------------------------------------------------------

		public override object ConvertFrom(ITypeDescriptorContext context,
			CultureInfo culture, object value) {
			// Only string input takes the custom path. A null value also fails the is test, so
			// null and every non-string value go to EnumConverter.ConvertFrom at the end. The
			// culture argument is not used here. String.Compare(string, string) compares
			// case-sensitively with the current culture, so input that differs from a field's text
			// only in letter case fails every test and ends in ArgumentException.
			if (value is string) {
				// Ignore leading/trailing white spaces.
				string stringValue = ((string)value).Trim();

				// Empty string
				if (stringValue.Length == 0) {
					// Blank input is rejected before the comparison chain, so blank strings never
					// reach a comparison or the base converter. The message uses the trimmed
					// value, so input made only of spaces gives the same message as an empty
					// string, with nothing after the colon.
					throw new ArgumentException(String.Format("Invalid " +
						"EnumLanguage value: {0}", stringValue));
				}

                // AFRIKAANS_SOUTH_AFRICA
                if (String.Compare(stringValue, AFRIKAANS_SOUTH_AFRICA) == 0)
                {
                        // The tests run top to bottom and the first equal text wins. If two
                        // resource texts were ever identical, the member tested first would always
                        // be returned. For example, take an input of the ARABIC_IRAQ text with two
                        // spaces on each side. It is trimmed, fails against
                        // AFRIKAANS_SOUTH_AFRICA, ALBANIAN_ALBANIA and ARABIC_SAUDI_ARABIA, and
                        // returns EnumLanguage.ARABIC_IRAQ at the fourth comparison.
                        return EnumLanguage.AFRIKAANS_SOUTH_AFRICA;
                }
                // ALBANIAN_ALBANIA
                if (String.Compare(stringValue, ALBANIAN_ALBANIA) == 0)
                {
                        // Each branch returns the enum member boxed as object, so callers get an
                        // EnumLanguage rather than the string. The member in each return must
                        // match the field it was compared with, or a text would convert to the
                        // wrong language.
                        return EnumLanguage.ALBANIAN_ALBANIA;
                }
                // ARABIC_SAUDI_ARABIA
                if (String.Compare(stringValue, ARABIC_SAUDI_ARABIA) == 0)
                {
                        // The Arabic members form one block with one entry per region. The whole
                        // trimmed string is compared, so regions are told apart only if their
                        // resource texts differ somewhere. A text with extra words or punctuation
                        // matches none of them.
                        return EnumLanguage.ARABIC_SAUDI_ARABIA;
                }
                // ARABIC_IRAQ
                if (String.Compare(stringValue, ARABIC_IRAQ) == 0)
                {
                        return EnumLanguage.ARABIC_IRAQ;
                }
                // ARABIC_EGYPT
                if (String.Compare(stringValue, ARABIC_EGYPT) == 0)
                {
                        return EnumLanguage.ARABIC_EGYPT;
                }
                // ARABIC_LIBYA
                if (String.Compare(stringValue, ARABIC_LIBYA) == 0)
                {
                        return EnumLanguage.ARABIC_LIBYA;
                }
                // ARABIC_ALGERIA
                if (String.Compare(stringValue, ARABIC_ALGERIA) == 0)
                {
                        return EnumLanguage.ARABIC_ALGERIA;
                }
                // ARABIC_MOROCCO
                if (String.Compare(stringValue, ARABIC_MOROCCO) == 0)
                {
                        return EnumLanguage.ARABIC_MOROCCO;
                }
                // ARABIC_TUNISIA
                if (String.Compare(stringValue, ARABIC_TUNISIA) == 0)
                {
                        // The field side of each comparison is neither trimmed nor normalised, so
                        // every field text is compared exactly as PVcCommonLibraryStrRes supplied
                        // it.
                        return EnumLanguage.ARABIC_TUNISIA;
                }
                // ARABIC_OMAN
                if (String.Compare(stringValue, ARABIC_OMAN) == 0)
                {
                        return EnumLanguage.ARABIC_OMAN;
                }
                // ARABIC_YEMEN
                if (String.Compare(stringValue, ARABIC_YEMEN) == 0)
                {
                        return EnumLanguage.ARABIC_YEMEN;
                }
                // ARABIC_SYRIA
                if (String.Compare(stringValue, ARABIC_SYRIA) == 0)
                {
                        return EnumLanguage.ARABIC_SYRIA;
                }
                // ARABIC_JORDAN
                if (String.Compare(stringValue, ARABIC_JORDAN) == 0)
                {
                        return EnumLanguage.ARABIC_JORDAN;
                }
                // ARABIC_LEBANON
                if (String.Compare(stringValue, ARABIC_LEBANON) == 0)
                {
                        return EnumLanguage.ARABIC_LEBANON;
                }
                // ARABIC_KUWAIT
                if (String.Compare(stringValue, ARABIC_KUWAIT) == 0)
                {
                        return EnumLanguage.ARABIC_KUWAIT;
                }
                // ARABIC_UAE
                if (String.Compare(stringValue, ARABIC_UAE) == 0)
                {
                        return EnumLanguage.ARABIC_UAE;
                }
                // ARABIC_BAHRAIN
                if (String.Compare(stringValue, ARABIC_BAHRAIN) == 0)
                {
                        return EnumLanguage.ARABIC_BAHRAIN;
                }
                // ARABIC_QATAR
                if (String.Compare(stringValue, ARABIC_QATAR) == 0)
                {
                        // ARABIC_QATAR closes the Arabic block. The branches carry no grouping
                        // logic, so reordering blocks or inserting a member anywhere gives the
                        // same results as long as every text stays distinct.
                        return EnumLanguage.ARABIC_QATAR;
                }
                // AZERI_LATIN
                if (String.Compare(stringValue, AZERI_LATIN) == 0)
                {
                        // AZERI_LATIN and AZERI_CYRILLIC read separate keys, Lang_AzeriLatin and
                        // Lang_AzeriCyrillic, and only their texts carry the script. If the two
                        // texts were equal, this earlier test would always win and AZERI_CYRILLIC
                        // could never be produced from a string.
                        return EnumLanguage.AZERI_LATIN;
                }
                // AZERI_CYRILLIC
                if (String.Compare(stringValue, AZERI_CYRILLIC) == 0)
                {
                        return EnumLanguage.AZERI_CYRILLIC;
                }
                // BASQUE_ES
                if (String.Compare(stringValue, BASQUE_ES) == 0)
                {
                        // BASQUE_ES is compared with the text from Lang_Basque, a key with no
                        // region part. Only the field initializer fixes which key belongs to which
                        // member; the names play no part.
                        return EnumLanguage.BASQUE_ES;
                }
                // BELARUSIAN_BELARUS
                if (String.Compare(stringValue, BELARUSIAN_BELARUS) == 0)
                {
                        return EnumLanguage.BELARUSIAN_BELARUS;
                }
                // BOSNIAN_BOSNIA_AND_HERZEGOVINA_LATIN
                if (String.Compare(stringValue, BOSNIAN_BOSNIA_AND_HERZEGOVINA_LATIN) == 0)
                {
                        // BOSNIAN_BOSNIA_AND_HERZEGOVINA_LATIN shares region and script with the
                        // Croatian and Serbian Bosnia-and-Herzegovina Latin entries further down.
                        // The three map to different members only if their texts differ.
                        return EnumLanguage.BOSNIAN_BOSNIA_AND_HERZEGOVINA_LATIN;
                }
                // BULGARIAN_BULGARIA
                if (String.Compare(stringValue, BULGARIAN_BULGARIA) == 0)
                {
                        return EnumLanguage.BULGARIAN_BULGARIA;
                }
                // CATALAN_ES
                if (String.Compare(stringValue, CATALAN_ES) == 0)
                {
                        // CATALAN_ES, like BASQUE_ES, reads a key with no region part,
                        // Lang_Catalan. Changing that resource changes both what this test accepts
                        // and what ConvertTo returns for CATALAN_ES, because both use the same
                        // field.
                        return EnumLanguage.CATALAN_ES;
                }
                // CHINESE_TAIWAN
                if (String.Compare(stringValue, CHINESE_TAIWAN) == 0)
                {
                        return EnumLanguage.CHINESE_TAIWAN;
                }
                // CHINESE_CHINA
                if (String.Compare(stringValue, CHINESE_CHINA) == 0)
                {
                        // CHINESE_CHINA matches the text loaded from Lang_ChinesePRC, not a key
                        // named after the member. Renaming the member therefore needs no change to
                        // the resources, only to the field and the two branches.
                        return EnumLanguage.CHINESE_CHINA;
                }
                // CHINESE_HONG_KONG_SAR_PRC
                if (String.Compare(stringValue, CHINESE_HONG_KONG_SAR_PRC) == 0)
                {
                        // CHINESE_HONG_KONG_SAR_PRC is compared with the text from
                        // Lang_ChineseHongKongSAR. Here too the field name and the resource key
                        // differ, and only the initializer connects them.
                        return EnumLanguage.CHINESE_HONG_KONG_SAR_PRC;
                }
                // CHINESE_MACAO_SAR
                if (String.Compare(stringValue, CHINESE_MACAO_SAR) == 0)
                {
                        return EnumLanguage.CHINESE_MACAO_SAR;
                }
                // CHINESE_SINGAPORE
                if (String.Compare(stringValue, CHINESE_SINGAPORE) == 0)
                {
                        // CHINESE_SINGAPORE gets its text from Lang_Chinese_Singapore, a key with
                        // an underscore unlike its neighbours. The branch depends only on the
                        // field, so renaming the key means changing just the initializer.
                        return EnumLanguage.CHINESE_SINGAPORE;
                }
                // CROATIAN_CROATIA
                if (String.Compare(stringValue, CROATIAN_CROATIA) == 0)
                {
                        return EnumLanguage.CROATIAN_CROATIA;
                }
                // CROATIAN_BOSNIA_AND_HERZEGOVINA_LATIN
                if (String.Compare(stringValue, CROATIAN_BOSNIA_AND_HERZEGOVINA_LATIN) == 0)
                {
                        // CROATIAN_BOSNIA_AND_HERZEGOVINA_LATIN is tested after the Bosnian entry
                        // with the same region and script. If the two texts were equal, this
                        // member could not be reached from a string.
                        return EnumLanguage.CROATIAN_BOSNIA_AND_HERZEGOVINA_LATIN;
                }
                // CZECH_CZECH_REPUBLIC
                if (String.Compare(stringValue, CZECH_CZECH_REPUBLIC) == 0)
                {
                        return EnumLanguage.CZECH_CZECH_REPUBLIC;
                }
                // DANISH_DENMARK
                if (String.Compare(stringValue, DANISH_DENMARK) == 0)
                {
                        return EnumLanguage.DANISH_DENMARK;
                }
                // DUTCH_NETHERLANDS
                if (String.Compare(stringValue, DUTCH_NETHERLANDS) == 0)
                {
                        return EnumLanguage.DUTCH_NETHERLANDS;
                }
                // DUTCH_BELGIUM
                if (String.Compare(stringValue, DUTCH_BELGIUM) == 0)
                {
                        return EnumLanguage.DUTCH_BELGIUM;
                }
                // ENGLISH_UNITED_STATES
                if (String.Compare(stringValue, ENGLISH_UNITED_STATES) == 0)
                {
                        // No entry acts as a fallback. A string that matches nothing is rejected
                        // rather than mapped to ENGLISH_UNITED_STATES or any other default, so a
                        // misspelled text stops the conversion with ArgumentException.
                        return EnumLanguage.ENGLISH_UNITED_STATES;
                }
                // ENGLISH_UNITED_KINGDOM
                if (String.Compare(stringValue, ENGLISH_UNITED_KINGDOM) == 0)
                {
                        return EnumLanguage.ENGLISH_UNITED_KINGDOM;
                }
                // ENGLISH_AUSTRALIA
                if (String.Compare(stringValue, ENGLISH_AUSTRALIA) == 0)
                {
                        return EnumLanguage.ENGLISH_AUSTRALIA;
                }
                // ENGLISH_CANADA
                if (String.Compare(stringValue, ENGLISH_CANADA) == 0)
                {
                        return EnumLanguage.ENGLISH_CANADA;
                }
                // ENGLISH_NEW_ZEALAND
                if (String.Compare(stringValue, ENGLISH_NEW_ZEALAND) == 0)
                {
                        return EnumLanguage.ENGLISH_NEW_ZEALAND;
                }
                // ENGLISH_IRELAND
                if (String.Compare(stringValue, ENGLISH_IRELAND) == 0)
                {
                        return EnumLanguage.ENGLISH_IRELAND;
                }
                // ENGLISH_SOUTH_AFRICA
                if (String.Compare(stringValue, ENGLISH_SOUTH_AFRICA) == 0)
                {
                        return EnumLanguage.ENGLISH_SOUTH_AFRICA;
                }
                // ENGLISH_JAMAICA
                if (String.Compare(stringValue, ENGLISH_JAMAICA) == 0)
                {
                        return EnumLanguage.ENGLISH_JAMAICA;
                }
                // ENGLISH_CARIBBEAN
                if (String.Compare(stringValue, ENGLISH_CARIBBEAN) == 0)
                {
                        // ENGLISH_CARIBBEAN names a region rather than a country, but it is
                        // handled like every other entry: an exact match against its own text and
                        // nothing more.
                        return EnumLanguage.ENGLISH_CARIBBEAN;
                }
                // ENGLISH_BELIZE
                if (String.Compare(stringValue, ENGLISH_BELIZE) == 0)
                {
                        return EnumLanguage.ENGLISH_BELIZE;
                }
                // ENGLISH_TRINIDAD
                if (String.Compare(stringValue, ENGLISH_TRINIDAD) == 0)
                {
                        return EnumLanguage.ENGLISH_TRINIDAD;
                }
                // ENGLISH_ZIMBABWE
                if (String.Compare(stringValue, ENGLISH_ZIMBABWE) == 0)
                {
                        return EnumLanguage.ENGLISH_ZIMBABWE;
                }
                // ENGLISH_PHILIPPINES
                if (String.Compare(stringValue, ENGLISH_PHILIPPINES) == 0)
                {
                        return EnumLanguage.ENGLISH_PHILIPPINES;
                }
                // ESTONIAN_ESTONIA
                if (String.Compare(stringValue, ESTONIAN_ESTONIA) == 0)
                {
                        return EnumLanguage.ESTONIAN_ESTONIA;
                }
                // FINNISH_FI
                if (String.Compare(stringValue, FINNISH_FI) == 0)
                {
                        // FINNISH_FI reads Lang_Finnish, another key with no region part. The only
                        // requirement here is that its text differs from every text tested
                        // earlier.
                        return EnumLanguage.FINNISH_FI;
                }
                // FRENCH_FRANCE
                if (String.Compare(stringValue, FRENCH_FRANCE) == 0)
                {
                        // The French block follows the same pattern, one test per region. Each is
                        // a full-string comparison, so a text that is a prefix of another never
                        // matches it; for example, a shorter France text does not accept a longer
                        // Belgium text.
                        return EnumLanguage.FRENCH_FRANCE;
                }
                // FRENCH_BELGIUM
                if (String.Compare(stringValue, FRENCH_BELGIUM) == 0)
                {
                        return EnumLanguage.FRENCH_BELGIUM;
                }
                // FRENCH_CANADA
                if (String.Compare(stringValue, FRENCH_CANADA) == 0)
                {
                        return EnumLanguage.FRENCH_CANADA;
                }
                // FRENCH_SWITZERLAND
                if (String.Compare(stringValue, FRENCH_SWITZERLAND) == 0)
                {
                        return EnumLanguage.FRENCH_SWITZERLAND;
                }
                // FRENCH_LUXEMBOURG
                if (String.Compare(stringValue, FRENCH_LUXEMBOURG) == 0)
                {
                        return EnumLanguage.FRENCH_LUXEMBOURG;
                }
                // FRENCH_MONACO
                if (String.Compare(stringValue, FRENCH_MONACO) == 0)
                {
                        return EnumLanguage.FRENCH_MONACO;
                }
                // GALICIAN_GALICIA
                if (String.Compare(stringValue, GALICIAN_GALICIA) == 0)
                {
                        return EnumLanguage.GALICIAN_GALICIA;
                }
                // GERMAN_GERMANY
                if (String.Compare(stringValue, GERMAN_GERMANY) == 0)
                {
                        // GERMAN_GERMANY starts the German block. Every return here leaves the
                        // method at once, so later fields are not compared for a string that has
                        // already matched.
                        return EnumLanguage.GERMAN_GERMANY;
                }
                // GERMAN_SWITZERLAND
                if (String.Compare(stringValue, GERMAN_SWITZERLAND) == 0)
                {
                        return EnumLanguage.GERMAN_SWITZERLAND;
                }
                // GERMAN_AUSTRIA
                if (String.Compare(stringValue, GERMAN_AUSTRIA) == 0)
                {
                        return EnumLanguage.GERMAN_AUSTRIA;
                }
                // GERMAN_LUXEMBOURG
                if (String.Compare(stringValue, GERMAN_LUXEMBOURG) == 0)
                {
                        return EnumLanguage.GERMAN_LUXEMBOURG;
                }
                // GERMAN_LIECHTENSTEIN
                if (String.Compare(stringValue, GERMAN_LIECHTENSTEIN) == 0)
                {
                        return EnumLanguage.GERMAN_LIECHTENSTEIN;
                }
                // GREEK_GR
                if (String.Compare(stringValue, GREEK_GR) == 0)
                {
                        // GREEK_GR is compared with the text from Lang_Greek. As with the other
                        // keys without a region part, the member name suggests a region that the
                        // key does not contain.
                        return EnumLanguage.GREEK_GR;
                }
                // HUNGARIAN_HUNGARY
                if (String.Compare(stringValue, HUNGARIAN_HUNGARY) == 0)
                {
                        return EnumLanguage.HUNGARIAN_HUNGARY;
                }
                // ICELANDIC_ICELAND
                if (String.Compare(stringValue, ICELANDIC_ICELAND) == 0)
                {
                        return EnumLanguage.ICELANDIC_ICELAND;
                }
                // INDONESIAN_INDONESIA
                if (String.Compare(stringValue, INDONESIAN_INDONESIA) == 0)
                {
                        return EnumLanguage.INDONESIAN_INDONESIA;
                }
                // ITALIAN_ITALY
                if (String.Compare(stringValue, ITALIAN_ITALY) == 0)
                {
                        return EnumLanguage.ITALIAN_ITALY;
                }
                // ITALIAN_SWITZERLAND
                if (String.Compare(stringValue, ITALIAN_SWITZERLAND) == 0)
                {
                        return EnumLanguage.ITALIAN_SWITZERLAND;
                }
                // JAPANESE_JAPAN
                if (String.Compare(stringValue, JAPANESE_JAPAN) == 0)
                {
                        return EnumLanguage.JAPANESE_JAPAN;
                }
                // KAZAKH_KAZAKHSTAN
                if (String.Compare(stringValue, KAZAKH_KAZAKHSTAN) == 0)
                {
                        // KAZAKH_KAZAKHSTAN and the entries after it keep the same order as the
                        // field declarations. The order only matters if two texts are equal, so
                        // the declarations alone show which member would win.
                        return EnumLanguage.KAZAKH_KAZAKHSTAN;
                }
                // KOREAN_KOREA
                if (String.Compare(stringValue, KOREAN_KOREA) == 0)
                {
                        return EnumLanguage.KOREAN_KOREA;
                }
                // KYRGYZ_KYRGYZSTAN
                if (String.Compare(stringValue, KYRGYZ_KYRGYZSTAN) == 0)
                {
                        return EnumLanguage.KYRGYZ_KYRGYZSTAN;
                }
                // LATVIAN_LATVIA
                if (String.Compare(stringValue, LATVIAN_LATVIA) == 0)
                {
                        return EnumLanguage.LATVIAN_LATVIA;
                }
                // LITHUANIAN_LITHUANIA
                if (String.Compare(stringValue, LITHUANIAN_LITHUANIA) == 0)
                {
                        return EnumLanguage.LITHUANIAN_LITHUANIA;
                }
                // MACEDONIAN_FYROM
                if (String.Compare(stringValue, MACEDONIAN_FYROM) == 0)
                {
                        // MACEDONIAN_FYROM reads Lang_MacedonianFYROM. The member, field and key
                        // names line up here, and the branch is otherwise like every other.
                        return EnumLanguage.MACEDONIAN_FYROM;
                }
                // MALAY_MALAYSIA
                if (String.Compare(stringValue, MALAY_MALAYSIA) == 0)
                {
                        return EnumLanguage.MALAY_MALAYSIA;
                }
                // MALAY_BRUNEI_DARUSSALAM
                if (String.Compare(stringValue, MALAY_BRUNEI_DARUSSALAM) == 0)
                {
                        return EnumLanguage.MALAY_BRUNEI_DARUSSALAM;
                }
                // MALTESE_MALTA
                if (String.Compare(stringValue, MALTESE_MALTA) == 0)
                {
                        return EnumLanguage.MALTESE_MALTA;
                }
                // MONGOLIAN_MONGOLIA
                if (String.Compare(stringValue, MONGOLIAN_MONGOLIA) == 0)
                {
                        return EnumLanguage.MONGOLIAN_MONGOLIA;
                }
                // NORWEGIAN_BOKMAL
                if (String.Compare(stringValue, NORWEGIAN_BOKMAL) == 0)
                {
                        // NORWEGIAN_BOKMAL and NORWEGIAN_NYNORSK differ only by their texts, from
                        // Lang_NorwegianBokmal and Lang_NorwegianNynorsk. Each is tested on its
                        // own, and neither acts as a default for the other.
                        return EnumLanguage.NORWEGIAN_BOKMAL;
                }
                // NORWEGIAN_NYNORSK
                if (String.Compare(stringValue, NORWEGIAN_NYNORSK) == 0)
                {
                        return EnumLanguage.NORWEGIAN_NYNORSK;
                }
                // POLISH_POLAND
                if (String.Compare(stringValue, POLISH_POLAND) == 0)
                {
                        return EnumLanguage.POLISH_POLAND;
                }
                // PORTUGUESE_BRAZIL
                if (String.Compare(stringValue, PORTUGUESE_BRAZIL) == 0)
                {
                        return EnumLanguage.PORTUGUESE_BRAZIL;
                }
                // PORTUGUESE_PORTUGAL
                if (String.Compare(stringValue, PORTUGUESE_PORTUGAL) == 0)
                {
                        return EnumLanguage.PORTUGUESE_PORTUGAL;
                }
                // ROMANIAN_ROMANIA
                if (String.Compare(stringValue, ROMANIAN_ROMANIA) == 0)
                {
                        return EnumLanguage.ROMANIAN_ROMANIA;
                }
                // RUSSIAN_RUSSIA
                if (String.Compare(stringValue, RUSSIAN_RUSSIA) == 0)
                {
                        return EnumLanguage.RUSSIAN_RUSSIA;
                }
                // SERBIAN_SERBIA_AND_MONTENEGRO_CYRILLIC
                if (String.Compare(stringValue, SERBIAN_SERBIA_AND_MONTENEGRO_CYRILLIC) == 0)
                {
                        // Four Serbian members follow, covering two regions and two scripts. Both
                        // region and script are carried only by the resource text, so all four
                        // texts must be distinct for each member to be reachable from a string.
                        return EnumLanguage.SERBIAN_SERBIA_AND_MONTENEGRO_CYRILLIC;
                }
                // SERBIAN_BOSNIA_AND_HERZEGOVINA_CYRILLIC
                if (String.Compare(stringValue, SERBIAN_BOSNIA_AND_HERZEGOVINA_CYRILLIC) == 0)
                {
                        return EnumLanguage.SERBIAN_BOSNIA_AND_HERZEGOVINA_CYRILLIC;
                }
                // SERBIAN_SERBIA_AND_MONTENEGRO_LATIN
                if (String.Compare(stringValue, SERBIAN_SERBIA_AND_MONTENEGRO_LATIN) == 0)
                {
                        return EnumLanguage.SERBIAN_SERBIA_AND_MONTENEGRO_LATIN;
                }
                // SERBIAN_BOSNIA_AND_HERZEGOVINA_LATIN
                if (String.Compare(stringValue, SERBIAN_BOSNIA_AND_HERZEGOVINA_LATIN) == 0)
                {
                        // SERBIAN_BOSNIA_AND_HERZEGOVINA_LATIN is the last of the three
                        // Bosnia-and-Herzegovina Latin entries. It is reached only after both the
                        // Bosnian and Croatian texts have failed to match.
                        return EnumLanguage.SERBIAN_BOSNIA_AND_HERZEGOVINA_LATIN;
                }
                // SLOVAK_SLOVAKIA
                if (String.Compare(stringValue, SLOVAK_SLOVAKIA) == 0)
                {
                        return EnumLanguage.SLOVAK_SLOVAKIA;
                }
                // SLOVENIAN_SLOVENIA
                if (String.Compare(stringValue, SLOVENIAN_SLOVENIA) == 0)
                {
                        return EnumLanguage.SLOVENIAN_SLOVENIA;
                }
                // SPANISH_TRADITIONAL_SORT
                if (String.Compare(stringValue, SPANISH_TRADITIONAL_SORT) == 0)
                {
                        // SPANISH_TRADITIONAL_SORT matches the text from
                        // Lang_SpanishTraditionalSort. It is tested before
                        // SPANISH_INTERNATIONAL_SORT, so the traditional member would win if the
                        // two texts were ever equal.
                        return EnumLanguage.SPANISH_TRADITIONAL_SORT;
                }
                // SPANISH_INTERNATIONAL_SORT
                if (String.Compare(stringValue, SPANISH_INTERNATIONAL_SORT) == 0)
                {
                        // SPANISH_INTERNATIONAL_SORT is compared with the text from
                        // Lang_SpanishSpain, so the string that converts to this member is the
                        // Spain text. ConvertTo returns that same text for it.
                        return EnumLanguage.SPANISH_INTERNATIONAL_SORT;
                }
                // SPANISH_MEXICO
                if (String.Compare(stringValue, SPANISH_MEXICO) == 0)
                {
                        // The Latin American Spanish entries follow the two Spain-based ones. Each
                        // returns its own member, and none falls back to
                        // SPANISH_INTERNATIONAL_SORT when only the region part of the input
                        // differs.
                        return EnumLanguage.SPANISH_MEXICO;
                }
                // SPANISH_GUATEMALA
                if (String.Compare(stringValue, SPANISH_GUATEMALA) == 0)
                {
                        return EnumLanguage.SPANISH_GUATEMALA;
                }
                // SPANISH_COSTA_RICA
                if (String.Compare(stringValue, SPANISH_COSTA_RICA) == 0)
                {
                        return EnumLanguage.SPANISH_COSTA_RICA;
                }
                // SPANISH_PANAMA
                if (String.Compare(stringValue, SPANISH_PANAMA) == 0)
                {
                        return EnumLanguage.SPANISH_PANAMA;
                }
                // SPANISH_DOMINICAN_REPUBLIC
                if (String.Compare(stringValue, SPANISH_DOMINICAN_REPUBLIC) == 0)
                {
                        return EnumLanguage.SPANISH_DOMINICAN_REPUBLIC;
                }
                // SPANISH_VENEZUELA
                if (String.Compare(stringValue, SPANISH_VENEZUELA) == 0)
                {
                        return EnumLanguage.SPANISH_VENEZUELA;
                }
                // SPANISH_COLOMBIA
                if (String.Compare(stringValue, SPANISH_COLOMBIA) == 0)
                {
                        return EnumLanguage.SPANISH_COLOMBIA;
                }
                // SPANISH_PERU
                if (String.Compare(stringValue, SPANISH_PERU) == 0)
                {
                        return EnumLanguage.SPANISH_PERU;
                }
                // SPANISH_ARGENTINA
                if (String.Compare(stringValue, SPANISH_ARGENTINA) == 0)
                {
                        return EnumLanguage.SPANISH_ARGENTINA;
                }
                // SPANISH_ECUADOR
                if (String.Compare(stringValue, SPANISH_ECUADOR) == 0)
                {
                        return EnumLanguage.SPANISH_ECUADOR;
                }
                // SPANISH_CHILE
                if (String.Compare(stringValue, SPANISH_CHILE) == 0)
                {
                        return EnumLanguage.SPANISH_CHILE;
                }
                // SPANISH_URUGUAY
                if (String.Compare(stringValue, SPANISH_URUGUAY) == 0)
                {
                        return EnumLanguage.SPANISH_URUGUAY;
                }
                // SPANISH_PARAGUAY
                if (String.Compare(stringValue, SPANISH_PARAGUAY) == 0)
                {
                        return EnumLanguage.SPANISH_PARAGUAY;
                }
                // SPANISH_BOLIVIA
                if (String.Compare(stringValue, SPANISH_BOLIVIA) == 0)
                {
                        return EnumLanguage.SPANISH_BOLIVIA;
                }
                // SPANISH_EL_SALVADOR
                if (String.Compare(stringValue, SPANISH_EL_SALVADOR) == 0)
                {
                        return EnumLanguage.SPANISH_EL_SALVADOR;
                }
                // SPANISH_HONDURAS
                if (String.Compare(stringValue, SPANISH_HONDURAS) == 0)
                {
                        return EnumLanguage.SPANISH_HONDURAS;
                }
                // SPANISH_NICARAGUA
                if (String.Compare(stringValue, SPANISH_NICARAGUA) == 0)
                {
                        return EnumLanguage.SPANISH_NICARAGUA;
                }
                // SPANISH_PUERTO_RICO
                if (String.Compare(stringValue, SPANISH_PUERTO_RICO) == 0)
                {
                        // SPANISH_PUERTO_RICO closes the Spanish block. Like its neighbours, it
                        // uses the current culture's comparison rules, not the culture passed to
                        // ConvertFrom, so results can vary with the thread culture at call time.
                        return EnumLanguage.SPANISH_PUERTO_RICO;
                }
                // SWAHILI_KENYA
                if (String.Compare(stringValue, SWAHILI_KENYA) == 0)
                {
                        return EnumLanguage.SWAHILI_KENYA;
                }
                // SWEDISH_SWEDEN
                if (String.Compare(stringValue, SWEDISH_SWEDEN) == 0)
                {
                        return EnumLanguage.SWEDISH_SWEDEN;
                }
                // SWEDISH_FINLAND
                if (String.Compare(stringValue, SWEDISH_FINLAND) == 0)
                {
                        return EnumLanguage.SWEDISH_FINLAND;
                }
                // TATAR_RUSSIA
                if (String.Compare(stringValue, TATAR_RUSSIA) == 0)
                {
                        // TATAR_RUSSIA and RUSSIAN_RUSSIA share a region but are separate members
                        // with separate texts. A match on one never yields the other.
                        return EnumLanguage.TATAR_RUSSIA;
                }
                // TURKISH_TURKEY
                if (String.Compare(stringValue, TURKISH_TURKEY) == 0)
                {
                        return EnumLanguage.TURKISH_TURKEY;
                }
                // UKRAINIAN_UKRAINE
                if (String.Compare(stringValue, UKRAINIAN_UKRAINE) == 0)
                {
                        return EnumLanguage.UKRAINIAN_UKRAINE;
                }
                // UZBEK_UZBEKISTAN_LATIN
                if (String.Compare(stringValue, UZBEK_UZBEKISTAN_LATIN) == 0)
                {
                        // UZBEK_UZBEKISTAN_LATIN comes before UZBEK_UZBEKISTAN_CYRILLIC, so, as
                        // with the Azeri pair, the Latin member would win if the two texts
                        // matched.
                        return EnumLanguage.UZBEK_UZBEKISTAN_LATIN;
                }
                // UZBEK_UZBEKISTAN_CYRILLIC
                if (String.Compare(stringValue, UZBEK_UZBEKISTAN_CYRILLIC) == 0)
                {
                        // This is the last test, so the UZBEK_UZBEKISTAN_CYRILLIC text is matched
                        // only after every earlier comparison has failed. Each conversion costs up
                        // to one culture-aware comparison per listed member. When this test also
                        // fails, the method throws with the trimmed input in the message.
                        return EnumLanguage.UZBEK_UZBEKISTAN_CYRILLIC;
                }

                // Exception
                throw new ArgumentException(String.Format("Invalid EnumLanguage value: {0}", stringValue));
			}
			// Reached only for null or non-string input, because the string branch above always
			// returns or throws. A string never reaches the base converter, so an enum member name
			// such as ENGLISH_UNITED_STATES typed as text is rejected unless a resource text
			// happens to equal it.
			return base.ConvertFrom(context, culture, value);
		}

		// ------------------------------------------------------------
		// Method: ConvertTo
		// ------------------------------------------------------------

		public override object ConvertTo(ITypeDescriptorContext context, 
			System.Globalization.CultureInfo culture, 
			object value, Type destinationType) {
			// Only a request for a string with a non-null value is handled here; other destination
			// types and null values go to EnumConverter.ConvertTo. The culture argument is not
			// used. Each test unboxes value to EnumLanguage, so a value that is not a boxed
			// EnumLanguage, such as a string, throws InvalidCastException at the first test
			// instead of reaching the ArgumentException at the end.
			if ((destinationType == typeof(string)) && (value != null))
			{
				// AFRIKAANS_SOUTH_AFRICA
				if ((EnumLanguage)value == EnumLanguage.AFRIKAANS_SOUTH_AFRICA)
				{
					// Returns the field text loaded at construction, the same string ConvertFrom
					// compares against. So ConvertFrom gives back the original member for this
					// text as long as it is non-blank, unchanged by trimming, and different from
					// every text tested before it.
					return AFRIKAANS_SOUTH_AFRICA;
				}
				// ALBANIAN_ALBANIA
				if ((EnumLanguage)value == EnumLanguage.ALBANIAN_ALBANIA)
				{
					// Each test is an equality check on the unboxed enum, so each listed member
					// gets exactly one text. The order matters here only if two listed members
					// share one numeric value; in that case the text of the earlier member is
					// returned for both.
					return ALBANIAN_ALBANIA;
				}
				// ARABIC_SAUDI_ARABIA
				if ((EnumLanguage)value == EnumLanguage.ARABIC_SAUDI_ARABIA)
				{
					// The Arabic tests mirror the ConvertFrom block. Here the region is chosen by
					// the enum value itself, and the text only follows from it, so equal resource
					// texts would still give each Arabic member a result.
					return ARABIC_SAUDI_ARABIA;
				}
				// ARABIC_IRAQ
				if ((EnumLanguage)value == EnumLanguage.ARABIC_IRAQ)
				{
					return ARABIC_IRAQ;
				}
				// ARABIC_EGYPT
				if ((EnumLanguage)value == EnumLanguage.ARABIC_EGYPT)
				{
					return ARABIC_EGYPT;
				}
				// ARABIC_LIBYA
				if ((EnumLanguage)value == EnumLanguage.ARABIC_LIBYA)
				{
					return ARABIC_LIBYA;
				}
				// ARABIC_ALGERIA
				if ((EnumLanguage)value == EnumLanguage.ARABIC_ALGERIA)
				{
					return ARABIC_ALGERIA;
				}
				// ARABIC_MOROCCO
				if ((EnumLanguage)value == EnumLanguage.ARABIC_MOROCCO)
				{
					return ARABIC_MOROCCO;
				}
				// ARABIC_TUNISIA
				if ((EnumLanguage)value == EnumLanguage.ARABIC_TUNISIA)
				{
					return ARABIC_TUNISIA;
				}
				// ARABIC_OMAN
				if ((EnumLanguage)value == EnumLanguage.ARABIC_OMAN)
				{
					return ARABIC_OMAN;
				}
				// ARABIC_YEMEN
				if ((EnumLanguage)value == EnumLanguage.ARABIC_YEMEN)
				{
					return ARABIC_YEMEN;
				}
				// ARABIC_SYRIA
				if ((EnumLanguage)value == EnumLanguage.ARABIC_SYRIA)
				{
					return ARABIC_SYRIA;
				}
				// ARABIC_JORDAN
				if ((EnumLanguage)value == EnumLanguage.ARABIC_JORDAN)
				{
					return ARABIC_JORDAN;
				}
				// ARABIC_LEBANON
				if ((EnumLanguage)value == EnumLanguage.ARABIC_LEBANON)
				{
					return ARABIC_LEBANON;
				}
				// ARABIC_KUWAIT
				if ((EnumLanguage)value == EnumLanguage.ARABIC_KUWAIT)
				{
					return ARABIC_KUWAIT;
				}
				// ARABIC_UAE
				if ((EnumLanguage)value == EnumLanguage.ARABIC_UAE)
				{
					return ARABIC_UAE;
				}
				// ARABIC_BAHRAIN
				if ((EnumLanguage)value == EnumLanguage.ARABIC_BAHRAIN)
				{
					return ARABIC_BAHRAIN;
				}
				// ARABIC_QATAR
				if ((EnumLanguage)value == EnumLanguage.ARABIC_QATAR)
				{
					return ARABIC_QATAR;
				}
				// AZERI_LATIN
				if ((EnumLanguage)value == EnumLanguage.AZERI_LATIN)
				{
					// AZERI_LATIN returns the Lang_AzeriLatin text. If it equalled the Cyrillic
					// text, this direction would still work, but ConvertFrom would turn that text
					// back into AZERI_LATIN for both members.
					return AZERI_LATIN;
				}
				// AZERI_CYRILLIC
				if ((EnumLanguage)value == EnumLanguage.AZERI_CYRILLIC)
				{
					return AZERI_CYRILLIC;
				}
				// BASQUE_ES
				if ((EnumLanguage)value == EnumLanguage.BASQUE_ES)
				{
					// BASQUE_ES returns the text from Lang_Basque. The string shown for a value
					// comes only from the field initializer, whatever the member name suggests.
					return BASQUE_ES;
				}
				// BELARUSIAN_BELARUS
				if ((EnumLanguage)value == EnumLanguage.BELARUSIAN_BELARUS)
				{
					return BELARUSIAN_BELARUS;
				}
				// BOSNIAN_BOSNIA_AND_HERZEGOVINA_LATIN
				if ((EnumLanguage)value == EnumLanguage.BOSNIAN_BOSNIA_AND_HERZEGOVINA_LATIN)
				{
					return BOSNIAN_BOSNIA_AND_HERZEGOVINA_LATIN;
				}
				// BULGARIAN_BULGARIA
				if ((EnumLanguage)value == EnumLanguage.BULGARIAN_BULGARIA)
				{
					return BULGARIAN_BULGARIA;
				}
				// CATALAN_ES
				if ((EnumLanguage)value == EnumLanguage.CATALAN_ES)
				{
					return CATALAN_ES;
				}
				// CHINESE_TAIWAN
				if ((EnumLanguage)value == EnumLanguage.CHINESE_TAIWAN)
				{
					return CHINESE_TAIWAN;
				}
				// CHINESE_CHINA
				if ((EnumLanguage)value == EnumLanguage.CHINESE_CHINA)
				{
					// CHINESE_CHINA returns the Lang_ChinesePRC text. This is the string
					// ConvertFrom must receive to produce CHINESE_CHINA again.
					return CHINESE_CHINA;
				}
				// CHINESE_HONG_KONG_SAR_PRC
				if ((EnumLanguage)value == EnumLanguage.CHINESE_HONG_KONG_SAR_PRC)
				{
					return CHINESE_HONG_KONG_SAR_PRC;
				}
				// CHINESE_MACAO_SAR
				if ((EnumLanguage)value == EnumLanguage.CHINESE_MACAO_SAR)
				{
					return CHINESE_MACAO_SAR;
				}
				// CHINESE_SINGAPORE
				if ((EnumLanguage)value == EnumLanguage.CHINESE_SINGAPORE)
				{
					return CHINESE_SINGAPORE;
				}
				// CROATIAN_CROATIA
				if ((EnumLanguage)value == EnumLanguage.CROATIAN_CROATIA)
				{
					return CROATIAN_CROATIA;
				}
				// CROATIAN_BOSNIA_AND_HERZEGOVINA_LATIN
				if ((EnumLanguage)value == EnumLanguage.CROATIAN_BOSNIA_AND_HERZEGOVINA_LATIN)
				{
					return CROATIAN_BOSNIA_AND_HERZEGOVINA_LATIN;
				}
				// CZECH_CZECH_REPUBLIC
				if ((EnumLanguage)value == EnumLanguage.CZECH_CZECH_REPUBLIC)
				{
					return CZECH_CZECH_REPUBLIC;
				}
				// DANISH_DENMARK
				if ((EnumLanguage)value == EnumLanguage.DANISH_DENMARK)
				{
					return DANISH_DENMARK;
				}
				// DUTCH_NETHERLANDS
				if ((EnumLanguage)value == EnumLanguage.DUTCH_NETHERLANDS)
				{
					return DUTCH_NETHERLANDS;
				}
				// DUTCH_BELGIUM
				if ((EnumLanguage)value == EnumLanguage.DUTCH_BELGIUM)
				{
					return DUTCH_BELGIUM;
				}
				// ENGLISH_UNITED_STATES
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_UNITED_STATES)
				{
					// ENGLISH_UNITED_STATES is not treated as a default here either. An enum value
					// with no matching test produces no text and ends in ArgumentException.
					return ENGLISH_UNITED_STATES;
				}
				// ENGLISH_UNITED_KINGDOM
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_UNITED_KINGDOM)
				{
					return ENGLISH_UNITED_KINGDOM;
				}
				// ENGLISH_AUSTRALIA
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_AUSTRALIA)
				{
					return ENGLISH_AUSTRALIA;
				}
				// ENGLISH_CANADA
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_CANADA)
				{
					return ENGLISH_CANADA;
				}
				// ENGLISH_NEW_ZEALAND
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_NEW_ZEALAND)
				{
					return ENGLISH_NEW_ZEALAND;
				}
				// ENGLISH_IRELAND
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_IRELAND)
				{
					return ENGLISH_IRELAND;
				}
				// ENGLISH_SOUTH_AFRICA
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_SOUTH_AFRICA)
				{
					return ENGLISH_SOUTH_AFRICA;
				}
				// ENGLISH_JAMAICA
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_JAMAICA)
				{
					return ENGLISH_JAMAICA;
				}
				// ENGLISH_CARIBBEAN
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_CARIBBEAN)
				{
					return ENGLISH_CARIBBEAN;
				}
				// ENGLISH_BELIZE
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_BELIZE)
				{
					return ENGLISH_BELIZE;
				}
				// ENGLISH_TRINIDAD
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_TRINIDAD)
				{
					return ENGLISH_TRINIDAD;
				}
				// ENGLISH_ZIMBABWE
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_ZIMBABWE)
				{
					return ENGLISH_ZIMBABWE;
				}
				// ENGLISH_PHILIPPINES
				if ((EnumLanguage)value == EnumLanguage.ENGLISH_PHILIPPINES)
				{
					return ENGLISH_PHILIPPINES;
				}
				// ESTONIAN_ESTONIA
				if ((EnumLanguage)value == EnumLanguage.ESTONIAN_ESTONIA)
				{
					return ESTONIAN_ESTONIA;
				}
				// FINNISH_FI
				if ((EnumLanguage)value == EnumLanguage.FINNISH_FI)
				{
					// FINNISH_FI returns the Lang_Finnish text unchanged. No trimming or
					// formatting is applied on this side, so any surrounding whitespace in the
					// resource would appear in the result.
					return FINNISH_FI;
				}
				// FRENCH_FRANCE
				if ((EnumLanguage)value == EnumLanguage.FRENCH_FRANCE)
				{
					return FRENCH_FRANCE;
				}
				// FRENCH_BELGIUM
				if ((EnumLanguage)value == EnumLanguage.FRENCH_BELGIUM)
				{
					return FRENCH_BELGIUM;
				}
				// FRENCH_CANADA
				if ((EnumLanguage)value == EnumLanguage.FRENCH_CANADA)
				{
					return FRENCH_CANADA;
				}
				// FRENCH_SWITZERLAND
				if ((EnumLanguage)value == EnumLanguage.FRENCH_SWITZERLAND)
				{
					return FRENCH_SWITZERLAND;
				}
				// FRENCH_LUXEMBOURG
				if ((EnumLanguage)value == EnumLanguage.FRENCH_LUXEMBOURG)
				{
					return FRENCH_LUXEMBOURG;
				}
				// FRENCH_MONACO
				if ((EnumLanguage)value == EnumLanguage.FRENCH_MONACO)
				{
					return FRENCH_MONACO;
				}
				// GALICIAN_GALICIA
				if ((EnumLanguage)value == EnumLanguage.GALICIAN_GALICIA)
				{
					return GALICIAN_GALICIA;
				}
				// GERMAN_GERMANY
				if ((EnumLanguage)value == EnumLanguage.GERMAN_GERMANY)
				{
					return GERMAN_GERMANY;
				}
				// GERMAN_SWITZERLAND
				if ((EnumLanguage)value == EnumLanguage.GERMAN_SWITZERLAND)
				{
					return GERMAN_SWITZERLAND;
				}
				// GERMAN_AUSTRIA
				if ((EnumLanguage)value == EnumLanguage.GERMAN_AUSTRIA)
				{
					return GERMAN_AUSTRIA;
				}
				// GERMAN_LUXEMBOURG
				if ((EnumLanguage)value == EnumLanguage.GERMAN_LUXEMBOURG)
				{
					return GERMAN_LUXEMBOURG;
				}
				// GERMAN_LIECHTENSTEIN
				if ((EnumLanguage)value == EnumLanguage.GERMAN_LIECHTENSTEIN)
				{
					return GERMAN_LIECHTENSTEIN;
				}
				// GREEK_GR
				if ((EnumLanguage)value == EnumLanguage.GREEK_GR)
				{
					// GREEK_GR returns the Lang_Greek text. Every branch returns the stored
					// reference directly, so callers see exactly what was loaded when this
					// converter instance was created.
					return GREEK_GR;
				}
				// HUNGARIAN_HUNGARY
				if ((EnumLanguage)value == EnumLanguage.HUNGARIAN_HUNGARY)
				{
					return HUNGARIAN_HUNGARY;
				}
				// ICELANDIC_ICELAND
				if ((EnumLanguage)value == EnumLanguage.ICELANDIC_ICELAND)
				{
					return ICELANDIC_ICELAND;
				}
				// INDONESIAN_INDONESIA
				if ((EnumLanguage)value == EnumLanguage.INDONESIAN_INDONESIA)
				{
					return INDONESIAN_INDONESIA;
				}
				// ITALIAN_ITALY
				if ((EnumLanguage)value == EnumLanguage.ITALIAN_ITALY)
				{
					return ITALIAN_ITALY;
				}
				// ITALIAN_SWITZERLAND
				if ((EnumLanguage)value == EnumLanguage.ITALIAN_SWITZERLAND)
				{
					return ITALIAN_SWITZERLAND;
				}
				// JAPANESE_JAPAN
				if ((EnumLanguage)value == EnumLanguage.JAPANESE_JAPAN)
				{
					return JAPANESE_JAPAN;
				}
				// KAZAKH_KAZAKHSTAN
				if ((EnumLanguage)value == EnumLanguage.KAZAKH_KAZAKHSTAN)
				{
					return KAZAKH_KAZAKHSTAN;
				}
				// KOREAN_KOREA
				if ((EnumLanguage)value == EnumLanguage.KOREAN_KOREA)
				{
					return KOREAN_KOREA;
				}
				// KYRGYZ_KYRGYZSTAN
				if ((EnumLanguage)value == EnumLanguage.KYRGYZ_KYRGYZSTAN)
				{
					return KYRGYZ_KYRGYZSTAN;
				}
				// LATVIAN_LATVIA
				if ((EnumLanguage)value == EnumLanguage.LATVIAN_LATVIA)
				{
					return LATVIAN_LATVIA;
				}
				// LITHUANIAN_LITHUANIA
				if ((EnumLanguage)value == EnumLanguage.LITHUANIAN_LITHUANIA)
				{
					return LITHUANIAN_LITHUANIA;
				}
				// MACEDONIAN_FYROM
				if ((EnumLanguage)value == EnumLanguage.MACEDONIAN_FYROM)
				{
					// MACEDONIAN_FYROM returns the Lang_MacedonianFYROM text. The member and its
					// text keep the same pairing in both directions because both branches name the
					// same field.
					return MACEDONIAN_FYROM;
				}
				// MALAY_MALAYSIA
				if ((EnumLanguage)value == EnumLanguage.MALAY_MALAYSIA)
				{
					return MALAY_MALAYSIA;
				}
				// MALAY_BRUNEI_DARUSSALAM
				if ((EnumLanguage)value == EnumLanguage.MALAY_BRUNEI_DARUSSALAM)
				{
					return MALAY_BRUNEI_DARUSSALAM;
				}
				// MALTESE_MALTA
				if ((EnumLanguage)value == EnumLanguage.MALTESE_MALTA)
				{
					return MALTESE_MALTA;
				}
				// MONGOLIAN_MONGOLIA
				if ((EnumLanguage)value == EnumLanguage.MONGOLIAN_MONGOLIA)
				{
					return MONGOLIAN_MONGOLIA;
				}
				// NORWEGIAN_BOKMAL
				if ((EnumLanguage)value == EnumLanguage.NORWEGIAN_BOKMAL)
				{
					// NORWEGIAN_BOKMAL returns its own text and NORWEGIAN_NYNORSK returns another.
					// Changing either resource changes this output and ConvertFrom's input
					// together.
					return NORWEGIAN_BOKMAL;
				}
				// NORWEGIAN_NYNORSK
				if ((EnumLanguage)value == EnumLanguage.NORWEGIAN_NYNORSK)
				{
					return NORWEGIAN_NYNORSK;
				}
				// POLISH_POLAND
				if ((EnumLanguage)value == EnumLanguage.POLISH_POLAND)
				{
					return POLISH_POLAND;
				}
				// PORTUGUESE_BRAZIL
				if ((EnumLanguage)value == EnumLanguage.PORTUGUESE_BRAZIL)
				{
					return PORTUGUESE_BRAZIL;
				}
				// PORTUGUESE_PORTUGAL
				if ((EnumLanguage)value == EnumLanguage.PORTUGUESE_PORTUGAL)
				{
					return PORTUGUESE_PORTUGAL;
				}
				// ROMANIAN_ROMANIA
				if ((EnumLanguage)value == EnumLanguage.ROMANIAN_ROMANIA)
				{
					return ROMANIAN_ROMANIA;
				}
				// RUSSIAN_RUSSIA
				if ((EnumLanguage)value == EnumLanguage.RUSSIAN_RUSSIA)
				{
					return RUSSIAN_RUSSIA;
				}
				// SERBIAN_SERBIA_AND_MONTENEGRO_CYRILLIC
				if ((EnumLanguage)value == EnumLanguage.SERBIAN_SERBIA_AND_MONTENEGRO_CYRILLIC)
				{
					// The four Serbian members each return their own field. The Latin and Cyrillic
					// variants for a region are separate members, so script information survives a
					// round trip only through the distinct texts.
					return SERBIAN_SERBIA_AND_MONTENEGRO_CYRILLIC;
				}
				// SERBIAN_BOSNIA_AND_HERZEGOVINA_CYRILLIC
				if ((EnumLanguage)value == EnumLanguage.SERBIAN_BOSNIA_AND_HERZEGOVINA_CYRILLIC)
				{
					return SERBIAN_BOSNIA_AND_HERZEGOVINA_CYRILLIC;
				}
				// SERBIAN_SERBIA_AND_MONTENEGRO_LATIN
				if ((EnumLanguage)value == EnumLanguage.SERBIAN_SERBIA_AND_MONTENEGRO_LATIN)
				{
					return SERBIAN_SERBIA_AND_MONTENEGRO_LATIN;
				}
				// SERBIAN_BOSNIA_AND_HERZEGOVINA_LATIN
				if ((EnumLanguage)value == EnumLanguage.SERBIAN_BOSNIA_AND_HERZEGOVINA_LATIN)
				{
					return SERBIAN_BOSNIA_AND_HERZEGOVINA_LATIN;
				}
				// SLOVAK_SLOVAKIA
				if ((EnumLanguage)value == EnumLanguage.SLOVAK_SLOVAKIA)
				{
					return SLOVAK_SLOVAKIA;
				}
				// SLOVENIAN_SLOVENIA
				if ((EnumLanguage)value == EnumLanguage.SLOVENIAN_SLOVENIA)
				{
					return SLOVENIAN_SLOVENIA;
				}
				// SPANISH_TRADITIONAL_SORT
				if ((EnumLanguage)value == EnumLanguage.SPANISH_TRADITIONAL_SORT)
				{
					// SPANISH_TRADITIONAL_SORT returns the Lang_SpanishTraditionalSort text. It is
					// kept separate from the international member below, which reads a different
					// key.
					return SPANISH_TRADITIONAL_SORT;
				}
				// SPANISH_INTERNATIONAL_SORT
				if ((EnumLanguage)value == EnumLanguage.SPANISH_INTERNATIONAL_SORT)
				{
					// SPANISH_INTERNATIONAL_SORT returns the text loaded from Lang_SpanishSpain. A
					// value of this member is therefore displayed with the Spain text.
					return SPANISH_INTERNATIONAL_SORT;
				}
				// SPANISH_MEXICO
				if ((EnumLanguage)value == EnumLanguage.SPANISH_MEXICO)
				{
					return SPANISH_MEXICO;
				}
				// SPANISH_GUATEMALA
				if ((EnumLanguage)value == EnumLanguage.SPANISH_GUATEMALA)
				{
					return SPANISH_GUATEMALA;
				}
				// SPANISH_COSTA_RICA
				if ((EnumLanguage)value == EnumLanguage.SPANISH_COSTA_RICA)
				{
					return SPANISH_COSTA_RICA;
				}
				// SPANISH_PANAMA
				if ((EnumLanguage)value == EnumLanguage.SPANISH_PANAMA)
				{
					return SPANISH_PANAMA;
				}
				// SPANISH_DOMINICAN_REPUBLIC
				if ((EnumLanguage)value == EnumLanguage.SPANISH_DOMINICAN_REPUBLIC)
				{
					return SPANISH_DOMINICAN_REPUBLIC;
				}
				// SPANISH_VENEZUELA
				if ((EnumLanguage)value == EnumLanguage.SPANISH_VENEZUELA)
				{
					return SPANISH_VENEZUELA;
				}
				// SPANISH_COLOMBIA
				if ((EnumLanguage)value == EnumLanguage.SPANISH_COLOMBIA)
				{
					return SPANISH_COLOMBIA;
				}
				// SPANISH_PERU
				if ((EnumLanguage)value == EnumLanguage.SPANISH_PERU)
				{
					return SPANISH_PERU;
				}
				// SPANISH_ARGENTINA
				if ((EnumLanguage)value == EnumLanguage.SPANISH_ARGENTINA)
				{
					return SPANISH_ARGENTINA;
				}
				// SPANISH_ECUADOR
				if ((EnumLanguage)value == EnumLanguage.SPANISH_ECUADOR)
				{
					return SPANISH_ECUADOR;
				}
				// SPANISH_CHILE
				if ((EnumLanguage)value == EnumLanguage.SPANISH_CHILE)
				{
					return SPANISH_CHILE;
				}
				// SPANISH_URUGUAY
				if ((EnumLanguage)value == EnumLanguage.SPANISH_URUGUAY)
				{
					return SPANISH_URUGUAY;
				}
				// SPANISH_PARAGUAY
				if ((EnumLanguage)value == EnumLanguage.SPANISH_PARAGUAY)
				{
					return SPANISH_PARAGUAY;
				}
				// SPANISH_BOLIVIA
				if ((EnumLanguage)value == EnumLanguage.SPANISH_BOLIVIA)
				{
					return SPANISH_BOLIVIA;
				}
				// SPANISH_EL_SALVADOR
				if ((EnumLanguage)value == EnumLanguage.SPANISH_EL_SALVADOR)
				{
					return SPANISH_EL_SALVADOR;
				}
				// SPANISH_HONDURAS
				if ((EnumLanguage)value == EnumLanguage.SPANISH_HONDURAS)
				{
					return SPANISH_HONDURAS;
				}
				// SPANISH_NICARAGUA
				if ((EnumLanguage)value == EnumLanguage.SPANISH_NICARAGUA)
				{
					return SPANISH_NICARAGUA;
				}
				// SPANISH_PUERTO_RICO
				if ((EnumLanguage)value == EnumLanguage.SPANISH_PUERTO_RICO)
				{
					// SPANISH_PUERTO_RICO ends the Spanish block. Like every branch, it returns as
					// soon as the value matches, so later members are never tested for it.
					return SPANISH_PUERTO_RICO;
				}
				// SWAHILI_KENYA
				if ((EnumLanguage)value == EnumLanguage.SWAHILI_KENYA)
				{
					return SWAHILI_KENYA;
				}
				// SWEDISH_SWEDEN
				if ((EnumLanguage)value == EnumLanguage.SWEDISH_SWEDEN)
				{
					return SWEDISH_SWEDEN;
				}
				// SWEDISH_FINLAND
				if ((EnumLanguage)value == EnumLanguage.SWEDISH_FINLAND)
				{
					return SWEDISH_FINLAND;
				}
				// TATAR_RUSSIA
				if ((EnumLanguage)value == EnumLanguage.TATAR_RUSSIA)
				{
					return TATAR_RUSSIA;
				}
				// TURKISH_TURKEY
				if ((EnumLanguage)value == EnumLanguage.TURKISH_TURKEY)
				{
					return TURKISH_TURKEY;
				}
				// UKRAINIAN_UKRAINE
				if ((EnumLanguage)value == EnumLanguage.UKRAINIAN_UKRAINE)
				{
					return UKRAINIAN_UKRAINE;
				}
				// UZBEK_UZBEKISTAN_LATIN
				if ((EnumLanguage)value == EnumLanguage.UZBEK_UZBEKISTAN_LATIN)
				{
					return UZBEK_UZBEKISTAN_LATIN;
				}
				// UZBEK_UZBEKISTAN_CYRILLIC
				if ((EnumLanguage)value == EnumLanguage.UZBEK_UZBEKISTAN_CYRILLIC)
				{
					// Last test. A boxed EnumLanguage whose numeric value names none of the listed
					// members, such as one cast from an integer, falls through to the
					// ArgumentException. Its message formats value with the enum's ToString, which
					// gives the member name for a named value and the digits for an unnamed one.
					return UZBEK_UZBEKISTAN_CYRILLIC;
				}

                // Exception
				throw new ArgumentException(String.Format("Invalid EnumLanguage value: {0}", value));
		    }
			// Reached for null values and for destinations other than string. A non-null value
			// with a string destination never gets here, because the chain above either returns a
			// text or throws.
			return base.ConvertTo(context, culture, value, destinationType);
		}
    }
}
