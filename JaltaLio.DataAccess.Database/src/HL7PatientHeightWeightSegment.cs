/*
 * Carries a patient's height, as feet and inches, and weight, and records them as a new
 * vital-signs entry when they differ from the latest stored values. One constructor loads the
 * stored height and weight for a patient; the other reads them from the MHW segment of a message
 * and flags all three measurement fields as modified. Save recombines height into a single total,
 * derives BMI and BSA, and inserts a row only on a change.
 */
using System;

namespace JaltaLio.DataAccess.Database
{
    public class HL7PatientHeightWeightSegment : HL7Segment
    {
        /// <summary>
        /// Supplies the name argument for each HL7Field; FIELDS_DESCRIPTION supplies the
        /// description and currently holds the same text.
        /// </summary>
        private class FIELDS
        {
            public static string PatientId = "PatientId";
            public static string HeightFeet = "HeightFeet";
            public static string HeightInches = "HeightInches";
            public static string Weight = "Weight";
        }

        private class FIELDS_DESCRIPTION
        {
            public static string PatientId = "PatientId";
            public static string HeightFeet = "HeightFeet";
            public static string HeightInches = "HeightInches";
            public static string Weight = "Weight";
        }

        public HL7Field PatientId;
        public HL7Field HeightFeet;
        public HL7Field HeightInches;
        public HL7Field Weight;

        private int nPatientId;
        private int nHeightFeet;
        private int nHeightInches;
        private int nWeight;

        private void Initialize()
        {
            this.table = "ClinicalVitalSigns";
            this.idField = "PatientId";
        }

        public HL7PatientHeightWeightSegment(int patientId, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            this.Initialize();
            this.id = patientId;
            this.nPatientId = patientId;
            // The stored height is one total split into feet and inches; a total of 70 gives 5
            // feet and 10 inches.
            this.nWeight = Convert.ToInt32(this._dataAccessClient.ClinicalVitalSigns.GetWeigthByPatientId(this.nPatientId, ""));
            var nHeight = Convert.ToInt32(this._dataAccessClient.ClinicalVitalSigns.GetHeigthByPatientId(this.nPatientId, ""));
            this.nHeightFeet = nHeight / 12;
            this.nHeightInches = nHeight % 12;

            this.Fill();
        }

        public HL7PatientHeightWeightSegment(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            this.Initialize();
            this.setHL7MessageLines(messageText);
            var strHeightFeet = this.getHL7Field("MHW", 1, 0);
            var strHeightInches = this.getHL7Field("MHW", 2, 0);
            var strWeight = this.getHL7Field("MHW", 3, 0);
            // Empty MHW fields leave the value at 0; a non-empty, non-numeric value makes
            // Convert.ToInt32 throw.
            if (strHeightFeet.Length > 0)
            {
                this.nHeightFeet = Convert.ToInt32(strHeightFeet);
            }
            if (strHeightInches.Length > 0)
            {
                this.nHeightInches = Convert.ToInt32(strHeightInches);
            }
            if (strWeight.Length > 0)
            {
                this.nWeight = Convert.ToInt32(strWeight);
            }
            this.id = nPatientId;
            this.nPatientId = nPatientId;
            this.Fill();
            // All three measurements are flagged even when the message left them empty and they
            // stay 0.
            HeightFeet.SetAsModified();
            HeightInches.SetAsModified();
            Weight.SetAsModified();
        }

        private void Fill()
        {
            this.PatientId = this.addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, this.nPatientId, true));
            this.HeightFeet = this.addField(new HL7Field(FIELDS.HeightFeet, FIELDS_DESCRIPTION.HeightFeet, this.nHeightFeet, true));
            this.HeightInches = this.addField(new HL7Field(FIELDS.HeightInches, FIELDS_DESCRIPTION.HeightInches, this.nHeightInches, true));
            this.Weight = this.addField(new HL7Field(FIELDS.Weight, FIELDS_DESCRIPTION.Weight, this.nWeight, true));
        }

        public override void Save()
        {
            // Values are read back from the HL7Field objects, not from the private members, and
            // compared with the stored latest values.
            var nPatientId = (int)this.PatientId.Value;
            var nWeight = Convert.ToInt32(this._dataAccessClient.ClinicalVitalSigns.GetWeigthByPatientId(nPatientId, ""));
            var nHeight = Convert.ToInt32(this._dataAccessClient.ClinicalVitalSigns.GetHeigthByPatientId(nPatientId, ""));

            // Feet and inches recombine into one total; 5 and 10 give 70.
            var nNewHeight = Convert.ToInt32(this.HeightFeet.Value) * 12 + Convert.ToInt32(this.HeightInches.Value);
            var nNewWeight = Convert.ToInt32(this.Weight.Value);

            if (nPatientId > 0)
            {
                // A new vital-signs row is inserted only when height or weight changed.
                if (nHeight != nNewHeight || nWeight != nNewWeight)
                {
                    var nBSA = 0.0;
                    var nBMI = 0.0;
                    var nCM = (double)nNewHeight;
                    var nKG = (double)nNewWeight;
                    // nLBSKG is the weight divided by 2.2; the en-AU formulas multiply it by 2.2
                    // again, which restores the original weight value.
                    var nLBSKG = (double)nKG / 2.2;
                    var strCultureCode = "";
                    var nCultureId = this._dataAccessClient.GlobalSettings.GetCultureIdById();
                    var rCulture = this._dataAccessClient.Cultures.GetById(nCultureId);
                    if (rCulture != null)
                    {
                        strCultureCode = Convert.ToString(rCulture["Code"]);
                    }
                    // For en-AU the height total is divided by 2.54 before the formulas; other
                    // cultures use it unchanged. A zero height skips both, leaving BMI and BSA at
                    // 0.
                    if (strCultureCode == "en-AU")
                    {
                        if (nCM != 0)
                        {
                            nBMI = (nLBSKG * 2.2 * 703) / (nCM / 2.54) / (nCM / 2.54);
                            nBSA = Math.Sqrt((nCM / 2.54) * (nLBSKG * 2.2) / 3131);
                        }
                    }
                    else
                    {
                        if (nNewHeight != 0)
                        {
                            // For height 70 and weight 150: BMI is 150 × 703 / 70 / 70 ≈ 21.52,
                            // rounded to 21.5; BSA is √(70 × 150 / 3131) ≈ 1.8313, rounded to
                            // 1.831.
                            nBMI = (nKG * 703) / nNewHeight / nNewHeight;
                            nBSA = Math.Sqrt((nNewHeight * nKG) / 3131.0);
                        }
                    }

                    nBMI = Math.Round(nBMI, 1);
                    nBSA = Math.Round(nBSA, 3);
                    var now = this._dataAccessClient.JaltaLioClock.GetServerDateTime();
                    var nVitalId = this._dataAccessClient.ClinicalVitalSigns.Insert(nPatientId, now, nNewHeight, nNewWeight, 0, 0, 0, 0, 0,
                        "", nBMI, nBSA,
                        0, nCM, nLBSKG, 0,
                        this.getPatientAge(nPatientId), this.getPatientAgeInMonths(nPatientId),
                        0, 0, 0, 0, 0);

                    // The new row's id is published to the tracing client only when one is
                    // configured.
                    _dataAccessClient.TracingClient?.SetParameter(JaltaLio.Tracing.TracingParameter.CurrentClinicalVitalSignId, nVitalId);
                }
            }
        }
    }
}
