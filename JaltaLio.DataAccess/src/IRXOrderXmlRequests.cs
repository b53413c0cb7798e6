/*
 * Declares prescription script requests. Both inserts take provider, location and patient ids and
 * return a DataRow, with the refill insert also taking a refill request GUID string. The update
 * records response text and error details by request id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IRXOrderXmlRequests : IDataAccessObject
    {
        DataRow InsertPrescriptionScript(int nProviderId, int nLocationId, int nPatientId);
        DataRow InsertRefillResponseNewCropScript(int nProviderId, int nLocationId, int nPatientId, string strRefillRequestGuid);
        void UpdatePrescriptionScript(int nRxOrderXmlRequestId, string strReponseText, bool bErrorReceived, string strErrorText);
    }
}
