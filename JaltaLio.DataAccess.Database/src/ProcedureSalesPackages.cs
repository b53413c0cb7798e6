/*
 * Manages the links between procedures and sales packages in the ProcedureSalesPackages table. A
 * link is removed softly by stamping DeletedUserId, and the lookup and existence queries see only
 * rows where that column is still 0. After each write, the code updates the named dataset cache
 * and clears the optional cache client, so cached copies of the table are refreshed.
 */
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
	public class ProcedureSalesPackages : DataAccessObject, IProcedureSalesPackages
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("ProcedureSalesPackages");
		}

		/// <summary>
		/// The inner join drops any link whose sales package has no SalesPackages row. Only the
		/// SalesPackageId column comes back.
		/// </summary>
		public DataTable GetSalesPackagesByProcedureId(int nProcedureId)
		{
			var strSql = @"SELECT ProcedureSalesPackages.SalesPackageId FROM ProcedureSalesPackages INNER JOIN SalesPackages ON(SalesPackages.SalesPackageId = ProcedureSalesPackages.SalesPackageId) WHERE ProcedureSalesPackages.ProcedureId = ?nProcedureId AND ProcedureSalesPackages.DeletedUserId = 0";
			Dictionary<string, object> aParams = new Dictionary<string, object>{{ "?nProcedureId",
			nProcedureId}};

			return Client.GetDataTable(strSql, aParams);
		}

		public int Insert(int nProcedureId, int nsalesPackageId)
		{
			var strSql = "INSERT INTO proceduresalespackages (Procedureid, SalesPackageId) VALUES (?nProcedureId, ?nsalesPackageId)";
			Dictionary<string, object> aParams = new Dictionary<string, object>{{ "?nProcedureId",
			nProcedureId}, { "?nsalesPackageId", nsalesPackageId}};

			var nResult = Client.Execute(strSql, aParams);

			Client.DataSetCaching.Update("ProcedureSalesPackages");
			Client.CacheClient?.ClearCache("ProcedureSalesPackages");

			return nResult;
		}

		/// <summary>
		/// Soft delete: the row stays, but DeletedUserId becomes the logged user's id. That hides
		/// the row from the queries that filter on DeletedUserId = 0.
		/// </summary>
		public void Delete(int nProcedureSalesPackageId)
		{
			string strSql = "Update proceduresalespackages SET DeletedUserId = ?nDeletedUserId WHERE proceduresalespackageid= ?nProcedureSalesPackageId ";
			Dictionary<string, object> aParams = new Dictionary<string, object>{{ "?nProcedureSalesPackageId",
			nProcedureSalesPackageId}, { "?nDeletedUserId", Client.LoggedUserId}};

			Client.Execute(strSql, aParams);

			Client.DataSetCaching.Update("ProcedureSalesPackages");
			Client.CacheClient?.ClearCache("ProcedureSalesPackages");
		}

		public bool ExistsBySalesPackageId(int nSalesPackageId)
		{

			// Each live link for the package yields the comparison of its id with 0, and GetValue
			// reads that result as a bool.
			var sSql = @"
                SELECT proceduresalespackageid > 0 
                FROM ProcedureSalesPackages 
                WHERE salespackageid = ?nSalesPackageId 
                AND DeletedUserId = 0;";

			var parameters = new Dictionary<string, object>
			{
				{ "?nSalesPackageId", nSalesPackageId }
			};

			return Client.GetValue<bool>(sSql, parameters);

		}
	}
}
