/*
 * Reaches patient membership plan records through Client, with no cache involved. Queries return a
 * DataRow, a DataSet or a bool, and the write methods send PUT requests. Each method packs its
 * arguments into a dictionary keyed by the parameter names and picks a route under
 * PatientMembershipPlans plus a verb. GetById uses the bare route with GET, GetForUltraGrid reads
 * with POST, and Cancel writes with PUT yet hands back a DataRow. None of the methods here clears
 * a cache entry, unlike the settings classes.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
  /// <summary>
  /// Implements the DAO interface for this class
  /// </summary>
  public class PatientMembershipPlans : DataAccessObject, IPatientMembershipPlans
  {
    #region Queries
    /// <summary>
    /// Returns a single row from the GetAllDataById route, sending the one key nId with GET.
    /// </summary>
    public DataRow GetAllDataById(int nId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nId", nId },
      };

      return Client.GetDataRow("PatientMembershipPlans/GetAllDataById", "GET", param);
    }

    /// <summary>
    /// Uses the bare PatientMembershipPlans route, so this is the plain GET for the resource, and
    /// nBillQuoteFlags travels with the id.
    /// </summary>
    public DataRow GetById(int nId, int nBillQuoteFlags)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nBillQuoteFlags", nBillQuoteFlags },
        { "nId", nId },
      };

      return Client.GetDataRow("PatientMembershipPlans", "GET", param);
    }

    /// <summary>
    /// The key here is the singular nBillQuoteFlag, against nBillQuoteFlags in GetById; each is
    /// passed exactly as written.
    /// </summary>
    public DataRow GetInfoById(int nBillQuoteFlag, int nPatientBillQuoteId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nBillQuoteFlag", nBillQuoteFlag },
        { "nPatientBillQuoteId", nPatientBillQuoteId },
      };

      return Client.GetDataRow("PatientMembershipPlans/GetInfoById", "GET", param);
    }

    public DataSet GetDataToCancelById(int nId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nId", nId },
      };

      return Client.GetDataSet("PatientMembershipPlans/GetDataToCancelById", "GET", param);
    }

    /// <summary>
    /// The enum and both id lists are boxed into the dictionary as objects. Null or empty lists are
    /// passed along unchanged, with no filtering here.
    /// </summary>
    public DataSet GetForUltraGrid(MembershipStatus eStatus, DateTime dtStartDate, DateTime dtEndDate, List<int> lstFacilitiesIds, List<int> lstMembershipsPlansIds)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "eStatus", eStatus },
        { "dtStartDate", dtStartDate },
        { "dtEndDate", dtEndDate },
        { "lstFacilitiesIds", lstFacilitiesIds},
        { "lstMembershipsPlansIds", lstMembershipsPlansIds}
      };

      // This read uses POST rather than GET, the only query in this class that does.
      return Client.GetDataSet("PatientMembershipPlans/GetForUltraGrid", "POST", param);
    }

    public DataSet GetToUpdatePatientLabel(int nPatientId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientId", nPatientId },
      };

      return Client.GetDataSet("PatientMembershipPlans/GetToUpdatePatientLabel", "GET", param);
    }
    #endregion

    #region Commands
    /// <summary>
    /// Sends ten values, including the computer name and user name, which come from the caller;
    /// nothing here fills them in.
    /// </summary>
    public void Update(int nId, int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan, DateTime dtStartDate, int nNumber, int nTotalNumber, int nChargeMonthDay, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nId", nId },
        { "nMembershipPlanId", nMembershipPlanId },
        { "eMembershipPlanPaymentPlan", eMembershipPlanPaymentPlan },
        { "dtStartDate", dtStartDate },
        { "nNumber", nNumber },
        { "nTotalNumber", nTotalNumber },
        { "nChargeMonthDay", nChargeMonthDay },
        { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices},
        { "strComputerName", strComputerName },
        { "strComputerUserName", strComputerUserName },
      };

      Client.Execute("PatientMembershipPlans/Update", "PUT", param);
    }

    /// <summary>
    /// Finds the plan through a patient bill id rather than the plan id, as
    /// UpdateAsAutoPayFromPatientBillId below also does.
    /// </summary>
    public void UpdateAsDeclinedByPatientBillId(int nPatientBillId, DateTime dtDeclinedDate, string strDeclinedReason)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientBillId", nPatientBillId },
        { "dtDeclinedDate", dtDeclinedDate },
        { "strDeclinedReason", strDeclinedReason },
      };

      Client.Execute("PatientMembershipPlans/UpdateAsDeclinedByPatientBillId", "PUT", param);
    }

    public void UpdateAsAutoPayFromPatientBillId(int nPatientBillId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientBillId", nPatientBillId },
      };

      Client.Execute("PatientMembershipPlans/UpdateAsAutoPayFromPatientBillId", "PUT", param);
    }

    public void CancelAutoPayById(int nId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nId", nId },
      };

      Client.Execute("PatientMembershipPlans/CancelAutoPayById", "PUT", param);
    }

    /// <summary>
    /// Although it sits with the commands, this is a GET that returns the bool from
    /// Execute&lt;bool&gt;.
    /// </summary>
    public bool IsThereAutoPayByPatientId(int nPatientId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientId", nPatientId },
      };

      return Client.Execute<bool>("PatientMembershipPlans/IsThereAutoPayByPatientId", "GET", param);
    }

    /// <summary>
    /// The nullable date goes in as is, so a null value becomes a null dictionary entry rather than
    /// being left out.
    /// </summary>
    public void UpdateDateToCancelById(DateTime? dtDateToCancel, int nId)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "dtDateToCancel", dtDateToCancel },
        { "nId", nId },
      };

      Client.Execute("PatientMembershipPlans/UpdateDateToCancelById", "PUT", param);
    }

    /// <summary>
    /// Places the refund details and the invoices DataTable in one dictionary. The DataTable is
    /// added as the same object, not a copy.
    /// </summary>
    public DataRow Cancel(int nPatientMembershipPlanId, DateTime dtCancelledDate, int nRefundMethodId, string strRefundMethod, int nPayeezyRefundTransactionId, DataTable dtInvoicesWithUnearnedIncome, bool bAwardPointsForInsuranceInvoices, string strMachineName, string strComputerName, string strComputerUserName)
    {
      Dictionary<string, object> param = new Dictionary<string, object>
      {
        { "nPatientMembershipPlanId", nPatientMembershipPlanId },
        { "dtCancelledDate", dtCancelledDate },
        { "nRefundMethodId", nRefundMethodId },
        { "strRefundMethod", strRefundMethod },
        { "nPayeezyRefundTransactionId", nPayeezyRefundTransactionId },
        { "dtInvoicesWithUnearnedIncome", dtInvoicesWithUnearnedIncome },
        { "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices},
        { "strMachineName", strMachineName },
        { "strComputerName", strComputerName },
        { "strComputerUserName", strComputerUserName },
      };

      // Unlike the other writes, the result comes back through GetDataRow with PUT, so the caller
      // receives one row from the cancel call.
      return Client.GetDataRow("PatientMembershipPlans/Cancel", "PUT", param);
    }
    #endregion
  }
}
