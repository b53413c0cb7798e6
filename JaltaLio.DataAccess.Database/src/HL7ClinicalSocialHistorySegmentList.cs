using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Social history segments for one patient, built from database rows or from ZSH message lines.
    /// </summary>
    public class HL7ClinicalSocialHistorySegmentList : List<HL7Segment>
    {
        //Create from patientId
        public HL7ClinicalSocialHistorySegmentList(int nPatientId, DataAccessClient dataAccessClient)
        {
            //Create a segment for each social history entry stored in the database
            DataSet dsClinicalSocialHistorySegment = dataAccessClient.ClinicalSocialHistory.GetByPatientId(nPatientId);

            if (null != dsClinicalSocialHistorySegment && dsClinicalSocialHistorySegment.Tables.Count > 0)
                foreach (DataRow drClinicalSocialHistorySegment in dsClinicalSocialHistorySegment.Tables[0].Rows)
                {
                    // Rows whose comments equal "none indicated", in any letter case, are skipped.
                    // A null comment becomes an empty string and the row is kept.
                    if (Convert.ToString(drClinicalSocialHistorySegment["comments"]).ToLower() != "none indicated")
                        Add(new HL7ClinicalSocialHistorySegment(nPatientId, drClinicalSocialHistorySegment, dataAccessClient));
                }
        }

        //Create from hl7MessageServer stream
        public HL7ClinicalSocialHistorySegmentList(string messageText, HL7MessageServerConfig hl7MessageServer, int patientId, DataAccessClient dataAccessClient)
        {
            //Get the number of lines present on this segment collection
            int lineCount = HL7Segment.CountMessageLines(messageText, "ZSH", "");
            for (int i = 0; i < lineCount; i++)
            {
                //Create a segment that contains a single line of the segment
                Add(new HL7ClinicalSocialHistorySegment(messageText, i + 1, hl7MessageServer, patientId, dataAccessClient));
            }
        }

        /// <summary>
        /// Matches on the record id first. If none matches, the first segment whose MyJaltaLioId equals
        /// nMyJaltaLioId gets its ClinicalSocialHistoryId overwritten with the record id. Nothing is searched
        /// when the record id is 0 or less.
        /// </summary>
        public HL7ClinicalSocialHistorySegment Find(int nClinicalSocialHistoryId, int nMyJaltaLioId)
        {
            //Loop trouhg all HL7Segment(Clinical Documents) objects on this list and see if any of then have the provided Id and update them accordinly
            HL7ClinicalSocialHistorySegment clinicalDocument = null;
            if (0 < nClinicalSocialHistoryId)
            {
                // The loop stops at the first segment with the record id.
                foreach (HL7ClinicalSocialHistorySegment curClinicalDocument in this)
                {
                    if ((int)curClinicalDocument.ClinicalSocialHistoryId.Value == nClinicalSocialHistoryId)
                    {
                        clinicalDocument = curClinicalDocument;
                        break;
                    }
                }
            }
            // This second pass rewrites the first segment with the given MyJaltaLioId.
            if (null == clinicalDocument && 0 < nClinicalSocialHistoryId)
            {
                foreach (HL7ClinicalSocialHistorySegment curClinicalDocument in this)
                {
                    if ((int)curClinicalDocument.ClinicalSocialHistoryId.Value == nClinicalSocialHistoryId)
                        clinicalDocument = curClinicalDocument;
                    else if ((int)curClinicalDocument.MyJaltaLioId.Value == nMyJaltaLioId)
                    {
                        curClinicalDocument.ClinicalSocialHistoryId.Value = nClinicalSocialHistoryId;
                        clinicalDocument = curClinicalDocument;
                        break;
                    }
                }
            }

            return clinicalDocument;
        }

        /// <summary>
        /// Returns the positive record ids joined with ", ", for example "12, 15". It returns an
        /// empty string when there are none.
        /// </summary>
        public string getIDList()
        {
            string strClinicalSocialHistoryIDList = "";
            foreach (HL7ClinicalSocialHistorySegment curClinicalDocument in this)
                if (Convert.ToInt32(curClinicalDocument.ClinicalSocialHistoryId.Value) > 0)
                {
                    if (strClinicalSocialHistoryIDList != "")
                        strClinicalSocialHistoryIDList += ", ";
                    strClinicalSocialHistoryIDList += curClinicalDocument.ClinicalSocialHistoryId.Value.ToString();
                }
            return strClinicalSocialHistoryIDList;
        }
    }
}
