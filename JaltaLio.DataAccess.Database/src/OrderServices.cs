/*
 * Reads and writes rows of the OrderServices table, which holds the services attached to an order.
 * Every query goes through the inherited Client, with values passed in dictionaries whose keys
 * match the ?name placeholders. The writes create a service, edit one (optionally saving an
 * attached clinical reminder through Client.PatientClinicalReminders) and stamp services as
 * received by the logged-in user. The reads return single rows and datasets for list views; the
 * list views carry computed display columns such as a formatted deadline and a Color name. Two
 * lookups map a service id to its order or patient id and return -1 when nothing usable comes
 * back.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class OrderServices : DataAccessObject, IOrderServices
    {
        /// <summary>
        /// Adds one service row under the given order, with every column, including Active, taken
        /// from the arguments, and returns whatever Client.Execute returns for the insert.
        /// </summary>
        public int Insert(int nOrderId, string strServiceName, string strServiceDetails, int nResultTimeUnits, int nResultTimeType, int nServiceId, DateTime dtDeadline, int nLoincId, string strInstructions, string strIndications, bool bActive)
        {
            string strSQL = "INSERT INTO OrderServices (OrderId, ServiceName, ServiceDetails, ResultTimeUnits, ResultTimeType, ServiceId, Deadline, LoincId, Instructions, Indications, Active) "
              + "VALUES (?orderid,?servicename,?servicedetails,?resulttimeunits,?resulttimetype,?serviceid,?deadline,?loincid, ?Instructions, ?Indications, ?Active)";
            return this.Client.Execute(strSQL, new Dictionary<string, object> { { "?orderid", nOrderId }, { "?servicename", strServiceName }, { "?servicedetails", strServiceDetails }, { "?resulttimeunits", nResultTimeUnits }, { "?resulttimetype", nResultTimeType }, { "?serviceid", nServiceId }, { "?deadline", dtDeadline }, { "?loincid", nLoincId }, { "?Instructions", strInstructions }, { "?Indications", strIndications }, { "?Active", bActive } });
        }

        /// <summary>
        /// Rewrites every editable column of the service identified by nOrderServiceId, leaving
        /// OrderId, ReceivedUserId and ReceivedDate untouched. nPatientId and the clinical-reminder
        /// arguments are used only when bClinicalReminderChanged is true.
        /// </summary>
        public void Update(int nPatientId, int nOrderServiceId, string strServiceName, string strServiceDetails, int nResultTimeUnits, int nResultTimeType, int nServiceId, DateTime dtDeadline, int nLoincId, string strInstructions, string strIndications, bool bActive, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus)
        {
            string strSQL = "UPDATE OrderServices SET "
            + "servicename = ?servicename, servicedetails = ?servicedetails, "
            + "resulttimeunits = ?resulttimeunits, resulttimetype = ?resulttimetype, serviceid = ?serviceid, deadline = ?deadline, loincid = ?loincid, Instructions = ?Instructions, Indications = ?Indications, Active = ?Active "
            + "WHERE orderserviceid = ?orderserviceid";
            this.Client.Execute(strSQL, new Dictionary<string, object> { { "?servicename", strServiceName }, { "?servicedetails", strServiceDetails }, { "?resulttimeunits", nResultTimeUnits }, { "?resulttimetype", nResultTimeType }, { "?serviceid", nServiceId }, { "?deadline", dtDeadline }, { "?loincid", nLoincId }, { "?Instructions", strInstructions }, { "?Indications", strIndications }, { "?Active", bActive }, { "?orderserviceid", nOrderServiceId } });

            // The reminder is saved only after the service row has been updated. It is keyed by
            // the OrderServices table identifier plus nOrderServiceId, which ties it to this
            // service. If the update throws, no reminder is saved.
            if (bClinicalReminderChanged)
            {
                Client.PatientClinicalReminders.SaveClinicalReminder(nPatientId, (int)Tables.TableOrderServices, nOrderServiceId, nPatientClinicalReminderId, dateClinicalReminderDueDate, nClinicalReminderUserId, strClinicalReminderSummary, strStatus);
            }

        }

        public void UpdateReceived(int nOrderServiceId)
        {
            // Marks one service as received. The user comes from Client.LoggedUserId and the date
            // from the database's NOW(), so the timestamp follows the server clock, not the
            // caller's. A ReceivedUserId above zero is what the list queries below treat as
            // received.
            string strSQL = "UPDATE OrderServices SET ReceivedUserId=?receiveduserid, ReceivedDate=NOW() WHERE OrderServiceId=?orderserviceid";
            this.Client.Execute(strSQL, new Dictionary<string, object> { { "?receiveduserid", Client.LoggedUserId }, { "?orderserviceid", nOrderServiceId } });
        }

        public void UpdateReceivedByList(List<int> nOrderServiceIds)
        {
            // Applies the same stamp as UpdateReceived to many ids in one statement. The whole
            // list is passed as a single value under the doubled-prefix key ??orderserviceid,
            // which matches the placeholder inside IN (...).
            string strSQL = "UPDATE OrderServices SET ReceivedUserId=?receiveduserid, ReceivedDate=NOW() WHERE OrderServiceId IN (??orderserviceid)";
            this.Client.Execute(strSQL, new Dictionary<string, object> { { "?receiveduserid", Client.LoggedUserId }, { "??orderserviceid", nOrderServiceIds } });
        }

        public DataRow GetById(int nOrderServiceId)
        {
            string strSQL = "SELECT * FROM OrderServices WHERE OrderServiceId=?orderserviceid";
            return this.Client.GetDataRow(strSQL, new Dictionary<string, object> { { "?orderserviceid", nOrderServiceId } });
        }

        /// <summary>
        /// Returns active services across all patients for one list view, and nOrderView picks an
        /// extra filter. 0 keeps unreceived services whose real deadline has already passed, 1
        /// keeps all unreceived services with a real deadline, 2 keeps services received in the
        /// last seven days, and any other value adds no filter. A deadline counts as real when it
        /// falls after 1 January 1981.
        /// </summary>
        public DataSet GetForListview(int nOrderView)
        {
            // Color is derived per row. With Deadline 2020-03-01, ReceivedUserId 0 and a later
            // current date, the row is DarkRed. With ReceivedUserId 5 it is DarkGreen whatever the
            // deadline. With a Deadline in year 1900 it shows N/A and stays Black until received.
            // Tag2 carries the row's patient id.
            string strSQL = @"
                SELECT 
                    OrderServices.OrderServiceId, 
                    CONCAT(Patients.LastName, ', ',	Patients.FirstName) AS PatientName,  
                    Patients.DOB,
                    Orders.OrderDate, 
                    Providers.Provider, 
                    OrderServices.ServiceName, 
                    OrderServices.ServiceDetails, 
                    IF(YEAR(OrderServices.Deadline)< 1981, 'N/A', DATE_FORMAT(OrderServices.Deadline, '%m/%d/%Y')) AS Deadline, 
                    IF(OrderServices.ReceivedUserId > 0, DATE_FORMAT(OrderServices.ReceivedDate, '%m/%d/%Y'), '') AS ReceivedDate,
                    IF(YEAR(OrderServices.Deadline) < 1981, 
                        IF(OrderServices.ReceivedUserId > 0, 'DarkGreen', 'Black'),
                        IF(OrderServices.ReceivedUserId > 0, 'DarkGreen', 
                            IF(DATE(OrderServices.Deadline) < CURRENT_DATE AND OrderServices.ReceivedUserId < 1, 
                                'DarkRed', 
                                'Black')) ) AS Color,
                    Patients.PatientId AS Tag2
                FROM Orders
                    INNER JOIN OrderServices ON OrderServices.OrderId=Orders.OrderId
                    INNER JOIN Providers ON Providers.ProviderId=Orders.ProviderId 
                    INNER JOIN Users ON Users.UserId=Orders.UserId 
                    INNER JOIN Patients ON Patients.PatientId=Orders.PatientId 
                WHERE OrderServices.Active = 1
                ORDER BY Orders.OrderDate DESC, Providers.Provider, OrderServices.ServiceName";


            if (nOrderView == 0)
            {
                // Replace hits the single WHERE keyword and appends a trailing AND, so the text
                // becomes WHERE <view filter> AND OrderServices.Active = 1 and the Active
                // condition is kept.
                strSQL = strSQL.Replace("WHERE", "WHERE OrderServices.ReceivedUserId = 0 AND OrderServices.Deadline < NOW() AND OrderServices.Deadline > ?olddate AND ");
            }
            else if (nOrderView == 1)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE OrderServices.ReceivedUserId = 0 AND OrderServices.Deadline > ?olddate AND ");
            }
            else if (nOrderView == 2)
            {
                strSQL = strSQL.Replace("WHERE", "WHERE OrderServices.ReceivedUserId > 0 AND OrderServices.ReceivedDate >= ADDDATE(NOW(), INTERVAL -7 DAY) AND ");
            }
            // ?olddate is supplied for every view, even those whose text never references it. It
            // is the same 1981 cut-off that the Deadline and Color columns use to decide N/A.
            return this.Client.GetDataSet(strSQL, new Dictionary<string, object> { { "?olddate", new DateTime(1981, 1, 1) } });

        }

        /// <summary>
        /// Lists every service, active or not, that was ordered for one patient from one order
        /// template. Inactive rows stay in the list but are colored Gray. CheckColumn is an empty
        /// column added to each row, and Tag1 carries the parent order id.
        /// </summary>
        public DataSet GetByPatientOrderTemplateForListview(int nPatientId, int nOrderTemplateId)
        {
            // UserName prefers "Last, First" with a stray separator trimmed. For example, an empty
            // LastName with FirstName Ann builds ", Ann", which becomes Ann. Only when both name
            // parts are empty does it fall back to Users.UserName.
            string strSQL = @"
                    SELECT 
	                    OrderServices.OrderServiceId, 
                        '' AS CheckColumn,
	                    Orders.OrderDate, 
	                    Providers.Provider, 
	                    IF(LENGTH(Users.LastName)> 0 OR LENGTH(Users.FirstName)> 0, 
		                    TRIM(BOTH ', ' FROM CONCAT(Users.LastName, ', ', Users.FirstName)),
		                    Users.UserName) AS UserName, 
	                    OrderServices.ServiceName, 
	                    OrderServices.ServiceDetails, 
	                    IF(YEAR(OrderServices.Deadline)< 1981, 'N/A', DATE_FORMAT(OrderServices.Deadline, '%m/%d/%Y')) AS Deadline, 
	                    IF(OrderServices.ReceivedUserId > 0, DATE_FORMAT(OrderServices.ReceivedDate, '%m/%d/%Y'), '') AS ReceivedDate,
	                    Orders.Requisition, 
	                    IF(NOT OrderServices.Active, 
		                    'Gray', 
		                    IF(YEAR(OrderServices.Deadline) < 1981, 
			                    IF(OrderServices.ReceivedUserId > 0, 
				                    'DarkGreen', 
				                    'Black'),
			                    IF(OrderServices.ReceivedUserId > 0, 
				                    'DarkGreen', 
				                    IF(DATE(OrderServices.Deadline) < CURRENT_DATE AND OrderServices.ReceivedUserId < 1,  
					                    'DarkRed', 
					                    'Black')) )) AS Color,
                        OrderServices.OrderId AS Tag1
                    FROM Orders
                    INNER JOIN OrderServices ON OrderServices.OrderId=Orders.OrderId 
                    INNER JOIN Providers ON Providers.ProviderId=Orders.ProviderId 
                    INNER JOIN Users ON Users.UserId=Orders.UserId 
                    WHERE Orders.PatientId=?patientid 
                      AND Orders.OrderTemplateId=?ordertemplateid   
                    ORDER BY Orders.OrderDate DESC, 
                      Providers.Provider, 
                      OrderServices.ServiceName;";

            return this.Client.GetDataSet(strSQL, new Dictionary<string, object> { { "?patientid", nPatientId }, { "?ordertemplateid", nOrderTemplateId } });

        }

        /// <summary>
        /// Loads several services together with their LOINC code and names from a list of id
        /// strings. The LEFT JOIN keeps services that have no matching LOINC row, and IFNULL turns
        /// their LOINC columns into empty strings.
        /// </summary>
        public DataTable GetById(List<string> lstOrderServiceId)
        {

            List<int> lstIds = new List<int>();
            // Ids are joined into the SQL text instead of being passed as parameters, so only
            // entries that parse as int reach the IN list.
            foreach (string strOrderServiceId in lstOrderServiceId)
            {
                int nId;
                if (int.TryParse(strOrderServiceId, out nId))
                    lstIds.Add(nId);
            }
            string strId = string.Join(",", lstIds);
            // A list that is empty, or where nothing parses, would produce IN (), which MySQL
            // rejects, so 0 is used instead. For example, {"12","abc","7"} gives 12,7 and {"abc"}
            // gives 0.
            if (strId == "")
                strId = "0";

            string strSQL = @"SELECT OrderServices.*,  
                                 IFNULL(Loinc.LOINC_NUM,'') AS LOINC_NUM, 
                                 IFNULL(Loinc.SHORTNAME,'') AS SHORTNAME, 
                                 IFNULL(Loinc.LONG_COMMON_NAME,'') AS LONG_COMMON_NAME
                          FROM OrderServices 
                          LEFT JOIN  {SharedTablesPrefix}Loinc ON OrderServices.LoincId = loinc.LoincId
                          WHERE OrderServices.OrderServiceId IN (" + strId + ")";
            return this.Client.GetDataTable(strSQL, null);
        }

        public DataSet GetByOrderId(int nOrderId)
        {
            string strSQL = "SELECT * FROM OrderServices WHERE OrderId=?orderid";
            return this.Client.GetDataSet(strSQL, new Dictionary<string, object> { { "?orderId", nOrderId } });
        }

        /// <summary>
        /// Joins the service to its order to read the patient id.
        /// </summary>
        public int GetPatientIdById(int nOrderServiceId)
        {
            string strSQL = "SELECT Orders.PatientId FROM OrderServices, Orders WHERE OrderServices.OrderServiceId=?orderserviceid AND Orders.OrderId=OrderServices.OrderId";
            int nPatientId = this.Client.GetValue<int>(strSQL, new Dictionary<string, object> { { "?orderserviceid", nOrderServiceId } });
            // Any result below 1 is reported as -1.
            if (nPatientId < 1)
            {
                nPatientId = -1;
            }
            return nPatientId;
        }

        public int GetOrderIdById(int nOrderServiceId)
        {
            // Reuses the single-id GetById and returns -1 when it yields null; otherwise it
            // returns the row's OrderId converted to int.
            DataRow drOrderService = GetById(nOrderServiceId);
            if (drOrderService != null)
            {
                return Convert.ToInt32(drOrderService["OrderId"]);
            }
            return -1;
        }

    }
}
