/*
 * Builds the list of insurance segments for one patient, either from the patient's insurance rows
 * in the database or from the IN1 lines of an HL7 message, and looks segments up by id. For
 * database rows, the policy data comes from the insurance row itself. The insured party's details
 * come from a source picked by InsuredType: the same row, the responsible-party record, or the
 * patient's own records. Those supporting records are fetched only when first needed and reused
 * for later rows once found. Every element is built as an HL7PatientInsuranceSegment, which the
 * Find methods rely on when they cast each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Although typed on the base segment class, this list only receives HL7PatientInsuranceSegment
    /// items from both constructors.
    /// </summary>
    public class HL7PatientInsuranceSegments : List<HL7Segment>
    {
        //Create from patientId
        public HL7PatientInsuranceSegments(int nPatientId, DataAccessClient dataAccessClient)
        {
            // Supporting rows are fetched on demand and kept across loop iterations, so several
            // policies of the same insured type trigger each lookup once; a null result is not
            // kept and is queried again for the next row.
            DataRow rowPatientRespPartyData = null;
            DataRow rowPatientPersInfoData = null;
            DataRow rowPatientPresAddrData = null;
            DataRow rowPatientEmployerData = null;
            DataRow rowPatientPersonalDoctorsData = null;

            //Create a segment for each Patient Insurance
            DataSet dsPatientInsurance = dataAccessClient.PatientInsurance.GetByPatientId(nPatientId);
            // A missing data set or one without tables yields an empty list; an empty first table
            // simply adds nothing.
            if (null != dsPatientInsurance && dsPatientInsurance.Tables.Count > 0)
                foreach (DataRow drPatientInsurance in dsPatientInsurance.Tables[0].Rows)
                {
                    int InsuranceType = Convert.ToInt32(drPatientInsurance["InsuranceType"]);
                    string Company = Convert.ToString(drPatientInsurance["Company"]);
                    string Code = Convert.ToString(drPatientInsurance["Code"]);
                    string PatientNumber = Convert.ToString(drPatientInsurance["Policy"]);
                    string Group = Convert.ToString(drPatientInsurance["InsGroup"]);
                    string Address = Convert.ToString(drPatientInsurance["Address"]);
                    string City = Convert.ToString(drPatientInsurance["City"]);
                    string State = Convert.ToString(drPatientInsurance["State"]);
                    string Country = Convert.ToString(drPatientInsurance["Country"]);
                    string Zip = Convert.ToString(drPatientInsurance["Zip"]);
                    string Zip4 = Convert.ToString(drPatientInsurance["Zip4"]);
                    string Phone = Convert.ToString(drPatientInsurance["Phone"]);
                    string Fax = Convert.ToString(drPatientInsurance["Fax"]);
                    string Extension = Convert.ToString(drPatientInsurance["Extension"]);
                    DateTime EffectiveDt = Convert.ToDateTime(drPatientInsurance["EffectiveDt"]);
                    DateTime ExpiresDt = Convert.ToDateTime(drPatientInsurance["ExpiresDt"]);
                    double InbDeductible = Convert.ToDouble(drPatientInsurance["InbDeductible"]);
                    double InbDeductibleMet = Convert.ToDouble(drPatientInsurance["InbDeductibleMet"]);
                    DateTime InbVerifyDate = Convert.ToDateTime(drPatientInsurance["InbVerifyDate"]);
                    string InbVerifyStaff = Convert.ToString(drPatientInsurance["InbVerifyStaff"]);

                    int InsuranceId = Convert.ToInt32(drPatientInsurance["InsuranceId"]);
                    int PatientInsuranceId = Convert.ToInt32(drPatientInsurance["PatientInsuranceId"]);
                    string Notes = Convert.ToString(drPatientInsurance["Notes"]);
                    string GroupName = Convert.ToString(drPatientInsurance["GroupName"]);
                    int ExternalId = Convert.ToInt32(drPatientInsurance["ExternalId"]);

                    int InsuredAssignBenefitId = Convert.ToInt32(drPatientInsurance["InsuredAssignBenefitId"]);
                    int PatientReleaseInformationId = Convert.ToInt32(drPatientInsurance["PatientReleaseInformationId"]);

                    // InsuredType selects the insured-party source below: 2 reads columns of this
                    // same row, 1 the responsible party, 0 the patient's own records; any other
                    // value leaves every insured-party field at its default.
                    int InsuredType = Convert.ToInt32(drPatientInsurance["InsuredType"]);

                    // These defaults remain whenever a source row is missing or no branch applies:
                    // empty strings, a space for the one-character codes and 1900-01-01 as birth
                    // date. They are declared inside the loop, so one policy's values never carry
                    // into the next.
                    string relationship = "";
                    int relationshipId = 0;
                    string iLastname = "";
                    string iFirstname = "";
                    string iMiddleInitial = "";
                    DateTime iDob = new DateTime(1900, 1, 1);
                    string iSsn = "";
                    string iAddress = "";
                    string iApt = "";
                    string iCity = "";
                    string iState = "";
                    string iZip = "";
                    string iZip4 = "";
                    char iSex = ' ';
                    string iHomePhone = "";
                    string iCell = "";
                    string iOccupation = "";
                    char iEmployeeStatus = ' ';
                    string iEmployer = "";
                    string iEmployerAddress = "";
                    string iEmployerCity = "";
                    string iEmployerState = "";
                    string iEmployerZip = "";
                    string iEmployerZip4 = "";
                    string iEmployerPhone = "";
                    string iExt1 = "";
                    string iEmployerFax = "";

                    //Fill the insured party data according to the insured type
                    if (2 == InsuredType)
                    {
                        // For type 2, relationship and insured data come from the i-prefixed
                        // columns of the insurance row, while sex and employee status come from
                        // its unprefixed Sex and EmployeeStatus columns.
                        relationship = Convert.ToString(drPatientInsurance["iRelationship"]);
                        relationshipId = Convert.ToInt32(drPatientInsurance["PatientInsuredRelationshipId"]);

                        iLastname = Convert.ToString(drPatientInsurance["iLastname"]);
                        iFirstname = Convert.ToString(drPatientInsurance["iFirstname"]);
                        iMiddleInitial = Convert.ToString(drPatientInsurance["iMiddleInitial"]);
                        iDob = Convert.ToDateTime(drPatientInsurance["iDob"]);
                        iSsn = Convert.ToString(drPatientInsurance["iSsn"]);
                        iAddress = Convert.ToString(drPatientInsurance["iAddress"]);
                        iApt = Convert.ToString(drPatientInsurance["iApt"]);
                        iCity = Convert.ToString(drPatientInsurance["iCity"]);
                        iState = Convert.ToString(drPatientInsurance["iState"]);
                        iZip = Convert.ToString(drPatientInsurance["iZip"]);
                        iZip4 = Convert.ToString(drPatientInsurance["iZip4"]);
                        // A code is copied only when its text is exactly one character: "F"
                        // becomes 'F', while "" or "Female" keep the space default, which also
                        // keeps Convert.ToChar from throwing on longer text.
                        if (1 == Convert.ToString(drPatientInsurance["Sex"]).Length)
                            iSex = Convert.ToChar(drPatientInsurance["Sex"]);
                        iHomePhone = Convert.ToString(drPatientInsurance["iHomePhone"]);
                        iCell = Convert.ToString(drPatientInsurance["iCell"]);
                        iOccupation = Convert.ToString(drPatientInsurance["iOccupation"]);
                        if (1 == Convert.ToString(drPatientInsurance["EmployeeStatus"]).Length)
                            iEmployeeStatus = Convert.ToChar(drPatientInsurance["EmployeeStatus"]);
                        iEmployer = Convert.ToString(drPatientInsurance["iEmployer"]);
                        iEmployerAddress = Convert.ToString(drPatientInsurance["iEmployerAddress"]);
                        iEmployerCity = Convert.ToString(drPatientInsurance["iEmployerCity"]);
                        iEmployerState = Convert.ToString(drPatientInsurance["iEmployerState"]);
                        iEmployerZip = Convert.ToString(drPatientInsurance["iEmployerZip"]);
                        iEmployerZip4 = Convert.ToString(drPatientInsurance["iEmployerZip4"]);
                        iEmployerPhone = Convert.ToString(drPatientInsurance["iEmployerPhone"]);
                        iExt1 = Convert.ToString(drPatientInsurance["iExt1"]);
                        iEmployerFax = Convert.ToString(drPatientInsurance["iEmployerFax"]);
                    }
                    else if (1 == InsuredType)
                    {
                        // The responsible-party row is read once and then reused for every later
                        // type-1 policy in this loop.
                        if (null == rowPatientRespPartyData)
                            rowPatientRespPartyData = dataAccessClient.PatientRespParty.GetByPatientId(nPatientId, false);
                        if (null != rowPatientRespPartyData)
                        {
                            // Relationship text and its id come from the responsible-party record
                            // rather than from the insurance row.
                            relationship = Convert.ToString(rowPatientRespPartyData["Relationship"]);
                            relationshipId = Convert.ToInt32(rowPatientRespPartyData["PatientInsuredRelationshipId"]);

                            iLastname = Convert.ToString(rowPatientRespPartyData["Lastname"]);
                            iFirstname = Convert.ToString(rowPatientRespPartyData["Firstname"]);
                            iMiddleInitial = Convert.ToString(rowPatientRespPartyData["MiddleInitial"]);
                            iDob = Convert.ToDateTime(rowPatientRespPartyData["dob"]);
                            iSsn = Convert.ToString(rowPatientRespPartyData["ssn"]);
                            iAddress = Convert.ToString(rowPatientRespPartyData["Address"]);
                            iApt = Convert.ToString(rowPatientRespPartyData["Apt"]);
                            iCity = Convert.ToString(rowPatientRespPartyData["city"]);
                            iState = Convert.ToString(rowPatientRespPartyData["state"]);
                            iZip = Convert.ToString(rowPatientRespPartyData["zip"]);
                            iZip4 = Convert.ToString(rowPatientRespPartyData["zip4"]);
                            if (1 == Convert.ToString(rowPatientRespPartyData["sex"]).Length)
                                iSex = Convert.ToChar(rowPatientRespPartyData["sex"]);
                            iHomePhone = Convert.ToString(rowPatientRespPartyData["HomePhone"]);
                            iCell = Convert.ToString(rowPatientRespPartyData["Cell"]);
                            iOccupation = Convert.ToString(rowPatientRespPartyData["Occupation"]);
                            if (1 == Convert.ToString(rowPatientRespPartyData["EmployeeStatus"]).Length)
                                iEmployeeStatus = Convert.ToChar(rowPatientRespPartyData["EmployeeStatus"]);
                            iEmployer = Convert.ToString(rowPatientRespPartyData["Employer"]);
                            iEmployerAddress = Convert.ToString(rowPatientRespPartyData["EmployerAddress"]);
                            iEmployerCity = Convert.ToString(rowPatientRespPartyData["EmployerCity"]);
                            iEmployerState = Convert.ToString(rowPatientRespPartyData["EmployerState"]);
                            iEmployerZip = Convert.ToString(rowPatientRespPartyData["EmployerZip"]);
                            iEmployerZip4 = Convert.ToString(rowPatientRespPartyData["EmployerZip4"]);
                            iEmployerPhone = Convert.ToString(rowPatientRespPartyData["EmployerPhone"]);
                            iExt1 = Convert.ToString(rowPatientRespPartyData["Ext1"]);
                            iEmployerFax = Convert.ToString(rowPatientRespPartyData["EmployerFax"]);
                        }
                    }
                    else if (0 == InsuredType)
                    {
                        // Type 0 means the patient is the insured, so data is gathered from four
                        // patient records: the base record gives names and birth date, personal
                        // info gives middle initial, SSN and sex, present address gives address
                        // and phones, and the employer record gives job details.
                        if (null == rowPatientPersInfoData)
                            rowPatientPersInfoData = dataAccessClient.Patients.GetByPatientId(nPatientId, false);
                        if (null != rowPatientPersInfoData)
                        {
                            // The relationship is fixed to "Self" with id 0 instead of being read
                            // from any row.
                            relationship = "Self";
                            relationshipId = 0;

                            iLastname = Convert.ToString(rowPatientPersInfoData["Lastname"]);
                            iFirstname = Convert.ToString(rowPatientPersInfoData["Firstname"]);
                            iDob = Convert.ToDateTime(rowPatientPersInfoData["dob"]);
                        }
                        // rowPatientPresAddrData is filled from PatientPersonalInfo; like the
                        // other three rows it is fetched once and shared by all type-0 policies.
                        if (null == rowPatientPresAddrData)
                            rowPatientPresAddrData = dataAccessClient.PatientPersonalInfo.GetPersonalInfoByPatientId(nPatientId);
                        if (null != rowPatientPresAddrData)
                        {
                            iMiddleInitial = Convert.ToString(rowPatientPresAddrData["MiddleInitial"]);
                            iSsn = Convert.ToString(rowPatientPresAddrData["ssn"]);
                            if (1 == Convert.ToString(rowPatientPresAddrData["sex"]).Length)
                                iSex = Convert.ToChar(rowPatientPresAddrData["sex"]);
                        }
                        // rowPatientPersonalDoctorsData is filled from PatientPresentAddress and
                        // supplies the insured's address and phone columns.
                        if (null == rowPatientPersonalDoctorsData)
                            rowPatientPersonalDoctorsData = dataAccessClient.PatientPresentAddress.GetByPatientId(nPatientId, false);
                        if (null != rowPatientPersonalDoctorsData)
                        {
                            iAddress = Convert.ToString(rowPatientPersonalDoctorsData["Address"]);
                            iApt = Convert.ToString(rowPatientPersonalDoctorsData["Apt"]);
                            iCity = Convert.ToString(rowPatientPersonalDoctorsData["City"]);
                            iState = Convert.ToString(rowPatientPersonalDoctorsData["State"]);
                            iZip = Convert.ToString(rowPatientPersonalDoctorsData["Zip"]);
                            iZip4 = Convert.ToString(rowPatientPersonalDoctorsData["Zip4"]);
                            iHomePhone = Convert.ToString(rowPatientPersonalDoctorsData["HomePhone"]);
                            iCell = Convert.ToString(rowPatientPersonalDoctorsData["Cell"]);
                        }
                        // The employer record's plain Address, City, State and Zip columns become
                        // the employer address fields, not the insured's own address.
                        if (null == rowPatientEmployerData)
                            rowPatientEmployerData = dataAccessClient.PatientEmployerAddress.GetByPatientId(nPatientId, false);
                        if (null != rowPatientEmployerData)
                        {
                            iOccupation = Convert.ToString(rowPatientEmployerData["Occupation"]);
                            if (1 == Convert.ToString(rowPatientEmployerData["EmployeeStatus"]).Length)
                                iEmployeeStatus = Convert.ToChar(rowPatientEmployerData["EmployeeStatus"]);
                            iEmployer = Convert.ToString(rowPatientEmployerData["Employer"]);
                            iEmployerAddress = Convert.ToString(rowPatientEmployerData["Address"]);
                            iEmployerCity = Convert.ToString(rowPatientEmployerData["City"]);
                            iEmployerState = Convert.ToString(rowPatientEmployerData["State"]);
                            iEmployerZip = Convert.ToString(rowPatientEmployerData["Zip"]);
                            iEmployerZip4 = Convert.ToString(rowPatientEmployerData["Zip4"]);
                            iEmployerPhone = Convert.ToString(rowPatientEmployerData["Phone"]);
                            iExt1 = Convert.ToString(rowPatientEmployerData["Ext"]);
                            iEmployerFax = Convert.ToString(rowPatientEmployerData["Fax"]);
                        }
                    }

                    //Create a segment with a fields loaded from another non HL7 object
                    this.Add(new HL7PatientInsuranceSegment
                        (nPatientId, InsuranceType, Company, Code, PatientNumber, Group, Address, City,
                        State, Country, Zip, Zip4, Phone, Extension, Fax, EffectiveDt, ExpiresDt, InbDeductible, InbDeductibleMet,
                        InbVerifyDate, InbVerifyStaff, InsuranceId, PatientInsuranceId, Notes, GroupName, InsuredType, relationship, relationshipId,
                        iLastname, iFirstname, iMiddleInitial, iDob, iSsn, iAddress, iApt, iCity, iState, iZip, iZip4,
                        iSex, iHomePhone, iCell, iOccupation, iEmployeeStatus, iEmployer, iEmployerAddress, iEmployerCity, iEmployerState, iEmployerZip, iEmployerZip4,
                        iEmployerPhone, iExt1, iEmployerFax, ExternalId, InsuredAssignBenefitId, PatientReleaseInformationId, dataAccessClient));
                }
        }

        //Create from hl7MessageServer stream
        public HL7PatientInsuranceSegments(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
        {
            //Get the number of lines present on this segment
            int lineCount = HL7Segment.CountMessageLines(messageText, "IN1");
            // Occurrences are 1-based, so the first IN1 line is occurrence 1 and i + 1 is passed;
            // with no IN1 lines the list stays empty.
            for (int i = 0; i < lineCount; i++)
            {
                //Create a segment that contains a single line of the segment
                Add(new HL7PatientInsuranceSegment(messageText, i + 1, hl7MessageServer, nPatientId, dataAccessClient));
            }
        }

        /// <summary>
        /// A segment matches when iExternalID is positive and equals its ExternalId, or when its Id
        /// equals iPatientInsuranceID; the loop does not stop, so the last match is returned, or
        /// null if none.
        /// </summary>
        public HL7PatientInsuranceSegment FindByExternalID(int iExternalID, int iPatientInsuranceID)
        {
            //Loop trouhg all HL7Segment objects on this list and see if any of then have the provided Id
            HL7PatientInsuranceSegment patientInsurance = null;
            // Passing iExternalID 0 turns off the external-id test, leaving only the Id
            // comparison; for example (0, 15) returns the last segment whose Id is 15.
            foreach (HL7PatientInsuranceSegment curPatientInsurance in this)
                if ((iExternalID > 0 && (int)curPatientInsurance.ExternalId.Value == iExternalID) || curPatientInsurance.Id == iPatientInsuranceID)
                    patientInsurance = curPatientInsurance;
            return patientInsurance;
        }

        /// <summary>
        /// Compares the PatientInsuranceId field rather than Id, and returns the last segment whose
        /// value equals nPatientInsuranceId.
        /// </summary>
        public HL7PatientInsuranceSegment Find(int nPatientInsuranceId)
        {
            //Loop trouhg all HL7Segment objects on this list and see if any of then have the provided Id
            HL7PatientInsuranceSegment patientInsurance = null;
            // An id of 0 or less returns null without scanning, so segments whose id is still 0
            // are never matched here.
            if (0 < nPatientInsuranceId)
            {
                foreach (HL7PatientInsuranceSegment curPatientInsurance in this)
                    if ((int)curPatientInsurance.PatientInsuranceId.Value == nPatientInsuranceId)
                        patientInsurance = curPatientInsurance;
            }

            // Null means no segment matched or the id was not positive.
            return patientInsurance;
        }
   }
}
