/*
 * Builds a fixed catalogue of twelve platform descriptions once, then offers lookups over it. The
 * static constructor first fills a table of per-model feature rows. It then creates one Platform
 * per model, giving each its row, capability flags, zoom steps, initial zoom value and two images.
 * Items exposes that list, and the two FindPlatform overloads scan it in insertion order,
 * returning the first match or null. currentPlatform is a separate slot that callers set and read;
 * nothing here fills it or checks it against the list.
 */
using System.Collections.Generic;
using System.Linq;

namespace JALROTIX.CommonLibrary.Runtime.SystemInfo
{
    /// <summary>
    /// List of the available PanelView platforms
    /// </summary>
    public static class PlatformList
    {
        /// <summary>
        /// Twelve rows of thirteen strings, one row per model, where the first column holds the
        /// model code that the Platform names also use. Each row is handed to Platform by
        /// reference, so changing an element through a Platform's PlatformFeaturesArray also
        /// changes this table. Row order differs from list order: the 2711R rows are 9 to 11, and
        /// the C600 TFT and Monochrome rows are 3 and 2.
        /// </summary>
        private static string[][] _platformFeaturesArray;

        /// <summary>
        /// PlatformList is a list of Platforms that will contain all the available Panelview platforms
        /// </summary>

        private static readonly List<Platform> m_PlatformList;


        /// <summary>
        /// The current platform, set by the caller.
        /// </summary>
        private static Platform m_CurrentPlatform;
        /// <summary>
        /// Gets or sets the current platform.
        /// </summary>
        public static Platform currentPlatform
        {
            // Starts as null, and the setter accepts any Platform, including one not in Items;
            // neither accessor touches the list.
            get { return m_CurrentPlatform; }
            set { m_CurrentPlatform = value; }
        }

        /// <summary>
        /// Runs once, before the first use of any static member, so Items is fully built before any
        /// lookup. If any step here throws, the type fails to initialise, and every later access to
        /// this class throws TypeInitializationException.
        /// </summary>
        static PlatformList()
        {
            // Row indexes are hard-coded in the Add calls below, so inserting or reordering a row
            // shifts those indexes and pairs platforms with different rows.
            _platformFeaturesArray = new string[][]
            {
                new string[]{"2711C-T10C", "10", "640", "480", "0", "256", "Yes", "Yes", "Yes", "No", "No", "No", "No"},
                new string[]{"2711C-T6C", "6", "320", "240", "0", "256", "Yes", "Yes", "Yes", "No", "No", "No", "No"},
                new string[]{"2711C-T6M", "6", "320", "240", "0", "2", "Yes", "Yes", "Yes", "No", "No", "No", "No"},
                new string[]{"2711C-T6T", "6", "320", "240", "0", "256", "Yes", "Yes", "Yes", "No", "No", "No", "No"},
                new string[]{"2711C-T4T", "4", "480", "272", "4", "256", "Yes", "Yes", "Yes", "No", "No", "No", "No"},
                new string[]{"2711C-T3M", "3", "128", "64", "0", "2", "Yes", "No", "Yes", "No", "No", "No", "No"},
                new string[]{"2711C-K3M", "3", "128", "64", "10", "2", "No", "No", "Yes", "No", "No", "No", "No"},
                new string[]{"2711C-K2M", "2", "128", "32", "10", "2", "No", "No", "Yes", "No", "No", "No", "No"},
                new string[]{"2711C-F2M", "2", "128", "32", "4", "2", "No", "No", "Yes", "No", "No", "No", "No"},
                new string[]{"2711R-T10T", "10", "800", "600", "0", "65536", "Yes", "Yes", "Yes", "Yes", "Yes", "Yes", "Yes"},
                new string[]{"2711R-T7T", "7", "800", "480", "0", "65536", "Yes", "Yes", "Yes", "Yes", "Yes", "Yes", "Yes"},
                new string[]{"2711R-T4T", "4", "480", "272", "4", "65536", "Yes", "Yes", "Yes", "Yes", "Yes", "Yes", "Yes"}
            };

            // Entries with series 1 are the 2711R models and those with series 0 the 2711C models.
            // Only series 1 sets SupportsFenleRo and SupportsOrientation.
            m_PlatformList =
                new List<Platform>();
            // List position is insertion order, which FindPlatform relies on for its first match,
            // and this entry is index 0. Here the landscape and portrait names differ by the _L
            // and _P suffixes, while each 2711C entry uses its model code for both.
            m_PlatformList.Add(
                new Platform(1, PlatformTypeEnum.PVc_2711R_T10T, "2711R-T10T_L", "2711R-T10T_P", "PanelView 800 10\" TFT Color",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = true,
                                     SupportsColors = true,
                                     SupportsEthernet = true,
                                     SupportsOrientation = true,
                                     SupportsRichSymbols = true,
                                     SupportsFenleRo = true
                                 }, _platformFeaturesArray[9], new float[] {75, 100, 125, 150}, 1, PVcCommonLibraryStrRes._2711R_T10T, PVcCommonLibraryStrRes._2711R_T10T_Small_L));

