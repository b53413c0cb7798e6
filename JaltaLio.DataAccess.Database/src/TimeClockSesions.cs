/*
 * Stores time clock sessions. InsertInfo opens a session with a server timestamp, and
 * UpdateStopTimeAndWorkedTime closes it by stamping the stop time and then deriving and writing
 * back the worked minutes and pay. A stop time in year 1900 or earlier marks a session as still
 * running, and the list, per-computer and open-session queries rely on that marker. Delete does
 * not remove rows: it records who deleted them, and every read here except GetById skips rows
 * whose DeletedUserId is not 0. Pay is minutes divided by 60 times a rate, and the rate is stored
 * beside the total.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace JaltaLio.DataAccess.Database
{
    public class TimeClockSesions : DataAccessObject, ITimeClockSesions
    {
        public DataSet GetForListView(int nTimeClockUserId, int nFacilityId, bool bAnyDate, DateTime dt1, DateTime dt2)
        {
            // The display name falls back to UserName when first and last name are both empty,
            // because their concatenation is then a single space. A session without a facility
            // shows an empty facility name. Stop time, worked hours and pay are shown only for
            // stopped sessions. Hours come from stored minutes, so 150 minutes shows as 2.50.
            string strSql = @"SELECT timeclocksesions.TimeClockSesionId,
                                IF(CONCAT(Users.FirstName, ' ', Users.LastName) != ' ', CONCAT(Users.FirstName, ' ', Users.LastName), Users.UserName) as name,
                                IFNULL(servicefacilities.Name, '') AS FacilityName,
                                DATE_FORMAT(timeclocksesions.StartTime,'%m/%d/%Y %r') AS StartTime,
                                IF(YEAR(timeclocksesions.StopTime)>1900, DATE_FORMAT(timeclocksesions.StopTime,'%m/%d/%Y %r'), 'Still running') as StopTime,
                                IF(YEAR(timeclocksesions.StopTime)>1900, format(timeclocksesions.workedtime/60, 2), '') as workedHours,
                                timeclocksesions.Computer,
                                IF(YEAR(timeclocksesions.StopTime)>1900, format(timeclocksesions.totalpay, 2), 0.00) as totalPay,
                                format(timeclocksesions.payrate, 2) as payrate
                            FROM timeclocksesions
                                INNER JOIN users ON (timeclocksesions.userid = users.userid)
                                LEFT JOIN servicefacilities ON (timeclocksesions.servicefacilityid = servicefacilities.servicefacilityid)
                            WHERE timeclocksesions.DeletedUserId = 0
                            ORDER BY IF(CONCAT(Users.FirstName, ' ', Users.LastName) != ' ', CONCAT(Users.FirstName, ' ', Users.LastName), Users.UserName),
                                servicefacilities.Name,
                                timeclocksesions.StartTime";
            // Each filter is spliced in by replacing the single WHERE with WHERE, its condition
            // and AND, so later filters end up first. With all three, the clause reads: WHERE date
            // range AND facility AND user AND DeletedUserId = 0. A value of 0 or less means no
            // filter.
            if (nTimeClockUserId > 0)
            {
                strSql = strSql.Replace("WHERE", "WHERE timeclocksesions.userid = ?nUserId AND");
            }

            // Filtering on the left-joined facility id drops sessions that have no facility.
            if (nFacilityId > 0)
            {
                strSql = strSql.Replace("WHERE", "WHERE servicefacilities.ServiceFacilityId = ?nFacilityId AND");
            }
            if (!bAnyDate)
            {
                // DATE() on the start time plus dt1.Date and dt2.Date make the range whole days,
                // inclusive at both ends, so a session started at 23:59 on dt2 is included.
                strSql = strSql.Replace("WHERE", "WHERE DATE(timeclocksesions.starttime) BETWEEN ?dt1 AND ?dt2 AND");
            }
            // All four parameters are passed every time, even when the matching filter was not
            // added to the SQL.
            var lstParam = new Dictionary<string, object>()
            {
                {"?nUserId", nTimeClockUserId},
                {"?nFacilityId", nFacilityId },
                {"?dt1", dt1.Date},
                {"?dt2", dt2.Date}
            };
            return Client.GetDataSet(strSql, lstParam);
        }

        /// <summary>
        /// Reads the row whatever its DeletedUserId, so HasPaid, UpdateNewPayRate and
        /// UpdateStopTimeAndWorkedTime also act on deleted sessions.
        /// </summary>
        public DataRow GetById(int nTimeClockSesionId)
        {
            string strSql = "SELECT * FROM TimeclockSesions WHERE timeclocksesionid = ?Id";
            var lstParam = new Dictionary<string, object>() { { "?Id", nTimeClockSesionId } };
            return Client.GetDataRow(strSql, lstParam);
        }

        public DataSet GetByComputer(string Computer)
        {
            string strSql;
            Dictionary<string, object> lstParam;
            // Returns every running session on the given computer: not deleted, with a stop time
            // at or before 1900-01-01.
            strSql = "SELECT * FROM timeclocksesions WHERE Computer = ?Computer AND DeletedUserId = 0 AND StopTime <= '1900-01-01'";
            lstParam = new Dictionary<string, object>() { { "?Computer", Computer } };

            return Client.GetDataSet(strSql, lstParam);
        }

        public DataSet GetByUserId()
        {
            string strSql;
            Dictionary<string, object> lstParam;
            // Returns at most one row: the logged-in user's non-deleted session with the highest
            // id, whether it is running or stopped.
            strSql = "SELECT * FROM timeclocksesions WHERE UserId = ?nUserId AND DeletedUserId = 0 ORDER BY TimeClockSesionId Desc LIMIT 1";
            lstParam = new Dictionary<string, object>() { { "?nUserId", Client.LoggedUserId } };

            return Client.GetDataSet(strSql, lstParam);
        }

        public bool GetUserLastSessionStillOpenOnSystem(int nTimeClockUserId, string Computer)
        {
            bool bReturn = false;
            // The query orders open sessions for this user and computer newest start first. The
            // method returns true only when the row it gets still has a stop time year of 1900 or
            // earlier and zero worked minutes. It returns false when no row comes back.
            string strSql = "select * from timeclocksesions where userid = ?nUserId and computer = ?Computer and deleteduserid = 0 and stoptime <= '1900-01-01' order by starttime desc";
            var lstParm = new Dictionary<string, object>()
            {
                {"?nUserId", nTimeClockUserId },
                {"?Computer", Computer }
            };
            DataRow dr = Client.GetDataRow(strSql, lstParm);
            if (dr != null)
            {
                DateTime dt = Convert.ToDateTime(dr["stoptime"]);
                double nWorkedTime = Convert.ToDouble(dr["workedtime"]);
                if (dt.Year <= 1900 && nWorkedTime == 0)
                {
                    bReturn = true;
                }
            }
            return bReturn;
        }

        public bool HasPaid(int nTimeClockSesionId)
        {
            var dr = GetById(nTimeClockSesionId);
            if (dr != null)
            {
                // True only for an existing session whose stored total pay is above 0; a missing
                // session or a zero total gives false.
                if (Convert.ToDouble(dr["totalpay"]) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Re-prices a session at a new rate from its stored worked minutes: 90 minutes at 20.0
        /// gives 1.5 * 20 = 30. If the session is not found, the minutes stay 0 and the update runs
        /// with a total of 0 against an id that matches no row.
        /// </summary>
        public void UpdateNewPayRate(int nTimeClockSesionId, double dNewPayRate)
        {
            int nWorked = 0;
            var drSession = GetById(nTimeClockSesionId);
            if (drSession != null)
            {
                nWorked = Convert.ToInt32(drSession["workedtime"]);
            }
            double dNewTotal = (Convert.ToDouble(nWorked) / 60) * dNewPayRate;
            string strSqlUpdateTotalPay = "UPDATE timeclocksesions SET totalPay = ?dTotalPay, PayRate = ?dPay WHERE TimeClockSesionId = ?nTimeClockSesionId";
            var lstParmUpdateTotalPay = new Dictionary<string, object>()
            {
                { "?dTotalPay", dNewTotal},
                { "?nTimeClockSesionId", nTimeClockSesionId },
                { "?dPay", dNewPayRate}
            };
            Client.Execute(strSqlUpdateTotalPay, lstParmUpdateTotalPay);
        }

        /// <summary>
        /// Writes a complete session with caller-given times and minutes. Total pay and pay rate
        /// are not set here, so pay needs UpdateTotalPay or UpdateNewPayRate afterwards.
        /// CreatedUserId is the logged-in user, not UserId. Returns Client.Execute's result.
        /// </summary>
        public int Insert(DateTime StartTime, DateTime StopTime, int WorkedTime, int ServiceFacilityId, int UserId, string Computer)
        {
            string strSql;
            Dictionary<string, object> lstParam;
            strSql = "INSERT INTO timeclocksesions(StartTime, StopTime, WorkedTime, CreatedUserId, ServiceFacilityId, UserId, Computer) VALUES ("
                 + "?StartTime, ?StopTime, ?WorkedTime, ?CreatedUserId, ?ServiceFacilityId, ?UserId, ?Computer)";
            lstParam = new Dictionary<string, object>()
                {
                    {"?StartTime", StartTime},
                    {"?StopTime", StopTime},
                    {"?WorkedTime", WorkedTime},
                    {"?CreatedUserId", Client.LoggedUserId},
                    {"?ServiceFacilityId", ServiceFacilityId},
                    {"?UserId", UserId},
                    {"?Computer", Computer}
                };

            return Client.Execute(strSql, lstParam);
        }

        /// <summary>
        /// Opens a running session. StartTime is the database server's NOW(), and StopTime,
        /// WorkedTime and pay are left to the table's defaults. UpdateStopTimeAndWorkedTime later
        /// closes it against the same server clock.
        /// </summary>
        public int InsertInfo(int ServiceFacilityId, int UserId, string Computer)
        {
            string strSql;
            Dictionary<string, object> lstParam;
            strSql = "INSERT INTO timeclocksesions(StartTime, CreatedUserId, ServiceFacilityId, UserId, Computer) VALUES ("
                 + "NOW(), ?CreatedUserId, ?ServiceFacilityId, ?UserId, ?Computer)";
            lstParam = new Dictionary<string, object>()
                {
                    {"?CreatedUserId", Client.LoggedUserId},
                    {"?ServiceFacilityId", ServiceFacilityId},
                    {"?UserId", UserId},
                    {"?Computer", Computer}
                };

            return Client.Execute(strSql, lstParam);
        }

        /// <summary>
        /// Overwrites times, minutes, facility and user but leaves total pay and rate untouched, so
        /// pay needs UpdateTotalPay when the minutes change. CreatedUserId is replaced by the
        /// logged-in user on every update.
        /// </summary>
        public void Update(int TimeClockSesionId, DateTime StartTime, DateTime StopTime, int WorkedTime, int ServiceFacilityId, int UserId)
        {
            string strSql;
            Dictionary<string, object> lstParam;
            strSql = "UPDATE timeclocksesions SET StartTime=?StartTime, StopTime=?StopTime, WorkedTime=?WorkedTime, CreatedUserId=?CreatedUserId, " +
                "ServiceFacilityId=?ServiceFacilityId, UserId=?UserId WHERE" +
                " TimeClockSesionId = ?TimeClockSesionId";
            lstParam = new Dictionary<string, object>()
                {
                    {"?StartTime", StartTime},
                    {"?StopTime", StopTime},
                    {"?WorkedTime", WorkedTime},
                    {"?CreatedUserId", Client.LoggedUserId},
                    {"?ServiceFacilityId", ServiceFacilityId},
                    {"?UserId", UserId},
                    {"?TimeClockSesionId", TimeClockSesionId}
                };

            Client.Execute(strSql, lstParam);
        }

        public void UpdateTotalPay(int nTimeClockSesionId, int nWorkedMins, int nTimeClockUserId, int nFacilityId)
        {
            // The current rate for this user and facility is looked up and copied into the row
            // together with minutes / 60 * rate; for example, 45 minutes at 12.0 gives 9.0.
            double dPay = Client.TimeClockPayRates.GetPayRateByUserIdAndFacilityId(nTimeClockUserId, nFacilityId);
            double dTotalPay = (Convert.ToDouble(nWorkedMins) / 60) * dPay;
            string strSqlUpdateTotalPay = "UPDATE timeclocksesions SET totalPay = ?dTotalPay, PayRate = ?dPay WHERE TimeClockSesionId = ?nTimeClockSesionId";
            var lstParmUpdateTotalPay = new Dictionary<string, object>()
            {
                { "?dTotalPay", dTotalPay},
                { "?nTimeClockSesionId", nTimeClockSesionId },
                { "?dPay", dPay}
            };
            Client.Execute(strSqlUpdateTotalPay, lstParmUpdateTotalPay);
        }


        /// <summary>
        /// Closes a session in three steps whose order matters. The stop time is set first. The row
        /// is then re-read, so the minutes come from the stored start and stop times on the
        /// database clock. Finally, minutes and pay are written from that value.
        /// </summary>
        public void UpdateStopTimeAndWorkedTime(int TimeClockSesionId)
        {
            updateStopTime(TimeClockSesionId);
            var dr = GetById(TimeClockSesionId);
            if(dr != null)
            {
                DateTime StartTime = Convert.ToDateTime(dr["StartTime"]);
                DateTime StopTime = Convert.ToDateTime(dr["StopTime"]);
                int nUserId = Convert.ToInt32(dr["UserID"]);
                int nServiceFacilityId = Convert.ToInt32(dr["ServiceFacilityId"]);
                // Leaves minutes and pay alone while the stored stop time still carries the
                // 1900-or-earlier running marker.
                if (StopTime.Year > 1900)
                {
                    // Convert.ToInt32 rounds to the nearest minute, with exact halves going to the
                    // even number. 08:00:00 to 16:30:40 is 510.67 minutes, stored as 511; exactly
                    // 90.5 would become 90.
                    int nWorkedTime = Convert.ToInt32((StopTime - StartTime).TotalMinutes);
                    updateWorkedTime(TimeClockSesionId, nWorkedTime);
                    UpdateTotalPay(TimeClockSesionId, nWorkedTime, nUserId, nServiceFacilityId);
                }
            }
        }

        public void Delete(int TimeClockSesionId)
        {
            string strSql;
            Dictionary<string, object> lstParam;
            // Soft delete: the row stays and DeletedUserId records the logged-in user, which makes
            // every query here that tests DeletedUserId = 0 skip it.
            strSql = "UPDATE timeclocksesions SET DeletedUserId=?DeletedUserId WHERE" +
                " TimeClockSesionId = ?TimeClockSesionId";
            lstParam = new Dictionary<string, object>()
                {
                    {"?DeletedUserId", Client.LoggedUserId},
                    {"?TimeClockSesionId", TimeClockSesionId}
                };
            Client.Execute(strSql, lstParam);
        }


        private void updateStopTime(int TimeClockSesionId)
        {
            string strSql;
            Dictionary<string, object> lstParam;
            // Uses the database clock, matching the NOW() start time written by InsertInfo.
            strSql = "UPDATE timeclocksesions SET StopTime = NOW() WHERE TimeClockSesionId = ?TimeClockSesionId";
            lstParam = new Dictionary<string, object>()
                {
                    {"?TimeClockSesionId", TimeClockSesionId}
                };
            Client.Execute(strSql, lstParam);
        }

        private void updateWorkedTime(int TimeClockSesionId, int nWorkedtime)
        {
            string strSql;
            Dictionary<string, object> lstParam;
            strSql = "UPDATE timeclocksesions SET WorkedTime=?WorkedTime WHERE" +
                " TimeClockSesionId = ?TimeClockSesionId";
            lstParam = new Dictionary<string, object>()
                {
                    {"?TimeClockSesionId", TimeClockSesionId},
                    {"?WorkedTime", nWorkedtime}
                };
            Client.Execute(strSql, lstParam);
        }
    }
}
