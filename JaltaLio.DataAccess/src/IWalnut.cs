/*
 * Declares a payment integration: reads of settings and locations, connect and disconnect,
 * facility mapping, and bill add, cancel and refund calls that return DataSets.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
public interface IWalnut : IDataAccessObject
	{
        DataRow Get();

        DataTable GetLocations();

        void Connect(string strPublicApiKey);
        void UpdateFacility(int nProviderLocationId, int nServiceFacilityId);
        void Refresh();
        DataSet Disconnect();
        DataSet AddBill(int patientBillId, string machineName, string computerName, string computerUserName);
        DataSet CancelBill(int id);
        DataSet RefundBill(int id, double refundAmount, string reason);
    }
}
