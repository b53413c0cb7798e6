// Stands for the online medical coding service (its address, user and password are the practice's
// ConfigOptumCodeService row): the code sets it publishes (CPT, HCPCS, ICD-9 and ICD-10 codes and CPT
// modifiers), each code with its description, its global surgery days and the modifiers that go with it,
// kept as <folder>/codes.json and added to by Publish from a tab-separated file (type, code, description,
// global days, modifiers separated by commas). It answers, as XML, a code's properties, the codes of a
// range (the codes that begin with it), a term search (the codes whose descriptions hold every word of
// the term, with a 300 naming the nearest known words when a word is unknown), a code's modifiers and
// its global days. Calls without the user and password are challenged (Basic) and refused with 401.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace PartnerServices
{
    public class OptumService : HttpStandIn
    {
        public class Code
        {
            public string Type, Value, Description, Global;
            public List<string> Modifiers = new List<string>();
        }

        readonly string user, password;

        public OptumService(string address, string user, string password) : base("OptumService", address)
        {
            this.user = user;
            this.password = password;
        }

        List<Code> Codes() => Load("codes", new List<Code>());

        /// <summary>Adds the codes of the tab-separated file (type, code, description, global days, modifiers) to those it publishes.</summary>
        public void Publish(string file)
        {
            lock (this)
            {
                var codes = Codes();
                foreach (var line in File.ReadAllLines(file).Where(l => l.Trim() != "" && !l.StartsWith("#")))
                {
                    var fields = line.Split('\t');
                    var code = new Code { Type = fields[0].ToLowerInvariant(), Value = fields[1].ToUpperInvariant(), Description = fields[2], Global = fields.Length > 3 ? fields[3] : "" };
                    if (fields.Length > 4) code.Modifiers.AddRange(fields[4].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(m => m.Trim()));
                    codes.RemoveAll(c => c.Type == code.Type && c.Value == code.Value);
                    codes.Add(code);
                }
                Save("codes", codes);
            }
        }

        static IEnumerable<string> Words(string text) => text.ToLowerInvariant().Split(" ,.;:()/-".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

        static int Distance(string a, string b)
        {
            var d = new int[a.Length + 1, b.Length + 1];
            for (var i = 0; i <= a.Length; i++) d[i, 0] = i;
            for (var j = 0; j <= b.Length; j++) d[0, j] = j;
            for (var i = 1; i <= a.Length; i++)
                for (var j = 1; j <= b.Length; j++)
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
            return d[a.Length, b.Length];
        }

        protected override object Answer(StandInRequest request)
        {
            var authorization = request.Request.Headers["Authorization"] ?? "";
            if (authorization != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)))
            {
                var refused = new StandInException(401, "<error>Unauthorized</error>");
                refused.Headers["WWW-Authenticate"] = "Basic realm=\"codes\"";
                throw refused;
            }
            // .../codetype/<type>/<code>/<call> or .../codetype/<type>/termsearchgroups/<term>
            var parts = request.Path.Split('/').SkipWhile(p => p != "codetype").Skip(1).Select(Uri.UnescapeDataString).ToArray();
            if (parts.Length < 3) throw new StandInException(404, "<error>Not found</error>");
            var type = parts[0].ToLowerInvariant();
            var codes = Codes().Where(c => type == "all" ? c.Type != "modifier" : c.Type == type).ToList();

            if (parts[1] == "termsearchgroups")
            {
                var words = Words(parts[2]).ToList();
                var known = new HashSet<string>(codes.SelectMany(c => Words(c.Description)));
                var unknown = words.Where(w => !known.Contains(w)).ToList();
                if (unknown.Count > 0)
                {
                    var targets = unknown.Select(w => new XElement("target", new XAttribute("input", w),
                        known.Select(k => new { k, d = Distance(w, k) }).Where(x => x.d <= 2).OrderBy(x => x.d).ThenBy(x => x.k).Take(5).Select(x => new XElement("choice", x.k)))).ToList();
                    if (targets.Any(t => t.HasElements)) throw new StandInException(300, new XElement("multiple-choices", targets).ToString());
                }
                var found = codes.Where(c => words.All(w => Words(c.Description).Contains(w)))
                    .OrderBy(c => Words(c.Description).Count()).ThenBy(c => c.Value).Take(25).ToList();
                return new XElement("term-search-groups", found.Select((c, i) => new XElement("term-search-group",
                    new XElement("rank", i + 1), new XElement("code", c.Value), new XElement("desc", c.Description)))).ToString();
            }

            var code = codes.FirstOrDefault(c => c.Value == parts[1].ToUpperInvariant());
            switch (parts[2])
            {
                case "range":
                    return new XElement("code-range", codes.Where(c => c.Value.StartsWith(parts[1].ToUpperInvariant())).OrderBy(c => c.Value)
                        .Select(c => new XElement("range-item", new XElement("code", c.Value), new XElement("description", c.Description)))).ToString();
            }
            if (code == null) throw new StandInException(404, "<error>Code " + parts[1] + " not found</error>");
            switch (parts[2])
            {
                case "properties":
                    var data = request.Value("data") ?? "desc-255";
                    var length = data.Substring("desc-".Length);
                    var description = length == "full" ? code.Description : code.Description.Substring(0, Math.Min(code.Description.Length, Int32.Parse(length)));
                    return new XElement("code-properties", new XElement(data, description)).ToString();
                case "modifiers":
                    return new XElement("modifiers", new XElement("modifier-group", new XAttribute("type", "all"), code.Modifiers.Select(m => new XElement("modifier", m)))).ToString();
                case "mpfs":
                    return new XElement("global-info", new XElement("Global", code.Global)).ToString();
            }
            throw new StandInException(404, "<error>Not found</error>");
        }
    }
}