            // Same capability set as the entry above, with feature row 10, the 75 to 150 zoom
            // steps and initial zoom value 1.
            m_PlatformList.Add(
                new Platform(1, PlatformTypeEnum.PVc_2711R_T7T, "2711R-T7T_L", "2711R-T7T_P", "PanelView 800 7\" TFT Color",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = true,
                                     SupportsColors = true,
                                     SupportsEthernet = true,
                                     SupportsOrientation = true,
                                     SupportsRichSymbols = true,
                                     SupportsFenleRo = true
                                 }, _platformFeaturesArray[10], new float[] {75, 100, 125, 150}, 1, PVcCommonLibraryStrRes._2711R_T7T, PVcCommonLibraryStrRes._2711R_T7T_Small_L));


            // Unlike the two larger 2711R entries, this one uses zoom steps 100 to 175 and initial
            // zoom value 0, like the C600 and C400 entries below.
            m_PlatformList.Add(
                new Platform(1, PlatformTypeEnum.PVc_2711R_T4T, "2711R-T4T_L", "2711R-T4T_P", "PanelView 800 4\" TFT Color",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = true,
                                     SupportsColors = true,
                                     SupportsEthernet = true,
                                     SupportsOrientation = true,
                                     SupportsRichSymbols = true,
                                     SupportsFenleRo = true
                                 }, _platformFeaturesArray[11], new float[] {100, 125, 150, 175}, 0, PVcCommonLibraryStrRes._2711R_T4T, PVcCommonLibraryStrRes._2711R_T4T_Small_L));

            // From here on SupportsFenleRo is left out of the initialiser, so it stays at its
            // default of false.
            m_PlatformList.Add(
                new Platform(0, PlatformTypeEnum.PVc_2711C_T10C, "2711C-T10C", "2711C-T10C", "PanelView C1000 Color",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = false,
                                     SupportsColors = true,
                                     SupportsEthernet = true,
                                     SupportsOrientation = false,
                                     SupportsRichSymbols = false
                                 }, _platformFeaturesArray[0], new float[] {75, 100, 125, 150}, 1, PVcCommonLibraryStrRes._2711C_T10C, PVcCommonLibraryStrRes._2711C_T10C_Small_L));

            // The C600 entries share the 100 to 175 zoom steps and initial zoom value 0 with the
            // 4-inch entries.
            m_PlatformList.Add(
                new Platform(0, PlatformTypeEnum.PVc_2711C_T6C, "2711C-T6C", "2711C-T6C", "PanelView C600 Color",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = false,
                                     SupportsColors = true,
                                     SupportsEthernet = true,
                                     SupportsOrientation = false,
                                     SupportsRichSymbols = false
                                 }, _platformFeaturesArray[1], new float[] {100, 125, 150, 175}, 0, PVcCommonLibraryStrRes._2711C_T6C, PVcCommonLibraryStrRes._2711C_T6C_Small_L));

            // Takes feature row 3, not 2, and passes the C600 Color large and small images, so it
            // shows the same pictures as the previous entry.
            m_PlatformList.Add(
                new Platform(0, PlatformTypeEnum.PVc_2711C_T6T, "2711C-T6T", "2711C-T6T", "PanelView C600 TFT Color",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = false,
                                     SupportsColors = true,
                                     SupportsEthernet = true,
                                     SupportsOrientation = false,
                                     SupportsRichSymbols = false
                                 }, _platformFeaturesArray[3], new float[] {100, 125, 150, 175}, 0, PVcCommonLibraryStrRes._2711C_T6C, PVcCommonLibraryStrRes._2711C_T6C_Small_L));

            // Uses feature row 2, and SupportsColors is false here. The large image is its own,
            // but the small image is the C600 Color small image.
            m_PlatformList.Add(
                new Platform(0, PlatformTypeEnum.PVc_2711C_T6M, "2711C-T6M", "2711C-T6M", "PanelView C600 Monochrome",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = false,
                                     SupportsColors = false,
                                     SupportsEthernet = true,
                                     SupportsOrientation = false,
                                     SupportsRichSymbols = false
                                 }, _platformFeaturesArray[2], new float[] {100, 125, 150, 175}, 0, PVcCommonLibraryStrRes._2711C_T6M, PVcCommonLibraryStrRes._2711C_T6C_Small_L));

            // Uses feature row 4, with the same zoom steps and initial value as the C600 entries.
            m_PlatformList.Add(
                new Platform(0, PlatformTypeEnum.PVc_2711C_T4T, "2711C-T4T", "2711C-T4T", "PanelView C400 TFT Color",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = false,
                                     SupportsColors = true,
                                     SupportsEthernet = true,
                                     SupportsOrientation = false,
                                     SupportsRichSymbols = false
                                 }, _platformFeaturesArray[4], new float[] {100, 125, 150, 175}, 0, PVcCommonLibraryStrRes._2711C_T4T, PVcCommonLibraryStrRes._2711C_T4T_Small_L));

            // From here to the end, every entry has all capability flags false, including
            // SupportsEthernet, and uses the 100, 150, 200, 300 zoom steps.
            m_PlatformList.Add(
                new Platform(0, PlatformTypeEnum.PVc_2711C_T3M, "2711C-T3M", "2711C-T3M", "PanelView C300 Touch",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = false,
                                     SupportsColors = false,
                                     SupportsEthernet = false,
                                     SupportsOrientation = false,
                                     SupportsRichSymbols = false
                                 }, _platformFeaturesArray[5], new float[] {100, 150, 200, 300}, 1, PVcCommonLibraryStrRes._2711C_T3M, PVcCommonLibraryStrRes._2711C_T3M_Small_L));

            // Same flags and zoom steps as the C300 Touch entry, with its own feature row 6 and
            // its own images.
            m_PlatformList.Add(
                new Platform(0, PlatformTypeEnum.PVc_2711C_K3M, "2711C-K3M", "2711C-K3M", "PanelView C300 Function Key",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = false,
                                     SupportsColors = false,
                                     SupportsEthernet = false,
                                     SupportsOrientation = false,
                                     SupportsRichSymbols = false
                                 }, _platformFeaturesArray[6], new float[] {100, 150, 200, 300}, 1, PVcCommonLibraryStrRes._2711C_K3M, PVcCommonLibraryStrRes._2711C_K3M_Small_L));

            // The two C200 entries pass initial zoom value 2, the highest in the list; the two
            // C300 entries pass 1.
            m_PlatformList.Add(
                new Platform(0, PlatformTypeEnum.PVc_2711C_K2M, "2711C-K2M", "2711C-K2M", "PanelView C200 Keypad",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = false,
                                     SupportsColors = false,
                                     SupportsEthernet = false,
                                     SupportsOrientation = false,
                                     SupportsRichSymbols = false
                                 }, _platformFeaturesArray[7], new float[] {100, 150, 200, 300}, 2, PVcCommonLibraryStrRes._2711C_K2M, PVcCommonLibraryStrRes._2711C_K2M_Small_L));

            // Last entry, list index 11, using feature row 8, after which the list holds twelve
            // platforms, each with a distinct PlatformTypeEnum value.
            m_PlatformList.Add(
                new Platform(0, PlatformTypeEnum.PVc_2711C_F2M, "2711C-F2M", "2711C-F2M", "PanelView C200 Function Key",
                             new PLATFORMCAPABILITIES
                                 {
                                     SupportsAnimation = false,
                                     SupportsColors = false,
                                     SupportsEthernet = false,
                                     SupportsOrientation = false,
                                     SupportsRichSymbols = false
                                 }, _platformFeaturesArray[8], new float[] {100, 150, 200, 300}, 2, PVcCommonLibraryStrRes._2711C_F2M, PVcCommonLibraryStrRes._2711C_F2M_Small_L));
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>The items.</value>
        public static List<Platform> Items
        {
            // Returns the shared list itself, not a copy. readonly only fixes the field, so a
            // caller that adds, removes or reorders items changes what every later FindPlatform
            // call sees.
            get { return m_PlatformList; }
        }



        /// <summary>
        /// Finds the platform.
        /// </summary>
        /// <param name="platformName">Name of the platform.</param>
        /// <returns></returns>
        public static Platform FindPlatform(string platformName)
        {
            // Uses ordinal, case-sensitive equality against each entry's display name, then its
            // landscape name, then its portrait name, in list order. For example, "2711R-T7T_P"
            // matches the second entry by its portrait name, while "2711r-t7t_p" matches nothing
            // and yields null. The display name is whatever GetEnumDescription produced: the
            // Description attribute text, or else the enum member name.
            return Items.FirstOrDefault(x => x.PlatformName.PlatformDisplayName == platformName || x.PlatformName.PlatformNameLandscape == platformName || x.PlatformName.PlatformNamePortrait == platformName);
        }

        /// <summary>
        /// Finds the platform.
        /// </summary>
        /// <param name="platformEnum">The platform enum.</param>
        /// <returns></returns>
        public static Platform FindPlatform(PlatformTypeEnum platformEnum)
        {
            // Each PlatformTypeEnum value is added at most once, so this yields that single entry,
            // or null for a value with no entry.
            return Items.FirstOrDefault(x => x.PlatformType == platformEnum);
        }
    }
}
