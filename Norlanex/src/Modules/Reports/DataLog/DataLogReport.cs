using Norlanex.Modules.DataLog.Models;
using Telerik.Reporting;

namespace Norlanex.Modules.Reports.DataLog
{
    /// <summary>
    /// The data log report: a header with the site name and serial number, then one row per data
    /// log entry. The caller sets the model (and, for the rows, the command parameters) on the
    /// data source parameters before rendering.
    /// </summary>
    public class DataLogReport : Report
    {
        /// <summary>
        /// Declared before objectDataSource1, so the header is rendered before the rows.
        /// </summary>
        internal ObjectDataSource HeaderDataSource;
        internal ObjectDataSource objectDataSource1;

        public DataLogReport()
        {
            HeaderDataSource = new ObjectDataSource { DataSource = typeof(DataLogObjectDataSource), DataMember = "GetHeaderData" };
            HeaderDataSource.Parameters.Add("obj", typeof(DataLogModel), null);

            objectDataSource1 = new ObjectDataSource { DataSource = typeof(DataLogObjectDataSource), DataMember = "GetData" };
            objectDataSource1.Parameters.Add("obj", typeof(DataLogModel), null);
            objectDataSource1.Parameters.Add("commandParams", typeof(string[]), null);

            DataSource = objectDataSource1;
        }
    }
}
