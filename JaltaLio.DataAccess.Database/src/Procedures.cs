/*
 * Reads and writes procedure records, their fees and expected hours, their tax flags and a few
 * per-procedure switches. Fee and hour lookups first try the location-specific values from
 * Client.ProcedureFeesByLocation. They fall back to the columns on the Procedures row when that
 * result is 0 or less. Tax flags combine the procedure's Tax and Tax2 columns with the service
 * facility's procedure tax settings. Each write method runs its SQL, then updates the Procedures
 * dataset cache and clears the optional cache client, in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
	public class Procedures : DataAccessObject, IProcedures
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("Procedures");
		}

		/// <summary>
		/// Lists only enabled procedures (Disabled = 0).
		/// </summary>
		public List<int> GetAllIds()
		{
			var sSql = @"SELECT ProcedureId FROM Procedures WHERE Disabled = 0";

			return Client.GetList<int>(sSql);
		}

		/// <summary>
		/// A null or empty filter returns every enabled procedure. Otherwise the name must contain
		/// the filter anywhere, so "knee" matches "Left knee scan". The ?filter parameter is always
		/// sent, but the SQL references it only when the AND clause is appended.
		/// </summary>
		public DataTable GetAllNames(string filter)
		{
			var sSql = @"
                SELECT ProcedureId, `Name` 
                FROM Procedures 
                WHERE Disabled = 0
            ";

			if (filter != null && filter.Length > 0)
			{
				sSql +=
					@"
                  AND Name LIKE ?filter
                ";
			}

			var parameters = new Dictionary<string, object>
			{
				{"?filter", "%" + filter + "%"}
			};

			return Client.GetDataTable(sSql, parameters);
		}

		/// <summary>
		/// Fetches the full procedure row; GetApplicableTaxes reaches it through Client.Procedures.
		/// </summary>
		internal DataRow GetById(int id)
		{
			var sSql = @"SELECT * 
                            FROM Procedures
                            WHERE ProcedureId = ?Id";

			var parameters = new Dictionary<string, object> {
                { "?Id", id }
            };

			return Client.GetDataRow(sSql, parameters);
		}

		/// <summary>
		/// Matches on ExternalId2, the column that InsertExternalId2 fills.
		/// </summary>
		public int GetIdByExternalId2(string strExternalId)
		{
			var sSql = @"SELECT procedureid 
                            FROM Procedures
                            WHERE ExternalId2 = ?ExternalId2";

			var parameters = new Dictionary<string, object> {
                { "?ExternalId2", strExternalId }
            };

			return Client.GetValue<int>(sSql, parameters);
		}

		/// <summary>
		/// A positive location fee wins. A result of 0 or less, such as no price for that provider
		/// and facility, falls back to the procedure's own FeeToPatient through
		/// GetFeeToPatientById.
		/// </summary>
		public double GetFeesByIdAndProviderAndServiceFacility(
			int nProcedureId,
			int nProviderId,
			int nServiceFaciliyId)
		{
			var dblResult = Client.ProcedureFeesByLocation.GetFeeToPatientByLocation(
				nProcedureId,
				nProviderId,
				nServiceFaciliyId);

			if (dblResult <= 0)
			{
				dblResult = Client.Procedures.GetFeeToPatientById(nProcedureId);
			}

			return dblResult;
		}

		public double GetFeeToPatientById(int id)
		{
			var sSql = @"SELECT FeeToPatient FROM Procedures WHERE ProcedureId = ?ProcedureId";

			var parameters = new Dictionary<string, object> {
                { "?ProcedureId", id}
            };

			return Client.GetValue<double>(sSql, parameters);
		}

		/// <summary>
		/// Uses the same location-first lookup as the fee method, except that the fallback to the
		/// procedure's Expnumhours is optional. With bLookForDefault false, a non-positive location
		/// value is returned unchanged.
		/// </summary>
		public double GetExpNumHoursByIdAndProviderAndServiceFacility(
			int nProcedureId,
			int nProviderId,
			int nServiceFaciliyId,
			bool bLookForDefault)
		{
			var dblResult = 0d;

			dblResult = Client.ProcedureFeesByLocation.GetHoursByLocation(
				nProcedureId,
				nProviderId,
				nServiceFaciliyId);

			// The fallback needs both conditions: location hours of 0 or less, and bLookForDefault
			// set.
			if ((dblResult <= 0) & bLookForDefault)
			{
				dblResult = Client.Procedures.GetExpNumHoursById(nProcedureId);
			}

			return dblResult;
		}

		/// <summary>
		/// Returns a row holding only the procedure's Name column.
		/// </summary>
		public DataRow GetToAddOnInvoiceById(int id)
		{
			const string sSql = @"SELECT Name FROM Procedures WHERE ProcedureId = ?ProcedureId";

			var parameters = new Dictionary<string, object> {
                { "?ProcedureId", id}
            };

			return Client.GetDataRow(sSql, parameters);
		}

		/// <summary>
		/// Reads the procedure's own Expnumhours, which is the fallback used by
		/// GetExpNumHoursByIdAndProviderAndServiceFacility.
		/// </summary>
		public double GetExpNumHoursById(int id)
		{
			var sSql = @"SELECT Expnumhours FROM Procedures WHERE ProcedureId = ?ProcedureId";

			var parameters = new Dictionary<string, object> {
                { "?ProcedureId", id}
            };

			return Client.GetValue<double>(sSql, parameters);
		}

		/// <summary>
		/// Both outputs start false and stay false when no procedure row is found for nProcedureId.
		/// </summary>
		public void GetApplicableTaxes(
			int nProcedureId,
			int nServiceFacilityId,
			out bool bTax1,
			out bool bTax2)
		{
			bTax1 = false;
			bTax2 = false;

			var oProcedureRow = Client.Procedures.GetById(nProcedureId);

			if (oProcedureRow is object)
			{
				var bUsingNonDefault = false;
				var bDefault1 = false;
				var bDefault2 = false;

				// Facility settings count only for a positive facility id that resolves to a row.
				if (nServiceFacilityId > 0)
				{
					var oServiceFacilityRow = Client.ServiceFacilities.GetById(nServiceFacilityId);

					if (oServiceFacilityRow is object)
					{
						// A facility with either procedure tax type above 0 switches the
						// calculation to non-default mode.
						if (Convert.ToInt32(oServiceFacilityRow["ProcedureTaxType1"]) > 0 ||
								Convert.ToInt32(oServiceFacilityRow["ProcedureTaxType2"]) > 0)
						{
							bUsingNonDefault = true;
						}

						// A facility default applies only when its matching tax type is also set.
						bDefault1 = Convert.ToBoolean(oServiceFacilityRow["DefaultTaxProcedure1"])
								&& Convert.ToInt32(oServiceFacilityRow["ProcedureTaxType1"]) > 0;

						bDefault2 = Convert.ToBoolean(oServiceFacilityRow["DefaultTaxProcedure2"])
								&& Convert.ToInt32(oServiceFacilityRow["ProcedureTaxType2"]) > 0;
					}
				}

				// Example: facility ProcedureTaxType1 = 0, ProcedureTaxType2 = 3 and
				// DefaultTaxProcedure2 true, with procedure Tax and Tax2 both false, gives bTax1
				// false and bTax2 true. Without any facility tax type, only the procedure's Tax
				// decides bTax1, and bTax2 is forced false.
				if (bUsingNonDefault)
				{
					bTax1 = bDefault1 || Convert.ToBoolean(oProcedureRow["Tax"]);
					bTax2 = bDefault2 || Convert.ToBoolean(oProcedureRow["Tax2"]);
				}
				else
				{
					bTax1 = Convert.ToBoolean(oProcedureRow["Tax"]);
					bTax2 = false;
				}
			}
		}
		/// <summary>
		/// Inserts a full procedure row, including both tax flags and the GL code, and returns
		/// whatever Client.Execute reports for the insert.
		/// </summary>
		public int Insert(
			int nProcedureCategoryId,
			string strName,
			string strCode,
			bool bPerformed,
			string strLaymansTerms,
			bool bTax,
			bool bDisabled,
			int nConsentTemplateId,
			double dblFeeToPatient,
			double dblExpNumHours,
			double dblAwardPoints,
			double dblRedeemPoints,
			string strGlCode,
			bool bTax2)
		{
			var strSql = @"INSERT INTO Procedures 
                                        (ProcedureCategoryId, Name, CptCode, LaymansTerms, tax, tax2, Disabled, ConsentTemplateId, FeeToPatient, ExpNumHours, AwardPoints, RedeemPoints, GlCode) 
                                    VALUES 
                                        (?procedurecategoryid,?name,?code,?laymansterms, ?tax, ?tax2, ?disabled,?consenttemplateid, ?feetopatient, ?expnumhours, ?awardpoints, ?redeempoints, ?strGlCode)";
			var aParams = new Dictionary<string, object>
			{
				{"?procedurecategoryid", nProcedureCategoryId},
				{"?name", strName},
				{"?code", strCode},
				{"?laymansterms", strLaymansTerms},
				{"?tax", bTax},
				{"?tax2", bTax2},
				{"?disabled", bDisabled},
				{"?consenttemplateid", nConsentTemplateId},
				{"?feetopatient", dblFeeToPatient},
				{"?expnumhours", dblExpNumHours},
				{"?awardpoints", dblAwardPoints},
				{"?redeempoints", dblRedeemPoints},
				{"?strGlCode", strGlCode}
			};

			var nResult = Client.Execute(strSql, aParams);

			Client.DataSetCaching.Update("Procedures");
			Client.CacheClient?.ClearCache("Procedures");

			return nResult;
		}

		/// <summary>
		/// Inserts only category, name, code, layman's terms, Tax and ExternalId2; every other
		/// column gets whatever the table supplies for it.
		/// </summary>
		public int InsertExternalId2(
			int nProcedureCategoryId,
			string strName,
			string strCode,
			string strLaymansTerms,
			bool bTax,
			string strExternalID2,
			int nImportID)
		{
			var strSql = @"INSERT INTO Procedures (ProcedureCategoryId, Name, CPTCode, LaymansTerms, Tax, ExternalId2) VALUES (?procedurecategoryid,?name,?code,?laymansterms,?tax,?externalid)";
			var aParams = new Dictionary<string, object>
			{
				{"?procedurecategoryid", nProcedureCategoryId},
				{"?name", strName},
				{"?code", strCode},
				{"?laymansterms", strLaymansTerms},
				{"?tax", bTax},
				{"?externalid", strExternalID2}
			};

			var nResult = Client.Execute(strSql, aParams);

			Client.DataSetCaching.Update("Procedures");
			Client.CacheClient?.ClearCache("Procedures");

			return nResult;
		}

		/// <summary>
		/// Overwrites every listed column of the row whose ProcedureId matches. An id with no row
		/// changes nothing in the table, but the caches are still refreshed.
		/// </summary>
		public void Update(
			int nProcedureId,
			int nProcedureCategoryId,
			string strName,
			string strCode,
			bool bPerformed,
			string strLaymansTerms,
			bool bTax,
			bool bDisabled,
			int nConsentTemplateId,
			double dblFeeToPatient,
			double dblExpNumHours,
			double dblAwardPoints,
			double dblRedeemPoints,
			string strGlCode,
			bool bTax2)
		{
			var aParams = new Dictionary<string, object>
			{
				{"?procedurecategoryid", nProcedureCategoryId},
				{"?name", strName},
				{"?code", strCode},
				{"?laymansterms", strLaymansTerms},
				{"?disabled", bDisabled},
				{"?procedureid", nProcedureId},
				{"?consenttemplateid", nConsentTemplateId},
				{"?tax", bTax},
				{"?tax2", bTax2},
				{"?feetopatient", dblFeeToPatient},
				{"?expnumhours", dblExpNumHours},
				{"?awardpoints", dblAwardPoints},
				{"?redeempoints", dblRedeemPoints},
				{"?strGlCode", strGlCode}
			};

			var strSQL =
				@"UPDATE Procedures 
                                     SET 
                                        GlCode = ?strGlCode,
                                        ProcedureCategoryId = ?procedurecategoryid, 
                                        Name = ?name, 
                                        CptCode = ?code, 
                                        LaymansTerms = ?laymansterms, 
                                        Tax = ?tax, 
                                        Tax2 = ?tax2, 
                                        Disabled = ?disabled, 
                                        ConsentTemplateId = ?consenttemplateid, 
                                        FeeToPatient = ?feetopatient, 
                                        ExpNumHours = ?expnumhours, 
                                        AwardPoints = ?awardpoints, 
                                        RedeemPoints = ?redeempoints 
                                    WHERE 
                                        ProcedureId = ?procedureid";

			Client.Execute(strSQL, aParams);

			Client.DataSetCaching.Update("Procedures");
			Client.CacheClient?.ClearCache("Procedures");
		}

		public void UpdateIncludeAwardPoints(int nProcedureId, bool bIncludeAwardPoints)
		{
			var strSQL = "UPDATE Procedures SET IncludeAwardPoints = ?bIncludeAwardPoints WHERE ProcedureId = ?procedureid";
			var aParams = new Dictionary<string, object>
			{
				{"?bIncludeAwardPoints", bIncludeAwardPoints},
				{"?procedureid", nProcedureId}
			};

			Client.Execute(strSQL, aParams);

			Client.DataSetCaching.Update("Procedures");
			Client.CacheClient?.ClearCache("Procedures");
		}

		public void UpdateAllowManualDescription(int nProcedureId, bool bAllowManualDescription)
		{
			// The ?bAllowManualPricing parameter carries the AllowManualDescription value.
			var strSQL = "UPDATE Procedures SET AllowManualDescription = ?bAllowManualPricing WHERE ProcedureId = ?procedureid";
			var aParams = new Dictionary<string, object>
			{
				{"?bAllowManualPricing", bAllowManualDescription},
				{"?procedureid", nProcedureId}
			};

			Client.Execute(strSQL, aParams);

			Client.DataSetCaching.Update("Procedures");
			Client.CacheClient?.ClearCache("Procedures");
		}

		/// <summary>
		/// The id list is bound under the ??procedureid key that sits inside IN (...).
		/// Client.Execute decides how the list expands into values.
		/// </summary>
		public void UpdateAssociatedWithCoverWell(List<int> listProcedures, bool value)
		{
			var sSql = @"UPDATE Procedures 
                            SET AssociatedWithCoverWell=?AssociatedWithCoverWell
                           WHERE ProcedureId in (??procedureid)";

			var parameters = new Dictionary<string, object>
			{
				{"?AssociatedWithCoverWell", value},
				{"??procedureid", listProcedures}
			};

			Client.Execute(sSql, parameters);

			Client.DataSetCaching.Update("Procedures");
			Client.CacheClient?.ClearCache("Procedures");
		}

		public List<int> GetIdList(bool bShowDisabled)
		{
			// With bShowDisabled false the test is Disabled in (0, 0), which returns only enabled
			// ids. With true it becomes (0, 1), so disabled ids come back as well.
			var sSql = @"SELECT ProcedureId FROM Procedures WHERE Disabled in (0, ?disabled)";

			var parameters = new Dictionary<string, object>
			{
				{ "?disabled", bShowDisabled}
			};

			return Client.GetList<int>(sSql, parameters);
		}

		/// <summary>
		/// Reads the flag that UpdateAssociatedWithCoverWell writes.
		/// </summary>
		public bool IsAssociatedWithCoverWell(int id)
		{
			var sSql = @"SELECT AssociatedWithCoverWell FROM Procedures WHERE ProcedureId = ?ProcedureId";

			var parameters = new Dictionary<string, object> {
                { "?ProcedureId", id}
            };

			return Client.GetValue<bool>(sSql, parameters);
		}
	}

}
