/*
 * Computes a Medicare fee for a procedure, locality and place of service from the shared
 * MedicareFees table. The place of service chooses a facility ('F') or non-facility ('N') note,
 * and the first matching row fills one fee slot by its Md modifier. A technical or professional
 * component row triggers a second lookup for its counterpart so both parts can be summed. The
 * slots are then checked in a fixed order of preference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class MedicareFees : DataAccessObject, IMedicareFees
    {
        public double GetFeeBynMedicareLocalityId(string strProcCode, string strPlaceOfService, int nMedicareLocalityId)
        {
            double dblParFee = 0;
            double dblFacilityPracticePEFee = 0;
            double dblFacilityTechComponent = 0;
            double dblFacility26Component = 0;
            double dblNonFacilityFee = 0;

            // Determine the type of fee look up to do       
            string strNote = "";

            // The listed codes select the 'F' note. Every other code, null included, selects 'N'.
            switch (strPlaceOfService)
            {
                case "21":	// ip hospital
                case "23":
                case "24":
                case "26":
                case "31":	// skilled nursing
                case "34":
                case "41":	// ambulance
                case "42":	// ambulance hems
                case "51":
                case "52":
                case "53":
                case "56":	// Psych Residential
                case "61":
                    strNote = "F";
                    break;
                default:
                    strNote = "N";
                    break;
            }


            // Get the medicare fee from the fee schedule
            string query = @"SELECT Md, ParFee FROM {SharedTablesPrefix}MedicareFees WHERE Proc = ?Proc AND (Note = ?Note OR Note = '') AND MedicareFeeScheduleId = ?MedicareFeeScheduleId ORDER BY Note DESC";
            // Rows with the chosen note or a blank note qualify. ORDER BY Note DESC puts 'F' or
            // 'N' ahead of '', so a note-specific row wins over a blank one. nMedicareLocalityId
            // is matched against the MedicareFeeScheduleId column.
            var parameters = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"?Proc", strProcCode},
                {"?Note", strNote},
                {"?MedicareFeeScheduleId", nMedicareLocalityId}
            };

            // Begin processing only if results were found
            DataRow feeSchedule = this.Client.GetDataRow(query, parameters);
            if (feeSchedule != null)
            {
                // Each modifier fills its own slot. The matching component for a TC or 26 row
                // is read below.
                string strModifier = Convert.ToString(feeSchedule["Md"]);
                // Any Md value other than '', TC, 26 or 52 leaves every slot at 0, and the method
                // returns 0.
                if (strModifier.Equals(""))
	            {
		            dblParFee = Convert.ToDouble(feeSchedule["ParFee"]);
	            }
                else if (strModifier.Equals("TC"))
	            {
                    dblFacilityTechComponent = Convert.ToDouble(feeSchedule["ParFee"]);
	            }
                else if (strModifier.Equals("26"))
	            {
                    dblFacility26Component = Convert.ToDouble(feeSchedule["ParFee"]);
	            }
                else if (strModifier.Equals("52"))
	            {
                    dblNonFacilityFee = Convert.ToDouble(feeSchedule["ParFee"]);
	            }
            }

            // A technical or professional component row is summed with its counterpart
            if (dblParFee == 0 && (dblFacilityTechComponent > 0 || dblFacility26Component > 0))
            {
                // Asks for the missing half: a TC row fetches the 26 row, and a 26 row fetches the
                // TC row.
                string strOtherModifier = dblFacilityTechComponent > 0 ? "26" : "TC";
                string componentQuery = @"SELECT ParFee FROM {SharedTablesPrefix}MedicareFees WHERE Proc = ?Proc AND Md = ?Md AND (Note = ?Note OR Note = '') AND MedicareFeeScheduleId = ?MedicareFeeScheduleId ORDER BY Note DESC";
                // ?Md is added to the same dictionary, so the second query reuses the procedure,
                // note and schedule values. The key is new at this point, so Add does not throw on
                // a duplicate.
                parameters.Add("?Md", strOtherModifier);
                DataRow componentRow = this.Client.GetDataRow(componentQuery, parameters);
                if (componentRow != null)
                {
                    if (strOtherModifier.Equals("26"))
                    {
                        dblFacility26Component = Convert.ToDouble(componentRow["ParFee"]);
                    }
                    else
                    {
                        dblFacilityTechComponent = Convert.ToDouble(componentRow["ParFee"]);
                    }
                }
            }

            // Determine which fee to return
            if (dblParFee > 0)
            {
                // Preference order is the plain par fee, then the component sum, then the '52'
                // fee. Example: a TC row of 40 and a 26 row of 60 return 100. If the counterpart
                // row is missing, 40 alone is returned.
                return dblParFee;
            }
            else if (dblFacilityTechComponent > 0 || dblFacility26Component > 0)
            {
                return (dblFacilityTechComponent + dblFacility26Component);
            }
            else if (dblNonFacilityFee > 0)
            {
                return dblNonFacilityFee;
            }

            //Else return 0
            return 0;
        }
    }
}
