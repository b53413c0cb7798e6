/*
 * Builds and saves a patient's medication segments, one HL7ClinicalMedicationSegment per entry,
 * loaded either from database rows or from the MED lines of an HL7 message text. FindByExternalID
 * looks up one segment, first by external id and then by CMedicationId. Save reassigns every
 * segment to the given patient before saving it.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class HL7ClinicalMedicationsSegments : List<HL7Segment>
    {
        public HL7ClinicalMedicationsSegments(int nPatientId, DataAccessClient dataAccessClient)
        {
            // Every column read below except DrugDBTypeID must exist in the returned table, and
            // each row becomes one segment in row order.
            DataTable dataTable = dataAccessClient.ClinicalMedications.GetForHL7(nPatientId);
            foreach (DataRow dataRow in dataTable.Rows)
            {
                int cMedicationId = Convert.ToInt32(dataRow["CMedicationId"]);
                int longTerm = Convert.ToInt32(dataRow["LongTerm"]);
                DateTime entryDate = Convert.ToDateTime(dataRow["EntryDate"]);
                DateTime expirationDate = Convert.ToDateTime(dataRow["ExpirationDate"]);
                string medName = Convert.ToString(dataRow["MedName"]);
                double strength = Convert.ToDouble(dataRow["strength"]);
                string strengthUnit = Convert.ToString(dataRow["StrengthUnit"]);
                double dose = Convert.ToDouble(dataRow["dose"]);
                string doseUnit = Convert.ToString(dataRow["DoseUnit"]);
                int routeId = Convert.ToInt32(dataRow["RouteId"]);
                int frequencyId = Convert.ToInt32(dataRow["FrequencyId"]);
                string prescriber = Convert.ToString(dataRow["Prescriber"]);
                int externalID = Convert.ToInt32(dataRow["ExternalID"]);
                int PhysDrugID = Convert.ToInt32(dataRow["DrugID"]);
                // DrugDBTypeID is optional: when the column is absent, an empty string is passed
                // to the segment instead.
                string drugDBTypeID = dataRow.Table.Columns.Contains("DrugDBTypeID") ? Convert.ToString(dataRow["DrugDBTypeID"]) : "";
                
                Add(new HL7ClinicalMedicationSegment(cMedicationId, nPatientId, longTerm, entryDate, expirationDate, medName, strength,
                                                     strengthUnit, dose, doseUnit, routeId, frequencyId, prescriber, externalID,
                                                     PhysDrugID, drugDBTypeID, dataAccessClient));
            }
        }

        public HL7ClinicalMedicationsSegments(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
        {
            int nMedLines = HL7Segment.CountMessageLines(messageText, "MED");

            // Occurrences are 1-based, so a message with three MED lines yields segments built
            // from occurrences 1, 2 and 3.
            for (int i = 1; i <= nMedLines; i++)
            {
                Add(new HL7ClinicalMedicationSegment(messageText, i, hl7MessageServer, nPatientId, dataAccessClient));
            }
        }
        
        public HL7ClinicalMedicationSegment FindByExternalID(int iExternalID, int nCMedicationId)
        {
            HL7ClinicalMedicationSegment med = null;

            // The loop has no break, so when several segments share the external id, the last one
            // in the list is returned.
            foreach (HL7ClinicalMedicationSegment medSegment in this)
            {
                if ((int)medSegment.ExternalId.Value == iExternalID)
                {
                    med = medSegment;
                }
            }
            // if not found by externalid, try with cmedicationid
            if (med == null && nCMedicationId > 0)
            {
                // This fallback runs only for a positive nCMedicationId; with zero or less, an
                // external-id miss returns null. Here too the last match wins.
                foreach (HL7ClinicalMedicationSegment clinSegment in this)
                {
                    if ((int)clinSegment.CMedicationId.Value == nCMedicationId)
                    {
                        med = clinSegment;
                    }
                }
            }

            return med;
        }

        public void Save(int nPatientId)
        {
            foreach (HL7ClinicalMedicationSegment med in this)
            {
                // Overwriting the patient id makes each row save under the caller's patient, e.g.
                // a segment holding 0 is saved as patient 42 when nPatientId is 42.
                if ((int)med.PatientId.Value != nPatientId)
                    med.PatientId.Value = nPatientId;

                med.Save();
            }
        }
    }
}
