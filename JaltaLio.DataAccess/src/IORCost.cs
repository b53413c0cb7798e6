/*
 * Declares one Insert for a service facility taking forty duration values in quarter-hour steps.
 * These run from dH0M15 (15 minutes) to dH10 (10 hours): three values for hour zero, four for each
 * of hours 1 to 9, and dH10. They are positional, so their order must match.
 */
namespace JaltaLio.DataAccess
{
    public interface IORCost : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nServiceFacilityId, double dH0M15, double dH0M30, double dH0M45, double dH1, double dH1M15, double dH1M30, double dH1M45, double dH2, double dH2M15, double dH2M30, double dH2M45, double dH3, double dH3M15, double dH3M30, double dH3M45, double dH4, double dH4M15, double dH4M30, double dH4M45, double dH5, double dH5M15, double dH5M30, double dH5M45, double dH6, double dH6M15, double dH6M30, double dH6M45, double dH7, double dH7M15, double dH7M30, double dH7M45, double dH8, double dH8M15, double dH8M30, double dH8M45, double dH9, double dH9M15, double dH9M30, double dH9M45, double dH10);
    }
}
