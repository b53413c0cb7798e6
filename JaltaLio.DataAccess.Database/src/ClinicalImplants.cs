/*
 * Reads and writes a patient's implant records in the ClinicalImplants table through the shared
 * Client, which runs the parameterized SQL and supplies the logged-in user. Queries hide
 * soft-deleted rows by keeping only DeletedUserId=0, and Delete soft-deletes by writing the
 * current user's id and time instead of removing the row. Each write (Insert, Update, Delete) is
 * followed by a ClinicalAuditTrail entry for the affected row, so that call has to stay after the
 * SQL it records. The right-and-left methods build on Insert and Delete rather than issuing their
 * own SQL, so each row they touch gets its own audit entry.
 */
using JaltaLio.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalImplants : DataAccessObject, IClinicalImplants
    {

        /// <summary>
        /// Dates come back preformatted as month/day/year text and Implanted as 'yes' or 'no',
        /// ready for display. Rows are sorted by calendar day, newest first, and rows on the same
        /// day by descending id, so a later entry on the same day shows above an earlier one.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = @"SELECT cimplantid,
                                    DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                    surgeon,
                                    side,
                                    Manufacturer,
                                    product,
                                    volume,
                                    style,
                                    catalognumber,
                                    lotnumber,
                                    serialnumber,
                                    if(implanted=1, 'yes', 'no') AS implanted,
                                    fillvolume,
                                    comments
                            FROM ClinicalImplants
                            WHERE PatientId=?patientid
                            AND DeletedUserId=0
                            ORDER BY DATE(EntryDate) DESC, cimplantid DESC";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(sSql, oParams);
        }

        /// <summary>
        /// Combines the implant, procedure and diagnosis list views for one patient into one
        /// DataSet, with tables named ClinicalImplants, ClinicalProcedures and ClinicalDiagnoses in
        /// that order, so the callers of all three lists can load them together.
        /// </summary>
        public DataSet GetByPatientForListViews(int nPatientId)
        {
            DataSet ds = new DataSet();

            ds.AddDataTables(GetByPatientForListView(nPatientId), "ClinicalImplants");
            ds.AddDataTables(Client.ClinicalProcedures.GetByPatientForListView(nPatientId), "ClinicalProcedures");
            ds.AddDataTables(Client.ClinicalDiagnoses.GetByPatientForListView(nPatientId), "ClinicalDiagnoses");

            return ds;
        }

        /// <summary>
        /// Returns at most the six newest non-deleted implants, each with one label joined with ' -
        /// ', for example "03/14/2021 - surgeon - Right - product". If any of those columns is
        /// NULL, MySQL's CONCAT makes the whole label NULL.
        /// </summary>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = @"SELECT cimplantid,
                                CONCAT(DATE_FORMAT(entrydate,'%m/%d/%Y'), ' - ', surgeon, ' - ', side, ' - ', product) AS label 
                          FROM ClinicalImplants 
                          WHERE PatientId=?patientid 
                          AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 6";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(sSql, oParams);
        }

        /// <summary>
        /// Unlike the list queries, there is no DeletedUserId filter here, so a soft-deleted
        /// implant is still returned by its id.
        /// </summary>
        public DataRow GetById(int nCImplantID)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "SELECT * FROM ClinicalImplants WHERE CImplantID=?cimplantid";

            oParams = new Dictionary<string, Object>() {
                { "?cimplantid", nCImplantID }
            };

            return Client.GetDataRow(sSql, oParams);
        }

        /// <summary>
        /// Finds the id of the newest non-deleted implant for the patient whose Side exactly
        /// matches strSide, ordered by the full EntryDate timestamp.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId, string strSide)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = @"SELECT CImplantId 
                        FROM ClinicalImplants 
                        WHERE PatientId=?patientid
                        AND Side=?side
                        AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 1";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId },
                { "?side", strSide }
            };

            return Client.GetValue<int>(sSql, oParams);
        }

        /// <summary>
        /// Stores a new implant stamped with the logged-in user as UserID, then writes an "add"
        /// audit entry. The value Client.Execute returns is used as the new row's id, both for the
        /// audit entry and as the return value.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, string strSurgeon, string strSide, string strManufacturer, string strProduct, string strCatalogNumber, string strLotNumber, string strSerialNumber, Boolean bImplanted, string strFillVolume, string strComments, string strStyle, int nProductId)
        {
            string sSql;
            Dictionary<string, Object> oParams;
            int id;

            sSql = @"INSERT INTO ClinicalImplants (PatientId, EntryDate, Surgeon, Side, Manufacturer, Product, CatalogNumber, LotNumber, SerialNumber, Implanted, FillVolume, Comments, Style, UserID, ProductId) VALUES (?patientid,?entrydt,?surgeon,?side,?manufacturer,?product,?catalognumber,?lotnumber,?serialnumber,?implanted,?fillvolume,?comments,?style,?userid,?productid)";

            oParams = new Dictionary<string, Object>() {
                { "?patientid", nPatientId },
                { "?entrydt", dtEntry },
                { "?surgeon", strSurgeon },
                { "?side", strSide },
                { "?manufacturer", strManufacturer },
                { "?product", strProduct },
                { "?catalognumber", strCatalogNumber },
                { "?lotnumber", strLotNumber },
                { "?serialnumber", strSerialNumber },
                { "?implanted", bImplanted },
                { "?fillvolume", strFillVolume },
                { "?comments", strComments },
                { "?style", strStyle },
                { "?userid", Client.LoggedUserId },
                { "?productid", nProductId }
            };

            id = Client.Execute(sSql, oParams);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalImplants, id, (int)Actions.ActionAdd);

            return id;
        }

        /// <summary>
        /// Writes two separate rows, the right side first and then the left, sharing every field
        /// except Side and SerialNumber. Each call to Insert adds its own audit entry.
        /// </summary>
        public void InsertRightAndLeft(int nPatientId, DateTime dtEntry, string strSurgeon, string strSideRight, string strSideLeft, string strManufacturer, string strProduct, string strCatalogNumber, string strLotNumber, string strSerialNumberRight, string strSerialNumberLeft, Boolean bImplanted, string strFillVolume, string strComments, string strStyle, int nProductId)
        {
            Insert(nPatientId, dtEntry, strSurgeon, strSideRight, strManufacturer, strProduct, strCatalogNumber, strLotNumber, strSerialNumberRight, bImplanted, strFillVolume, strComments, strStyle, nProductId);
            Insert(nPatientId, dtEntry, strSurgeon, strSideLeft, strManufacturer, strProduct, strCatalogNumber, strLotNumber, strSerialNumberLeft, bImplanted, strFillVolume, strComments, strStyle, nProductId);
        }

        /// <summary>
        /// Edits a pair by soft-deleting the single row nClinicalImplantIdToDelete and then
        /// inserting fresh right and left rows. The ids therefore change, and the audit trail shows
        /// one delete followed by two adds rather than an edit.
        /// </summary>
        public void UpdateRightAndLeft(int nPatientId, DateTime dtEntry, string strSurgeon, string strSideRight, string strSideLeft, string strManufacturer, string strProduct, string strCatalogNumber, string strLotNumber, string strSerialNumberRight, string strSerialNumberLeft, Boolean bImplanted, string strFillVolume, string strComments, string strStyle, int nProductId, int nClinicalImplantIdToDelete)
        {
            Delete(nPatientId, nClinicalImplantIdToDelete);
            
            Insert(nPatientId, dtEntry, strSurgeon, strSideRight, strManufacturer, strProduct, strCatalogNumber, strLotNumber, strSerialNumberRight, bImplanted, strFillVolume, strComments, strStyle, nProductId);
            Insert(nPatientId, dtEntry, strSurgeon, strSideLeft, strManufacturer, strProduct, strCatalogNumber, strLotNumber, strSerialNumberLeft, bImplanted, strFillVolume, strComments, strStyle, nProductId);
        }

        /// <summary>
        /// Overwrites every editable column of one implant by id and restamps UserID with the
        /// current user. PatientId is not changed, and nPatientId is used only for the "edit" audit
        /// entry.
        /// </summary>
        public void Update(int nPatientId, int nCImplantId, DateTime dtEntry, string strSurgeon, string strSide, string strManufacturer, string strProduct, string strCatalogNumber, string strLotNumber, string strSerialNumber, Boolean bImplanted, string strFillVolume, string strComments, string strStyle, int nProductId)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "UPDATE ClinicalImplants SET EntryDate=?entrydt, Surgeon=?surgeon, Side=?side, Manufacturer=?manufacturer, Product=?product, CatalogNumber=?catalognumber, LotNumber=?lotnumber, SerialNumber=?serialnumber, Implanted=?implanted, FillVolume=?fillvolume, Comments=?comments, Style=?style, UserID=?userid, ProductId=?productid WHERE CImplantId=?cimplantid";

            oParams = new Dictionary<string, Object>() {
                { "?entrydt", dtEntry },
                { "?surgeon", strSurgeon },
                { "?side", strSide },
                { "?manufacturer", strManufacturer },
                { "?product", strProduct },
                { "?catalognumber", strCatalogNumber },
                { "?lotnumber", strLotNumber },
                { "?serialnumber", strSerialNumber },
                { "?implanted", bImplanted },
                { "?fillvolume", strFillVolume },
                { "?comments", strComments },
                { "?style", strStyle },
                { "?userid", Client.LoggedUserId },
                { "?productid", nProductId },
                { "?cimplantid", nCImplantId }
            };

            Client.Execute(sSql, oParams);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalImplants, nCImplantId, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// The row stays in the table, and setting DeletedUserId to the current user's id is what
        /// makes the DeletedUserId=0 queries skip it.
        /// </summary>
        public void Delete(int nPatientId, int nCImplantID)
        {
            string sSql;
            Dictionary<string, Object> oParams;

            sSql = "UPDATE ClinicalImplants SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CImplantID = ?cimplantid";

            oParams = new Dictionary<string, Object>() {
                { "?userid", Client.LoggedUserId },
                { "?cimplantid", nCImplantID }
            };

            Client.Execute(sSql, oParams);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalImplants, nCImplantID, (int)Actions.ActionDelete);
        }
    }
}
