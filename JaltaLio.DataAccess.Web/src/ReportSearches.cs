/*
 * Wraps the web service's ReportSearches routes. Each method packs its arguments into a name-keyed
 * dictionary and hands it, with a route and an HTTP verb, to the inherited Client, returning
 * whatever that call returns. No state is kept between calls, and none of the writes here clear a
 * cache.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class ReportSearches : DataAccessObject, IReportSearches
	{
		/// <summary>
		/// Reads go out as GET with the report id as the only parameter. This one returns a whole
		/// DataSet, while the two methods below each return a single string from
		/// Execute&lt;string&gt;.
		/// </summary>
		public DataSet GetForComboBox(int nReportId)
		{
			var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId }
            };
			return Client.GetDataSet("ReportSearches/GetForComboBox", "GET", dict);
		}

		public string GetDescriptionById(int nReportId)
		{
			var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId }
            };
			return Client.Execute<string>("ReportSearches/GetDescriptionById", "GET", dict);
		}

		public string GetConfigurationById(int nReportId)
		{
			var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId }
            };
			return Client.Execute<string>("ReportSearches/GetConfigurationById", "GET", dict);
		}

		/// <summary>
		/// Insert posts to the bare ReportSearches route and returns the int the service answers
		/// with. Update and Delete reuse that same route and are told apart only by the PUT and
		/// DELETE verbs.
		/// </summary>
		public int Insert(int nReportId, string strName, string strDescription, string strConfiguration)
		{
			var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId },
                { "strName", strName },
                { "strDescription", strDescription },
                { "strConfiguration", strConfiguration }
            };
			return Client.Execute<int>("ReportSearches", "POST", dict);
		}

		/// <summary>
		/// The dictionary keys are the names the service reads, so renaming a C# parameter changes
		/// nothing but editing a key string changes the request. nReportSearchId is the one key
		/// that Insert does not send.
		/// </summary>
		public void Update(int nReportSearchId, int nReportId, string strName, string strDescription, string strConfiguration)
		{
			var dict = new Dictionary<string, object>
            {
                { "nReportId", nReportId },
                { "strName", strName },
                { "strDescription", strDescription },
                { "strConfiguration", strConfiguration },
                { "nReportSearchId", nReportSearchId }
            };
            Client.Execute("ReportSearches", "PUT", dict);
        }

		public void Delete(int nReportSearchId)
		{
			var dict = new Dictionary<string, object>
            {
                { "nReportSearchId", nReportSearchId }
            };
			Client.Execute("ReportSearches", "DELETE", dict);
		}

		/// <summary>
		/// Both nReport and nReportId are sent under their own names. Whether anything is inserted
		/// is decided by the service route, since this method only posts and returns nothing.
		/// </summary>
		public void InsertDefaultReportSearchIfNeeded(int nReport, int nReportId)
		{
            var dict = new Dictionary<string, object>
            {
                { "nReport", nReport },
                { "nReportId", nReportId }
            };
            Client.Execute("ReportSearches/InsertDefaultReportSearchIfNeeded", "POST", dict);
        }
	}
}
