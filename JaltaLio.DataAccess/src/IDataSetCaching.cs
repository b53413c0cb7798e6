/*
 * Declares reading a cached DataSet and the server's last-modified time, and an update keyed by a
 * name string.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IDataSetCaching : IDataAccessObject
    {
        DataSet Get();
        DateTime GetServerLastModifiedByName();
        void Update(string strName);
    }
}
