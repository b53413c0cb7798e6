/*
 * Defines the data access for a patient's waxing entries: a list-view DataSet per patient, one
 * DataRow by id, and insert, update and delete calls. Insert carries TracingParameterSet for the
 * id it returns. Update and Delete carry TracingParameterReplace, which is bound by string to the
 * parameter names nCWaxingID and nPatientId.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalWaxings : IDataAccessObject
    {
        
        DataSet GetByPatientForListView(int nPatientId);

        DataRow GetById(int nCWaxingID);

        [TracingParameterSet(TracingParameter.CurrentClinicalWaxingId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, System.DateTime dtEntry, string strAreasOfFocus, string strComments);

        [TracingParameterReplace(TracingParameter.CurrentClinicalWaxingId, "nCWaxingID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nCWaxingID, System.DateTime dtEntry, string strAreasOfFocus, string strComments);

        [TracingParameterReplace(TracingParameter.CurrentClinicalWaxingId, "nCWaxingID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCWaxingID);
    }
}
