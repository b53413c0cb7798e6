/*
 * Declares saved searches per report: a combo box list, description and configuration reads by
 * report id, insert, update and delete by search id, and InsertDefaultReportSearchIfNeeded, which
 * takes two int values.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IReportSearches : IDataAccessObject
    {
        DataSet GetForComboBox(int nReportId);
        string GetDescriptionById(int nReportId);
        string GetConfigurationById(int nReportId);
        int Insert(int nReportId, string strName, string strDescription, string strConfiguration);
        void Update(int nReportSearchId, int nReportId, string strName, string strDescription, string strConfiguration);
        void Delete(int nReportSearchId);
        void InsertDefaultReportSearchIfNeeded(int nReport, int nReportId);
    }
}
