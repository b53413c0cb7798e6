/*
 * Extension methods on IProviderRelationships that shape the cached relationship rows for a list
 * view, a menu, a combo box and a plain string list. Each of these is sorted by the
 * ProviderRelationship text. The list view and the string list keep disabled rows, while the menu
 * and combo box drop them. GetById looks rows up by the cached table's primary key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ProviderRelationships
    {
        /// <summary>
        /// Every row is kept, including disabled ones, and Disabled is exposed as a boolean column
        /// next to the id and name.
        /// </summary>
        public static DataSet GetForListView( this IProviderRelationships obj )
        {
            return DataAccessCacheExtensions.ToDataSet(
                DataAccessCacheObject.GetCacheDataRows(obj)
                    .OrderBy(
                        row => row[ "ProviderRelationship" ]
                   )
                    .Select(
                        row => new
                        {
                            ProviderRelationshipId = Convert.ToInt32( row[ "ProviderRelationshipId" ] ),
                            ProviderRelationship = Convert.ToString( row[ "ProviderRelationship" ] ),
                            Disabled = Convert.ToBoolean( row[ "Disabled" ])
                        }
                   )
            );
        }

        /// <summary>
        /// Only rows whose Disabled flag is false are kept, and only the id and name columns are
        /// returned.
        /// </summary>
        public static DataSet GetForMenu( this IProviderRelationships obj )
        {
            return DataAccessCacheExtensions.ToDataSet(
                DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where( row => !Convert.ToBoolean( row[ "Disabled" ] ) )
                    .OrderBy(
                        row => row[ "ProviderRelationship" ]
                   )
                    .Select(
                        row => new
                        {
                            ProviderRelationshipId = Convert.ToInt32( row[ "ProviderRelationshipId" ] ),
                            ProviderRelationship = Convert.ToString( row[ "ProviderRelationship" ] )
                        }
                   )
            );
        }

        /// <summary>
        /// This filters and projects exactly as GetForMenu does, so the combo box and the menu list
        /// the same relationships.
        /// </summary>
        public static DataSet GetForComboBox( this IProviderRelationships obj )
        {
            return DataAccessCacheExtensions.ToDataSet(
                DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where( row => !Convert.ToBoolean( row[ "Disabled" ] ) )
                    .OrderBy(
                        row => row[ "ProviderRelationship" ]
                   )
                    .Select(
                        row => new
                        {
                            ProviderRelationshipId = Convert.ToInt32( row[ "ProviderRelationshipId" ] ),
                            ProviderRelationship = Convert.ToString( row[ "ProviderRelationship" ] )
                        }
                   )
            );
        }

        /// <summary>
        /// Returns null when the cached table is missing or empty. Otherwise Rows.Find searches the
        /// primary key and returns null when no row has that id.
        /// </summary>
        public static DataRow GetById( this IProviderRelationships obj, int id )
        {
            DataTable table = DataAccessCacheObject.GetCacheDataTable( obj );

            if (table != null && table.Rows.Count > 0)
                return table.Rows.Find(id);

            return null;
        }
        
        /// <summary>
        /// Returns only the relationship names as strings, sorted, and includes disabled rows
        /// because no Disabled filter is applied.
        /// </summary>
        public static List<String> GetProviderRelationshipCache(this IProviderRelationships obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .OrderBy(
                    row => row["ProviderRelationship"]
                )
                .Select(row => Convert.ToString(row["ProviderRelationship"]))
                .ToList();

        }
    }
}
