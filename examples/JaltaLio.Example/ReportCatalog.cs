using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>Prints every column of every table of a report.</summary>
        static void PrintReport(DataSet report)
        {
            foreach (DataTable table in report.Tables)
            {
                Console.WriteLine(table.TableName + ": " + String.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                Print(table, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            }
        }

        // JaltaLio.DataAccess.Database: the report catalog. A report of the catalog (Reports35) has its SQL kept in the
        // practice's file storage; Reports.GetData runs it over the practice's data with the filters of its type and sub
        // type. The SQL of the catalog's reports ships in JaltaLio.DataAccess.Database/sql/reports/.
        static void RegisterReportCatalog()
        {
            Job("db-report-catalog", "NAME TYPE SUBTYPE SQLFILE YYYY-MM-DD YYYY-MM-DD [FILTER=VALUE...]   (a catalog report whose SQL is kept in storage, run over the period; TYPE and SUBTYPE as README numbers them)", args =>
            {
                if (args.Length < 6) return 1;
                using (var client = OpenDatabase())
                {
                    int type = Int32.Parse(args[1]), subType = Int32.Parse(args[2]);
                    var sql = File.ReadAllText(args[3]);
                    var row = client.Reports35.GetByNameAndType(args[0], type);
                    var report = row != null ? Convert.ToInt32(row["ReportId"]) : client.Reports35.Insert(args[0], type, subType, "", "", "en-US", false);
                    client.Storage.Upload(client.Reports35.GetReportSqlStorageIdById(report), Encoding.UTF8.GetBytes(sql));
                    Console.WriteLine("report " + report + " " + args[0] + " (type " + type + ", sub type " + subType + ")");
                    // Filters are true/false, whole numbers or lists of ids as the report's sub type reads them.
                    var filters = new Dictionary<String, Object>();
                    foreach (var filter in args.Skip(6).Select(f => f.Split(new[] { '=' }, 2)))
                        filters[filter[0]] = Boolean.TryParse(filter[1], out Boolean flag) ? flag : Int32.TryParse(filter[1], out Int32 number) ? (Object)number : filter[1];
                    PrintReport(client.Reports.GetData(report, ParseDate(args[4]), ParseDate(args[5]), DateTime.Now, filters));
                }
                return 0;
            });
        }
    }
}
