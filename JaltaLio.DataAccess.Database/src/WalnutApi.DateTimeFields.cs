/*
 * Turns a date-time string into two nullable values, the parsed time and that time shifted into
 * the logged practice's time zone; empty or unparsable text yields two nulls.
 */
using System;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JaltaLio.Log;
using System.Net.Http;
using System.Net.Http.Formatting;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.DataAccess.Database
{
    internal partial class WalnutApi : DataAccessObject
    {
        private void ParseDateTimeField(string value, out DateTime? dateTimeUTC, out DateTime? dateTimePracticeTimeZone)
        {

            dateTimeUTC = null;
            dateTimePracticeTimeZone = null;

            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    dateTimeUTC = DateTime.Parse(value);
                    // If this conversion throws, dateTimeUTC keeps its parsed value and only the
                    // practice-zone value stays null.
                    dateTimePracticeTimeZone = Client.JaltaLioClock.GetDateTimeFromUniversalTime(dateTimeUTC.Value, Client.LoggedPracticeTimeZone);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
