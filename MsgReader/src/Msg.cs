/*
 * Reads a message stored as an OLE compound file. The constructor opens the root Storage, and most
 * getters find a named property stream in it through GetPropertyCont, which tries a UTF-16 variant
 * of each tag and then an 8-bit one. Attachments live in sub-storages named by a prefix plus "_#"
 * and an eight-digit hex index. The attachment name list is ordered by a rendering position read
 * from each attachment's property stream. The RTF body is decompressed and its image references
 * are swapped for base64 data URIs, while DecodeRtfHtml separately recovers the HTML text carried
 * inside an RTF body. Sub-storages are opened and closed inside the method that uses them, but the
 * root stays open until Close is called.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using Edanmo.OleStorage;
using LZF.NET;

namespace MsgReader
{
    /// <summary>
    /// Wraps one opened root storage. Public getters read from it, while the private helpers take a
    /// Storage argument so the same logic also serves attachment and embedded-message sub-storages.
    /// </summary>
    public class Msg
    {
        /// <summary>
        /// Root storage opened by the constructor and held until Close; attachment storages are
        /// opened relative to it by index.
        /// </summary>
        private Storage storage;
        public Storage Storage { get { return storage; } }

        #region internal Properties


        private static string MsgAtt = ".Msg is attached";
        public static String MSGAttached { get { return MsgAtt; } }

        /// <summary>
        /// Sentinel name: SaveAttachToFile, GetAttachToBase64 and GetAttachCID treat it like an
        /// empty name and do nothing, returning "" where they return a value.
        /// </summary>
        private static string NoAtt = "No Files are add to message";
        public static String NOFileAttached { get { return NoAtt; } }

        private static string strEmailRegex
            = @"[A-Za-z0-9_\-\+\.]+@(?:[A-Za-z0-9\-]+\.)+([A-Za-z]{2,3})(?:\.[a-z]{2})?";

        #endregion

        /// <summary> Constructor </summary>
        /// <param name="FilePath"></param>
        public Msg(string FilePath)
        {
            // The file is opened here, so a bad path fails in the constructor, and the storage
            // stays held until Close.
            storage = new Storage(FilePath);
        }

        /// <summary>
        /// close connection to storage
        /// </summary>
        public void Close()
        {
            storage.Close();
        }

        /// <summary>
        /// TreeView Nodes with tags
        /// </summary>
        /// <param name="Node"></param>
        /// <param name="storage"></param>
        /// <returns></returns>
        public TreeNode GetTagList(TreeNode Node, Storage storage)
        {
            TreeNode tn;
            // Walks the given storage depth-first and adds one child node under Node for each
            // element. Storages get image indexes 0 and 1 and are filled recursively with their
            // own children, while streams get index 2. The same Node that was passed in is
            // returned, now filled.
            foreach (StatStg stat in storage.Elements())
            {
                tn = Node.Nodes.Add(stat.Name);
                if (stat.Type == StatStg.ElementType.Storage)
                {
                    tn.ImageIndex = 0;
                    tn.SelectedImageIndex = 1;
                    Storage newStorage = storage.OpenStorage(stat.Name);
                    try
                    {
                        GetTagList(tn, newStorage);
                    }
                    finally
                    {
                        // Closing in finally releases the sub-storage even when the recursive call
                        // throws, so a failure deep in the tree does not leave storages open.
                        newStorage.Close();
                    }
                            
                }
                else
                {
                    tn.ImageIndex = 2;
                    tn.SelectedImageIndex = 2;
                }
            }
            return Node;
        }


        /// <summary>
        /// Get the Property To
        /// </summary>
        /// <returns></returns>
        public string GetToProperty()
        {
            return GetPropertyCont(MsgProp.PR_To, Storage);
        }

        /// <summary>
        /// Get the Property From
        /// </summary>
        /// <returns></returns>
        public string GetFromProperty()
        {
            return GetPropertyCont(MsgProp.PR_From, Storage);
        }

        /// <summary>
        /// Get the Property Sender
        /// Email only
        /// </summary>
        /// <returns></returns>
        public string GetSenderProperty()
        {
            return getSender();
        }

        private string getSender()
        {
            string strResult = "";
            // For sender type "EX" the address is parsed from the header's From line. Any other
            // value, including "" when the property is absent, returns the stored sender address
            // property as it is.
            if (getSenderType() == "EX")
                strResult = getSenderEmailFromHeader();
            else
                strResult = getSenderEmail();
               
            return strResult;
        }

        private string getSenderType()
        {
            return GetPropertyCont(MsgProp.PR_SenderType, Storage);
        }

        private string getSenderEmail()
        {
            return GetPropertyCont(MsgProp.PR_SenderEmailAddress, Storage);
        }

        private string getSenderEmailFromHeader()
        {
            string strResult = "";

            // Sender email address can all be upper case
            Regex emailRegex = new Regex(strEmailRegex,   RegexOptions.None);

            foreach (string strLine in GetHeaderProperty().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (strLine.ToLower().StartsWith("from:"))
                {
                    foreach (Match emailMatch in emailRegex.Matches(strLine))
                    {
                        if (emailMatch.Success)
                        {
                            strResult = emailMatch.Value;
                        }
                    }

                }
            }

            return strResult;
        }

        /// <summary>
        /// Get the Property Cc
        /// </summary>
        /// <returns></returns>
        public string GetCcProperty()
        {
            return GetPropertyCont(MsgProp.PR_Cc, Storage);
        }

        /// <summary>
        /// Get the Property Bcc
        /// </summary>
        /// <returns></returns>
        public string GetBccProperty()
        {
            return GetPropertyCont(MsgProp.PR_Bcc, Storage);
        }

        /// <summary>
        /// Get Property Subject
        /// </summary>
        /// <returns></returns>
        public string GetSubjectProperty()
        {
            return GetPropertyCont(MsgProp.PR_Subject, Storage);
        }
       
        /// <summary>
        /// Overload for an explicit storage. The attachment code uses it to name an embedded
        /// message after that message's own subject.
        /// </summary>
        private string GetSubjectProperty(Storage storage)
        {
            return GetPropertyCont(MsgProp.PR_Subject, storage);
        }

        /// <summary>
        /// Get the Property Header
        /// </summary>
        /// <returns></returns>
        public string GetHeaderProperty()
        {
            return GetPropertyCont(MsgProp.PR_Header, Storage);
        }

        /// <summary>
        /// Time and Date
        /// </summary>
        /// <param name="l_Val"></param>
        /// <returns></returns>
        private DateTime getGregorianDate(double l_Val)
        {
            // Zero is what GetTimeDateProperty passes when no value was found, and it maps to the
            // fixed fallback of 1 January 1901.
            if (l_Val == 0)
            {
                return new DateTime(1901, 1, 1);
            }

            // The input counts 100-nanosecond units, so 10,000,000 units make one second. The
            // parts below take the whole remainder at each level. For example, 3661 seconds
            // gives 1 second, 1 minute and 1 hour.
            double l_Seconds = l_Val / 10000000.0;
            // The seconds part is the fractional part of the minute count times 60, rounded to a
            // whole second. For example, 90 seconds gives 1.5 minutes, and 0.5 × 60 = 30.
            double l_SecondsPart = Math.Round((((l_Seconds / 60.0) - (long)(l_Seconds / 60.0)) * 60.0), 0);
            double l_Minutes = l_Seconds / 60.0;
            double l_MinutesPart = Math.Floor(l_Minutes) % 60.0;
            double l_Hours = l_Minutes / 60.0;
            double l_HoursPart = Math.Floor(l_Hours) % 24.0;
            double l_Days = l_Hours / 24.0;
            // The year is estimated with 365-day years counted from 1601 and truncated by the int
            // casts. For example, 400 days gives 1601 + 1.096, which becomes year 1602.
            double l_Year = 1601 + (l_Days / 365.0);
            double daysDiff;
            DateTime aktDate = new DateTime((int)l_Year, 1, 1);
            DateTime dtDate = new DateTime(1901, 1, 1);
            // daysDiff combines a fixed day count with the OLE Automation date gap between 1
            // January of the estimated year and 1 January 1901. The whole days left after
            // subtracting it, together with the hour, minute and second parts, are then added to 1
            // January of that year.
            daysDiff = 109572 + aktDate.ToOADate() - dtDate.ToOADate();
            DateTime result = new DateTime((int)l_Year, 1, 1, 0, 0, 0, 0);
            result = result.Add(new TimeSpan((int)Math.Floor(l_Days - daysDiff), (int)l_HoursPart, (int)l_MinutesPart, (int)l_SecondsPart));
            // The built DateTime has Unspecified kind, which ToLocalTime treats as UTC, so the
            // value is shifted into the machine's local time zone.
            result = result.ToLocalTime();
            // Estimated years before 1902 are clamped to the same 1901 fallback that zero input
            // gives, whatever the time zone shift produced.
            if (l_Year < 1902)
            {
                result = new DateTime(1901, 1, 1);
            }

            return result;
        }


        /// <summary>
        /// Get Property Send Date and Time
        /// </summary>
        /// <returns></returns>
        public DateTime GetTimeDateProperty()
        {
            // l_Time stays 0 unless the marker is found, and getGregorianDate turns that into the
            // 1901 fallback.
            double l_Time = 0.0;

            if (IsTagInMsg(MsgProp.PR_PropVersion, storage))
                {

                Stream stream;

                // Get the stream.
                stream = storage.OpenStream(MsgProp.PR_PropVersion);


                // Read the data.
                Byte[] data = new Byte[stream.Length];
                stream.Read(data, 0, (int)stream.Length);

                int i = 0;
                // Each pass consumes four bytes, so only offsets 0, 4, 8 and so on are tested. The
                // decimal strings of the four bytes are joined and compared with a fixed text.
                // After a match, i points just past those four bytes, and the value starts four
                // bytes further on.
                while (i + 4 <= data.Length)
                {
                    if (data[i++].ToString() + data[i++].ToString() + data[i++].ToString() + data[i++].ToString() == "640614")
                    {
                        l_Time = 0;
                        // Up to eight bytes are combined little-endian, with byte y weighted by
                        // 2^(8y). For example, bytes 01 02 give 1 + 2 × 256 = 513. The bound check
                        // stops at the end of the data, so a short tail gives a smaller value
                        // rather than an exception.
                        for (int y = 0; y < 8 && y + i + 4 < data.Length; y++)
                        {
                            l_Time += data[y + i + 4] * Math.Pow(2, 8 * y);
                        }
                        break;
                    }
                }
                stream.Close();
            }
            return getGregorianDate(l_Time);
        }


        /// <summary>
        /// Sort by Render-Position
        /// </summary>
        /// <param name="list"></param>
        /// <param name="pos"></param>
        private void sortAttachList(ref string[] list, long[] pos)
        {
            {

                // For every ordered pair, the entries swap whenever pos[i] < pos[y], and the name
                // moves together with its position. This full double loop leaves pos ascending
                // with list matched to it; for example, positions 3,1,2 end as 1,2,3. Both arrays
                // change in place, and pos must be at least as long as list.
                for (int i = 0; i < list.Length; i++)
                {
                    for (int y = 0; y < list.Length; y++)
                    {
                        if (i != y)
                        {
                            if (pos[i] < pos[y])
                            {
                                //Position
                                long temp;
                                temp = pos[y];
                                pos[y] = pos[i];
                                pos[i] = temp;
                                //Array
                                string temp2;
                                temp2 = list[y];
                                list[y] = list[i];
                                list[i] = temp2;
                            }
                        }
                    }
                }
            }
        }

       
        /// <summary>
        /// Get Value von Render-Position
        /// </summary>
        /// <param name="attchStorage"></param>
        /// <returns></returns>
        private long getRenderingPosition(Storage attchStorage)
        {
            Stream stream;
            // Returns 0 when the property stream or the marker is missing. Because positions are
            // non-negative byte sums, such attachments sort ahead of any with a positive position.
            double l_Val = 0;

            if (IsTagInMsg(MsgProp.PR_PropVersion, attchStorage))
            {

                // Get the stream.
                stream = attchStorage.OpenStream(MsgProp.PR_PropVersion);

                // Read the data.
                Byte[] data = new Byte[stream.Length];
                stream.Read(data, 0, (int)stream.Length);

                int i = 0;
                while (i + 4 <= data.Length)
                {
                    // Uses the same aligned four-byte marker search as GetTimeDateProperty, but
                    // with another marker and at most four bytes combined little-endian. The
                    // result therefore stays below 2^32; for example, bytes 10 00 00 00 give 16.
                    if (data[i++].ToString() + data[i++].ToString() + data[i++].ToString() + data[i++].ToString() == "301155")
                    {
                        l_Val = 0;
                        for (int y = 0; y < 4 && y + i + 4 < data.Length; y++)
                        {
                            l_Val += data[y + i + 4] * Math.Pow(2, 8 * y);
                        }
                        break;
                    }
                }
                stream.Close();
            }

            return (long)l_Val;
        }

        /// <summary>
        /// Get file attachments list
        /// </summary>
        /// <param name="AttachList"></param>
        public void GetAttachmentList(out string[] AttachList)
        {
            string ATTACH = MsgProp.PR_AttachVersion;
            int Anz;

            // Attachment storage 00000000 decides whether any attachments exist. If it is absent,
            // the list is empty even when other attachment storages are present.
            if (IsTagInMsg(ATTACH + "_#00000000", storage))
            {
                // The count is the number of root elements whose names start with the prefix, and
                // indexes 0 to Anz-1 are then opened. Storage names must therefore run without
                // gaps; for example, index 10 opens "_#0000000A".
                Anz = GetNumOfAttachements(storage);

                long[] pos = new long[Anz];

                AttachList = new string[Anz];
                for (int i = 0; i < Anz; i++)
                {
                    string Num = i.ToString("X8");
                    Storage stor = this.storage.OpenStorage(ATTACH + "_#" + Num);
                    string str;

                    // A non-empty file name marks a file attachment. An empty name is treated as
                    // an embedded message and named from that message's subject plus ".msg".
                    if ((str = GetPropertyCont(MsgProp.PR_AttachedFileName, stor)) != "")
                    {
                        pos[i] = getRenderingPosition(stor);
                        AttachList[i] = str;
                    }
                    else//.msg
                    {
                        pos[i] = getRenderingPosition(stor);
                        Storage stor2 = stor.OpenStorage(MsgProp.PR_AttachedStorageObj);
                        str = GetSubjectProperty(stor2) + ".msg";
                        AttachList[i] = str;
                        stor2.Close();
                    }
                    stor.Close();
                }

                // Once rendering positions differ, a name's place in the sorted array and its
                // storage number can differ.
                sortAttachList(ref AttachList, pos);
            }
            else
            {
                // An empty array, not null, is returned, so callers can loop over the result
                // without a null check.
                AttachList = new string[0];
            }
        }

        /// <summary>
        /// Get Body Text
        /// </summary>
        /// <returns></returns>
        public string GetBodyText()
        {
            return GetPropertyCont(MsgProp.PR_BodyText, Storage);
        }

        /// <summary>
        /// Embed images in RTF body for viewing within application.
        /// </summary>
        /// <param name="RTFBody"></param>
        /// <param name="attchList"></param>
        /// <returns></returns>
        private string AddImageToRtf(string RTFBody, string[] attchList)
        {
            for (int i = 0; i < attchList.Length; i++)
            {
                // The name is read again from storage i, because the list passed in is ordered by
                // rendering position rather than by storage number.
                Storage stor = storage.OpenStorage(MsgProp.PR_AttachVersion + "_#" + i.ToString("X8"));
                // This overwrites the caller's array entry, so the array passed in ends up holding
                // names in storage order.
                attchList[i] = GetPropertyCont(MsgProp.PR_AttachedFileName, stor);
                if (attchList[i] == "")
                {
                    Storage stor2 = stor.OpenStorage(MsgProp.PR_AttachedStorageObj);
                    attchList[i] = GetSubjectProperty(stor2) + ".msg";
                    stor2.Close();
                }
                stor.Close();
                //Handle inline: embedded images
                string contentId = GetAttachCID(attchList[i], i);

                string base64String = "";
                // A quoted "cid:<id>" reference takes priority. Every occurrence of it is replaced
                // by a data URI that carries the attachment's base64 bytes and is labelled
                // image/png.
                if (!string.IsNullOrEmpty(contentId) && RTFBody.IndexOf("\"cid:" + contentId + "\"") != -1)
                {
                    base64String = GetAttachToBase64(attchList[i], i);
                    RTFBody = RTFBody.Replace("\"cid:" + contentId + "\"", "\"data:image/png;base64," + base64String + "\"");
                }
                //Otherwise search/replace where the image is referenced
                //by its file name as a normal file attachment.
                else if (RTFBody.IndexOf("\"" + attchList[i] + "\"") != -1)
                {
                    // Fallback: the quoted file name itself, such as "logo.gif" with its quotes,
                    // is replaced in the same way. Names are matched exactly and case-sensitively.
                    base64String = GetAttachToBase64(attchList[i], i);
                    RTFBody = RTFBody.Replace("\"" + attchList[i] + "\"", "\"data:image/png;base64," + base64String + "\"");
                }
            }
            return RTFBody;
        }

        /// <summary>
        /// Decode RTF-HTML
        /// </summary>
        /// <param name="RTFBody"></param>
        /// <returns></returns>
        public string DecodeRtfHtml(string RTFBody)
        {
            // Collects the decoded text. Nothing before the first {\*\htmltag is read, and with no
            // such group pos is -1, so the result is empty.
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            //---------------
            int missing_mhtmltag = -1;
            //---------------
            // A \'hh escape is a byte in the code page that \ansicpg names, 1252 when none is given.
            Match cpg = Regex.Match(RTFBody, @"\\ansicpg(\d+)");
            Encoding ansi = Encoding.GetEncoding(cpg.Success ? int.Parse(cpg.Groups[1].Value) : 1252);

            pos = RTFBody.IndexOf("{\\*\\htmltag");
            while (pos < RTFBody.Length && pos != -1)
            {
                // Group braces are skipped without output. The escaped forms \{ and \} are handled
                // further down and emit literal braces.
                if (RTFBody[pos] == '{') { pos++; }
                else if ((pos < RTFBody.Length) && (RTFBody[pos] == '}')) { pos++; }
                else if ((pos + 10 < RTFBody.Length) && RTFBody.Substring(pos, 10) == "\\*\\htmltag")
                {
                    pos += 10;
                    int HTMLTAGnr = 0;
                    while (pos < RTFBody.Length && RTFBody[pos] >= '0' && RTFBody[pos] <= '9')
                    {
                        // Digits build the tag number in decimal; for example, "84" gives 8, then
                        // 8 × 10 + 4 = 84.
                        HTMLTAGnr = (HTMLTAGnr * 10) + RTFBody[pos] - '0';
                        pos++;
                    }
                    if (pos < RTFBody.Length && RTFBody[pos] == ' ') { pos++; }

                    // A tag numbered the same as the \*\mhtmltag just seen is dropped up to and
                    // past its closing brace, so only one of the pair reaches the output. The
                    // pending number is cleared after any \*\htmltag.
                    if (HTMLTAGnr == missing_mhtmltag)
                    {
                        while ((pos < RTFBody.Length) && (RTFBody[pos] != '}'))
                        {
                            pos++;
                        }
                        if (pos < RTFBody.Length && RTFBody[pos] == '}') { pos++; }
                    }
                    missing_mhtmltag = -1;
                }
                else if (pos + 11 < RTFBody.Length && RTFBody.Substring(pos, 11) == "\\*\\mhtmltag")
                {
                    pos += 11;
                    int HTMLTAGnr = 0;
                    while (pos < RTFBody.Length && RTFBody[pos] >= '0' && RTFBody[pos] <= '9')
                    {
                        HTMLTAGnr = (HTMLTAGnr * 10) + RTFBody[pos] - '0';
                        pos++;
                    }
                    if (pos < RTFBody.Length && RTFBody[pos] == ' ') { pos++; }

                    // Records the number, so that the next \*\htmltag carrying the same number is
                    // skipped.
                    missing_mhtmltag = HTMLTAGnr;
                }
                else if (pos + 4 < RTFBody.Length && RTFBody.Substring(pos, 4) == "\\par")
                {
                    // \par becomes CRLF and \tab becomes three spaces, and a single space after
                    // the control word is consumed as its delimiter. The pos + 4 < Length guard
                    // keeps the index in range after the += 4.
                    sb.Append("\r\n");
                    pos += 4;
                    if (RTFBody[pos] == ' ') { pos++; }
                }
                else if (pos + 4 < RTFBody.Length && RTFBody.Substring(pos, 4) == "\\tab")
                {
                    sb.Append("   ");
                    pos += 4;
                    if (RTFBody[pos] == ' ') { pos++; }
                }
                else if (pos + 3 < RTFBody.Length && RTFBody.Substring(pos, 3) == "\\li")
                {
                    // The indent words \li and \fi- are dropped together with their digits and one
                    // delimiting space.
                    pos += 3;
                    while (pos < RTFBody.Length && RTFBody[pos] >= '0' && RTFBody[pos] <= '9') { pos++; }
                    if (pos < RTFBody.Length && RTFBody[pos] == ' ') { pos++; }

                }
                else if (pos + 4 < RTFBody.Length && RTFBody.Substring(pos, 4) == "\\fi-")
                {

                    pos += 4;
                    while (pos < RTFBody.Length && RTFBody[pos] >= '0' && RTFBody[pos] <= '9') { pos++; }
                    if (pos < RTFBody.Length && RTFBody[pos] == ' ') { pos++; }
                }
                else if (pos + 3 < RTFBody.Length && RTFBody.Substring(pos, 2) == "\\'")
                {
                    // Both hex digits are turned into a byte and decoded with the code page. For
                    // example, \'e9 gives 14 × 16 + 9 = 233, which is é in code page 1252.
                    uint c1 = RTFBody[pos + 2];
                    uint c2 = RTFBody[pos + 3];

                    if (c1 >= '0' && c1 <= '9')
                    {
                        c1 -= '0';
                    }
                    else if (c1 >= 'A' && c1 <= 'Z')
                    {
                        c1 = c1 - 'A' + 10;
                    }
                    else if (c1 >= 'a' && c1 <= 'z')
                    {
                        c1 = c1 - 'a' + 10;
                    }


                    if (c2 >= '0' && c2 <= '9')
                    {
                        c2 -= '0';
                    }
                    else if (c2 >= 'A' && c2 <= 'Z')
                    {
                        c2 = c2 - 'A' + 10;
                    }
                    else if (c2 >= 'a' && c2 <= 'z')
                    {
                        c2 = c2 - 'a' + 10;
                    }
                    sb.Append(ansi.GetString(new byte[] { (byte)(c1 * 16 + c2) }));
                    pos += 4;
                }
                else if (pos + 7 < RTFBody.Length && RTFBody.Substring(pos, 7) == "\\pntext")
                {
                    // The \pntext content is discarded up to the next '}', and the brace itself is
                    // skipped on the next pass.
                    pos += 7;
                    while (pos < RTFBody.Length && RTFBody[pos] != '}') { pos++; }
                }
                else if (pos + 8 < RTFBody.Length && RTFBody.Substring(pos, 8) == "\\htmlrtf")
                {
                    // Nothing is emitted from \htmlrtf up to and including the next \htmlrtf0,
                    // plus one following space. If no \htmlrtf0 follows, scanning runs to the end
                    // of the body.
                    pos++;
                    while (pos < RTFBody.Length && (pos + 9 > RTFBody.Length || RTFBody.Substring(pos, 9) != "\\htmlrtf0")) { pos++; }
                    if (pos < RTFBody.Length) { pos += 9; }
                    if (pos < RTFBody.Length && RTFBody[pos] == ' ') { pos++; }
                }
                else if (pos < RTFBody.Length && (RTFBody[pos] == '\r' || RTFBody[pos] == '\n')) { pos++; }
                else if (pos + 2 < RTFBody.Length && RTFBody.Substring(pos, 2) == "\\{")
                {
                    sb.Append('{');
                    pos += 2;
                }
                else if (pos + 2 < RTFBody.Length && RTFBody.Substring(pos, 2) == "\\}")
                {
                    sb.Append('}');
                    pos += 2;
                }
                else if (pos < RTFBody.Length)
                {
                    // Any other character is copied as it is, including control words not listed
                    // above, so the output keeps the HTML text along with any remaining RTF.
                    sb.Append(RTFBody[pos]);
                    pos++;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Get Body Rtf Text
        /// </summary>
        /// <returns>string </returns>
        public string GetBodyRtfText()
        {
            // Stays "" when the message has no compressed RTF body stream.
            string body = "";
            if (IsTagInMsg(MsgProp.PR_CompressedRtfBody, storage))
            {
                Stream stream = storage.OpenStream(MsgProp.PR_CompressedRtfBody);

                Byte[] data = new Byte[stream.Length];
                stream.Read(data, 0, (int)stream.Length);
                // After decompression the bytes are read as ASCII, so bytes above 127 become '?',
                // while \'hh escapes survive as plain text for DecodeRtfHtml.
                data = CLZF.decompressRTF(data);
                body = Encoding.ASCII.GetString(data);
                stream.Close();

                // This section adds images to the HTML view of the body, ensuring
                // images decompressed from the RTF are usable within the HTML body.
                string[] AttachList;
                // The list supplies AddImageToRtf with an array of the right length. AddImageToRtf
                // rewrites each entry in storage order before using it.
                GetAttachmentList(out AttachList);
                body = AddImageToRtf(body, AttachList);

                return body;
            }
                return body;
        }

        /// <summary>
        /// Get number of attachments
        /// </summary>
        /// <param name="storage">Storage</param>
        /// <returns>Number of Attachments</returns>
        public int GetNumOfAttachements(Storage storage)
        {
            int Anz = 0;
            string ATTACH = MsgProp.PR_AttachVersion;
            // Counts only the direct children of the given storage whose names start with the
            // prefix, compared ordinally.
            foreach (StatStg stat in storage.Elements())
            {
                if (stat.Name.StartsWith(ATTACH, StringComparison.Ordinal))
                {
                    Anz += 1;
                }
            }
            return Anz;
        }

        /// <summary>
        /// Get number of attachments
        /// </summary>
        /// <returns></returns>
        public int GetNumOfAttachements()
        {
            int Anz = 0;
            string ATTACH = MsgProp.PR_AttachVersion;
            // Does the same count over the root storage, matching a call to the overload with
            // Storage.
            foreach (StatStg stat in storage.Elements())
            {
                if (stat.Name.StartsWith(ATTACH, StringComparison.Ordinal))
                {
                    Anz += 1;
                }
            }
            return Anz;
        }

        /// <summary>
        /// save attachment to file
        /// </summary>
        /// <param name="File"></param>
        /// <param name="AttachFileName"></param>
        /// <param name="Index"></param>
        public void SaveAttachToFile(string File, string AttachFileName, int Index)
        {
            string ATTACH = MsgProp.PR_AttachVersion;
            // Index selects the attachment storage by number in eight hex digits; for example, 26
            // gives "0000001A".
            string Num = Index.ToString("X8");           
            Stream stream;

            if (!string.IsNullOrEmpty(AttachFileName) && AttachFileName != NoAtt)
            {

                if (AttachFileName.EndsWith("msg", StringComparison.Ordinal))
                {
                    Storage stor = storage.OpenStorage(ATTACH + "_#" + Num);
                    stream = stor.OpenStream(MsgProp.PR_AttachedStorageObj);
                    stream.Close();
                    stor.Close();                    
                }
                else
                {
                    Storage stor = storage.OpenStorage(ATTACH + "_#" + Num);
                    stream = stor.OpenStream(MsgProp.PR_AttachedBinObj);

                    // Read the data.
                    BinaryWriter bw = new BinaryWriter(System.IO.File.Create(File));
                    Byte[] data = new Byte[stream.Length];
                    stream.Read(data, 0, data.Length);
                    bw.Write(data);
                    bw.Close();
                    stor.Close();
                }      
            }
        }

        /// <summary>
        /// Convert attachment to Base64 information.
        /// </summary>
        /// <param name="AttachFileName"></param>
        /// <param name="Index"></param>
        /// <returns></returns>
        public string GetAttachToBase64(string AttachFileName, int Index)
        {
            string ATTACH = MsgProp.PR_AttachVersion;
            string Num = Index.ToString("X8");
            Stream stream;
            Byte[] data;
            string base64string = "";

            // Empty names, the NoAtt sentinel and names ending in "msg" all return "".
            if (!string.IsNullOrEmpty(AttachFileName) && AttachFileName != NoAtt)
            {

                if (AttachFileName.EndsWith("msg", StringComparison.Ordinal))
                {
                    Storage stor = storage.OpenStorage(ATTACH + "_#" + Num);
                    stream = stor.OpenStream(MsgProp.PR_AttachedStorageObj);
                    stream.Close();
                    stor.Close();
                }
                else
                {
                    Storage stor = storage.OpenStorage(ATTACH + "_#" + Num);
                    stream = stor.OpenStream(MsgProp.PR_AttachedBinObj);

                    // Read the data.
                    data = new Byte[stream.Length];
                    stream.Read(data, 0, data.Length);
                    // Encodes the whole binary attachment stream. AddImageToRtf embeds this text
                    // in data URIs.
                    base64string = Convert.ToBase64String(data);
                    stor.Close();
                }
            }
            return base64string;
        }

        /// <summary>
        /// Get the content id of an attachment.
        /// </summary>
        /// <param name="AttachFileName"></param>
        /// <param name="Index"></param>
        /// <returns></returns>
        public string GetAttachCID(string AttachFileName, int Index)
        {
            string ATTACH = MsgProp.PR_AttachVersion;
            string Num = Index.ToString("X8");
            string attachmentcontentid = "";

            if (!string.IsNullOrEmpty(AttachFileName) && AttachFileName != NoAtt)
            {

                if (!AttachFileName.EndsWith("msg", StringComparison.Ordinal))
                {
                    Storage stor = storage.OpenStorage(ATTACH + "_#" + Num);
                    attachmentcontentid = GetPropertyCont(MsgProp.PR_AttachedCID, stor);
                    stor.Close();
                }
            }
            return attachmentcontentid;
        }

        /// <summary>
        /// Read Property
        /// </summary>
        /// <param name="TagName"></param>
        /// <param name="storage"></param>
        /// <returns></returns>
        private string GetPropertyCont(string TagName, Storage storage)
        {
            string PropertyStr = "";
            // The first 16 characters of the tag are kept and a type suffix is added. A tag
            // shorter than 16 characters makes Substring throw ArgumentOutOfRangeException.
            string TagNameW = TagName.Substring(0, 16);
            Stream stream;

            // The 001F stream is tried first and read as UTF-16 (Encoding.Unicode). Otherwise the
            // 001E stream is used, and if neither exists the result is "".
            if (IsTagInMsg(TagNameW + "001F", storage))
            {
                // Get the stream.
                stream = storage.OpenStream(TagNameW + "001F");
                // Read the data.
                StreamReader sr = new StreamReader(stream, Encoding.Unicode);
                PropertyStr = sr.ReadToEnd();
                stream.Close();
                sr.Close();
                return PropertyStr;
            }
            else if (IsTagInMsg(TagNameW + "001E", storage))
            {
                // Get the stream.
                stream = storage.OpenStream(TagNameW + "001E");

                // Read the data.
                Byte[] data = new Byte[stream.Length];
                stream.Read(data, 0, (int)stream.Length);
                // The bytes are decoded with Encoding.Default, so the text of 8-bit properties
                // depends on the machine's default encoding.
                PropertyStr = Encoding.Default.GetString(data);
                stream.Close();
                return PropertyStr;
            }
            return PropertyStr;
        }


        /// <summary>
        /// Search for Tag
        /// </summary>
        /// <param name="TagName"></param>
        /// <param name="storage"></param>
        /// <returns></returns>
        private bool IsTagInMsg(string TagName, Storage storage)
        {
            // Returns true at the first element whose name equals TagName exactly, with case
            // significant. It returns false when none of this storage's own elements has that
            // name.
            foreach (StatStg stat in storage.Elements())
            {
                if (stat.Name == TagName)
                {
                    return true;
                }
                else if (stat.Type == StatStg.ElementType.Storage)
                {
                    Storage stor = storage.OpenStorage(stat.Name);
                    try
                    {
                        IsTagInMsg(TagName, stor);
                    }
                    finally
                    {
                        stor.Close();
                    }
                }
            }
            return false;
        }

    }//end of class
}
