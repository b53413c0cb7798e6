/*
 * Reads and writes a patient's immunization entries in the clinicalimmunizations table through
 * Client, joining the immunizations, vaccines, provider and coded-list tables to shape rows for a
 * list view, a short menu, HL7 and PD1 output and edit forms. Most reads keep only rows with
 * deleteduserid = 0, so an entry drops out of them once Delete or a bulk delete stamps that
 * column. Insert, InsertInfo, Update and Delete each follow their write with an audit trail entry
 * and a request for ADT messages for the patient. Rows whose manufacturer name is "up to date"
 * with no vaccine act as markers: reads show them specially, and both insert methods switch them
 * off.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The class holds no fields of its own. Each method builds its own SQL text and a fresh
    /// parameter dictionary on every call, so calls share no state. The only dependencies between
    /// methods are the explicit calls that Insert, InsertInfo, UpdateStartDate and
    /// DeleteByPatientIdAndNotInIds make to other methods here.
    /// </summary>
    public class ClinicalImmunizations : DataAccessObject, IClinicalImmunizations
    {
        /// <summary>
        /// Returns one display-ready row for each non-deleted entry of the patient, with dates
        /// already turned into text and names resolved, so a caller can bind the result without
        /// further formatting. Every join is a LEFT JOIN, so an entry whose immunization, vaccine
        /// or provider id has no match still appears, with fallback values in the joined columns.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // Dates become month/day/year text only when their year is after 1900; otherwise the
            // column is an empty string. A marker row has ImmunizationId and VaccineId both at or
            // below zero and the manufacturer "up to date" in any letter case; it shows "Up to
            // Date" as its name and a blank manufacturer. Other rows show the vaccine name, or the
            // immunization name when the vaccine name is missing or empty. Administered joins the
            // trimmed amount and unit with a space, so "0.5" and "mL" give "0.5 mL", and a blank
            // amount gives just "mL".
            var sql = @"SELECT clinicalimmunizations.cimmunizationid,
                                if(year(clinicalimmunizations.OrderDate) > 1900, DATE_FORMAT(clinicalimmunizations.OrderDate,'%m/%d/%Y'), '') as OrderDate,
                                IFNULL(Providers.provider, '') AS Provider,
                                IFNULL(Vaccines.CVXCode, 0) AS CVXCode,
                                IF(clinicalimmunizations.ImmunizationId <= 0 and clinicalimmunizations.VaccineId <= 0 and LOWER(clinicalimmunizations.ManufacturerName) = 'up to date',
                                   'Up to Date',
                                   if(IFNULL(Vaccines.VaccineName, '') = '', IFNULL(immunizations.immunization,''), IFNULL(Vaccines.VaccineName, ''))
                                  ) as VaccineName,
                                IF(trim(clinicalimmunizations.AdministeredAmount) != '', concat(trim(clinicalimmunizations.AdministeredAmount) ,' ', trim(clinicalimmunizations.AdministeredUnit)), trim(clinicalimmunizations.AdministeredUnit) ) as Administered,
                                clinicalimmunizations.VaccineLotNumber,
                                IF(clinicalimmunizations.ImmunizationId <= 0 and clinicalimmunizations.VaccineId <= 0 and LOWER(clinicalimmunizations.ManufacturerName) = 'up to date', '',clinicalimmunizations.ManufacturerName) as ManufacturerName,
                                IF(YEAR(clinicalimmunizations.ExpirationDate) > 1900, DATE_FORMAT(clinicalimmunizations.ExpirationDate,'%m/%d/%Y'), '') as ExpirationDate                                
                            FROM clinicalimmunizations
                                LEFT JOIN immunizations ON clinicalimmunizations.immunizationid = immunizations.immunizationid
                                LEFT JOIN {SharedTablesPrefix}Vaccines ON (clinicalimmunizations.VaccineId = vaccines.VaccineId)
                                LEFT JOIN Providers ON (clinicalimmunizations.OrderProviderId = Providers.providerid)
                            WHERE patientid = ?patientid
                                  AND deleteduserid = 0
                            ORDER BY IF(DATE(clinicalimmunizations.ExpirationDate)>'1900-1-1' AND DATE(clinicalimmunizations.ExpirationDate) < DATE(NOW()), 1, 0),
                                    IF(YEAR(clinicalimmunizations.OrderDate) > 1900, DATE(clinicalimmunizations.OrderDate), '') DESC,
                                    DATE(VaccineStartDate) DESC, clinicalimmunizations.cimmunizationid DESC";

            // The patient id is bound as a parameter. The query is a verbatim string that is not
            // interpolated, so {SharedTablesPrefix} reaches Client.GetDataSet as literal text.
            var parameters = new Dictionary<string, object>() { { "?patientid", nPatientId } };

            // Rows come back in the query's order. First, every entry that is not expired comes
            // before every expired one. An entry counts as expired when its expiration date is
            // past the 1900 cutoff but before today: the IF gives it 1, and 1 sorts after 0. Next
            // comes the order date, newest first, then the start day and the id, both newest
            // first. So an entry that has expired lists below an entry with no expiration date,
            // even if it was ordered later.
            return Client.GetDataSet(sql, parameters, 30);
        }

        /// <summary>
        /// The inner join on vaccines drops entries with no matching vaccine, including the "up to
        /// date" markers and entries recorded only by immunization id. Every lookup-table column
        /// falls back to an empty string when its id does not join.
        /// </summary>
        public DataSet GetByPatientForHl7(int nPatientId)
        {
            // The providers table is joined twice, under the aliases providerorder and
            // provideradmin, once for the ordering provider and once for the administering
            // provider. The statements table is joined three times, one alias for each of the
            // three statement slots. Manufacturer code and name come from the manufacturer list
            // through ManufacturerId, not from the entry's own text columns. AdministeredStatus is
            // returned under the name AdminNotes. Columns read directly from
            // clinicalimmunizations, such as dates, ids, amounts and RegistryProtection, are
            // returned as stored, without IFNULL.
            var sql = @"SELECT IFNULL(manufacturer.Code,'') As ManufacturerCode,
                                IFNULL(manufacturer.Description,'') As ManufacturerName,
                                clinicalimmunizations.VaccineStartDate, 
                                clinicalimmunizations.VaccineLotNumber, 
                                clinicalimmunizations.AdministeredAmount, 
                                clinicalimmunizations.AdministeredUnit,
                                vaccines.CVXCode,
                                vaccines.VaccineName,
                                vaccines.Description As VaccineDescription,

                                IFNULL(listimmpublicitycode.Code,'')As RegistryPublicityCode,
                                IFNULL(listimmpublicitycode.Description,'') As RegistryPublicity,
                                clinicalimmunizations.RegistryProtection,
                                IFNULL(listimmregistrystatus.Code,'') As RegistryStatusCode,
                                IFNULL(listimmregistrystatus.Description,'') As RegistryStatus,
                                clinicalimmunizations.EnteredById,
                                IFNULL(users.lastname,'') As EnteredByLastName,
                                IFNULL(users.firstname,'') As EnteredByFirstName,
                                clinicalimmunizations.OrderProviderId,
                                IFNULL(providerorder.lastname,'') As OrderProviderLastName,
                                IFNULL(providerorder.firstname,'') As OrderProviderFirstName,
                                IFNULL(providerorder.middle,'') As OrderProviderMiddle, 
                                clinicalimmunizations.ExpirationDate,
                                clinicalimmunizations.AdministeredStatus as AdminNotes,
                                clinicalimmunizations.AdministeredProviderId,
                                IFNULL(provideradmin.lastname,'') As AdminProviderLastName,
                                IFNULL(provideradmin.firstname,'') As AdminProviderFirstName,
                                IFNULL(provideradmin.middle,'') As AdminProviderMiddle,
                                clinicalimmunizations.refusalreasonid,
                                IFNULL(listimmsubstancerefusal.code,'') As RefusalCode,
                                IFNULL(listimmsubstancerefusal.description,'') As RefusalReason,
                                IFNULL(listimmroutes.code,'') As RouteCode,
                                IFNULL(listimmroutes.codesystem,'') As RouteCodeSystem,
                                IFNULL(listimmroutes.description,'') As Route,
                                IFNULL(listimmsites.code,'') As SiteCode,
                                IFNULL(listimmsites.codesystem,'') As SiteCodeSystem,
                                IFNULL(listimmsites.description,'') As Site,
                                IFNULL(listimmfund.code,'') As FundingProgramCode,
                                IFNULL(listimmfund.description,'') As FundingProgram,
                                        
                                clinicalimmunizations.VaccineStatementId_1,
                                clinicalimmunizations.PublishedDate_1,
                                clinicalimmunizations.PresentedDate_1,
                                IFNULL(statements1.description,'') As Statement1,
                                IFNULL(statements1.uncertaincvxcode,'') As UncertainCVXCode1,
                                clinicalimmunizations.VaccineStatementId_2,
                                clinicalimmunizations.PublishedDate_2,
                                clinicalimmunizations.PresentedDate_2,
                                IFNULL(statements2.description,'') As Statement2,
                                IFNULL(statements2.uncertaincvxcode,'') As UncertainCVXCode2,
                                clinicalimmunizations.VaccineStatementId_3,
                                clinicalimmunizations.PublishedDate_3,
                                clinicalimmunizations.PresentedDate_3,
                                IFNULL(statements3.description,'') As Statement3,
                                IFNULL(statements3.uncertaincvxcode,'') As UncertainCVXCode3

                            FROM clinicalimmunizations
                                INNER JOIN {SharedTablesPrefix}vaccines ON (clinicalimmunizations.VaccineId = vaccines.VaccineId)
                                LEFT JOIN {SharedTablesPrefix}listimmpublicitycode ON (listimmpublicitycode.Id = clinicalimmunizations.registrypublicitycodeid)
                                LEFT JOIN {SharedTablesPrefix}listimmregistrystatus ON (listimmregistrystatus.Id = clinicalimmunizations.registrystatusid)
                                LEFT JOIN users ON (users.userid = clinicalimmunizations.enteredbyid)
                                LEFT JOIN providers providerorder ON (providerorder.providerid = clinicalimmunizations.orderproviderid)
                                LEFT JOIN providers provideradmin ON (provideradmin.providerid = clinicalimmunizations.administeredproviderid)
                                LEFT JOIN {SharedTablesPrefix}listimmsubstancerefusal ON (listimmsubstancerefusal.id = clinicalimmunizations.refusalreasonid)
                                LEFT JOIN {SharedTablesPrefix}listimmroutes ON (listimmroutes.id = clinicalimmunizations.administeredrouteid)
                                LEFT JOIN {SharedTablesPrefix}listimmsites ON (listimmsites.id = clinicalimmunizations.administeredsiteid)
                                LEFT JOIN {SharedTablesPrefix}listimmvaccinefundingprogram listimmfund ON (listimmfund.id = clinicalimmunizations.FundingProgramCategoryId)
                                LEFT JOIN {SharedTablesPrefix}listvaccinemanufacturers manufacturer ON (manufacturer.id = clinicalimmunizations.manufacturerid)
                                LEFT JOIN {SharedTablesPrefix}listvaccineinfostatements statements1 ON (statements1.id = clinicalimmunizations.VaccineStatementId_1)
                                LEFT JOIN {SharedTablesPrefix}listvaccineinfostatements statements2 ON (statements2.id = clinicalimmunizations.VaccineStatementId_2)
                                LEFT JOIN {SharedTablesPrefix}listvaccineinfostatements statements3 ON (statements3.id = clinicalimmunizations.VaccineStatementId_3)
                            WHERE clinicalimmunizations.patientid = ?patientid
                                AND deleteduserid = 0";

            var parameters = new Dictionary<string, object> { { "?patientid", nPatientId } };

            // The query has no ORDER BY, so callers must not rely on the order of the rows.
            return Client.GetDataSet(sql, parameters, 30);
        }

        /// <summary>
        /// Returns the registry status, publicity and protection values together with their
        /// effective dates for each vaccine-linked, non-deleted entry. The inner join again
        /// excludes rows without a vaccine.
        /// </summary>
        public DataSet GetByPatientForPD1(int nPatientId)
        {
            // Manufacturer name and code are read here from the entry's own text columns.
            // GetByPatientForHl7 instead takes them from the manufacturer list through
            // ManufacturerId, so the two methods read manufacturer values from different places.
            // The three effective-date columns are returned as stored, beside the status,
            // publicity and protection values they go with.
            var sql = @"SELECT clinicalimmunizations.ManufacturerName, 
	                            clinicalimmunizations.ManufacturerCode, 
	                            clinicalimmunizations.VaccineStartDate, 
	                            clinicalimmunizations.VaccineLotNumber, 
	                            clinicalimmunizations.AdministeredAmount, 
	                            clinicalimmunizations.AdministeredUnit,
	                            vaccines.CVXCode,
	                            vaccines.VaccineName,

                                IFNULL(listimmpublicitycode.Code,'')As RegistryPublicityCode,
                                IFNULL(listimmpublicitycode.Description,'') As RegistryPublicity,
                                clinicalimmunizations.RegistryProtection,
                                IFNULL(listimmregistrystatus.Code,'') As RegistryStatusCode,
                                IFNULL(listimmregistrystatus.Description,'') As RegistryStatus,
                                clinicalimmunizations.RegistryStatusEffectiveDate,
                                clinicalimmunizations.PublicityCodeEffectiveDate,
                                clinicalimmunizations.ProtectionEffectiveDate

                            FROM clinicalimmunizations
	                            INNER JOIN {SharedTablesPrefix}vaccines ON(clinicalimmunizations.VaccineId = vaccines.VaccineId)
                                LEFT JOIN {SharedTablesPrefix}listimmpublicitycode ON (listimmpublicitycode.Id = clinicalimmunizations.registrypublicitycodeid)
                                LEFT JOIN {SharedTablesPrefix}listimmregistrystatus ON (listimmregistrystatus.Id = clinicalimmunizations.registrystatusid)
                            WHERE clinicalimmunizations.patientid = ?patientid
                                AND deleteduserid = 0";

            var parameters = new Dictionary<string, object>() { { "?patientid", nPatientId } };

            // This query also has no ORDER BY, so the database decides the row order.
            return Client.GetDataSet(sql, parameters, 30);
        }

        /// <summary>
        /// Builds short text labels, each paired with its entry id, for at most eight of the
        /// patient's non-deleted entries. Which eight are kept depends on the ORDER BY that runs
        /// before the LIMIT.
        /// </summary>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // A marker row's label is its start date followed by " - Up to Date", so it reads like
            // "MM/DD/YYYY - Up to Date". Any other row uses fecha1 followed by the immunization
            // name, falling back to the vaccine name and then to nothing. Here the immunization
            // name wins over the vaccine name, which is the reverse of the list view. With MySQL's
            // CONCAT, a NULL date makes the whole label NULL.
            var sql = @"SELECT clinicalimmunizations.cimmunizationid,
                                 IF(clinicalimmunizations.ImmunizationId <= 0 and clinicalimmunizations.VaccineId <= 0 and clinicalimmunizations.ManufacturerName = 'up to date',
                                    CONCAT(DATE_FORMAT(clinicalimmunizations.VaccineStartDate,'%m/%d/%Y'), ' - ', 'Up to Date' ),
                                    CONCAT(DATE_FORMAT(clinicalimmunizations.fecha1,'%m/%d/%Y'), ' - ', IFNULL(immunizations.immunization, IFNULL(Vaccines.VaccineName, '')))
                                    ) AS label 
                            FROM clinicalimmunizations
                            LEFT JOIN immunizations ON (clinicalimmunizations.immunizationid = immunizations.immunizationid)
                            LEFT JOIN {SharedTablesPrefix}Vaccines ON (clinicalimmunizations.VaccineId = vaccines.VaccineId)
                            WHERE patientid=?patientid AND deleteduserid=0
                            ORDER BY clinicalimmunizations.fecha1 DESC, VaccineStartDate DESC, clinicalimmunizations.cimmunizationid DESC LIMIT 8 ";

            var parameters = new Dictionary<string, object> { { "?patientid", nPatientId } };

            // Sorting by fecha1, then start date, then id, all newest first, decides which eight
            // rows survive the LIMIT. Rows that share a fecha1 are separated by start date and
            // then by the higher id.
            return Client.GetDataSet(sql, parameters, 30);
        }

        /// <summary>
        /// Returns edit-form columns for the patient's non-deleted entries, including ExternalID,
        /// which the one-parameter overload does not select. A call with only a patient id binds to
        /// that overload instead of this one, because C# prefers a candidate that needs no default
        /// arguments. The flags here therefore take effect only when at least one of them is
        /// passed.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, bool bOnlyActive = false, bool bOrderBy = false)
        {
            // The immunization column prefers the immunization name, then the vaccine name, then
            // an empty string. CVXCode and VaccineName fall back to 0 and an empty string when no
            // vaccine joins. The text ends with a space after the patient filter, so each optional
            // fragment appended below starts as a separate clause.
            var sql = @"SELECT clinicalimmunizations.cimmunizationid,
                                IFNULL(immunizations.immunization, IFNULL(Vaccines.VaccineName, '')) AS immunization,
                                clinicalimmunizations.fecha1,
                                clinicalimmunizations.fecha2,
                                clinicalimmunizations.fecha3,
                                IFNULL(Vaccines.CVXCode, 0)              AS CVXCode,
                                IFNULL(Vaccines.VaccineName, '')          AS VaccineName,
                                clinicalimmunizations.Active,
                                clinicalimmunizations.VaccineStartDate,
                                clinicalimmunizations.AdministeredAmount,
                                clinicalimmunizations.AdministeredUnit,
                                clinicalimmunizations.VaccineLotNumber,
                                clinicalimmunizations.ManufacturerName,
                                clinicalimmunizations.ManufacturerCode,

                                clinicalimmunizations.OrderDate,
                                clinicalimmunizations.OrderProviderId,
                                clinicalimmunizations.AdministeredStatus,
                                clinicalimmunizations.AdministeredRouteId,
                                clinicalimmunizations.AdministeredSiteId,
                                clinicalimmunizations.AdministeredProviderId,
                                clinicalimmunizations.RegistryStatusId,
                                clinicalimmunizations.RegistryPublicityCodeId,
                                clinicalimmunizations.RegistryProtection,
                                clinicalimmunizations.FundingProgramCategoryId,
                                clinicalimmunizations.RefusalReasonId,
                                clinicalimmunizations.EnteredById,
                                clinicalimmunizations.ExpirationDate,

                                clinicalimmunizations.immunizationid,
                                clinicalimmunizations.VaccineId,
                                clinicalimmunizations.ExternalID
                            FROM clinicalimmunizations
                                LEFT JOIN immunizations ON clinicalimmunizations.immunizationid = immunizations.immunizationid
                                LEFT JOIN {SharedTablesPrefix}Vaccines ON (clinicalimmunizations.VaccineId = vaccines.VaccineId)
                            WHERE patientid = ?patientid
                                  AND deleteduserid = 0 ";

            // LOWER makes the marker check independent of how the manufacturer name was typed.
            if (bOnlyActive) sql += "AND LOWER(clinicalimmunizations.ManufacturerName) != 'up to date' AND clinicalimmunizations.Active=1 ";

            // The ORDER BY fragment has to be appended after the optional active filter. In the
            // reverse order the AND condition would follow ORDER BY and the statement would no
            // longer parse. DATE drops the time, so entries from the same day tie and the higher
            // id lists first. Without bOrderBy, the database decides the row order.
            if (bOrderBy) sql += "ORDER BY DATE(VaccineStartDate) DESC, clinicalimmunizations.cimmunizationid DESC ";

            var parameters = new Dictionary<string, object>() { { "?patientid", nPatientId } };

            // With bOnlyActive false, marker rows and inactive rows are returned along with all
            // the others.
            return Client.GetDataSet(sql, parameters, 30);
        }

        /// <summary>
        /// The patient id is part of the filter, so an id that belongs to another patient returns
        /// no row. Deleted rows are not filtered out here.
        /// </summary>
        public DataRow GetById(int nImmunizationId, int nPatientId)
        {
            // The immunizationid column comes from the joined immunizations row, not from the
            // stored column, so it reads 0 when the stored id has no match in that table.
            // VaccineId, by contrast, is the stored value whether or not a vaccine joins. This
            // select also carries ManufacturerId, the three registry effective dates and the three
            // statement slots, none of which the flagged GetByPatientId selects.
            var sql = @"SELECT 
                                clinicalimmunizations.cimmunizationid, 
                                IFNULL(immunizations.immunization, IFNULL(Vaccines.VaccineName, '')) AS immunization, 
                                clinicalimmunizations.fecha1, 
                                clinicalimmunizations.fecha2, 
                                clinicalimmunizations.fecha3,
                                IFNULL(immunizations.immunizationid, 0) AS immunizationid,
								clinicalimmunizations.VaccineId,
                                clinicalimmunizations.VaccineStartDate,
                                clinicalimmunizations.AdministeredAmount,
                                clinicalimmunizations.AdministeredUnit,
                                clinicalimmunizations.VaccineLotNumber,
                                clinicalimmunizations.ManufacturerName,
                                clinicalimmunizations.ManufacturerCode,
                                clinicalimmunizations.Active,
                                clinicalimmunizations.OrderDate,
                                clinicalimmunizations.OrderProviderId,
                                clinicalimmunizations.AdministeredStatus,
                                clinicalimmunizations.AdministeredRouteId,
                                clinicalimmunizations.AdministeredSiteId,
                                clinicalimmunizations.AdministeredProviderId,
                                clinicalimmunizations.RegistryStatusId,
                                clinicalimmunizations.RegistryPublicityCodeId,
                                clinicalimmunizations.RegistryProtection,
                                clinicalimmunizations.FundingProgramCategoryId,
                                clinicalimmunizations.RefusalReasonId,
                                clinicalimmunizations.EnteredById,
                                clinicalimmunizations.ExpirationDate, 
                                clinicalimmunizations.ManufacturerId,
                                clinicalimmunizations.RegistryStatusEffectiveDate,
                                clinicalimmunizations.PublicityCodeEffectiveDate,
                                clinicalimmunizations.ProtectionEffectiveDate,

                                clinicalimmunizations.VaccineStatementId_1,
                                clinicalimmunizations.PublishedDate_1,
                                clinicalimmunizations.PresentedDate_1,
                                clinicalimmunizations.VaccineStatementId_2,
                                clinicalimmunizations.PublishedDate_2,
                                clinicalimmunizations.PresentedDate_2,
                                clinicalimmunizations.VaccineStatementId_3,
                                clinicalimmunizations.PublishedDate_3,
                                clinicalimmunizations.PresentedDate_3

                             FROM clinicalimmunizations  
                                LEFT JOIN immunizations ON clinicalimmunizations.immunizationid = immunizations.immunizationid 
                                LEFT JOIN {SharedTablesPrefix}Vaccines ON (clinicalimmunizations.VaccineId = vaccines.VaccineId)
                             WHERE cimmunizationid=?nImmunizationId 
                                 AND patientid=?nPatientId LIMIT 1 ";

            var parameters = new Dictionary<string, object> { { "?nPatientId", nPatientId }, { "?nImmunizationId", nImmunizationId } };

            // Both the entry id and the patient id must match. To find an entry's owner from its
            // id alone, use GetPatientIdById instead.
            return Client.GetDataRow(sql, parameters);
        }

        /// <summary>
        /// True when the patient has at least one row linked to a vaccine.
        /// </summary>
        public bool HasVaccineIdByPatientId(int nPatientId)
        {
            // count(*) always returns one row, so a patient with no entries yields 0 and the
            // method returns false. Only VaccineId above zero is counted, so entries whose
            // VaccineId is zero or negative, such as marker rows and entries recorded only by
            // immunization id, do not make it true.
            var sql = @"SELECT count(*) as count FROM clinicalimmunizations WHERE PatientId=?patientid AND VaccineId > 0";

            var parameters = new Dictionary<string, object>() { { "?patientid", nPatientId } };

            return Client.GetValue<int>(sql, parameters) > 0;
        }

        /// <summary>
        /// Returns the id of the most recent non-deleted entry by start date, using the higher id
        /// to break ties.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId)
        {
            // Entries on the same day count as the same day here even if their stored times
            // differ. A later time within that day does not make an entry win; only the higher id
            // does.
            var sql = @"SELECT cimmunizationid FROM clinicalimmunizations WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY DATE(VaccineStartDate) DESC, clinicalimmunizations.cimmunizationid DESC LIMIT 1";

            var parameters = new Dictionary<string, object>() { { "?patientid", nPatientId } };

            return Client.GetValue<int>(sql, parameters);
        }

        /// <summary>
        /// Counts the patient's doses whose vaccine name starts with strVaccineName and whose
        /// fecha1 falls in the half-open range [dtDOB + iMinDays, dtDOB + iMaxDays). For example,
        /// with a date of birth of 2020-01-01, iMinDays 60 and iMaxDays 120, the range is
        /// 2020-03-01 inclusive to 2020-04-30 exclusive. A null name matches every vaccine.
        /// </summary>
        public int GetVaccineCount(int iPatientID, string strVaccineName, DateTime dtDOB, int iMinDays, int iMaxDays)
        {
            // Both bounds are found by adding days to the date of birth. A negative day count puts
            // a bound before birth. If iMaxDays is at or below iMinDays, the upper bound is not
            // after the lower one, so no dose can match and the count is 0.
            var dtMinDate = dtDOB.AddDays(iMinDays);
            var dtMaxDate = dtDOB.AddDays(iMaxDays);

            // The selected columns only serve to produce rows: the method counts the rows and
            // never reads their values. The date range is tested on fecha1, not on the
            // VaccineStartDate column that is selected.
            var strSql = "SELECT clinicalimmunizations.patientid, clinicalimmunizations.VaccineStartDate, vaccines.VaccineName, vaccines.VaccineId";
            strSql += " FROM {SharedTablesPrefix}vaccines INNER JOIN clinicalimmunizations ON vaccines.VaccineId = clinicalimmunizations.VaccineId";
            strSql += " WHERE clinicalimmunizations.patientid=";
            // The patient id is written into the SQL text through ToString, while the vaccine name
            // goes in as a bound parameter.
            strSql += iPatientID.ToString();
            strSql += " AND clinicalimmunizations.deleteduserid = 0";
            // LIKE with a trailing % makes this a prefix match, so "ABC" also counts doses of any
            // vaccine whose name merely begins with "ABC". Any % or _ inside strVaccineName also
            // acts as a LIKE wildcard.
            strSql += " AND vaccines.VaccineName Like CONCAT(?VaccineName, '%')";
            strSql += " AND clinicalimmunizations.fecha1>=";
            strSql += "'";
            // Only the date part is used, so a fecha1 stored with a time still compares against
            // midnight of the boundary day.
            strSql += $"{dtMinDate:yyyy-MM-dd}";
            strSql += "'";
            strSql += " AND clinicalimmunizations.fecha1<";
            strSql += "'";
            strSql += $"{dtMaxDate:yyyy-MM-dd}";
            strSql += "'";

            // A null name is replaced by an empty string, so CONCAT builds a lone % pattern. That
            // pattern is what lets a null name match every vaccine.
            var parameters = new Dictionary<string, object> { { "?VaccineName", strVaccineName ?? "" } };

            var ds = Client.GetDataSet(strSql, parameters);

            // A missing or empty result counts as 0.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) return ds.Tables[0].Rows.Count;

            return 0;
        }

        /// <summary>
        /// Returns the ids of the patient's non-deleted entries with the same filter, joins and
        /// order as the one-parameter GetByPatientId. The ids therefore come out in the same order
        /// as that overload's rows.
        /// </summary>
        public List<int> GetIdsByPatientId(int nPatientId){
            var result = new List<int>();
            // The two joins add no selected columns; the list holds only ids.
            var sql = @"SELECT clinicalimmunizations.cimmunizationid
                FROM clinicalimmunizations
                    LEFT JOIN immunizations ON clinicalimmunizations.immunizationid = immunizations.immunizationid
                    LEFT JOIN {SharedTablesPrefix}Vaccines ON (clinicalimmunizations.VaccineId = vaccines.VaccineId)
                WHERE patientid=?nPatientId AND DeletedUserId = 0
                ORDER BY DATE(VaccineStartDate) DESC, clinicalimmunizations.cimmunizationid DESC";
            var parameters = new Dictionary<string, object>
            {
                {"?nPatientId", nPatientId}
            };
            var dtImmunizations = Client.GetDataSet(sql, parameters);
            // A null result, or one without tables, gives an empty list rather than an exception.
            // A table with no rows also gives an empty list, because the loop adds nothing.
            if(dtImmunizations != null && dtImmunizations.Tables.Count > 0){
                foreach (DataRow row in dtImmunizations.Tables[0].Rows)
                {
                    // Convert.ToInt32 turns the column value into an int, whatever numeric type
                    // the data provider returns for it.
                    result.Add(Convert.ToInt32(row["cimmunizationid"]));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the same columns as GetById for every non-deleted entry of the patient, newest
        /// start day first and the higher id first within a day. Compared with the flagged
        /// overload, it applies no active filter, leaves ExternalID out and passes no third
        /// argument to GetDataSet.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId)
        {
            var sql = @"SELECT clinicalimmunizations.cimmunizationid, 
                                IFNULL(immunizations.immunization, IFNULL(Vaccines.VaccineName, '')) AS immunization, 
                                clinicalimmunizations.fecha1, 
                                clinicalimmunizations.fecha2, 
                                clinicalimmunizations.fecha3,
                                IFNULL(immunizations.immunizationid, 0) AS immunizationid,
								clinicalimmunizations.VaccineId,
                                clinicalimmunizations.VaccineStartDate,
                                clinicalimmunizations.AdministeredAmount,
                                clinicalimmunizations.AdministeredUnit,
                                clinicalimmunizations.VaccineLotNumber,
                                clinicalimmunizations.ManufacturerName,
                                clinicalimmunizations.ManufacturerCode,
                                clinicalimmunizations.Active,
                                clinicalimmunizations.OrderDate,
                                clinicalimmunizations.OrderProviderId,
                                clinicalimmunizations.AdministeredStatus,
                                clinicalimmunizations.AdministeredRouteId,
                                clinicalimmunizations.AdministeredSiteId,
                                clinicalimmunizations.AdministeredProviderId,
                                clinicalimmunizations.RegistryStatusId,
                                clinicalimmunizations.RegistryPublicityCodeId,
                                clinicalimmunizations.RegistryProtection,
                                clinicalimmunizations.FundingProgramCategoryId,
                                clinicalimmunizations.RefusalReasonId,
                                clinicalimmunizations.EnteredById,
                                clinicalimmunizations.ExpirationDate, 
                                clinicalimmunizations.ManufacturerId,
                                clinicalimmunizations.RegistryStatusEffectiveDate,
                                clinicalimmunizations.PublicityCodeEffectiveDate,
                                clinicalimmunizations.ProtectionEffectiveDate,

                                clinicalimmunizations.VaccineStatementId_1,
                                clinicalimmunizations.PublishedDate_1,
                                clinicalimmunizations.PresentedDate_1,
                                clinicalimmunizations.VaccineStatementId_2,
                                clinicalimmunizations.PublishedDate_2,
                                clinicalimmunizations.PresentedDate_2,
                                clinicalimmunizations.VaccineStatementId_3,
                                clinicalimmunizations.PublishedDate_3,
                                clinicalimmunizations.PresentedDate_3      
                FROM clinicalimmunizations
                    LEFT JOIN immunizations ON clinicalimmunizations.immunizationid = immunizations.immunizationid
                    LEFT JOIN {SharedTablesPrefix}Vaccines ON (clinicalimmunizations.VaccineId = vaccines.VaccineId)
                WHERE patientid=?nPatientId AND DeletedUserId = 0
                ORDER BY DATE(VaccineStartDate) DESC, clinicalimmunizations.cimmunizationid DESC";

            var parameters = new Dictionary<string, object> { { "?nPatientId", nPatientId } };
            return Client.GetDataSet(sql, parameters);
        }

        /// <summary>
        /// Looks up the owning patient; the lookup includes soft-deleted rows.
        /// </summary>
        public int GetPatientIdById(int nCImmunizationId)
        {
            // Soft-deleted rows are not filtered out, so UpdateStartDate can find the owner of an
            // entry it has just changed, whether or not that entry is deleted.
            var sql = @"SELECT PatientId FROM clinicalimmunizations WHERE cimmunizationid=?cimmunizationid LIMIT 1";
            var parameters = new Dictionary<string, object>() { { "?cimmunizationid", nCImmunizationId } };

            return Client.GetValue<int>(sql, parameters);
        }

        /// <summary>
        /// Matches on the calendar day of the start date and on either the vaccine name or the
        /// immunization name. When several rows match, the value comes from the first row the query
        /// returns.
        /// </summary>
        public int GetIdByPatientIdAndVaccineName(int nPatientId, string strVaccineName, DateTime dtVaccineStartDate)
        {
            // Both name tests compare against the same bound value. A row matches when either its
            // vaccine name or its immunization name equals strVaccineName exactly, with a missing
            // name treated as an empty string. This is exact equality, unlike the prefix match
            // that GetVaccineCount uses.
            var sql = @"SELECT    ClinicalImmunizations.CImmunizationId,
                                    IFNULL(Vaccines.VaccineName, '') AS VaccineName,
                                    IFNULL(Immunizations.Immunization, '') AS Immunization
                                FROM
                                    ClinicalImmunizations
                                LEFT JOIN {SharedTablesPrefix}Vaccines ON ClinicalImmunizations.VaccineId = Vaccines.VaccineId
                                LEFT JOIN Immunizations ON ClinicalImmunizations.ImmunizationId = Immunizations.ImmunizationId
                                WHERE 
                                    ClinicalImmunizations.PatientId = ?PatientId AND
                                    ClinicalImmunizations.deleteduserid = 0 AND
                                    DATE(ClinicalImmunizations.VaccineStartDate) = ?VaccineStartDate AND
                                    (
                                        ( IFNULL(Vaccines.VaccineName, '') = ?VaccineName ) OR
                                        ( IFNULL(Immunizations.Immunization, '') = ?VaccineName )
                                    )";

            var parameters = new Dictionary<string, object>() { { "?PatientId", nPatientId }, { "?VaccineName", strVaccineName }, { "?VaccineStartDate", dtVaccineStartDate } };

            return Client.GetValue<int>(sql, parameters);
        }


        /// <summary>
        /// Writes one new entry with every editable column and returns its id. fecha1 to fecha3 are
        /// not in the column list, so the new row takes whatever the table defines for them.
        /// Nothing is validated here: every argument, including a DateTime left at its default
        /// value, is written as passed.
        /// </summary>
        public int Insert(
              int nPatientId
            , DateTime dtExpirationDate
            , int nImmunization
            , int VaccineId
            , DateTime VaccineStartDate
            , string AdministeredAmount
            , string AdministeredUnit
            , string VaccineLotNumber
            , string ManufacturerName
            , string ManufacturerCode
            , bool Active
            , DateTime dtOrderDate
            , int nOrderProviderId
            , string strAdminStatus
            , int nAdminRouteId
            , int nAdminSiteId
            , int nAdminProviderId
            , int nRegStatusId
            , int nRegPublicityCodeId
            , bool bRegProtection
            , int nFundingProgramId
            , int nRefusalReasonId
            , int nEntereduserId
            , int nManufacturerId
            , DateTime RegistryStatusEffectiveDate
            , DateTime RegistryPublicityCodeEffectiveDate
            , DateTime RegistryProtectionEffectiveDate
            , int VaccineInfoStatement1
            , DateTime PublishedDate1
            , DateTime PresentedDate1
            , int VaccineInfoStatement2
            , DateTime PublishedDate2
            , DateTime PresentedDate2
            , int VaccineInfoStatement3
            , DateTime PublishedDate3
            , DateTime PresentedDate3)
        {
            // The column list and the VALUES list match by position and must stay in the same
            // order. The dictionary below binds by name, so its own order does not matter, but
            // every ?name in VALUES needs a matching key.
            var sql = @"INSERT INTO clinicalimmunizations (patientid, expirationdate, immunizationid, VaccineId, VaccineStartDate, AdministeredAmount, AdministeredUnit, VaccineLotNumber, ManufacturerName, ManufacturerCode, Active, 
                                    OrderDate, OrderProviderId, AdministeredStatus, AdministeredRouteId, AdministeredSiteId, AdministeredProviderId, RegistryStatusId, RegistryPublicityCodeId, RegistryProtection, FundingProgramCategoryId, RefusalReasonId, EnteredById, ManufacturerId,
                                    RegistryStatusEffectiveDate, PublicityCodeEffectiveDate, ProtectionEffectiveDate, VaccineStatementId_1, PublishedDate_1, PresentedDate_1, VaccineStatementId_2, PublishedDate_2, PresentedDate_2, VaccineStatementId_3, PublishedDate_3, PresentedDate_3)
                            VALUES (?nPatientId, ?ExpirationDate, ?nImmunization, ?VaccineId, ?VaccineStartDate, ?AdministeredAmount, ?AdministeredUnit, ?VaccineLotNumber, ?ManufacturerName, ?ManufacturerCode, ?Active,
                                    ?OrderDate, ?OrderProviderId, ?AdministeredStatus, ?AdministeredRouteId, ?AdministeredSiteId, ?AdministeredProviderId, ?RegistryStatusId, ?RegistryPublicityCodeId, ?RegistryProtection, ?FundingProgramCategoryId, ?RefusalReasonId, ?EnteredById, ?ManufacturerId,
                                    ?RegistryStatusEffectiveDate, ?PublicityCodeEffectiveDate, ?ProtectionEffectiveDate, ?VaccineStatementId_1, ?PublishedDate_1, ?PresentedDate_1, ?VaccineStatementId_2, ?PublishedDate_2, ?PresentedDate_2, ?VaccineStatementId_3, ?PublishedDate_3, ?PresentedDate_3)";

            // dtExpirationDate is bound to ?ExpirationDate and nImmunization to the immunizationid
            // column. The remaining keys follow the column names one to one.
            var parameters = new Dictionary<string, object>
            {
                {"?nPatientId", nPatientId},
                {"?ExpirationDate", dtExpirationDate},
                {"?nImmunization", nImmunization},
                {"?VaccineId", VaccineId},
                {"?VaccineStartDate", VaccineStartDate},
                {"?AdministeredAmount", AdministeredAmount},
                {"?AdministeredUnit", AdministeredUnit},
                {"?VaccineLotNumber", VaccineLotNumber},
                {"?ManufacturerName", ManufacturerName },
                {"?ManufacturerCode", ManufacturerCode },
                {"?Active", Active},
                {"?OrderDate", dtOrderDate},
                {"?OrderProviderId", nOrderProviderId},
                {"?AdministeredStatus", strAdminStatus},
                {"?AdministeredRouteId", nAdminRouteId},
                {"?AdministeredSiteId", nAdminSiteId},
                {"?AdministeredProviderId", nAdminProviderId},
                {"?RegistryStatusId", nRegStatusId},
                {"?RegistryPublicityCodeId", nRegPublicityCodeId},
                {"?RegistryProtection", bRegProtection},
                {"?FundingProgramCategoryId", nFundingProgramId},
                {"?RefusalReasonId", nRefusalReasonId},
                {"?EnteredById", nEntereduserId},
                {"?ManufacturerId", nManufacturerId},
                {"?RegistryStatusEffectiveDate", RegistryStatusEffectiveDate},
                {"?PublicityCodeEffectiveDate", RegistryPublicityCodeEffectiveDate},
                {"?ProtectionEffectiveDate", RegistryProtectionEffectiveDate},
                {"?VaccineStatementId_1", VaccineInfoStatement1 },
                {"?PublishedDate_1", PublishedDate1 },
                {"?PresentedDate_1", PresentedDate1 },
                {"?VaccineStatementId_2", VaccineInfoStatement2 },
                {"?PublishedDate_2", PublishedDate2 },
                {"?PresentedDate_2", PresentedDate2 },
                {"?VaccineStatementId_3", VaccineInfoStatement3 },
                {"?PublishedDate_3", PublishedDate3 },
                {"?PresentedDate_3", PresentedDate3 }
            };

            // The id that Execute returns is used as the new row's id for the audit entry and as
            // the return value.
            var newId = Client.Execute(sql, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalImmunizations, newId, (int)Actions.ActionAdd, "");

            // Adding any real entry switches off the patient's "up to date" marker rows, so the
            // marker and a newer vaccination are not both shown as active. This runs after the
            // audit entry and before the update messages, so the messages see the marker already
            // turned off.
            UpdateUpToDateActive(nPatientId, false);

            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);

            return newId;

        }

        /// <summary>
        /// Writes a shorter entry that carries fecha1 to fecha3 and the basic vaccine fields plus
        /// OrderDate. The provider, route, site, registry, statement, refusal, funding and
        /// expiration columns are left to the table's own values. Apart from the earlier marker
        /// step, it follows the same audit and message steps as Insert.
        /// </summary>
        public int InsertInfo(
            int nPatientId
          , DateTime dtDate1
          , DateTime dtDate2
          , DateTime dtDate3
          , int nImmunization
          , int VaccineId
          , DateTime VaccineStartDate
          , string AdministeredAmount
          , string AdministeredUnit
          , string VaccineLotNumber
          , string ManufacturerName
          , string ManufacturerCode
          , bool Active
          , DateTime dtpOrderDate)
        {
            // This is the only writer in the class that sets fecha1 to fecha3. fecha1 is the date
            // read by the menu labels and by GetVaccineCount's date range.
            var sql = @"INSERT INTO clinicalimmunizations (patientid, fecha1, fecha2, fecha3, immunizationid, VaccineId, VaccineStartDate, AdministeredAmount, AdministeredUnit, VaccineLotNumber, ManufacturerName, ManufacturerCode, Active, OrderDate)
                            VALUES (?nPatientId, ?dtDate1, ?dtDate2, ?dtDate3, ?nImmunization, ?VaccineId, ?VaccineStartDate, ?AdministeredAmount, ?AdministeredUnit, ?VaccineLotNumber, ?ManufacturerName, ?ManufacturerCode, ?Active, ?OrderDate)";

            var parameters = new Dictionary<string, object>
            {
                {"?nPatientId", nPatientId},
                {"?dtDate1", dtDate1},
                {"?dtDate2", dtDate2},
                {"?dtDate3", dtDate3},
                {"?nImmunization", nImmunization},
                {"?VaccineId", VaccineId},
                {"?VaccineStartDate", VaccineStartDate},
                {"?AdministeredAmount", AdministeredAmount},
                {"?AdministeredUnit", AdministeredUnit},
                {"?VaccineLotNumber", VaccineLotNumber},
                {"?ManufacturerName", ManufacturerName },
                {"?ManufacturerCode", ManufacturerCode },
                {"?Active", Active},
                {"?OrderDate", dtpOrderDate}
            };

            // Here the "up to date" marker rows are switched off before the new row is written,
            // the reverse of the order in Insert; both orders leave the markers inactive once the
            // method returns.
            UpdateUpToDateActive(nPatientId, false);

            // The value Execute returns is used as the new row's id, the same way Insert uses it.
            int newId = Client.Execute(sql, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalImmunizations, newId, (int)Actions.ActionAdd, "");

            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
            return newId;
        }

        /// <summary>
        /// Rewrites, on one existing entry of the patient, every column that Insert sets except
        /// patientid. fecha1 to fecha3, ExternalID and the deleted fields keep their values. Unlike
        /// the two insert methods, it leaves the up to date markers as they are.
        /// </summary>
        public void Update(
           int nPatientId
           , DateTime dtExpirationDate
           , int nCImmunizationId
           , int nImmunizationId
           , int VaccineId
           , DateTime VaccineStartDate
           , string AdministeredAmount
           , string AdministeredUnit
           , string VaccineLotNumber
           , string ManufacturerName
           , string ManufacturerCode
           , bool Active
           , DateTime dtOrderDate
           , int nOrderProviderId
           , string strAdminStatus
           , int nAdminRouteId
           , int nAdminSiteId
           , int nAdminProviderId
           , int nRegStatusId
           , int nRegPublicityCodeId
           , bool bRegProtection
           , int nFundingProgramId
           , int nRefusalReasonId
           , int nEntereduserId
           , int nManufacturerId
           , DateTime RegistryStatusEffectiveDate
           , DateTime RegistryPublicityCodeEffectiveDate
           , DateTime RegistryProtectionEffectiveDate
           , int VaccineInfoStatement1
           , DateTime PublishedDate1
           , DateTime PresentedDate1
           , int VaccineInfoStatement2
           , DateTime PublishedDate2
           , DateTime PresentedDate2
           , int VaccineInfoStatement3
           , DateTime PublishedDate3
           , DateTime PresentedDate3)
        {

            // The SET list names each column once. deleteduserid is not in the WHERE clause, so a
            // soft-deleted entry is still rewritten when its id and patient id match.
            var sql = @"UPDATE clinicalimmunizations SET expirationdate=?ExpirationDate, immunizationid= ?immunizationid,
                            VaccineId = ?VaccineId, VaccineStartDate = ?VaccineStartDate, AdministeredAmount = ?AdministeredAmount,
                            AdministeredUnit = ?AdministeredUnit, VaccineLotNumber = ?VaccineLotNumber, ManufacturerName = ?ManufacturerName,
                            ManufacturerCode = ?ManufacturerCode, Active = ?Active,
                            OrderDate = ?OrderDate, OrderProviderId = ?OrderProviderId, AdministeredStatus = ?AdministeredStatus, AdministeredRouteId = ?AdministeredRouteId, AdministeredSiteId = ?AdministeredSiteId, 
                            AdministeredProviderId = ?AdministeredProviderId, RegistryStatusId = ?RegistryStatusId, RegistryPublicityCodeId = ?RegistryPublicityCodeId, RegistryProtection = ?RegistryProtection, 
                            FundingProgramCategoryId = ?FundingProgramCategoryId, RefusalReasonId = ?RefusalReasonId, EnteredById = ?EnteredById, ManufacturerId = ?ManufacturerId,
                            RegistryStatusEffectiveDate = ?RegistryStatusEffectiveDate, PublicityCodeEffectiveDate = ?PublicityCodeEffectiveDate, ProtectionEffectiveDate = ?ProtectionEffectiveDate,
                            VaccineStatementId_1 = ?VaccineStatementId_1, PublishedDate_1 = ?PublishedDate_1, PresentedDate_1 = ?PresentedDate_1,
                            VaccineStatementId_2 = ?VaccineStatementId_2, PublishedDate_2 = ?PublishedDate_2, PresentedDate_2 = ?PresentedDate_2,
                            VaccineStatementId_3 = ?VaccineStatementId_3, PublishedDate_3 = ?PublishedDate_3, PresentedDate_3 = ?PresentedDate_3
                            WHERE cimmunizationid=?ncimmunizationid AND patientid=?nPatientId";

            // The keys must match the placeholders in the SQL exactly, including ?ncimmunizationid
            // and ?immunizationid, whose spelling differs from the method's parameter names.
            var parameters = new Dictionary<string, object>
            {
                {"?ncimmunizationid", nCImmunizationId},
                {"?immunizationid", nImmunizationId},
                {"?nPatientId", nPatientId},
                {"?ExpirationDate", dtExpirationDate},
                {"?VaccineId", VaccineId},
                {"?VaccineStartDate", VaccineStartDate},
                {"?AdministeredAmount", AdministeredAmount},
                {"?AdministeredUnit", AdministeredUnit},
                {"?VaccineLotNumber", VaccineLotNumber},
                {"?ManufacturerName", ManufacturerName },
                {"?ManufacturerCode", ManufacturerCode },
                {"?Active", Active},
                {"?OrderDate", dtOrderDate},
                {"?OrderProviderId", nOrderProviderId},
                {"?AdministeredStatus", strAdminStatus},
                {"?AdministeredRouteId", nAdminRouteId},
                {"?AdministeredSiteId", nAdminSiteId},
                {"?AdministeredProviderId", nAdminProviderId},
                {"?RegistryStatusId", nRegStatusId},
                {"?RegistryPublicityCodeId", nRegPublicityCodeId},
                {"?RegistryProtection", bRegProtection},
                {"?FundingProgramCategoryId", nFundingProgramId},
                {"?RefusalReasonId", nRefusalReasonId},
                {"?EnteredById", nEntereduserId},
                {"?ManufacturerId", nManufacturerId},
                {"?RegistryStatusEffectiveDate", RegistryStatusEffectiveDate},
                {"?PublicityCodeEffectiveDate", RegistryPublicityCodeEffectiveDate},
                {"?ProtectionEffectiveDate", RegistryProtectionEffectiveDate},
                {"?VaccineStatementId_1", VaccineInfoStatement1 },
                {"?PublishedDate_1", PublishedDate1 },
                {"?PresentedDate_1", PresentedDate1 },
                {"?VaccineStatementId_2", VaccineInfoStatement2 },
                {"?PublishedDate_2", PublishedDate2 },
                {"?PresentedDate_2", PresentedDate2 },
                {"?VaccineStatementId_3", VaccineInfoStatement3 },
                {"?PublishedDate_3", PublishedDate3 },
                {"?PresentedDate_3", PresentedDate3 }
            };

            // The patient id in the WHERE clause keeps an update from touching an entry that
            // belongs to another patient. The audit entry and the update messages run even when no
            // row matched.
            Client.Execute(sql, parameters);

            // An update creates no new id, so the audit entry records the edit action against the
            // id that was passed in.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalImmunizations, nCImmunizationId, (int)Actions.ActionEdit, "");

            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// This writes no audit entry and sends no update messages.
        /// </summary>
        public void UpdateExternalId(int nCImmunizationId, int nExternalId)
        {
            // The entry is found by id alone, with no patient or deleted check, so any existing
            // entry id is updated.
            var sql = @"UPDATE ClinicalImmunizations SET ExternalID = ?ExternalID WHERE CImmunizationId = ?CImmunizationId";

            var parameters = new Dictionary<string, object>
            {
                {"?ExternalID", nExternalId}, {"?CImmunizationId", nCImmunizationId}
            };

            Client.Execute(sql, parameters);
        }

        /// <summary>
        /// An "up to date" marker row is one whose manufacturer name is "up to date" in any letter
        /// case and whose VaccineId is 0. Only those rows of the patient change; ordinary entries
        /// keep their Active value.
        /// </summary>
        public void UpdateUpToDateActive(int nPatientId, bool bActive)
        {
            // Passing bActive true switches the markers back on; the two insert methods pass
            // false. For a patient with no marker rows, the statement changes nothing.
            var sql = @"UPDATE clinicalimmunizations SET active = ?active WHERE PatientId=?patientid AND LOWER(manufacturername)='up to date' AND vaccineid=0;";
            var parameters = new Dictionary<string, object> { { "?patientid", nPatientId }, { "?active", bActive } };

            Client.Execute(sql, parameters);
        }

        /// <summary>
        /// This method changes only the start date and writes no audit entry. The patient id is
        /// read back afterwards so that update messages go to the patient who owns the entry.
        /// </summary>
        public void UpdateStartDate(int nCImmunizationId, DateTime dtDate)
        {
            // The entry is found by id alone, so the new start date is written whether or not the
            // entry is soft-deleted.
            var sql = @"UPDATE clinicalimmunizations SET vaccineStartDate=?vaccineStartDate WHERE CImmunizationId=?cimmunizationid";

            var parameters = new Dictionary<string, object> { { "?vaccineStartDate", dtDate }, { "?cimmunizationid", nCImmunizationId } };

            Client.Execute(sql, parameters);

            // The owner has to be read after the write because only the entry id is passed in.
            // GetPatientIdById ignores the deleted flag, so it resolves the owner even of a
            // soft-deleted entry.
            int nPatientId = GetPatientIdById(nCImmunizationId);
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// This is a soft delete: it records the logged-in user and the current time. Every query
        /// in this class that filters on deleteduserid = 0 then stops returning the row.
        /// </summary>
        public void Delete(int nPatientId, int nImmunizationId)
        {
            // The row must match both the entry id and the patient id. The deleted date comes from
            // the database clock through NOW(), not from the application.
            var sql = @"UPDATE clinicalimmunizations SET deleteduserid = ?nUserId, deleteddate = NOW() WHERE cimmunizationid = ?nImmunization AND patientid = ?nPatientId";

            var parameters = new Dictionary<string, object>
            {
                {"?nUserId", Client.LoggedUserId},
                {"?nImmunization", nImmunizationId},
                {"?nPatientId", nPatientId }
            };
            Client.Execute(sql, parameters);

            // The audit entry records the delete action against the single entry id passed in. It
            // is written even if no row matched.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalImmunizations, nImmunizationId, (int)Actions.ActionDelete, "");

            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// This soft-deletes every row of the patient, including rows that were already deleted,
        /// and records user id 1 as the deleter. It sends no update messages.
        /// </summary>
        public void DeleteByPatientId(int nPatientId)
        {
            int nAction = (int)Actions.ActionDelete;

            // There is no deleteduserid = 0 condition, so rows deleted earlier also get their
            // deleted date overwritten with the current time.
            var sql = @"UPDATE clinicalimmunizations SET deleteduserid = 1, DeletedDate = NOW() WHERE patientid = ?patientId;";

            var parameters = new Dictionary<string, object> { { "?patientId", nPatientId } };
            Client.Execute(sql, parameters);

            // Record id -1 in the audit entry stands for all of the patient's rows rather than one
            // entry.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalImmunizations, -1, nAction, "");
        }

        /// <summary>
        /// An empty or whitespace-only id list does not mean "keep nothing by filter"; it falls
        /// through to DeleteByPatientId, so every row for the patient is soft-deleted. A non-empty
        /// list soft-deletes every row of the patient whose id is not in the list.
        /// </summary>
        public void DeleteByPatientIdAndNotInIds(int nPatientId, string strCImmunizationIds)
        {
            int nAction = (int)Actions.ActionDelete;

            // strCImmunizationIds must not be null, because Trim is called on it directly.
            if (strCImmunizationIds.Trim().Length > 0)
            {
                // The patient id key is added first and the id keys after it. Every id key carries
                // the ?cimmunizationid prefix and a number, so no key can clash with ?patientId.
                var parameters = new Dictionary<string, object> { { "?patientId", nPatientId } };
                var idParameterNames = new List<string>();
                // Each comma-separated piece becomes its own numbered parameter
                // (?cimmunizationid0, ?cimmunizationid1, ...), so "5, 9" yields "NOT IN
                // (?cimmunizationid0, ?cimmunizationid1)" with values "5" and "9". Pieces are
                // trimmed but not parsed here, so the database does the comparison against the
                // text.
                foreach (var strId in strCImmunizationIds.Split(','))
                {
                    // The name index is taken from the count before the Add, which keeps names
                    // unique even when the same id appears twice in the list.
                    var parameterName = "?cimmunizationid" + idParameterNames.Count;
                    idParameterNames.Add(parameterName);
                    // A trailing or doubled comma produces an empty piece, which is still bound as
                    // its own parameter with the value "". A list like "5,,9" therefore yields
                    // three parameters.
                    parameters.Add(parameterName, strId.Trim());
                }

                // Only the generated parameter names go into the SQL text; the id values reach the
                // database only as bound parameters. Rows that were already soft-deleted and are
                // not in the list are stamped again with user 1 and the current time.
                var sql = @"UPDATE clinicalimmunizations SET deleteduserid = 1, deleteddate = NOW() WHERE PatientId = ?patientId AND CImmunizationId NOT IN (" + string.Join(", ", idParameterNames) + ");";

                Client.Execute(sql, parameters);

                // A single audit entry with record id -1 stands for the whole bulk soft-delete
                // rather than one entry per row.
                Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalImmunizations, -1, nAction, "");
            }
            else
            {
                // On this path the NOT IN update is skipped entirely, and DeleteByPatientId writes
                // its own audit entry. Either branch therefore produces exactly one audit entry
                // with record id -1.
                DeleteByPatientId(nPatientId);
            }
        }

    }
}
