/*
 * Keeps one hourly pay rate per time clock user and facility in timeclockpayrates.
 * GetPayRateByUserIdAndFacilityId reads the rate and returns 0.00 when no row exists.
 * UpdateUserPayPerHour writes it by calling the private exists, insert and update in that order,
 * so the first write for a pair creates the row and later writes only change payrate.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class TimeClockPayRates : DataAccessObject, ITimeClockPayRates
    {
       
        #region ITimeClockPayRates Members

        public double GetPayRateByUserIdAndFacilityId(int nTimeClockUserId, int nFacilityId)
        {
            string strQuery = "SELECT payrate FROM timeclockpayrates WHERE userid = ?nUserId AND facilityid = ?nFacilityId";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?nUserId", nTimeClockUserId },
                { "?nFacilityId", nFacilityId }
            };

            DataRow drResult = Client.GetDataRow(strQuery, dictionaryParameters);

            if (drResult != null)
            {
                return Convert.ToDouble(drResult["payrate"]);
            }

            return 0.00;
        }

        public void UpdateUserPayPerHour(int nTimeClockUserId, double dPay, int nFacilityId)
        {
            // The insert must come first, because the UPDATE matches on userid and facility and
            // changes nothing when no row exists.
            if (!this.exists(nTimeClockUserId, nFacilityId))
            {
                this.insert(nTimeClockUserId, nFacilityId);
            }
            this.update(nTimeClockUserId, dPay, nFacilityId);
        }

        #endregion

        #region Private Functions

        private void insert(int nUserId, int nFacilityId)
        {
            // Creates the row with only its key columns; UpdateUserPayPerHour sets payrate right
            // after with update.
            string strQuery = "INSERT INTO timeclockpayrates (userid, facilityid) VALUES (?nUserId, ?nFacilityId)";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                 { "?nUserId", nUserId },
                 { "?nFacilityId", nFacilityId }
            };

            Client.Execute(strQuery, dictionaryParameters);
        }

        private void update(int nUserId, double dPay, int nFacilityId)
        {
            string strQuery = "UPDATE timeclockpayrates SET payrate = ?dPay WHERE userid = ?nUserId AND FacilityId =  ?nFacilityId";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                 { "?nUserId", nUserId },
                 { "?nFacilityId", nFacilityId },
                 { "?dPay", dPay }
            };

            Client.Execute(strQuery, dictionaryParameters);
        }

        private bool exists(int nUserId, int nFacilityId)
        {
            string strQuery = "SELECT COUNT(*) FROM timeclockpayrates WHERE userid = ?nUserId AND facilityid = ?nFacilityId";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                 { "?nUserId", nUserId },
                 { "?nFacilityId", nFacilityId }
            };

            // Any count above zero means the pair already has a row, so no second row is inserted.
            return Client.GetValue<int>(strQuery, dictionaryParameters) > 0;
        }

        #endregion
    }
}
