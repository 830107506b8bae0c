using System.Collections.Generic;

namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// The data of one report kind: its sections in display order.
    /// </summary>
    public class ReportData
    {
        /// <summary>Report kind.</summary>
        public ReportType ReportType { get; set; }

        /// <summary>Sections in display order.</summary>
        public List<ReportSection> Sections { get; } = new List<ReportSection>();
    }

    /// <summary>
    /// One section of a report: named values, a table or graphs under an optional header.
    /// </summary>
    public class ReportSection
    {
        /// <summary>Values by their label.</summary>
        public Dictionary<string, string> Data { get; set; }

        /// <summary>Header.</summary>
        public string Header { get; set; }

        /// <summary>Sub-header.</summary>
        public string SubHeader { get; set; }

        /// <summary>Column headers of the table.</summary>
        public List<string> TableHeaders { get; } = new List<string>();

        /// <summary>Table rows by their id.</summary>
        public Dictionary<int, TableData> TableDatas { get; } = new Dictionary<int, TableData>();

        /// <summary>Graphs by their title.</summary>
        public Dictionary<string, GraphData> GraphDatas { get; } = new Dictionary<string, GraphData>();
    }

    /// <summary>
    /// One table row: its id, its label and its cells.
    /// </summary>
    public class TableData
    {
        /// <summary>Row id.</summary>
        public int Id { get; set; }

        /// <summary>Row label.</summary>
        public string IdString { get; set; }

        /// <summary>Cells after the label.</summary>
        public List<string> Values { get; } = new List<string>();
    }

    /// <summary>
    /// One graph: axis titles and its points.
    /// </summary>
    public class GraphData
    {
        /// <summary>X axis title.</summary>
        public string XAxisTitle { get; set; }

        /// <summary>Y axis title.</summary>
        public string YAxisTitle { get; set; }

        /// <summary>X values of the points.</summary>
        public List<double> XValues { get; } = new List<double>();

        /// <summary>Y values of the points.</summary>
        public List<double> YValues { get; } = new List<double>();
    }
}
