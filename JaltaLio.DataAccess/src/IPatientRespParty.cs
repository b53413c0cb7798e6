/*
 * Declares the data access for a patient's responsible party. It has a read by patient id with an
 * optional country-code flag, and UpdateChanged. UpdateChanged takes identity, home address and
 * phones, employer details, international numbers, relationship, entity type and occupation,
 * together with a bool array.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientRespParty : IDataAccessObject
    //! \endcond
    {

        DataRow GetByPatientId(int nPatientId, bool bCountryCode = false);

        /// <summary>
        /// Relationship arrives twice, as strRelationship and nRelationship. Occupation also
        /// arrives twice, as strOccupation and nOccupationId.
        /// </summary>
        void UpdateChanged(int nPatientId, string strRelationship, string strNickName, string strLastName, string strFirstName, string strMI, DateTime dtDOB,
            string strSSN, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strHomePhone, string strCell,
            string strEmployer, string strEmployerAddress, string strEmployerCity, string strEmployerState, string strEmployerZip, string strEmployerZip4,
            string strEmployerPhone, string strEmployerFax, string strOccupation, string strExtension, string strCountry, string strEmployerCountry, string strHomePhoneIntl,
            string strCellIntl, string strEmployerPhoneIntl, string strEmployerFaxIntl, string employeeStatus, int nRelationship, string strSex, DateTime dtRetiredDate,
            int nEntityType, int nOccupationId, bool[] changed);

    }
}
