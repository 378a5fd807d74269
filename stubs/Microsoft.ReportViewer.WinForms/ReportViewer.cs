// Stand-in for Microsoft ReportViewer for WinForms (Microsoft.Reporting.WinForms), which no package
// registry serves: a control that shows the report's data sources, one tab each, in grids. It
// takes the report definitions and parameters the caller loads, runs the subreport callback for
// each subreport the definition names, and shows the data those callbacks add.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public class ReportDataSource
    {
        public ReportDataSource() { }

        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new List<string> { value };
        }

        public string Name { get; private set; }

        public IList<string> Values { get; private set; }
    }

    public class ReportParameterInfoCollection : Collection<ReportParameter>
    {
    }

    public class SubreportProcessingEventArgs : EventArgs
    {
        public SubreportProcessingEventArgs(string reportPath, IEnumerable<ReportParameter> parameters)
        {
            ReportPath = reportPath;
            Parameters = new ReportParameterInfoCollection();
            foreach (ReportParameter p in parameters)
                Parameters.Add(p);
            DataSources = new ReportDataSourceCollection();
        }

        public string ReportPath { get; private set; }

        public ReportParameterInfoCollection Parameters { get; private set; }

        public ReportDataSourceCollection DataSources { get; private set; }
    }

    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    /// <summary>Texts the viewer shows; a caller may give its own.</summary>
    public interface IReportViewerMessages
    {
        string NoRowsMessage { get; }
    }

    public class LocalReport
    {
        internal XDocument Definition;
        internal readonly Dictionary<string, XDocument> Subreports = new Dictionary<string, XDocument>();
        internal readonly List<ReportParameter> ParameterValues = new List<ReportParameter>();

        public LocalReport()
        {
            DataSources = new ReportDataSourceCollection();
        }

        public ReportDataSourceCollection DataSources { get; private set; }

        public string ReportEmbeddedResource { get; set; }

        public event SubreportProcessingEventHandler SubreportProcessing;

        public void LoadReportDefinition(Stream definition)
        {
            Definition = XDocument.Load(definition);
        }

        public void LoadSubreportDefinition(string reportName, Stream definition)
        {
            Subreports[reportName] = XDocument.Load(definition);
        }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            // Each call adds to the list, so a parameter set twice is passed twice; the
            // ReportViewer library's LocalReport replaces that parameter's value instead.
            ParameterValues.AddRange(parameters);
        }

        /// <summary>The data sources of the report and of each subreport its definition names.</summary>
        internal List<ReportDataSource> Collect()
        {
            var all = new List<ReportDataSource>(DataSources);
            if (Definition != null && SubreportProcessing != null)
            {
                var names = Definition.Descendants().Where(e => e.Name.LocalName == "ReportName").Select(e => e.Value).Distinct();
                foreach (string name in names)
                {
                    // This is raised once for each distinct subreport name, with the main report's
                    // parameters, while the library raises it for each subreport instance, with
                    // that instance's parameters.
                    var args = new SubreportProcessingEventArgs(name, ParameterValues);
                    SubreportProcessing(this, args);
                    all.AddRange(args.DataSources);
                }
            }
            return all;
        }
    }

    public class ReportViewer : UserControl
    {
        private readonly TabControl m_Tabs = new TabControl();

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            m_Tabs.Dock = DockStyle.Fill;
            Controls.Add(m_Tabs);
        }

        public LocalReport LocalReport { get; private set; }

        public IReportViewerMessages Messages { get; set; }

        public void RefreshReport()
        {
            m_Tabs.TabPages.Clear();
            foreach (ReportDataSource source in LocalReport.Collect())
            {
                var page = new TabPage(source.Name);
                var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
                object value = source.Value;
                if (value is BindingSource)
                    value = ((BindingSource)value).DataSource;
                if (value != null && !(value is IEnumerable) && !(value is System.ComponentModel.IListSource))
                    value = new[] { value };
                grid.DataSource = value;
                page.Controls.Add(grid);
                if (value is ICollection && ((ICollection)value).Count == 0 && Messages != null)
                    page.Controls.Add(new Label { Text = Messages.NoRowsMessage, Dock = DockStyle.Top });
                m_Tabs.TabPages.Add(page);
            }
        }
    }
}
