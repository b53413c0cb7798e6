/*
 * Declares per-patient access rights. It covers list views by user and by role and a role combo
 * box that takes the selected role id. It also covers reads by id and the object ids of a patient,
 * and insert with object type and id, lock update and delete.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface IPatientAccessRights : IDataAccessObject
    {
        System.Data.DataSet GetByPatientAndUserForListView(int nPatientId);
        System.Data.DataSet GetByPatientAndRoleForListView(int nPatientId);
        System.Data.DataSet GetByPatientAndRoleForComboBox(int nPatientId, int nSelectedRoleId);
        System.Data.DataRow GetById(int nPatientAccessRightId);
        List<int> GetObjectIdsById(int nPatientId);
        int Insert(int nPatientId, int nObjectType, int nObjectId, int nLocked);
        void Update(int nPatientAccessRightId, int nLocked);
        void Delete(int nPatientAccessRightId);
    }
}
