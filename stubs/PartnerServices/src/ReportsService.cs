// Stands for the reports API (setting JaltaLioReportsApiUrl), which keeps each practice's saved report filters,
// as the reporting pages save them (SaveFilter here), and their backups: POST api/Practice/<practice>/Backup/<name>
// keeps the practice's filters as the backup <name>; .../RestoreFromBackup/<name> puts a backup's filters back;
// .../RestoreBackupFromPractice/<other> and .../RestoreFromBaseDatabase/<base> give the practice the filters of
// another practice or of a base database. Filters are <folder>/filters/<practice>.json, backups
// <folder>/backups/<name>.json. Answers are JSON strings; a backup or practice that is not there is answered
// with 404, calls without a bearer token with 401.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace PartnerServices
{
    public class ReportsService : HttpStandIn
    {
        public class Filter
        {
            public string Report, Name, Criteria;
        }

        class Backup
        {
            public string Practice;
            public List<Filter> Filters;
        }

        public ReportsService(string address) : base("ReportsService", address)
        {
        }

        static string Name(string practice) => practice.ToLowerInvariant();

        /// <summary>The practice's saved filters.</summary>
        public List<Filter> Filters(string practice)
        {
            lock (this)
                return Load("filters/" + Name(practice), new List<Filter>());
        }

        /// <summary>A filter saved on a report's page, replacing the one of the same report and name.</summary>
        public void SaveFilter(string practice, string report, string name, string criteria)
        {
            lock (this)
            {
                var filters = Filters(practice);
                filters.RemoveAll(f => f.Report == report && f.Name == name);
                filters.Add(new Filter { Report = report, Name = name, Criteria = criteria });
                Save("filters/" + Name(practice), filters);
            }
        }

        /// <summary>A filter removed from a report's page.</summary>
        public void RemoveFilter(string practice, string report, string name)
        {
            lock (this)
            {
                var filters = Filters(practice);
                filters.RemoveAll(f => f.Report == report && f.Name == name);
                Save("filters/" + Name(practice), filters);
            }
        }

        protected override object Answer(StandInRequest request)
        {
            var authorization = request.Request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || authorization.Trim() == "Bearer")
                throw new StandInException(401, "{\"message\": \"Authorization has been denied for this request.\"}");
            var parts = request.Path.Trim('/').Split('/').Select(System.Uri.UnescapeDataString).ToArray();
            if (request.Method != "POST" || parts.Length != 5 || parts[0] != "api" || parts[1] != "Practice")
                throw new StandInException(404, "{\"message\": \"Not found\"}");
            string practice = parts[2], name = parts[4];
            List<Filter> filters;
            switch (parts[3])
            {
                case "Backup":
                    filters = Filters(practice);
                    Save("backups/" + name, new Backup { Practice = practice, Filters = filters });
                    return JsonConvert.SerializeObject("Backup " + name + ": " + filters.Count + " filters of " + practice);
                case "RestoreFromBackup":
                    var backup = Load<Backup>("backups/" + name);
                    if (backup == null) throw new StandInException(404, "{\"message\": \"Backup " + name + " not found\"}");
                    filters = backup.Filters;
                    break;
                case "RestoreBackupFromPractice":
                case "RestoreFromBaseDatabase":
                    if (Load<List<Filter>>("filters/" + Name(name)) == null) throw new StandInException(404, "{\"message\": \"" + name + " has no filters\"}");
                    filters = Filters(name);
                    break;
                default:
                    throw new StandInException(404, "{\"message\": \"Not found\"}");
            }
            Save("filters/" + Name(practice), filters);
            return JsonConvert.SerializeObject(practice + ": " + filters.Count + " filters restored from " + name);
        }
    }
}
