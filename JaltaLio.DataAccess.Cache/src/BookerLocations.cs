/*
 * Lists cached booker locations with their practice names and maps location numbers to row ids.
 * GetForListView pairs each location with matching cached service facilities, while the other two
 * methods read only the location rows.
 */
using JaltaLio.DataAccess.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class BookerLocations
    {
        public static DataSet GetForListView(this IBookerLocations obj)
        {
            // The Where plus DefaultIfEmpty acts as a left join: a location with no facility gets
            // one row with a null facility, which gives an empty practice name and a facility id
            // of 0.
            return (from row in obj.GetCacheDataRows()
                    from rowServiceFacilities in obj.Client.ServiceFacilities.GetCacheDataRows()
                    .Where(rowServiceFacilities =>
                        Convert.ToInt32(row["ServiceFacilityId"]) == Convert.ToInt32(rowServiceFacilities["ServiceFacilityId"])
                    ).DefaultIfEmpty()
                    orderby row["LocationId"], row["LocationName"], rowServiceFacilities?["Name"]
                    select new
                    {
                        nId = Convert.ToInt32(row["Id"]),
                        strLocationId = Convert.ToString(row["LocationId"]),
                        strLocationName = Convert.ToString(row["LocationName"]),
                        strPracticeName = Convert.ToString(rowServiceFacilities?["Name"]),
                        nServiceFacilityId = Convert.ToInt32(rowServiceFacilities?["ServiceFacilityId"] ?? 0)
                    }).ToDataSet();
        }

        public static int GetIdByLocationId(this IBookerLocations obj, int nLocationId)
        {
            // Returns the first matching Id, or 0 when no row has that LocationId.
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["LocationId"]) == nLocationId
                    select Convert.ToInt32(row["Id"]))
                    .FirstOrDefault();
        }

        public static List<int> GetLocationIds(this IBookerLocations obj)
        {
            // Grouping by Id yields each distinct Id once, in order of first appearance.
            return (from row in obj.GetCacheDataRows()
                    group row by Convert.ToInt32(row["Id"]) into row2
                    select row2.Key
                    ).ToList();
        }
    }
}
