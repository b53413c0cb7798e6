/*
 * Reads and writes the Prescriptions table through the shared Client and keeps it in step with an
 * external prescribing service reached through Client.Prescribe. Query methods build parameterized
 * SQL with ?-named placeholders and pass it to Client.Execute, GetValue, GetDataRow or GetDataSet.
 * The download methods depend on a fixed order. DownloadPrescriptions(DateTime) first creates
 * header rows keyed by a prescription guid or a refill-request guid. DownloadPatientPrescriptions
 * then links those headers to a patient and adds detail and clinical medication rows, and
 * DownloadPatientAllergies syncs allergies. Refill requests wait in PendingPrescriptionMessages
 * until a response code is present; UpdateRefillRequestStatus then copies the response onto the
 * prescription and removes the pending message.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Every method reaches the database and sibling data objects through the Client property
    /// inherited from DataAccessObject. The class keeps no state of its own, so calls share data
    /// only through the tables they read and write.
    /// </summary>
    public class Prescriptions : DataAccessObject, IPrescriptions
    {
        /// <summary>
        /// Adds a header row without a PatientId; UpdatePatientIdById fills that in later.
        /// DownloadPrescriptions passes an empty RefillRequestGuid for new prescriptions and an
        /// empty PrescriptionGuid for renewals, so one guid identifies each row it creates and the
        /// other is stored empty. The returned int is whatever Client.Execute returns, and the
        /// download code ignores it.
        /// </summary>
        public int Insert(string strPrescriptionGuid, string strRefillRequestGuid, string strType, DateTime dtPrescriptionDate)
        {
            string strSql = "INSERT INTO Prescriptions(PrescriptionGuid, RefillRequestGuid, Type, PrescribedDate) " +
                            "VALUES (?PrescriptionGuid, ?RefillRequestGuid, ?Type, ?PrescribedDate)";

            // Each key carries the '?' prefix exactly as it is written in the SQL text, because
            // that is how a value is matched to its placeholder. The same pattern appears in every
            // query below.
            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?PrescriptionGuid", strPrescriptionGuid },
                { "?RefillRequestGuid", strRefillRequestGuid },
                { "?Type", strType },
                { "?PrescribedDate", dtPrescriptionDate }
            };

            return this.Client.Execute(strSql, oParameters);
        }

        /// <summary>
        /// Links a header row created by DownloadPrescriptions to a local patient.
        /// DownloadPatientPrescriptions calls it just before inserting the first detail row for
        /// that header.
        /// </summary>
        public void UpdatePatientIdById(int nPrescriptionId, int nPatientId)
        {
            string strSql = "UPDATE Prescriptions SET PatientId = ?PatientId WHERE PrescriptionId = ?PrescriptionId;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?PrescriptionId", nPrescriptionId }
            };

            this.Client.Execute(strSql, oParameters);
        }

        /// <summary>
        /// Fills in the PrescriptionGuid of a renewal header, which DownloadPrescriptions stored
        /// empty. UpdateRefillRequestStatus calls it once the refill response carries a
        /// prescription guid.
        /// </summary>
        public void UpdatePrescriptionGuidById(int nPrescriptionId, string strPrescriptionGuid)
        {
            string strSql = "UPDATE Prescriptions SET PrescriptionGuid = ?PrescriptionGuid WHERE PrescriptionId = ?PrescriptionId;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?PrescriptionGuid", strPrescriptionGuid },
                { "?PrescriptionId", nPrescriptionId }
            };

            this.Client.Execute(strSql, oParameters);
        }

        /// <summary>
        /// Looks up the local id for a service prescription guid. Callers treat any value below 1
        /// as "no row yet", which is how DownloadPrescriptions avoids inserting the same guid
        /// twice.
        /// </summary>
        public int GetIdByPrescriptionGuid(string strPrescriptionGuid)
        {
            string strSql = "SELECT PrescriptionId FROM Prescriptions WHERE PrescriptionGuid = ?PrescriptionGuid;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?PrescriptionGuid", strPrescriptionGuid }
            };

            return this.Client.GetValue<int>(strSql, oParameters);
        }

        /// <summary>
        /// Tells whether the header for this prescription guid came from a renewal, by checking
        /// that its stored RefillRequestGuid is not blank.
        /// </summary>
        public bool IsRefill(string strPrescriptionGuid)
        {
            bool bRefill= false;

            string strSql = "SELECT RefillRequestGuid FROM Prescriptions WHERE PrescriptionGuid = ?PrescriptionGuid;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?PrescriptionGuid", strPrescriptionGuid }
            };

            string value = this.Client.GetValue<string>(strSql, oParameters);
            // A null result and a guid made only of spaces both count as not a refill; for
            // example, " " trims to length 0 and leaves bRefill false.
            if (value!= null && value.Trim().Length > 0)
            {
                bRefill = true;
            }

            return bRefill;
        }

        /// <summary>
        /// Works like GetIdByPrescriptionGuid but is keyed by the refill request guid. Renewal
        /// headers are found this way because their PrescriptionGuid starts out empty.
        /// </summary>
        public int GetIdByRefillRequestGuid(string strRefillRequestGuid)
        {
            string strSql = "SELECT PrescriptionId FROM Prescriptions WHERE RefillRequestGuid = ?RefillRequestGuid;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?RefillRequestGuid", strRefillRequestGuid }
            };

            return this.Client.GetValue<int>(strSql, oParameters);
        }

        public bool HasEmptyPrescriptionGuid(string strRefillRequestGuid)
        {
            // Starts from true, so the answer is "empty" when no row matches the refill guid or
            // when its PrescriptionGuid is null or blank. UpdateRefillRequestStatus uses this to
            // decide whether the header still needs its prescription guid written.
            bool bHasEmptyPrescriptionGuid = true;

            string strSql = "SELECT PrescriptionGuid FROM Prescriptions WHERE RefillRequestGuid = ?RefillRequestGuid;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?RefillRequestGuid", strRefillRequestGuid }
            };

            string strPrescriptionGuid = this.Client.GetValue<string>(strSql, oParameters);
            if (strPrescriptionGuid != null && strPrescriptionGuid.Trim().Length > 0)
            {
                bHasEmptyPrescriptionGuid = false;
            }

            return bHasEmptyPrescriptionGuid;
        }
        /// <summary>
        /// Feeds a per-patient menu. Each row pairs a PrescriptionId with a label made of the
        /// prescribed date as MM-DD-YYYY, a dash, and the detail's provider name. The comma join
        /// gives one row per detail row: a prescription with two detail rows yields two entries
        /// with the same id, and a prescription with no detail row yields none.
        /// </summary>
        public DataSet GetByPatientIdForMenu(int nPatientId)
        {
            string strSql = @"
                        SELECT 
                            Prescriptions.PrescriptionId,
                            CONCAT(DATE_FORMAT(Prescriptions.PrescribedDate,'%m-%d-%Y'), ' - ', PrescriptionDetails.Provider) AS snippet
                        FROM Prescriptions, PrescriptionDetails 
                        WHERE Prescriptions.PatientId=?patientid 
                            AND PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId 
                        ORDER BY Prescriptions.PrescribedDate Desc, PrescriptionDetails.Provider;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return this.Client.GetDataSet(strSql, oParameters);
        }

        /// <summary>
        /// Builds a patient's prescription history from two sources merged with UNION ALL. Recorded
        /// detail rows get OrderType 0, and accepted refill requests still held in
        /// PendingPrescriptionMessages get OrderType 1. Sorting by OrderType DESC lists the pending
        /// rows first. Both branches must yield the same columns in the same order for UNION ALL,
        /// so any new column has to be added to both.
        /// </summary>
        public DataSet GetHistoryByPatientId(int nPatientId, bool bShowDeleted)
        {
            // In the first branch, a linked pending message's non-empty Status overrides the
            // detail's own Status. Names fall back from Providers, ServiceFacilities and the
            // pharmacy cache to the text stored on the detail or header, and ScheduleLevel2 values
            // '0' and '9' display as blank. The second branch keeps a pending row when it has no
            // linked prescription, when the linked prescription's guid is still empty, or when
            // that prescription has no detail row. For example, linked PrescriptionId 5 with a
            // guid and detail 12 is dropped, because branch one already shows it.
            string strSql = @"
                SELECT PrescriptionDetailId, PrescriptionId, PrescribedDate, Provider, Location, UserName, MedName, Dispense, Refills, ScheduleLevel2, Status, Destination, PharmacyName, PrintLeaflet, PharmacyPhone, DeletedUserId, DeletedBy
                    FROM (
                         SELECT
	                        PrescriptionDetails.PrescriptionDetailId,
	                        PrescriptionDetails.PrescriptionId,
	                        DATE_FORMAT(Prescriptions.PrescribedDate,'%m-%d-%Y') AS PrescribedDate,
	                        IFNULL(Providers.Provider, PrescriptionDetails.Provider) AS Provider,
	                        IFNULL(ServiceFacilities.Name, PrescriptionDetails.Location) AS Location,
	                        IFNULL(
	                          IF(TRIM(CONCAT(Users.FirstName, ' ', Users.LastName)) != '', CONCAT(Users.FirstName, ' ', Users.LastName), Users.UserName)
	                        , '') AS UserName,
	                        PrescriptionDetails.MedName,
	                        PrescriptionDetails.Dispense,
	                        PrescriptionDetails.Refills,
	                        IF(PrescriptionDetails.ScheduleLevel2 = '0' OR PrescriptionDetails.ScheduleLevel2 = '9', '', PrescriptionDetails.ScheduleLevel2) AS ScheduleLevel2,
	                        IF(IFNULL(PendingPrescriptionMessages.Status, '') != '', PendingPrescriptionMessages.Status, PrescriptionDetails.Status) AS Status,
	                        PrescriptionDetails.Destination,
	                        IFNULL(PharmaciesFromPrescribeService.Pharmacy_StoreName, Prescriptions.PharmName) AS PharmacyName,
	                        IF(PrescriptionDetails.PrintLeaflet = 'T', 'Yes', 'No') AS PrintLeaflet,
	                        IFNULL(PharmaciesFromPrescribeService.Pharmacy_Telephone1, Prescriptions.PharmPhone) AS PharmacyPhone,
	                        PrescriptionDetails.DeletedUserId,
	                        IF(TRIM(CONCAT(UsersDeletedBy.FirstName, ' ', UsersDeletedBy.LastName)) != '', CONCAT(UsersDeletedBy.FirstName, ' ', UsersDeletedBy.LastName), UsersDeletedBy.UserName) AS DeletedBy,
                            0 AS OrderType
                        FROM Prescriptions
	                        INNER JOIN PrescriptionDetails ON(PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId)
	                        LEFT JOIN Providers ON(Providers.ProviderId = PrescriptionDetails.ProviderId)
	                        LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PrescriptionDetails.ServiceFacilityId)
	                        LEFT JOIN Users ON(PrescriptionDetails.UserId = Users.UserId)
	                        LEFT JOIN Users AS UsersDeletedBy ON(PrescriptionDetails.DeletedUserId = UsersDeletedBy.UserId)
	                        LEFT JOIN PharmaciesFromPrescribeService ON(PrescriptionDetails.PharmacyGuid = PharmaciesFromPrescribeService.PharmacyGuid)
	                        LEFT JOIN PendingPrescriptionMessages ON(PendingPrescriptionMessages.RefillRequestGuid = Prescriptions.RefillRequestGuid AND Prescriptions.RefillRequestGuid != '' AND PendingPrescriptionMessages.Status != '')
                        WHERE 1=1 AND Prescriptions.PatientId = ?patientid

                    UNION ALL

                         SELECT
	                        0 PrescriptionDetailId,
	                        IFNULL(Prescriptions.PrescriptionId, 0) AS PrescriptionId,
	                        DATE_FORMAT(IFNULL(Prescriptions.PrescribedDate, PendingPrescriptionMessages.MessageDate),'%m-%d-%Y') AS PrescribedDate,
	                        Providers.provider AS Provider,
	                        PendingPrescriptionMessages.Location AS Location,
	                        PendingPrescriptionMessages.Provider AS UserName,
	                        PendingPrescriptionMessages.MedicationName AS MedName,
	                        PendingPrescriptionMessages.Dispense AS Dispense,
	                        PendingPrescriptionMessages.Refills AS Refills,
	                        '0' AS ScheduleLevel2,
	                        'Pending' AS Status,
	                        'Electronic/Surescripts Retail' AS Destination,
	                        IFNULL(PharmaciesFromPrescribeService.Pharmacy_StoreName, '') AS PharmacyName,
	                        'No' AS PrintLeaflet,
	                        IFNULL(PharmaciesFromPrescribeService.Pharmacy_Telephone1, '') AS PharmacyPhone,
	                        0 AS  DeletedUserId,
	                        '' AS DeletedBy,
                            1 AS OrderType
                        FROM PendingPrescriptionMessages
                        LEFT JOIN Prescriptions ON(Prescriptions.RefillRequestGuid = PendingPrescriptionMessages.RefillRequestGuid)
                        LEFT JOIN PrescriptionDetails ON(PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId)
                        LEFT JOIN Providers ON(Providers.ProviderId = PendingPrescriptionMessages.ProviderId)
                        LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PendingPrescriptionMessages.ServiceFacilityId)
                        LEFT JOIN PharmaciesFromPrescribeService ON(PendingPrescriptionMessages.PharmacyGuid = PharmaciesFromPrescribeService.PharmacyGuid)
                        WHERE PendingPrescriptionMessages.PatientId = ?patientid 
                            AND PendingPrescriptionMessages.Responsecode = 'A' 
                            AND PendingPrescriptionMessages.RefillRequestGuid != ''
                            AND IF(IFNULL(Prescriptions.PrescriptionId, 0) > 0, IF(Prescriptions.PrescriptionGuid = '', 1=1, IF(IFNULL(PrescriptionDetails.prescriptiondetailid,0) > 0, 1=0, 1=1) ), 1=1)
                     ) AS PrescriptionHistory
                     ORDER BY OrderType DESC, PrescriptionId DESC, PrescribedDate DESC";

            // The text "WHERE 1=1 " occurs only in the first branch, so hiding deleted rows
            // filters recorded details and leaves the pending branch untouched. After the
            // replacement the clause reads "WHERE PrescriptionDetails.DeletedUserId = 0 AND
            // Prescriptions.PatientId = ?patientid". If the spacing of that marker in the SQL
            // changes, Replace finds nothing and deleted rows stay visible.
            if (!bShowDeleted)
            {
                strSql = strSql.Replace("WHERE 1=1 ", " WHERE PrescriptionDetails.DeletedUserId = 0 ");
            }

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return this.Client.GetDataSet(strSql, oParameters);
        }

        /// <summary>
        /// Picks the newest prescription for the patient by ordering on PrescriptionId descending
        /// with LIMIT 1. The comma joins act as inner joins, so a prescription without a matching
        /// detail, prescriber or staff row is never chosen.
        /// </summary>
        public int GetMostRecentIdByPatientId(int nPatientId)
        {
            string strSql = @"SELECT 
                            Prescriptions.PrescriptionId, 
                            Prescribers.Prescriber, 
                            Staff.StaffName, 
                            PrescriptionDetails.MedName, 
                            PrescriptionDetails.Instructions, 
                            PrescriptionDetails.Dispense, 
                            PrescriptionDetails.Refills, 
                            PrescriptionDetails.IsRefill 
                        FROM Prescriptions, PrescriptionDetails, Prescribers, Staff 
                        WHERE Prescriptions.PatientId = ?patientid 
                            AND Prescribers.PrescriberId = Prescriptions.PrescriberId 
                            AND Staff.StaffId = Prescriptions.StaffId 
                            AND PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId 
                        ORDER BY Prescriptions.PrescriptionId DESC
                        LIMIT 1;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return this.Client.GetValue<int>(strSql, oParameters);
        }

        /// <summary>
        /// Loads the patient's newest prescription (highest PrescriptionId) into a table named
        /// "Prescriptions". Header pharmacy fields are prefixed presc and pharmacy-cache fields
        /// pharmfromprecserv, so both sets fit in one row. IFNULL turns missing joined values into
        /// '' or 0.
        /// </summary>
        public DataSet GetMostRecentByPatientId(int nPatientId)
        {
            // The provider is resolved by the detail's ProviderId first, then by the detail's
            // Provider name, and otherwise the join key becomes 0. The service facility comes from
            // the detail when its ServiceFacilityId is above 0, or else from the header's
            // prescriber location. Because the header joins to every one of its detail rows, LIMIT
            // 1 keeps only one of them when several share the newest id.
            string strSql = @"SELECT 
                            presc.PrescriptionId, presc.PrescribedDate, presc.Allergies, 
                            presc.Comments, presc.StaffId, presc.PrescriberLocationId, 

                            presc.PharmacyId AS prescPharmacyId, presc.PharmName AS prescPharmName, 
                            presc.PharmCity AS prescPharmCity, presc.PharmLocation AS prescPharmLocation, presc.PharmAddress AS prescPharmAddress, 
                            presc.PharmPhone AS prescPharmPhone, presc.PharmFax AS prescPharmFax, 

                            prescdet.PharmacyGuId AS prescdetPharmacyGuId, 

                            IFNULL(Staff.StaffName, '') AS StaffName, 

                            IFNULL(pharmfromprecserv.Pharmacy_StoreName, '') AS pharmfromprecservPharmName, IFNULL(pharmfromprecserv.Pharmacy_City, '') AS pharmfromprecservPharmCity,
                            IFNULL(pharmfromprecserv.Pharmacy_Address1, '') AS pharmfromprecservPharmLocation, IFNULL(pharmfromprecserv.Pharmacy_Address2, '') AS pharmfromprecservPharmAddress, 
                            IFNULL(pharmfromprecserv.Pharmacy_Telephone1, '') AS pharmfromprecservPharmPhone, IFNULL(pharmfromprecserv.Pharmacy_Fax, '') AS pharmfromprecservPharmFax, 

                            IFNULL(prescribers.PrescriberId, 0) AS PrescriberId, IFNULL(prescribers.Prescriber, '') AS Prescriber, IFNULL(prescribers.StateLicense, '') AS PrescriberStateLicense, 
                            IFNULL(providers.ProviderId, 0) AS ProviderId, IFNULL(providers.Provider, '') AS Provider, IFNULL(providers.License, '') AS ProviderLicense, 

                            IFNULL(ServFac.address, '') AS ServFacAddress, IFNULL(ServFac.city, '') ServFacCity, IFNULL(ServFac.state, '') AS ServFacState, 
                            IFNULL(ServFac.zip, '') AS ServFacZip, IFNULL(ServFac.phone, '') AS ServFacPhone, IFNULL(ServFac.fax, '') AS ServFacFax 
                        FROM Prescriptions AS presc 
                        INNER JOIN PrescriptionDetails AS prescdet ON(prescdet.PrescriptionId = presc.PrescriptionId) 
                        INNER JOIN Prescribers AS prescribers ON(prescribers.PrescriberId = presc.PrescriberId) 
                        INNER JOIN Staff ON(Staff.StaffId = presc.StaffId) 
                        LEFT JOIN PharmaciesFromPrescribeService pharmfromprecserv ON(pharmfromprecserv.PharmacyGuId = prescdet.PharmacyGuId) 
                        LEFT JOIN Providers provbyid ON(prescdet.ProviderId = provbyid.ProviderId) 
                        LEFT JOIN Providers provbyname ON(prescdet.Provider = provbyname.Provider) 
                        LEFT JOIN Providers AS providers ON(providers.ProviderId = IF(provbyid.ProviderId IS NOT NULL, provbyid.ProviderId, IF(provbyname.ProviderId IS NOT NULL, provbyname.ProviderId, 0))) 
                        LEFT JOIN PrescriberLocations ON(PrescriberLocations.PrescriberLocationId = presc.PrescriberLocationId) 
                        LEFT JOIN ServiceFacilities AS ServFac ON(ServFac.ServiceFacilityId = IF(prescdet.ServiceFacilityId > 0, prescdet.ServiceFacilityId, PrescriberLocations.ServiceFacilityId))
                        WHERE presc.PatientId = ?PatientId 
                        ORDER BY presc.PrescriptionId DESC 
                        LIMIT 1";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            DataSet dataSet = this.Client.GetDataSet(strSql, oParameters, tableNames: "Prescriptions");
            // Detail rows are fetched only when the header query returned at least one row. A null
            // or empty result is returned as it is, without a PrescriptionDetails table.
            if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                // Distinct keeps the id list unique however many rows the header table holds, so
                // each prescription's details are requested once.
                List<int> prescriptionIds = dataSet.Tables[0].AsEnumerable().
                            Select(row => Convert.ToInt32(row["PrescriptionId"])).
                            Distinct().ToList();

                DataSet prescriptionDetailsDataSet = this.Client.PrescriptionDetails.GetByPrescriptionIds(prescriptionIds);

                if (prescriptionDetailsDataSet != null && prescriptionDetailsDataSet.Tables.Contains("PrescriptionDetails"))
                {
                    // Copy is needed because a DataTable that already belongs to one DataSet
                    // cannot be added to another. The result then carries both a "Prescriptions"
                    // table and a "PrescriptionDetails" table.
                    dataSet.Tables.Add(prescriptionDetailsDataSet.Tables["PrescriptionDetails"].Copy());
                }
            }

            return dataSet;
        }

        /// <summary>
        /// Returns the raw header row for the id; GetByPrescriptionId stores it as the
        /// "PatientPrescription" table.
        /// </summary>
        public DataRow GetById(int nPrescriptionId)
        {
            string strSql = "SELECT * FROM Prescriptions WHERE PrescriptionId = ?prescriptionid;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?prescriptionid", nPrescriptionId }
            };

            return this.Client.GetDataRow(strSql, oParameters);
        }

        /// <summary>
        /// Reads the pharmacy guid from the detail row joined to the header.
        /// </summary>
        public string GetPharmacyGuidById(int nPrescriptionId)
        {
            string strPharmacyGuid = "";

            string strSql = "SELECT PD.PharmacyGuId FROM Prescriptions P INNER JOIN PrescriptionDetails PD ON P.PrescriptionId = PD.PrescriptionId WHERE P.PrescriptionId = ?prescriptionid;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?prescriptionid", nPrescriptionId }
            };

            strPharmacyGuid = this.Client.GetValue<string>(strSql, oParameters);
            // A null result, from no detail row or a null column, becomes "" so callers can test
            // Length without a null check.
            if (strPharmacyGuid == null)
            {
                return "";
            }

            return strPharmacyGuid;
        }

        /// <summary>
        /// Returns the header with its pharmacy fields taken from the pharmacy cache instead of its
        /// own columns. The inner join to PharmaciesFromPrescribeService means no row comes back
        /// when the detail's pharmacy guid is not cached. The header's own PrescriberId is kept as
        /// Old_PrescriberId. PrescriberId is replaced by the provider found through the detail's
        /// ProviderId, then through its provider name, or else 0.
        /// </summary>
        public DataRow GetByIdFromPrescribeService(int nPrescriptionId)
        {
            string strSql = @"SELECT 
                            P.PrescriberId As Old_PrescriberId, P.StaffId, P.PrescriberLocationId, P.PrescriptionId, P.PrescribedDate, P.Allergies, P.Comments, PFPS.Pharmacy_StoreName As PharmName, PFPS.Pharmacy_City As PharmCity,
                            PFPS.Pharmacy_Address1 As PharmLocation, PFPS.Pharmacy_Address2 As PharmAddress, PFPS.Pharmacy_Telephone1 As PharmPhone, PFPS.Pharmacy_Fax As PharmFax, PD.ServiceFacilityId,
                            PD.Provider,
                            CASE WHEN PROV_BY_ID.ProviderId IS NULL
                                THEN
                                CASE WHEN PROV_BY_NAME.ProviderId IS NULL
                                    THEN
                                        0
                                    ELSE
                                        PROV_BY_NAME.ProviderId
                                    END
                                ELSE
                                    PROV_BY_ID.ProviderId
                            END AS PrescriberId
                        FROM Prescriptions P
                            INNER JOIN PrescriptionDetails PD ON P.PrescriptionId = PD.PrescriptionId
                            INNER JOIN PharmaciesFromPrescribeService PFPS ON PD.PharmacyGuId = PFPS.PharmacyGuId
                            LEFT JOIN Providers PROV_BY_ID ON PD.ProviderID = PROV_BY_ID.ProviderID
                            LEFT JOIN Providers PROV_BY_NAME ON PD.Provider = PROV_BY_NAME.Provider
                        WHERE P.PrescriptionId =?prescriptionid;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>
            {
                { "?prescriptionid", nPrescriptionId }
            };

            return this.Client.GetDataRow(strSql, oParameters);
        }

        /// <summary>
        /// Lists detail rows across all patients that carry a PrescriptionGuid and have either
        /// Status "Success" or "Verified", or Destination "Print". The provider name prefers the
        /// Providers table and falls back to the text stored on the detail.
        /// </summary>
        public DataSet GetDetailsWithGuid()
        {
            string strSql = @"
                SELECT PrescriptionDetails.PrescriptionDetailId,
                    PrescriptionDetails.PrescriptionId,
                    Prescriptions.PatientId,
                    Prescriptions.PrescribedDate,
                    PrescriptionDetails.MedName,
                    PrescriptionDetails.Instructions,
                    PrescriptionDetails.Refills,
                    IFNULL(Providers.Provider, PrescriptionDetails.Provider) AS Provider,
                    PrescriptionDetails.DrugId,
                    PrescriptionDetails.PrescriptionGuid,
                    PrescriptionDetails.CMedicationId,
                    PrescriptionDetails.Status,
                    PrescriptionDetails.Destination,
                    PrescriptionDetails.Archive
                FROM Prescriptions
                    INNER JOIN PrescriptionDetails ON(PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId)
                    LEFT JOIN Providers ON(Providers.ProviderId = PrescriptionDetails.ProviderId)
                WHERE PrescriptionDetails.PrescriptionGuid != ''
                    AND (PrescriptionDetails.Status IN('Success', 'Verified') OR PrescriptionDetails.Destination = 'Print');";

            return this.Client.GetDataSet(strSql);
        }

        /// <summary>
        /// Gathers four views of one prescription into a single DataSet: the pharmacy guid, the raw
        /// header, the header with cached pharmacy data, and its detail rows. Each view is stored
        /// under a fixed table name, so the set is read by table name rather than by position.
        /// </summary>
        public DataSet GetByPrescriptionId(int nPrescriptionId)
        {
            DataSet oDataSet = new DataSet();

            oDataSet.AddDataTables(this.Client.Prescriptions.GetPharmacyGuidById(nPrescriptionId), tableName: "PharmacyGuid");
            oDataSet.AddDataTables(this.Client.Prescriptions.GetById(nPrescriptionId), tableName: "PatientPrescription");
            oDataSet.AddDataTables(this.Client.Prescriptions.GetByIdFromPrescribeService(nPrescriptionId), tableName: "PrescriptionFromPrescribeService");
            oDataSet.AddDataTables(this.Client.PrescriptionDetails.GetByPrescriptionId(nPrescriptionId), tableNames: "PrescriptionDetails");

            return oDataSet;
        }

        /// <summary>
        /// Refreshes one patient from the prescribing service, with updates allowed throughout. It
        /// downloads headers first, then the patient's details and clinical medications, then
        /// allergies. The same service timestamp is passed as both the start and the end of the
        /// patient query.
        /// </summary>
        public void DownloadPrescriptions(int nPatientId, bool bShowDeleted)
        {
            try
            {
                // Order matters here: DownloadPatientPrescriptions adds details only for headers
                // that already exist, so DownloadPrescriptions has to run first.
                DateTime dtLastDownloadDateTime = this.Client.Prescribe.GetNewCropDateTime();

                this.DownloadPrescriptions(dtLastDownloadDateTime);

                this.DownloadPatientPrescriptions(nPatientId, dtLastDownloadDateTime, dtLastDownloadDateTime, true);

                this.DownloadPatientAllergies(nPatientId, true);
            }
            catch (Exception exc)
            {
                // Any failure in the three steps is rethrown as a plain Exception carrying only
                // the inner message. The original exception is not attached as InnerException, so
                // its type and stack trace are not passed on.
                throw (new Exception(string.Format("DownloadPrescriptions failed: \nMessage: {0}", exc.Message)));
            }
        }

        /// <summary>
        /// Mirrors the service's prescription list into header rows. "New" rows are keyed by
        /// PrescriptionGuid, and "Renewal" rows are keyed by RefillRequestGuid. A row whose key
        /// already exists locally is not inserted again, so repeated downloads add no duplicates.
        /// </summary>
        private void DownloadPrescriptions(DateTime dtDate)
        {
            DataTable dataTable = this.Client.Prescribe.GetPrescriptions(dtDate);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow drRow in dataTable.Rows)
                {
                    string strPrescriptionGuid = Convert.ToString(drRow["PrescriptionGuid"]);
                    string strRefillRequestGuid = Convert.ToString(drRow["RefillRequestGuid"]);
                    string strType = Convert.ToString(drRow["Type"]);
                    DateTime dtPrescriptionDate = Convert.ToDateTime(drRow["PrescriptionDate"]);

                    // The comparison is exact and case-sensitive. A Type of "new", or any value
                    // other than "New" or "Renewal", is skipped.
                    if (strType == "New")
                    {
                        if (this.GetIdByPrescriptionGuid(strPrescriptionGuid) < 1)
                        {
                            this.Insert(strPrescriptionGuid, "", strType, dtPrescriptionDate);
                        }
                    }
                    else if (strType == "Renewal")
                    {
                        if (this.GetIdByRefillRequestGuid(strRefillRequestGuid) < 1)
                        {
                            // For a renewal, the saved date is the pharmacy's response time from
                            // the pending refill message when that message exists and its
                            // ResponseDateTime is not null. Otherwise the service's
                            // PrescriptionDate is kept.
                            DataRow drPendingMessage = this.Client.PendingPrescriptionMessages.GetByRefillRequestGuid(strRefillRequestGuid);
                            if (drPendingMessage != null && drPendingMessage["ResponseDateTime"] != DBNull.Value)
                            {
                                dtPrescriptionDate = Convert.ToDateTime(drPendingMessage["ResponseDateTime"]);
                            }

                            this.Insert("", strRefillRequestGuid, strType, dtPrescriptionDate);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes each prescription the service reports for the patient in the given window. For
        /// every row it resolves the prescriber, adds a detail row the first time a known header is
        /// seen (or updates an existing non-refill detail), and then creates or updates the
        /// matching clinical medication. bAllowUpdates only controls changes to existing clinical
        /// medications; detail rows are written either way.
        /// </summary>
        private void DownloadPatientPrescriptions(int nPatientId, DateTime dtStart, DateTime dtEnd, bool bAllowUpdates)
        {
            // Set when any row reports drug type "f" in either case. It is checked once after the
            // loop, so the practice setting changes at most once per call.
            bool bNeedToUpdateDBType = false;

            DataTable dataTable = this.Client.Prescribe.GetPrescriptionDetails(nPatientId, dtStart, dtEnd);
            foreach (DataRow drRow in dataTable.Rows)
            {
                string strPrescriptionGuid = Convert.ToString(drRow["PrescriptionGuid"]);
                string strOriginalPrescriptionGuid = Convert.ToString(drRow["OriginalPrescriptionGuid"]);
                string strOrderGuid = Convert.ToString(drRow["OrderGuid"]);
                DateTime dtPrescriptionDate = Convert.ToDateTime(drRow["PrescriptionDate"]);
                string strArchive = Convert.ToString(drRow["Archive"]);
                int nPrescriberId = Convert.ToInt32(drRow["PrescriberId"]);
                int nPrescriberMidLevelId = Convert.ToInt32(drRow["PrescriberMidLevelId"]);
                string strPrescriberName = Convert.ToString(drRow["PrescriberName"]).Trim();
                int nUserId = Convert.ToInt32(drRow["UserId"]);
                int nLocationId = Convert.ToInt32(drRow["LocationId"]);
                string strLocationName = Convert.ToString(drRow["LocationName"]);
                int nDrugId = 0;
                string strDrugInfo = Convert.ToString(drRow["DrugInfo"]);
                string strDispense = Convert.ToString(drRow["Dispense"]);
                string strScheduleLevel = Convert.ToString(drRow["ScheduleLevel"]);
                string strInstructions = Convert.ToString(drRow["Instructions"]);
                string strInstructionsNew = Convert.ToString(drRow["AdditionalInstructions"]);
                string strRefills = Convert.ToString(drRow["Refills"]);
                string strStatus = Convert.ToString(drRow["Status"]);
                string strDestination = Convert.ToString(drRow["Destination"]);
                string strPharmacyNcpdp = Convert.ToString(drRow["PharmacyNCPDP"]);
                string strPharmacyGuid = "";
                int nCMedicationId = Convert.ToInt32(drRow["CMedicationId"]);
                // A medication counts as active unless Archive is exactly "Y".
                bool bCMedicationIsActive = Convert.ToString(drRow["Archive"]) != "Y";
                int nPrescriptionDetailId = 0;

                // TryParse leaves nDrugId at 0 when DrugId is empty or not numeric, where
                // Convert.ToInt32 would throw.
                Int32.TryParse(Convert.ToString(drRow["DrugId"]), out nDrugId);

                string strScheduleLevel2 = Convert.ToString(drRow["ScheduleLevel2"]);
                string strDrugType = Convert.ToString(drRow["DrugTypeID"]);
                if (strDrugType.ToLower() == "f")
                {
                    bNeedToUpdateDBType = true;
                }

                if (strScheduleLevel2 == null)
                {
                    strScheduleLevel2 = "";
                }

                string strPrintLeaflet = Convert.ToString(drRow["PrintLeaflet"]);
                if (strPrintLeaflet == null)
                {
                    strPrintLeaflet = "";
                }

                string strNDC = Convert.ToString(drRow["NDC"]);

                bool bRefill = this.IsRefill(strPrescriptionGuid);

                // A value below 1 means DownloadPrescriptions created no header for this guid. In
                // that case no detail row is written below, and only the clinical medication step
                // can still run.
                int nPrescriptionId = this.GetIdByPrescriptionGuid(strPrescriptionGuid);

                // Prescriber fallback chain: the service's id, then a provider whose full name
                // matches, then a first and last name taken from a name of three or more parts.
                if (nPrescriberId < 1)
                {
                    nPrescriberId = this.Client.Providers.GetIdByName(strPrescriberName);
                }

                if (nPrescriberId < 1)
                {
                    // The name is split on single spaces and parts 0 and 2 are used, so "First M
                    // Last" searches last name "Last" and first name "First". A two-part name such
                    // as "First Last" skips this lookup and leaves nPrescriberId below 1. Double
                    // spaces produce empty parts and shift the positions.
                    string[] arrName = strPrescriberName.Split(' ');
                    if (arrName.Length >= 3)
                    {
                        string strFirstName = arrName[0];
                        string strLastName = arrName[2];
                        nPrescriberId = this.Client.Providers.GetIdByLastNameAndFirstName(strLastName, strFirstName);
                    }
                }

                // When a mid-level prescriber is reported, the mid-level replaces the resolved
                // prescriber only if both supervision flags are set and the mid-level's
                // supervising provider is the one already resolved. Otherwise the resolved
                // prescriber stays.
                if (nPrescriberMidLevelId > 0)
                {
                    bool bRequireSupervising = this.Client.ProviderCredentials.GetRequireSupervising(nPrescriberMidLevelId);
                    bool bSupervisingRequired = this.Client.Providers.GetSupervisingProviderRequiredById(nPrescriberMidLevelId);
                    int nSupervisingId = this.Client.ProviderCredentials.GetSupervisingIdByProviderId(nPrescriberMidLevelId);
                    if (bRequireSupervising && bSupervisingRequired && nSupervisingId == nPrescriberId)
                    {
                        nPrescriberId = nPrescriberMidLevelId;
                        strPrescriberName = this.Client.Providers.GetNameById(nPrescriberMidLevelId);
                    }
                }

                if (nPrescriptionId > 0)
                {
                    // Only the first download of a header creates its detail row; later downloads
                    // find the detail id and at most update it.
                    nPrescriptionDetailId = this.Client.PrescriptionDetails.GetIdByPrescriptionId(nPrescriptionId);
                    if (nPrescriptionDetailId < 1)
                    {
                        // When the pharmacy's NCPDP is not in the local cache, the pharmacy is
                        // fetched from the service and cached. Nullable columns receive null where
                        // the service row holds DBNull.
                        if (strPharmacyNcpdp.Length > 0)
                        {
                            strPharmacyGuid = this.Client.PharmaciesFromPrescribeService.GetPharmacyGuidByPharmacyNCPDP(strPharmacyNcpdp);
                            if (strPharmacyGuid.Length == 0)
                            {
                                DataRow drPharmacy = this.Client.Prescribe.GetPharmacyByNCPDP(strPharmacyNcpdp);
                                if (drPharmacy != null)
                                {
                                    this.Client.PharmaciesFromPrescribeService.Insert(
                                        Convert.ToString(drPharmacy["Guid"]),
                                        drPharmacy.IsNull("ID") ? null : Convert.ToInt32(drPharmacy["ID"]),
                                        Convert.ToString(drPharmacy["Status"]),
                                        Convert.ToString(drPharmacy["NCPDP"]),
                                        Convert.ToString(drPharmacy["Store"]),
                                        Convert.ToString(drPharmacy["StoreName"]),
                                        Convert.ToString(drPharmacy["Address1"]),
                                        Convert.ToString(drPharmacy["Address2"]),
                                        Convert.ToString(drPharmacy["Telephone1"]),
                                        Convert.ToString(drPharmacy["Telephone2"]),
                                        Convert.ToString(drPharmacy["Fax"]),
                                        Convert.ToString(drPharmacy["PhoneAlt1"]),
                                        Convert.ToString(drPharmacy["PhoneAlt2"]),
                                        Convert.ToString(drPharmacy["PhoneAlt3"]),
                                        Convert.ToString(drPharmacy["PhoneAlt4"]),
                                        Convert.ToString(drPharmacy["PhoneAlt5"]),
                                        Convert.ToString(drPharmacy["City"]),
                                        drPharmacy.IsNull("StateID") ? null : Convert.ToInt32(drPharmacy["StateID"]),
                                        Convert.ToString(drPharmacy["Zip"]),
                                        drPharmacy.IsNull("TouchDate") ? null : Convert.ToDateTime(drPharmacy["TouchDate"]),
                                        Convert.ToString(drPharmacy["StateAbbr"]),
                                        drPharmacy.IsNull("TypeID") ? null : Convert.ToInt32(drPharmacy["TypeID"]),
                                        drPharmacy.IsNull("DetailTypeID") ? null : Convert.ToInt32(drPharmacy["DetailTypeID"])
                                    );
                                }
                            }
                        }

                        // Headers created by DownloadPrescriptions have no PatientId, so the
                        // patient link is set here along with the first detail row.
                        this.UpdatePatientIdById(nPrescriptionId, nPatientId);

                        // When the service gives no user, the user linked to the resolved
                        // prescriber is used.
                        if (nUserId < 1)
                        {
                            nUserId = this.Client.Providers.GetUserIdById(nPrescriberId);
                        }

                        nPrescriptionDetailId = this.Client.PrescriptionDetails.Insert(nPrescriptionId, nPrescriberId, strPrescriberName, nUserId, nLocationId, strLocationName, strPharmacyGuid, nDrugId, strDrugInfo, strDispense, strScheduleLevel,
                            strInstructions, strRefills, strStatus, strDestination, strArchive, strPrescriptionGuid, nCMedicationId, strScheduleLevel2, strPrintLeaflet);
                    }
                    else if (!bRefill)
                    {
                        // Refill prescriptions are not updated here. UpdateRefillRequestStatus
                        // updates their detail from the refill response instead.
                        this.Client.PrescriptionDetails.Update(nPrescriptionDetailId, strStatus, strDestination, strArchive, strScheduleLevel2, strPrintLeaflet);
                    }
                }

                // The clinical medication is synced in two cases: the row is not archived as "C"
                // and has no order (OrderGuid equals the string form of default(Guid)), or a local
                // header exists and the status is not "Error". A row archived as "C" with no local
                // header is therefore skipped.
                if ((Convert.ToString(drRow["Archive"]) != "C" && strOrderGuid == default(Guid).ToString()) ||
                    (nPrescriptionId > 0 && strStatus != "Error"))
                {
                    // Update CMedications
                    if (!this.Client.ClinicalMedications.ExistsWithIdAndEmptyGuid(nPatientId, nCMedicationId))
                    {
                        // The service's CMedicationId is kept only if the patient has a local
                        // medication with that id and an empty guid. Otherwise the id is looked up
                        // by prescription guid or original guid, and a result below 1 leads to an
                        // insert.
                        nCMedicationId = this.Client.ClinicalMedications.GetIdByPatientIdAndOriginalGuid(nPatientId, strPrescriptionGuid, strOriginalPrescriptionGuid);
                    }

                    if (nCMedicationId < 1)
                    {
                        // The new clinical medication is linked to nPrescriptionDetailId, which
                        // stays 0 when no local header exists for this row.
                        nCMedicationId = this.Client.ClinicalMedications.Insert(nPatientId, dtPrescriptionDate, bCMedicationIsActive, strDrugInfo, strDispense, strInstructions, strInstructionsNew, strRefills, strPrescriberName, nPrescriberId, nDrugId,
                                strPrescriptionGuid, strOriginalPrescriptionGuid, nPrescriptionDetailId, strNDC, strDrugType);
                    }
                    else if (bAllowUpdates)
                    {
                        this.Client.ClinicalMedications.UpdatePrescriptions(nPatientId, nCMedicationId, strInstructions, strInstructionsNew, bCMedicationIsActive, strPrescriptionGuid, strOriginalPrescriptionGuid, strNDC, strDrugType);

                        if (bCMedicationIsActive)
                        {
                            this.Client.ClinicalMedications.Delete(nPatientId, nCMedicationId, true);
                        }
                    }
                }
            }

            // After all rows are processed, a practice on a different drug database type is
            // switched to "F" once if any row reported drug type "f".
            if (bNeedToUpdateDBType && this.Client.Prescribe.GetPracticeDrugDBType() != DrugDatabaseType.FDB)
            {
                // run DBTypeId again to update practice
                this.Client.Prescribe.UpdatePracticeNewCropDBType("F");
            }
        }

        /// <summary>
        /// Syncs the patient's allergies from the service in two passes, coded and then free-text,
        /// collecting the local id of every allergy seen. With bAllowUpdates set, existing
        /// allergies are updated, and any id from GetIdsByPatientIdForNewPrescription not seen in
        /// either pass is marked inactive. With it cleared, missing allergies are inserted and
        /// existing ones are left as they are.
        /// </summary>
        private void DownloadPatientAllergies(int nPatientId, bool bAllowUpdates)
        {
            List<int> clinicalAllergyIds = new List<int>();

            bool bNeedToUpdateDBType = false;

            DataTable dataTable = this.Client.Prescribe.GetPatientAllergies(nPatientId);
            foreach (DataRow drRow in dataTable.Rows)
            {
                int nClinicalAllergyId = 0;
                int nAllergyId = Convert.ToInt32(drRow["AllergyId"]);
                // The "(Not Checked)" marker is removed before matching, so the same allergy is
                // found by name whether or not the service added the marker.
                string strAllergy = Convert.ToString(drRow["Allergy"]).Replace("(Not Checked)", "");
                DateTime dtEntryDate = Convert.ToDateTime(drRow["EntryDate"]);
                string strConceptType = Convert.ToString(drRow["ConceptType"]);
                int nConceptId = Convert.ToInt32(drRow["ConceptId"]);
                string strSeverity = Convert.ToString(drRow["Severity"]);
                string strComments = Convert.ToString(drRow["Comment"]);
                // An allergy counts as coded when its AllergyId is above 0. An id of 0 can only be
                // matched by name below.
                bool bCoded = (Convert.ToInt32(drRow["AllergyId"]) > 0);
                string strDBTypeId = Convert.ToString(drRow["DBTypeId"]);
                
                if (strDBTypeId.ToLower() == "f")
                {
                    bNeedToUpdateDBType = true;
                }

                // Matching order: by drug id for coded allergies, then by patient and allergy
                // name. A new row is inserted only when both lookups fail.
                if (nAllergyId > 0)
                {
                    nClinicalAllergyId = this.Client.ClinicalAllergies.GetIdByPatientIdAndDrugId(nPatientId, nAllergyId);
                }

                if (nClinicalAllergyId < 1)
                {
                    nClinicalAllergyId = this.Client.ClinicalAllergies.GetIdByPatientIdAndAllergy(nPatientId, strAllergy, true);
                }

                if (nClinicalAllergyId < 1)
                {
                    nClinicalAllergyId = this.Client.ClinicalAllergies.Insert(nPatientId, this.Client.JaltaLioClock.GetServerDateTime(), strAllergy, strConceptType, "", true,
                        strSeverity, strComments, bCoded, nAllergyId, nConceptId.ToString(), strDrugDBTypeId: strDBTypeId);
                }
                else if (bAllowUpdates)
                {
                    this.Client.ClinicalAllergies.UpdateInfo(nPatientId, nClinicalAllergyId, strAllergy, strConceptType, true, strSeverity, strComments, bCoded, nAllergyId,
                        nConceptId.ToString(), strDrugDBTypeId: strDBTypeId);
                    this.Client.ClinicalAllergies.Delete(nPatientId, nClinicalAllergyId, true);
                }

                // The id is added whether the allergy was inserted or matched, so the deactivation
                // step below leaves it active.
                clinicalAllergyIds.Add(nClinicalAllergyId);
            }

            if (bNeedToUpdateDBType && this.Client.Prescribe.GetPracticeDrugDBType() != DrugDatabaseType.FDB)
            {
                // run DBTypeId again to update practice
                this.Client.Prescribe.UpdatePracticeNewCropDBType("F");
            }

            // Free-text allergies carry the local id in JaltaLioId. A value below 1 means the
            // allergy exists only in the service, so it is inserted uncoded, with no concept type,
            // concept id or drug id.
            dataTable = this.Client.Prescribe.GetPatientFreeTextAllergies(nPatientId);
            foreach (DataRow drRow in dataTable.Rows)
            {
                int nClinicalAllergyId = Convert.ToInt32(drRow["JaltaLioId"]);
                string strAllergy = Convert.ToString(drRow["Allergy"]);
                string strSeverity = Convert.ToString(drRow["Severity"]);
                string strComments = Convert.ToString(drRow["Comment"]);

                if (nClinicalAllergyId < 1)
                {
                    nClinicalAllergyId = this.Client.ClinicalAllergies.Insert(nPatientId, this.Client.JaltaLioClock.GetServerDateTime(), strAllergy, "", "", true,
                        strSeverity, strComments, false, 0, "");
                }
                else if (bAllowUpdates)
                {
                    this.Client.ClinicalAllergies.UpdateSeverityAndComments(nPatientId, nClinicalAllergyId, strSeverity, strComments);
                    this.Client.ClinicalAllergies.Delete(nPatientId, nClinicalAllergyId, true);
                }    

                clinicalAllergyIds.Add(nClinicalAllergyId);
            }

            // Deactivation runs only when updates are allowed, so DownloadRefillRequest, which
            // passes false, never deactivates allergies.
            if (bAllowUpdates)
            {
                List<int> olddrgids = this.Client.ClinicalAllergies.GetIdsByPatientIdForNewPrescription(nPatientId);
                foreach (int clinicalAllergyRow in olddrgids)
                {
                    if (!clinicalAllergyIds.Contains(clinicalAllergyRow))
                    {
                        this.Client.ClinicalAllergies.UpdateActive(nPatientId, clinicalAllergyRow, false);
                    }
                }
            }
        }

        /// <summary>
        /// Pulls one refill request's pharmacy response and applies it. It returns 1 when the
        /// service gives no status row and 2 when the pharmacy has not answered yet, both before
        /// anything is written. Otherwise it downloads headers, applies the response, downloads the
        /// patient's data when nPatientId is above 0, and returns a
        /// DownloadPatientRefillRequestResponse value cast to int.
        /// </summary>
        public int DownloadRefillRequest(int nPatientId, string strRefillRequestGuid)
        {
            DownloadPatientRefillRequestResponse response = DownloadPatientRefillRequestResponse.REFILL_RESPONSE_NOT_RETRIEVED;
            
            DataRow drRefillRequest = this.Client.Prescribe.GetRefillRequestStatus(strRefillRequestGuid);
            if (drRefillRequest == null)
            {
                // Error retrieving the response from NewCrop
                return 1;
            }

            string strResponseCode = Convert.ToString(drRefillRequest["ResponseCode"]);
            if (strResponseCode == "")
            {
                // No response received yet from the pharmacy for this refill request
                return 2;
            }

            // Headers are downloaded first so that the renewal header for this refill guid exists
            // when UpdateRefillRequestStatus looks it up.
            DateTime dtLastDownloadDateTime = this.Client.Prescribe.GetNewCropDateTime();

            this.DownloadPrescriptions(dtLastDownloadDateTime);

            this.UpdateRefillRequestStatus(strRefillRequestGuid, drRefillRequest);

            // Both downloads run with updates disabled, so existing clinical medications and
            // allergies are left unchanged and no allergy is deactivated. A patient id of 0 or
            // less skips both downloads.
            if (nPatientId > 0)
            {
                this.DownloadPatientPrescriptions(nPatientId, dtLastDownloadDateTime, dtLastDownloadDateTime, false);

                this.DownloadPatientAllergies(nPatientId, false);
            }

            // The status is applied a second time because the renewal's detail row may only have
            // been created by the patient download. That second pass can reach the
            // PrescriptionDetails update the first pass skipped.
            this.UpdateRefillRequestStatus(strRefillRequestGuid, drRefillRequest);

            // "A" is the accepted code. An accepted refill whose guid already marks a clinical
            // medication for the patient reports MEDICATION_NOT_ADDED, otherwise SUCCESS; every
            // other code reports REFILL_RESPONSE_NOT_ACCEPTED.
            if (strResponseCode == "A")
            {
                // Check if there's already a clinical med with that refill SURESCRIPTS ID / NewCrop Matching ID
                if (this.Client.ClinicalMedications.ExistsWithRefillGuid(nPatientId, strRefillRequestGuid))
                {
                    response = DownloadPatientRefillRequestResponse.MEDICATION_NOT_ADDED;
                }
                else
                {
                    response = DownloadPatientRefillRequestResponse.SUCCESS;
                }
            }
            else
            {
                response = DownloadPatientRefillRequestResponse.REFILL_RESPONSE_NOT_ACCEPTED;
            }

            return (int)response;
        }

        /// <summary>
        /// Fetches the current status of one refill request from the service and applies it. A null
        /// status row leaves local data unchanged.
        /// </summary>
        public void UpdateRefillRequestStatus(string strRefillRequestGuid)
        {
            DataRow drRefillRequest = this.Client.Prescribe.GetRefillRequestStatus(strRefillRequestGuid);

            this.UpdateRefillRequestStatus(strRefillRequestGuid, drRefillRequest);
        }

        /// <summary>
        /// Copies a refill response onto local data when a header exists for the refill guid and
        /// the response carries a prescription guid. A header still missing its guid receives it
        /// only when a pending message exists, and a patient download is then logged for that
        /// message's patient and date. The detail row is then updated with the response codes and
        /// sent status.
        /// </summary>
        private void UpdateRefillRequestStatus(string strRefillRequestGuid, DataRow dataRow)
        {
            if (dataRow != null)
            {
                string strResponseCode = Convert.ToString(dataRow["ResponseCode"]);
                string strResponseFreeText = Convert.ToString(dataRow["ResponseFreeText"]);
                // A DBNull response time is kept as null, because Convert.ToDateTime would throw
                // on DBNull.
                DateTime? dtResponseDate = dataRow.IsNull("ResponseDateTime") ? null : Convert.ToDateTime(dataRow["ResponseDateTime"]);
                string strSentStatus = Convert.ToString(dataRow["SentStatus"]);
                string strSentStatusMessage = Convert.ToString(dataRow["SentStatusMessage"]);
                string strPrescriptionGuid = Convert.ToString(dataRow["PrescriptionGuid"]);

                // This is read before any write below, so it reflects the header as it stood when
                // the call began.
                bool bHasEmptyPrescriptionGuid = this.HasEmptyPrescriptionGuid(strRefillRequestGuid);

                int nPrescriptionId = this.GetIdByRefillRequestGuid(strRefillRequestGuid);
                if (nPrescriptionId > 0 && strPrescriptionGuid.Length > 0)
                {
                    if (bHasEmptyPrescriptionGuid)
                    {
                        int nPendingMessageId = 0;
                        int nPatientId = 0;
                        // Server time is the default message date; it is replaced by the pending
                        // message's date when one is found.
                        DateTime dtMessageDate = this.Client.JaltaLioClock.GetServerDateTime();

                        DataRow drPendingMessage = this.Client.PendingPrescriptionMessages.GetByRefillRequestGuid(strRefillRequestGuid);
                        if (drPendingMessage != null)
                        {
                            nPendingMessageId = Convert.ToInt32(drPendingMessage["pendingmessageid"]);
                            nPatientId = Convert.ToInt32(drPendingMessage["PatientId"]);
                            dtMessageDate = Convert.ToDateTime(drPendingMessage["messagedate"]);
                        }

                        // Without a pending message the header guid is not written, even though it
                        // is still empty.
                        if (nPendingMessageId > 0)
                        {
                            this.Client.PatientPrescriptionDownloads.Insert(nPatientId, dtMessageDate);

                            this.UpdatePrescriptionGuidById(nPrescriptionId, strPrescriptionGuid);
                        }
                    }

                    int nPrescriptionDetailId = this.Client.PrescriptionDetails.GetIdByPrescriptionId(nPrescriptionId);
                    if (nPrescriptionDetailId > 0)
                    {
                        this.Client.PrescriptionDetails.Update(nPrescriptionDetailId, strResponseCode, strResponseFreeText, strSentStatus, strSentStatusMessage);
                    }
                }

                // An empty response code means the pharmacy has not answered, so the pending
                // message is kept for a later check. Otherwise the message is updated with the
                // response and then deleted, so a later call finds no pending message and does not
                // write the header guid.
                if (strResponseCode != "")
                {
                    this.Client.PendingPrescriptionMessages.UpdateByRefillRequestGuid(strRefillRequestGuid, strResponseCode, strResponseFreeText, dtResponseDate, strSentStatus, strSentStatusMessage);

                    this.Client.PendingPrescriptionMessages.DeleteByRefillRequestGuid(strRefillRequestGuid);
                }
            }
        }

        /// <summary>
        /// Polls the service for open refill requests and queues each new one as a "Refill Request"
        /// pending message, caching its pharmacy along the way. It returns true when it added
        /// either a pharmacy to the cache or a pending message, so callers can tell whether
        /// anything changed.
        /// </summary>
        public bool DownloadRefillRequest()
        {
            bool bHasNewData = false;

            DataTable dataTable = this.Client.Prescribe.GetRefillRequests();
            foreach (DataRow drRow in dataTable.Rows)
            {
                // The service's RefillRequestId column is used as the refill request guid that
                // links pending messages, renewal headers and clinical medications.
                string strRefillRequestGuid = Convert.ToString(drRow["RefillRequestId"]);
                DateTime dtDate = Convert.ToDateTime(drRow["Date"]);
                int nPrescriberId = Convert.ToInt32(drRow["PrescriberId"]);
                string strPrescriberName = Convert.ToString(drRow["PrescriberName"]);
                int nLocationId = Convert.ToInt32(drRow["LocationId"]);
                string strLocationName = Convert.ToString(drRow["LocationName"]);
                int nPatientId = Convert.ToInt32(drRow["PatientId"]);
                string strPatientLastName = Convert.ToString(drRow["PatientLastName"]);
                string strPatientFirstName = Convert.ToString(drRow["PatientFirstName"]);
                DateTime dtPatientDOB = Convert.ToDateTime(drRow["PatientDOB"]);
                string strDrugInfo = Convert.ToString(drRow["DrugInfo"]);
                string strPharmacyNcpdp = Convert.ToString(drRow["PharmacyNCPDP"]);
                string strPharmacyGuid = "";
                string strDispense = Convert.ToString(drRow["dispense"]);
                string strRefills = Convert.ToString(drRow["refills"]);
               
                // An empty NCPDP skips the pharmacy lookup, and the pending message is then saved
                // with an empty pharmacy guid.
                if (strPharmacyNcpdp.Length > 0)
                {
                    strPharmacyGuid = this.Client.PharmaciesFromPrescribeService.GetPharmacyGuidByPharmacyNCPDP(strPharmacyNcpdp);
                    if (strPharmacyGuid.Length == 0)
                    {
                        DataRow drPharmacy = this.Client.Prescribe.GetPharmacyByNCPDP(strPharmacyNcpdp);
                        if (drPharmacy != null)
                        {
                            this.Client.PharmaciesFromPrescribeService.Insert(
                                Convert.ToString(drPharmacy["Guid"]),
                                drPharmacy.IsNull("ID") ? null : Convert.ToInt32(drPharmacy["ID"]), 
                                Convert.ToString(drPharmacy["Status"]), 
                                Convert.ToString(drPharmacy["NCPDP"]), 
                                Convert.ToString(drPharmacy["Store"]),
                                Convert.ToString(drPharmacy["StoreName"]), 
                                Convert.ToString(drPharmacy["Address1"]), 
                                Convert.ToString(drPharmacy["Address2"]),
                                Convert.ToString(drPharmacy["Telephone1"]), 
                                Convert.ToString(drPharmacy["Telephone2"]), 
                                Convert.ToString(drPharmacy["Fax"]),
                                Convert.ToString(drPharmacy["PhoneAlt1"]), 
                                Convert.ToString(drPharmacy["PhoneAlt2"]), 
                                Convert.ToString(drPharmacy["PhoneAlt3"]),
                                Convert.ToString(drPharmacy["PhoneAlt4"]), 
                                Convert.ToString(drPharmacy["PhoneAlt5"]), 
                                Convert.ToString(drPharmacy["City"]), 
                                drPharmacy.IsNull("StateID") ? null : Convert.ToInt32(drPharmacy["StateID"]),
                                Convert.ToString(drPharmacy["Zip"]), 
                                drPharmacy.IsNull("TouchDate") ? null : Convert.ToDateTime(drPharmacy["TouchDate"]),
                                Convert.ToString(drPharmacy["StateAbbr"]), 
                                drPharmacy.IsNull("TypeID") ? null : Convert.ToInt32(drPharmacy["TypeID"]), 
                                drPharmacy.IsNull("DetailTypeID") ? null : Convert.ToInt32(drPharmacy["DetailTypeID"])
                            );

                            bHasNewData = true;
                        }
                    }
                }

                // A refill guid that is already queued is skipped, so polling the same open
                // request many times adds only one message.
                if (this.Client.PendingPrescriptionMessages.GetIdByRefillRequestGuid(strRefillRequestGuid) < 1)
                {
                    this.Client.PendingPrescriptionMessages.Insert(dtDate, "Refill Request", nPrescriberId, strPrescriberName, nLocationId, strLocationName, nPatientId, strPatientLastName, strPatientFirstName,
                        dtPatientDOB, strDrugInfo, strPharmacyGuid, "", strRefillRequestGuid, "", strDispense, strRefills);

                    bHasNewData = true;
                }
            }

            return bHasNewData;
        }
    }
}
