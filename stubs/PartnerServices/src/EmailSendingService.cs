// Stands for the e-mail sending service (setting JaltaLioEmailSendingApiUrl): one account per practice, with the
// practice users allowed to design templates and their rights, the practice's mail server settings, and the HTML
// e-mail templates made in the service's template builder. It lists the templates, names the merge tags a template
// holds ("[:personal_info_first_name:]"), and gives back a template's subject and body, filled from the merge tag
// values sent with the call when they are sent. Accounts are kept in <folder>/accounts.json, the templates of an
// account in <folder>/templates/<accountId>.json. Calls without a bearer token are refused with 401.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace PartnerServices
{
    public class EmailSendingService : HttpStandIn
    {
        public EmailSendingService(string address) : base("EmailSendingService", address)
        {
        }

        /// <summary>An e-mail template as the template builder keeps it.</summary>
        public class Template
        {
            public int Id;
            public string Name, Subject, Content, Tab;
            public bool Deleted;
        }

        class Account
        {
            public int Id;
            public string Practice;
            public bool Deleted;
            public List<string> Users = new List<string>();
            public Dictionary<string, List<string>> Rights = new Dictionary<string, List<string>>();
            public JObject EmailSettings;
        }

        List<Account> Accounts() => Load("accounts", new List<Account>());

        Account Find(List<Account> accounts, string id)
        {
            var account = accounts.FirstOrDefault(a => a.Id.ToString() == id && !a.Deleted);
            if (account == null)
                throw new StandInException(404, new JObject { ["message"] = "Account " + id + " not found" }.ToString());
            return account;
        }

        /// <summary>
        /// What the service's template builder stores when a practice user saves a template: it is added to the
        /// practice's account (which must exist), or replaces the template of the same name. Returns its id.
        /// </summary>
        public int SaveTemplate(string practice, string name, string subject, string content, string tab)
        {
            lock (this)
            {
                var account = Accounts().FirstOrDefault(a => a.Practice == practice && !a.Deleted);
                if (account == null) throw new InvalidOperationException("The practice " + practice + " has no e-mail sending account");
                var templates = Load("templates/" + account.Id, new List<Template>());
                var template = templates.FirstOrDefault(t => t.Name == name && !t.Deleted);
                if (template == null)
                {
                    template = new Template { Id = templates.Count + 1, Name = name };
                    templates.Add(template);
                }
                template.Subject = subject;
                template.Content = content;
                template.Tab = tab;
                Save("templates/" + account.Id, templates);
                return template.Id;
            }
        }

        protected override object Answer(StandInRequest request)
        {
            var authorization = request.Request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || authorization.Length <= 7)
                throw new StandInException(401, new JObject { ["message"] = "Authorization has been denied for this request." }.ToString());
            var path = request.Path.TrimEnd('/').Split('/').Skip(3).Select(Uri.UnescapeDataString).ToArray(); // after /api/Accounts
            var accounts = Accounts();

            if (path.Length == 0 && request.Method == "POST")
            {
                // One account per practice: posting it again gives the account there is.
                var practice = (string)JObject.Parse(request.Body)["practice"];
                var account = accounts.FirstOrDefault(a => a.Practice == practice && !a.Deleted);
                if (account == null)
                {
                    account = new Account { Id = accounts.Count + 1, Practice = practice };
                    accounts.Add(account);
                    Save("accounts", accounts);
                }
                return new { id = account.Id };
            }
            if (path.Length == 1 && request.Method == "GET")
                return new { accounts = accounts.Where(a => a.Practice == path[0]).Select(a => new { id = a.Id, deleted = a.Deleted }) };
            if (path.Length < 2)
                throw new StandInException(404, new JObject { ["message"] = "No such call" }.ToString());

            var found = Find(accounts, path[0]);
            var templates = Load("templates/" + found.Id, new List<Template>());
            if (request.Method == "PUT")
            {
                var body = JObject.Parse(request.Body);
                if (path[1] == "EmailSettings")
                    found.EmailSettings = body;
                else
                {
                    List<string> users;
                    if (path[1] == "Users") users = found.Users;
                    else if (path[1] == "Rights" && path.Length == 3)
                    {
                        if (!found.Rights.TryGetValue(path[2], out users)) found.Rights[path[2]] = users = new List<string>();
                    }
                    else throw new StandInException(404, new JObject { ["message"] = "No such call" }.ToString());
                    if ((bool?)body["removeOld"] ?? false) users.Clear();
                    users.AddRange(body["users"].Values<string>().Where(u => !users.Contains(u)));
                }
                Save("accounts", accounts);
                return new { id = found.Id };
            }
            if (path[1] == "Templates" && path.Length == 3 && path[2] == "List")
                return new { templates = templates.Select(t => new { id = t.Id, name = t.Name, deleted = t.Deleted, tab = t.Tab }) };
            if (path[1] == "Templates" && path.Length == 4 && path[3] == "MergeTags")
            {
                var template = Find(templates, path[2]);
                return new { mergeTags = MergeTags(template.Subject + template.Content).Distinct() };
            }
            if (path[1] == "Emails" && request.Method == "POST")
            {
                var body = JObject.Parse(request.Body);
                string subject, content;
                if (body["template"] != null && body["template"].Type == JTokenType.String)
                {
                    subject = "";
                    content = (string)body["template"];
                }
                else
                {
                    var template = Find(templates, (string)body["templateId"]);
                    subject = template.Subject;
                    content = template.Content;
                }
                // With merge tag values the tags are filled; without, the template comes back as it is kept.
                if (body["mergeTagsData"] is JObject data)
                {
                    var values = Values(data);
                    subject = Fill(subject, values);
                    content = Fill(content, values);
                }
                return new { sendSubject = subject, templateContent = content };
            }
            throw new StandInException(404, new JObject { ["message"] = "No such call" }.ToString());
        }

        static Template Find(List<Template> templates, string id)
        {
            var template = templates.FirstOrDefault(t => t.Id.ToString() == id && !t.Deleted);
            if (template == null)
                throw new StandInException(404, new JObject { ["message"] = "Template " + id + " not found" }.ToString());
            return template;
        }

        static IEnumerable<string> MergeTags(string text) =>
            Regex.Matches(text ?? "", "\\[\\:([A-Za-z_]*)\\:\\]").Cast<Match>().Select(m => m.Groups[1].Value);

        /// <summary>
        /// The merge tag values sent: group PersonalInfo, value FirstName answer the tag personal_info_first_name (the
        /// names compared without case and underscores). Dates are written in the practice culture's date format.
        /// </summary>
        static Dictionary<string, string> Values(JObject data)
        {
            var culture = data["PracticeCulture"] as JObject;
            CultureInfo format;
            try { format = new CultureInfo((string)culture?["Code"] ?? ""); }
            catch (CultureNotFoundException) { format = CultureInfo.InvariantCulture; }
            var dateFormat = (string)culture?["DateFormat"];
            var values = new Dictionary<string, string>();
            foreach (var group in data.Properties().Where(p => p.Value is JObject))
                foreach (var value in ((JObject)group.Value).Properties())
                {
                    string text;
                    if (value.Value.Type == JTokenType.Date)
                    {
                        var date = (DateTime)value.Value;
                        text = date.ToString(!string.IsNullOrEmpty(dateFormat) ? dateFormat : date.TimeOfDay == TimeSpan.Zero ? "d" : "g", format);
                    }
                    else if (value.Value is JValue plain) text = Convert.ToString(plain.Value, format);
                    else continue;
                    values[(group.Name + value.Name).ToLowerInvariant()] = text;
                }
            return values;
        }

        static string Fill(string text, Dictionary<string, string> values) =>
            Regex.Replace(text ?? "", "\\[\\:([A-Za-z_]*)\\:\\]", m => values.TryGetValue(m.Groups[1].Value.Replace("_", "").ToLowerInvariant(), out var value) ? value : "");
    }
}
