/*
 * Wraps a remote medical-code lookup service reached over HTTP GET with basic network credentials,
 * returning results as plain objects. The endpoint URL, user and password are loaded lazily from a
 * configuration row through Client the first time any of them is read, and can be replaced through
 * SaveOptumCodeService. Each public lookup builds a path of the form Url +
 * "codetype/{type}/{code}/{resource}", sets the process-wide TLS protocol, parses the XML reply
 * and copies nodes into OptumCode trees wrapped in an OptumResult. ICD lookups that hit exactly
 * one code are expanded with a second range request whose codes are nested under that code by
 * prefix. Modifier descriptions are cached in the public Modifiers dictionary.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using System.Linq;
using System.Configuration;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Every request method reads Url, User and Password through their properties, so the
    /// configuration row is loaded on first use and need not be loaded by the caller.
    /// </summary>
    public class OptumCodeService : DataAccessObject, IOptumCodeService
    {
        #region Fields --------------------------------
        /// <summary>
        /// Backing values for the lazily loaded settings; an empty value makes the matching
        /// property getter call load() again.
        /// </summary>
        private string url;
        private string user;
        private string password;
        #endregion
        /// <summary>
        /// Cache from modifier code to its full description, filled by GetModifierDescription;
        /// entries are never removed, so a description found empty is also kept and not fetched
        /// again.
        /// </summary>
        public Dictionary<string, string> Modifiers = new Dictionary<string, string>();

        #region Properties ---------------------------------

        #region Helper Classes   ----

        /// <summary>
        /// Outcome of a lookup: OK means a 200 reply was parsed, MultipleChoices and Forbidden
        /// record those HTTP statuses, and Error with ErrorMessage covers other failures; which
        /// flags are set depends on the method.
        /// </summary>
        public class OptumResult
        {
            public Boolean Error { get; set; }
            public Boolean Forbidden { get; set; }
            public Boolean MultipleChoices { get; set; }
            public Boolean OK { get; set; }
            public string ErrorMessage { get; set; }
            public List<OptumChioce> Choices { get; set; }
            public List<OptumCode> Codes { get; set; }

        }
        #endregion


        /// <summary>
        /// Sets all three settings from the single configuration row at once; if GetById returns
        /// null the fields stay empty, so every later property read calls load() again.
        /// </summary>
        private void load()
        {
            System.Data.DataRow dtRow = Client.ConfigOptumCodeService.GetById();
            if (dtRow != null)
            {
                Url = Convert.ToString(dtRow["Url"]);
                User = Convert.ToString(dtRow["User"]);
                Password = Convert.ToString(dtRow["Password"]);
            }
        }

        #region Url --------------
        /// <summary>
        /// The stored value is joined directly to the resource path in each method, so it must
        /// already end with its own path separator.
        /// </summary>
        public string Url
        {
            get
            {
                if (string.IsNullOrEmpty(url))
                {
                    load();
                }
                return url;
            }
            private set
            {
                url = value;
            }
        }
        #endregion

        #region User --------------
        public string User
        {
            get
            {
                if (string.IsNullOrEmpty(user))
                {
                    load();
                }
                return user;
            }
            private set
            {
                user = value;
            }
        }
        #endregion

        #region Password --------------
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(password))
                {
                    load();
                }
                return password;
            }
            private set
            {
                password = value;
            }
        }
        #endregion
        #endregion

        #region SaveOptumSettings ----------------
        /// <summary>
        /// Writes the new settings to the configuration row first and then updates the in-memory
        /// values, so later requests use them without another load.
        /// </summary>
        public void SaveOptumCodeService(string url, string user, string password)
        {
            Client.ConfigOptumCodeService.Update(url, user, password);
            Url = url;
            User = user;
            Password = password;
        }
        #endregion


        #region OptumCodeType ----------------------
        /// <summary>
        /// Values are single bits, so All (0x3F = 1+2+4+8+16+32) covers the six code systems but
        /// not Modifier (0x40). The lower-cased member name becomes the type segment of each
        /// request path, e.g. ICD10cm gives "codetype/icd10cm/".
        /// </summary>
        public enum OptumCodeType
        {
            None = 0x0,
            CPT = 0x1,
            HCPCS = 0x2,
            ICD9v1 = 0x4,
            ICD9v3 = 0x8,
            ICD10cm = 0x10,
            ICD10pcs = 0x20,
            All = 0x3F,
            Modifier = 0x40
        }

        #endregion



        #region OptumDescriptionLength ------------------------
        /// <summary>
        /// The Description text of each member, read through ToDescriptionString, forms the
        /// "desc-…" property name asked of the service, e.g. d48 gives "desc-48".
        /// </summary>
        public enum OptumDescriptionLength
        {
            [Description("35")]
            d35 = 1,
            [Description("48")]
            d48 = 2,
            [Description("255")]
            d255 = 3,
            [Description("full")]
            full = 4
        }
        #endregion

        #region getCodeTypeName
        /// <summary>
        /// Maps a type to a display family name; both ICD-9 kinds share "ICD-9" and both ICD-10
        /// kinds share "ICD-10", while None, All or any combined value falls through and returns an
        /// empty string.
        /// </summary>
        public String getCodeTypeName(OptumCodeType type)
        {
            String typeName = "";
            switch (type)
            {
                case OptumCodeType.CPT:
                    typeName = "CPT";
                    break;
                case OptumCodeType.HCPCS:
                    typeName = "HCPCS";
                    break;
                case OptumCodeType.ICD9v1:
                    typeName = "ICD-9";
                    break;
                case OptumCodeType.ICD9v3:
                    typeName = "ICD-9";
                    break;
                case OptumCodeType.ICD10cm:
                    typeName = "ICD-10";
                    break;
                case OptumCodeType.ICD10pcs:
                    typeName = "ICD-10";
                    break;
                case OptumCodeType.Modifier:
                    typeName = "CPT Modifier";
                    break;
            }

            return typeName;
        }

        #endregion


        #region GetCode ------------------------
        /// <summary>
        /// Looks up a code and its 255 character description. For ICD codes the codes in its range are added as sub-codes.
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public OptumResult GetCode(String searchText, OptumCodeType codeType)
        {
            var ret = new OptumResult();

            try
            {
                // For CPT code 99213 this requests Url +
                // "codetype/cpt/99213/properties?data=desc-255"; searchText is inserted as given.
                var uri = new Uri(Url + "codetype/" + codeType.ToString().ToLower() + "/" + searchText + "/properties?data=desc-255");
                // ServicePointManager.SecurityProtocol is process-wide, so this assignment also
                // applies to any other HttpWebRequest the process makes afterwards.
                ServicePointManager.SecurityProtocol = GetSecurityProtocolTypeForOptum();
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Accept = "Application/xml";
                request.Method = "GET";
                // Reading User and Password here may trigger load() if the settings have not been
                // read yet.
                request.Credentials = new NetworkCredential(User, Password);

                var response = request.GetResponse() as HttpWebResponse;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ret.OK = true;
                    ret.Codes = new List<OptumCode>();
                    var doc = new XmlDocument();
                    doc.Load(response.GetResponseStream());
                    if (doc.SelectSingleNode("code-properties") != null)
                    {
                        var code = new OptumCode();
                        // The returned code is the upper-cased search text rather than a value
                        // from the reply, which lets the ICD check below compare it
                        // case-insensitively with searchText.
                        code.Code = searchText.ToUpper();
                        code.Description = doc.SelectSingleNode("code-properties").SelectSingleNode("desc-255").InnerText;
                        code.Type = codeType;
                        // Only CPT and HCPCS results are marked SingleCode; ICD results may
                        // instead receive nested range codes below.
                        if (codeType == OptumCodeType.CPT || codeType == OptumCodeType.HCPCS)
                        {
                            code.SingleCode = true;
                        }
                        ret.Codes.Add(code);
                    }

                }
                response.Close();
            }
            catch (WebException)
            {
                ret.OK = true;
            }

            // For ICD types, a lookup that returned exactly one code equal to the search text is
            // expanded with GetCodeRange, and the range codes become its children; CPT, HCPCS and
            // Modifier skip this second request.
            switch (codeType)
            {
                case OptumCodeType.ICD9v1:
                case OptumCodeType.ICD9v3:
                case OptumCodeType.ICD10cm:
                case OptumCodeType.ICD10pcs:
                    if (ret.OK && ret.Codes != null && ret.Codes.Count == 1 && ret.Codes[0].Code.ToUpper() == searchText.ToUpper())
                    {
                        var result = GetCodeRange(codeType, searchText);
                        if (result.OK && result.Codes != null && result.Codes.Count > 0)
                        {
                            ret.Codes[0].Codes = result.Codes;
                        }
                    }
                    break;
                default:
                    break;
            }

            return ret;
        }
        #endregion

        #region GetCodeRelatedICD10Codes -------------
        /// <summary>
        /// For a given procedure code or HCPCS code, this method will return the ICD10 Codes that are related
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public OptumResult GetCodeRelatedICD10Codes(String searchText, OptumCodeType codeType)
        {
            var ret = new OptumResult();

            try
            {
                // Asks the service for the ICD-10 codes mapped to the given procedure or HCPCS
                // code.
                var uri = new Uri(Url + "codetype/" + codeType.ToString().ToLower() + "/" + searchText + "/icd10mapping");
                ServicePointManager.SecurityProtocol = GetSecurityProtocolTypeForOptum();
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Accept = "Application/xml";
                request.Method = "GET";
                request.Credentials = new NetworkCredential(User, Password);

                var response = request.GetResponse() as HttpWebResponse;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ret.OK = true;
                    ret.Codes = new List<OptumCode>();
                    var doc = new XmlDocument();
                    doc.Load(response.GetResponseStream());
                    // Walks the children of each top-level node and keeps only elements named
                    // "node" as mapped codes.
                    foreach (var node in doc.ChildNodes)
                    {
                        foreach (XmlNode node1 in ((XmlNode)node).ChildNodes)
                        {
                            if (node1.Name == "node")
                            {
                                var code = new OptumCode();
                                try
                                {
                                    code.Code = node1.SelectSingleNode("code").InnerText.ToUpper();
                                    code.Description = node1.SelectSingleNode("desc").InnerText;
                                    try
                                    {
                                        // The code system is inferred from the node's href: a path
                                        // containing "/icd10cm/" means ICD10cm, any other href
                                        // means ICD10pcs.
                                        if (node1.Attributes["href"].InnerXml.Contains("/icd10cm/"))
                                        {
                                            code.Type = OptumCodeType.ICD10cm;
                                        }
                                        else
                                        {
                                            code.Type = OptumCodeType.ICD10pcs;
                                        }
                                    }
                                    catch
                                    {
                                        // A node with no href attribute makes the indexer return
                                        // null, and the resulting exception lands here, defaulting
                                        // the type to ICD10cm.
                                        code.Type = OptumCodeType.ICD10cm;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ex.ToString();
                                }
                                // A node is added even when reading code or desc failed, so
                                // entries may have a null Code or Description.
                                ret.Codes.Add(code);
                            }

                        }

                    }
                }
                response.Close();
            }
            catch (WebException)
            {
                ret.OK = true;
            }

            // The same single-match range expansion as in GetCode; it only applies when codeType
            // is one of the four ICD types.
            switch (codeType)
            {
                case OptumCodeType.ICD9v1:
                case OptumCodeType.ICD9v3:
                case OptumCodeType.ICD10cm:
                case OptumCodeType.ICD10pcs:
                    if (ret.OK && ret.Codes != null && ret.Codes.Count == 1 && ret.Codes[0].Code.ToUpper() == searchText.ToUpper())
                    {
                        var result = GetCodeRange(codeType, searchText);
                        if (result.OK && result.Codes != null && result.Codes.Count > 0)
                        {
                            ret.Codes[0].Codes = result.Codes;
                        }
                    }
                    break;
                default:
                    break;
            }

            return ret;
        }
        #endregion

        #region GetCodesByTermSearch -------------
        public OptumResult GetCodesByTermSearch(string searchText, OptumCodeType codeType, int maxResults)
        {
            var ret = new OptumResult();
            try
            {
                // Term search across one code type; the query string fixes the request to the
                // first 25 ranked results, with rank and description included.
                var uri = new Uri(Url + "codetype/" + codeType.ToString().ToLower() + "/termsearchgroups/" + searchText + "?data=rank,desc&maxresults=25&start=0&suggest=false");
                ServicePointManager.SecurityProtocol = GetSecurityProtocolTypeForOptum();
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Accept = "Application/xml";
                request.Method = "GET";
                request.Credentials = new NetworkCredential(User, Password);

                var response = request.GetResponse() as HttpWebResponse;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ret.OK = true;
                    ret.Codes = new List<OptumCode>();
                    var doc = new XmlDocument();
                    doc.Load(response.GetResponseStream());
                    // Replaces the empty list just created with the parsed tree of groups and
                    // nested nodes.
                    ret.Codes = getCodes(doc.SelectSingleNode("term-search-groups"),codeType);
                
                }
                response.Close();
            }
            catch (WebException ex)
            {
                // Unlike the other lookups, HTTP failures are classified: 300 sets
                // MultipleChoices, 403 sets Forbidden, and any other status sets Error with the
                // status text; a failure with no response, or any non-web exception, sets Error
                // with the exception message.
                if (ex.Response != null)
                {
                    try
                    {
                        var response = (HttpWebResponse)ex.Response;
                        if (response.StatusCode == HttpStatusCode.MultipleChoices)
                        {
                            ret.MultipleChoices = true;
                        }
                        else if (response.StatusCode == HttpStatusCode.Forbidden)
                        {
                            ret.Forbidden = true;
                        }
                        else
                        {
                            ret.Error = true;
                            ret.ErrorMessage = response.StatusDescription;
                        }
                        response.Close();
                    }
                    catch (Exception ex1)
                    {
                        ret.Error = true;
                        ret.ErrorMessage = ex1.Message;
                    }
                }
                else
                {
                    ret.Error = true;
                    ret.ErrorMessage = ex.Message;
                }


            }
            catch (Exception ex)
            {
                ret.Error = true;
                ret.ErrorMessage = ex.Message;
            }

            return ret;
        }
        #endregion

        #region GetDescription -------------------------
        public string GetDescription(string strCode, OptumCodeType codeType, OptumDescriptionLength descriptionLength)
        {
            var description = "";
            try
            {
                // For d255 this requests ".../properties?data=desc-255" and then reads the element
                // of the same "desc-255" name from the reply.
                var uri = new Uri(Url + "codetype/" + codeType.ToString().ToLower() + "/" + strCode + "/properties?data=desc-" + descriptionLength.ToDescriptionString());
                ServicePointManager.SecurityProtocol = GetSecurityProtocolTypeForOptum();
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Accept = "Application/xml";
                request.Method = "GET";
                request.Credentials = new NetworkCredential(User, Password);

                var response = request.GetResponse() as HttpWebResponse;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var doc = new XmlDocument();
                    doc.Load(response.GetResponseStream());
                    if (doc.SelectSingleNode("code-properties") != null)
                    {
                        // The description is trimmed, unlike in GetCode, where the text is used as
                        // returned.
                        description = doc.SelectSingleNode("code-properties").SelectSingleNode("desc-" + descriptionLength.ToDescriptionString()).InnerText.Trim();
                    }

                }
                response.Close();
            }
            catch (WebException)
            {

            }
            // An empty string is returned when the reply lacks code-properties or the request
            // fails with a WebException.
            return description;
        }
        #endregion

        #region GetModifiers
        public OptumResult GetModifiers(string procedureCode, OptumCodeType codeType)
        {
            var ret = new OptumResult();

            try
            {
                // Requests every modifier type allowed with the given procedure code.
                var uri = new Uri(Url + "codetype/" + codeType.ToString().ToLower() + "/" + procedureCode + "/modifiers?types=all");
                ServicePointManager.SecurityProtocol = GetSecurityProtocolTypeForOptum();
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Accept = "Application/xml";
                request.Method = "GET";
                request.Credentials = new NetworkCredential(User, Password);

                var response = request.GetResponse() as HttpWebResponse;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ret.OK = true;
                    ret.Codes = new List<OptumCode>();
                    var doc = new XmlDocument();
                    doc.Load(response.GetResponseStream());
                    if (doc.SelectSingleNode("modifiers") != null)
                    {
                        foreach (var node in doc.SelectSingleNode("modifiers").ChildNodes)
                        {

                            // Modifier codes sit two levels below the modifiers element, one group
                            // per child, and each grandchild's text is taken as a code.
                            foreach (XmlNode node1 in ((XmlNode)node).ChildNodes)
                            {
                                var code = new OptumCode();
                                code.Code = node1.InnerText;
                                // A modifier appearing in more than one group is added only once,
                                // keeping the first occurrence, so its description is fetched at
                                // most once here.
                                if (!ret.Codes.Exists(c => c.Code == code.Code))
                                {
                                    code.Description = GetModifierDescription(code.Code);
                                    code.Type = OptumCodeType.Modifier;
                                    ret.Codes.Add(code);
                                }
                            }
                        }
                    }

                }
                response.Close();
            }
            catch (WebException)
            {
                ret.OK = true;
            }

            return ret;
        }

        /// <summary>
        /// Serves descriptions from the Modifiers cache; on a miss it makes one request and stores
        /// the result, so a repeated modifier costs one request in total.
        /// </summary>
        public string GetModifierDescription(string modifier)
        {
            string desc = "";
            if (Modifiers.ContainsKey(modifier))
            {
                desc = Modifiers[modifier];
            }
            else
            {
                desc = getModifierDescription(modifier);

                Modifiers.Add(modifier, desc);
            }

            return desc;
        }


        private string getModifierDescription(string modifier)
        {
            var description = "";
            try
            {
                // Asks for the full-length description of a single modifier.
                var uri = new Uri(Url + "codetype/modifier/" + modifier + "/properties?data=desc-full");
                ServicePointManager.SecurityProtocol = GetSecurityProtocolTypeForOptum();
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Accept = "Application/xml";
                request.Method = "GET";
                request.Credentials = new NetworkCredential(User, Password);

                var response = request.GetResponse() as HttpWebResponse;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var doc = new XmlDocument();
                    doc.Load(response.GetResponseStream());
                    if (doc.SelectSingleNode("code-properties") != null)
                    {
                        foreach (var node in doc.SelectSingleNode("code-properties").ChildNodes)
                        {
                            // Each grandchild of code-properties overwrites the previous value, so
                            // the text of the last one read becomes the description.
                            foreach (var child in ((XmlNode)node).ChildNodes)
                            {
                                description = ((XmlNode)child).InnerText;
                            }

                        }
                    }

                }
                response.Close();
            }
            catch (WebException)
            {

            }
            return description;
        }
        #endregion
        #region getCodes -------------------
        /// <summary>
        /// Turns a term-search reply into a tree: each child named "node" or "term-search-group"
        /// becomes an OptumCode, and its own matching children become its Codes.
        /// </summary>
        private List<OptumCode> getCodes(XmlNode parentNode, OptumCodeType codeType)
        {
            var ret = new List<OptumCode>();
            if (parentNode != null)
            {
                foreach (XmlNode node in parentNode.ChildNodes)
                {
                    if (node.Name == "node" || node.Name == "term-search-group")
                    {
                        var code = new OptumCode();

                        try
                        {
                            // Rank is read first, so a missing or non-numeric rank leaves Code,
                            // Description and Type unset; the code is still added and its children
                            // still parsed.
                            code.Rank = Convert.ToInt32(node.SelectSingleNode("rank").InnerText);
                            code.Code = node.SelectSingleNode("code").InnerText.ToUpper();
                            code.Description = node.SelectSingleNode("desc").InnerText;
                            code.Type = codeType;
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                        // Recursion descends through groups of any depth; a node with no matching
                        // children gets an empty list, not null.
                        code.Codes = getCodes(node,codeType);
                        ret.Add(code);
                    }

                }

            }
            return ret;
        }
        #endregion

        #region GetCodeRange ---------------
        public OptumResult GetCodeRange(OptumCodeType codeType, string strCode)
        {
            var ret = new OptumResult();
            try
            {
                // Requests every code in the range under strCode; the reply's range-item elements
                // carry code and description.
                var uri = new Uri(Url + "codetype/" + codeType.ToString().ToLower() + "/" + strCode + "/range?desc-255");
                ServicePointManager.SecurityProtocol = GetSecurityProtocolTypeForOptum();
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Accept = "Application/xml";
                request.Method = "GET";
                request.Credentials = new NetworkCredential(User, Password);

                var response = request.GetResponse() as HttpWebResponse;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ret.OK = true;
                    ret.Codes = new List<OptumCode>();
                    var doc = new XmlDocument();
                    doc.Load(response.GetResponseStream());
                    ret.Codes = getCodeRange(strCode, doc.SelectSingleNode("code-range"), codeType);                    
                }
                response.Close();
            }
            catch (WebException)
            {
                ret.OK = true;
            }

            return ret;
        }

        /// <summary>
        /// Keeps only strict descendants of strCode and nests each under its nearest already-placed
        /// ancestor by code prefix. A range item that comes before its own ancestor cannot attach
        /// to it and becomes a top-level entry instead.
        /// </summary>
        private List<OptumCode> getCodeRange(string strCode, XmlNode parentNode, OptumCodeType codeType)
        {
            var ret = new List<OptumCode>();
            if (parentNode != null)
            {
                //insert children into a collection so we can arange them into parents, sometimes optum returns children before parent
                //we need to rearange them, if a child has already been added to a collection, add the child there if it is a child
                //otherwise add it has a new parent
                var optumCodes = new List<OptumCode>();

                foreach (XmlNode node in parentNode.ChildNodes)
                {
                    if(node.Name == "range-item")
                    {
                        try
                        {
                            var code = new OptumCode();
                            code.Code = node.SelectSingleNode("code").InnerText.ToUpper();
                            // For strCode "S52", the item "S52" itself is skipped, "S521" is kept,
                            // and "T52" is skipped because it does not start with "S52";
                            // comparison ignores case.
                            if(code.Code.ToUpper() != strCode.ToUpper() && code.Code.ToUpper().StartsWith(strCode.ToUpper()))
                            {
                                code.Description = node.SelectSingleNode("description").InnerText;
                                code.Type = codeType;
                                optumCodes.Add(code);
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                        
                    }
                }

                if (optumCodes.Count > 0)
                {
                    // Items are placed in reply order; each either joins the Codes of an ancestor
                    // found by findParent (creating that list on first use) or starts a new
                    // top-level entry.
                    foreach (OptumCode c in optumCodes)
                    {
                        OptumCode parent = findParent(ret, c.Code);
                        if (parent != null)
                        {
                            if(parent.Codes == null)
                            {
                                parent.Codes = new List<OptumCode>();
                            }
                            parent.Codes.Add(c);
                        }
                        else
                        {
                            ret.Add(c);
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Finds the deepest code in the tree whose code is a prefix of strCode, trying the
        /// one-character-shorter prefix first. For "S5211" with top-level "S521" holding "S5210":
        /// prefix "S521" matches "S521" at once and it is returned. For "S52111" with the same
        /// tree, prefix "S5211" matches nothing; "S521" is a prefix of it, so its children are
        /// searched; then the call repeats with "S5211", whose prefix "S521" matches.
        /// </summary>
        private OptumCode findParent(List<OptumCode> codes, string strCode)
        {
            if (codes != null && codes.Count > 0)
            {
                string strParent = "";

                if (strCode.Length > 1)
                {
                    strParent = strCode.Substring(0, strCode.Length - 1).ToUpper();
                    if (strParent != "")
                    {
                        for (Int32 i = codes.Count - 1; i >= 0; i--)
                        {
                            if (codes[i].Code.ToUpper() == strParent)
                            {
                                return codes[i];
                            }
                            else if (strParent.StartsWith(codes[i].Code.ToUpper()))
                            {
                                var parent = findParent(codes[i].Codes, strCode);
                                if (parent != null)
                                {
                                    return parent;
                                }
                            }
                        }

                        // Shortens the code by one character and searches again, so a match two or
                        // more levels up is still found; a one-character code or an empty or null
                        // list ends the search with null.
                        return findParent(codes, strParent);
                    }
                }
            }
            return null;
        }

        #endregion
        #region GetPrePostOpDays ---------------
        /// <summary>
        /// Reads the Global field of a procedure's fee-schedule global info as post-op days; both
        /// outputs stay 0 when the field is missing or not all digits, or when the request fails
        /// with a WebException.
        /// </summary>
        public void GetPrePostOpDays(string code, string codeType, out int nPreOpDays, out int nPostOpDays)
        {
            nPreOpDays = 0;
            nPostOpDays = 0;

            try
            {
                var uri = new Uri(Url + "codetype/" + codeType.ToString().ToLower() + "/" + code + "/mpfs/global-info");
                ServicePointManager.SecurityProtocol = GetSecurityProtocolTypeForOptum();
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Accept = "Application/xml";
                request.Method = "GET";
                request.Credentials = new NetworkCredential(User, Password);

                var response = request.GetResponse() as HttpWebResponse;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var doc = new XmlDocument();
                    doc.Load(response.GetResponseStream());
                    //Check for Global and make sure it is a number
                    try
                    {
                        string strGlobal = doc.SelectSingleNode("global-info").SelectSingleNode("Global")?.InnerText;
                        // IsNumeric only accepts digit strings, so values such as "XXX" or "-1"
                        // leave both outputs at 0.
                        if (strGlobal != null && IsNumeric(strGlobal))
                        {
                            nPostOpDays = Convert.ToInt32(strGlobal);
                            //Most procedures that are 90 days have 1 day of pre op
                            if (nPostOpDays == 90)
                            {
                                nPreOpDays = 1;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A missing global-info element or a digit string too large for Int32 ends
                        // here; this exception is not a WebException, so it passes to the caller
                        // instead of being swallowed below.
                        throw new Exception("Could not get post op days");
                    }
                }
                response.Close();
            }
            catch (WebException)
            {

            }

        }

        #endregion

        #region GetChoices -----------------
        /// <summary>
        /// Term search across all code types that only reports the service's disambiguation reply.
        /// A 200 reply is closed unread and returns a result with every flag false; a 300 reply
        /// arrives as a WebException carrying its response, and the suggested alternatives are read
        /// from that.
        /// </summary>
        public OptumResult GetChoices(String searchText)
        {
            var ret = new OptumResult();
            try
            {
                var uri = new Uri(Url + "codetype/all/termsearchgroups/" + searchText + "?data=rank,desc&maxresults=25&start=0&suggest=false");
                ServicePointManager.SecurityProtocol = GetSecurityProtocolTypeForOptum();
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Accept = "Application/xml";
                request.Method = "GET";
                request.Credentials = new NetworkCredential(User, Password);
                var response = request.GetResponse() as HttpWebResponse;
                response.Close();
            }
            catch (WebException ex)
            {
                // With no response, as on a connection failure, only the exception message is
                // reported.
                var response = (HttpWebResponse)ex.Response;
                if (response == null)
                {
                    ret.Error = true;
                    ret.ErrorMessage = ex.Message;
                    return ret;
                }
                if (response.StatusCode == HttpStatusCode.MultipleChoices)
                {
                    ret.MultipleChoices = true;
                    ret.Choices = new List<OptumChioce>();
                    var xmlDoc = new XmlDocument();
                    xmlDoc.Load(response.GetResponseStream());
                    // Each target element becomes one choice: its input attribute is the ambiguous
                    // term and each child's text is one suggested alternative.
                    foreach (XmlNode node in xmlDoc.SelectNodes("multiple-choices/target"))
                    {
                        var target = new OptumChioce();
                        target.Target = node.Attributes["input"].Value;
                        target.Choices = new List<string>();
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            target.Choices.Add(childNode.InnerText);
                        }
                        ret.Choices.Add(target);
                    }
                }
                else if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    ret.Forbidden = true;
                }
                else
                {
                    ret.Error = true;
                    ret.ErrorMessage = response.StatusDescription;
                }
                response.Close();
            }

            return ret;
        }
        #endregion

        /// <summary>
        /// Defaults to TLS 1.2; the SecurityProtocolTypeForOptum app setting, when present,
        /// overrides it as the enum's integer value, e.g. "3072" is Tls12. A non-integer setting
        /// makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public SecurityProtocolType GetSecurityProtocolTypeForOptum()
        {
            var ret = SecurityProtocolType.Tls12;

            string strSecurityProtocolType = System.Configuration.ConfigurationManager.AppSettings["SecurityProtocolTypeForOptum"];
            if (!string.IsNullOrEmpty(strSecurityProtocolType)) {
                ret = (SecurityProtocolType)Convert.ToInt32(strSecurityProtocolType);
            }

            return ret;
        }

        #region OptumChioce -------------------------
        /// <summary>
        /// One ambiguous term from a multiple-choices reply together with its suggested
        /// alternatives.
        /// </summary>
        public class OptumChioce
        {
            public string Target { get; set; }
            public List<string> Choices { get; set; }
        }
        #endregion

        #region OptumCode -------------------------
        /// <summary>
        /// A single code in a result tree; Codes holds nested codes from a term-search group or an
        /// ICD range and may be null when no nesting was applied.
        /// </summary>
        public class OptumCode
        {
            private string _strShortDescription = "";

            public Int32 Rank { get; set; }
            public string Code { get; set; }
            public string Description { get; set; }

            public string ShortDescription {
                get
                {
                    return _strShortDescription;
                }
                set
                {
                    _strShortDescription = value;
                } 
            }
            public OptumCodeType Type { get; set; }
            public List<OptumCode> Codes { get; set; }
            public Boolean SingleCode { get; set; }
        }
        #endregion

        /// <summary>
        /// True only for a non-empty string made entirely of ASCII digits, since the pattern
        /// matches any other character; leading zeros pass and no overflow check is done.
        /// </summary>
        public bool IsNumeric(string strTextEntry)
        {
            Regex regex = new Regex("[^0-9]");
            return !regex.IsMatch(strTextEntry) && strTextEntry != "";
        }

        #region GetDiagDescription
        //A diag can be on of 3 types, ICD 10, ICD 9v1, ICD 9v3.  We did not know until we recieved one what type it was
        //This method trys to get a description, checking to see if it is an ICD9v1, an ICD9v3, ICD10pcs, ICD10cm
        //this could be a little ineffecient, as it NEVER should be the case that more than one description can be returned
        //We know whether the diag is ICD 10 or ICD 9 by the version passed in
        public string GetDiagDescription(string diag, int version)
        {
            // Returns the first description found, trying ICD10cm then ICD10pcs for version 10 and
            // ICD9v1 then ICD9v3 for any other version; each GetCode call may also make a range
            // request, so one lookup can cost up to four requests.
            string desc = "";

            if (version == 10)
            {
                //If we dont have a desc try icd10CM
                if (desc == "")
                {

                    var result = GetCode(diag, OptumCodeType.ICD10cm);
                    if (result.Codes != null && result.Codes.Count > 0)
                    {
                        desc = result.Codes[0].Description;
                    }
                }

                //If we dont have a desc try ICD10pcs
                if (desc == "")
                {
                    var result = GetCode(diag, OptumCodeType.ICD10pcs);
                    if (result.Codes != null && result.Codes.Count > 0)
                    {
                        desc = result.Codes[0].Description;
                    }
                }
            }
            else
            {
                //If we dont have a desc try ICD9v1
                if (desc == "")
                {
                    var result = GetCode(diag, OptumCodeType.ICD9v1);
                    if (result.Codes != null && result.Codes.Count > 0)
                    {
                        desc = result.Codes[0].Description;
                    }
                }

                //If we dont have a desc try ICD9v3
                if (desc == "")
                {
                    var result = GetCode(diag, OptumCodeType.ICD9v3);
                    if (result.Codes != null && result.Codes.Count > 0)
                    {
                        desc = result.Codes[0].Description;
                    }
                }
            }

            return desc;
        }

        #endregion

    }

    public static class EnumExtensions {
        /// <summary>
        /// Reads the DescriptionAttribute from the enum field by reflection and returns an empty
        /// string when the member has none.
        /// </summary>
        public static String ToDescriptionString(this OptumCodeService.OptumDescriptionLength val)
        {
            DescriptionAttribute[] attributes = (DescriptionAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : string.Empty;
        }
    }
}
