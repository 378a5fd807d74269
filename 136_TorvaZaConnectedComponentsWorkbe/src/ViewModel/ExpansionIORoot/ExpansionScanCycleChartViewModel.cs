using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.CustomControls.MeshChart;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ExpansionIORoot
{
    /// <summary>
    /// View model for expansion IO scan cycle chart view.
    /// </summary>
    public class ExpansionScanCycleChartViewModel : ExpansionSkipCounterViewModelBase
    {
        /// <summary>
        /// x axis max length.
        /// </summary>
        private static readonly int XaxisMaxLength = 41;

        /// <summary>
        /// Scan interval title.
        /// </summary>
        private string scanIntervalTitle;

        /// <summary>
        /// Initial sync title.
        /// </summary>
        private string initialSyncTitle;

        /// <summary>
        /// Chart data.
        /// </summary>
        private MeshData chartData;

        #region ctor

        /// <summary>
        /// Default ctor.
        /// </summary>
        public ExpansionScanCycleChartViewModel()
        {
            //Update data to view model classes from data model once the object created.
            this.Update();
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets/sets ScanIntervalTitle.
        /// </summary>
        public string ScanIntervalTitle
        {
            get
            {
                return scanIntervalTitle;
            }
            set
            {
                // The comparison ignores case, so a value that differs only in letter case is not
                // stored and raises no change.
                if (!string.Equals(scanIntervalTitle, value, System.StringComparison.OrdinalIgnoreCase))
                {
                    scanIntervalTitle = value;
                    OnPropertyChanged("ScanIntervalTitle");
                }
            }
        }

        /// <summary>
        /// Gets/sets InitialSyncTitle.
        /// </summary>
        public string InitialSyncTitle
        {
            get
            {
                return initialSyncTitle;
            }
            set
            {
                if (!string.Equals(initialSyncTitle, value, System.StringComparison.OrdinalIgnoreCase))
                {
                    initialSyncTitle = value;
                    OnPropertyChanged("InitialSyncTitle");
                }
            }
        }

        /// <summary>
        /// Gets/sets ChartData.
        /// </summary>
        public MeshData ChartData
        {
            get
            {
                return chartData;
            }
            set
            {
                // There is no equality check here, unlike the title setters, so each Update raises
                // ChartData even when the mesh is rebuilt with the same content.
                chartData = value;
                OnPropertyChanged("ChartData");
            }
        }

        #endregion

        /// <summary>
        /// Update data to view model classes from data model.
        /// </summary>
        public void Update()
        {
            // A missing config object makes the cast yield null, and then both helpers leave the
            // chart and titles unchanged.
            ExpansionIOConfig config = (ExpansionIOConfig)DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_ExpansionIOConfig);
            UpdateMesh(config);
            UpdateTitles(config);
        }

        /// <summary>
        /// Update data to view model classes from data model.
        /// </summary>
        /// <param name="expansionConfig">Expansion IO config.</param>
        private void UpdateTitles(ExpansionIOConfig expansionConfig)
        {
            if (expansionConfig != null)
            {
                // ParseScanInterval is zero based, so adding one turns it into a count of scans; a
                // parsed 0 shows as an interval of 1.
                int interval = new ScanPriorityParser().ParseScanInterval(expansionConfig.CustomScanPriority) + 1;
                ScanIntervalTitle = string.Format(PresentationAndUIRes.ExpansionIOChartScanIntervalTitle, interval);
                InitialSyncTitle = expansionConfig.IsSyncInitial ? PresentationAndUIRes.ExpansionIOInitialSyncONValue : PresentationAndUIRes.ExpansionIOInitialSyncOFFValue;
            }
        }

        /// <summary>
        /// Update mesh.
        /// </summary>
        /// <param name="expansionConfig">Expansion IO config.</param>
        private void UpdateMesh(ExpansionIOConfig expansionConfig)
        {
            if (expansionConfig != null)
            {
                MeshData mesh = new MeshData();
                this.GenerateYaxisMarks(mesh, expansionConfig);
                this.GenerateXaxisMarks(mesh, expansionConfig);
                this.GenerateMeshPointData(mesh, expansionConfig);
                // Runs after the points are added, and it uses the same interval plus one as the
                // title, so column shading lines up with the scan interval shown.
                this.GenerateAlternationCount(mesh, expansionConfig);
                this.ChartData = mesh;
            }
        }

        /// <summary>
        /// Generate Yaxis marks.
        /// </summary>
        /// <param name="data">Mesh data.</param>
        /// <param name="config">Expansion IO config.</param>
        private void GenerateYaxisMarks(MeshData data, ExpansionIOConfig config)
        {
            if (data == null || config == null)
            {
                return;
            }

            //The order is same as slot order.
            var query = from i in config.ExpansionIOConfigs
                        where IsIoObjectMatch(i)
                        orderby i.GetSlotID() descending
                        select new
                        {
                            SlotNumber = i.GetSlotID(),
                            CatalogId = GetModuleCatalogId(i.GetConfigElement() as ExpansionIOConfigElement)
                        };
            foreach (var q in query)
            {
                // Drops everything up to and including the first hyphen of the catalog ID, so
                // "1769-IF4" shows as "IF4". An ID without a hyphen gives IndexOf -1 and is kept
                // whole.
                data.YaxisMarks.Add(string.Format(PresentationAndUIRes.ExpansionIOScanCycleChartYAxisCaptionFormat, q.SlotNumber, q.CatalogId.Substring(q.CatalogId.IndexOf("-", System.StringComparison.Ordinal) + 1)));
            }
        }

        /// <summary>
        /// Generate Xaxis marks.
        /// </summary>
        /// <param name="data">Mesh data.</param>
        /// <param name="config">Expansion IO config.</param>
        private void GenerateXaxisMarks(MeshData data, ExpansionIOConfig config)
        {
            if (data == null || config == null)
            {
                return;
            }

            //The xaxis is a fix length, for it always have a ms(initialization scan count)
            for (int i = 1; i <= XaxisMaxLength + 1; i++)
            {
                data.XaxisMarks.Add(i.ToString());
            }

            data.XaxisUnitMark = PresentationAndUIRes.ExpansionIOScanCycleChartXAxisUnitCaption;
        }

        /// <summary>
        /// Generate mesh point data.
        /// </summary>
        /// <param name="data">Mesh data.</param>
        /// <param name="config">Expansion IO config.</param>
        private void GenerateMeshPointData(MeshData data, ExpansionIOConfig config)
        {
            if (data == null || config == null)
            {
                return;
            }

            // Rows are numbered from 1 and advance only for non-null elements, so a skipped
            // element leaves no empty row.
            int ycoordinate = 1;    //1 presents row1,
            foreach (ExpansionIOConfigElement element in from i in config.ExpansionIOConfigs
                                                         where IsIoObjectMatch(i)
                                                         orderby i.GetSlotID() descending
                                                         select i.GetConfigElement() as ExpansionIOConfigElement)
            {
                if (element == null)
                {
                    continue;
                }

                // Scans are drawn one based: ScanInit 0 puts the first point at column 1. With
                // ScanInit 2 and ScanInterval 4, the points fall at 3, 8, 13 and so on, up to 42.
                int firstPoint = element.ScanInit + 1;
                // The step is at least 1 as long as ScanInterval is not negative. If it dropped to
                // zero or below, the loop would never end.
                int intervalScanCount = element.ScanInterval + 1;
                int lengthLimit = XaxisMaxLength + 1;
                for (int xcoordinate = firstPoint; xcoordinate <= lengthLimit; xcoordinate += intervalScanCount)
                {
                    data.Points.Add(new MeshPoint() { Y = ycoordinate, X = xcoordinate });
                }

                ycoordinate++;
            }
        }

        /// <summary>
        /// Generate alternation count.
        /// </summary>
        /// <param name="data">Mesh data.</param>
        /// <param name="config">Expansion IO config.</param>
        private void GenerateAlternationCount(MeshData data, ExpansionIOConfig config)
        {
            if (data == null || config == null)
            {
                return;
            }

            data.ColumnAlternationCount = new ScanPriorityParser().ParseScanInterval(config.CustomScanPriority) + 1;
        }

        /// <summary>
        /// This module is only module object 1769.
        /// </summary>
        /// <param name="obj">Io object.</param>
        /// <returns>Supported module object 1769.</returns>
        private bool IsIoObjectMatch(IOObject obj)
        {
            // Null objects, and objects whose element is not an ExpansionIOConfigElement, are left
            // off the chart. Power supply modules are also excluded.
            if (obj == null)
            {
                return false;
            }

            ExpansionIOConfigElement element = obj.GetConfigElement() as ExpansionIOConfigElement;
            return element != null && IsModuleSupportSkipCounter(element.ProductType);
        }
    }
}
