/*
 * Builds the list of consent-form segments for one patient, either from the patient's consent
 * documents in the database or from the ZCF lines of an HL7 message, and searches it. Every
 * element is an HL7PatientConsentFormsSegment, so each lookup casts the items to that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class HL7PatientConsentFormsSegmentList : List<HL7Segment>
    {
        DataAccessClient _dataAccessClient;

        //Create from patientId
        public HL7PatientConsentFormsSegmentList(int nPatientId, DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;

            //Create a segment for each consent document stored in the database
            DataSet dsClinicalDocuments = dataAccessClient.ClinicalDocuments.GetConsentDocumentsByPatientId(nPatientId);

            // A missing data set, no tables or an empty first table leave the list empty;
            // otherwise each row becomes one segment.
            if (null != dsClinicalDocuments && dsClinicalDocuments.Tables.Count > 0 && dsClinicalDocuments.Tables[0].Rows.Count > 0)
                foreach (DataRow drClinicalDocuments in dsClinicalDocuments.Tables[0].Rows)
                {
                    Add(new HL7PatientConsentFormsSegment(nPatientId, drClinicalDocuments, dataAccessClient));
                }
        }

        //Create from hl7MessageServer stream
        public HL7PatientConsentFormsSegmentList(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;
            //Get the number of lines present on this segment collection
            int lineCount = HL7Segment.CountMessageLines(messageText, "ZCF");
            // Occurrences are numbered from 1, so loop index i is passed as i + 1.
            for (int i = 0; i < lineCount; i++)
            {
                //Create a segment that contains a single line of the segment
                Add(new HL7PatientConsentFormsSegment(messageText, i + 1, hl7MessageServer, nPatientId, dataAccessClient));
            }
        }

        /// <summary>
        /// The scan never stops early, so when several segments share a form id the last one wins;
        /// null is returned when none matches.
        /// </summary>
        public HL7PatientConsentFormsSegment FindByFormId(int nFormId)
        {
            //Loop trouhg all HL7Segment(Clinical Documents) objects on this list and see if any of then have the provided Id
            HL7PatientConsentFormsSegment clinicalDocument = null;
            foreach (HL7PatientConsentFormsSegment curClinicalDocument in this)
                if ((int)curClinicalDocument.FormId.Value == nFormId)
                    clinicalDocument = curClinicalDocument;

            return clinicalDocument;
        }

        public HL7PatientConsentFormsSegment FindMPNFormByFormAndDateSigned(string strFormName, HL7Field hSignedDate)
        {
            HL7PatientConsentFormsSegment clinicalDocument = null;

            // A failure reading or converting a value ends the search with null, because the only
            // assignment is followed at once by a break.
            try
            {
                string formName;
                DateTime signedDate = Convert.ToDateTime(hSignedDate.Value);
                foreach (HL7PatientConsentFormsSegment curClinicalDocument in this)
                {
                    formName = curClinicalDocument.FormName.Value.ToString();
                    if (formName.StartsWith("MPN-"))
                    {
                        // Every "MPN-R" and "MPN-O" is removed and the rest trimmed, so "MPN-R
                        // Consent" compares as "Consent"; a prefix like "MPN-X" stays in the name.
                        formName = formName.Replace("MPN-R", "").Trim();
                        formName = formName.Replace("MPN-O", "").Trim();
                        if (formName == strFormName && signedDate == Convert.ToDateTime(curClinicalDocument.DateSigned.Value))
                        {
                            clinicalDocument = curClinicalDocument;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return clinicalDocument;
        }

        public string getIDList()
        {
            // Always returns an empty string for this list.
            return "";
        }
    }
}
