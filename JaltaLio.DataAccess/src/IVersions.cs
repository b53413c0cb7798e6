/*
 * Declares version lookups: Get returns the whole row, each String getter returns one component,
 * and ExistsTable returns a bool.
 */
using System;

namespace JaltaLio.DataAccess
{
    public interface IVersions : IDataAccessObject
	{

        #region "methods"

        System.Data.DataRow Get();
        String GetJaltaLio();
        String GetPNOutlookPlugin();
        String GetPNReminderService();
        String GetPNHl7messageservice2();
        bool ExistsTable();

        #endregion
    }
}
