

/*
 * Creates claim batches numbered per day. A batch number looks like the date as YYYYMMDD, a dash
 * and a counter padded to three digits.
 */
namespace JaltaLio.DataAccess.Database
{
  public class ClaimBatch : DataAccessObject, IClaimBatch
  {
    public int Insert()
    {
      // Counts up from 1 until ExistsByBatchNumber finds no match for today. For example, if 001
      // and 002 exist today, the new batch gets 003.
      int nBatchNumber = 1;
      while (ExistsByBatchNumber(nBatchNumber))
      {
        nBatchNumber++;
      }

      // The stored batch number is built in SQL from the day's NOW() and the padded counter, the
      // same way ExistsByBatchNumber builds it.
      string sqlCommand = "INSERT INTO ClaimBatch (CreationDate, BatchNumber, LastTouched) VALUES (NOW(), CONCAT(DATE_FORMAT(NOW(), '%Y%m%d'), '-', LPAD(?batchnumber, 3, '0')), NOW())";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?batchnumber", nBatchNumber }
      };
      return Client.Execute(sqlCommand, parameters);
    }

    public bool ExistsByBatchNumber(int nBatchNumber)
    {
      string sqlCommand = "SELECT BatchNumber FROM ClaimBatch WHERE BatchNumber = CONCAT(DATE_FORMAT(NOW(), '%Y%m%d'), '-', LPAD(?batchnumber, 3, '0'))";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?batchnumber", nBatchNumber }
      };
      return !string.IsNullOrEmpty(Client.GetValue<string>(sqlCommand, parameters));
    }
  }
}
