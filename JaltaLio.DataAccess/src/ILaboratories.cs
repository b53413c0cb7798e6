/*
 * Keeps laboratory names. Insert takes only a name, while Update also sets the disabled flag.
 */
namespace JaltaLio.DataAccess
{
    public interface ILaboratories : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strLaboratory);
        void Update(int LaboratoryId, string strLaboratory, bool disabled);
    }
}
