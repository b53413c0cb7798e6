/*
 * Reads and writes rows of the PatientInsurance table, passing every value as a named parameter
 * through Client.GetDataSet, GetDataRow, GetValue or Execute. The read methods return the same
 * rows in different shapes: lists, combo boxes, full records and single ids. Most of them sort by
 * InsuranceType and then EffectiveDt, and they treat very old dates as empty placeholders. The
 * short and long Insert, the flag-driven Update and UpdateInsurance end with an auto-sync when the
 * practice setting allows it. GetBalances chains two queries and passes its result to
 * Client.PatientChargeDetail. UpdateChanged relies on private helpers that create a bare row of a
 * type before updating it.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Encapsula o acesso à tabela PATIENTINSURANCE (Dados referentes aos Seguros dos Pacientes) e responde pelas operações SELECT, INSERT, UPDATE e DELETE nesta tabela.
    /// </summary>
    public class PatientInsurance : DataAccessObject, IPatientInsurance
    {
        /// <summary>
        /// Seleciona os seguros do paciente com os campos necessarios para a lista.
        /// </summary>
        /// <param name="nPatientId">Id do paciente</param>
        /// <returns>DataSet seguros do paciente</returns>
        public DataSet GetPatientForListView(int nPatientId)
        {
            // Builds the list-view rows. Each date column is printed as month/day/four-digit year.
            // A date whose year is 1901 or earlier comes back as an empty string, and so does a
            // NULL date, because year(NULL) > 1901 is not true and the IF falls to its else
            // branch. Both joins are LEFT JOINs, so a policy with no plan or an unknown type still
            // appears, with Description '' and Medicare 0. The {SharedTablesPrefix} token in the
            // lookup table name is not replaced by this method itself.
            string strSQL = @"SELECT PatientInsurance.PatientInsuranceId,
                                IFNULL(PIT.Description, '') as Description, 
                                PatientInsurance.Company, 
                                PatientInsurance.Policy, 
                                PatientInsurance.InsGroup, 
                                if(year(PatientInsurance.EffectiveDt) > 1901, date_format(PatientInsurance.EffectiveDt, '%m/%d/%Y'), '' ) as EffectiveDt,
                                if(year(PatientInsurance.ExpiresDt) > 1901, date_format(PatientInsurance.ExpiresDt, '%m/%d/%Y'), '' ) as ExpiresDt,
                                if(year(PatientInsurance.InbVerifyDate) > 1901, date_format(PatientInsurance.InbVerifyDate, '%m/%d/%Y'), '' ) as InbVerifyDate,
                                if(year(PatientInsurance.OnbVerifyDate) > 1901, date_format(PatientInsurance.OnbVerifyDate, '%m/%d/%Y'), '' ) as OnbVerifyDate,
                                IFNULL(InsurancePlans.Medicare, 0) as Medicare
                            FROM PatientInsurance 
                                LEFT JOIN InsurancePlans ON(PatientInsurance.InsuranceId = InsurancePlans.InsurancePlanId) 
                                LEFT JOIN {SharedTablesPrefix}ListPatientInsuranceTypes PIT on PatientInsurance.insurancetype = PIT.PatientInsuranceTypeId 
                            WHERE PatientInsurance.PatientId=?patientid 
                            ORDER BY PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt";

            // Values travel only through this dictionary and are never spliced into the SQL text.
            // Each key is written to match a placeholder in the query, here ?patientid.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            // The DataSet is returned as Client builds it. Callers read its columns by the aliases
            // in the query, such as Description, EffectiveDt and Medicare.
            return Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Seleciona os seguros do paciente para combobox.
        /// </summary>
        /// <param name="nPatientId">Id do paciente</param>
        /// <returns>DataSet com seguros do paciente</returns>
        public DataSet GetPatientForComboBox(int nPatientId)
        {
            // The description column joins the type description and the company with one space.
            // When the type has no lookup row or an empty description, the word Unknown is used
            // instead, so a policy of an unlisted type with company ABC reads 'Unknown ABC'.
            // CONCAT yields NULL for the whole description when Company is NULL. The other columns
            // copy the payer and insured fields raw, dates included, so a caller can fill its
            // other controls from the selected item.
            string strSQL = @"SELECT PatientInsurance.PatientInsuranceId,
                                CONCAT(if(IFNULL(ListPatientInsuranceTypes.Description,'') = '', 'Unknown', ListPatientInsuranceTypes.Description), ' ', PatientInsurance.Company) as description,
                                PatientInsurance.policy,
                                PatientInsurance.code,
                                PatientInsurance.company,
                                PatientInsurance.address,
                                PatientInsurance.city,
                                PatientInsurance.state,
                                PatientInsurance.zip,
                                PatientInsurance.zip4,
                                PatientInsurance.phone,
                                PatientInsurance.extension,
                                PatientInsurance.insgroup,
                                PatientInsurance.effectivedt,
                                PatientInsurance.expiresdt,
                                PatientInsurance.insuredtype,
                                PatientInsurance.ilastname,
                                PatientInsurance.ifirstname,
                                PatientInsurance.imiddleinitial,
                                PatientInsurance.irelationship,
                                PatientInsurance.idob,
                                PatientInsurance.issn,
                                PatientInsurance.iaddress,
                                PatientInsurance.icity,
                                PatientInsurance.istate,
                                PatientInsurance.izip,
                                PatientInsurance.izip4,
                                PatientInsurance.ihomephone,
                                PatientInsurance.iemployer,
                                PatientInsurance.iemployeraddress,
                                PatientInsurance.iemployercity,
                                PatientInsurance.iemployerstate,
                                PatientInsurance.iemployerzip,
                                PatientInsurance.iemployerzip4,
                                PatientInsurance.sex,
                                PatientInsurance.EmployeeStatus,
                                PatientInsurance.InsuranceId,
                                PatientInsurance.InsuranceType
                            FROM PatientInsurance 
                            LEFT JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON (PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                            WHERE PatientInsurance.PatientId=?patientid 
                            ORDER BY PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Recupera informaçoes do seguro de acordo com id do paciente
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <returns>DataSet com seguros</returns>
        public DataSet GetInfoByPatientId(int nPatientId)
        {
            // Company comes from the linked plan when InsuranceId is above 0; otherwise it is the
            // text stored on the policy row. If the plan id points at no plan, the LEFT JOIN gives
            // a NULL company. Dates use month-day-year with dashes, and NULL or
            // year-1901-or-earlier dates print as ''. Medicare becomes 'Yes' or an empty string.
            // Description is not wrapped in IFNULL, so it is NULL for a type with no lookup row.
            string strSQL = @"SELECT PINS.PatientInsuranceId,
                                PIT.Description,
                                IF(PINS.InsuranceId > 0, INSPL.Company, PINS.Company) AS Company,
                                PINS.Policy,
                                PINS.InsGroup,
                                if(PINS.EffectiveDt is not null and year(PINS.EffectiveDt) > 1901, date_format(PINS.EffectiveDt, '%m-%d-%Y'), '' ) as EffectiveDt,
                                if(PINS.ExpiresDt is not null and year(PINS.ExpiresDt) > 1901, date_format(PINS.ExpiresDt, '%m-%d-%Y'), '' ) as ExpiresDt,
                                if(PINS.InbVerifyDate is not null and year(PINS.InbVerifyDate) > 1901, date_format(PINS.InbVerifyDate, '%m-%d-%Y'), '' ) as InbVerifyDate,
                                if(IFNULL(INSPL.Medicare, 0) = 0, '', 'Yes' ) as Medicare                            
                            FROM PatientInsurance PINS 
                            LEFT JOIN InsurancePlans INSPL ON (PINS.InsuranceId = INSPL.InsurancePlanId) 
                            LEFT JOIN {SharedTablesPrefix}ListPatientInsuranceTypes PIT on PINS.insurancetype = PIT.PatientInsuranceTypeId 
                            WHERE PINS.PatientId = ?patientid ORDER BY PINS.InsuranceType, PINS.EffectiveDt";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };
            // Returns the DataSet from Client with the display-ready columns above, ordered by
            // type and then by effective date.
            return Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Pega de acordo com o id do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <returns>DataSet com os seguros do paciente.</returns>
        public DataSet GetByPatientId(int nPatientId)
        {
            // Returns every PatientInsurance column plus two 0/1 flags. InsuredAssignBenefit is 1
            // only when the linked lookup row has Code 'Y', and PatientReleaseInformation works
            // the same way. When no lookup row matches, the comparison with 'Y' is NULL, and IF
            // treats that as false, so the flag is 0. The WHERE and ORDER BY column names are
            // unqualified, so they resolve to PatientInsurance only while the joined lookup tables
            // have no columns of those names.
            string strSQL = @"
                SELECT 
                    PatientInsurance.*, IF(ListInsuredAssignbenefits.Code='Y', 1, 0) InsuredAssignBenefit, IF(ListPatientReleaseInformations.Code='Y', 1, 0) PatientReleaseInformation 
                FROM PatientInsurance 
                    LEFT JOIN {SharedTablesPrefix}ListInsuredAssignBenefits ON (ListInsuredAssignbenefits.InsuredAssignBenefitId = PatientInsurance.InsuredAssignBenefitId)
                    LEFT JOIN {SharedTablesPrefix}ListPatientReleaseInformations ON (ListPatientReleaseInformations.PatientReleaseInformationId = PatientInsurance.PatientReleaseInformationId)
                WHERE PatientId = ?PatientId ORDER BY InsuranceType, EffectiveDt";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Pega paciente e seguro para combo box.
        /// </summary>
        /// <param name="nPatientId">id paciente.</param>
        /// <param name="nPatientInsuranceId">id do seguro.</param>
        /// <param name="bExcludePrimary">se é primário.</param>
        /// <param name="bExcludeSecondary">se é secundário.</param>
        /// <returns>DataSet com os seguros do paciente.</returns>
        public DataSet GetPatientAndPatientInsuranceForComboBox(int nPatientId, int nPatientInsuranceId, bool bExcludePrimary, bool bExcludeSecondary)
        {
            // Base query for a combo box of the patient's policies. It also exposes the plan id
            // and the plan's DefaultEnsAccountId, which is 0 when no plan is linked. Unlike
            // GetPatientForComboBox, a missing type description gives a leading space in the
            // description rather than the word Unknown.
            string strSQL = @"SELECT PatientInsurance.PatientInsuranceId, CONCAT(IFNULL(ListPatientInsuranceTypes.Description, ''), ' ', PatientInsurance.Company) as description,
                                PatientInsurance.Company AS InsuranceCompany, PatientInsurance.Code AS InsuranceCode, PatientInsurance.InsuranceId AS InsurancePlanId, IFNULL(InsurancePlans.DefaultEnsAccountId, 0) AS InsurancePlanDefaultEnsAccountId
                            FROM PatientInsurance 
                            LEFT JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON (PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                            LEFT JOIN InsurancePlans ON (InsurancePlans.InsurancePlanId = PatientInsurance.InsuranceId)
                            WHERE PatientInsurance.PatientId = ?patientid 
                            ORDER BY PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt";
            // Each exclusion is added by replacing the word WHERE with WHERE plus a new condition
            // and AND, which puts the new condition in front of the existing ones. The query text
            // holds WHERE once, and each replacement string holds it once too, so later
            // replacements stack conditions rather than multiply them. The OR on
            // ?PatientInsuranceId keeps the currently selected policy in the list even when its
            // type is excluded.
            if (bExcludePrimary)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE (IFNULL(ListPatientInsuranceTypes.Description, '') NOT LIKE 'Primary%' OR PatientInsurance.PatientInsuranceId = ?PatientInsuranceId) AND");
            }

            // With both flags set, the filter reads: not Tertiary-or-selected AND not
            // Secondary-or-selected AND not Primary-or-selected AND the patient matches, because
            // each Replace puts its condition first. Matching is by prefix of the type
            // description, so a type described as 'Secondary Medicare' is excluded as well.
            // bExcludeSecondary removes both Secondary and Tertiary types.
            if (bExcludeSecondary)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE (IFNULL(ListPatientInsuranceTypes.Description, '') NOT LIKE 'Secondary%' OR PatientInsurance.PatientInsuranceId = ?PatientInsuranceId) AND");
                strSQL = strSQL.Replace("WHERE", "WHERE (IFNULL(ListPatientInsuranceTypes.Description, '') NOT LIKE 'Tertiary%' OR PatientInsurance.PatientInsuranceId = ?PatientInsuranceId) AND");
            }

            // Both parameters are always supplied. When neither flag is set, the query never
            // refers to ?PatientInsuranceId.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?PatientInsuranceId", nPatientInsuranceId }
            };

            return Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Pega informaçao de balanco
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nBillId">id da cobrança</param>
        /// <returns>DataSet do balanco</returns>
        public DataSet GetBalances(int nPatientId, int nBillId)
        {
            // These defaults stay in force when either lookup finds no row: ids 0, a count of 0
            // and a bill not sent to the patient. In that case these are the values passed to
            // GetInsuranceBalanceItems.
            int nPatientInsuranceId1 = 0;
            int nPatientInsuranceId2 = 0;
            int nPatientInsuranceCount = 0;
            bool bBillToPatient = false;
            int nPatientInsuranceId = 0;

            // The first query reads one non-deleted patient. PatientInsuranceId1 is a policy with
            // InsuranceType 0 and PatientInsuranceId2 a policy with type 1; each is 0 when none
            // exists. The subqueries have no ORDER BY, so which row LIMIT 1 picks among several of
            // one type is not fixed. PatientInsuranceCount counts policies with a placeholder
            // expiry (year 1900 or earlier) or an expiry of today or later. A NULL expiry is not
            // counted, since both tests then give NULL.
            var strSQL = @"
            select `patients`.`patientid` AS `PatientId`,
                ifnull((select `patientinsurance`.`patientinsuranceid` from `patientinsurance` where ((`patientinsurance`.`insurancetype` = 0) and (`patientinsurance`.`patientid` = `patients`.`patientid`)) limit 1),0) AS `PatientInsuranceId1`,
                ifnull((select `patientinsurance`.`patientinsuranceid` from `patientinsurance` where ((`patientinsurance`.`insurancetype` = 1) and (`patientinsurance`.`patientid` = `patients`.`patientid`)) limit 1),0) AS `PatientInsuranceId2`,
                ifnull((select count(0) from `patientinsurance` where (`patientinsurance`.`patientid` = `patients`.`patientid` AND ( (year(`patientinsurance`.`expiresdt`) <= 1900) or (cast(`patientinsurance`.`expiresdt` as date) >= curdate()) ) )),0) AS `PatientInsuranceCount`
            from `patients`
            where (`patients`.`deleteduserid` = 0)
                and (`patients`.`PatientId` = ?patientid)";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            // A deleted or unknown patient gives no row, so the defaults remain. Convert.ToInt32
            // does not meet NULL in these columns, because ifnull replaces a missing id or count
            // with 0.
            DataRow drPatientInsurance = Client.GetDataRow(strSQL, parameters);
            if (drPatientInsurance != null)
            {
                nPatientInsuranceId1 = Convert.ToInt32(drPatientInsurance["PatientInsuranceId1"]);
                nPatientInsuranceId2 = Convert.ToInt32(drPatientInsurance["PatientInsuranceId2"]);
                nPatientInsuranceCount = Convert.ToInt32(drPatientInsurance["PatientInsuranceCount"]);
            }

            // The second query reads one bill that is not deleted, not voided and has InvoiceType
            // 4 or 5, grouped into one row together with its non-deleted payments. BillToPatient
            // is true when the bill's own flag is 1, or when exactly one active policy exists and
            // at least one payment came from PatientInsuranceId1. PatientInsuranceId is the first
            // of the two policies that has no payment on this bill, or 0 when both have one.
            strSQL = @"
            select `patientbills`.`patientbillid` AS `PatientBillId`,
                ((`patientbills`.`BillToPatient` = 1) or ((?nPatientInsuranceCount = 1) and (sum(if((?nPatientInsuranceId1 = `patientbillpayments`.`PatientInsuranceId`),1,0)) > 0))) AS `BillToPatient`,
                (case
                    when (sum(if((?nPatientInsuranceId1 = `patientbillpayments`.`PatientInsuranceId`),1,0)) = 0) then ?nPatientInsuranceId1
                    when (sum(if((?nPatientInsuranceId2 = `patientbillpayments`.`PatientInsuranceId`),1,0)) = 0) then ?nPatientInsuranceId2
                    else 0 end)
                AS `PatientInsuranceId`
            from (`patientbills`
                left join `patientbillpayments` on((`patientbills`.`patientbillid` = `patientbillpayments`.`patientbillid`)
                    and (`patientbillpayments`.`deleteduserid` = 0)))
            where ((`patientbills`.`deleteduserid` = 0)
                and (`patientbills`.`Voided` = 0)
                and (`patientbills`.`InvoiceType` in (4,5))
                and (`patientbills`.`PatientBillId` = ?nBillId))
            group by `patientbills`.`patientbillid`;";
            // Example: policies 10 (type 0) and 11 (type 1), a count of 2, and one payment on the
            // bill from policy 10. The sum for 10 is 1 and the sum for 11 is 0, so
            // PatientInsuranceId is 11, and BillToPatient follows only the bill's flag because the
            // count is not 1. With no payments at all, the LEFT JOIN still yields one row with a
            // NULL payment policy, every sum is 0, and policy 10 is chosen.
            parameters = new Dictionary<string, object>()
            {
                { "?nPatientInsuranceId1", nPatientInsuranceId1 },
                { "?nPatientInsuranceId2", nPatientInsuranceId2 },
                { "?nPatientInsuranceCount", nPatientInsuranceCount },
                { "?nBillId", nBillId }
            };


            // A bill that fails the filters gives no row, so BillToPatient stays false and the
            // chosen policy stays 0. Both values are read by column alias from the single grouped
            // row.
            DataRow drBill = Client.GetDataRow(strSQL, parameters);
            if (drBill != null)
            {
                bBillToPatient = Convert.ToBoolean(drBill["BillToPatient"]);
                nPatientInsuranceId = Convert.ToInt32(drBill["PatientInsuranceId"]);
            }

            // The balance items come from PatientChargeDetail. The chosen policy, the
            // bill-to-patient flag and the active policy count from the first query are passed
            // along with the bill id.
            return Client.PatientChargeDetail.GetInsuranceBalanceItems(nBillId, nPatientInsuranceId, bBillToPatient, nPatientInsuranceCount);
        }

        /// <summary>
        /// Pega de acordo com id do seguro do paciente.
        /// </summary>
        /// <param name="nPatientInsuranceId">id do seguro do paciente</param>
        /// <returns>DataRow</returns>
        public DataRow GetById(int nPatientInsuranceId)
        {
            // Loads the full row by policy id. GetInsuranceIdById and
            // GetPatientInsuranceVerificationIdById read single columns from it and return 0 when
            // the result is null.
            string strSQL = @"SELECT * FROM PatientInsurance WHERE PatientInsuranceId=?patientinsuranceid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patientinsuranceid", nPatientInsuranceId }
            };

            return Client.GetDataRow(strSQL, parameters);
        }

        /// <summary>
        /// Pega as informações do seguro incluindo as dos pacientes, protocolo de verificação e assim por diante.
        /// </summary>
        /// <param name="nPatientInsuranceId">id do seguro</param>
        /// <returns>DataSet com as informações do seguro.</returns>
        public DataSet GetForSelectionById(int nPatientInsuranceId)
        {
            // Collects related tables into one DataSet for a selection screen. The policy row goes
            // in under the name PatientInsurance. Only when that table has a row are the plan, the
            // verification with its benefits list, the patient's own information and the
            // responsible parties added. The policy row is read through Client.PatientInsurance,
            // not by calling GetById on this instance.
            DataSet ds = new DataSet();

            ds.AddDataTables(Client.PatientInsurance.GetById(nPatientInsuranceId), "PatientInsurance");

            // For an id with no row, the DataSet is returned without any of the related tables.
            if (ds.Tables["PatientInsurance"].Rows.Count > 0)
            {
                // The three columns are read with Convert.ToInt32, so they must hold numbers for
                // this step to succeed. A value of 0 in insuranceid or
                // patientinsuranceverificationid skips the matching related tables instead of
                // loading them.
                int nPatientId = Convert.ToInt32(ds.Tables["PatientInsurance"].Rows[0]["PatientId"]);
                int nInsurancePlanId = Convert.ToInt32(ds.Tables["PatientInsurance"].Rows[0]["insuranceid"]);
                int nPatientInsuranceVerificationId = Convert.ToInt32(ds.Tables["PatientInsurance"].Rows[0]["patientinsuranceverificationid"]);

                if (nInsurancePlanId > 0)
                {
                    ds.AddDataTables(Client.InsurancePlans.GetById(nInsurancePlanId), "InsurancePlans");
                }

                // The verification and its benefit list are loaded together, both keyed by the
                // same verification id stored on the policy.
                if (nPatientInsuranceVerificationId > 0)
                {
                    ds.AddDataTables(Client.PatientInsuranceVerifications.GetById(nPatientInsuranceVerificationId), "PatientInsuranceVerifications");
                    ds.AddDataTables(Client.PatientInsuranceBenefits.GetByPatientInsuranceVerificationForListView(nPatientInsuranceVerificationId), "PatientInsuranceBenefits");
                }

                // Unlike the other calls, no table name is passed for the patient's own
                // information. PatientRespParty is read with false as its second argument.
                ds.AddDataTables(Client.Patients.GetSelfInformation(nPatientId));
                ds.AddDataTables(Client.PatientRespParty.GetByPatientId(nPatientId, false), "PatientRespParty");
            }

            return ds;
        }

        /// <summary>
        /// Pega as informações do seguro de acordo com id do paciente e o tipo (primário secundario etc).
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nType">tipo de seguro</param>
        /// <returns>DataRow com as informações</returns>
        public DataRow GetByPatientIdAndType(int nPatientId, int nType)
        {
            // Matches on the numeric InsuranceType and has no ORDER BY. When the patient has
            // several rows of one type, this query does not fix which row comes back.
            // GetCompanyByPatientIdAndType reads its company from this row.
            string strSQL = @"SELECT * FROM PatientInsurance WHERE PatientId=?patientid AND InsuranceType=?type";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?type", nType }
            };

            return Client.GetDataRow(strSQL, parameters);
        }

        /// <summary>
        /// Pega o id do seguro principal através do id do seguro.
        /// </summary>
        /// <param name="nPatientInsuranceId"></param>
        /// <returns>id do seguro</returns>
        public int GetInsuranceIdById(int nPatientInsuranceId)
        {
            // Returns the plan id stored on the policy, or 0 when the policy row is missing. A
            // stored 0 also means no plan is linked, so callers cannot tell the two cases apart.
            DataRow dr = GetById(nPatientInsuranceId);
            if (dr != null)
            {
                return Convert.ToInt32(dr["insuranceid"]);
            }
            return 0;
        }

        /// <summary>
        /// Pega o id da verificação do seguro do paciente.
        /// </summary>
        /// <param name="nPatientInsuranceId">id do seguro</param>
        /// <returns>id</returns>
        public int GetPatientInsuranceVerificationIdById(int nPatientInsuranceId)
        {
            // Returns 0 when the policy row is missing. GetForSelectionById uses the same value of
            // 0 to mean that no verification is linked.
            DataRow dr = GetById(nPatientInsuranceId);
            if (dr != null)
            {
                return Convert.ToInt32(dr["patientinsuranceverificationid"]);
            }
            return 0;
        }

        /// <summary>
        /// Pega phone de acordo com id do seguro.
        /// </summary>
        /// <param name="nPatientInsuranceId">id do seguro</param>
        /// <returns>phone</returns>
        public string GetPhoneById(int nPatientInsuranceId)
        {
            // Filtering on PatientInsuranceId selects one policy, so the ORDER BY and LIMIT only
            // guard the single-row read. A missing row returns an empty string, and
            // Convert.ToString also gives an empty string for a NULL phone.
            string strSQL = @"SELECT PatientInsurance.phone FROM PatientInsurance WHERE PatientInsurance.PatientInsuranceId=?nPatientInsuranceId ORDER BY PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt LIMIT 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?nPatientInsuranceId", nPatientInsuranceId }
            };

            DataRow dr = Client.GetDataRow(strSQL, parameters);
            if (dr != null)
            {
                return Convert.ToString(dr["phone"]);
            }
            return string.Empty;
        }

        /// <summary>
        /// Pega nome da empresa através de id do paciente e tipo do seguro.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nType">tipo de seguro</param>
        /// <returns>nome da empresa</returns>
        public string GetCompanyByPatientIdAndType(int nPatientId, int nType)
        {
            // Company text of the patient's policy of the given type. Returns an empty string when
            // no such policy exists or its company is NULL.
            DataRow dr = GetByPatientIdAndType(nPatientId, nType);
            if (dr != null)
            {
                return Convert.ToString(dr["company"]);
            }
            return string.Empty;
        }

        /// <summary>
        /// Pega id do paciente através do id do seguro.
        /// </summary>
        /// <param name="nInsurancePlanId">id do seguro</param>
        /// <returns>id do paciente</returns>
        public List<int> GetPatientIdsById(int nInsurancePlanId)
        {
            List<int> lstPatientIds = new List<int>();

            // Lists the patients linked to one plan. DISTINCT collapses a patient with several
            // policies on that plan into one id. The INNER JOIN with the DeleteduserId test drops
            // deleted patients.
            string strSQL = @"SELECT DISTINCT Patients.PatientId FROM PatientInsurance INNER JOIN Patients ON(PatientInsurance.PatientId = Patients.PatientId) WHERE InsuranceId = ?InsuranceId AND Patients.DeleteduserId = 0";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?InsuranceId", nInsurancePlanId }
            };

            DataSet dsPatientInsurance = Client.GetDataSet(strSQL, parameters);

            // The list starts empty and is returned empty, not null, when nothing matches or no
            // table comes back.
            if (dsPatientInsurance != null && dsPatientInsurance.Tables.Count > 0)
            {
                foreach (DataRow drPatientInsurance in dsPatientInsurance.Tables[0].Rows)
                {
                    lstPatientIds.Add(Convert.ToInt32(drPatientInsurance["PatientId"]));
                }
            }

            return lstPatientIds;
        }

        /// <summary>
        /// Pega o total de seguros de acordo com o id do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <returns>total</returns>
        public int GetCountByPatientId(int nPatientId)
        {
            // Counts the patient's policies that have a placeholder expiry (year 1900 or earlier)
            // or whose expiry date has not passed. A NULL ExpiresDt fails both tests and is not
            // counted. DATE(ExpiresDt) is midnight of the expiry day, and it is compared with
            // NOW(), the current date and time.
            string strSQL = @"SELECT IFNULL(COUNT(PatientInsuranceId), 0) AS Total FROM PatientInsurance WHERE PatientId = ?PatientId AND ( YEAR(ExpiresDt) <= 1900 OR DATE(ExpiresDt) >= NOW() )";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetValue<int>(strSQL, parameters);
        }

        /// <summary>
        /// Pega id do seguro primario do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <returns>id do seguro primário</returns>
        public int GetPrimaryDefautlIdByPatientId(int nPatientId)
        {
            // Finds an active primary policy: the type description must start with 'Primary', and
            // the current time must fall between the effective and expiry dates. An effective date
            // on or before 1900-01-01, or NULL, is replaced by 1900-01-01, and such an expiry by
            // 2900-01-01. A policy with both placeholders is therefore always in range. The INNER
            // JOIN drops policies whose type has no lookup row.
            string strSQL = @"SELECT PatientInsuranceId
                            FROM PatientInsurance
                                INNER JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON(PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                            WHERE PatientId = ?patientid
                                AND ListPatientInsuranceTypes.Description LIKE 'Primary%'
                                AND NOW() BETWEEN IF(PatientInsurance.EffectiveDt > '1900-01-01', PatientInsurance.EffectiveDt, '1900-01-01') AND IF(PatientInsurance.ExpiresDt > '1900-01-01', PatientInsurance.ExpiresDt, '2900-01-01')
                            ORDER BY ListPatientInsuranceTypes.Description";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
            };

            // The result is the id Client.GetValue reads from this query for the active primary
            // policy.
            return Client.GetValue<int>(strSQL, parameters);
        }

        /// <summary>
        /// Pega id do seguro secundário do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <returns>id do seguro secundário</returns>
        public int GetSecondaryDefautlIdByPatientId(int nPatientId)
        {
            // Uses the same date window as the primary lookup, but the description may start with
            // 'Secondary' or 'Tertiary'. Ordering by description sorts a 'Secondary…' type ahead
            // of a 'Tertiary…' one when both are active.
            string strSQL = @"SELECT PatientInsuranceId
                            FROM PatientInsurance
                                INNER JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON(PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                            WHERE PatientId = ?PatientId
                                AND (ListPatientInsuranceTypes.Description LIKE 'Secondary%' OR ListPatientInsuranceTypes.Description LIKE 'Tertiary%')
                                AND NOW() BETWEEN IF(PatientInsurance.EffectiveDt > '1900-01-01', PatientInsurance.EffectiveDt, '1900-01-01') AND IF(PatientInsurance.ExpiresDt > '1900-01-01', PatientInsurance.ExpiresDt, '2900-01-01')
                            ORDER BY ListPatientInsuranceTypes.Description";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetValue<int>(strSQL, parameters);
        }

        /// <summary>
        /// Pega id do seguro 'outros' do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nPatientInsurancePlanPrimaryId">id do plano do seguro</param>
        /// <param name="nPatientInsurancePlanSecondaryId">id do plano secundario do seguro</param>
        /// <returns>id do seguro 'outros'</returns>
        public int GetOtherIdByPatientId(int nPatientId, int nPatientInsurancePlanPrimaryId, int nPatientInsurancePlanSecondaryId)
        {
            // Picks an active policy of any type whose plan id is neither of the two plan ids
            // given, ordered by type id. The exclusion is on InsuranceId, the plan, not on
            // PatientInsuranceId. Passing plans 5 and 7 when the patient has active policies on
            // plans 5, 7 and 9 leaves only the plan-9 policy. Passing 0 also excludes policies
            // stored with InsuranceId 0.
            string strSQL = @"SELECT PatientInsuranceId
                            FROM PatientInsurance
                                INNER JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON(PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                            WHERE PatientId = ?patientid
                                AND PatientInsurance.insuranceid NOT IN (?PatientInsurancePlanPrimaryId,?PatientInsurancePlanSecondaryId)
                                AND NOW() BETWEEN IF(PatientInsurance.EffectiveDt > '1900-01-01', PatientInsurance.EffectiveDt, '1900-01-01') AND IF(PatientInsurance.ExpiresDt > '1900-01-01', PatientInsurance.ExpiresDt, '2900-01-01')
                            ORDER BY ListPatientInsuranceTypes.PatientInsuranceTypeId";

            // Three values are bound: the patient id and the two plan ids placed in the NOT IN
            // list.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?PatientInsurancePlanPrimaryId", nPatientInsurancePlanPrimaryId },
                { "?PatientInsurancePlanSecondaryId", nPatientInsurancePlanSecondaryId }
            };

            return Client.GetValue<int>(strSQL, parameters);
        }

        /// <summary>
        /// Pega id do seguro 'outros 2' do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nPatientInsurancePlanPrimaryId">id do plano do seguro</param>
        /// <param name="nPatientInsurancePlanSecondaryId">id do plano secundario do seguro</param>
        /// <param name="nPatientInsurancePlanOtherId">id do plano do seguro 'outros'</param>
        /// <returns>id do seguro 'outros 2'</returns>
        public int GetOtherIdByPatientId2(int nPatientId, int nPatientInsurancePlanPrimaryId, int nPatientInsurancePlanSecondaryId, int nPatientInsurancePlanOtherId)
        {
            // Works like GetOtherIdByPatientId with a third plan id excluded, so it looks past the
            // primary, secondary and first other plans. In the earlier example, passing 9 as the
            // third id leaves no matching policy.
            string strSQL = @"SELECT PatientInsuranceId
                        FROM PatientInsurance
                            INNER JOIN {SharedTablesPrefix}ListPatientInsuranceTypes ON(PatientInsurance.InsuranceType = ListPatientInsuranceTypes.PatientInsuranceTypeId)
                        WHERE PatientId = ?patientid
                            AND PatientInsurance.insuranceid NOT IN (?PatientInsurancePlanPrimaryId,?PatientInsurancePlanSecondaryId, ?PatientInsurancePlanOtherId)
                            AND NOW() BETWEEN IF(PatientInsurance.EffectiveDt > '1900-01-01', PatientInsurance.EffectiveDt, '1900-01-01') AND IF(PatientInsurance.ExpiresDt > '1900-01-01', PatientInsurance.ExpiresDt, '2900-01-01')
                        ORDER BY ListPatientInsuranceTypes.PatientInsuranceTypeId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?PatientInsurancePlanPrimaryId", nPatientInsurancePlanPrimaryId },
                { "?PatientInsurancePlanSecondaryId", nPatientInsurancePlanSecondaryId },
                { "?PatientInsurancePlanOtherId", nPatientInsurancePlanOtherId }
            };

            return Client.GetValue<int>(strSQL, parameters);
        }

        /// <summary>
        /// Pega id do seguro do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nInsuranceId">id do seguro</param>
        /// <returns>id do seguro do paciente</returns>
        public int GetIdByPatientId(int nPatientId, int nInsuranceId)
        {
            // Returns the patient's first policy on the given plan. When several match, it takes
            // the lowest InsuranceType and then the earliest EffectiveDt. Returns 0 when none
            // matches.
            string strSQL = @"SELECT PatientInsurance.PatientInsuranceId FROM PatientInsurance WHERE PatientInsurance.PatientId=?patientid AND PatientInsurance.InsuranceId=?insuranceid ORDER BY PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt LIMIT 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?InsuranceId", nInsuranceId }
            };

            DataRow dr = Client.GetDataRow(strSQL, parameters);
            if (dr != null)
            {
                return Convert.ToInt32(dr["PatientInsuranceId"]);
            }
            return 0;
        }

        /// <summary>
        /// Pega id do seguro do paciente através de id e id externo.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nExternalId">id externo</param>
        /// <returns>id</returns>
        public int GetIdByPatientIdAndExternalId(int nPatientId, int nExternalId)
        {
            // Looks up the policy by its ExternalId column with the same type-then-date tie-break.
            // Returns 0 when no row matches.
            string strSQL = @"SELECT PatientInsuranceId FROM PatientInsurance WHERE PatientId = ?PatientId AND ExternalId = ?ExternalId ORDER BY InsuranceType, EffectiveDt LIMIT 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?ExternalId", nExternalId }
            };

            DataRow dr = Client.GetDataRow(strSQL, parameters);
            if (dr != null)
            {
                return Convert.ToInt32(dr["PatientInsuranceId"]);
            }
            return 0;
        }

        /// <summary>
        /// Pega id do seguro do paciente através do id e id do seguro.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nInsuranceId">id do seguro</param>
        /// <param name="strCompany">nome da empresa</param>
        /// <returns></returns>
        public int GetIdByPatientIdAndInsuranceId(int nPatientId, int nInsuranceId, string strCompany)
        {
            // Both the plan id and the Company text must match. Whether 'ABC' matches 'abc'
            // depends on the column's collation. Ties are broken by type and then effective date,
            // and the method returns 0 when nothing matches.
            string strSQL = @"SELECT PatientInsurance.PatientInsuranceId FROM PatientInsurance WHERE PatientInsurance.PatientId=?patientid AND PatientInsurance.InsuranceId=?insuranceid AND Company=?company ORDER BY PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt LIMIT 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?InsuranceId", nInsuranceId },
                { "?company", strCompany }
            };

            DataRow dr = Client.GetDataRow(strSQL, parameters);
            if (dr != null)
            {
                return Convert.ToInt32(dr["PatientInsuranceId"]);
            }
            return 0;
        }

        /// <summary>
        /// Insere dados do seguro do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nInsuredType">tipo do seguro</param>
        /// <param name="strCompany">nome da empresa</param>
        /// <param name="nInsuranceId">id do seguro</param>
        /// <returns>id do seguro do paciente</returns>
        public int Insert(int nPatientId, int nInsuredType, string strCompany, int nInsuranceId)
        {
            // Creates a minimal row holding only patient, type, company and plan. Every other
            // column takes its table default.
            string strSQL = @"INSERT INTO PatientInsurance (PatientId, InsuranceType, Company, InsuranceId) VALUES (?PatientId, ?InsuranceType, ?Company, ?InsuranceId)";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?InsuranceType", nInsuredType },
                { "?Company", strCompany },
                { "?InsuranceId", nInsuranceId }
            };

            // The value from Client.Execute is returned as the new policy id. The sync below runs
            // only after the row is written.
            int nPatientInsuranceId = Client.Execute(strSQL, parameters);

            // The auto-sync runs only when the practice setting for the logged-in membership user
            // is on and the patient has a MyJaltaLio id above 0. The same check follows the long
            // Insert, the flag-driven Update and UpdateInsurance.
            if (Client.Practices.IsMyJaltaLioAutoSyncEnabled
                (Client.LoggedPracticeMembershipUserName))
            {
                int nMyJaltaLioId = Client.Patients.GetMyJaltaLioIdById(nPatientId);
                if (nMyJaltaLioId > 0)
                {
                    Client.PatientMyJaltaLioSyncInterface.SendAutoSync(
                        Client.LoggedPracticeMembershipUserName, nPatientId, nMyJaltaLioId);
                }
            }

            return nPatientInsuranceId;
        }

        /// <summary>
        /// Insere os dados do paciente no seguro.
        /// </summary>
        /// <param name="nPatientId">id paciente</param>
        /// <param name="nInsuredType">id do plano</param>
        /// <param name="striRelationship">relacionamento</param>
        /// <param name="nPatientInsuredRelationshipId">id do relacionamento</param>
        /// <param name="striLastname">sobrenome</param>
        /// <param name="striFirstname">nome</param>
        /// <param name="striMiddleInitial">inicial do nome do meio</param>
        /// <param name="dtiDob">data nascmento</param>
        /// <param name="strSex">sexo</param>
        /// <param name="striSsn">ssn</param>
        /// <param name="striAddress">endereço</param>
        /// <param name="striApt">apartment</param>
        /// <param name="striCity">cidade</param>
        /// <param name="striState">estado</param>
        /// <param name="striZip">zipcode</param>
        /// <param name="striZip4">zip4</param>
        /// <param name="striHomePhone">phone residencial</param>
        /// <param name="striOccupation">profissão</param>
        /// <param name="strEmployeeStatus">status</param>
        /// <param name="striEmployer">id empregado</param>
        /// <param name="striEmployerAddress">endereço empregado</param>
        /// <param name="striEmployerCity">cidade empregado</param>
        /// <param name="striEmployerState">estado empregado</param>
        /// <param name="striEmployerZip"></param>
        /// <param name="striEmployerZip4"></param>
        /// <param name="striEmployerPhone"></param>
        /// <param name="striExt1"></param>
        /// <param name="strCompany">nome da empresa</param>
        /// <param name="strCode">codigo</param>
        /// <param name="strPolicy">politica</param>
        /// <param name="strInsGroup">grupo de seguros</param>
        /// <param name="strAddress">endereço</param>
        /// <param name="strCity">cidade</param>
        /// <param name="strState">estado</param>
        /// <param name="strCountry">pais</param>
        /// <param name="strZip">zipcode</param>
        /// <param name="strZip4"></param>
        /// <param name="strPhone"></param>
        /// <param name="strFax"></param>
        /// <param name="EffectiveDt"></param>
        /// <param name="ExpiresDt"></param>
        /// <param name="dInbDeductible"></param>
        /// <param name="dtInbVerifyDate"></param>
        /// <param name="strInbVerifyStaff"></param>
        /// <param name="nInsuranceId"></param>
        /// <param name="strNotes"></param>
        /// <param name="strGroupName"></param>
        /// <param name="nInsuranceType"></param>
        /// <returns>id</returns>
        public int Insert(int nPatientId, int nInsuredType, string striRelationship, int nPatientInsuredRelationshipId, string striLastname, string striFirstname, string striMiddleInitial, DateTime dtiDob, string strSex, string striSsn, string striAddress, string striApt, string striCity, string striState,
        string striZip, string striZip4, string striHomePhone, string striOccupation, string strEmployeeStatus, string striEmployer, string striEmployerAddress, string striEmployerCity, string striEmployerState, string striEmployerZip, string striEmployerZip4, string striEmployerPhone, string striExt1,
        string strCompany, string strCode, string strPolicy, string strInsGroup, string strAddress, string strCity, string strState, string strCountry, string strZip, string strZip4, string strPhone, string strFax, DateTime EffectiveDt, DateTime ExpiresDt, double dInbDeductible,
        DateTime dtInbVerifyDate, string strInbVerifyStaff, int nInsuranceId, string strNotes, string strGroupName, int nInsuranceType)
        {
            // Only the payer State is normalised: a value shorter than four characters is
            // upper-cased, so 'ny' becomes 'NY', while a longer spelled-out name is kept as typed.
            // The insured and employer states are stored as given. A null strState throws here,
            // before anything is written.
            if (strState.Length < 4) { strState = strState.ToUpper(); }

            // Columns and placeholders pair by position in these two lists, so both lists must
            // keep the same order. The dictionary below pairs placeholders by name, so its own
            // order does not matter.
            string strSQL = @"INSERT INTO PatientInsurance(patientid, InsuredType, iRelationship, PatientInsuredRelationshipId, iLastname, iFirstname, iMiddleInitial, iDob, Sex, iSsn, iAddress, iApt,
                                                    iCity, iState,iZip,iZip4,iHomePhone, iOccupation, EmployeeStatus, iEmployer, iEmployerAddress, iEmployerCity, iEmployerState,iEmployerZip,
                                                    iEmployerZip4,iEmployerPhone,iExt1, Company,Code,Policy, InsGroup,Address, City,State, Country, Zip, Zip4,Phone,Fax,EffectiveDt, ExpiresDt, 
                                                    InbDeductible, InbVerifyDate, InbVerifyStaff, InsuranceId, Notes, GroupName, InsuranceType) 
                                                    
                                                    VALUES
                                                    (?patientid, ?InsuredType, ?iRelationship, ?PatientInsuredRelationshipId, ?iLastname, ?iFirstname, ?iMiddleInitial, ?iDob, ?Sex, ?iSsn, ?iAddress, ?iApt,
                                                    ?iCity, ?iState,?iZip,?iZip4,?iHomePhone, ?iOccupation, ?EmployeeStatus, ?iEmployer, ?iEmployerAddress, ?iEmployerCity, ?iEmployerState,?iEmployerZip,
                                                    ?iEmployerZip4,?iEmployerPhone,?iExt1, ?Company,?Code,?Policy, ?InsGroup,?Address, ?City,?State, ?Country, ?Zip, ?Zip4,?Phone,?Fax,?EffectiveDt, ?ExpiresDt, 
                                                    ?InbDeductible, ?InbVerifyDate, ?InbVerifyStaff, ?InsuranceId, ?Notes, ?GroupName, ?InsuranceType)";

            // nInsuredType fills InsuredType, and nInsuranceType fills InsuranceType, the column
            // the read methods sort and filter by. Dates are bound with their time part, whereas
            // the 28-argument Update passes .Date.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?InsuredType", nInsuredType },
                { "?iRelationship", striRelationship },
                { "?PatientInsuredRelationshipId", nPatientInsuredRelationshipId },
                { "?iLastname", striLastname },
                { "?iFirstname", striFirstname },
                { "?iMiddleInitial", striMiddleInitial },
                { "?iDob", dtiDob },
                { "?Sex", strSex },
                { "?iSsn", striSsn },
                { "?iAddress", striAddress },
                { "?iApt", striApt },
                { "?iCity", striCity },
                { "?iState", striState },
                { "?iZip", striZip },
                { "?iZip4", striZip4 },
                { "?iHomePhone", striHomePhone },
                { "?iOccupation", striOccupation },
                { "?EmployeeStatus", strEmployeeStatus },
                { "?iEmployer", striEmployer },
                { "?iEmployerAddress", striEmployerAddress },
                { "?iEmployerCity", striEmployerCity },
                { "?iEmployerState", striEmployerState },
                { "?iEmployerZip", striEmployerZip },
                { "?iEmployerZip4", striEmployerZip4 },
                { "?iEmployerPhone", striEmployerPhone },
                { "?iExt1", striExt1 },
                { "?Company", strCompany },
                { "?Code", strCode },
                { "?Policy", strPolicy },
                { "?InsGroup", strInsGroup },
                { "?Address", strAddress },
                { "?City", strCity },
                { "?State", strState },
                { "?Country", strCountry },
                { "?Zip", strZip },
                { "?Zip4", strZip4 },
                { "?Phone", strPhone },
                { "?Fax", strFax },
                { "?EffectiveDt", EffectiveDt },
                { "?ExpiresDt", ExpiresDt },
                { "?InbDeductible", dInbDeductible },
                { "?InbVerifyDate", dtInbVerifyDate },
                { "?InbVerifyStaff", strInbVerifyStaff },
                { "?InsuranceId", nInsuranceId },
                { "?Notes", strNotes },
                { "?GroupName", strGroupName },
                { "?InsuranceType", nInsuranceType },
                { "?patientid", nPatientId }
            };

            int nPatientInsuranceId = Client.Execute(strSQL, parameters);

            // The same auto-sync step as the short Insert, run once the row exists.
            if (Client.Practices.IsMyJaltaLioAutoSyncEnabled(Client.LoggedPracticeMembershipUserName))
            {
                int nMyJaltaLioId = Client.Patients.GetMyJaltaLioIdById(nPatientId);
                if (nMyJaltaLioId > 0)
                {
                    Client.PatientMyJaltaLioSyncInterface.SendAutoSync(Client.LoggedPracticeMembershipUserName, nPatientId, nMyJaltaLioId);
                }
            }

            return nPatientInsuranceId;
        }

        /// <summary>
        /// Atualiza os dados do paciente inscrito no plano de saúde.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nPatientInsuranceId">id do plano de saúde do paciente</param>
        /// <param name="changed">indica quais campos foram alterados</param>
        public void Update(int nPatientId, int nPatientInsuranceId, int nInsuredType, string striRelationship, int nPatientInsuredRelationshipId, string striLastname, string striFirstname, string striMiddleInitial, DateTime dtiDob, string strSex, string striSsn, string striAddress, string striApt, string striCity, string striState,
        string striZip, string striZip4, string striHomePhone, string striOccupation, string strEmployeeStatus, string striEmployer, string striEmployerAddress, string striEmployerCity, string striEmployerState, string striEmployerZip, string striEmployerZip4, string striEmployerPhone, string striExt1,
        string strCompany, string strCode, string strPolicy, string strInsGroup, string strAddress, string strCity, string strState, string strCountry, string strZip, string strZip4, string strPhone, string strFax, DateTime EffectiveDt, DateTime ExpiresDt, double dInbDeductible,
        DateTime dtInbVerifyDate, string strInbVerifyStaff, int nInsuranceId, string strNotes, string strGroupName, int nInsuranceType, bool[] changed)
        {
            // Builds the SET list from the changed flags, with each flag index tied to one column:
            // changed[1] is InsuredType, changed[27] is Company, and so on up to changed[47] for
            // InsuranceType. changed[0] is never read, so the array needs at least 48 entries or
            // indexing throws. Each flagged column appends 'Column=?Param,' in a fixed order.
            string strSQL = "";
            int i = 1;
            if (changed[i++])
                strSQL += "InsuredType=?InsuredType,";
            if (changed[i++])
                strSQL += "iRelationship=?iRelationship,";
            if (changed[i++])
                strSQL += "PatientInsuredRelationshipId=?PatientInsuredRelationshipId,";
            if (changed[i++])
                strSQL += "iLastname=?iLastname,";
            if (changed[i++])
                strSQL += "iFirstname=?iFirstname,";
            if (changed[i++])
                strSQL += "iMiddleInitial=?iMiddleInitial,";
            if (changed[i++])
                strSQL += "iDob=?iDob,";
            if (changed[i++])
                strSQL += "Sex=?Sex,";
            if (changed[i++])
                strSQL += "iSsn=?iSsn,";
            if (changed[i++])
                strSQL += "iAddress=?iAddress,";
            if (changed[i++])
                strSQL += "iApt=?iApt,";
            if (changed[i++])
                strSQL += "iCity=?iCity,";
            if (changed[i++])
                strSQL += "iState=?iState,";
            if (changed[i++])
                strSQL += "iZip=?iZip,";
            if (changed[i++])
                strSQL += "iZip4=?iZip4,";
            if (changed[i++])
                strSQL += "iHomePhone=?iHomePhone,";
            if (changed[i++])
                strSQL += "iOccupation=?iOccupation,";
            if (changed[i++])
                strSQL += "EmployeeStatus=?EmployeeStatus,";
            if (changed[i++])
                strSQL += "iEmployer=?iEmployer,";
            if (changed[i++])
                strSQL += "iEmployerAddress=?iEmployerAddress,";
            if (changed[i++])
                strSQL += "iEmployerCity=?iEmployerCity,";
            if (changed[i++])
                strSQL += "iEmployerState=?iEmployerState,";
            if (changed[i++])
                strSQL += "iEmployerZip=?iEmployerZip,";
            if (changed[i++])
                strSQL += "iEmployerZip4=?iEmployerZip4,";
            if (changed[i++])
                strSQL += "iEmployerPhone=?iEmployerPhone,";
            if (changed[i++])
                strSQL += "iExt1=?iExt1,";
            if (changed[i++])
                strSQL += "Company=?Company,";
            if (changed[i++])
                strSQL += "Code=?Code,";
            if (changed[i++])
                strSQL += "Policy=?Policy,";
            if (changed[i++])
                strSQL += "InsGroup=?InsGroup,";
            if (changed[i++])
                strSQL += "Address=?Address,";
            if (changed[i++])
                strSQL += "City=?City,";
            if (changed[i++])
                strSQL += "State=?State,";
            if (changed[i++])
                strSQL += "Country=?Country,";
            if (changed[i++])
                strSQL += "Zip=?Zip,";
            if (changed[i++])
                strSQL += "Zip4=?Zip4,";
            if (changed[i++])
                strSQL += "Phone=?Phone,";
            if (changed[i++])
                strSQL += "Fax=?Fax,";
            if (changed[i++])
                strSQL += "EffectiveDt=?EffectiveDt,";
            if (changed[i++])
                strSQL += "ExpiresDt=?ExpiresDt,";
            if (changed[i++])
                strSQL += "InbDeductible=?InbDeductible,";
            if (changed[i++])
                strSQL += "InbVerifyDate=?InbVerifyDate,";
            if (changed[i++])
                strSQL += "InbVerifyStaff=?InbVerifyStaff,";
            if (changed[i++])
                strSQL += "InsuranceId=?InsuranceId,";
            if (changed[i++])
                strSQL += "Notes=?Notes,";
            if (changed[i++])
                strSQL += "GroupName=?GroupName,";
            if (changed[i++])
                strSQL += "InsuranceType=?InsuranceType,";
            // With no flag set, the method ends here: no statement runs and no sync is sent.
            // Otherwise the trailing comma is cut. For example, flags 1 and 27 give
            // 'InsuredType=?InsuredType,Company=?Company,', which becomes 'UPDATE PatientInsurance
            // SET InsuredType=?InsuredType,Company=?Company WHERE …'.
            if (strSQL.Length > 0)
            {
                strSQL = strSQL.Substring(0, (strSQL.Length - 1));
                strSQL = "UPDATE PatientInsurance SET " + strSQL + " WHERE PatientInsuranceId=?patientinsuranceid AND PatientId=?patientid";
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // The second pass restarts at index 1 and must test the flags in exactly the same
                // order as the first pass, so that every placeholder in the text gets its value. A
                // new column must be added at the same position in both lists, and every later
                // index moves up.
                i = 1;
                if (changed[i++])
                    parameters.Add("?InsuredType", nInsuredType);
                if (changed[i++])
                    parameters.Add("?iRelationship", striRelationship);
                if (changed[i++])
                    parameters.Add("?PatientInsuredRelationshipId", nPatientInsuredRelationshipId);
                if (changed[i++])
                    parameters.Add("?iLastname", striLastname);
                if (changed[i++])
                    parameters.Add("?iFirstname", striFirstname);
                if (changed[i++])
                    parameters.Add("?iMiddleInitial", striMiddleInitial);
                if (changed[i++])
                    parameters.Add("?iDob", dtiDob);
                if (changed[i++])
                    parameters.Add("?Sex", strSex);
                if (changed[i++])
                    parameters.Add("?iSsn", striSsn);
                if (changed[i++])
                    parameters.Add("?iAddress", striAddress);
                if (changed[i++])
                    parameters.Add("?iApt", striApt);
                if (changed[i++])
                    parameters.Add("?iCity", striCity);
                if (changed[i++])
                    parameters.Add("?iState", striState);
                if (changed[i++])
                    parameters.Add("?iZip", striZip);
                if (changed[i++])
                    parameters.Add("?iZip4", striZip4);
                if (changed[i++])
                    parameters.Add("?iHomePhone", striHomePhone);
                if (changed[i++])
                    parameters.Add("?iOccupation", striOccupation);
                if (changed[i++])
                    parameters.Add("?EmployeeStatus", strEmployeeStatus);

                if (changed[i++])
                    parameters.Add("?iEmployer", striEmployer);
                if (changed[i++])
                    parameters.Add("?iEmployerAddress", striEmployerAddress);
                if (changed[i++])
                    parameters.Add("?iEmployerCity", striEmployerCity);
                if (changed[i++])
                    parameters.Add("?iEmployerState", striEmployerState);
                if (changed[i++])
                    parameters.Add("?iEmployerZip", striEmployerZip);
                if (changed[i++])
                    parameters.Add("?iEmployerZip4", striEmployerZip4);
                if (changed[i++])
                    parameters.Add("?iEmployerPhone", striEmployerPhone);
                if (changed[i++])
                    parameters.Add("?iExt1", striExt1);
                if (changed[i++])
                    parameters.Add("?Company", strCompany);
                if (changed[i++])
                    parameters.Add("?Code", strCode);
                if (changed[i++])
                    parameters.Add("?Policy", strPolicy);
                if (changed[i++])
                    parameters.Add("?InsGroup", strInsGroup);
                if (changed[i++])
                    parameters.Add("?Address", strAddress);
                if (changed[i++])
                    parameters.Add("?City", strCity);
                if (changed[i++])
                    parameters.Add("?State", strState);
                if (changed[i++])
                    parameters.Add("?Country", strCountry);
                if (changed[i++])
                    parameters.Add("?Zip", strZip);
                if (changed[i++])
                    parameters.Add("?Zip4", strZip4);
                if (changed[i++])
                    parameters.Add("?Phone", strPhone);
                if (changed[i++])
                    parameters.Add("?Fax", strFax);
                if (changed[i++])
                    parameters.Add("?EffectiveDt", EffectiveDt);
                if (changed[i++])
                    parameters.Add("?ExpiresDt", ExpiresDt);
                if (changed[i++])
                    parameters.Add("?InbDeductible", dInbDeductible);
                if (changed[i++])
                    parameters.Add("?InbVerifyDate", dtInbVerifyDate);
                if (changed[i++])
                    parameters.Add("?InbVerifyStaff", strInbVerifyStaff);
                if (changed[i++])
                    parameters.Add("?InsuranceId", nInsuranceId);
                if (changed[i++])
                    parameters.Add("?Notes", strNotes);
                if (changed[i++])
                    parameters.Add("?GroupName", strGroupName);
                if (changed[i++])
                    parameters.Add("?InsuranceType", nInsuranceType);
                // The WHERE keys are always added. Because both ids are required, a policy id
                // paired with another patient's id updates nothing.
                parameters.Add("?patientinsuranceid", nPatientInsuranceId);
                parameters.Add("?patientid", nPatientId);

                // The affected-row count is not used. The sync is sent whenever some column was
                // listed, even if the WHERE matched no row.
                int nIgnored = Client.Execute(strSQL, parameters);

                if (Client.Practices.IsMyJaltaLioAutoSyncEnabled(Client.LoggedPracticeMembershipUserName))
                {
                    int nMyJaltaLioId = Client.Patients.GetMyJaltaLioIdById(nPatientId);
                    if (nMyJaltaLioId > 0)
                    {
                        Client.PatientMyJaltaLioSyncInterface.SendAutoSync(Client.LoggedPracticeMembershipUserName, nPatientId, nMyJaltaLioId);
                    }
                }
            }
        }

        /// <summary>
        /// Atualiza os dados do paciente inscrito no plano de saúde.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nPatientInsuranceId">id do plano de saúde de cada paciente</param>
        /// <param name="nType">tipo de seguro</param>
        /// <param name="strCompany">nome da empresa</param>
        /// <param name="strCode">código</param>
        /// <param name="strPolicy">politica</param>
        /// <param name="strGroup">grupo</param>
        /// <param name="strAddress">endereço</param>
        /// <param name="strCity">cidade</param>
        /// <param name="strState">estado</param>
        /// <param name="strZip">zipcode</param>
        /// <param name="strZip4"></param>
        /// <param name="strPhone">phone</param>
        /// <param name="strFax">numero fax</param>
        /// <param name="dtEffective">data efetiva</param>
        /// <param name="dtExpires">data de expiração</param>
        /// <param name="strExtension">estensão</param>
        /// <param name="nInsuredType">tipo de seguro</param>
        /// <param name="nInsuranceId">id do seguro</param>
        /// <param name="strNotes">notas</param>
        /// <param name="nMedicareSecondaryIndicatorId">medicare</param>
        /// <param name="nSecondaryIDTypeId">id secundario</param>
        /// <param name="strGroupName">nome do grupo</param>
        /// <param name="visitsallowed">visitas total</param>
        /// <param name="strReferralNumber">número referente</param>
        /// <param name="nInsuredAssignBenefitId">id do benefício</param>
        /// <param name="nPatientReleaseInformationId">id da informação</param>
        /// <param name="strLabCorpPayerCode">código labcorp</param>
        public void Update(int nPatientId, int nPatientInsuranceId, int nType, string strCompany, string strCode, string strPolicy, string strGroup, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, DateTime dtEffective,
            DateTime dtExpires, string strExtension, int nInsuredType, int nInsuranceId, string strNotes, int nMedicareSecondaryIndicatorId, int nSecondaryIDTypeId, string strGroupName, int visitsallowed, string strReferralNumber, int nInsuredAssignBenefitId, int nPatientReleaseInformationId, string strLabCorpPayerCode)
        {
            // Overwrites every listed column on one policy, including the plan, type and payer
            // fields, so callers must pass current values for any field they do not mean to
            // change. The State value is upper-cased when it is shorter than four characters. No
            // auto-sync is sent here; UpdateInsurance sends one after calling this method.
            if (strState.Length < 4) { strState = strState.ToUpper(); }

            string strSQL = "UPDATE PatientInsurance SET InsuranceType=?type, Company=?company, Code=?code, Policy=?policy, InsGroup=?insgroup, Address=?address, City=?city, State=?state, Zip=?zip, Zip4=?zip4, Phone=?phone, Fax=?fax, EffectiveDt=?effectivedt, ExpiresDt=?expiresdt, Extension=?extension, InsuredType=?insuredtype, InsuranceId=?insuranceid, notes=?notes, MedicareSecondaryIndicatorId=?medicaresecondaryindicatorid, SecondaryIDTypeId=?secondaryidtypeid, GroupName=?groupname, visitsallowed = ?visitsallowed, referralnumber=?nReferralNumber, InsuredAssignBenefitId = ?InsuredAssignBenefitId, PatientReleaseInformationId = ?PatientReleaseInformationId, LabCorpPayerCode = ?LabCorpPayerCode " +
                            " WHERE PatientInsuranceId=?patientinsuranceid AND PatientId=?patientid";

            // Both dates are cut to midnight with .Date before binding. ?nReferralNumber carries
            // the referral number text, and each key must match the spelling of its placeholder in
            // the SET list.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
                {
                    { "?type", nType },
                    { "?company", strCompany },
                    { "?code", strCode },
                    { "?policy", strPolicy },
                    { "?insgroup", strGroup },
                    { "?address", strAddress },
                    { "?city", strCity },
                    { "?state", strState },
                    { "?zip", strZip },
                    { "?zip4", strZip4 },
                    { "?phone", strPhone },
                    { "?fax", strFax },
                    { "?effectivedt", dtEffective.Date },
                    { "?expiresdt", dtExpires.Date },
                    { "?extension", strExtension },
                    { "?insuredtype", nInsuredType },
                    { "?insuranceid", nInsuranceId },
                    { "?notes", strNotes },
                    { "?medicaresecondaryindicatorid", nMedicareSecondaryIndicatorId },
                    { "?secondaryidtypeid", nSecondaryIDTypeId },
                    { "?groupname", strGroupName },
                    { "?visitsallowed", visitsallowed },
                    { "?nReferralNumber", strReferralNumber },
                    { "?InsuredAssignBenefitId", nInsuredAssignBenefitId },
                    { "?PatientReleaseInformationId", nPatientReleaseInformationId },
                    { "?patientinsuranceid", nPatientInsuranceId },
                    { "?patientid", nPatientId },
                    { "?LabCorpPayerCode", strLabCorpPayerCode }
                };

            // The row count returned by Execute is discarded, so a WHERE that matches no policy
            // passes without notice.
            int nIgnored = Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Atualiza os dados do paciente inscrito no plano de saúde.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nType">tipo de seguro</param>
        /// <param name="strCompany">nome da empresa</param>
        /// <param name="strCode">código</param>
        /// <param name="strPolicy">politica</param>
        /// <param name="strGroup">grupo</param>
        /// <param name="strAddress">endereço</param>
        /// <param name="strCity">cidade</param>
        /// <param name="strState">estado</param>
        /// <param name="strZip">zipcode</param>
        /// <param name="strZip4"></param>
        /// <param name="strPhone">phone</param>
        /// <param name="strFax">numero fax</param>
        /// <param name="dtEffective">data efetiva</param>
        /// <param name="dtExpires">data de expiração</param>
        /// <param name="strExtension">estensão</param>
        /// <param name="changed"></param>
        public void UpdateChanged(int nPatientId, int nType, string strCompany, string strCode, string strPolicy, string strGroup, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, DateTime dtEffective, DateTime dtExpires, string strExtension, bool[] changed)
        {
            // Every exception, including a changed array that is too short and a null state, is
            // passed on to the caller, so a failed update is not taken for a saved one.
            try
            {
                // Unlike the flag-driven Update, indexing starts at 2: changed[2] is Company and
                // changed[15] is Extension. The array therefore needs at least 16 entries, and
                // changed[0] and changed[1] are not read. nType is never written; it only selects
                // the rows to update.
                if (strState.Length < 4) { strState = strState.ToUpper(); }

                string strSQL = "";
                int i = 2;
                if (changed[i++])
                    strSQL += "Company=?company,";
                if (changed[i++])
                    strSQL += "Code=?code,";
                if (changed[i++])
                    strSQL += "Policy=?policy,";
                if (changed[i++])
                    strSQL += "InsGroup=?insgroup,";
                if (changed[i++])
                    strSQL += "Address=?address,";
                if (changed[i++])
                    strSQL += "City=?city,";
                if (changed[i++])
                    strSQL += "State=?state,";
                if (changed[i++])
                    strSQL += "Zip=?zip,";
                if (changed[i++])
                    strSQL += "Zip4=?zip4,";
                if (changed[i++])
                    strSQL += "Phone=?phone,";
                if (changed[i++])
                    strSQL += "Fax=?fax,";
                if (changed[i++])
                    strSQL += "EffectiveDt=?effectivedt,";
                if (changed[i++])
                    strSQL += "ExpiresDt=?expiresdt,";
                if (changed[i++])
                    strSQL += "Extension=?extension,";
                // This block runs only when some column changed. A non-empty company or policy
                // first ensures that a row of this type exists, creating a bare one through
                // InsertIfNotExists, so the UPDATE below has a row to change. A null strCompany
                // throws at the Length check, and so does a null strPolicy when the company is
                // empty.
                if (strSQL.Length > 0)
                {
                    if (strCompany.Length > 0 || strPolicy.Length > 0)
                    {
                        InsertIfNotExists(nPatientId, nType);
                    }

                    strSQL = strSQL.Substring(0, (strSQL.Length - 1));
                    // The UPDATE targets PatientId and InsuranceType rather than a policy id.
                    // Every row of that type for the patient receives the same values.
                    strSQL = "UPDATE PatientInsurance SET " + strSQL + " WHERE PatientId=?patientid AND InsuranceType=?type";

                    Dictionary<string, object> parameters = new Dictionary<string, object>()
                    {
                        { "?patientid", nPatientId },
                        { "?type", nType }
                    };
                    // Values are added in the same index order as the SET list. ?patientid and
                    // ?type were already bound when the dictionary was created. Both dates are
                    // truncated with .Date.
                    i = 2;
                    if (changed[i++])
                        parameters.Add("?company", strCompany);
                    if (changed[i++])
                        parameters.Add("?code", strCode);
                    if (changed[i++])
                        parameters.Add("?policy", strPolicy);
                    if (changed[i++])
                        parameters.Add("?insgroup", strGroup);
                    if (changed[i++])
                        parameters.Add("?address", strAddress);
                    if (changed[i++])
                        parameters.Add("?city", strCity);
                    if (changed[i++])
                        parameters.Add("?state", strState);
                    if (changed[i++])
                        parameters.Add("?zip", strZip);
                    if (changed[i++])
                        parameters.Add("?zip4", strZip4);
                    if (changed[i++])
                        parameters.Add("?phone", strPhone);
                    if (changed[i++])
                        parameters.Add("?fax", strFax);
                    if (changed[i++])
                        parameters.Add("?effectivedt", dtEffective.Date);
                    if (changed[i++])
                        parameters.Add("?expiresdt", dtExpires.Date);
                    if (changed[i++])
                        parameters.Add("?extension", strExtension);

                    // This method sends no auto-sync after the write.
                    Client.Execute(strSQL, parameters);
                }
            }
            catch (Exception)
            { throw; }
        }

        /// <summary>
        /// Atualiza benefícios dentro da rede de saude.
        /// </summary>
        public void UpdateInNetworkBenefits(int nPatientId, int nPatientInsuranceId, double dINBDeductible, double dINBDeductibleMet, double dINBCoPay, double dINBCoInsurance, bool bINBReferralNeeded, bool bINBPreExisting, bool bINBPreCertOPProc, bool bINBPreCertIPProc, string strINBPhone, string strINBExt, string strINBFax, string strINBVerifyInsRep, DateTime dtINBVerifyDate, string strINBVerifyStaff)
        {
            // Overwrites all in-network benefit fields of one policy at once, so callers must pass
            // every value, including those that did not change. The four bool flags are bound as
            // .NET bool values. The WHERE requires both the policy id and the patient id to match.
            string strSQL = "UPDATE PatientInsurance SET INBDeductible=?inbdeductible, INBDeductibleMet=?inbdeductiblemet,"
                            + " INBCoPay=?inbcopay, INBCoInsurance=?inbcoinsurance, INBReferralNeeded=?inbreferralneeded, "
                            + " INBPreExisting=?inbpreexisting, INBPreCertOPProc=?inbprecertopproc, INBPreCertIPProc=?inbprecertipproc, "
                            + " INBPhone=?inbphone, INBExt=?inbext, INBFax=?inbfax, INBVerifyInsRep=?inbverifyinsrep, "
                            + " INBVerifyDate=?inbverifydate, INBVerifyStaff=?inbverifystaff WHERE PatientInsuranceId=?patientinsuranceid AND PatientId=?patientid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?inbdeductible", dINBDeductible },
                { "?inbdeductiblemet", dINBDeductibleMet },
                { "?inbcopay", dINBCoPay },
                { "?inbcoinsurance", dINBCoInsurance },
                { "?inbreferralneeded", bINBReferralNeeded },
                { "?inbpreexisting", bINBPreExisting },
                { "?inbprecertopproc", bINBPreCertOPProc },
                { "?inbprecertipproc", bINBPreCertIPProc },
                { "?inbphone", strINBPhone },
                { "?inbext", strINBExt },
                { "?inbfax", strINBFax },
                { "?inbverifyinsrep", strINBVerifyInsRep },
                { "?inbverifydate", dtINBVerifyDate },
                { "?inbverifystaff", strINBVerifyStaff },
                { "?patientinsuranceid", nPatientInsuranceId },
                { "?patientid", nPatientId }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Atualiza benefícios fora da rede de saúde do seguro do paciente.
        /// </summary>
        /// <param name="nPatientId">id paciente</param>
        /// <param name="nPatientInsuranceId">id seguro</param>
        /// <param name="dONBDeductible">dedução</param>
        /// <param name="dONBDeductibleMet">dedução anterior</param>
        /// <param name="dONBCoPay">coate</param>
        /// <param name="dONBCoInsurance">coesguro</param>
        /// <param name="bONBReferralNeeded">preciso referência?</param>
        /// <param name="bONBPreExisting">preexistente</param>
        /// <param name="bONBPreCertOPProc">preciso aprovação?</param>
        /// <param name="bONBPreCertIPProc">preciso aprovação?</param>
        /// <param name="strONBPhone">phone</param>
        /// <param name="strONBExt">extensão</param>
        /// <param name="strONBFax">fax</param>
        /// <param name="strONBVerifyInsRep">verificação do representante</param>
        /// <param name="dtONBVerifyDate">data verificação</param>
        /// <param name="strONBVerifyStaff">verificação de staff</param>
        public void UpdateOutOfNetworkBenefits(int nPatientId, int nPatientInsuranceId, double dONBDeductible, double dONBDeductibleMet, double dONBCoPay, double dONBCoInsurance, bool bONBReferralNeeded, bool bONBPreExisting, bool bONBPreCertOPProc, bool bONBPreCertIPProc, string strONBPhone, string strONBExt, string strONBFax, string strONBVerifyInsRep, DateTime dtONBVerifyDate, string strONBVerifyStaff)
        {
            // Mirrors UpdateInNetworkBenefits for the ONB columns. The two methods write separate
            // column sets, and UpdateInsurance calls them one after the other with separate
            // arguments.
            string strSQL = "UPDATE PatientInsurance SET ONBDeductible=?onbdeductible, ONBDeductibleMet=?onbdeductiblemet,"
                            + " ONBCoPay=?onbcopay, ONBCoInsurance=?onbcoinsurance, ONBReferralNeeded=?onbreferralneeded, "
                            + " ONBPreExisting=?onbpreexisting, ONBPreCertOPProc=?onbprecertopproc, ONBPreCertIPProc=?onbprecertipproc, "
                            + " ONBPhone=?onbphone, ONBExt=?onbext, ONBFax=?onbfax, ONBVerifyInsRep=?onbverifyinsrep, "
                            + " ONBVerifyDate=?onbverifydate, ONBVerifyStaff=?onbverifystaff WHERE PatientInsuranceId=?patientinsuranceid AND PatientId=?patientid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?onbdeductible", dONBDeductible },
                { "?onbdeductiblemet", dONBDeductibleMet },
                { "?onbcopay", dONBCoPay },
                { "?onbcoinsurance", dONBCoInsurance },
                { "?onbreferralneeded", bONBReferralNeeded },
                { "?onbpreexisting", bONBPreExisting },
                { "?onbprecertopproc", bONBPreCertOPProc },
                { "?onbprecertipproc", bONBPreCertIPProc },
                { "?onbphone", strONBPhone },
                { "?onbext", strONBExt },
                { "?onbfax", strONBFax },
                { "?onbverifyinsrep", strONBVerifyInsRep },
                { "?onbverifydate", dtONBVerifyDate },
                { "?onbverifystaff", strONBVerifyStaff },
                { "?patientinsuranceid", nPatientInsuranceId },
                { "?patientid", nPatientId }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Atualiza os dados do proponente do plano de saúde do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nPatientInsuranceId">id do seguro</param>
        /// <param name="nInsuredType">tipo do plano</param>
        /// <param name="strRelationship">relacionamento</param>
        /// <param name="strNickName">apelido</param>
        /// <param name="strLastName">sobrenome</param>
        /// <param name="strFirstName">primeiro nome</param>
        /// <param name="strMI">inicial do nome</param>
        /// <param name="dtDOB">data de nascimento</param>
        /// <param name="strSSN">ssn</param>
        /// <param name="strAddress">endereço</param>
        /// <param name="strApt">apt</param>
        /// <param name="strCity">cidade</param>
        /// <param name="strState">estado</param>
        /// <param name="strZip">zipcode</param>
        /// <param name="strZip4"></param>
        /// <param name="strHomePhone">phone residencial</param>
        /// <param name="strCell">celular</param>
        /// <param name="strEmployer">id do empregador</param>
        /// <param name="strEmployerAddress">endereço empregador</param>
        /// <param name="strEmployerCity">cidade empregador</param>
        /// <param name="strEmployerState">estado empregador</param>
        /// <param name="strEmployerZip">zipcode empregador</param>
        /// <param name="strEmployerZip4">zip4 empregador</param>
        /// <param name="strEmployerPhone">phone empregador</param>
        /// <param name="strEmployerFax">fax empregador</param>
        /// <param name="strOccupation">ocupação</param>
        /// <param name="strExtension">extensão no nome</param>
        /// <param name="nRelationship">relacionamento</param>
        /// <param name="strSex">sexo</param>
        /// <param name="strEmployeeStatus">status</param>
        /// <param name="dtRetiredDate">data da aposentadoria</param>
        /// <param name="nOccupationId">id da profissão</param>
        public void UpdateInsured2(int nPatientId, int nPatientInsuranceId, int nInsuredType, string strRelationship, string strNickName, string strLastName, string strFirstName, string strMI, DateTime dtDOB, string strSSN, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strHomePhone, string strCell, string strEmployer, string strEmployerAddress, string strEmployerCity, string strEmployerState, string strEmployerZip, string strEmployerZip4, string strEmployerPhone, string strEmployerFax, string strOccupation, string strExtension, int nRelationship, string strSex, string strEmployeeStatus, DateTime dtRetiredDate, int nOccupationId)
        {
            // Both the insured State and the employer State are upper-cased when shorter than four
            // characters. A negative occupation id is stored as 0, so -1 becomes 0. A null
            // strState or strEmployerState throws before any write.
            if (strState.Length < 4) { strState = strState.ToUpper(); }
            if (strEmployerState.Length < 4) { strEmployerState = strEmployerState.ToUpper(); }
            if (nOccupationId < 0) nOccupationId = 0;

            // Writes the insured person's fields. nRelationship fills
            // PatientInsuredRelationshipId, strExtension goes to IExt1, and nInsuredType fills
            // InsuredType. The date of birth is cut to midnight with .Date, but RetiredDate is
            // bound with its time part.
            string strSQL = "UPDATE PatientInsurance SET InsuredType=?insuredtype, IRelationship=?relationship, INickName=?nickname, ILastName=?lastname, IFirstName=?firstname, IMiddleInitial=?mi, IDOB=?dob , ISSN=?ssn, IAddress=?address, IApt=?apt, ICity=?city, IState=?state, IZip=?zip, IZip4=?zip4, IHomePhone=?homephone, ICell=?cell, IEmployer=?employer, IEmployerAddress=?employeraddress, IEmployerCity=?employercity, IEmployerState=?employerstate, IEmployerZip=?employerzip, IEmployerZip4=?employerzip4, IEmployerPhone=?employerphone, IEmployerFax=?employerfax, IOccupation=?occupation, IExt1=?extension, PatientInsuredRelationshipId=?relationshipid, sex=?sex, EmployeeStatus=?employeeStatus, RetiredDate=?retiredDate, iOccupationId = ?iOccupationId WHERE PatientInsuranceId=?patientinsuranceid AND PatientId=?patientid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?insuredtype", nInsuredType },
                { "?relationship", strRelationship },
                { "?nickname", strNickName },
                { "?lastname", strLastName },
                { "?firstname", strFirstName },
                { "?mi", strMI },
                { "?dob", dtDOB.Date },
                { "?ssn", strSSN },
                { "?address", strAddress },
                { "?apt", strApt },
                { "?city", strCity },
                { "?state", strState },
                { "?zip", strZip },
                { "?zip4", strZip4 },
                { "?homephone", strHomePhone },
                { "?cell", strCell },
                { "?employer", strEmployer },
                { "?employeraddress", strEmployerAddress },
                { "?employercity", strEmployerCity },
                { "?employerstate", strEmployerState },
                { "?employerzip", strEmployerZip },
                { "?employerzip4", strEmployerZip4 },
                { "?employerphone", strEmployerPhone },
                { "?employerfax", strEmployerFax },
                { "?occupation", strOccupation },
                { "?extension", strExtension },
                { "?relationshipid", nRelationship },
                { "?sex", strSex },
                { "?employeeStatus", strEmployeeStatus },
                { "?retiredDate", dtRetiredDate },
                { "?iOccupationId", nOccupationId },
                { "?patientinsuranceid", nPatientInsuranceId },
                { "?patientid", nPatientId }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Atualiza as informações do plano de saude do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nPatientInsuranceId">id do plano de saúde do paciente</param>
        /// <param name="nType">tipo de seguro</param>
        /// <param name="strCompany">nome da empresa</param>
        /// <param name="strCode">código</param>
        /// <param name="strPolicy">politica</param>
        /// <param name="strGroup">grupo</param>
        /// <param name="strAddress">endereço</param>
        /// <param name="strCity">cidade</param>
        /// <param name="strState">estado</param>
        /// <param name="strZip">zipcode</param>
        /// <param name="strZip4"></param>
        /// <param name="strPhone">phone</param>
        /// <param name="strFax">numero do fax</param>
        /// <param name="dtEffective">data efetiva</param>
        /// <param name="dtExpires">data de expiração</param>
        /// <param name="strExtension">estensão</param>
        /// <param name="nInsuredType">tipo de seguro</param>
        /// <param name="nInsuranceId">id do seguro</param>
        /// <param name="strNotes">notas</param>
        /// <param name="nMedicareSecondaryIndicatorId">medicare</param>
        /// <param name="nSecondaryIDTypeId">id secundario</param>
        /// <param name="strGroupName">nome do grupo</param>
        /// <param name="visitsallowed">visitas total</param>
        /// <param name="strReferralNumber">número referencia</param>
        /// <param name="nInsuredAssignBenefitId">id do benefício</param>
        /// <param name="nPatientReleaseInformationId">id da informação</param>
        /// <param name="dINBDeductible">dedutível</param>
        /// <param name="dINBDeductibleMet">encontrou dedutível</param>
        /// <param name="dINBCoPay">coate</param>
        /// <param name="dINBCoInsurance">coesguro</param>
        /// <param name="bINBReferralNeeded">preciso referência</param>
        /// <param name="bINBPreExisting">pré-existente</param>
        /// <param name="bINBPreCertOPProc">pré-certificado</param>
        /// <param name="bINBPreCertIPProc">precertificado</param>
        /// <param name="strINBPhone">phone</param>
        /// <param name="strINBExt">extensão</param>
        /// <param name="strINBFax">fax</param>
        /// <param name="strINBVerifyInsRep">verificação de representante</param>
        /// <param name="dtINBVerifyDate">data verificação</param>
        /// <param name="strINBVerifyStaff">verificação do staff</param>
        /// <param name="dONBDeductible">dedutível</param>
        /// <param name="dONBDeductibleMet">encontrou</param>
        /// <param name="dONBCoPay">coate</param>
        /// <param name="dONBCoInsurance">coeseguro</param>
        /// <param name="bONBReferralNeeded">preciso de referência</param>
        /// <param name="bONBPreExisting">pre-existente</param>
        /// <param name="bONBPreCertOPProc">pré-certificado</param>
        /// <param name="bONBPreCertIPProc">pré-certificado</param>
        /// <param name="strONBPhone">phone</param>
        /// <param name="strONBExt">extensão</param>
        /// <param name="strONBFax">fax</param>
        /// <param name="strONBVerifyInsRep">verificação representante</param>
        /// <param name="dtONBVerifyDate">data verificação</param>
        /// <param name="strONBVerifyStaff">verificação staff</param>
        /// <param name="strInsuredRelationship">relacionamento</param>
        /// <param name="strInsuredNickName">apelido</param>
        /// <param name="strInsuredLastName">sobrenome</param>
        /// <param name="strInsuredFirstName">nome</param>
        /// <param name="strInsuredMI">inicial nome</param>
        /// <param name="dtInsuredDOB">data nascimento</param>
        /// <param name="strInsuredSSN">ssn</param>
        /// <param name="strInsuredAddress">endereço</param>
        /// <param name="strInsuredApt">apt</param>
        /// <param name="strInsuredCity">cidade</param>
        /// <param name="strInsuredState">estado</param>
        /// <param name="strInsuredZip">zipcode</param>
        /// <param name="strInsuredZip4">zip4</param>
        /// <param name="strInsuredHomePhone">phone residencial</param>
        /// <param name="strInsuredCell">celular</param>
        /// <param name="strInsuredEmployer">id empregador</param>
        /// <param name="strInsuredEmployerAddress">endereço empregador</param>
        /// <param name="strInsuredEmployerCity">cidade empregador</param>
        /// <param name="strInsuredEmployerState">estado empregador</param>
        /// <param name="strInsuredEmployerZip">zipcode empregador</param>
        /// <param name="strInsuredEmployerZip4">zip4 empregador</param>
        /// <param name="strInsuredEmployerPhone">phone empregador</param>
        /// <param name="strInsuredEmployerFax">fax empregador</param>
        /// <param name="strInsuredOccupation">ocupação</param>
        /// <param name="strInsuredExtension">extensão no nome</param>
        /// <param name="nInsuredRelationship">relação</param>
        /// <param name="strInsuredSex">sexo</param>
        /// <param name="strInsuredEmployeeStatus">status</param>
        /// <param name="dtInsuredRetiredDate">data aposentadoria</param>
        /// <param name="nInsuredOccupationId">id da profissão</param>
        /// <param name="strLabCorpPayerCode">código labcorp</param>
        public void UpdateInsurance(int nPatientId, int nPatientInsuranceId, int nType, string strCompany, string strCode, string strPolicy, string strGroup, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, DateTime dtEffective, DateTime dtExpires, string strExtension, int nInsuredType, int nInsuranceId,
          string strNotes, int nMedicareSecondaryIndicatorId, int nSecondaryIDTypeId, string strGroupName, int visitsallowed, string strReferralNumber, int nInsuredAssignBenefitId, int nPatientReleaseInformationId, double dINBDeductible, double dINBDeductibleMet, double dINBCoPay, double dINBCoInsurance, bool bINBReferralNeeded, bool bINBPreExisting, bool bINBPreCertOPProc, bool bINBPreCertIPProc, string strINBPhone, string strINBExt, string strINBFax, string strINBVerifyInsRep, DateTime dtINBVerifyDate, string strINBVerifyStaff, double dONBDeductible, double dONBDeductibleMet, double dONBCoPay, double dONBCoInsurance, bool bONBReferralNeeded, bool bONBPreExisting, bool bONBPreCertOPProc, bool bONBPreCertIPProc, string strONBPhone, string strONBExt, string strONBFax, string strONBVerifyInsRep, DateTime dtONBVerifyDate, string strONBVerifyStaff, string strInsuredRelationship, string strInsuredNickName, string strInsuredLastName, string strInsuredFirstName, string strInsuredMI, DateTime dtInsuredDOB, string strInsuredSSN, string strInsuredAddress, string strInsuredApt,
          string strInsuredCity, string strInsuredState, string strInsuredZip, string strInsuredZip4, string strInsuredHomePhone, string strInsuredCell, string strInsuredEmployer, string strInsuredEmployerAddress, string strInsuredEmployerCity, string strInsuredEmployerState, string strInsuredEmployerZip, string strInsuredEmployerZip4, string strInsuredEmployerPhone, string strInsuredEmployerFax, string strInsuredOccupation, string strInsuredExtension, int nInsuredRelationship, string strInsuredSex, string strInsuredEmployeeStatus, DateTime dtInsuredRetiredDate, int nInsuredOccupationId, string strLabCorpPayerCode)
        {
            // Runs up to four separate writes in a fixed order: main fields, in-network benefits,
            // out-of-network benefits, then the insured's fields. Each is its own Client.Execute
            // call, so an exception in one step stops the later steps and the sync. The arguments
            // are passed on by position, so a new field must be added to the matching helper's
            // parameter list in the same place.
            Update(nPatientId, nPatientInsuranceId, nType, strCompany, strCode, strPolicy, strGroup, strAddress, strCity, strState, strZip, strZip4, strPhone, strFax, dtEffective, dtExpires, strExtension, nInsuredType, nInsuranceId, strNotes, nMedicareSecondaryIndicatorId, nSecondaryIDTypeId, strGroupName, visitsallowed, strReferralNumber, nInsuredAssignBenefitId, nPatientReleaseInformationId, strLabCorpPayerCode);
            UpdateInNetworkBenefits(nPatientId, nPatientInsuranceId, dINBDeductible, dINBDeductibleMet, dINBCoPay, dINBCoInsurance, bINBReferralNeeded, bINBPreExisting, bINBPreCertOPProc, bINBPreCertIPProc, strINBPhone, strINBExt, strINBFax, strINBVerifyInsRep, dtINBVerifyDate, strINBVerifyStaff);
            UpdateOutOfNetworkBenefits(nPatientId, nPatientInsuranceId, dONBDeductible, dONBDeductibleMet, dONBCoPay, dONBCoInsurance, bONBReferralNeeded, bONBPreExisting, bONBPreCertOPProc, bONBPreCertIPProc, strONBPhone, strONBExt, strONBFax, strONBVerifyInsRep, dtONBVerifyDate, strONBVerifyStaff);
            // Insured details are written only when nInsuredType is 2. Any other value leaves the
            // stored insured fields as they were and ignores the strInsured… arguments.
            if (nInsuredType == 2)
            {
                UpdateInsured2(nPatientId, nPatientInsuranceId, nInsuredType, strInsuredRelationship, strInsuredNickName, strInsuredLastName, strInsuredFirstName, strInsuredMI, dtInsuredDOB, strInsuredSSN, strInsuredAddress, strInsuredApt, strInsuredCity, strInsuredState, strInsuredZip, strInsuredZip4, strInsuredHomePhone, strInsuredCell, strInsuredEmployer, strInsuredEmployerAddress, strInsuredEmployerCity, strInsuredEmployerState, strInsuredEmployerZip, strInsuredEmployerZip4, strInsuredEmployerPhone, strInsuredEmployerFax, strInsuredOccupation, strInsuredExtension, nInsuredRelationship, strInsuredSex, strInsuredEmployeeStatus, dtInsuredRetiredDate, nInsuredOccupationId);
            }

            // One auto-sync covers all the steps above, and it is reached only if none of them
            // threw.
            if (Client.Practices.IsMyJaltaLioAutoSyncEnabled(Client.LoggedPracticeMembershipUserName))
            {
                int nMyJaltaLioId = Client.Patients.GetMyJaltaLioIdById(nPatientId);
                if (nMyJaltaLioId > 0)
                {
                    Client.PatientMyJaltaLioSyncInterface.SendAutoSync(Client.LoggedPracticeMembershipUserName, nPatientId, nMyJaltaLioId);
                }
            }
        }

        /// <summary>
        /// Atualiza a verificação do seguro do paciente
        /// </summary>
        /// <param name="PatientInsuranceId">id do seguro do paciente</param>
        /// <param name="PatientInsuranceVerificationId">id da verificação do seguro</param>
        public void UpdateVerificationId(int PatientInsuranceId, int PatientInsuranceVerificationId)
        {
            string strSQL = string.Empty;

            // Links a policy to a verification record by policy id alone, with no patient check.
            // GetForSelectionById loads the verification and its benefits only when this id is
            // above 0.
            strSQL = "UPDATE PatientInsurance SET PatientInsuranceVerificationId = ?PatientInsuranceVerificationId WHERE PatientInsuranceId = ?PatientInsuranceId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientInsuranceVerificationId", PatientInsuranceVerificationId },
                { "?PatientInsuranceId", PatientInsuranceId }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Atualiza o código labcorp dos seguros de acordo com o id do seguro.
        /// </summary>
        /// <param name="InsureanceId">id do seguro</param>
        /// <param name="strLabCorpPayerID">código labcorp</param>
        public void UpdateLabCorpPayerID(int InsureanceId, string strLabCorpPayerID)
        {
            string strSQL = string.Empty;

            // Sets the payer code on every policy row whose InsuranceId is the given plan, across
            // all patients. A change to a plan's code therefore reaches every patient who uses
            // that plan.
            strSQL = "UPDATE PatientInsurance SET LabCorpPayerCode = ?LabCorpPayerCode WHERE InsuranceId = ?InsuranceId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?LabCorpPayerCode", strLabCorpPayerID },
                { "?InsuranceId", InsureanceId }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Remove o plano do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nPatientInsuranceId">id do plano do paciente</param>
        public void Delete(int nPatientId, int nPatientInsuranceId)
        {
            // Removes one policy only when it belongs to the given patient; a mismatched pair
            // deletes nothing.
            string strSQL = "DELETE FROM PatientInsurance WHERE PatientInsuranceId=?patientinsuranceid AND PatientId=?patientid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientinsuranceid", nPatientInsuranceId },
                { "?patientid", nPatientId }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Delete pelo id do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        public void DeleteByPatientId(int nPatientId)
        {
            // Removes every policy of the patient in a single statement.
            string strSQL = "DELETE FROM PatientInsurance WHERE PatientId = ?patientid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Remove plano paciente do seguro 
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="strPatientInsuranceIds">string com ids do seguro do paciente</param>
        public void DeleteByPatientIdAndNotInIds(int nPatientId, string strPatientInsuranceIds)
        {
            // Keeps the listed policies and deletes the patient's other policies. Each
            // comma-separated entry is trimmed of spaces and single quotes and bound as its own
            // parameter. For example, "'12', 15" becomes ?PatientInsuranceId0 = 12 and
            // ?PatientInsuranceId1 = 15, giving NOT IN
            // (?PatientInsuranceId0,?PatientInsuranceId1).
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId }
            };

            List<string> lstIdParameters = new List<string>();
            foreach (string strId in (strPatientInsuranceIds ?? string.Empty).Split(','))
            {
                int nId;
                // Any entry that is not an integer makes the method return without deleting
                // anything. This covers a null or empty string, which splits into one empty entry,
                // and a trailing comma as in "12,". An empty list therefore never turns into
                // deleting all of the patient's policies.
                if (!int.TryParse(strId.Trim().Trim('\''), out nId))
                {
                    return;
                }

                string strParameterName = "?PatientInsuranceId" + lstIdParameters.Count;
                lstIdParameters.Add(strParameterName);
                parameters.Add(strParameterName, nId);
            }

            // Only generated parameter names are joined into the SQL text; the ids themselves go
            // in as bound values.
            string strSQL = "DELETE FROM PatientInsurance WHERE PatientId = ?PatientId AND PatientInsuranceId NOT IN (" + string.Join(",", lstIdParameters) + ");";

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// De acordo com o id do paciente retona o tipo de seguro.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nPatientInsuranceId">id do paciente no seguro</param>
        /// <returns>tipo de seguro</returns>
        public int GetInsuranceTypeByPatientIdAndId(int nPatientId, int nPatientInsuranceId)
        {
            // Returns the InsuranceType number of one policy, matched on both ids. The placeholder
            // is spelled ?PatentInsuranceId in both the text and the dictionary.
            string strSQL = "SELECT InsuranceType FROM PatientInsurance WHERE PatientId = ?PatientId AND PatientInsuranceId = ?PatentInsuranceId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?PatentInsuranceId", nPatientInsuranceId }
            };

            return Client.GetValue<int>(strSQL, parameters);
        }

        /// <summary>
        /// Pega id do seguro do paciente.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="strCode">código</param>
        /// <returns>id do seguro do paciente</returns>
        public int GetIdByPatientIdAndCode(int nPatientId, string strCode)
        {
            // Returns the first policy whose Code matches, using the same type-then-effective-date
            // order as the other single-id lookups.
            string strSQL = @"SELECT PatientInsuranceId FROM PatientInsurance WHERE PatientId = ?patientid AND Code = ?code ORDER BY InsuranceType, EffectiveDt LIMIT 1;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?code", strCode }
            };

            return Client.GetValue<int>(strSQL, parameters);
        }

        /// <summary>
        /// Verifica se o plano existe.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nPatientInsuranceId">id do seguro do paciente</param>
        /// <returns>bool que diz se existe</returns>
        public bool Exists(int nPatientId, int nPatientInsuranceId)
        {
            // Returns true when COUNT(*) for this patient and policy id is above 0.
            string strSQL = "SELECT COUNT(*) AS count FROM PatientInsurance WHERE PatientId = ?PatientId AND PatientInsuranceId = ?PatentInsuranceId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?PatentInsuranceId", nPatientInsuranceId }
            };

            return Client.GetValue<int>(strSQL, parameters) > 0;
        }

        /// <summary>
        /// Adiciona caso não exista.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nType">tipo de seguro</param>
        private void InsertIfNotExists(int nPatientId, int nType)
        {
            // Used by UpdateChanged. It checks for any row of the patient with this InsuranceType
            // and, only if none exists, inserts a bare one holding just the patient id and type.
            // The check and the insert run as two separate statements.
            if (!exists(nPatientId, nType))
            {
                insert(nPatientId, nType);
            }
        }

        /// <summary>
        /// Verifica se existe no banco com busca no id do paciente e tipo do seguro.
        /// </summary>
        /// <param name="nPatientId">id do paciente</param>
        /// <param name="nType">tipo do seguro</param>
        /// <returns>bool que diz se existe</returns>
        private bool exists(int nPatientId, int nType)
        {
            // Counts rows by patient and InsuranceType, not by policy id as the public Exists
            // does.
            string strSQL = "SELECT count(*) as count FROM PatientInsurance WHERE PatientId=?patientid AND InsuranceType=?type";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?type", nType }
            };

            return Client.GetValue<int>(strSQL, parameters) > 0;
        }

        /// <summary>
        /// Insere no banco de dados
        /// </summary>
        /// <param name="nPatientId">id do aciente</param>
        /// <param name="nType">tipo do seguro</param>
        /// <returns>id do seguro do paciente</returns>
        private int insert(int nPatientId, int nType)
        {
            // Writes only PatientId and InsuranceType and sends no auto-sync. It returns the value
            // from Client.Execute, which InsertIfNotExists does not use.
            string strSQL = "INSERT INTO PatientInsurance (PatientId, InsuranceType) VALUES (?patientid, ?type)";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?type", nType }
            };

            return Client.Execute(strSQL, parameters);
        }
    }
}
