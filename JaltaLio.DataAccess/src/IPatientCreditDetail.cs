/*
 * Reads a patient's credit balance as a double and lists credit details filtered by payment,
 * patient and bill ids.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPatientCreditDetail : IDataAccessObject
    {
        Double GetCreditBalance(int nPatientId);

        DataSet GetForListView(int nPatientBillPaymentId, int nPatientId, int nPatientBillId);

    }
}
