/*
 * Declares appointment view display flags. InsertIfNotExists takes no arguments, and Update sets
 * all fourteen flags in one call.
 */
namespace JaltaLio.DataAccess
{
    public interface IUserApptViewConfiguration : IDataAccessObject, IDataAccessCacheObject
    {
        void InsertIfNotExists();

        void Update(bool bShowPatientName, bool bShowApptType, bool bShowFacility, bool bShowProvider, bool bShowReason, bool bShowComments, bool bShowConfirmed, bool bShowConfirmedReason, bool bShowConfirmedDate, bool bShowOfficeApptType, bool bShowOfficeFacility, bool bShowOfficeReason, bool bShowOfficeComments, bool bShowNickname);
    }
}
