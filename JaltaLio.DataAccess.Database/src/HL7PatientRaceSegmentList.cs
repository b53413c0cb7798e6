/*
 * Collects a patient's race segments, loaded either from the first table of a database DataSet or
 * from every ZPR line of an HL7 message. Find locates one entry, by race id first and otherwise by
 * description and race value.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class HL7PatientRaceSegmentList : List<HL7Segment>
    {        
        public HL7PatientRaceSegmentList(int nPatientId, DataAccessClient dataAccessClient)
        {
            System.Data.DataSet ds = dataAccessClient.PatientRaces.GetFieldsByPatientId(nPatientId);

            // A null DataSet or one with no tables leaves the list empty.
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                    Add(new HL7PatientRaceSegment(nPatientId, dr, dataAccessClient));
            }
        }

        public HL7PatientRaceSegmentList(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
        {
            int nLines = HL7Segment.CountMessageLines(messageText, "ZPR");

            // Occurrences are 1-based, so a message with two ZPR lines yields segments built from
            // occurrences 1 and 2.
            for (int i = 1; i <= nLines; i++)
                Add(new HL7PatientRaceSegment(messageText, i, hl7MessageServer, nPatientId, dataAccessClient));
        }
    
        public HL7PatientRaceSegment Find(int nRaceId, string strRaceValue, string strDescription)
        {
            HL7PatientRaceSegment race = null;

            // A race id of zero or less skips the id search, and a segment whose RaceId value is
            // null never matches.
            if (nRaceId > 0)
            {
                foreach (HL7PatientRaceSegment raceSegment in this)
                {
                    if (raceSegment.RaceId.Value != null
                        && System.Convert.ToInt32(raceSegment.RaceId.Value) == nRaceId)
                    {
                        race = raceSegment;
                        // Unlike the medication lookup, the first match wins here.
                        break;
                    }
                }
            }

            // The fallback needs a nonblank description and an exact, case-sensitive match on both
            // description and race value; if nothing matches, null is returned.
            if (race == null && strDescription.Trim().Length > 0)
            {
                foreach (HL7PatientRaceSegment raceSegment in this)
                {
                    if (raceSegment.Description.Value.ToString() == strDescription
                        && raceSegment.RaceValue.Value.ToString() == strRaceValue)
                    {
                        race = raceSegment;
                        break;
                    }
                }
            }

            return race;
        }
    }
}
