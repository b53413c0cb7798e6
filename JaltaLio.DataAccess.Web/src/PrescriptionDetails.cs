/*
 * Wraps two prescription-detail routes: a PUT that sends a new and an old provider string, and a
 * DataSet read that takes no arguments.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;


namespace JaltaLio.DataAccess.Web
{
	public class PrescriptionDetails: DataAccessObject, IPrescriptionDetails
	{
		
#region Methods
		/// <summary>
		/// Both strings are sent exactly as given under keys naming which is new and which is old,
		/// so passing them in the wrong order sends each under the other's key.
		/// </summary>
		public void UpdateProvider(string strNewProvider, string strOldProvider)
		{
			var args = new Dictionary<string, object>();
            args.Add("strNewProvider", strNewProvider);
            args.Add("strOldProvider", strOldProvider);
			Client.Execute("PrescriptionDetails/UpdateProvider", "PUT", args);
		}		
		
		public DataSet GetPrescribedMedications()
		{
			return Client.GetDataSet("PrescriptionDetails/GetPrescribedMedications");
		}		

#endregion
	} // class
} // namespace
