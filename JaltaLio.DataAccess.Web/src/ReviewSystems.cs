/*
 * Reads and writes review-system rows through the ReviewSystems route. Insert and Update clear the
 * cache entry carrying the route's name once their request returns, and Insert holds the new id
 * until that is done. This class has no Delete method.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class ReviewSystems : DataAccessObject, IReviewSystems
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("ReviewSystems");
		}

		public int Insert(string strSystemName, int nROSTemplateId, bool bDisabled)
		{
			var dict = new Dictionary<string, object>
            {
                { "strSystemName", strSystemName },
                { "nROSTemplateId", nROSTemplateId },
                { "bDisabled", bDisabled },
            };
			var result = Client.Execute<int>("ReviewSystems", "POST", dict);
            Client.CacheClient?.ClearCache("ReviewSystems");
            return result;
		}

		/// <summary>
		/// The key nReviewSystemID keeps the capital-ID spelling of the parameter, and bDisabled is
		/// sent on every update.
		/// </summary>
		public void Update(int nReviewSystemID, string strSystemName, int nROSTemplateId, bool bDisabled)
		{
			var dict = new Dictionary<string, object>
            {
                { "nReviewSystemID", nReviewSystemID },
                { "strSystemName", strSystemName },
                { "nROSTemplateId", nROSTemplateId },
                { "bDisabled", bDisabled },
            };
            Client.Execute("ReviewSystems", "PUT", dict);
            Client.CacheClient?.ClearCache("ReviewSystems");
        }
	}
}
