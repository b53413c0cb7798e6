/*
 * Handles cached culture records with insert and update but no delete. Each record holds a name,
 * code, disabled flag, phone format and date format. Update binds its tracing attribute to
 * nCultureID by name.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface ICultures : IDataAccessObject, IDataAccessCacheObject
    {

        [TracingParameterSet(TracingParameter.CurrentCultureId)]
        int Insert
        (
            string strName,
            string strCode,
            bool bDisabled,
            string strPhoneFormat,
            string strDateFormat
        );

        [TracingParameterReplace(TracingParameter.CurrentCultureId, "nCultureID")]
        void Update
        (
            int nCultureID,
            string strName,
            string strCode,
            bool bDisabled,
            string strPhoneFormat,
            string strDateFormat
        );
    }
}
