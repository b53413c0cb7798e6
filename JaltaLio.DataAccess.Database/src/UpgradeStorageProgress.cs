/*
 * A plain settable holder for a current count, a total count and a message.
 */
namespace JaltaLio.DataAccess.Database
{
    public class UpgradeStorageProgress
    {
        #region Properties

        public int CurrentProgress { get; set; }
        public int TotalProgress { get; set; }
        public string Message { get; set; }

        #endregion
    }

}
