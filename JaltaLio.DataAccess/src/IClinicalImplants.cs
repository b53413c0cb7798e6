/*
 * Declares the data-access contract for a patient's implant records: list-view reads, a single-row
 * read, and writes that handle one side at a time or a right and left pair in one call. Write
 * members carry tracing attributes tied to the patient id and the implant id.
 */
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalImplants : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataSet GetByPatientForListViews(int nPatientId);
        DataRow GetById(int nCImplantID);

        [TracingParameterSet(TracingParameter.CurrentClinicalImplantId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, System.DateTime dtEntry, string strSurgeon, string strSide, string strManufacturer, string strProduct, string strCatalogNumber, string strLotNumber, string strSerialNumber, bool bImplanted, string strFillVolume, string strComments, string strStyle, int nProductId);

        /// <summary>
        /// Takes separate side and serial number strings for right and left, but one shared set of
        /// surgeon, product, lot and other fields, and returns void, unlike Insert.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalImplantId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void InsertRightAndLeft(int nPatientId, System.DateTime dtEntry, string strSurgeon, string strSideRight, string strSideLeft, string strManufacturer, string strProduct, string strCatalogNumber, string strLotNumber, string strSerialNumberRight, string strSerialNumberLeft, bool bImplanted, string strFillVolume, string strComments, string strStyle, int nProductId);

        /// <summary>
        /// Same parameter list as InsertRightAndLeft with nClinicalImplantId added at the end. The
        /// right and left sides and the two serial numbers are adjacent strings, so a swapped pair
        /// still compiles.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalImplantId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateRightAndLeft(int nPatientId, System.DateTime dtEntry, string strSurgeon, string strSideRight, string strSideLeft, string strManufacturer, string strProduct, string strCatalogNumber, string strLotNumber, string strSerialNumberRight, string strSerialNumberLeft, bool bImplanted, string strFillVolume, string strComments, string strStyle, int nProductId, int nClinicalImplantId);

        [TracingParameterReplace(TracingParameter.CurrentClinicalImplantId, "nCImplantID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCImplantID);

        /// <summary>
        /// The single-side Update takes nCImplantId second, after nPatientId, followed by Insert's
        /// fields in Insert's order.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalImplantId, "nCImplantID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nCImplantId, System.DateTime dtEntry, string strSurgeon, string strSide, string strManufacturer, string strProduct, string strCatalogNumber, string strLotNumber, string strSerialNumber, bool bImplanted, string strFillVolume, string strComments, string strStyle, int nProductId);
    }
}
