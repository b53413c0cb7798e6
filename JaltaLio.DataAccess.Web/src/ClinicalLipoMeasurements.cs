/*
 * Wraps the service calls for a patient's body measurement records. Each method copies its
 * arguments into a string-keyed dictionary under their own parameter names and hands it to Client
 * together with a resource path and an HTTP verb string. Reads come back as a DataSet, a DataRow
 * or an int, and writes return the POST's int or nothing. The single-record get, insert, update
 * and delete all use the bare ClinicalMacroLipoMeasurements path and differ only by verb, so the
 * verb string alone picks the operation. No state is kept between calls; each one builds a fresh
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Keys are literal strings that happen to match the parameter names. Renaming a C# parameter
    /// leaves the key sent unchanged, but editing a key string changes what the service receives.
    /// </summary>
    public class ClinicalLipoMeasurements : DataAccessObject, IClinicalLipoMeasurements
    {
        /// <summary>
        /// Both keys are always added, so a false bPreOp is sent explicitly rather than left out.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId, bool bPreOp)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);

            parameters.Add("bPreOp", bPreOp);


            return Client.GetDataSet("ClinicalLipoMeasurements/GetByPatientForListView", "GET", parameters);
        }
        
         /// <summary>
         /// Sends the same patient key as the method above but no bPreOp, and targets the plural
         /// GetByPatientForListViews path. It is a separate endpoint, not an overload, so the two
         /// paths are not interchangeable.
         /// </summary>
         public DataSet GetByPatientForListViews(int nPatientId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);

           

            return Client.GetDataSet("ClinicalLipoMeasurements/GetByPatientForListViews", "GET", parameters);
        }
        /// <summary>
        /// Looks up one row by record id alone, with GET on the bare path; no patient id is sent.
        /// </summary>
        public DataRow GetById(int nCLipoMeasurementID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nCLipoMeasurementID", nCLipoMeasurementID);

            return Client.GetDataRow("ClinicalLipoMeasurements", "GET", parameters );
        }
        /// <summary>
        /// Uses the same two keys as the list view, but the result comes back as a single int from
        /// Execute&lt;int&gt;.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId, bool bPreOp)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("bPreOp", bPreOp);

            return Client.Execute<int>("ClinicalLipoMeasurements/GetLastIdByPatientId", "GET", parameters);
        }
        /// <summary>
        /// Twenty-four keys are sent: patient id, flag, entry date, eighteen body measurements,
        /// comments and the two percentage values. Twenty of the arguments are doubles in one long
        /// positional list, so swapping two of them (for example dLeftThigh and dRightThigh)
        /// compiles and sends each value under the other's key.
        /// </summary>
        public int Insert(int nPatientId, bool bPreOp, DateTime dtEntry, double dLowerAb, double dWaist, double dUpperAb, double dRightThigh, double dLeftThigh, double dRightKnee, double dLeftKnee, double dRightArm, double dLeftArm, double dWeight, double dBreast, double dChest, double dHip, double dLeftCalf, double dRightCalf, double dLeftAnkle, double dRightAnkle, double dUmbilical, string strComments, double dpercentoffat, double dpercentofwater)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("bPreOp", bPreOp);
            parameters.Add("dtEntry", dtEntry);
            parameters.Add("dLowerAb", dLowerAb);
            parameters.Add("dWaist", dWaist);
            parameters.Add("dUpperAb", dUpperAb);
            parameters.Add("dRightThigh", dRightThigh);
            parameters.Add("dLeftThigh", dLeftThigh);
            parameters.Add("dRightKnee", dRightKnee);
            parameters.Add("dLeftKnee", dLeftKnee);
            parameters.Add("dRightArm", dRightArm);
            parameters.Add("dLeftArm", dLeftArm);
            parameters.Add("dWeight", dWeight);
            parameters.Add("dBreast", dBreast);
            parameters.Add("dChest", dChest);
            parameters.Add("dHip", dHip);
            parameters.Add("dLeftCalf", dLeftCalf);
            parameters.Add("dRightCalf", dRightCalf);
            parameters.Add("dLeftAnkle", dLeftAnkle);
            parameters.Add("dRightAnkle", dRightAnkle);
            parameters.Add("dUmbilical", dUmbilical);
            parameters.Add("strComments", strComments);
            parameters.Add("dpercentoffat", dpercentoffat);
            parameters.Add("dpercentofwater", dpercentofwater);


            // Execute<int> already yields an int; Convert.ToInt32 hands that same value back to
            // the caller.
            return Convert.ToInt32( Client.Execute<int>("ClinicalLipoMeasurements", "POST", parameters));
        }
        /// <summary>
        /// Sends the record id first, then the same twenty-four keys Insert sends, with PUT on the
        /// bare path. Every field goes out on each call; there is no partial form here.
        /// </summary>
        public void Update(int nCLipoMeasurementID, int nPatientId, bool bPreOp, DateTime dtEntry, double dLowerAb, double dWaist, double dUpperAb, double dRightThigh, double dLeftThigh, double dRightKnee, double dLeftKnee, double dRightArm, double dLeftArm, double dWeight, double dBreast, double dChest, double dHip, double dLeftCalf, double dRightCalf, double dLeftAnkle, double dRightAnkle, double dUmbilical, string strComments, double dpercentoffat, double dpercentofwater)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nCLipoMeasurementID", nCLipoMeasurementID);
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("bPreOp", bPreOp);
            parameters.Add("dtEntry", dtEntry);
            parameters.Add("dLowerAb", dLowerAb);
            parameters.Add("dWaist", dWaist);
            parameters.Add("dUpperAb", dUpperAb);
            parameters.Add("dRightThigh", dRightThigh);
            parameters.Add("dLeftThigh", dLeftThigh);
            parameters.Add("dRightKnee", dRightKnee);
            parameters.Add("dLeftKnee", dLeftKnee);
            parameters.Add("dRightArm", dRightArm);
            parameters.Add("dLeftArm", dLeftArm);
            parameters.Add("dWeight", dWeight);
            parameters.Add("dBreast", dBreast);
            parameters.Add("dChest", dChest);
            parameters.Add("dHip", dHip);
            parameters.Add("dLeftCalf", dLeftCalf);
            parameters.Add("dRightCalf", dRightCalf);
            parameters.Add("dLeftAnkle", dLeftAnkle);
            parameters.Add("dRightAnkle", dRightAnkle);
            parameters.Add("dUmbilical", dUmbilical);
            parameters.Add("strComments", strComments);
            parameters.Add("dpercentoffat", dpercentoffat);
            parameters.Add("dpercentofwater", dpercentofwater);

            Client.Execute( "ClinicalLipoMeasurements", "PUT", parameters );
        }
        /// <summary>
        /// Patient id comes first and record id second. Both are ints, so swapped arguments compile
        /// and put each value under the other key.
        /// </summary>
        public void Delete(int nPatientId, int nCLipoMeasurementID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId); 
            parameters.Add("nCLipoMeasurementID", nCLipoMeasurementID);

            // DELETE on the same bare path the get, insert and update use; only the verb differs.
            Client.Execute("ClinicalLipoMeasurements", "DELETE", parameters);
        }
    }
}
