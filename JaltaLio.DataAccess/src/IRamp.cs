/*
 * Declares one sync call that takes referral source and procedures-of-interest tables together.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IRamp : IDataAccessObject
    {
        void SyncSettings(DataTable dataTableRefSources, DataTable dataTableProceduresOfInterests);
    }
}
