/*
 * Reads SystemList rows in three ways: the whole named data set, the rows for one group label, or
 * one row matched by group id and label. The private single-row lookup feeds
 * GetIdBySystemListGroupIdAndSystemListLabel, which turns a missing row into 0. Each of the five
 * communication-type helpers calls that method with group CommunicationType and its own fixed
 * label.
 */
using NodaTime;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    
    public class SystemList : DataAccessObject, ISystemList
    {
        #region Get Methods

        public DataSet Get()
        {
            return Client.GetDataSetByName("SystemList");
        }

        public DataSet GetBySystemListGroupLabel(string strSystemListGroupLabel)
        {
            // Filters on the group's label text, not its id, and returns all matching rows as a
            // data set.
            string strQuery = "SELECT * FROM SystemList WHERE SystemListGroupLabel = ?SystemListGroupLabel";

            var values = new Dictionary<string, object>() { { "?SystemListGroupLabel", strSystemListGroupLabel } };

            return Client.GetDataSet(strQuery, values);
        }

        private DataRow GetBySystemListGroupIdAndSystemListLabel(SystemListGroup eSystemListGroup, string strSystemListLabel)
        {
            // Both the group and the label are bound as parameters; the group is passed as the
            // SystemListGroup value itself.
            string strQuery = "SELECT * FROM SystemList WHERE SystemListGroupId = ?eSystemListGroup AND SystemListLabel = ?strSystemListLabel";

            var values = new Dictionary<string, object>() { { "?eSystemListGroup", eSystemListGroup },
                                                            { "?strSystemListLabel", strSystemListLabel } };

            return Client.GetDataRow(strQuery.ToString(), values);
        }

        public int GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup eSystemListGroup, string strSystemListLabel)
        {
            DataRow drSystemList = this.GetBySystemListGroupIdAndSystemListLabel(eSystemListGroup, strSystemListLabel);
            // A null row means no match, and 0 is returned for it, so 0 stands for not found.
            if (drSystemList != null)
            {
                return Convert.ToInt32(drSystemList["Systemlistid"]);
            }

            return 0;
        }

        public int GetCommunicationTypeIdNone()
        {
            // Each helper hard-codes its label, so if the stored label differs from the text here
            // the helper returns 0.
            return this.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "None");
        }//GetCommunicationTypeIdNone

        public int GetCommunicationTypeIdInformation()
        {
            return this.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "Information");
        }

        public int GetCommunicationTypeIdAlert()
        {
            return this.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "Alert");
        }

        public int GetCommunicationTypeIdSevereAlert()
        {
            return this.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "Severe Alert");
        }

        public int GetCommunicationTypeIdQuestion()
        {
            return this.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "Question");
        }

        #endregion Get Methods
    }
}
