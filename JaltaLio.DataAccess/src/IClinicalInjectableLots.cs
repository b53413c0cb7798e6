/*
 * Declares the data-access contract for lots of an injectable recorded for a patient. Every member
 * except GetById and Delete is scoped by both the patient id and the injectable id nCInjectableID.
 */
using System;
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalInjectableLots : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId, int nCInjectableID);
        DataSet GetByPatientForComboBox(int nPatientId, int nCInjectableID);
        DataRow GetById(int nCInjectableLotID);

        [TracingParameterSet(TracingParameter.CurrentClinicalInjectableLotId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, int nCInjectableID, string strLotNumber, System.DateTime dtExpiration, string strDilution);

        /// <summary>
        /// Update puts the lot id first, before the patient and injectable ids, while Delete puts
        /// the patient id first.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalInjectableLotId, "nCInjectableLotID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nCInjectableLotID, int nPatientId, int nCInjectableID, string strLotNumber, System.DateTime dtExpiration, string strDilution);

        [TracingParameterReplace(TracingParameter.CurrentClinicalInjectableLotId, "nCInjectableLotID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCInjectableLotID);
    }
}
