/*
 * Builds display DataSets describing datalinks: a flat table checked against defaults, or
 * side-by-side source and target tables for comparing two modules. DpiBasicCommDatalinks owns a
 * dictionary of DpiBasicCommDatalink entries and a DpiBasicDatalinkConfig that holds the
 * configured and actual link counts. Derived classes fill both by overriding SetupDatalinks. Every
 * comparison method calls SetupDatalinks first, so the tables reflect freshly rebuilt links. The
 * base SetupDatalinks and InitializeDpi do nothing and report success, which leaves the dictionary
 * empty and both counts at zero.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using log4net;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using ElnoVan;

using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Datalinks
{
    /// <summary>
    /// DpiCommDatalinks calls this constructor unchanged, so it is registered under the same GUID.
    /// </summary>
    internal class DpiBasicCommDatalinks : DpiModuleData,
        IDpiBasicCommDatalinks
    {
        #region Constants
        internal static readonly ILog logger = LogManager.GetLogger(typeof(DpiCommDatalinks));
        internal const string IDpiBasicCommDatalinksGuid = "96BDF9E2-B158-41E0-8F23-DB68B23AE30C";
        #endregion

        #region Constructors
        public DpiBasicCommDatalinks() :
            base(new Guid(IDpiBasicCommDatalinksGuid))
        {
            m_datalinks = new Dictionary<string, IDpiBasicCommDatalink>();
            // The read-only view is built once over m_datalinks, and Datalinks always returns this
            // object. Derived SetupDatalinks clears and refills m_datalinks rather than replacing
            // it.
            m_roDatalinks = new ReadOnlyDictionary<string, IDpiBasicCommDatalink>(m_datalinks);
            m_basicConfiguration = new DpiBasicDatalinkConfig();
        }
        #endregion
        #region Variables
        /// <summary>
        /// Keyed by link name; derived setup uses keys such as "A1" and "A2".
        /// </summary>
        protected Dictionary<string, IDpiBasicCommDatalink> m_datalinks;
        private ReadOnlyDictionary<string, IDpiBasicCommDatalink> m_roDatalinks;
        protected DpiBasicDatalinkConfig m_basicConfiguration;
        #endregion

        #region IDpiBasicCommDatalinks
        public ReadOnlyDictionary<string, IDpiBasicCommDatalink> Datalinks
        {
            get { return m_roDatalinks; }
        }
        public IDpiBasicDatalinkConfig Configuration
        {
            get { return m_basicConfiguration; }
        }
        #endregion

        #region IComparableModuleData
        /// <summary>
        /// Get a results table for a comparison against defaults
        /// </summary>
        /// <returns>A table containing results of comparison for display</returns>
        public DataSet CompareToDefaults()
        {
            // The returned ResultInfo is not checked. If setup fails, the tables show whatever
            // links remain, which in DpiCommDatalinks means none.
            SetupDatalinks();

            DataSet CompareData = new DataSet(Properties.Resources.Datalinks);

            // The first table has two rows, Configured and Actual, holding the link counts as
            // strings.
            ModuleDataTable table = new ModuleDataTable(Properties.Resources.SourceHeader, CompareTableType.Title);
            table.Columns.Add(Properties.Resources.Setup, typeof(string));
            table.Columns.Add(Properties.Resources.NumberOfDataLinks, typeof(string));
            table.Rows.Add(Properties.Resources.Configured, m_basicConfiguration.ConfiguredLinks.ToString());
            table.Rows.Add(Properties.Resources.Actual, m_basicConfiguration.ActualLinks.ToString());
            CompareData.Tables.Add(table);

            ModuleDataTable tableCompare = new ModuleDataTable(Properties.Resources.DefaultCompare, CompareTableType.Default);
            tableCompare.Columns.Add(Properties.Resources.Enabled, typeof(bool));
            tableCompare.Columns.Add(Properties.Resources.Datalink, typeof(string));
            tableCompare.Columns.Add(Properties.Resources.Input, typeof(string));
            tableCompare.Columns.Add(Properties.Resources.InLinkedTo, typeof(string));
            tableCompare.Columns.Add(Properties.Resources.Output, typeof(string));
            tableCompare.Columns.Add(Properties.Resources.OutLinkedTo, typeof(string));

            // Row order here follows dictionary enumeration, not key order as in Compare.
            foreach (IDpiBasicCommDatalink datalink in m_datalinks.Values)
            {
                // A link is listed only when it differs from the default: it is enabled, or either
                // side is assigned. A disabled link whose In and Out texts both equal
                // DefaultDisabledText is left out, so an all-default module gives an empty compare
                // table.
                if (datalink.Enabled ||
                    datalink.InText != Properties.Resources.DefaultDisabledText ||
                    datalink.OutText != Properties.Resources.DefaultDisabledText)
                {
                    tableCompare.Rows.Add(new object[] { datalink.Enabled, datalink.DatalinkID, datalink.InID, datalink.InText, datalink.OutID, datalink.OutText });
                }
            }
            CompareData.Tables.Add(tableCompare);
            return CompareData;
        }
        /// <summary>
        /// Hook for derived classes to refill m_datalinks and the counts; the base version changes
        /// nothing and always succeeds.
        /// </summary>
        public virtual ResultInfo SetupDatalinks()
        {
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Value indicating if the parameters can be compared to default attributes.
        /// </summary>
        public virtual bool CanCompare
        {
            // The base reports false; DpiCommDatalinks overrides this to check for the host data
            // its setup needs.
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Prepare comparison tables
        /// </summary>
        /// <param name="target">Target to compare against</param>
        /// <returns>Comparison results set</returns>
        public DataSet Compare(Module target)
        {
            DataSet CompareData = new DataSet(Properties.Resources.Datalinks);
            IDpiBasicCommDatalinks targetDataLinks = null;
            // A null target, or one without datalink data, takes the source-only branch below.
            bool targetAccessable = !ReferenceEquals(target, null) && target.Data_TryGetValue<IDpiBasicCommDatalinks>(out targetDataLinks);
            SetupDatalinks();

            ModuleDataTable sourceHeaderTable = new ModuleDataTable(Properties.Resources.SourceHeader, CompareTableType.Title);
            sourceHeaderTable.Columns.Add(Properties.Resources.Setup, typeof(string));
            sourceHeaderTable.Columns.Add(Properties.Resources.NumberOfDataLinks, typeof(string));
            DataRowCollection headerRows = sourceHeaderTable.Rows;
            headerRows.Add(Properties.Resources.Configured, m_basicConfiguration.ConfiguredLinks.ToString());
            sourceHeaderTable.Rows.Add(Properties.Resources.Actual, m_basicConfiguration.ActualLinks.ToString());

            ModuleDataTable sourceCompareTable = new ModuleDataTable(Properties.Resources.SourceCompare, CompareTableType.Source);
            sourceCompareTable.Columns.Add(Properties.Resources.Enabled, typeof(bool));
            sourceCompareTable.Columns.Add(Properties.Resources.Datalink, typeof(string));
            sourceCompareTable.Columns.Add(Properties.Resources.Input, typeof(string));
            sourceCompareTable.Columns.Add(Properties.Resources.InLinkedTo, typeof(string));
            sourceCompareTable.Columns.Add(Properties.Resources.Output, typeof(string));
            sourceCompareTable.Columns.Add(Properties.Resources.OutLinkedTo, typeof(string));

            // Both sides are held in sorted lists so they are walked in key order. Entries are
            // removed as they are matched, and what is left is handled by the later steps.
            SortedList<string, IDpiBasicCommDatalink> sourceDatalinks = new SortedList<string, IDpiBasicCommDatalink>(Datalinks);
            SortedList<string, IDpiBasicCommDatalink> targetDatalinks = new SortedList<string, IDpiBasicCommDatalink>();
            // Keys are taken into a separate list because the loop below removes entries from
            // sourceDatalinks while iterating.
            IList<string> sourceDatalinkKeys = new List<string>(sourceDatalinks.Keys);

            if (targetAccessable)
            {
                IDpiBasicCommDatalinks targetDataLinksBasic = targetDataLinks;
                // The target's links are rebuilt too, so both sides reflect current reads.
                targetDataLinksBasic.SetupDatalinks();
                // setup header - target information
                ModuleDataTable targetHeaderTable = new ModuleDataTable(Properties.Resources.TargetHeader, CompareTableType.TargetTitle);
                targetHeaderTable.Columns.Add(Properties.Resources.Setup, typeof(string));
                targetHeaderTable.Columns.Add(Properties.Resources.NumberOfDataLinks, typeof(string));
                DataRowCollection targetHeaderRows = targetHeaderTable.Rows;
                targetHeaderRows.Add(Properties.Resources.Configured, targetDataLinksBasic.Configuration.ConfiguredLinks.ToString());
                targetHeaderTable.Rows.Add(Properties.Resources.Actual, targetDataLinksBasic.Configuration.ActualLinks.ToString());

                // With a target the tables go in this order: source header, target header, source
                // compare, target compare.
                CompareData.Tables.Add(sourceHeaderTable);
                CompareData.Tables.Add(targetHeaderTable);

                foreach (string key in targetDataLinksBasic.Datalinks.Keys)
                {
                    targetDatalinks.Add(key, targetDataLinksBasic.Datalinks[key]);
                }

                ModuleDataTable targetCompareTable = new ModuleDataTable(Properties.Resources.TargetCompare, CompareTableType.Target);
                targetCompareTable.Columns.Add(Properties.Resources.Enabled, typeof(bool));
                targetCompareTable.Columns.Add(Properties.Resources.Datalink, typeof(string));
                targetCompareTable.Columns.Add(Properties.Resources.Input, typeof(string));
                targetCompareTable.Columns.Add(Properties.Resources.InLinkedTo, typeof(string));
                targetCompareTable.Columns.Add(Properties.Resources.Output, typeof(string));
                targetCompareTable.Columns.Add(Properties.Resources.OutLinkedTo, typeof(string));

                // Holds one source row and one target row per key. Because it is sorted, the final
                // loop adds rows to both tables in the same key order, so row n of each table
                // describes the same link.
                SortedList<string, ValuePair<DataRow, DataRow>> rowsPairs = new SortedList<string, ValuePair<DataRow, DataRow>>();
                IList<string> targetDatalinkKeys = new List<string>(targetDatalinks.Keys);

                //source
                foreach (string key in sourceDatalinkKeys)
                {
                    // Both rows are created for every key, even when one side stays blank. An
                    // unfilled row is still added as an empty row, which keeps the two tables
                    // aligned.
                    DataRow sourceRow = sourceCompareTable.NewRow();
                    DataRow targetRow = targetCompareTable.NewRow();

                    IDpiBasicCommDatalink sourceDatalink = sourceDatalinks[key];

                    // populate source table row
                    sourceRow[Properties.Resources.Enabled] = sourceDatalink.Enabled;
                    sourceRow[Properties.Resources.Datalink] = sourceDatalink.DatalinkID;
                    sourceRow[Properties.Resources.Input] = sourceDatalink.InID;
                    sourceRow[Properties.Resources.InLinkedTo] = sourceDatalink.InText;
                    sourceRow[Properties.Resources.Output] = sourceDatalink.OutID;
                    sourceRow[Properties.Resources.OutLinkedTo] = sourceDatalink.OutText;

                    // if target has the same datalink but inputs or outputs are different add to target table
                    if (targetDatalinkKeys.Contains(key))
                    {
                        IDpiBasicCommDatalink targetDatalink = targetDatalinks[key];
                        if (sourceDatalink.Enabled != targetDatalink.Enabled ||
                            sourceDatalink.InText != targetDatalink.InText ||
                            sourceDatalink.OutText != targetDatalink.OutText)
                        {
                            targetRow[Properties.Resources.Enabled] = targetDatalink.Enabled;
                            targetRow[Properties.Resources.Datalink] = targetDatalink.DatalinkID;
                            targetRow[Properties.Resources.Input] = targetDatalink.InID;
                            targetRow[Properties.Resources.InLinkedTo] = targetDatalink.InText;
                            targetRow[Properties.Resources.Output] = targetDatalink.OutID;
                            targetRow[Properties.Resources.OutLinkedTo] = targetDatalink.OutText;
                        }
                        else
                        {
                            sourceDatalinks.Remove(key);
                            targetDatalinks.Remove(key);
                            continue;
                        }
                        // Removing the matched target entry leaves only target-only keys for the
                        // second loop.
                        targetDatalinks.Remove(key);
                    }

                    sourceDatalinks.Remove(key);
                    rowsPairs.Add(key, new ValuePair<DataRow, DataRow>(sourceRow, targetRow));
                }

                // Taken again so it now holds just the keys absent from the source, which also
                // lets the loop remove entries safely.
                targetDatalinkKeys = new List<string>(targetDatalinks.Keys);

                //target
                foreach (string key in targetDatalinkKeys)
                {
                    // A target-only link; the source row stays empty.
                    DataRow sourceRow = sourceCompareTable.NewRow();
                    DataRow targetRow = targetCompareTable.NewRow();


                    IDpiBasicCommDatalink targetDatalink = targetDatalinks[key];

                    // populate target table row
                    targetRow[Properties.Resources.Enabled] = targetDatalink.Enabled;
                    targetRow[Properties.Resources.Datalink] = targetDatalink.DatalinkID;
                    targetRow[Properties.Resources.Input] = targetDatalink.InID;
                    targetRow[Properties.Resources.InLinkedTo] = targetDatalink.InText;
                    targetRow[Properties.Resources.Output] = targetDatalink.OutID;
                    targetRow[Properties.Resources.OutLinkedTo] = targetDatalink.OutText;
                    targetDatalinks.Remove(key);
                    rowsPairs.Add(key, new ValuePair<DataRow, DataRow>(sourceRow, targetRow));
                }

                // Keys from the two loops never overlap, because the target leftovers exclude
                // every source key, so the Add calls above cannot meet a duplicate.
                foreach (KeyValuePair<string, ValuePair<DataRow, DataRow>> pair in rowsPairs)
                {
                    sourceCompareTable.Rows.Add(pair.Value.Value1);
                    targetCompareTable.Rows.Add(pair.Value.Value2);
                }

                CompareData.Tables.Add(sourceCompareTable);
                CompareData.Tables.Add(targetCompareTable);
            }
            else
            {
                // no target, just return the table of values
                foreach (string key in sourceDatalinkKeys)
                {
                    IDpiBasicCommDatalink datalink = sourceDatalinks[key];

                    sourceCompareTable.Rows.Add(new object[] { datalink.Enabled, datalink.DatalinkID, datalink.InID, datalink.InText, datalink.OutID, datalink.OutText });
                }
                CompareData.Tables.Add(sourceHeaderTable);
                CompareData.Tables.Add(sourceCompareTable);
            }
            return CompareData;
        }

        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, System.Xml.XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // The basic datalinks read no definition of their own: the derived kinds fill the links.
            didInitializeFrom = default(InitializeFrom);
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Returns an empty instance of this class; each derived kind overrides this to return its
        /// own type.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new DpiBasicCommDatalinks();
        }
        #endregion
    }

    #region DpiBasicDatalinkConfig
    /// <summary>
    /// The counts are bytes, limited to 0–255. Derived setup resets them and then increments them
    /// once per host datalink.
    /// </summary>
    internal class DpiBasicDatalinkConfig : IDpiBasicDatalinkConfig
    {
        #region CTOR/DTOR
        public DpiBasicDatalinkConfig()
        {
            ConfiguredLinks = 0;
            ActualLinks = 0;
        }
        #endregion
        #region IDpiBasicDatalinkConfig
        public byte ConfiguredLinks { get; set; }
        public byte ActualLinks { get; set; }
        #endregion
    }
    #endregion

    #region DpiBasicCommDatalink
    /// <summary>
    /// Holds one input/output pair of a link. InLink and OutLink stay null unless the side was
    /// resolved to a parameter by number, and InText/OutText hold the text shown in the compare
    /// tables.
    /// </summary>
    internal class DpiBasicCommDatalink : IDpiBasicCommDatalink
    {
        #region CTOR/DTOR
        #endregion
        #region IDpiBasicCommDatalink
        public bool Enabled { get; set; }
        public string DatalinkID { get; set; }
        public string InID { get; set; }
        public IDpiParameterInstance InLink { get; set; }
        public string InText { get; set; }
        public string OutID { get; set; }
        public IDpiParameterInstance OutLink { get; set; }
        public string OutText { get; set; }
        #endregion
    }
    #endregion
}
