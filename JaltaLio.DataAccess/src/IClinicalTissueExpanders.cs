/*
 * Defines the data access for a patient's tissue expander records. Reads return a DataSet for list
 * views or one DataRow by id, and writes insert, update or delete rows keyed by patient and record
 * id. The write methods carry tracing attributes that refer to nPatientId and nCTissueExpanderID
 * by a plain string, which the compiler does not check, so renaming either parameter means
 * changing the matching attribute string too. The single-side calls take a side string and one
 * serial number. The RightAndLeft calls take no side and instead take separate right and left
 * serial numbers.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalTissueExpanders : IDataAccessObject
    {

        DataSet GetByPatientForListView(int nPatientId);

        DataRow GetById(int nCTissueExpanderID);

        [TracingParameterSet(TracingParameter.CurrentClinicalTissueExpanderId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, System.DateTime dtEntry, string strSide, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumber, int nProductId);

        /// <summary>
        /// Unlike Insert, this returns nothing and takes one serial number per side in place of a
        /// side string, so the caller gets no new id back from it.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalTissueExpanderId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void InsertRightAndLeft(int nPatientId, System.DateTime dtEntry, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumberRight, string strSerialNumberLeft, int nProductId);

        [TracingParameterSet(TracingParameter.CurrentClinicalTissueExpanderId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateAsRightAndLeft(int nPatientId, System.DateTime dtEntry, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumberRight, string strSerialNumberLeft, int nProductId, int nCTissueExpanderID);

        [TracingParameterSet(TracingParameter.CurrentClinicalTissueExpanderId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, System.DateTime dtEntry, string strSide, string strManufacturer, string strProduct, string strStyle, string strSize, string strCatalogNumber, string strLotNumber, string strSerialNumber, int nProductId, int nCTissueExpanderID);

        [TracingParameterReplace(TracingParameter.CurrentClinicalTissueExpanderId, "nCTissueExpanderID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCTissueExpanderID);
        DataSet GetByPatientForListViews(int nPatientId);
    }
}
