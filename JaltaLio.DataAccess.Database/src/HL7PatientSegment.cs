/*
 * Builds the HL7 patient segment for the Patients table, either from a stored patient or from an
 * incoming PID message. The id constructor copies the patient row into private fields and derives
 * the death-date pair. It also works out four no-selection flags from the allergy, medication,
 * hospitalization and surgery queries. The message constructor picks one of two PID parsers by the
 * server's service type. Each parser resolves the patient id through a chain of lookups, calls
 * Fill, and then marks as modified the fields the message supplied. Save writes through the base
 * class and copies id back into PatientId.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class HL7PatientSegment : HL7Segment
    {
        /// <summary>
        /// Field keys; the first ten are also the Patients row columns read in the id constructor.
        /// </summary>
        private class FIELDS
        {
            public static string PatientId = "PatientId";
            public static string LastName = "LastName";
            public static string FirstName = "FirstName";
            public static string DOB = "DOB";
            public static string CreateDate = "CreateDate";
            public static string MxRegisterId = "MxRegisterId";
            public static string MyJaltaLioId = "MyJaltaLioId";
            public static string LastUpdated = "LastUpdated";
            public static string LastSent = "LastSent";
            public static string DeathDate = "DeathDate";
            public static string DeathDateNullable = "DeathDateNullable";
            public static string DeathDateDefined = "DeathDateDefined";
            public static string AllergiesNoSelection = "AllergiesNoSelection";
            public static string MedicationsNoSelection = "MedicationsNoSelection";
            public static string HospitalizationNoSelection = "HospitalizationNoSelection";
            public static string SurgeryNoSelection = "SurgeryNoSelection";

        }
        public HL7Field PatientId;
        public HL7Field LastName;
        public HL7Field FirstName;
        public HL7Field DOB;
        public HL7Field CreateDate;
        public HL7Field MxRegisterId;
        public HL7Field LastUpdated;
        public HL7Field LastSent;
        public HL7Field DeathDate;
        public HL7Field MyJaltaLioId;
        public HL7Field DeathDateNullable;
        public HL7Field DeathDateDefined;
        public HL7Field AllergiesNoSelection;
        public HL7Field MedicationsNoSelection;
        public HL7Field HospitalizationNoSelection;
        public HL7Field SurgeryNoSelection;

        /// <summary>
        /// Display labels passed to each HL7Field along with its key.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string PatientId = "Patient Id (Internal)";
            public static string LastName = "Last Name";
            public static string FirstName = "First Name";
            public static string DOB = "DOB";
            public static string CreateDate = "Created Date";
            public static string MxRegisterId = "Mx Register Id";
            public static string LastUpdated = "Last Updated";
            public static string LastSent = "Last Sent";
            public static string DeathDate = "Death Date";
            public static string MyJaltaLioId = "My JaltaLio Patient Id";
            public static string DeathDateNullable = "Death Date Nullable";
            public static string DeathDateDefined = "Death Date Defined";
            public static string AllergiesNoSelection = "Allergies No Selection";
            public static string MedicationsNoSelection = "Medications No Selection";
            public static string HospitalizationNoSelection = "Hospitalization No Selection";
            public static string SurgeryNoSelection = "Surgery No Selection";
        }


        /// <summary>
        /// Points the base segment at the Patients table keyed by PatientId; both constructors call
        /// it first.
        /// </summary>
        void Initialize()
        {
            table = "Patients";
            idField = "PatientId";
        }

        string strLastName = string.Empty;
        string strFirstName = string.Empty;
        /// <summary>
        /// The 1900-01-01 default marks an unset date; later checks use Year &gt; 1900 to tell a
        /// real date from this default.
        /// </summary>
        DateTime dtDOB = new DateTime(1900, 1, 1);
        DateTime dtCreateDate = new DateTime(1900, 1, 1);
        int nMxRegisterId = 0;
        DateTime dtLastUpdated = new DateTime(1900, 1, 1);
        DateTime dtLastSent = new DateTime(1900, 1, 1);
        DateTime dtDeathDate = new DateTime(1900, 1, 1);
        int nMyJaltaLioId = 0;
        int nPatientId = 0;
        /// <summary>
        /// Stays null until a death date is known, then holds the boxed DateTime;
        /// strDeathDateDefined switches from N to Y at the same moment.
        /// </summary>
        object dtDeathDateNullable = null;
        string strDeathDateDefined = "N";

        /// <summary>
        /// A true flag means nothing is recorded for that category.
        /// </summary>
        bool bAllergiesNoSelection = false;
        bool bMedicationsNoSelection = false;
        bool bHospitalizationNoSelection = false;
        bool bSurgeryNoSelection = false;

        public HL7PatientSegment(int patientId, JaltaLio.DataAccess.Database.DataAccessClient dataAccessClient ) : base( dataAccessClient)
        {
            Initialize();

            // id takes the requested value even when no row is found, while nPatientId stays 0 in
            // that case.
            id = patientId;

            // When no row comes back, every copied field keeps its default.
            DataRow rowPatient = _dataAccessClient.Patients.GetByPatientId(patientId, false);
            if (rowPatient != null)
            {
                 nPatientId = Convert.ToInt32(rowPatient[FIELDS.PatientId]);
                 strLastName = Convert.ToString(rowPatient[FIELDS.LastName]);
                 strFirstName = Convert.ToString(rowPatient[FIELDS.FirstName]);
                 dtDOB = Convert.ToDateTime(rowPatient[FIELDS.DOB]);
                 dtCreateDate = Convert.ToDateTime(rowPatient[FIELDS.CreateDate]);
                 nMxRegisterId = Convert.ToInt32(rowPatient[FIELDS.MxRegisterId]);
                 dtLastUpdated = Convert.ToDateTime(rowPatient[FIELDS.LastUpdated]);
                 dtLastSent = Convert.ToDateTime(rowPatient[FIELDS.LastSent]);
                 dtDeathDate = Convert.ToDateTime(rowPatient[FIELDS.DeathDate]);
                 nMyJaltaLioId = Convert.ToInt32(rowPatient[FIELDS.MyJaltaLioId]);
            }

            // Any stored year after 1900 counts as a death date; the 1900-01-01 default, including
            // the case of a missing row, leaves the nullable date null and the flag N.
            if (dtDeathDate.Year > 1900)
            {
                dtDeathDateNullable = dtDeathDate;
                strDeathDateDefined = "Y";
            }

            // Table 0 carries AllergyCount and table 1 carries MedicationCount; each flag starts
            // true and turns false only when the first row's count is above 0. For example,
            // AllergyCount 2 gives false and 0 gives true.
            DataSet allergyStatus = _dataAccessClient.ClinicalAllergies.GetNoSelectionsInfoForHL7(patientId);

            bAllergiesNoSelection = true;
            if ((null != allergyStatus) && (allergyStatus.Tables[0].Rows.Count > 0))
            {
                bAllergiesNoSelection = Convert.ToInt32(allergyStatus.Tables[0].Rows[0]["AllergyCount"]) > 0 ? false : true;
            }

            bMedicationsNoSelection = true;
            // A null data set or an empty table leaves the flag true.
            if ((null != allergyStatus) && (allergyStatus.Tables[1].Rows.Count > 0))
            {
                bMedicationsNoSelection = Convert.ToInt32(allergyStatus.Tables[1].Rows[0]["MedicationCount"]) > 0 ? false : true;
            }

            bHospitalizationNoSelection = true;
            // These two queries use nPatientId from the loaded row rather than the patientId
            // argument, so without a row they run with 0; any returned row clears the flag.
            DataSet HospitalizationStatus = _dataAccessClient.ClinicalHospitalizations.GetByPatientId(nPatientId, true);
            if ((null != HospitalizationStatus) && (HospitalizationStatus.Tables[0].Rows.Count > 0))
            {
                bHospitalizationNoSelection = false;
            }

            bSurgeryNoSelection = true;
            DataSet SurgeryStatus = _dataAccessClient.ClinicalPastSurgeries.GetByPatientId(nPatientId);
            if ((null != SurgeryStatus) && (SurgeryStatus.Tables[0].Rows.Count > 0))
            {
                bSurgeryNoSelection = false;
            }

            // Fill comes last so it captures every value computed above.
            Fill();
        }


        /// <summary>
        /// Default PID parser: reads the name, birth date and death date, resolves the patient id,
        /// builds the fields and then marks the supplied ones modified.
        /// </summary>
        private void parseMessageDefault()
        {
            // PID-5 component 0 is the last name and component 1 is the first name.
            strLastName = getHL7Field("PID", 5, 0);
            strFirstName = getHL7Field("PID", 5, 1);

            string strDOB = getHL7Field("PID", 7, 0);
            // PID-7 must hold at least eight characters in YYYYMMDD order; they are rearranged to
            // YYYY-MM-DD before parsing, and a shorter value makes Substring throw
            // ArgumentOutOfRangeException.
            if ((strDOB != null) && (strDOB != ""))
            {
                dtDOB = DateTime.Parse(strDOB.Substring(0, 4) + "-" + strDOB.Substring(4, 2) + "-" + strDOB.Substring(6, 2));
            }

            // The default layout carries no register id, so it is reset to 0.
            nMxRegisterId = 0;


            string strDeathDate = getHL7Field("PID", 29, 0);
            string strDeathDateFlag = getHL7Field("PID", 30, 0);
            // The death date is taken only when PID-30 is exactly Y, and it needs the same
            // eight-character layout as PID-7.
            if ((strDeathDate != null) && (strDeathDate != "") && (strDeathDateFlag == "Y"))
            {
                dtDeathDate = DateTime.Parse(strDeathDate.Substring(0, 4) + "-" + strDeathDate.Substring(4, 2) + "-" + strDeathDate.Substring(6, 2));
                dtDeathDateNullable = dtDeathDate;
                strDeathDateDefined = "Y";
            }


            // Check for the patient by internal id
            string strPatientId = getHL7Field("PID", 2, 0);
            if (strPatientId.Length > 0)
            {
                // A non-numeric PID-2 is another system's identifier: it leaves the id 0, which
                // matches no patient, so the lookups by chart number and name still run.
                int.TryParse(strPatientId, out int iPatientId);


                DataRow patientById = _dataAccessClient.Patients.GetByPatientId(iPatientId, false);
                if (patientById != null)
                {
                    nPatientId = Convert.ToInt32(patientById["PatientId"]);
                }

            }

            // Check for the patient by patient number, if the patient id did not find any patient
            if (nPatientId < 1)
            {
                // PID-3 is looked up as a chart number only when the PID-2 lookup left nPatientId
                // below 1.
                string strPatientNumber = getHL7Field("PID", 3, 0);
                if (strPatientNumber.Length > 0)
                {
                    DataRow patientByNumber = _dataAccessClient.Patients.GetByPatientNumber(strPatientNumber);
                    if (patientByNumber != null)
                    {
                        nPatientId = Convert.ToInt32(patientByNumber["PatientId"]);
                    }
                }
            }

            // Check for the patient by last name + first name + DOB
            if (nPatientId < 1)
            {
                // This is the last fallback, and its result becomes the id whatever it is; a value
                // below 1 later marks the patient as new.
                nPatientId = _dataAccessClient.Patients.GetIdByLastNameAndFirstNameAndDob(strLastName, strFirstName, dtDOB);
            }

            // From here on, an id of 0 or less means no existing patient matched.
            id = nPatientId;

            // A new patient gets the server's current time as its creation date, and this happens
            // before Fill so that CreateDate picks it up.
            if (id <= 0) dtCreateDate = _dataAccessClient.JaltaLioClock.GetServerDateTime();

            // Fill must come before the SetAsModified calls below because it creates the HL7Field
            // objects they act on.
            Fill();

            // Only values the message supplied are marked: non-empty names, a birth or death year
            // after 1900, and CreateDate only for a new patient.
            if (strLastName.Length > 0)
            {
                LastName.SetAsModified();
            }

            if (strFirstName.Length > 0)
            {
                FirstName.SetAsModified();
            }

            if (dtDOB.Year > 1900)
            {
                DOB.SetAsModified();
            }

            if (id <= 0)
            {
                CreateDate.SetAsModified();
            }

            if (dtDeathDate.Year > 1900)
            {
                DeathDate.SetAsModified();
            }
        }

        /// <summary>
        /// Parses a PID segment from a MyJaltaLio source, where PID-3 holds the MyJaltaLio id instead
        /// of a chart number, so lookup falls from internal id straight to name plus birth date.
        /// </summary>
        private void parseMessageMyJaltaLio()
        {

            // Check for the patient by internal id
            string strPatientId = getHL7Field("PID", 2, 0);
            if (strPatientId.Length > 0)
            {
                // Unlike the default parser, Convert.ToInt32 throws FormatException on a
                // non-numeric PID-2, and only ids above 0 are looked up.
                int iPatientId = Convert.ToInt32(strPatientId);

                if (iPatientId > 0)
                {
                    DataRow patientById = _dataAccessClient.Patients.GetByPatientId(iPatientId, false);
                    if (patientById != null)
                    {
                        nPatientId = Convert.ToInt32(patientById["PatientId"]);
                    }
                }
            }



            nMxRegisterId = 0;


            nMyJaltaLioId = 0;
            // In this layout PID-3 is the MyJaltaLio id; Convert.ToInt32 throws on non-numeric
            // text, and an empty value leaves 0.
            string strMyJaltaLioId = getHL7Field("PID", 3, 0);
            if (strMyJaltaLioId.Length > 0)
            {
                nMyJaltaLioId = Convert.ToInt32(strMyJaltaLioId);
            }


            strLastName = getHL7Field("PID", 5, 0);
            strFirstName = getHL7Field("PID", 5, 1);

            string strDOB = getHL7Field("PID", 7, 0);
            if ((strDOB != null) && (strDOB != ""))
            {
                // The same eight-character YYYYMMDD rule applies as in the default parser.
                dtDOB = DateTime.Parse(strDOB.Substring(0, 4) + "-" + strDOB.Substring(4, 2) + "-" + strDOB.Substring(6, 2));
            }


            // This layout reads no death date, so the flag is fixed at N.
            strDeathDateDefined = "N";

            // Check for the patient by last name + first name + DOB
            if (nPatientId < 1)
            {
                nPatientId = _dataAccessClient.Patients.GetIdByLastNameAndFirstNameAndDob(strLastName, strFirstName, dtDOB);
            }

            id = nPatientId;

            // Fill runs before the SetAsModified calls, which need the HL7Field objects it
            // creates.
            Fill();

            if (id <= 0)
            {
                dtCreateDate = _dataAccessClient.JaltaLioClock.GetServerDateTime();
                CreateDate.SetAsModified();
            }

            if (strLastName.Length > 0)
            {
                LastName.SetAsModified();
            }

            if (strFirstName.Length > 0)
            {
                FirstName.SetAsModified();
            }

            if (dtDOB.Year > 1900)
            {
                DOB.SetAsModified();
            }

            if (dtDeathDate.Year > 1900)
            {
                DeathDate.SetAsModified();
            }

            // The MyJaltaLio id is marked modified only when PID-3 gave a positive number.
            if (nMyJaltaLioId > 0)
            {
                MyJaltaLioId.SetAsModified();
            }
        }


        public HL7PatientSegment(string messageText, HL7MessageServerConfig hl7MessageServer, JaltaLio.DataAccess.Database.DataAccessClient dataAccessClient) : base (dataAccessClient )
        {
            Initialize();

            setHL7MessageLines(messageText);


            // Service type 9 selects the MyJaltaLio layout; every other value uses the default PID
            // layout.
            if (hl7MessageServer.servicetype == 9) // MyJaltaLio HL7 Message
            {
                parseMessageMyJaltaLio();
            }
            else // Default HL7 Message
            {
                parseMessageDefault();
            }

        }

        /// <summary>
        /// Builds all sixteen fields from the private values and keeps each object returned by
        /// addField in its public field. Values are passed at construction, so later reassignments
        /// of the private fields do not reach these objects.
        /// </summary>
        private void Fill()
        {

            PatientId = addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, nPatientId, true));

            LastName = addField(new HL7Field(FIELDS.LastName, FIELDS_DESCRIPTION.LastName, strLastName));

            FirstName = addField(new HL7Field(FIELDS.FirstName, FIELDS_DESCRIPTION.FirstName, strFirstName));

            DOB = addField(new HL7Field(FIELDS.DOB, FIELDS_DESCRIPTION.DOB, dtDOB));

            CreateDate = addField(new HL7Field(FIELDS.CreateDate, FIELDS_DESCRIPTION.CreateDate, dtCreateDate));

            MxRegisterId = addField(new HL7Field(FIELDS.MxRegisterId, FIELDS_DESCRIPTION.MxRegisterId, nMxRegisterId));

            LastUpdated = addField(new HL7Field(FIELDS.LastUpdated, FIELDS_DESCRIPTION.LastUpdated, dtLastUpdated));

            LastSent = addField(new HL7Field(FIELDS.LastSent, FIELDS_DESCRIPTION.LastSent, dtLastSent));

            DeathDate = addField(new HL7Field(FIELDS.DeathDate, FIELDS_DESCRIPTION.DeathDate, dtDeathDate));

            MyJaltaLioId = addField(new HL7Field(FIELDS.MyJaltaLioId, FIELDS_DESCRIPTION.MyJaltaLioId, nMyJaltaLioId));
            DeathDateNullable = addField(new HL7Field(FIELDS.DeathDateNullable, FIELDS_DESCRIPTION.DeathDateNullable, dtDeathDateNullable, true));
            DeathDateDefined = addField(new HL7Field(FIELDS.DeathDateDefined, FIELDS_DESCRIPTION.DeathDateDefined, strDeathDateDefined, true));
            AllergiesNoSelection = addField(new HL7Field(FIELDS.AllergiesNoSelection, FIELDS_DESCRIPTION.AllergiesNoSelection, bAllergiesNoSelection, true));
            MedicationsNoSelection = addField(new HL7Field(FIELDS.MedicationsNoSelection, FIELDS_DESCRIPTION.MedicationsNoSelection, bMedicationsNoSelection, true));
            HospitalizationNoSelection = addField(new HL7Field(FIELDS.HospitalizationNoSelection, FIELDS_DESCRIPTION.HospitalizationNoSelection, bHospitalizationNoSelection, true));
            SurgeryNoSelection = addField(new HL7Field(FIELDS.SurgeryNoSelection, FIELDS_DESCRIPTION.SurgeryNoSelection, bSurgeryNoSelection, true));
        }


        /// <summary>
        /// base.Save runs first, and then PatientId takes whatever value id holds once the save has
        /// returned.
        /// </summary>
        public override void Save()
        {

            base.Save();

            PatientId.Value = id;
        }

    }
}
