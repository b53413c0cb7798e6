/*
 * Updates birthday-email settings, taking no id: lead time, female and male templates, subject,
 * disabled.
 */
namespace JaltaLio.DataAccess
{
	public interface IBirthdayEmails : IDataAccessObject, IDataAccessCacheObject
	{
		void Update(int eTimePriorToSendType, int nTimePriorToSendValue, int nFemaleTemplateId, int nMaleTemplateId,
			string strEmailSubject, bool bDisabled);
	}
}
