/*
 * Sort keys for pending upgrade actions, with the same values as the completed list.
 */
namespace JaltaLio.DataAccess
{
    public enum UpgradeActionPendingOrderby
    {
        ActionDate = 0,
        PracticeName = 1,
        Version = 2,
        Action = 3
    }
}
