/*
 * Declares reads by a pharmacy GUID string, as a combo-box DataSet or one DataRow, and an insert
 * that returns an int.
 */
using System;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Pharmaccies From Prescribe Service</c> DAO interface
	/// </summary>
	public interface IPharmaciesFromPrescribeService : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		DataSet GetByPharmacyGuidForComboBox(string strPharmacyGuid);
		DataRow GetByPharmacyGuid(string strPharmacyGuid);
		#endregion

		#region Insert Methods
		/// <summary>
		/// nPharmacyId, nStateId, dtTouchDate, nTypeId and nDetailTypeId are nullable, so null
		/// marks an absent value; the strings have no such marker. All 23 arguments are positional.
		/// </summary>
		int Insert(string strPharmacyGuid, int? nPharmacyId, string strStatus, string strNCPDP, string strStore, string strStoreName, string strAddress1, string strAddress2, string strTelephone1, string strTelephone2, string strFax, string strPhoneAlt1, string strPhoneAlt2, string strPhoneAlt3, string strPhoneAlt4, string strPhoneAlt5, string strCity, int? nStateId, string strZip, DateTime? dtTouchDate, string strStateAbbr, int? nTypeId, int? nDetailTypeId);
		#endregion

		#region Update Methods
		#endregion

		#region Delete Methods
		#endregion

		#endregion
	}
}
