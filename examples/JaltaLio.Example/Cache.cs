using System;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Cache;
using JaltaLio.WebApi;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // JaltaLio.DataAccess.Cache: a client gets a CacheClient, as a program sets one up, and is used through
        // IDataAccessClient as a program uses it: the Database client of the db-* jobs, or with PORT and PASSWORD the HTTP
        // client of web-jobs signed in through the web API stand-in. The cache keeps its tables under the local
        // application data folder (JaltaLio/PRACTICE_cache/Tables).
        static void RegisterCache()
        {
            Job("cache-lookups", "CODE DESCRIPTION [PORT PASSWORD]   (AllergyTypes read once into the local table cache and found there by id, code and description; the type added on the server is found once the cache reads the table again)", args =>
            {
                if (args.Length < 2) return 1;
                using (var database = OpenDatabase(args.Length < 4))
                {
                    if (args.Length < 4)
                    {
                        database.CacheClient = new CacheClient(database) { Name = database.LoggedPracticeMembershipUserName };
                        return Lookups(database, args[0], args[1]);
                    }
                    using (var api = new WebApiHost(database, Int32.Parse(args[2])))
                    using (var web = new JaltaLio.DataAccess.Web.DataAccessClient { BaseUrl = api.Address.ToString(), Version = "1.0" })
                    {
                        web.Login(Environment.GetEnvironmentVariable("JALTALIO_PRACTICE") ?? "demo", Environment.GetEnvironmentVariable("JALTALIO_USER") ?? "admin", args[3]);
                        web.CacheClient = new CacheClient(web) { Name = web.LoggedPracticeMembershipUserName };
                        return Lookups(web, args[0], args[1]);
                    }
                }
            });
        }

        static Int32 Lookups(IDataAccessClient client, String code, String description)
        {
            var table = client.AllergyTypes.GetCacheDataTable();
            Console.WriteLine(table.Rows.Count + " allergy types cached in " + client.Storage.GetLocalTableCacheDirectory());
            foreach (DataRow row in table.Rows)
            {
                var id = Convert.ToInt32(row["AllergyTypeId"]);
                Console.WriteLine("  " + id + " | " + row["Code"] + " | " + client.AllergyTypes.GetDescriptionById(id) + " | code finds " + client.AllergyTypes.GetIdByCode(Convert.ToString(row["Code"])) + " | description finds " + client.AllergyTypes.GetIdByDescription(Convert.ToString(row["Description"])));
            }
            var added = client.AllergyTypes.Insert(description, code, false);
            Console.WriteLine("added " + added + ": by id '" + client.AllergyTypes.GetDescriptionById(added) + "', by code " + client.AllergyTypes.GetIdByCode(code) + ", by description " + client.AllergyTypes.GetIdByDescription(description));
            return 0;
        }
    }
}
