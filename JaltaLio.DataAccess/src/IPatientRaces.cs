/*
 * Declares the data access for the races recorded per patient. Members read ids or text, insert
 * one race or a list, and delete by patient id alone.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientRaces : IDataAccessObject
    //! \endcond
    {
        List<int> GetIdsByPatientId(int nPatientId);

        string GetRaceHeaderByPatientId(int nPatientId);

        string GetRaceByPatientId(int nPatientId);

        int Insert(int nPatientId, int nRaceId);

        void InsertRaces(int nPatientId, List<int> nRaceIds);

        void Delete(int nPatientId);
    }
}
