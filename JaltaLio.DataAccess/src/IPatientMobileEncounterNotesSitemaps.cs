/*
 * Declares data access for the numbered site markers on a mobile encounter note. Each marker has a
 * site number, X and Y coordinates, text, a circle position and a photo part. Rows can be read by
 * note or by id, inserted singly or as a DataTable through AddAll, updated, deleted by id, or all
 * deleted by note id.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientMobileEncounterNotesSitemaps : IDataAccessObject
    {
        #region Functions

        DataSet GetByPatientMobileEncounterNoteId(int nPatientMobileEncounterNoteId);

        DataRow GetById(int nId);

        int Insert(int nPatientMobileEncounterNoteId, int nSiteNumber, double dX, double dY, string strText, double dCircleX, double dCircleY,
            int nPhotoPart);

        void AddAll(DataTable dataTable);

        void Update(int nId, int nPatientMobileEncounterNoteId, int nSiteNumber, double dX, double dY, string strText, double dCircleX, double dCircleY,
            int nPhotoPart);

        void Delete(int nId);

        void DeleteAll(int nPatientMobileEncounterNoteId);

        #endregion
    }
}
