/*
 * Reads and writes payments for one referral source through the shared Client. GetForListView
 * picks a joined table by the source type, then adds the filter and sort that every branch shares.
 * GetById returns one payment's stored fields. InsertUpdate sends a write to the private insert or
 * update by the sign of the id. Unlike the Recipients writes, these writes refresh and clear no
 * cache.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace JaltaLio.DataAccess.Database
{
  /// <summary>
  /// Payments made to referral sources. RefObjectId points to a different table depending on the
  /// source type.
  /// </summary>
  [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Ignoring this rule due to meldarel code conventions")]
  public class RefSourcePayments : DataAccessObject, IRefSourcePayments
  {
    /// <summary>
    /// The source type selects the joined table: 4 or 5 items, 1 patients, 2 providers, 3 insurance
    /// plans. Each branch ends in a WHERE clause, so the appended text starts with "and".
    /// </summary>
    public DataSet GetForListView(int nRefSourceId, int nType)
    {
      string strQuery = "";

      if (nType == 4 || nType == 5)
      {
        // Types 4 and 5 share one join against refsourceitems, and the item's name fills the
        // second column.
        strQuery = "SELECT refsourcepaymentid, itemname, rp.refsourceid, ri.refsourceitemid, DATE_FORMAT(PaymentDate,'%m/%d/%Y') as PaymentDate, format(paymentAmount,2) as paymentAmount, rp.refobjectid as Tag1 FROM refsourceitems ri, refsourcepayments rp where ri.refsourceitemid = rp.refobjectid";
      }
      else if (nType == 1)
      {
        // The display name joins first and last name with a space, so "Ann" and "Lee" give "Ann
        // Lee".
        strQuery = "SELECT refsourcepaymentid, concat(p.firstname, ' ', p.lastname) as name, rp.refsourceid, p.patientid, DATE_FORMAT(PaymentDate,'%m/%d/%Y') as PaymentDate, format(paymentAmount, 2) as paymentAmount, rp.refobjectid as Tag1 FROM patients p, refsourcepayments rp where p.patientid = rp.refobjectid";
      }
      else if (nType == 2)
      {
        // Every branch yields the same shape: payment id, a name column, source id, the joined
        // key, the date, the amount and Tag1.
        strQuery = "SELECT refsourcepaymentid, p.provider, rp.refsourceid, p.providerid, DATE_FORMAT(PaymentDate,'%m/%d/%Y') as PaymentDate, format(paymentAmount, 2) as paymentAmount, rp.refobjectid as Tag1 FROM providers p, refsourcepayments rp where p.providerid = rp.refobjectid";
      }
      else if (nType == 3)
      {
        // format(paymentAmount, 2) returns text with two decimals and thousands separators, so
        // 1234.5 shows as "1,234.50", and the list can't do arithmetic on it.
        strQuery = "SELECT refsourcepaymentid, i.company, rp.refsourceid, i.insuranceplanid, DATE_FORMAT(PaymentDate,'%m/%d/%Y') as PaymentDate, format(paymentAmount, 2) as paymentAmount, rp.refobjectid as Tag1 FROM insuranceplans i, refsourcepayments rp where i.insuranceplanid = rp.refobjectid";
      }

      // Sorting uses the payment's date, not the formatted mm/dd/yyyy alias of the same name.
      strQuery += " and rp.RefSourceId=?refsourceid ORDER BY rp.PaymentDate DESC";

      var parameters = new Dictionary<string, object>
      {
        { "?refsourceid", nRefSourceId }
      };

      return Client.GetDataSet(strQuery, parameters);
    }

    public DataRow GetById(int nPaymentId)
    {
      // Date and amount come back as stored, not as the mm/dd/yyyy text and formatted amount of
      // the list query.
      var strQuery = "SELECT  refobjectid, PaymentDate, paymentAmount FROM refsourcepayments where refsourcepaymentid = ?paymentid";

      var parameters = new Dictionary<string, object>
      {
        { "?paymentid", nPaymentId }
      };

      return Client.GetDataRow(strQuery, parameters);
    }

    /// <summary>
    /// A positive id updates that payment and returns the same id. Zero or a negative id inserts
    /// and returns Execute's result.
    /// </summary>
    public int InsertUpdate(int nPaymentId, int nRefSourceId, int nObjectId, System.DateTime paymentDate, double paymentAmount)
    {
      if (nPaymentId > 0)
      {
        update(nPaymentId, nRefSourceId, nObjectId, paymentDate, paymentAmount);
        // The update's outcome is not checked, so the caller gets back the id it passed even if no
        // row matched.
        return nPaymentId;
      }

      // With an id of 0 or below, the new row's value from Execute is returned to the caller.
      return insert(nRefSourceId, nObjectId, paymentDate, paymentAmount);
    }

    private int insert(int nRefSourceId, int nObjectId, System.DateTime paymentDate, double paymentAmount)
    {
      var strQuery = "INSERT INTO RefSourcePayments (RefSourceId, RefObjectId, PaymentDate, PaymentAmount) VALUES (?refsourceid,?refobjectid,?paymentdate,?paymentamount)";

      var parameters = new Dictionary<string, object>
      {
        { "?refsourceid", nRefSourceId },
        { "?refobjectid", nObjectId },
        { "?paymentdate", paymentDate },
        { "?paymentamount", paymentAmount }
      };

      return Client.Execute(strQuery, parameters);
    }

    private void update(int nPaymentId, int nRefSourceId, int nObjectId, System.DateTime paymentDate, double paymentAmount)
    {
      // Every column is overwritten, RefSourceId included, so a payment can be moved to another
      // source or linked object.
      var strQuery = "Update RefSourcePayments set RefSourceId = ?refsourceid, RefObjectId = ?refobjectid, PaymentDate = ?paymentdate, PaymentAmount = ?paymentamount where refsourcePaymentId = ?paymentid";

      var parameters = new Dictionary<string, object>
      {
        { "?refsourceid", nRefSourceId },
        { "?refobjectid", nObjectId },
        { "?paymentdate", paymentDate },
        { "?paymentamount", paymentAmount },
        { "?paymentid", nPaymentId }
      };

      Client.Execute(strQuery, parameters);
    }
  }
}
