/*
 * Extension methods on IProviderCredentials that read cached rows and turn them into DataSets or
 * single values for display and lookups. Most methods pair each row of the client's Providers
 * cache with the credential rows whose ProviderCredentialId matches, using SelectMany as a join.
 * They then filter on flags such as Disabled, IsSupervising, CanPrescribe and RequireSupervising.
 * Id lookups go through GetById, which calls Rows.Find on the cached table, so that table needs a
 * primary key. Projected rows are turned into a DataSet by DataAccessCacheExtensions.ToDataSet.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ProviderCredentials
    {
        /// <summary>
        /// Sorts by Initials and then Description, and pairs each ProviderCredentialId with a
        /// display text. For example, Initials "MD" and Description "Doctor" give "MD - Doctor".
        /// </summary>
        public static DataSet GetForComboBox( this IProviderCredentials obj )
        {
            return DataAccessCacheExtensions.ToDataSet(
                DataAccessCacheObject.GetCacheDataRows(obj)
                    .OrderBy(row => row[ "Initials" ])
                    .ThenBy(row => row[ "Description" ])
                    .Select(
                        row =>
                        new
                        {
                            ProviderCredentialId = Convert.ToInt32(row[ "ProviderCredentialId" ]),
                            ComboBoxText =
                                String.Format( "{0} - {1}", row[ "Initials" ], row[ "Description" ] )
                        }
                   )
            );
        }

        /// <summary>
        /// The join enumerates the whole credential cache again for every provider row, so the work
        /// grows with the product of the two row counts. A provider whose ProviderCredentialId
        /// matches no credential row is dropped. The list keeps providers that are not disabled and
        /// whose credential is supervising. It leaves out nProviderId itself, so a provider never
        /// appears in their own supervisor list. Only ProviderId and Provider are returned.
        /// </summary>
        public static DataSet GetForComboBoxSupervisors( this IProviderCredentials obj, int nProviderId )
        {
            return DataAccessCacheExtensions.ToDataSet(
                DataAccessCacheObject.GetCacheDataRows(obj.Client.Providers)
                    .SelectMany(   
                        rowProviders => DataAccessCacheObject.GetCacheDataRows(obj)
                            .Where(
                                rowProviderCredentials =>
                                    Convert.ToInt32( rowProviders[ "ProviderCredentialId" ] ) ==
                                    Convert.ToInt32( rowProviderCredentials[ "ProviderCredentialId" ] )
                           ),
                       (
                           rowProviders,
                           rowProviderCredentials
                       ) => new { rowProviders, rowProviderCredentials }
                   )
                    .Where(
                        a =>
                            !Convert.ToBoolean( a.rowProviders[ "Disabled" ] ) &&
                            Convert.ToBoolean( a.rowProviderCredentials[ "IsSupervising" ] ) &&
                            !( Convert.ToInt32( a.rowProviders[ "ProviderId" ] ) == nProviderId )
                   )
                    .Select( a => new { ProviderId = Convert.ToInt32( a.rowProviders[ "ProviderId" ] ), Provider = Convert.ToString( a.rowProviders[ "Provider" ] ) })
           );
        }

        /// <summary>
        /// Takes the first provider row with the given ProviderId whose credential has both
        /// CanPrescribe and RequireSupervising set. It returns that row's SupervisingProviderID.
        /// </summary>
        public static int GetSupervisingIdByProviderId( this IProviderCredentials obj, int nProviderId )
        {
            DataRow row = DataAccessCacheObject.GetCacheDataRows(obj.Client.Providers)
                .SelectMany(   
                    rowProviders => DataAccessCacheObject.GetCacheDataRows(obj)
                        .Where(
                            rowProviderCredentials =>
                                Convert.ToInt32( rowProviders[ "ProviderCredentialId" ] ) ==
                                Convert.ToInt32( rowProviderCredentials[ "ProviderCredentialId" ] )
                       ),
                   (
                       rowProviders,
                       rowProviderCredentials
                   ) => new { rowProviders, rowProviderCredentials }
               )
                .Where(
                    a =>
                        Convert.ToInt32( a.rowProviders[ "ProviderId" ] ) == nProviderId &&
                        Convert.ToBoolean( a.rowProviderCredentials[ "CanPrescribe" ] ) &&
                        Convert.ToBoolean( a.rowProviderCredentials[ "RequireSupervising" ] )
               )
                .Select( a => a.rowProviders )
                .FirstOrDefault();

            // A result of 0 covers both an unknown provider and a provider whose credential does
            // not meet both flags.
            return ( row != null ) ? Convert.ToInt32(row[ "SupervisingProviderID" ]) : 0;
        }

        /// <summary>
        /// This uses the same join as GetSupervisingIdByProviderId but returns the credential row
        /// and checks only CanPrescribe. A provider who cannot prescribe therefore yields false,
        /// whatever their RequireSupervising value is.
        /// </summary>
        public static Boolean GetRequireSupervising( this IProviderCredentials obj, int nProviderId )
        {
            DataRow row = DataAccessCacheObject.GetCacheDataRows(obj.Client.Providers)
                .SelectMany(   
                    rowProviders => DataAccessCacheObject.GetCacheDataRows(obj)
                        .Where(
                            rowProviderCredentials =>
                                Convert.ToInt32( rowProviders[ "ProviderCredentialId" ] ) ==
                                Convert.ToInt32( rowProviderCredentials[ "ProviderCredentialId" ] )
                       ),
                   (
                       rowProviders,
                       rowProviderCredentials
                   ) => new { rowProviders, rowProviderCredentials }
               )
                .Where(
                    a =>
                        Convert.ToInt32( a.rowProviders[ "ProviderId" ] ) == nProviderId &&
                        Convert.ToBoolean( a.rowProviderCredentials[ "CanPrescribe" ] )
               )
                .Select( a => a.rowProviderCredentials )
                .FirstOrDefault();

            return ( row != null && Convert.ToBoolean( row[ "RequireSupervising" ] ) );
        }

        /// <summary>
        /// Returns null when the cached table is missing or has no rows. Otherwise Rows.Find looks
        /// up the primary key and also returns null when the id is absent.
        /// </summary>
        public static DataRow GetById( this IProviderCredentials obj, int id )
        {
            DataTable table = DataAccessCacheObject.GetCacheDataTable( obj );

            if (table != null && table.Rows.Count > 0)
                return table.Rows.Find(id);

            return null;
        }

        /// <summary>
        /// Unlike the other joins, this reads obj.Client.ProviderCredentials, and DefaultIfEmpty
        /// makes it a left join. A provider with no matching credential still appears, with
        /// rowProviderCredentials null and empty initials. Names are matched by exact,
        /// case-sensitive string equality. Provider is built as
        /// Provider,FirstName,Middle,LastName,initials and Address as Address,City,State,Zip. So a
        /// provider without a credential ends with a trailing comma, as in "name,first,mid,last,".
        /// </summary>
        public static DataRow GetByProviderName( this IProviderCredentials obj, String strProviderName )
        {
            DataSet ds = DataAccessCacheExtensions.ToDataSet(
                DataAccessCacheObject.GetCacheDataRows(obj.Client.Providers)
                    .SelectMany(   
                        rowProviders => DataAccessCacheObject.GetCacheDataRows(obj.Client.ProviderCredentials)
                            .Where(
                                rowProviderCredentials =>
                                    Convert.ToInt32( rowProviders[ "ProviderCredentialId" ] ) ==
                                    Convert.ToInt32( rowProviderCredentials[ "ProviderCredentialId" ] )
                           )
                           .DefaultIfEmpty(),
                   (
                       rowProviders,
                       rowProviderCredentials
                   ) => new { rowProviders, rowProviderCredentials }
               )
                    .Where( a => Convert.ToString( a.rowProviders[ "Provider" ] ) == strProviderName )
                    .Select( a => new
                    {
                        ProviderId = Convert.ToInt32( a.rowProviders[ "ProviderId" ] ),
                        Provider = $"{( a.rowProviders != null ? Convert.ToString( a.rowProviders[ "Provider" ] ) : "" )},{( a.rowProviders != null ? Convert.ToString( a.rowProviders[ "FirstName" ] ) : "" )},{( a.rowProviders != null ? Convert.ToString( a.rowProviders[ "Middle" ] ) : "" )},{( a.rowProviders != null ? Convert.ToString( a.rowProviders[ "LastName" ] ) : "" )},{( a.rowProviderCredentials != null ? Convert.ToString( a.rowProviderCredentials[ "initials" ] ) : "" )}",
                        Address = $"{( a.rowProviders != null ? Convert.ToString( a.rowProviders[ "Address" ] ) : "" )},{( a.rowProviders != null ? Convert.ToString( a.rowProviders[ "City" ] ) : "" )},{( a.rowProviders != null ? Convert.ToString( a.rowProviders[ "State" ] ) : "" )},{( a.rowProviders != null ? Convert.ToString( a.rowProviders[ "Zip" ] ) : "" )}",
                        Phone = Convert.ToString( a.rowProviders[ "Phone" ] )
                    } )
            );

            // When several providers share the name, only the first row produced is returned. When
            // none match, the result is null.
            return ( ds != null && ds.Tables.Count > 0 && ds.Tables[ 0 ].Rows.Count > 0 ) ?
                ds.Tables[ 0 ].Rows[ 0 ] : null;
        }

        /// <summary>
        /// The id here is a ProviderCredentialId, not a ProviderId, and CanPrescribe is not
        /// checked. An unknown id gives false.
        /// </summary>
        public static Boolean GetRequireSupervisingById( this IProviderCredentials obj, int id )
        {
            DataRow row = GetById(obj, id);

            return ( row != null && Convert.ToBoolean( row[ "RequireSupervising" ] ) );
        }

        /// <summary>
        /// An unknown id gives an empty string rather than null.
        /// </summary>
        public static String GetInitialsById( this IProviderCredentials obj, int id )
        {
            DataRow row = GetById( obj, id );

            return ( row != null ) ? Convert.ToString( row[ "Initials" ] ) : "";
        }
    }
}
