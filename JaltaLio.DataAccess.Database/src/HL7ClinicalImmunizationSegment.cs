/*
 * Moves a patient's immunizations between database rows and HL7 VAC lines. One constructor takes
 * the values of a stored row and the other reads a numbered VAC line from message text. Both end
 * in Fill, which registers the typed fields with the base segment. A segment read from a message
 * marks as modified only the fields for which it found a value. The list class builds one segment
 * per stored row of a patient or per VAC line of a message, and can pick a segment by its external
 * id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Maps one immunization between a ClinicalImmunizations row and one VAC line of an HL7
    /// message: VAC|seq|VaccineName|VaccineStartDate and, for service type 9,
    /// |CImmunizationId|ExternalId (the layout getVACLine writes).
    /// </summary>
    public class HL7ClinicalImmunizationSegment : HL7Segment
    {
        /// <summary>
        /// Sets the table and key column the base segment works on; both constructors call this
        /// before anything else.
        /// </summary>
        private void Initialize()
        {
            table = "ClinicalImmunizations";
            idField = "CImmunizationId";
        }

        /// <summary>
        /// Column names that the fields are registered under; FIELDS_DESCRIPTION holds the matching
        /// display labels in the same order.
        /// </summary>
        private class FIELDS
        {
            public static string CImmunizationId = "CImmunizationId";
            public static string PatientId = "PatientId";
            public static string VaccineId = "VaccineId";
            public static string VaccineName = "VaccineName";
            public static string VaccineStartDate = "VaccineStartDate";
            public static string ExternalID = "ExternalID";
        }

        private class FIELDS_DESCRIPTION
        {
            public static string CImmunizationId = "Clinical Immunization Id";
            public static string PatientId = "Patient Id";
            public static string VaccineId = "Vaccine Id";
            public static string VaccineName = "Vaccine";
            public static string VaccineStartDate = "Date";
            public static string ExternalID = "External Id";
        }

        public HL7Field CImmunizationId;
        public HL7Field PatientId;
        public HL7Field VaccineId;
        public HL7Field VaccineName;
        public HL7Field VaccineStartDate;
        public HL7Field ExternalID;

        private int nCImmunizationId;
        private int nPatientId;
        private int nVaccineId;
        private string strVaccineName = "";
        /// <summary>
        /// Years of 1900 or earlier mean "no date".
        /// </summary>
        private DateTime dtVaccineStartDate = new DateTime(1900, 1, 1);
        private int nExternalID;

        /// <summary>
        /// Builds a segment from a stored row; nothing is marked modified.
        /// </summary>
        public HL7ClinicalImmunizationSegment(int nCImmunizationId, int nPatientId, string strVaccineName, DateTime dtVaccineStartDate, int nExternalID, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            // The base id and the private key copy start out equal here, and Save keeps them equal
            // afterwards.
            id = nCImmunizationId;
            this.nCImmunizationId = nCImmunizationId;
            this.nPatientId = nPatientId;
            this.strVaccineName = strVaccineName;
            this.dtVaccineStartDate = dtVaccineStartDate;
            this.nExternalID = nExternalID;
            Fill();
        }

        /// <summary>
        /// Reads the VAC line numbered ocurrence (from 1). The vaccine is stored by the id of its
        /// name; a name the vaccine list does not hold leaves the vaccine unchanged.
        /// </summary>
        public HL7ClinicalImmunizationSegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            setHL7MessageLines(messageText);
            this.nPatientId = nPatientId;
            // Field 2 is the vaccine name. An empty name skips the lookup and leaves the vaccine
            // id at 0.
            this.strVaccineName = getHL7Field("VAC", 2, 0, ocurrence);
            if (strVaccineName.Length > 0)
                this.nVaccineId = _dataAccessClient.Vaccines.GetIdByName(strVaccineName);
            DateTime dt;
            // Only an exact eight-digit yyyyMMdd value is taken. Anything else keeps the 1900
            // default, which the modified check below treats as no date.
            if (DateTime.TryParseExact(getHL7Field("VAC", 3, 0, ocurrence), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                this.dtVaccineStartDate = dt;
            // Only for the MyPrinoRix service type does the line carry the row id and the external
            // id. For other types both stay 0, and so does id.
            if (hl7MessageServer.servicetype == (int)ServiceType.MyPrinoRix)
            {
                this.nCImmunizationId = HL7Data.intParse(getHL7Field("VAC", 4, 0, ocurrence));
                this.nExternalID = HL7Data.intParse(getHL7Field("VAC", 5, 0, ocurrence));
            }

            this.id = nCImmunizationId;
            Fill();

            // Marking comes after Fill because Fill creates the field objects. A zero vaccine id,
            // a 1900 date or a zero external id leaves that field unmarked; the patient id and the
            // name are never marked.
            if (nVaccineId > 0) VaccineId.SetAsModified();
            if (dtVaccineStartDate.Year > 1900) VaccineStartDate.SetAsModified();
            if (nExternalID > 0) ExternalID.SetAsModified();
        }

        private void Fill()
        {
            CImmunizationId = addField(new HL7Field(FIELDS.CImmunizationId, FIELDS_DESCRIPTION.CImmunizationId, nCImmunizationId));
            PatientId = addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, nPatientId));
            VaccineId = addField(new HL7Field(FIELDS.VaccineId, FIELDS_DESCRIPTION.VaccineId, nVaccineId));
            // The name is written out in the VAC line and saved through VaccineId.
            VaccineName = addField(new HL7Field(FIELDS.VaccineName, FIELDS_DESCRIPTION.VaccineName, strVaccineName, true));
            VaccineStartDate = addField(new HL7Field(FIELDS.VaccineStartDate, FIELDS_DESCRIPTION.VaccineStartDate, dtVaccineStartDate));
            ExternalID = addField(new HL7Field(FIELDS.ExternalID, FIELDS_DESCRIPTION.ExternalID, nExternalID));
        }

        /// <summary>
        /// Copies the id that base.Save leaves back into the private key and the CImmunizationId
        /// field, so later reads of either match the row.
        /// </summary>
        public override void Save()
        {
            base.Save();
            nCImmunizationId = id;
            CImmunizationId.Value = id;
        }
    }

    /// <summary>
    /// The immunization segments of one patient, loaded from the database or read from the VAC
    /// lines of a message.
    /// </summary>
    public class HL7ClinicalImmunizationsSegments : List<HL7Segment>
    {
        public HL7ClinicalImmunizationsSegments(int nPatientId, DataAccessClient dataAccessClient)
        {
            // A null DataSet or one without tables gives an empty list.
            DataSet ds = dataAccessClient.ClinicalImmunizations.GetByPatientId(nPatientId, true, true);
            if (ds != null && ds.Tables.Count > 0)
                foreach (DataRow dr in ds.Tables[0].Rows)
                    Add(new HL7ClinicalImmunizationSegment(Convert.ToInt32(dr["cimmunizationid"]), nPatientId, Convert.ToString(dr["VaccineName"]),
                        dr.IsNull("VaccineStartDate") ? new DateTime(1900, 1, 1) : Convert.ToDateTime(dr["VaccineStartDate"]),
                        dr.IsNull("ExternalID") ? 0 : Convert.ToInt32(dr["ExternalID"]), dataAccessClient));
        }

        public HL7ClinicalImmunizationsSegments(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
        {
            // Occurrences are counted from 1, so three VAC lines give segments for occurrences 1,
            // 2 and 3; a message with none gives an empty list.
            int ocurrences = HL7Segment.CountMessageLines(messageText, "VAC");
            for (int ocurrence = 1; ocurrence <= ocurrences; ocurrence++)
                Add(new HL7ClinicalImmunizationSegment(messageText, ocurrence, hl7MessageServer, nPatientId, dataAccessClient));
        }

        /// <summary>
        /// The last segment whose ExternalID matches, or null.
        /// </summary>
        public HL7ClinicalImmunizationSegment FindByExternalID(int iExternalID)
        {
            HL7ClinicalImmunizationSegment segment = null;
            // Each item is cast to the immunization type. The loop goes on after a match, so if
            // two segments have ExternalID 7, the second is returned.
            foreach (HL7ClinicalImmunizationSegment s in this)
                if ((int)s.ExternalID.Value == iExternalID)
                    segment = s;
            return segment;
        }
    }
}
