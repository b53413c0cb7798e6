/*
 * Keeps a change history for office appointments by copying the current OfficeAppointments row,
 * plus who made the change and from which computer, into OfficeAppointmentChanges, and reads that
 * history back. The occurrence and series deletion variants also copy the appointment's
 * OfficeApptExceptions rows into OfficeApptExceptionsChanges. That copy is keyed by the value
 * Client.Execute returns for the change insert, so that value is what links the two tables.
 * GetByApptId returns the change rows together with their exception snapshots, which join on
 * ApptChangeId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
    using JaltaLio.Tracing;

    public class OfficeAppointmentChanges : DataAccessObject, IOfficeAppointmentChanges
    {
        /// <summary>
        /// Runs two SELECT statements in one batch, both filtered by the same appointment id. The
        /// first returns the change rows in ChangeTime order. The second returns every
        /// exception-change row linked to any of those changes through ApptChangeId. The second set
        /// has no ORDER BY, so its rows have no set order and are matched to the first set by
        /// ApptChangeId.
        /// </summary>
        public DataSet GetByApptId(int nApptId)
        {
            string strQuery = @"SELECT 
                                *
                            FROM OfficeAppointmentChanges
                            WHERE OfficeAppointmentChanges.ApptId=?apptid ORDER BY ChangeTime;

                          SELECT OfficeApptExceptionsChanges.*
                            FROM OfficeAppointmentChanges
                            INNER JOIN OfficeApptExceptionsChanges ON OfficeAppointmentChanges.ApptChangeId = OfficeApptExceptionsChanges.ApptChangeId
                            WHERE OfficeAppointmentChanges.ApptId=?apptid";
            // One ?apptid entry serves both statements, because the same placeholder appears in
            // each.
            var m_idParam = new Dictionary<string, object>
            {
                {"?apptid", nApptId}
            };
            return Client.GetDataSet(strQuery, m_idParam);
        }

        public int Insert(int nApptId, string strComputerName, string strUserName)
        {

            // The snapshot reflects the OfficeAppointments row at the moment this runs; if no row
            // has the given ApptId, the SELECT yields nothing and no change row is written. The
            // insert column list and the select list are matched by position, so a new column must
            // be added to both at the same place. ChangeTime comes from the server's NOW(), not
            // from the client clock.
            string strQuery = @"INSERT INTO OfficeAppointmentChanges (changeuserid, computer, osuser, changetime, apptid, external_apptid, apptdate, apptduration, provider, reason, createuserid, createsystem, createdate, comments, facility, eventtypeid, recurring, startdate, duration, enddate, rangemaxoccurrences, rangelimit, patternfrequency, patterninterval, patterndaysofweek, patterndayofmonth, patternmonthofyear, patternoccurrenceinmonth, patterntype, deleteduserid, deleteddate)
                          SELECT ?changeuserid, ?computer, ?osuser, NOW(), apptid, external_apptid, apptdate, apptduration, provider, reason, createuserid, createsystem, createdate, comments, facility, eventtypeid, recurring, startdate, duration, enddate, rangemaxoccurrences, rangelimit, patternfrequency, patterninterval, patterndaysofweek, patterndayofmonth, patternmonthofyear, patternoccurrenceinmonth, patterntype, deleteduserid, deleteddate 
                          FROM OfficeAppointments 
                          WHERE ApptId=?apptid";

            // The change author comes from Client.LoggedUserId, while the computer and OS user
            // names come from the caller.
            var m_idParam = new Dictionary<string, object>
            {
                {"?changeuserid", Client.LoggedUserId},
                {"?computer", strComputerName},
                {"?osuser", strUserName },
                {"?apptid", nApptId}
            };

            // The value from Client.Execute is passed straight back; the two deletion variants use
            // that same value as the new ApptChangeId.
            return Client.Execute(strQuery, m_idParam);
        }

        /// <summary>
        /// Takes the same snapshot as Insert, plus occurrencedeleted and occurrencedeleteddate,
        /// which are filled from the arguments rather than from OfficeAppointments.
        /// </summary>
        public int InsertOccurrenceDeleted(int nApptId, string strComputerName, string strUserName, bool bOccurrenceDeleted, DateTime dtOccurrenceDeletedDate)
        {
            string strQuery = @"INSERT INTO OfficeAppointmentChanges (changeuserid, computer, osuser, changetime, apptid, external_apptid, apptdate, apptduration, provider, reason, createuserid, createsystem, createdate, comments, facility, eventtypeid, recurring, startdate, duration, enddate, rangemaxoccurrences, rangelimit, patternfrequency, patterninterval, patterndaysofweek, patterndayofmonth, patternmonthofyear, patternoccurrenceinmonth, patterntype, deleteduserid, deleteddate, occurrencedeleted, occurrencedeleteddate)
                          SELECT ?changeuserid, ?computer, ?osuser, NOW(), apptid, external_apptid, apptdate, apptduration, provider, reason, createuserid, createsystem, createdate, comments, facility, eventtypeid, recurring, startdate, duration, enddate, rangemaxoccurrences, rangelimit, patternfrequency, patterninterval, patterndaysofweek, patterndayofmonth, patternmonthofyear, patternoccurrenceinmonth, patterntype, deleteduserid, deleteddate , ?occurrencedeleted, ?occurrencedeleteddate
                          FROM OfficeAppointments 
                          WHERE ApptId=?apptid";

            var m_idParam = new Dictionary<string, object>
            {
                {"?changeuserid", Client.LoggedUserId},
                {"?computer", strComputerName},
                {"?osuser", strUserName },
                {"?apptid", nApptId},
                {"?occurrencedeleted", bOccurrenceDeleted },
                {"?occurrencedeleteddate", dtOccurrenceDeletedDate }
            };
            // The exception copy has to follow this insert, since it is keyed by the value
            // returned here.
            int nApptChangeId = Client.Execute(strQuery, m_idParam);
            Client.OfficeApptExceptionsChanges.Insert(nApptChangeId, nApptId);
            return nApptChangeId;

        }

        /// <summary>
        /// Mirrors InsertOccurrenceDeleted, but writes seriesdeleted and seriesdeleteddate and
        /// leaves the occurrence columns out of the column list.
        /// </summary>
        public int InsertSeriesDeleted(int nApptId, string strComputerName, string strUserName, bool bSeriesDeleted, DateTime dtSeriesDeletedDate)
        {
            string strQuery = @"INSERT INTO OfficeAppointmentChanges (changeuserid, computer, osuser, changetime, apptid, external_apptid, apptdate, apptduration, provider, reason, createuserid, createsystem, createdate, comments, facility, eventtypeid, recurring, startdate, duration, enddate, rangemaxoccurrences, rangelimit, patternfrequency, patterninterval, patterndaysofweek, patterndayofmonth, patternmonthofyear, patternoccurrenceinmonth, patterntype, deleteduserid, deleteddate, seriesdeleted, seriesdeleteddate)
                          SELECT ?changeuserid, ?computer, ?osuser, NOW(), apptid, external_apptid, apptdate, apptduration, provider, reason, createuserid, createsystem, createdate, comments, facility, eventtypeid, recurring, startdate, duration, enddate, rangemaxoccurrences, rangelimit, patternfrequency, patterninterval, patterndaysofweek, patterndayofmonth, patternmonthofyear, patternoccurrenceinmonth, patterntype, deleteduserid, deleteddate , ?seriesdeleted, ?seriesdeleteddate
                          FROM OfficeAppointments 
                          WHERE ApptId=?apptid";

            var m_idParam = new Dictionary<string, object>
            {
                {"?changeuserid", Client.LoggedUserId},
                {"?computer", strComputerName},
                {"?osuser", strUserName },
                {"?apptid", nApptId},
                {"?seriesdeleted", bSeriesDeleted },
                {"?seriesdeleteddate", dtSeriesDeletedDate }
            };
            int nApptChangeId = Client.Execute(strQuery, m_idParam);
            Client.OfficeApptExceptionsChanges.Insert(nApptChangeId, nApptId);
            return nApptChangeId;

        }
    }
}
