/*
 * Stores a patient's tissue expanders, one row per side, with their product details, and reads
 * them back for list views. An edit soft-deletes the existing row and inserts a new one with a new
 * id. The fill entries are then moved to the new id through
 * ClinicalTEFillVolumeRecords.UpdateTissueExpanderID, so their history follows the device. Every
 * insert and delete writes its own audit-trail row. GetByPatientForListViews combines this list
 * with the patient's procedure and diagnosis lists for one caller.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Table ClinicalTissueExpanders.
    /// </summary>
    public class ClinicalTissueExpanders : DataAccessObject, IClinicalTissueExpanders
    {
        /// <summary>
        /// Lists the patient's live expanders with the date formatted as mm/dd/yyyy text. Same-day
        /// rows are ordered by higher ctissueexpanderid first, because DATE() drops the time.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            string strSQL = @"SELECT ctissueexpanderid,
                                DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                side,
                                Manufacturer,
                                product,
                                style,
                                size,
                                catalognumber,
                                lotnumber,
                                serialnumber 
                            FROM ClinicalTissueExpanders 
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0 
                            ORDER BY DATE(EntryDate) DESC, ctissueexpanderid DESC";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return this.Client.GetDataSet(strSQL, dictionaryParams);
        }

        /// <summary>
        /// Reads one expander by id with no DeletedUserId filter, so a soft-deleted row is still
        /// returned.
        /// </summary>
        public DataRow GetById(int nCTissueExpanderID)
        {
            string strSQL = "SELECT * FROM ClinicalTissueExpanders WHERE CTissueExpanderID=?ctissueexpanderid";
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> { { "?ctissueexpanderid", nCTissueExpanderID } };
            return this.Client.GetDataRow(strSQL, dictionaryParams);
        }

        /// <summary>
        /// The value returned by Client.Execute is used as the new expander id, for both the audit
        /// row and the return value. Update and UpdateAsRightAndLeft depend on this id to move fill
        /// entries onto the new row.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, string strSide, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumber, int nProductId)
        {
            string strSQL = "INSERT INTO ClinicalTissueExpanders (PatientId, EntryDate, Side, Manufacturer, Product, Style, Size, CatalogNumber, LotNumber, SerialNumber, UserID, ProductId) VALUES (?patientid,?entrydt,?side,?manufacturer,?product,?style,?size,?catalognumber,?lotnumber,?serialnumber,?userid,?productid)";
            Dictionary<string, dynamic> dictionaryParams = new Dictionary<string, dynamic> {
                { "?patientid", nPatientId }, 
                { "?entrydt", dtEntry }, 
                { "?side", strSide }, 
                { "?manufacturer", strManufacturer }, 
                { "?product", strProduct }, 
                { "?style", strStyle }, 
                { "?size", strSize }, 
                { "?catalognumber", strCatalogNumber }, 
                { "?lotnumber", strLotNumber }, 
                { "?serialnumber", strSerialNumber }, 
                { "?userid", Client.LoggedUserId }, 
                { "?productid", nProductId } 
            };
            int nCTissueExpanderID = Client.Execute(strSQL, dictionaryParams);
            this.Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalTissueExpanders, nCTissueExpanderID, (int)Actions.ActionAdd);
            return nCTissueExpanderID;
        }

        /// <summary>
        /// Creates two separate rows, with the sides "Right" and "Left", that share every detail
        /// except the serial number. Each row gets its own audit entry.
        /// </summary>
        public void InsertRightAndLeft(int nPatientId, DateTime dtEntry, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumberRight, string strSerialNumberLeft, int nProductId)
        {
            Insert(nPatientId, dtEntry, "Right", strManufacturer, strProduct, strStyle, strSize, strCatalogNumber, strLotNumber, strSerialNumberRight, nProductId);
            Insert(nPatientId, dtEntry, "Left", strManufacturer, strProduct, strStyle, strSize, strCatalogNumber, strLotNumber, strSerialNumberLeft, nProductId);
        }

        /// <summary>
        /// The fill entries of the old expander are moved onto the new Right row only, and the new
        /// Left row starts with no entries. The delete comes first and the move must follow the
        /// Right insert, because the move needs the new id.
        /// </summary>
        public void UpdateAsRightAndLeft(int nPatientId, DateTime dtEntry, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumberRight, string strSerialNumberLeft, int nProductId, int nCTissueExpanderID)
        {
            Delete(nPatientId, nCTissueExpanderID);
            int nCTissueExpanderIDNew = Insert(nPatientId, dtEntry, "Right", strManufacturer, strProduct, strStyle, strSize, strCatalogNumber, strLotNumber, strSerialNumberRight, nProductId);
            Client.ClinicalTEFillVolumeRecords.UpdateTissueExpanderID(nCTissueExpanderID, nCTissueExpanderIDNew, nPatientId);

            Insert(nPatientId, dtEntry, "Left", strManufacturer, strProduct, strStyle, strSize, strCatalogNumber, strLotNumber, strSerialNumberLeft, nProductId);
        }

        /// <summary>
        /// Replaces the expander rather than updating it in place. The audit trail therefore shows
        /// a delete of the old id and an add of the new id, and the fill entries are then moved
        /// onto the new id.
        /// </summary>
        public void Update(int nPatientId, DateTime dtEntry, string strSide, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumber, int nProductId, int nCTissueExpanderID)
        {
            Delete(nPatientId, nCTissueExpanderID);
            int nCTissueExpanderIDNew = Insert(nPatientId, dtEntry, strSide, strManufacturer, strProduct, strStyle, strSize, strCatalogNumber, strLotNumber, strSerialNumber, nProductId);
            Client.ClinicalTEFillVolumeRecords.UpdateTissueExpanderID(nCTissueExpanderID, nCTissueExpanderIDNew, nPatientId);
        }

        /// <summary>
        /// Soft-deletes by recording the logged-in user and the current time in DeletedUserId and
        /// DeletedDate. The fill entries are not touched here, but fill queries that join on a live
        /// expander stop showing them.
        /// </summary>
        public void Delete(int nPatientId, int nCTissueExpanderID)
        {
            string strSQL = "UPDATE ClinicalTissueExpanders SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CTissueExpanderID = ?ctissueexpanderid";
            Dictionary<string, dynamic> dictionaryParams = new Dictionary<string, dynamic> { { "?userid", Client.LoggedUserId }, { "?ctissueexpanderid", nCTissueExpanderID } };
            Client.Execute(strSQL, dictionaryParams);
            this.Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalTissueExpanders, nCTissueExpanderID, (int)Actions.ActionDelete);
        }

        /// <summary>
        /// Passes each list-view result to AddDataTables under a fixed name, so the caller gets the
        /// patient's expanders, procedures and diagnoses in one DataSet.
        /// </summary>
        public DataSet GetByPatientForListViews(int nPatientId)
        {
            DataSet retDataSet = new DataSet();
            retDataSet.AddDataTables(GetByPatientForListView(nPatientId), "ClinicalTissueExpanders");
            retDataSet.AddDataTables(Client.ClinicalProcedures.GetByPatientForListView(nPatientId), "ClinicalProcedures");
            retDataSet.AddDataTables(Client.ClinicalDiagnoses.GetByPatientForListView(nPatientId), "ClinicalDiagnoses");
            return retDataSet;
        }
    }
}
