/*
 * Pullback data and responses, merchant services listing, insertion and deletion, and an enable
 * flag. Purchase and refund amounts are passed as strings, and the estimated fee as a nullable
 * double.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public interface ICareCredit : IDataAccessObject
	{
		DataSet GetDataForPullback(int nPatientId, int nPatientBillId, string landingPage, string serviceType, string purchaseAmt, 
			string refundAmt, double? estimatedFeeAmount, int nApptId);

		DataSet GetPullbackResponse(string strAuthToken, string strReferenceId, int nPatientId);

		DataSet GetServicesForComboBox();

		DataSet GetServicesForListView();

		int InsertService(string strMerchantNumber);

		void DeleteServices(List<int> lstIds);

		void UpdateEnable(bool bEnabled);
	}
}
