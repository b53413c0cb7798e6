/*
 * Reads the DataSetCaching set by name, asks the server for a last-modified time and PUTs a name
 * to the bare controller route.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class DataSetCaching: DataAccessObject, IDataSetCaching
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("DataSetCaching");
        }

        public DateTime GetServerLastModifiedByName()
        {
            // Sends no parameters at all; the reply is read as a DateTime.
            return Client.Execute<DateTime>("DataSetCaching/GetServerLastModifiedByName", "GET");
        }

        public void Update(String strName)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "strName", strName }};
            this.Client.Execute("DataSetCaching", "PUT", parameters);
        }
    }
}
