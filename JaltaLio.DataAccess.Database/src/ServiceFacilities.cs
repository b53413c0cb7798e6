/*
 * Reads and writes rows of the ServiceFacilities table through the inherited Client, which runs
 * every query here and exposes the other services this class calls. Most queries bind values
 * through a dictionary whose keys are the same ?-prefixed markers that appear in the SQL text.
 * Each of the four write methods runs its SQL first, then calls DataSetCaching.Update for
 * "ServiceFacilities" and clears that key in CacheClient when one is set. Insert, Update and
 * UpdateDetails then send a facility with a non-blank name to BookingServiceInterface along with a
 * one-line address, and after that call the merchant update. Several small getters reuse GetById
 * or GetByName and turn a missing row into 0 or true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using JaltaLio.DataAccess;
using JaltaLio.Cda;
using Telnyx;
using JaltaLio.DataAccess.Database.Common;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.DataAccess.Database
{
    using System.Data.Common;
    using Newtonsoft.Json;

    /// <summary>
    ///     ServiceFacilities table access class
    /// </summary>
    public class ServiceFacilities : DataAccessObject, IServiceFacilities
    {
        /// <summary>
        ///     Получить список.
        /// </summary>
        public DataSet Get()
        {
            // Unlike the other reads, this goes through GetDataSetByName with the table name
            // rather than a SQL text; that same name is the key every write method passes to
            // DataSetCaching.Update and CacheClient.ClearCache after it changes the table.
            return Client.GetDataSetByName("ServiceFacilities");
        }

        /// <summary>
        /// Returns id and name for facilities that are flagged SyncToMyApptNow and are not
        /// disabled, across all event types; the overload that takes an event type id adds a
        /// link-table filter.
        /// </summary>
        public DataSet GetIdAndNameBySyncToMyApptNowAndDisabled()
        {
            const string strSql = "SELECT ServiceFacilityId, Name FROM ServiceFacilities WHERE SyncToMyApptNow = 1 AND Disabled = 0";
            return Client.GetDataSet(strSql);
        }

        public DataSet GetForComboBoxAngular()
        {
            // Only enabled facilities, sorted by name, with just the id and name columns;
            // GetNotDisabled uses the same filter and order but also returns address, phone and
            // LocationCode.
            const string strSql = "Select ServiceFacilityId, Name FROM ServiceFacilities WHERE Disabled = 0 ORDER BY Name";
            return Client.GetDataSet(strSql);
        }

        public DataSet GetNotDisabled()
        {
            const string strSql = "SELECT ServiceFacilityId, name, address, city, state, zip, zip4, phone, LocationCode FROM ServiceFacilities WHERE Disabled = 0 ORDER BY name";
            return Client.GetDataSet(strSql);
        }

        /// <summary>
        ///     Получить строку по названию
        /// </summary>
        /// <param name="strName">Наименование</param>
        /// <param name="bIncludeDisabled">Учитывать отключённые</param>
        /// <param name="bOnlyInventory">Учитывать только складские</param>
        public DataRow GetByName(string strName, bool bIncludeDisabled = true, bool bOnlyInventory = false)
        {
            // Both filter fragments start empty, so with the default arguments the WHERE clause is
            // only the name match, and disabled and non-inventory facilities are both included.
            string strDisabled = "";
            if (!bIncludeDisabled)
            {
                strDisabled = "AND Disabled = 0";
            }

            string strOnlyInventory = "";
            if (bOnlyInventory)
            {
                strOnlyInventory = "AND Inventory = 1";
            }

            // string.Format splices in only the two fixed fragments chosen above, while the
            // caller's name stays bound as ?Name. For example, bIncludeDisabled false and
            // bOnlyInventory true gives "WHERE Name = ?Name AND Disabled = 0 AND Inventory = 1".
            string strSql = string.Format(@"SELECT * 
                            FROM ServiceFacilities
                            WHERE Name = ?Name {0} {1}", strDisabled, strOnlyInventory);

            Dictionary<string, object> paramDic = new Dictionary<string, object>
						{

							{"?Name", strName}
						};

            // A null row means nothing matched the name and filters, and GetIdByName relies on
            // that. The query sets no order, so if two facilities share a name, the database
            // decides which row comes back.
            return Client.GetDataRow(strSql, paramDic);
        }

        /// <summary>
        ///     Получить идентификатор по строковому идентификатору
        /// </summary>
        /// <param name="strExternalId">Строковый идентификатор</param>
        public int GetIdByExternalId(string strExternalId)
        {
            // Reads the id by External_Id. What comes back when nothing matches is left to
            // Client.GetValue<int>, whereas GetIdByName maps a missing row to 0 itself.
            const string strSql = @"SELECT ServiceFacilityId 
                            FROM ServiceFacilities
                            WHERE External_Id = ?External_Id";

            Dictionary<string, object> paramDic = new Dictionary<string, object>
						{

							{"?External_Id", strExternalId}
						};

            return Client.GetValue<int>(strSql, paramDic);
        }

        /// <summary>
        ///     Получить идентификатор по названию
        /// </summary>
        /// <param name="strName">Название</param>
        /// <param name="bIncludeDisabled">Учитывать отключённые</param>
        /// <param name="bOnlyInventory">Учитывать только складские</param>
        public int GetIdByName(string strName, bool bIncludeDisabled = true, bool bOnlyInventory = false)
        {
            // Passes the same flags to GetByName, so the defaults again count disabled facilities
            // and facilities of any inventory setting.
            var dr = GetByName(strName, bIncludeDisabled, bOnlyInventory);
            if (dr == null)
            {
                // 0 is the not-found result for callers of this method.
                return 0;
            }

            // The id is taken from the full row that the SELECT * in GetByName returned.
            return @Convert.ToInt32(dr["ServiceFacilityId"]);
        }

        /// <summary>
        ///     Получить название по строковому идентификатору
        /// </summary>
        /// <param name="strExternalId">Строковый идентификатор</param>
        public string GetNameByExternalId(string strExternalId)
        {
            const string strSql = @"SELECT Name 
                            FROM ServiceFacilities
                            WHERE External_Id = ?External_Id";

            Dictionary<string, object> paramDic = new Dictionary<string, object>
						{

							{"?External_Id", strExternalId}
						};

            // No mapping is applied to the result; the value for an unknown External_Id is
            // whatever GetValue<string> yields.
            return Client.GetValue<string>(strSql, paramDic);
        }

        /// <summary>
        ///     Получить название по идентификатору
        /// </summary>
        public string GetNameById(int id)
        {
            const string strSql = @"SELECT Name 
                            FROM ServiceFacilities
                            WHERE ServiceFacilityId = ?Id";

            Dictionary<string, object> paramDic = new Dictionary<string, object>
						{
							{"?Id", id}
						};

            // Looks up the name by primary key; GetById would fetch the same value but would read
            // every column.
            return Client.GetValue<string>(strSql, paramDic);
        }

        /// <summary>
        ///     Get ServiceFacility
        /// </summary>
        public DataRow GetById(int id)
        {
            // Returns every column. GetDocumentHeaderIdById, the four Move...ToInvoice getters and
            // GetPlaceOfServiceIdById each call this and then read one column, so each of them
            // costs a full-row query.
            const string strSql = "SELECT * FROM ServiceFacilities WHERE ServiceFacilityId = ?ServiceFacilityId";
            var paramDic = new Dictionary<string, object> { { "?ServiceFacilityId", id } };
            return Client.GetDataRow(strSql, paramDic);
        }

        /// <summary>
        ///  Get Disabled and Inventory flags
        /// </summary>
        public DataRow GetDisabledInventoryById(int id)
        {
            // A narrower read that returns only the two flag columns for one facility.
            const string strSql = "SELECT Disabled, Inventory FROM ServiceFacilities WHERE ServiceFacilityId = ?ServiceFacilityId";
            var paramDic = new Dictionary<string, object> { { "?ServiceFacilityId", id } };
            return Client.GetDataRow(strSql, paramDic);
        }

        /// <summary>
        ///  Get first available ServiceFacility Id for inventory
        /// </summary>
        public int GetFirstWithInventory()
        {
            // Inventory and Disabled are bound as true and false rather than written as literals.
            // There is no ORDER BY, so when several facilities match, the database decides which
            // id is returned.
            const string strSql = @"SELECT ServiceFacilityId 
                            FROM ServiceFacilities
                            WHERE Inventory = ?Inventory 
                                AND Disabled = ?Disabled";
            var paramDic = new Dictionary<string, object>
                {
                    { "?Inventory", true },
                    { "?Disabled", false }
                };

            return Client.GetValue<int>(strSql, paramDic);
        }

        /// <summary>
        ///     Получить идентификатор DocumentHeader по идентификатору
        /// </summary>
        public int GetDocumentHeaderIdById(int id)
        {
            DataRow dr = GetById(id);
            if (dr == null)
            {
                // 0 stands for a facility id with no row.
                return 0;
            }

            // This column is written by UpdateDetails from nDocumentHeaderID.
            return @Convert.ToInt32(dr["DocumentHeaderId"]);
        }

        /// <summary>
        ///     Get MoveProductsToInvoice by id
        /// </summary>
        internal bool GetMoveProductsToInvoiceById(int id)
        {
            var dr = GetById(id);
            // The || short-circuits, so a missing facility returns true without reading the
            // column; otherwise the stored value is converted to bool. UpdateDetails writes this
            // column from bMoveProductFees.
            return dr == null || @Convert.ToBoolean(dr["MoveProductsToInvoice"]);
        }

        /// <summary>
        ///     Get MoveORToInvoice by id
        /// </summary>
        internal bool GetMoveORToInvoiceById(int id)
        {
            var dr = GetById(id);
            // Uses the same rule, where a null row means true, for the MoveORToInvoice column,
            // which UpdateDetails writes from bMoveORFees.
            return dr == null || @Convert.ToBoolean(dr["MoveORToInvoice"]);
        }

        /// <summary>
        ///     Get MoveAnesthesiaToInvoice by id
        /// </summary>
        internal bool GetMoveAnesthesiaToInvoiceById(int id)
        {
            var dr = GetById(id);
            // Uses the same null-means-true rule for MoveAnesthesiaToInvoice, which UpdateDetails
            // writes from bMoveAnesthesiaFees.
            return dr == null || @Convert.ToBoolean(dr["MoveAnesthesiaToInvoice"]);
        }

        /// <summary>
        ///     Get MoveRecoveryToInvoice by id
        /// </summary>
        internal bool GetMoveRecoveryToInvoiceById(int id)
        {
            var dr = GetById(id);
            // Uses the same null-means-true rule for MoveRecoveryToInvoice, which UpdateDetails
            // writes from bMoveRecoveryFees.
            return dr == null || @Convert.ToBoolean(dr["MoveRecoveryToInvoice"]);
        }

        /// <summary>
        ///     Get PlaceOfServiceId by Id
        /// </summary>
        internal int GetPlaceOfServiceIdById(int id)
        {
            DataRow dr = GetById(id);
            if (dr == null)
            {
                // 0 for a missing facility; the column itself is written by UpdateDetails from
                // nPalceOfServiceId.
                return 0;
            }

            return @Convert.ToInt32(dr["PlaceOfServiceId"]);
        }

        /// <summary>
        /// Inserts a facility with contact details, flags, lab account numbers and location code.
        /// The fee, tax, discount and invoice-move columns are not in this INSERT, and
        /// UpdateDetails is where they are written.
        /// </summary>
        public int Insert(string strName, string strExternalId, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, bool bInventory, string strNpiNumber, string strTaxId, string strCliaNumber, string strVAHealthNumber, string strCPLAccountNumber, string strLabTechAccountNumber, string strLabCorpAccountNumber, string strBioRefAccountNumber, string strLocationCode)
        {
            // State values of up to three characters are uppercased, so "tx" is stored as "TX",
            // while a five-letter "Texas" is stored as typed. strState must not be null, because
            // its Length is read here and again when the address is built.
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }

            // The column list and the VALUES list pair up by position, so a new column needs a
            // marker in the same place in both lists and a matching dictionary entry.
            const string strSql = "INSERT INTO ServiceFacilities (Name, External_Id, Address, City, State, Zip, Zip4, Phone, Fax, Disabled, Inventory, NpiNumber, TaxId, CliaNumber, VAHealthNumber, CPLAccountNumber, LabTechAccountNumber,LabCorpAccountNumber,BioRefAccountNumber,LocationCode) VALUES (?name, ?externalid, ?address, ?city, ?state, ?zip, ?zip4, ?phone, ?fax, ?disabled, ?inventory, ?npinumber, ?taxid, ?cliaNumber, ?vaHealthNumber, ?CPLAccountNumber,?LabTechAccountNumber,?LabCorpAccountNumber,?BioRefAccountNumber,?LocationCode)";

            Dictionary<string, object> paramDic = new Dictionary<string, object>
						{
							{"?name", strName},
							{"?externalid", strExternalId},
							{"?address", strAddress},
							{"?city", strCity},
							{"?state", strState},
							{"?zip", strZip},
							{"?zip4", strZip4},
							{"?phone", strPhone},
							{"?fax", strFax},
							{"?disabled", bDisabled},
							{"?inventory", bInventory},
							{"?npinumber", strNpiNumber},
							{"?taxid", strTaxId},
							{"?cliaNumber", strCliaNumber},
							{"?vaHealthNumber", strVAHealthNumber},
							{ "?CPLAccountNumber", strCPLAccountNumber},
							{ "?LabTechAccountNumber", strLabTechAccountNumber},
							{ "?LabCorpAccountNumber", strLabCorpAccountNumber},
							{ "?BioRefAccountNumber", strBioRefAccountNumber},
                            { "?LocationCode", strLocationCode}
						};

            // ret holds whatever Client.Execute returns. It is this method's result and is also
            // passed as the facility id in the booking request below.
            int ret = Client.Execute(strSql, paramDic);
            // The cache refresh comes right after the write and before the blank-name exit, so it
            // runs even when the booking sync is skipped.
            Client.DataSetCaching.Update("ServiceFacilities");
            Client.CacheClient?.ClearCache("ServiceFacilities");

            // A null, empty or whitespace-only name ends the method here. The row is saved and the
            // caches are refreshed, but no booking location is sent and the merchant update does
            // not run.
            if (string.IsNullOrEmpty(System.Convert.ToString(strName)) || string.IsNullOrWhiteSpace(System.Convert.ToString(strName)))
            {
                return ret;
            }

            // The address starts with strAddress and adds each non-empty part after ", ". For
            // example, "12 Main St", "Austin", "TX", "78701" and "1234" give "12 Main St, Austin,
            // TX, 78701-1234". strCity, strZip and strZip4 must also be non-null, because their
            // Length is read.
            StringBuilder address = new StringBuilder(strAddress);

            if (strCity.Length > 0)
            {
                address.Append(", " + strCity);
            }

            if (strState.Length > 0)
            {
                address.Append(", " + strState);
            }

            if (strZip.Length > 0)
            {
                address.Append(", " + strZip);
            }

            // The zip4 suffix is added only after a non-empty zip, so a zip4 with no zip is
            // dropped and the address ends at the state, as in "12 Main St, Austin, TX".
            if (strZip.Length > 0 && strZip4.Length > 0)
            {
                address.Append("-" + strZip4);
            }

            // Sends the logged-in user name, the id, the name, the composed address, the phone,
            // the disabled flag and the location code. Update and UpdateDetails make the same call
            // with an existing id.
            Client.BookingServiceInterface.InsertLocationRequest(
                                               Client.LoggedPracticeMembershipUserName,
                                               ret,
                                               strName,
                                               address.ToString(),
                                               strPhone,
                                               bDisabled,
                                               strLocationCode
                                               );

            // Runs after the booking request on every non-blank-name path of Insert, Update and
            // UpdateDetails.
            Client.PayrixMerchants.BookingServiceUpdateHasMerchant();

            return ret;
        }

        /// <summary>
        ///     Обновление ServiceFacilities
        /// </summary>
        public void Update(int nServiceFacilityId, string strName, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, bool bInventory, string strNpiNumber, string strTaxId, string strCliaNumber, string strVAHealthNumber, string strCPLAccountNumber, string strLabTechAccountNumber, string strLabCorpAccountNumber, string strBioRefAccountNumber, string strLocationCode)
        {
            // Uses the same rule as Insert: state values of up to three characters are uppercased,
            // and strState must be non-null.
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }

            // Matches the row by ServiceFacilityId. The number of affected rows is not checked, so
            // the cache refresh and booking request below run even if no row has that id.
            const string strSql = "UPDATE ServiceFacilities SET Name=?name, Address=?address, City=?city, State=?state, Zip=?zip, Zip4=?zip4, Phone=?phone, Fax=?fax, External_Id=?externalid, Disabled=?disabled, Inventory=?inventory, NpiNumber=?npinumber, TaxId=?taxid, CliaNumber = ?cliaNumber, VAHealthNumber = ?vaHealthNumber, CPLAccountNumber = ?CPLAccountNumber, LabTechAccountNumber = ?LabTechAccountNumber, LabCorpAccountNumber = ?LabCorpAccountNumber, BioRefAccountNumber = ?BioRefAccountNumber, LocationCode = ?LocationCode WHERE ServiceFacilityId=?servicefacilityid";

            Dictionary<string, object> paramDic = new Dictionary<string, object>
						{
							{"?name", strName},
							{"?address", strAddress},
							{"?city", strCity},
							{"?state", strState},
							{"?zip", strZip},
							{"?zip4", strZip4},
							{"?phone", strPhone},
							{"?fax", strFax},
							{"?servicefacilityid", nServiceFacilityId},
							{"?externalid", strExternalId},
							{"?disabled", bDisabled},
							{"?inventory", bInventory},
							{"?npinumber", strNpiNumber},
							{"?taxid", strTaxId},
							{"?cliaNumber", strCliaNumber},
							{"?vaHealthNumber", strVAHealthNumber},
							{ "?CPLAccountNumber", strCPLAccountNumber},
						    { "?LabTechAccountNumber", strLabTechAccountNumber},
							{ "?LabCorpAccountNumber", strLabCorpAccountNumber},
							{ "?BioRefAccountNumber", strBioRefAccountNumber},
                            { "?LocationCode", strLocationCode}
						};

            // The result of Execute is discarded here, unlike in Insert, which returns it.
            Client.Execute(strSql, paramDic);
            Client.DataSetCaching.Update("ServiceFacilities");
            Client.CacheClient?.ClearCache("ServiceFacilities");

            // Uses the same blank-name exit as Insert: the row and caches are updated, but no
            // booking request or merchant update is made.
            if (string.IsNullOrEmpty(System.Convert.ToString(strName)) || string.IsNullOrWhiteSpace(System.Convert.ToString(strName)))
            {
                return;
            }

            // The address is built exactly as in Insert; changing the format means changing all
            // three copies, or the booking service will receive different strings for the same
            // facility.
            StringBuilder address = new StringBuilder(strAddress);

            if (strCity.Length > 0)
            {
                address.Append(", " + strCity);
            }

            if (strState.Length > 0)
            {
                address.Append(", " + strState);
            }

            if (strZip.Length > 0)
            {
                address.Append(", " + strZip);
            }

            if (strZip.Length > 0 && strZip4.Length > 0)
            {
                address.Append("-" + strZip4);
            }

            // Sends the existing id, so the booking service gets the new details under the same
            // location id.
            Client.BookingServiceInterface.InsertLocationRequest(
                                               Client.LoggedPracticeMembershipUserName,
                                               nServiceFacilityId,
                                               strName, address.ToString(),
                                               strPhone,
                                               bDisabled,
                                               strLocationCode
                                               );

            Client.PayrixMerchants.BookingServiceUpdateHasMerchant();
        }

        /// <summary>
        ///     Обновление ServiceFacilities
        /// </summary>
        public void UpdateDetails(int nServiceFacilityId, string strName, string strNewName, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, string strWebsite, string strExternalId, bool bDisabled, bool bInventory, string strNpiNumber, string strTaxId, string strCliaNumber, string strVAHealthNumber, string strCPLAccountNum, string strLabTechAccountNum, string strLabCorpAccountNum, string strBioRefAccountNum, string strORFeeText, int nORFeeType, int nAssistantFeeType, int nORDiscountSchemeId, int nORDiscountPctId, double dORDiscount1, double dORDiscount2, double dORDiscount3, double dORDiscount4, double dORDiscount5, string strAnesthesiaFeeText, int nAnesthesiaFeeType, int nAnesthesiaDiscountSchemeId, int nAnesthesiaDiscountPctId, double dAnesthesiaDiscount1, double dAnesthesiaDiscount2, double dAnesthesiaDiscount3, double dAnesthesiaDiscount4, double dAnesthesiaDiscount5, double dProcedureTax, double dORTax, double dAnesthesiaTax, double dProductTax, bool bProcedureTaxByDefault, bool bORTaxByDefault, bool bAnesthesiaTaxByDefault, bool bProductTaxByDefault, double dRecoveryNightlyCost, bool bRecoveryFacilityTaxByDefault, double dRecoveryFacilityTax, double dOtherDiscount1, double dOtherDiscount2, double dOtherDiscount3, double dOtherDiscount4, double dOtherDiscount5, int nDefaultInventoryLocationId, bool bMoveORFees, bool bMoveAnesthesiaFees, bool bMoveProductFees, bool bMoveRecoveryFees, int nProcedureTaxType1, int nProcedureTaxType2, int nProductTaxType1, int nProductTaxType2, int nORTaxType1, int nORTaxType2, int nAnesthesiaTaxType1, int nAnesthesiaTaxType2, int nAssistantTaxType1, int nAssistantTaxType2, int nRecoveryTaxType1, int nRecoveryTaxType2, bool bProductTax1, bool bProductTax2, bool bOrFeesTax1, bool bORFeesTax2, bool bAnesthesiaTax1, bool bAnesthesiaTax2, bool bAssistantTax1, bool bAssistantTax2, bool bRecoveryTax1, bool bRecoveryTax2, bool bProcedureTax1, bool bProcedureTax2, int nENSAccountID, int nDocumentHeaderID, int nPalceOfServiceId, int nMedicareLocalityId, bool bOutsideLab, double dOutsideLabCharges, int nMedicaidAgencyId, int nCountryId, int nRecoveryDiscountSchemeId, int nRecoveryDiscountPctId, int nTaxonomyId, double dORH0M15, double dORH0M30, double dORH0M45, double dORH1, double dORH1M15, double dORH1M30, double dORH1M45, double dORH2, double dORH2M15, double dORH2M30, double dORH2M45, double dORH3, double dORH3M15, double dORH3M30, double dORH3M45, double dORH4, double dORH4M15, double dORH4M30, double dORH4M45, double dORH5, double dORH5M15, double dORH5M30, double dORH5M45, double dORH6, double dORH6M15, double dORH6M30, double dORH6M45, double dORH7, double dORH7M15, double dORH7M30, double dORH7M45, double dORH8, double dORH8M15, double dORH8M30, double dORH8M45, double dORH9, double dORH9M15, double dORH9M30, double dORH9M45, double dORH10, double dH0M15, double dH0M30, double dH0M45, double dH1, double dH1M15, double dH1M30, double dH1M45, double dH2, double dH2M15, double dH2M30, double dH2M45, double dH3, double dH3M15, double dH3M30, double dH3M45, double dH4, double dH4M15, double dH4M30, double dH4M45, double dH5, double dH5M15, double dH5M30, double dH5M45, double dH6, double dH6M15, double dH6M30, double dH6M45, double dH7, double dH7M15, double dH7M30, double dH7M45, double dH8, double dH8M15, double dH8M30, double dH8M45, double dH9, double dH9M15, double dH9M30, double dH9M45, double dH10, int nMembershipTaxType1, bool bDefaultTaxMembership1, int nMembershipTaxType2, bool bDefaultTaxMembership2, string strLocationCode)
        {
            // Comparison is an ordinal string equality, so a change in case only, such as "north"
            // to "North", also counts as a rename. The appointment update takes the new name first
            // and the old name second, and it runs before the facility row itself is written.
            if (strName != strNewName)
            {
                Client.PatientAppointments.UpdateFacilityName(strNewName, strName);
            }

            // A single UPDATE writes the identity and contact columns, lab numbers, fee, discount
            // and tax settings, the invoice-move flags and the reference ids. Name comes from
            // strNewName. Unlike Insert and Update, strState is stored exactly as passed, without
            // the uppercasing.
            const string strSql = @"UPDATE ServiceFacilities SET ORFeeNote=?orfeetext, ORFeeType=?orfeetype, AssistantFeeType=?assistantfeetype, ORDiscountSchemeId=?ordiscountschemeid, ORDiscountPctId=?ordiscountpctid, ORDiscount1=?ordiscount1, ORDiscount2=?ordiscount2, ORDiscount3=?ordiscount3, ORDiscount4=?ordiscount4, ORDiscount5=?ordiscount5, AnesthesiaFeeNote=?anesthesiafeetext, AnesthesiaFeeType=?anesthesiafeetype, AnesthesiaDiscountSchemeId=?anesthesiadiscountschemeid, AnesthesiaDiscountPctId=?anesthesiadiscountpctid, AnesthesiaDiscount1=?anesthesiadiscount1, AnesthesiaDiscount2=?anesthesiadiscount2, AnesthesiaDiscount3=?anesthesiadiscount3, AnesthesiaDiscount4=?anesthesiadiscount4, AnesthesiaDiscount5=?anesthesiadiscount5, TaxProcedures=?taxprocedures, TaxOR=?taxor, TaxAnesthesia=?taxanesthesia, TaxProducts=?taxproducts, DefaultTaxProcedures=?defaulttaxprocedures, DefaultTaxOR=?defaulttaxor, DefaultTaxAnesthesia=?defaulttaxanesthesia, DefaultTaxProducts=?defaulttaxproducts, RecoveryFacilityCost=?recoveryfacilitycost, DefaultTaxRecovery=?defaulttaxrecovery, TaxRecovery=?taxrecovery, OtherDiscount1=?otherdiscount1, OtherDiscount2=?otherdiscount2, OtherDiscount3=?otherdiscount3, OtherDiscount4=?otherdiscount4, OtherDiscount5=?otherdiscount5, DefaultInventoryLocationId=?defaultinventorylocationid, MoveORToInvoice=?moveorfees, MoveAnesthesiaToInvoice=?moveanesthesiafees, MoveProductsToInvoice=?moveproductfees, MoveRecoveryToInvoice=?moverecoveryfees, proceduretaxtype1=?proceduretaxtype1, proceduretaxtype2=?proceduretaxtype2, producttaxtype1=?producttaxtype1, producttaxtype2=?producttaxtype2, ortaxtype1=?ortaxtype1, ortaxtype2=?ortaxtype2, anesthesiataxtype1=?anesthesiataxtype1, anesthesiataxtype2=?anesthesiataxtype2, assistanttaxtype1=?assistanttaxtype1, assistanttaxtype2=?assistanttaxtype2, recoverytaxtype1=?recoverytaxtype1, recoverytaxtype2=?recoverytaxtype2, DefaultTaxProduct1=?defaulttaxproduct1, DefaultTaxProduct2=?defaulttaxproduct2, DefaultTaxOr1=?defaulttaxor1, DefaultTaxOr2=?defaulttaxor2, DefaultTaxAnesthesia1=?defaulttaxanesthesia1, DefaultTaxAnesthesia2=?defaulttaxanesthesia2, DefaultTaxAssistant1=?defaulttaxassistant1, DefaultTaxAssistant2=?defaulttaxassistant2, DefaultTaxRecovery1=?defaulttaxrecovery1, DefaultTaxRecovery2=?defaulttaxrecovery2, DefaultTaxProcedure1=?defaulttaxprocedure1, DefaultTaxProcedure2=?defaulttaxprocedure2, EnsAccountId=?nENSAccountID, DocumentHeaderId=?nDocumentHeaderID, PlaceOfServiceId=?PlaceOfServiceID, MedicareFeeScheduleId=?MedicareLocalityID, OutsideLab=?OutsideLab, OutsideLabCharges=?OutsideLabCharges, MedicaidAgencyId=?MedicaidAgencyId, CountryId=?countryid, RecoveryDiscountSchemeId=?recoverydiscountschemeid, RecoveryDiscountPctId=?recoverydiscountpctid, TaxonomyId=?TaxonomyId,
                                                       Name=?name, Address=?address, City=?city, State=?state, Zip=?zip, Zip4=?zip4, Phone=?phone, Fax=?fax, Website=?website,
                                                       External_Id=?externalid, Disabled=?disabled, Inventory=?inventory, NpiNumber=?npinumber, TaxId=?taxid, CliaNumber = ?cliaNumber, VAHealthNumber = ?vaHealthNumber, CPLAccountNumber = ?CPLAccountNumber, LabTechAccountNumber=?LabTechAccountNumber,LabCorpAccountNumber=?LabCorpAccountNumber,BioRefAccountNumber=?BioRefAccountNumber,
                                                       MembershipTaxType1 = ?MembershipTaxType1, DefaultTaxMembership1 = ?DefaultTaxMembership1, MembershipTaxType2 = ?MembershipTaxType2, DefaultTaxMembership2 = ?DefaultTaxMembership2, LocationCode = ?LocationCode
                          WHERE ServiceFacilityId=?servicefacilityid";

            // The entries are in a different order from the SQL text. Each key names the marker it
            // fills, so every marker added to the statement needs an entry with the same key.
            Dictionary<string, object> paramDic = new Dictionary<string, object>
						{
							{"?name", strNewName},
							{"?address", strAddress},
							{"?city", strCity},
							{"?state", strState},
							{"?zip", strZip},
							{"?zip4", strZip4},
							{"?phone", strPhone},
							{"?fax", strFax},
							{"?website", strWebsite},
							{"?LocationCode", strLocationCode},
							{"?externalid", strExternalId},
							{"?disabled", bDisabled},
							{"?inventory", bInventory},
							{"?npinumber", strNpiNumber},
							{"?taxid", strTaxId},
							{"?cliaNumber", strCliaNumber},
							{"?vaHealthNumber", strVAHealthNumber},
							{"?CPLAccountNumber", strCPLAccountNum},
							{"?LabTechAccountNumber", strLabTechAccountNum},
							{"?LabCorpAccountNumber", strLabCorpAccountNum},
							{"?BioRefAccountNumber", strBioRefAccountNum},
							{"?orfeetext", strORFeeText},
							{"?orfeetype", nORFeeType},
							{"?assistantfeetype", nAssistantFeeType},
							{"?ordiscountschemeid", nORDiscountSchemeId},
							{"?ordiscountpctid", nORDiscountPctId},
							{"?ordiscount1", dORDiscount1},
							{"?ordiscount2", dORDiscount2},
							{"?ordiscount3", dORDiscount3},
							{"?ordiscount4", dORDiscount4},
							{"?ordiscount5", dORDiscount5},
							{"?anesthesiafeetext", strAnesthesiaFeeText},
							{"?anesthesiafeetype", nAnesthesiaFeeType},
							{"?anesthesiadiscountschemeid", nAnesthesiaDiscountSchemeId},
							{"?anesthesiadiscountpctid", nAnesthesiaDiscountPctId},
							{"?anesthesiadiscount1", dAnesthesiaDiscount1},
							{"?anesthesiadiscount2", dAnesthesiaDiscount2},
							{"?anesthesiadiscount3", dAnesthesiaDiscount3},
							{"?anesthesiadiscount4", dAnesthesiaDiscount4},
							{"?anesthesiadiscount5", dAnesthesiaDiscount5},
							{"?taxprocedures", dProcedureTax},
							{"?taxor", dORTax},
							{"?taxanesthesia", dAnesthesiaTax},
							{"?taxproducts", dProductTax},
							{"?defaulttaxprocedures", bProcedureTaxByDefault},
							{"?defaulttaxor", bORTaxByDefault },
							{"?defaulttaxanesthesia", bAnesthesiaTaxByDefault},
							{"?defaulttaxproducts", bProductTaxByDefault},
							{"?recoveryfacilitycost", dRecoveryNightlyCost},
							{"?defaulttaxrecovery", bRecoveryFacilityTaxByDefault},
							{"?taxrecovery", dRecoveryFacilityTax},
							{"?otherdiscount1", dOtherDiscount1},
							{"?otherdiscount2", dOtherDiscount2},
							{"?otherdiscount3", dOtherDiscount3},
							{"?otherdiscount4", dOtherDiscount4},
							{"?otherdiscount5", dOtherDiscount5},
							{"?defaultinventorylocationid", nDefaultInventoryLocationId},
							{"?moveorfees", bMoveORFees},
							{"?moveanesthesiafees", bMoveAnesthesiaFees},
							{"?moveproductfees", bMoveProductFees},
							{"?moverecoveryfees", bMoveRecoveryFees},
							{"?proceduretaxtype1", nProcedureTaxType1},
							{"?proceduretaxtype2", nProcedureTaxType2},
							{"?producttaxtype1", nProductTaxType1},
							{"?producttaxtype2", nProductTaxType2},
							{"?ortaxtype1", nORTaxType1},
							{"?ortaxtype2", nORTaxType2},
							{"?anesthesiataxtype1", nAnesthesiaTaxType1},
							{"?anesthesiataxtype2", nAnesthesiaTaxType2},
							{"?assistanttaxtype1", nAssistantTaxType1},
							{"?assistanttaxtype2", nAssistantTaxType2},
							{"?recoverytaxtype1", nRecoveryTaxType1},
							{"?recoverytaxtype2", nRecoveryTaxType2},
							{"?defaulttaxproduct1", bProductTax1},
							{"?defaulttaxproduct2", bProductTax2},
							{"?defaulttaxor1", bOrFeesTax1},
							{"?defaulttaxor2", bORFeesTax2},
							{"?defaulttaxanesthesia1", bAnesthesiaTax1},
							{"?defaulttaxanesthesia2", bAnesthesiaTax2},
							{"?defaulttaxassistant1", bAssistantTax1},
							{"?defaulttaxassistant2", bAssistantTax2},
							{"?defaulttaxrecovery1", bRecoveryTax1},
							{"?defaulttaxrecovery2", bRecoveryTax2},
							{"?defaulttaxprocedure1", bProcedureTax1 },
							{"?defaulttaxprocedure2", bProcedureTax2 },
							{"?nENSAccountID", nENSAccountID },
							{"?nDocumentHeaderID", nDocumentHeaderID },
							{"?PlaceOfServiceId", nPalceOfServiceId  },
							{"?MedicareLocalityID", nMedicareLocalityId  },
							{"?OutsideLab", bOutsideLab },
							{"?OutsideLabCharges", dOutsideLabCharges},
							{"?servicefacilityid", nServiceFacilityId},
							{"?MedicaidAgencyId", nMedicaidAgencyId },
							{"?countryid", nCountryId},
							{"?recoverydiscountschemeid", nRecoveryDiscountSchemeId},
							{"?recoverydiscountpctid", nRecoveryDiscountPctId},
							{"?TaxonomyId", nTaxonomyId},
							{"?MembershipTaxType1", nMembershipTaxType1},
							{"?DefaultTaxMembership1", bDefaultTaxMembership1},
							{"?MembershipTaxType2", nMembershipTaxType2},
							{"?DefaultTaxMembership2", bDefaultTaxMembership2}

						};

            // After the main row is written, the caches are refreshed, then the OR and anesthesia
            // cost tables, then sales package taxes. All of these run even when the name is blank.
            Client.Execute(strSql, paramDic);
            Client.DataSetCaching.Update("ServiceFacilities");
            Client.CacheClient?.ClearCache("ServiceFacilities");

            // Passes forty OR cost values to ORCost in the order dORH0M15, dORH0M30 and so on up
            // to dORH10. The order of the arguments decides which value lands in which slot, so
            // reordering them would move prices between durations.
            Client.ORCost.Update(nServiceFacilityId, dORH0M15, dORH0M30, dORH0M45, dORH1, dORH1M15, dORH1M30, dORH1M45, dORH2, dORH2M15, dORH2M30, dORH2M45, dORH3, dORH3M15, dORH3M30, dORH3M45, dORH4, dORH4M15, dORH4M30, dORH4M45, dORH5, dORH5M15, dORH5M30, dORH5M45, dORH6, dORH6M15, dORH6M30, dORH6M45, dORH7, dORH7M15, dORH7M30, dORH7M45, dORH8, dORH8M15, dORH8M30, dORH8M45, dORH9, dORH9M15, dORH9M30, dORH9M45, dORH10);
            // Uses the same forty-value layout for anesthesia, running from dH0M15 to dH10 in the
            // same order.
            Client.AnesthesiaCost.Update(nServiceFacilityId, dH0M15, dH0M30, dH0M45, dH1, dH1M15, dH1M30, dH1M45, dH2, dH2M15, dH2M30, dH2M45, dH3, dH3M15, dH3M30, dH3M45, dH4, dH4M15, dH4M30, dH4M45, dH5, dH5M15, dH5M30, dH5M45, dH6, dH6M15, dH6M30, dH6M45, dH7, dH7M15, dH7M30, dH7M45, dH8, dH8M15, dH8M30, dH8M45, dH9, dH9M15, dH9M30, dH9M45, dH10);

            // Updates sales package taxes for this facility for six charge types. It is called
            // after this facility's tax type and default-tax columns have been written above.
            Client.SalesPackages.UpdateTaxesByServiceFacilityId(nServiceFacilityId, ChargeTypes.Procedure, ChargeTypes.Product, ChargeTypes.ORFee, ChargeTypes.Anesthesia, ChargeTypes.Assistant, ChargeTypes.Recovery);

            // The blank check reads strName, the name before the change, while the booking request
            // below sends strNewName.
            if (string.IsNullOrEmpty(System.Convert.ToString(strName)) || string.IsNullOrWhiteSpace(System.Convert.ToString(strName)))
            {
                return;
            }

            StringBuilder address = new StringBuilder(strAddress);

            if (strCity.Length > 0)
            {
                address.Append(", " + strCity);
            }

            if (strState.Length > 0)
            {
                address.Append(", " + strState);
            }

            if (strZip.Length > 0)
            {
                address.Append(", " + strZip);
            }

            if (strZip.Length > 0 && strZip4.Length > 0)
            {
                address.Append("-" + strZip4);
            }

            // Sends the new name and the composed address under the same facility id.
            Client.BookingServiceInterface.InsertLocationRequest(
                                               Client.LoggedPracticeMembershipUserName,
                                               nServiceFacilityId,
                                               strNewName, address.ToString(),
                                               strPhone,
                                               bDisabled,
                                               strLocationCode
                                               );

            Client.PayrixMerchants.BookingServiceUpdateHasMerchant();
        }

        /// <summary>
        /// Update service facility sync to my appt now
        /// </summary>
        public void UpdateSyncToMyApptNow(List<int> nFacilityIds)
        {
            // The "0" default keeps the IN list valid SQL. A null or empty list therefore sets
            // SyncToMyApptNow false on every facility whose id is not 0.
            var idStr = "0";
            if (nFacilityIds != null && nFacilityIds.Count > 0)
            {
                // Joins the ids with commas; for example, [3, 7] gives "3,7", and the statement
                // becomes SyncToMyApptNow = (ServiceFacilityId IN (3,7)). Rows 3 and 7 get true
                // and every other row gets false, so the list must be the complete set of synced
                // facilities, not an addition to it.
                idStr = string.Join(",", nFacilityIds.ToArray().Select(o => o.ToString()).ToArray());
            }

            string sql = "UPDATE ServiceFacilities SET SyncToMyApptNow = (ServiceFacilityId IN (" + idStr + "))";

            // The ids are part of the SQL text, so no values are bound and an empty dictionary is
            // passed.
            var paramDic = new Dictionary<string, object>();

            Client.Execute(sql, paramDic);
            Client.DataSetCaching.Update("ServiceFacilities");
            Client.CacheClient?.ClearCache("ServiceFacilities");
        }

        public DataSet GetForCPLLabs()
        {
            // Lists every facility, including disabled ones, with its Disabled and SyncToMyApptNow
            // flags. CityState joins city and state with a single space, as in "Austin TX", and
            // rows are sorted by name, then city, then state.
            const string strSql = @"SELECT 
                            ServiceFacilityId AS Id,
	                        NAME,
	                        CONCAT(City, ' ', State) AS CityState,
                            External_Id,
                            Disabled,
                            SyncToMyApptNow,
                            CPLAccountNumber
                        FROM ServiceFacilities
                        ORDER BY NAME, City, State";
            return Client.GetDataSet(strSql);
        }

        public DataSet GetLabCorpAccountNumbers()
        {
            // Skips rows whose account number is empty or NULL. There is no DISTINCT, so a number
            // shared by two facilities appears twice.
            const string strSql = @"SELECT 
                            LabCorpAccountNumber
                        FROM ServiceFacilities
                        WHERE LabCorpAccountNumber <> '' AND !ISNULL(LabCorpAccountNumber)
                        ORDER BY LabCorpAccountNumber;";

            return Client.GetDataSet(strSql);
        }

        public DataSet GetLabTechAccountNumbers()
        {
            // Applies the same empty-or-NULL exclusion and ordering, with duplicates kept, to
            // LabTechAccountNumber.
            const string strSql = @"SELECT 
                            LabTechAccountNumber
                        FROM ServiceFacilities
                        WHERE LabTechAccountNumber <> '' AND !ISNULL(LabTechAccountNumber)
                        ORDER BY LabTechAccountNumber;";

            return Client.GetDataSet(strSql);
        }

        public DataSet GetForBioRefLabs()
        {
            // Has the same shape as the two queries above, applied to BioRefAccountNumber, even
            // though the method name follows a different pattern.
            const string strSql = @"SELECT 
                            BioRefAccountNumber
                        FROM ServiceFacilities
                        WHERE BioRefAccountNumber <> '' AND !ISNULL(BioRefAccountNumber)
                        ORDER BY BioRefAccountNumber;";

            return Client.GetDataSet(strSql);
        }

        public string GetDefaultPhoneByGlobalSettingsId()
        {
            // Picks the phone of the facility whose id equals DefaultFacilityId in the
            // GlobalSettings row with GlobalSettingsId 1. Because the WHERE clause tests a
            // GlobalSettings column, facilities with no joined settings row are left out.
            const string strSql = @"SELECT phone
                            FROM servicefacilities
                            LEFT JOIN GlobalSettings ON ServiceFacilityId = DefaultFacilityId
                            WHERE GlobalSettingsId = 1";

            // A null result becomes "", which formatPhoneNumber returns unchanged because it is
            // shorter than ten characters.
            string viewPhone = Client.GetValue <string>(strSql) ?? "";
            return formatPhoneNumber(viewPhone);
        }

        private string formatPhoneNumber(string phoneNumber)
        {
            var generalPhoneNumber = phoneNumber;
            // Counts characters as given, with no non-digits removed. A value longer than ten
            // keeps only its last ten characters, so "15551234567" becomes "5551234567".
            if (generalPhoneNumber.Length > 10)
            {
                generalPhoneNumber = generalPhoneNumber.Substring(generalPhoneNumber.Length - 10, 10);
            }
            // Exactly ten characters are formatted as "(555) 123-4567". Anything shorter is
            // returned as it came in.
            if (generalPhoneNumber.Length == 10)
            {
                generalPhoneNumber = string.Format("({0}) {1}-{2}", generalPhoneNumber.Substring(0, 3), generalPhoneNumber.Substring(3, 3), generalPhoneNumber.Substring(6, 4));
            }

            return generalPhoneNumber;
        }

        public DataSet GetIdAndNameBySyncToMyApptNowAndDisabled(int nEventTypeId)
        {
            // Uses the same filters as the parameterless overload, and the facility must also be
            // linked to the event type in eventtypeservicefacilities.
            const string strSql = @"SELECT ServiceFacilityId, Name FROM ServiceFacilities WHERE SyncToMyApptNow = 1 AND Disabled = 0
                            AND ServiceFacilityId IN (SELECT servicefacilityid FROM eventtypeservicefacilities WHERE eventtypeid = ?eventtypeid)";
            var paramDic = new Dictionary<string, object>
                {
                    { "?eventtypeid", nEventTypeId }
                };

            return Client.GetDataSet(strSql, paramDic);
        }
        public DataTable GetIdsByEventTypeId(int nEventTypeId)
        {

            // Unlike the overload above, SyncToMyApptNow is not required. The result is a
            // DataTable holding only the ids of enabled facilities linked to the event type.
            const string strSql = @"SELECT ServiceFacilityId FROM ServiceFacilities WHERE Disabled = 0
                            AND ServiceFacilityId IN (SELECT servicefacilityid FROM eventtypeservicefacilities WHERE eventtypeid = ?eventtypeid)";

            var paramDic = new Dictionary<string, object>
                {
                    { "?eventtypeid", nEventTypeId }
                };

            return Client.GetDataTable(strSql, paramDic);
        }

        public DataSet GetByIds(List<int> lstIds)
        {
            // The whole list is passed as one dictionary entry keyed "??Ids", rather than as one
            // ?-marker per id built here.
            const string strSql = "SELECT ServiceFacilityId, Name FROM ServiceFacilities WHERE ServiceFacilityId IN(??Ids)";

            var paramList = new Dictionary<string, object>
                    {
                            { "??Ids", lstIds}
                    };

            return Client.GetDataSet(strSql, paramList);
        }

        public bool ExistsById(int FacilityId)
        {
            // The query only tests existence, so any returned row counts as true.
            const string strSql = @"SELECT 1 FROM ServiceFacilities WHERE ServiceFacilityId = ?ServiceFacilityId";

            var paramDic = new Dictionary<string, object>
                        {
                            {"?ServiceFacilityId", FacilityId}
                        };

            if (Client.GetDataRow(strSql, paramDic) != null)
            {
                return true;
            }

            return false;
        }

        public List<int> GetNonExistIds(List<int> FacilityIds)
        {
            var ret = new List<int>();

            // Runs one ExistsById query per element and keeps input order and duplicates. For
            // example, [1, 5, 5] with facility 5 missing gives [5, 5], and an empty list gives an
            // empty result with no queries; a null list throws when it is enumerated.
            foreach (int FacilityId in FacilityIds)
            {
                if (!ExistsById(FacilityId))
                {
                    ret.Add(FacilityId);
                }
            }

            return ret;
        }

        /// <summary>
        /// SWELL PAYLOAD
        /// </summary>
        public List<SwellPayload> GetForSwell(string TimeZone, string Status)
        {
            // Returns one row per enabled facility, ordered by id. The appointment, provider and
            // patient columns are literal constants in the SQL, so they are the same on every row,
            // and only LocationId and LocationName come from the table. NOW() is evaluated by the
            // database once per query run.
            const string strSql = @"SELECT 
	                        99999999 as ApptId, 
                            '' AS AppointmentType, 
                            NOW() AS StatusUpdatedAt,
                            '2000-01-01 00:00:00' AS StartTime, 
                            '2000-01-01 00:00:00' AS EndTime, 
                            '' AS Notes, 
                            0 AS ProviderId, 
                            '' AS ProviderName, 
                            0 AS PatientId, 
                            '' AS PatientName, 
	                        '' AS PatientMobilePhone, 
                            '0' AS PatientCountryCode, 
                            '' AS PatientEmail, 
                            ServiceFacilities.ServiceFacilityId AS LocationId, 
                            ServiceFacilities.Name AS LocationName
                        FROM ServiceFacilities
                        WHERE ServiceFacilities.disabled = 0
                        ORDER BY ServiceFacilities.ServiceFacilityId;";

            // Only this query runs; the rows are turned into payloads in the loop below.
            var dt = Client.GetDataTable(strSql);

            var big = new List<SwellPayload>();
            foreach (DataRow dr in dt.Rows)
            {
                // Status and Timezone are not part of the query; the caller's two arguments are
                // copied into every payload. The Convert calls turn the fixed StartTime and
                // EndTime strings into DateTime values, while PatientCountryCode stays the string
                // "0".
                var payload = new SwellPayload
                {
                    ApptId = Convert.ToInt32(dr["ApptId"]),
                    AppointmentType = Convert.ToString(dr["AppointmentType"]),
                    StatusUpdatedAt = Convert.ToDateTime(dr["StatusUpdatedAt"]),
                    Status = Status,
                    Timezone = TimeZone,
                    StartTime = Convert.ToDateTime(dr["StartTime"]),
                    EndTime = Convert.ToDateTime(dr["EndTime"]),
                    Notes = Convert.ToString(dr["Notes"]),
                    ProviderId = Convert.ToInt32(dr["ProviderId"]),
                    ProviderName = Convert.ToString(dr["ProviderName"]),
                    PatientId = Convert.ToInt32(dr["PatientId"]),
                    PatientName = Convert.ToString(dr["PatientName"]),
                    PatientMobilePhone = Convert.ToString(dr["PatientMobilePhone"]),
                    PatientCountryCode = Convert.ToString(dr["PatientCountryCode"]),
                    PatientEmail = Convert.ToString(dr["PatientEmail"]),
                    LocationId = Convert.ToInt32(dr["LocationId"]),
                    LocationName = Convert.ToString(dr["LocationName"])
                };

                big.Add(payload);
            }

            // If no facility is enabled, the list is empty.
            return big;
        }

    }
}
