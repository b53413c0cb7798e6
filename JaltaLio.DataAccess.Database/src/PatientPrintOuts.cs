/*
 * Records, deletes and lists the documents printed for a patient in the PatientPrintouts table.
 * Insert stamps each entry with the database's current time and the logged-in user. Delete removes
 * one entry and then writes a clinical audit record for it. GetByPatientForListView joins
 * templates, medication tables and users to build labelled rows for display.
 */
namespace JaltaLio.DataAccess.Database
{
	using System;
	using System.Data;
	using System.Collections.Generic;
	using MySql.Data.MySqlClient;

	public class PatientPrintOuts : DataAccessObject, IPatientPrintOuts
	{
        public Int32 Insert(Int32 nPatientId, Int32 nDocumentTemplateId, Int32 nTemplateType, Int32 nRelatedObjectId)
		{
            // NOW() is evaluated by the database, so PrintDateTime follows the server clock; the
            // user comes from Client.LoggedUserId.
            String strSQL = "INSERT INTO PatientPrintouts (PatientId, PrintDateTime, DocumentTemplateId, TemplateType, RelatedObjectId, UserId) VALUES (?patientid,NOW(),?documenttemplateid,?templatetype,?relatedobjectid,?userid)";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId }, { "?documenttemplateid", nDocumentTemplateId }, { "?templatetype", nTemplateType }, { "?relatedobjectid", nRelatedObjectId }, { "?userid", Client.LoggedUserId } };
            // Returns whatever Client.Execute reports for the insert, passed through unchanged.
            Int32 insertedId = Client.Execute(strSQL, equalConditions);
            return insertedId;
        }
        public void Delete(Int32 nPatientId, Int32 nPrintOutId)
		{
            // Deletes by printout id alone; nPatientId is used only for the audit entry written
            // after the delete.
            string strSQL = "DELETE FROM PatientPrintouts WHERE PatientPrintoutId=?printoutid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?printoutid", nPrintOutId } };
            Client.Execute(strSQL, equalConditions);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatientPrintouts, nPrintOutId, (int)Actions.ActionDelete, "");
        }
        public DataRow GetById(Int32 nPrintoutId)
		{
            String strSQL = "SELECT * FROM PatientPrintouts WHERE PatientPrintoutId=?printoutid";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?printoutid", nPrintoutId } };
            return Client.GetDataRow(strSQL, equalConditions);
        }
        public DataSet GetByPatientForListView(Int32 nPatientId)
        {
            // Maps TemplateType codes to fixed labels and shows unlisted codes as Unknown Type
            // followed by the number. For codes 1000 and 2000, RelatedObjectId points to
            // MedicationProducts or LexiMedications for the name. Other types use the template's
            // DisplayName, or TemplateName when DisplayName is blank. The comma join with Users
            // drops printouts whose UserId has no Users row. The newest prints come first.
            string strSQL = @"
                SELECT 
	                PatientPrintOuts.PatientPrintOutId,
	                CASE PatientPrintOuts.TemplateType
		                WHEN 1 THEN 'Check-In Document'
		                WHEN 5 THEN 'Mail Merge Document'
		                WHEN 6 THEN 'Check-Out Document'
		                WHEN 9 THEN 'Signature Document'
		                WHEN 10 THEN 'Treatment Plan Document'
		                WHEN 11 THEN 'Quote Document'
		                WHEN 12 THEN 'Billing Document'
		                WHEN 14 THEN 'Consent Form'
		                WHEN 1000 THEN 'Patient Education Sheet (Drug)'
		                WHEN 2000 THEN 'Patient Education Sheet (Drug)'
		                ELSE CONCAT('Unknown Type - ', PatientPrintOuts.TemplateType)
	                END AS TemplateTypeDescription,
	                CASE PatientPrintOuts.TemplateType
		                WHEN 1000 THEN MedicationProducts.ProductName
		                WHEN 2000 THEN IFNULL(LexiMedications.ProductName, '')
		                ELSE IF(LENGTH(TRIM(DocumentTemplates.DisplayName)) = 0, DocumentTemplates.TemplateName, DocumentTemplates.DisplayName)
	                END AS Description,
	                PatientPrintOuts.PrintDateTime
                FROM (PatientPrintOuts, Users)
                LEFT JOIN DocumentTemplates ON DocumentTemplates.DocumentTemplateId=PatientPrintOuts.DocumentTemplateId
                LEFT JOIN MedicationProducts ON MedicationProducts.PNProductId=PatientPrintOuts.RelatedObjectId
                LEFT JOIN LexiMedications ON LexiMedications.LexiMedicationId = PatientPrintOuts.RelatedObjectId
                WHERE PatientPrintOuts.PatientId=?patientid 
                  AND  Users.UserId=PatientPrintOuts.UserId
                ORDER BY PatientPrintOuts.PrintDateTime Desc, DocumentTemplates.TemplateName";
            Dictionary<String, Object> equalConditions = new Dictionary<string, object>() { { "?patientid", nPatientId } };
            return Client.GetDataSet(strSQL, equalConditions);
		}
	}
}
