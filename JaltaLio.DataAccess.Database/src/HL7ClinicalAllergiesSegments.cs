using JaltaLio.DataAccess.Database;
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Allergy segments for one patient, loaded either from the database or from every AL1 line of
    /// a message.
    /// </summary>
    public class HL7ClinicalAllergiesSegments : List<HL7Segment>
    {
        public HL7ClinicalAllergiesSegments(int nPatientId, HL7MessageServerConfig hL7MessageServerConfig, DataAccessClient dataAccessClient)
        {
            //load all of the segments here from the database
            DataSet ds = dataAccessClient.ClinicalAllergies.GetByPatientIdForHL7(nPatientId);

            // A null DataSet or one with no tables yields an empty list.
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Convert.ToInt32 and ToBoolean throw on DBNull, so these columns must come
                    // back non-null from the query.
                    int nCAllergyId = Convert.ToInt32(dr["Id"]);
                    string strAllergyType = Convert.ToString(dr["AllergyType"]);
                    int nAllergyTypeId = Convert.ToInt32(dr["AllergyTypeId"]);
                    string strAllergy = Convert.ToString(dr["AllergyDescription"]);
                    int nSeverityId = Convert.ToInt32(dr["SeverityId"]);
                    string strSeverity = Convert.ToString(dr["AllergySeverity"]);
                    int nReactionId = Convert.ToInt32(dr["ReactionId"]);
                    string strReaction = Convert.ToString(dr["AllergyReaction"]);
                    string strComments = Convert.ToString(dr["Comments"]);
                    DateTime dtEntryDate = Convert.ToDateTime(dr["EntryDate"]);
                    bool bActive = Convert.ToBoolean(dr["AllergyActive"]);
                    int nExternalID = Convert.ToInt32(dr["ExternalId"]);
                    bool bMedication = Convert.ToBoolean(dr["Medication"]);
                    int nCompositeAllergyId = Convert.ToInt32(dr["CompositeAllergyId"]);
                    string strDrugDbTypeId = Convert.ToString(dr["DrugDBTypeId"]);
                    this.Add(new HL7ClinicalAllergiesSegment(hL7MessageServerConfig, nCAllergyId, nPatientId, dtEntryDate, nAllergyTypeId, strAllergy, strSeverity, strReaction, strAllergyType, bActive, nExternalID, bMedication, nReactionId, nSeverityId, strComments, nCompositeAllergyId, strDrugDbTypeId, dataAccessClient));
                }
            }
        }

        public HL7ClinicalAllergiesSegments(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
        {
            // Occurrences are counted from 1 to match what getHL7Field expects.
            int nCountCurrentMessage = HL7Segment.CountMessageLines(messageText, "AL1");

            for (int i = 1; i <= nCountCurrentMessage; i++)
            {
                this.Add(new HL7ClinicalAllergiesSegment(messageText, i, hl7MessageServer, nPatientId, dataAccessClient));
            }
        }

        /// <summary>
        /// So we have two ways now to find stuff if the thing already exists in the database
        /// through the CAllergyID and also the ExternalID. We need to associate an allergy
        /// with one message. Maybe the message did not set the allergy ID for some
        /// reason, but the external ID might help it determine an exact match.
        /// </summary>
        /// <param name="iExternalID"></param>
        /// <param name="iAllergyID"></param>
        /// <returns></returns>
        public HL7ClinicalAllergiesSegment FindByExternalID(int iExternalID, int iAllergyID)
        {
            HL7ClinicalAllergiesSegment clinicalallergysegment = null;

            // The external id takes priority. If several segments match, the last one wins because
            // the loop does not break.
            if (iExternalID > 0)
            {
                //first search for the allergy with an external ID first
                foreach (HL7ClinicalAllergiesSegment al in this)
                {
                    if ((int)al.ExternalID.Value == iExternalID)
                        clinicalallergysegment = al;
                }
            }

            //now if we searched and found an allergy, just return it now...
            if (clinicalallergysegment != null)
            {
                return clinicalallergysegment;
            }

            //not found, try allergy ID...
            if (iAllergyID > 0)
            {
                foreach (HL7ClinicalAllergiesSegment al in this)
                {
                    if ((int)al.CAllergyId.Value == iAllergyID)
                        clinicalallergysegment = al;
                }
            }

            return clinicalallergysegment;
        }
    }
}
