/*
 * Declares a list-view read by source and type, and one InsertUpdate call that takes a payment id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IRefSourcePayments : IDataAccessObject
    {
        DataSet GetForListView(int nRefSourceId, int nType);
        int InsertUpdate(int nPaymentId, int nRefSourceId, int nObjectId, DateTime paymentDate, double paymentAmount);
    }
}
