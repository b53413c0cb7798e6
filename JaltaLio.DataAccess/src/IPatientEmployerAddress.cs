/*
 * Declares data access for a patient's employer address, keyed by patient id. It can read the
 * whole record as a DataRow or just the phone as a string. It can write single fields or every
 * field at once. CreateIfNeeded takes only the patient id.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientEmployerAddress : IDataAccessObject
    {
        /// <summary>
        /// bCountryCode defaults to false, so a call without it passes false.
        /// </summary>
        DataRow GetByPatientId(int nPatientId, bool bCountryCode = false);
        string GetPhoneByPatientId(int nPatientId);

        void CreateIfNeeded(int nPatientId);
        void UpdatePhone(int nPatientId, string strPhone);
        void UpdateOccupationId(int nPatientId, int nOccupationId);
        /// <summary>
        /// Every field is passed together with a bool array named changed. This signature does not
        /// fix how the array's positions match the fields.
        /// </summary>
        void Update(int nPatientId, string strEmployer, string strAddress, string strCity, string strState, string strZip, string strZip4,
            string strPhone, string strFax, string strOccupation, string strExtension, string strCountry, string strPhoneIntl, string strFaxIntl,
            int nOccupation, string employeeStatus, DateTime dtRetiredDate, bool[] changed);
    }
}
