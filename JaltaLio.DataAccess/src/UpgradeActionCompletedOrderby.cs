/*
 * Sort keys for completed upgrade actions, numbered 0 to 3.
 */
namespace JaltaLio.DataAccess
{
    public enum UpgradeActionCompletedOrderby
    {
        ActionDate = 0,
        PracticeName = 1,
        Version = 2,
        Action = 3
    }
}
