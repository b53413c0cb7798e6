/*
 * Declares operations on leads for a patient. It inserts a lead and stores its external lead
 * fields. It marks results as downloaded with a rendered date or as not received, lists leads not
 * filed, and maps a lead id back to its patient id.
 */
using System;

namespace JaltaLio.DataAccess
{
    public interface INewLookNowLeads : IDataAccessObject
    {
        int Insert(int nPatientId);
        void updateNewLookNowLeadNewLookNowFields(int nId, int nPNowCloudLeadsId, string strNewLookNowLeadId, string strNewlookNowNodeId, string strNewLookNowCompleteLeadOrderUrl);
        void UpdateAsResultsDownloaded(int nId, DateTime dtNewLookNowRenderedDate);
        void UpdateAsResultNotReceived(int nId);
        System.Data.DataSet GetNotFiledForListview();
        int GetPatientIdById(int nId);
    }
}
