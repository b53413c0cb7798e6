/*
 * Declares inserting a named appointment category with a disabled flag, returning an int, and
 * updating one by id.
 */
namespace JaltaLio.DataAccess
{
    public interface IAppointmentCategories : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string Name, bool Disabled);

        void Update(int AppointmentCategoryId, string Name, bool Disabled);
    }
}
