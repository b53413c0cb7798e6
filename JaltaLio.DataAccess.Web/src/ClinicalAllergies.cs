/*
 * Wraps the clinical allergy endpoints of a web service. Each method packs its arguments into a
 * name-to-value dictionary and hands it to Client with a route and an HTTP verb, then returns
 * whatever DataSet, DataRow or Int32 that call yields. The bare route "ClinicalAllergies" is
 * shared by GetById, the 11-argument Insert, Update and Delete, so only the verb tells those
 * operations apart. The other calls add a suffix to the route. No method keeps state or checks its
 * arguments, so nulls, zero IDs and default dates reach the service unchanged.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Implements IClinicalAllergies over DataAccessObject, and every request goes through Client;
    /// each call builds its own dictionary, so the object adds no ordering rules between calls.
    /// </summary>
    public class ClinicalAllergies : DataAccessObject, IClinicalAllergies
    {
        /// <summary>
        /// The optional flag defaults to false; a C# default value is compiled into each caller, so
        /// changing it means rebuilding callers.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId, bool bGetDataForMainWindowIcons = false)
        {
            // Dictionary keys are the names the service receives, so they must stay spelled as
            // written even if a C# parameter is renamed; the collection initializer calls Add, so
            // a repeated key would throw ArgumentException at run time.
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"bGetDataForMainWindowIcons", bGetDataForMainWindowIcons}
            };
            // The client's result is passed straight back, so if Client returns null or an empty
            // set, so does this method.
            var result = Client.GetDataSet("ClinicalAllergies/GetByPatientForListView", "GET", parameters);
            return result;
        }

        public DataSet GetNotUpToDateByPatientId(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId}
            };
            var result = Client.GetDataSet("ClinicalAllergies/GetNotUpToDateByPatientId", "GET", parameters);
            return result;
        }

        /// <summary>
        /// Looks up one allergy record by its own ID rather than by patient; GET on the bare route
        /// is what separates this from Insert (POST), Update (PUT) and Delete (DELETE) on the same
        /// path.
        /// </summary>
        public DataRow GetById(int nCAllergyID)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nCAllergyID", nCAllergyID}
            };
            var result = Client.GetDataRow("ClinicalAllergies", "GET", parameters);
            return result;
        }

        /// <summary>
        /// bOnlyActive defaults to true, so a call with only the patient ID asks for the active
        /// subset; callers must pass false explicitly to send false.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, bool bOnlyActive = true)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"bOnlyActive", bOnlyActive}
            };
            var result = Client.GetDataSet("ClinicalAllergies/GetByPatientId", "GET", parameters);
            return result;
        }

        /// <summary>
        /// The smallest Insert overload posts eleven fields to the bare route. Overloads are chosen
        /// by argument count and types: 11 arguments reach this one, 12 ending in a drug DB type
        /// string reach Insert3, 17 with reminder fields reach Insert2, and 18 reach Insert4.
        /// </summary>
        public Int32 Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"dtEntryDate", dtEntryDate},
                    {"strAllergy", strAllergy},
                    {"strDrugClass", strDrugClass},
                    {"strReaction", strReaction},
                    {"bActive", bActive},
                    {"strSeverity", strSeverity},
                    {"strComments", strComments},
                    {"bMedication", bMedication},
                    {"nCompositeAllergyID", nCompositeAllergyID},
                    {"strLexiId", strLexiId}
            };
            // ExecuteScalar selects the single-value mode of Execute, and the Int32 it yields is
            // returned as is.
            var result = Client.Execute<Int32>("ClinicalAllergies", "POST", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        /// <summary>
        /// Adds six reminder fields after strLexiId and posts to Insert2; the reminder values are
        /// sent whether or not bClinicalReminderChanged is true, since nothing here branches on it.
        /// </summary>
        public Int32 Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"dtEntryDate", dtEntryDate},
                    {"strAllergy", strAllergy},
                    {"strDrugClass", strDrugClass},
                    {"strReaction", strReaction},
                    {"bActive", bActive},
                    {"strSeverity", strSeverity},
                    {"strComments", strComments},
                    {"bMedication", bMedication},
                    {"nCompositeAllergyID", nCompositeAllergyID},
                    {"strLexiId", strLexiId},
                    {"bClinicalReminderChanged", bClinicalReminderChanged},
                    {"nPatientClinicalReminderId", nPatientClinicalReminderId},
                    {"dateClinicalReminderDueDate", dateClinicalReminderDueDate},
                    {"nClinicalReminderUserId", nClinicalReminderUserId},
                    {"strClinicalReminderSummary", strClinicalReminderSummary},
                    {"strStatus", strStatus}
            };
            var result = Client.Execute<Int32>("ClinicalAllergies/Insert2", "POST", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        /// <summary>
        /// InsertNNMA, InsertNKDA and InsertUpToDate share one shape: only the patient ID is sent
        /// by POST, and the scalar reply is returned as Int32; only the route suffix differs.
        /// </summary>
        public Int32 InsertNNMA(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId}
            };
            var result = Client.Execute<Int32>("ClinicalAllergies/InsertNNMA", "POST", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        public Int32 InsertNKDA(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId}
            };
            var result = Client.Execute<Int32>("ClinicalAllergies/InsertNKDA", "POST", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        public Int32 InsertUpToDate(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId}
            };
            var result = Client.Execute<Int32>("ClinicalAllergies/InsertUpToDate", "POST", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        /// <summary>
        /// Sends the same fields as the 17-argument Insert plus nCAllergyID, by PUT on the bare
        /// route; Execute is called without a type argument and the method is void, so nothing
        /// comes back to the caller.
        /// </summary>
        public void Update(int nPatientId, int nCAllergyID, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nCAllergyID", nCAllergyID},
                    {"dtEntryDate", dtEntryDate},
                    {"strAllergy", strAllergy},
                    {"strDrugClass", strDrugClass},
                    {"strReaction", strReaction},
                    {"bActive", bActive},
                    {"strSeverity", strSeverity},
                    {"strComments", strComments},
                    {"bMedication", bMedication},
                    {"nCompositeAllergyID", nCompositeAllergyID},
                    {"strLexiId", strLexiId},
                    {"bClinicalReminderChanged", bClinicalReminderChanged},
                    {"nPatientClinicalReminderId", nPatientClinicalReminderId},
                    {"dateClinicalReminderDueDate", dateClinicalReminderDueDate},
                    {"nClinicalReminderUserId", nClinicalReminderUserId},
                    {"strClinicalReminderSummary", strClinicalReminderSummary},
                    {"strStatus", strStatus}
            };
            Client.Execute("ClinicalAllergies", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// UpdateNKDA, UpdateNNMA and UpdateUpToDate each PUT the patient ID, the record ID and a
        /// date to their own suffix route; DateTime is a value type, so a caller passing default
        /// sends DateTime.MinValue rather than null.
        /// </summary>
        public void UpdateNKDA(int nPatientId, int nCAllergyID, DateTime dtEntryDate)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nCAllergyID", nCAllergyID},
                    {"dtEntryDate", dtEntryDate}
            };
            Client.Execute("ClinicalAllergies/UpdateNKDA", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        public void UpdateNNMA(int nPatientId, int nCAllergyID, DateTime dtEntryDate)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nCAllergyID", nCAllergyID},
                    {"dtEntryDate", dtEntryDate}
            };
            Client.Execute("ClinicalAllergies/UpdateNNMA", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// Sends only the active flag for one record, leaving every other field out of the request.
        /// </summary>
        public void UpdateActive(int nPatientId, int nCAllergyID, bool bActive)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nCAllergyID", nCAllergyID},
                    {"bActive", bActive}
            };
            Client.Execute("ClinicalAllergies/UpdateActive", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        public void UpdateUpToDate(int nPatientId, int nCAllergyID, DateTime dtEntryDate)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nCAllergyID", nCAllergyID},
                    {"dtEntryDate", dtEntryDate}
            };
            Client.Execute("ClinicalAllergies/UpdateUpToDate", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// bRestore defaults to false and travels with the DELETE request; the verb stays DELETE
        /// for either value, so any difference between the two cases rests on the flag alone.
        /// </summary>
        public void Delete(int nPatientId, int nCAllergyID, bool bRestore = false)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"nCAllergyID", nCAllergyID},
                    {"bRestore", bRestore}
            };
            Client.Execute("ClinicalAllergies", "DELETE", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// The same eleven fields as the first Insert, plus strDrugDBTypeId, posted to Insert3.
        /// </summary>
        public Int32 Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId, string strDrugDBTypeId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"dtEntryDate", dtEntryDate},
                    {"strAllergy", strAllergy},
                    {"strDrugClass", strDrugClass},
                    {"strReaction", strReaction},
                    {"bActive", bActive},
                    {"strSeverity", strSeverity},
                    {"strComments", strComments},
                    {"bMedication", bMedication},
                    {"nCompositeAllergyID", nCompositeAllergyID},
                    {"strLexiId", strLexiId},
                    {"strDrugDBTypeId", strDrugDBTypeId}
            };
            var result = Client.Execute<Int32>("ClinicalAllergies/Insert3", "POST", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        /// <summary>
        /// The widest overload sends the 17-argument Insert's fields plus strDrugDBTypeId, 18
        /// entries in all, posted to Insert4.
        /// </summary>
        public Int32 Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus, string strDrugDBTypeId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId},
                    {"dtEntryDate", dtEntryDate},
                    {"strAllergy", strAllergy},
                    {"strDrugClass", strDrugClass},
                    {"strReaction", strReaction},
                    {"bActive", bActive},
                    {"strSeverity", strSeverity},
                    {"strComments", strComments},
                    {"bMedication", bMedication},
                    {"nCompositeAllergyID", nCompositeAllergyID},
                    {"strLexiId", strLexiId},
                    {"bClinicalReminderChanged", bClinicalReminderChanged},
                    {"nPatientClinicalReminderId", nPatientClinicalReminderId},
                    {"dateClinicalReminderDueDate", dateClinicalReminderDueDate},
                    {"nClinicalReminderUserId", nClinicalReminderUserId},
                    {"strClinicalReminderSummary", strClinicalReminderSummary},
                    {"strStatus", strStatus},
                    {"strDrugDBTypeId", strDrugDBTypeId}
            };
            var result = Client.Execute<Int32>("ClinicalAllergies/Insert4", "POST", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }
    }
}
