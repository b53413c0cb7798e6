/*
 * Reads and writes rows of the Orders table and assembles multi-table DataSets about one order or
 * a patient's orders, all through the shared Client, which supplies the SQL executor, the
 * logged-in user id, the server clock, storage and the other table accessors. Insert writes one
 * order row. InsertSaveOrder and InsertFileOrderAsCompleted call Insert first and, once it returns
 * a usable id, add service, diagnosis, reminder and histology rows keyed by that id. The Update
 * methods later fill in sending details, requisition text and fax job id on an existing row. The
 * Get methods run single queries or gather several accessors' results into named tables for
 * requisition forms and RTF generation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using JaltaLio.Storage;

namespace JaltaLio.DataAccess.Database
{
    public class Orders : DataAccessObject, IOrders
    {
        #region static class

        /// <summary>
        /// Numeric codes stored in the Orders.Interface column and compared in InsertSaveOrder to
        /// decide how service rows are created. They are mutable static fields rather than
        /// constants, so those comparisons use whatever value each field holds at run time.
        /// </summary>
        public static class INTERFACE
        {
            /// <summary>
            /// With Default, or any code not listed here, InsertSaveOrder adds no service rows,
            /// only diagnoses and histology entries; InsertFileOrderAsCompleted always passes 0,
            /// which matches Default's initial value.
            /// </summary>
            public static int Default = 0;
            public static int CBLPath = 1;
            public static int LabCorp = 2;
            public static int D_Path = 3;
            public static int LabsCPL = 4;
            public static int LabsLabTech = 5;
            public static int LabsBioRef = 6;
        }

        #endregion static class

        /// <summary>
        /// Writes one Orders row from the given values and returns whatever Client.Execute returns;
        /// both callers in this class treat that result as the new OrderId, with InsertSaveOrder
        /// requiring it to be above 0 and InsertFileOrderAsCompleted requiring it not to be -1.
        /// </summary>
        public int Insert(int nPatientId, int nOrderTemplateID, DateTime dtOrder, int nProviderId, int iBillType, int iSpecimensNumber,
            int iReferringProviderId, DateTime dtCollectionDate, int iPrimaryInsuranceId, int iSecondaryInsuranceId,
            bool bIncludeInsuranceCardCopy, int iSpecimenForId, string strSpecimenForOther, string strClinicalData,
            int nHospitalPatientStatus, int nHistologyClinicalPhotoAttached, string strHistologySite,
            bool bMicrobiologyAerobicBacterial, bool bMicrobiologyFungus, bool bMicrobiologyViral,
            string strMicrobiologyOther, int nInterface, bool bSecondaryInsuranceInformationAttached,
            string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax,
            string strComments, int iServiceFacility)
        {
            // Columns and VALUES placeholders are matched by position, so a new column needs a
            // placeholder at the same position and a matching entry in the parameter dictionary
            // below.
            string strSql =
                @"
                    INSERT INTO Orders (
	                    PatientId, 
	                    OrderTemplateId, 
	                    OrderDate, 
	                    ProviderId, 
	                    UserId, 
	                    BillType, 
	                    SpecimensNumber, 
	                    ReferringProviderId, 
	                    CollectionDate, 
	                    PatientInsuranceId1, 
	                    PatientInsuranceId2, 
	                    IncludeInsuranceCardCopy, 
	                    SpecimenForId, 
	                    SpecimenForOther, 
	                    ClinicalData, 
	                    HospitalPatientStatus, 
	                    HistologyClinicalPhotoAttached, 
	                    HistologySite, 
	                    MicrobiologyAerobicBacterial, 
	                    MicrobiologyFungus, 
	                    MicrobiologyViral, 
	                    MicrobiologyOther, 
	                    Interface, 
	                    SecondaryInsuranceInformationAttached, 
	                    LocName, 
	                    City, 
	                    LocLocation, 
	                    Address, 
	                    Phone, 
	                    Fax, 
	                    Comments,
                        ServiceFacility
                    ) VALUES (
	                    ?patientid,
	                    ?ordertemplateid,
	                    ?orderdt,
	                    ?providerid,
	                    ?userid, 
	                    ?BillType, 
	                    ?SpecimensNumber, 
	                    ?ReferringProviderId, 
	                    ?CollectionDate, 
	                    ?PatientInsuranceId1, 
	                    ?PatientInsuranceId2, 
	                    ?IncludeInsuranceCardCopy, 
	                    ?SpecimenForId, 
	                    ?SpecimenForOther, 
	                    ?ClinicalData, 
	                    ?HospitalPatientStatus, 
	                    ?HistologyClinicalPhotoAttached, 
	                    ?HistologySite, 
	                    ?MicrobiologyAerobicBacterial, 
	                    ?MicrobiologyFungus, 
	                    ?MicrobiologyViral, 
	                    ?MicrobiologyOther, 
	                    ?Interface, 
	                    ?SecondaryInsuranceInformationAttached,
	                    ?NAME,
	                    ?city,
	                    ?location,
	                    ?address,
	                    ?phone,
	                    ?fax,
	                    ?comments,
                        ?ServiceFacility);";

            // UserId is not an argument of this method; it is read from Client.LoggedUserId at
            // call time, so the row records whoever is logged in when Insert runs.
            var dicParams = new Dictionary<string, object>
            {
                {"?patientid", nPatientId},
                {"?ordertemplateid", nOrderTemplateID},
                {"?orderdt", dtOrder},
                {"?providerid", nProviderId},
                {"?userid", Client.LoggedUserId},
                {"?BillType", iBillType},
                {"?SpecimensNumber", iSpecimensNumber},
                {"?ReferringProviderId", iReferringProviderId},
                {"?CollectionDate", dtCollectionDate},
                {"?PatientInsuranceId1", iPrimaryInsuranceId},
                {"?PatientInsuranceId2", iSecondaryInsuranceId},
                {"?IncludeInsuranceCardCopy", bIncludeInsuranceCardCopy},
                {"?SpecimenForId", iSpecimenForId},
                {"?SpecimenForOther", strSpecimenForOther},
                {"?ClinicalData", strClinicalData},
                {"?HospitalPatientStatus", nHospitalPatientStatus},
                {"?HistologyClinicalPhotoAttached", nHistologyClinicalPhotoAttached},
                {"?HistologySite", strHistologySite},
                {"?MicrobiologyAerobicBacterial", bMicrobiologyAerobicBacterial},
                {"?MicrobiologyFungus", bMicrobiologyFungus},
                {"?MicrobiologyViral", bMicrobiologyViral},
                {"?MicrobiologyOther", strMicrobiologyOther},
                {"?Interface", nInterface},
                {"?SecondaryInsuranceInformationAttached", bSecondaryInsuranceInformationAttached},
                {"?name", strName},
                {"?city", strCity},
                {"?location", strLocation},
                {"?address", strAddress},
                {"?phone", strPhone},
                {"?fax", strFax},
                {"?comments", strComments},
                {"?ServiceFacility", iServiceFacility}
            };

            return Client.Execute(strSql, dicParams);
        }

        /// <summary>
        /// Stores where the order went together with the HL7 message text and its message control
        /// id on the row matched by OrderId; the result of Execute is discarded, so callers get no
        /// indication of how many rows changed.
        /// </summary>
        public void Update(int nOrderId, string strSentTo, string strHl7FileContent, string strHl7MessageControlId)
        {
            string strSql = "UPDATE Orders SET SentTo = ?SentTo, hl7File = ?hl7File, hl7MessageControlId = ?hl7MessageControlId WHERE OrderId = ?Orderid";
            var dicParams = new Dictionary<string, object>
            {
                {"?Orderid", nOrderId},
                {"?SentTo", strSentTo},
                {"?hl7File", strHl7FileContent},
                {"?hl7MessageControlId", strHl7MessageControlId}
            };
            Client.Execute(strSql, dicParams);
        }

        /// <summary>
        /// Replaces only the Requisition column of one order; GetLastIdByPatientOrderTemplate reads
        /// this column back for the requisition control.
        /// </summary>
        public void UpdateOrderRequisition(int nOrderId, string strRequisition)
        {
            string strSql = "UPDATE Orders SET Requisition = ?Requisition WHERE OrderId = ?Orderid";
            var dicParams = new Dictionary<string, object>
            {
                {"?Orderid", nOrderId},
                {"?Requisition", strRequisition}
            };
            Client.Execute(strSql, dicParams);

        }

        /// <summary>
        /// Saves the fax job identifier against the order; it is returned later as the faxjobid
        /// column of GetLastIdByPatientOrderTemplate.
        /// </summary>
        public void UpdateFaxJobId(int nOrderId, string strFaxJobId)
        {
            string strSql = "UPDATE Orders SET FaxJobId=?faxjobid WHERE OrderId=?Orderid";
            var dicParams = new Dictionary<string, object>
            {
                {"?faxjobid", strFaxJobId},
                {"?Orderid", nOrderId}
            };
            Client.Execute(strSql, dicParams);
        }

        /// <summary>
        /// Returns the whole Orders row for one id through Client.GetDataRow;
        /// GetSpecimensNumberFromOrder treats a null result as no such order.
        /// </summary>
        public DataRow GetById(int nOrderId)
        {
            string strSql = @"SELECT * FROM Orders WHERE OrderId=?orderid";
            var dicParams = new Dictionary<string, object>
            {
                {"?orderId", nOrderId}
            };
            return Client.GetDataRow(strSql, dicParams);
        }

        /// <summary>
        /// Builds up to six menu entries for the patient's newest orders, each pairing OrderId with
        /// text of the form MM/DD/YYYY - template name - provider name.
        /// </summary>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // The template's DisplayName is used when it is non-empty, otherwise TemplateName. The
            // inner joins leave out orders whose provider or template row is missing. Orders on
            // the same date are sorted by provider name.
            string strSql = @"
                        SELECT 
	                        Orders.OrderId, 
	                        CONCAT(DATE_FORMAT(Orders.OrderDate, '%m/%d/%Y'), ' - ',
	                        IF(LENGTH(OrderTemplates.DisplayName)>0, OrderTemplates.DisplayName, OrderTemplates.TemplateName), ' - ',
	                        Providers.Provider ) AS MenuText
                        FROM Orders
                        INNER JOIN Providers ON Providers.ProviderId=Orders.ProviderId 
                        INNER JOIN OrderTemplates ON OrderTemplates.OrderTemplateId=Orders.OrderTemplateId
                        WHERE Orders.PatientId=?patientid    
                        ORDER BY Orders.OrderDate DESC, 
                        Providers.Provider
                        LIMIT 6;";

            var dicParams = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };

            return Client.GetDataSet(strSql, dicParams);
        }

        /// <summary>
        /// Finds the patient's most recent order id, or -1.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId)
        {
            // Newest OrderDate comes first and, for orders on the same date, the higher OrderId
            // wins, so the first row is the latest order entered.
            string strSql = "SELECT Orders.OrderId, Orders.OrderDate FROM Orders WHERE Orders.PatientId=?patientid ORDER BY Orders.OrderDate Desc, Orders.OrderId DESC";
            var dicParams = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };
            var iOrderId = Client.GetValue<int>(strSql, dicParams);
            // Any value below 1 is normalized to -1, so callers compare against -1 rather than 0.
            if (iOrderId < 1)
                iOrderId = -1;

            return iOrderId;
        }

        /// <summary>
        /// Returns selected columns of every order the patient has for the given templates, newest
        /// first, for filling the requisition form with earlier location, contact, fax and
        /// requisition data.
        /// </summary>
        public DataTable GetLastIdByPatientOrderTemplate(int nPatientId, List<int> lstOrderTemplateId)
        {
            // The ids are joined into the IN list as text; for example a list of 4 and 9 gives IN
            // ( 4,9).
            string strOrderTemplatesIds = string.Join(",", lstOrderTemplateId);
            // An empty list would leave IN ( ) as invalid SQL, so "0" is substituted, giving IN (
            // 0).
            if (strOrderTemplatesIds == "")
                strOrderTemplatesIds = "0";

            string strSql = @"SELECT OrderTemplateId,
                                 Orders.OrderId,
                                 fax,
                                 phone,
                                 address,
                                 loclocation,
                                 city,
                                 locname,
                                 comments,
                                 faxjobid,
                                 SpecimensNumber,
                                 Requisition
                          FROM Orders 
                          WHERE Orders.PatientId=?patientid 
                            And OrderTemplateId IN ( " + strOrderTemplatesIds + @")
                          ORDER BY Orders.OrderDate Desc";

            var dicParams = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };

            return Client.GetDataTable(strSql, dicParams);
        }

        /// <summary>
        /// Returns the order's SpecimensNumber, or 0 when GetById finds no row.
        /// </summary>
        public int GetSpecimensNumberFromOrder(int nOrderId)
        {
            var dr = GetById(nOrderId);
            if (dr != null)
                return Convert.ToInt32(dr["SpecimensNumber"]);

            return 0;
        }

        /// <summary>
        /// Collects into one DataSet, under fixed table names, everything the order requisition
        /// control shows for a patient: personal, address, responsible-party and employer data,
        /// providers and insurances for combo boxes, complaints and diagnoses at the current server
        /// time, earlier orders, and the services and reminders of each requested template.
        /// </summary>
        public DataSet GetForOrderRequisitionControl(int nPatientId, List<int> lstOrderTemplateId)
        {
            var ds = new DataSet();
            ds.AddDataTables(Client.PatientPersonalInfo.GetByPatientId(nPatientId), "PatientPersonalInfo");
            ds.AddDataTables(Client.PatientPresentAddress.GetByPatientId(nPatientId, false), "PatientPresentAddress");
            ds.AddDataTables(Client.PatientRespParty.GetByPatientId(nPatientId, false), "PatientRespParty");
            ds.AddDataTables(Client.PatientEmployerAddress.GetByPatientId(nPatientId, false), "PatientEmployerAddress");
            ds.AddDataTables(Client.ClinicalOtherProviders.GetByPatientForComboBox(nPatientId), new[] { "ClinicalOtherProviders" });
            ds.AddDataTables(Client.PatientInsurance.GetPatientForComboBox(nPatientId), new[] { "PatientInsurance" });
            // The server time is fetched separately for each of these three calls rather than
            // once.
            ds.AddDataTables(Client.ClinicalChiefComplaints.GetCountSpecimenByPatientId(nPatientId, Client.JaltaLioClock.GetServerDateTime()), "ClinicalChiefComplaintsCount");
            ds.AddDataTables(Client.ClinicalDiagnoses.GetByPatientIdAndDate(nPatientId, Client.JaltaLioClock.GetServerDateTime()), new[] { "ClinicalDiagnoses" });
            ds.AddDataTables(Client.ClinicalChiefComplaints.GetByPatientId(nPatientId, Client.JaltaLioClock.GetServerDateTime()), new[] { "ClinicalChiefComplaints" });

            // Goes through Client.Orders rather than this instance directly; an empty template
            // list still works because GetLastIdByPatientOrderTemplate substitutes 0.
            ds.AddDataTables(Client.Orders.GetLastIdByPatientOrderTemplate(nPatientId, lstOrderTemplateId), "Orders");

            // Service ids are gathered as strings across all templates so the combined
            // OrderServices and reminder lookups below can be issued once each.
            var lstOrderServiceId = new List<string>();
            foreach (var iOrderTemplateId in lstOrderTemplateId)
            {
                // Each template gets its own table named with its id, for example OrderServices_12
                // for template 12, so the control can show services per template.
                ds.AddDataTables(Client.OrderServices.GetByPatientOrderTemplateForListview(nPatientId, iOrderTemplateId),
                           new[] { "OrderServices_" + iOrderTemplateId });
                if (ds.Tables["OrderServices_" + iOrderTemplateId].Rows.Count > 0)
                {
                    foreach (DataRow drTemp1 in ds.Tables["OrderServices_" + iOrderTemplateId].Rows)
                    {
                        lstOrderServiceId.Add(drTemp1["OrderServiceId"].ToString());
                    }
                }
            }
            // Must run after the loop, since it depends on every collected service id; with an
            // empty template list the id list is empty too.
            ds.AddDataTables(Client.OrderServices.GetById(lstOrderServiceId), "OrderServices");
            // Reminders are looked up with record type 38, the same type InsertSaveOrder and
            // InsertFileOrderAsCompleted use when inserting them, so the reminders read here are
            // those linked to order services.
            ds.AddDataTables(Client.PatientClinicalReminders.GetByTypeRecord(38, lstOrderServiceId), "PatientClinicalReminders");
            ds.AddDataTables(Client.ClinicalDiagnoses.GetByPatientAndDiagCodesForListView(nPatientId), new[] { "ClinicalDiagnosesForListView" });
            return ds;
        }

        /// <summary>
        /// Gathers an order with its diagnoses, services, histology, optional service facility, the
        /// document template text and, when requested, insurance card pages, so an RTF document can
        /// be produced from one DataSet.
        /// </summary>
        public DataSet GetForCreateChangedRTF(int nOrderId, int nDocumentTemplateId)
        {
            var ds = new DataSet();
            ds.AddDataTables(Client.Orders.GetById(nOrderId), "Orders");
            ds.AddDataTables(Client.OrderDiagnoses.GetByOrderId(nOrderId), new[] { "OrderDiagnoses" });
            ds.AddDataTables(Client.OrderServices.GetByOrderId(nOrderId), new[] { "OrderServices" });
            ds.AddDataTables(Client.OrderHistology.GetByOrderId(nOrderId), new[] { "OrderHistology" });

            // Reads the first Orders row, so the order must exist; an empty table makes Rows[0]
            // throw. A facility table is added only for positive facility ids.
            var iServiceFacility = Convert.ToInt32(ds.Tables["Orders"].Rows[0]["ServiceFacility"]);
            if (iServiceFacility > 0)
                ds.AddDataTables(Client.ServiceFacilities.GetById(iServiceFacility), "ServiceFacility");

            // The template's RTF content is downloaded from storage and decoded as ASCII; a null
            // download becomes an empty string, so the DocumentTemplates table is still added.
            var nStorageId = Client.DocumentTemplates.GetTemplateRtfStorageIdById(nDocumentTemplateId);
            var bytesFileContent = Client.Storage.Download(nStorageId);
            string strFileContent = bytesFileContent != null ? Encoding.ASCII.GetString(bytesFileContent) : "";
            ds.AddDataTables(strFileContent, "DocumentTemplates");

            // GetById yields at most one row, so this loop runs once for an existing order.
            foreach (DataRow dr in ds.Tables["Orders"].Rows)
            {
                bool bIncludeInsuranceCardCopy = Convert.ToBoolean(dr["IncludeInsuranceCardCopy"]);
                if (bIncludeInsuranceCardCopy)
                {
                    int nCDocumentId = -1;
                    int nPages = -1;
                    // Looks up the patient's clinical documents by a description pattern beginning
                    // with Insurance Card and ending in %.
                    ds.AddDataTables(
                        Client.ClinicalDocuments.GetByPatientIdAndDescription(Convert.ToInt32(dr["patientid"]),
                            "Insurance Card%"), "ClinicalDocuments");

                    // When several documents match, each pass overwrites the two values, so the
                    // last row returned decides which document's pages are loaded.
                    foreach (DataRow dr1 in ds.Tables["ClinicalDocuments"].Rows)
                    {
                        nCDocumentId = Convert.ToInt32(dr1["CDocumentId"]);
                        nPages = Convert.ToInt32(dr1["Pages"]);
                    }

                    // Pages stay -1 and the id stays -1 when no document matched, so the id test
                    // skips that case; a matched document reporting 0 pages is skipped as well.
                    if (nCDocumentId > 0 && nPages != 0)
                    {
                        ds.AddDataTables(
                            Client.ClinicalDocumentsPages.GetByClinicalDocumentId(nCDocumentId, false),
                            new[] { "ClinicalDocumentsPages" });
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// Creates an order with only location, contact, comment and facility data, then adds its
        /// diagnoses, services and optional reminders. Every diagnosis array must be at least as
        /// long as strDiagCode and every service and reminder array at least as long as
        /// strServiceName, or indexing throws.
        /// </summary>
        public int InsertFileOrderAsCompleted(int nPatientId, int nOrderTemplateID, DateTime dtOrder, int nProviderId,
            string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax,
            string strComments, int iServiceFacility, string[] strDiagCode,
            string[] strDiagCodeDescription, int[] nDiagCodeIcdVersion, string[] strServiceName,
            string[] strServiceDetails, int[] nResultTimeUnits, int[] nResultTimeType, int[] nServiceID,
            DateTime[] dtDeadline, int[] nLoincId, string[] strInstructions, string[] strIndications, bool[] bActive,
            DateTime[] dtCReminder, int[] nCReminderUserId, string[] strCommentsCReminders)
        {
            // Billing, specimen, insurance, clinical and microbiology fields are written as zeros,
            // empty strings and false, with a fixed collection date and interface 0.
            int nOrderId = Client.Orders.Insert(nPatientId, nOrderTemplateID, dtOrder, nProviderId, 0, 0, 0,
                new DateTime(1900, 1, 1), 0, 0, false, 0, "", "", 0, 0, "", false, false, false, "", 0, false,
                strName, strCity, strLocation, strAddress, strPhone, strFax, strComments, iServiceFacility);
            // Child rows are written only when Insert did not return -1; the returned id is passed
            // back either way.
            if (nOrderId != -1)
            {
                for (int i = 0; i < strDiagCode.Length; i++)
                    Client.OrderDiagnoses.Insert(nOrderId, strDiagCode[i], strDiagCodeDescription[i], nDiagCodeIcdVersion[i]);
                for (int i = 0; i < strServiceName.Length; i++)
                {
                    int iOrderServiceId = Client.OrderServices.Insert(nOrderId, strServiceName[i], strServiceDetails[i],
                        nResultTimeUnits[i], nResultTimeType[i], nServiceID[i], dtDeadline[i], nLoincId[i], strInstructions[i],
                        strIndications[i], bActive[i]);
                    // A reminder is written only when that service's comment is non-null; an empty
                    // comment still creates one. It is linked to the service id just returned and
                    // stored with type 38.
                    if (strCommentsCReminders[i] != null)
                        Client.PatientClinicalReminders.Insert(nPatientId, 38, iOrderServiceId, dtCReminder[i],
                            nCReminderUserId[i], strCommentsCReminders[i], 0, 0);
                }
            }
            return nOrderId;
        }

        /// <summary>
        /// Saves a full order, then adds child rows according to the interface code. Service and
        /// reminder arrays must be at least as long as strServiceName, diagnosis arrays at least as
        /// long as strDiagCode, and all seven histology arrays must have at least six elements,
        /// since indexes 0 to 5 are read directly.
        /// </summary>
        public int InsertSaveOrder(int nPatientId, int nOrderTemplateID, DateTime dtOrder, int nProviderId, int iBillType, int iSpecimensNumber,
            int iReferringProviderId, DateTime dtCollectionDate, int iPrimaryInsuranceId, int iSecondaryInsuranceId,
            bool bIncludeInsuranceCardCopy, int iSpecimenForId, string strSpecimenForOther, string strClinicalData,
            int nHospitalPatientStatus, int nHistologyClinicalPhotoAttached, string strHistologySite,
            bool bMicrobiologyAerobicBacterial, bool bMicrobiologyFungus, bool bMicrobiologyViral,
            string strMicrobiologyOther, int nInterface, bool bSecondaryInsuranceInformationAttached,
            string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax,
            string strComments, int iServiceFacility, string[] strServiceName, string[] strServiceDetails,
            int[] nResultTimeUnits, int[] nResultTimeType, int[] nServiceID,
            DateTime[] dtDeadline, int[] nLoincId, string[] strInstructions, string[] strIndications, bool[] bActive,
            DateTime[] dtCReminder, int[] nCReminderUserId, string[] strCommentsCReminders, string[] strDiagCode,
            string[] strDiagCodeDescription, int[] nDiagCodeIcdVersion, string[] strTypeSite, string[] strRuleOut,
            string[] strReadMargins, string[] strSite, string[] strType, string[] strClinicalDiagnosisAndHistory,
            string[] strSignsAndSymptoms)
        {
            int nOrderId = Client.Orders.Insert(nPatientId, nOrderTemplateID, dtOrder, nProviderId, iBillType, iSpecimensNumber,
                iReferringProviderId, dtCollectionDate, iPrimaryInsuranceId, iSecondaryInsuranceId, bIncludeInsuranceCardCopy,
                iSpecimenForId, strSpecimenForOther, strClinicalData, nHospitalPatientStatus, nHistologyClinicalPhotoAttached,
                strHistologySite, bMicrobiologyAerobicBacterial, bMicrobiologyFungus, bMicrobiologyViral, strMicrobiologyOther,
                nInterface, bSecondaryInsuranceInformationAttached, strName, strCity, strLocation, strAddress, strPhone, strFax,
                strComments, iServiceFacility);
            // Child rows are written only for a positive order id; otherwise the id is returned
            // with nothing else inserted.
            if (nOrderId > 0)
            {
                if (nInterface == Orders.INTERFACE.CBLPath)
                {
                    // For CBLPath the passed service arrays are ignored and a single fixed
                    // Dermatopathology service is recorded instead.
                    Client.OrderServices.Insert(nOrderId, "Dermatopathology", "Requested to CBLPath", 0, 0, 0,
                        new DateTime(1980, 1, 1), 0, "", "", true);
                }
                else if (nInterface == Orders.INTERFACE.D_Path)
                {
                    // For D_Path the same kind of fixed service is used only when no services were
                    // passed; otherwise each passed service is inserted with its optional
                    // reminder.
                    if (strServiceName.Length == 0)
                    {
                        Client.OrderServices.Insert(nOrderId, "Dermatopathology", "Requested to D-Path", 0, 0, 0,
                            new DateTime(1980, 1, 1), 0, "", "", true);
                    }
                    else
                    {
                        for (int i = 0; i < strServiceName.Length; i++)
                        {
                            int iOrderServiceId = Client.OrderServices.Insert(nOrderId, strServiceName[i], strServiceDetails[i],
                                nResultTimeUnits[i], nResultTimeType[i], nServiceID[i], dtDeadline[i], nLoincId[i], strInstructions[i],
                                strIndications[i], bActive[i]);
                            if (strCommentsCReminders[i] != null)
                                Client.PatientClinicalReminders.Insert(nPatientId, 38, iOrderServiceId, dtCReminder[i],
                                    nCReminderUserId[i], strCommentsCReminders[i], 0, 0);
                        }
                    }
                }
                else if ((nInterface == Orders.INTERFACE.LabCorp) || (nInterface == Orders.INTERFACE.LabsCPL) || (nInterface == Orders.INTERFACE.LabsLabTech) || (nInterface == Orders.INTERFACE.LabsBioRef))
                {
                    // These lab interfaces insert exactly the passed services; an empty
                    // strServiceName array leaves the order with no service rows.
                    for (int i = 0; i < strServiceName.Length; i++)
                    {
                        int iOrderServiceId = Client.OrderServices.Insert(nOrderId, strServiceName[i], strServiceDetails[i],
                            nResultTimeUnits[i], nResultTimeType[i], nServiceID[i], dtDeadline[i], nLoincId[i], strInstructions[i],
                            strIndications[i], bActive[i]);
                        if (strCommentsCReminders[i] != null)
                            Client.PatientClinicalReminders.Insert(nPatientId, 38, iOrderServiceId, dtCReminder[i],
                                nCReminderUserId[i], strCommentsCReminders[i], 0, 0);
                    }
                }

                // Diagnoses are written the same way for every interface code, including Default.
                for (int i = 0; i < strDiagCode.Length; i++)
                    Client.OrderDiagnoses.Insert(nOrderId, strDiagCode[i], strDiagCodeDescription[i], nDiagCodeIcdVersion[i]);

                // Histology rows are numbered consecutively among the slots that have data, not by
                // slot position. For example, if only slots 0 and 2 have any non-empty field they
                // are stored as items 1 and 2, and slot 1 is skipped.
                int iItem = 1;

                // A slot is saved when at least one of its seven fields differs from string.Empty;
                // a slot that is entirely empty strings is skipped.
                if (strTypeSite[0] != string.Empty || strRuleOut[0] != string.Empty || strReadMargins[0] != string.Empty || strSite[0] != string.Empty || strType[0] != string.Empty || strClinicalDiagnosisAndHistory[0] != string.Empty || strSignsAndSymptoms[0] != string.Empty)
                    Client.OrderHistology.Insert(nOrderId, iItem++, strTypeSite[0], strRuleOut[0], strReadMargins[0], strSite[0], strType[0], strClinicalDiagnosisAndHistory[0], strSignsAndSymptoms[0]);
                if (strTypeSite[1] != string.Empty || strRuleOut[1] != string.Empty || strReadMargins[1] != string.Empty || strSite[1] != string.Empty || strType[1] != string.Empty || strClinicalDiagnosisAndHistory[1] != string.Empty || strSignsAndSymptoms[1] != string.Empty)
                    Client.OrderHistology.Insert(nOrderId, iItem++, strTypeSite[1], strRuleOut[1], strReadMargins[1], strSite[1], strType[1], strClinicalDiagnosisAndHistory[1], strSignsAndSymptoms[1]);
                if (strTypeSite[2] != string.Empty || strRuleOut[2] != string.Empty || strReadMargins[2] != string.Empty || strSite[2] != string.Empty || strType[2] != string.Empty || strClinicalDiagnosisAndHistory[2] != string.Empty || strSignsAndSymptoms[2] != string.Empty)
                    Client.OrderHistology.Insert(nOrderId, iItem++, strTypeSite[2], strRuleOut[2], strReadMargins[2], strSite[2], strType[2], strClinicalDiagnosisAndHistory[2], strSignsAndSymptoms[2]);
                if (strTypeSite[3] != string.Empty || strRuleOut[3] != string.Empty || strReadMargins[3] != string.Empty || strSite[3] != string.Empty || strType[3] != string.Empty || strClinicalDiagnosisAndHistory[3] != string.Empty || strSignsAndSymptoms[3] != string.Empty)
                    Client.OrderHistology.Insert(nOrderId, iItem++, strTypeSite[3], strRuleOut[3], strReadMargins[3], strSite[3], strType[3], strClinicalDiagnosisAndHistory[3], strSignsAndSymptoms[3]);
                if (strTypeSite[4] != string.Empty || strRuleOut[4] != string.Empty || strReadMargins[4] != string.Empty || strSite[4] != string.Empty || strType[4] != string.Empty || strClinicalDiagnosisAndHistory[4] != string.Empty || strSignsAndSymptoms[4] != string.Empty)
                    Client.OrderHistology.Insert(nOrderId, iItem++, strTypeSite[4], strRuleOut[4], strReadMargins[4], strSite[4], strType[4], strClinicalDiagnosisAndHistory[4], strSignsAndSymptoms[4]);
                if (strTypeSite[5] != string.Empty || strRuleOut[5] != string.Empty || strReadMargins[5] != string.Empty || strSite[5] != string.Empty || strType[5] != string.Empty || strClinicalDiagnosisAndHistory[5] != string.Empty || strSignsAndSymptoms[5] != string.Empty)
                    Client.OrderHistology.Insert(nOrderId, iItem++, strTypeSite[5], strRuleOut[5], strReadMargins[5], strSite[5], strType[5], strClinicalDiagnosisAndHistory[5], strSignsAndSymptoms[5]);
            }
            return nOrderId;
        }
    }
}
