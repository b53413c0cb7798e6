/*
 * Manages the link rows between office appointments and appointment resources, and lists resources
 * for an appointment's view. Insert adds one link per call, and Delete drops all links of an
 * appointment; OfficeAppointments.Update uses the two together to replace the whole set. The
 * listview query splits resources into assigned and not assigned to the appointment. In both cases
 * it offers only enabled resources configured for the given event type.
 */
namespace JaltaLio.DataAccess.Database
{
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// OfficeApptResources Data Access Class
    /// </summary>
    public class OfficeApptResources : DataAccessObject, IOfficeApptResources
    {
        /// <summary>
        /// Insert method.  
        /// </summary>
        /// <param name="nOfficeApptId">Office Appt Id</param>
        /// <param name="nApptResourceId">Appointment Resource Id</param>
        /// <returns></returns>
        public int Insert(int nOfficeApptId, int nApptResourceId)
        {
            // No existing pair is checked for, so inserting the same resource twice gives two link
            // rows. The value returned is whatever Client.Execute reports.
            string strSql = "INSERT INTO OfficeApptResources (OfficeApptId, ApptResourceId) VALUES (?officeapptid,?apptresourceidid)";
            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?officeapptid", nOfficeApptId },
                { "?apptresourceidid", nApptResourceId }
            };
            return Client.Execute(strSql, dParams);
        }

        /// <summary>
        /// Delete method.  
        /// </summary>
        /// <param name="nOfficeApptId">Office Appt Id</param>
        public void Delete(int nOfficeApptId)
        {
            // Clears every link of the appointment; callers that replace links insert the new set
            // afterwards.
            string strSql = "DELETE FROM OfficeApptResources WHERE OfficeApptId=?officeapptid";
            Dictionary<string, object> dParams = new Dictionary<string, object> { { "?officeapptid", nOfficeApptId } };
            Client.Execute(strSql, dParams);
        }

        /// <summary>
        /// GetByOfficeApptId method for listview.
        /// </summary>
        /// <param name="nOfficeApptId">Office Appt Id</param>
        /// <returns></returns>
        public DataSet GetByOfficeApptIdForListView(int nOfficeApptId, bool bAssigned, int iEventType)
        {
            string strSql = "";

            // bAssigned selects IN or NOT IN against the appointment's current links, and the two
            // queries are otherwise identical. The inner join to eventtyperesources keeps only
            // resources set up for iEventType and brings in their required flag. Disabled
            // resources are left out, and rows are ordered by ordernum, then by name.
            if (bAssigned)
            {
                strSql = @"SELECT
                              apptresources.apptresourceid,
                              apptresources.resourcename,
                              apptresources.resourcecolor,
                              apptresources.resourcetype,
                              eventtyperesources.required,
                              eventtyperesources.eventtypeid
                        FROM apptresources
                        INNER JOIN eventtyperesources
                            ON apptresources.apptresourceid = eventtyperesources.apptresourceid
                        WHERE apptresources.apptresourceid IN (SELECT
                                                                officeapptresources.apptresourceid FROM officeapptresources WHERE officeapptresources.officeapptid = ?officeapptid )
                              AND apptresources.disabled = 0
                              AND eventtyperesources.eventtypeid = ?iEventType
                        ORDER BY apptresources.ordernum, apptresources.resourcename";
            }
            else
                strSql = @"SELECT
                              apptresources.apptresourceid,
                              apptresources.resourcename,
                              apptresources.resourcecolor,
                              apptresources.resourcetype,
                              eventtyperesources.required,
                              eventtyperesources.eventtypeid
                        FROM apptresources
                        INNER JOIN eventtyperesources
                            ON apptresources.apptresourceid = eventtyperesources.apptresourceid
                        WHERE apptresources.apptresourceid NOT IN (SELECT
                                                                officeapptresources.apptresourceid FROM officeapptresources WHERE officeapptresources.officeapptid = ?officeapptid )
                              AND apptresources.disabled = 0
                              AND eventtyperesources.eventtypeid = ?iEventType
                        ORDER BY apptresources.ordernum, apptresources.resourcename";

            // Both queries use the same two named parameters, so one dictionary serves either
            // branch.
            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?officeapptid", nOfficeApptId },
                { "?iEventType", iEventType }
            };

            return Client.GetDataSet(strSql, dParams);
        }
    }
}
