/*
 * Declares one Replace call that takes a patient id and a provider id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface ITriggersPelraToPatientProviders : IDataAccessObject
    {
        void Replace(int nPatientId, int nProviderId);
    }
}
