/*
 * Declares an Insert that takes a service facility id and one amount per quarter-hour duration,
 * and returns an int.
 */
namespace JaltaLio.DataAccess
{
    using System;

    public interface IAnesthesiaCost : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// The 40 doubles run in 15-minute steps from dH0M15 to dH10, and 40 × 15 is 600 minutes.
        /// Arguments must be passed in that sequence.
        /// </summary>
        int Insert(int nServiceFacilityId, Double dH0M15, Double dH0M30, Double dH0M45, Double dH1, Double dH1M15, Double dH1M30, Double dH1M45, Double dH2, Double dH2M15, Double dH2M30, Double dH2M45, Double dH3, Double dH3M15, Double dH3M30, Double dH3M45, Double dH4, Double dH4M15, Double dH4M30, Double dH4M45, Double dH5, Double dH5M15, Double dH5M30, Double dH5M45, Double dH6, Double dH6M15, Double dH6M30, Double dH6M45, Double dH7, Double dH7M15, Double dH7M30, Double dH7M45, Double dH8, Double dH8M15, Double dH8M30, Double dH8M45, Double dH9, Double dH9M15, Double dH9M30, Double dH9M45, Double dH10);
    }
}
