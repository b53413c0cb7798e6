/*
 * Declares the data access for a patient's present address and phone numbers, with the patient id
 * as the only key in every member. Callers can write the whole record, write a subset without the
 * country and international numbers, or set one field at a time. Reads return the row or only the
 * cell number. Every write names nPatientId for CurrentPatientId tracing.
 */
using JaltaLio.Tracing;
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientPresentAddress : IDataAccessObject
    //! \endcond
    {

        /// <summary>
        /// Callers that pass only the patient id get bCountryCode as false.
        /// </summary>
        DataRow GetByPatientId(int nPatientId, bool bCountryCode = false);

        string GetPatientCellNumber(int nPatientId);

        /// <summary>
        /// This overload makes formatting an explicit choice. The single-argument form above leaves
        /// it to the implementer.
        /// </summary>
        string GetPatientCellNumber(int nPatientId, bool formatted);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strHomePhone, string strCell, string strCountry, string strHomePhoneIntl, string strCellIntl);

        /// <summary>
        /// UpdateChanged takes the same values as Update, plus a carrier id and a bool array passed
        /// alongside them.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateChanged(int nPatientId, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strHomePhone, string strCell, string strCountry, string strHomePhoneIntl, string strCellIntl, int carrier, bool[] changed);

        /// <summary>
        /// UpdateInfo takes the address and the two domestic phone numbers, but not the country or
        /// the international numbers.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateInfo(int nPatientId, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strHomePhone, string strCell);

        /// <summary>
        /// The setters from here to UpdateCarrier each take the patient id and a single value.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateAddress(int nPatientId, string strAddress);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateApt(int nPatientId, string strApt);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateCell(int nPatientId, string strCell);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateHomePhone(int nPatientId, string strHomePhone);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateCity(int nPatientId, string strCity);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateState(int nPatientId, string strState);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateZip(int nPatientId, string strZip);

        /// <summary>
        /// The carrier is passed as an int id, as it is in UpdateChanged.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateCarrier(int nPatientId, int nCarrierId);

        /// <summary>
        /// A read returning a bool. It carries no tracing attribute.
        /// </summary>
        bool IsTextPageAvailable(int nPatientId);

        /// <summary>
        /// Takes only the patient id, so no address values come from the caller here.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void InsertIfNotExits(int nPatientId);

    }
}
