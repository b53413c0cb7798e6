/*
 * Splits HTML input into text words and tags, returning one of them per GetHtmlWord call.
 * Characters come from GetHtmlCharRaw, which reads a file stream (detecting a UTF-16LE byte order
 * mark) or a preloaded buffer, after first draining a LIFO pushback stack filled by PushHtmlChar.
 * GetHtmlChar adds UTF-8 byte order mark detection and the optional character map. GetHtmlWord
 * collects a word, hands tags to ExtractHtmlControl, then decodes entities and internal markers
 * into html.CurWord; ExtractHtmlControl splits a tag into name and arguments, captures inline
 * base64 data and pushes a group for opening tags. All reading state lives on the passed html
 * object, so calls for one document must run in reading order.
 */
namespace CalvoTia.HT {
	using System;
	using System.Windows.Forms;
    

    internal partial class CIn : COp {
        /// <summary>
        /// Returns false at end of input or when a tag fails to process; otherwise html.CurWord
        /// holds the next token: a text word that keeps its trailing space, an entity, a script or
        /// style line, or a tag handled by ExtractHtmlControl with IsControlWord set. A lone space
        /// that would duplicate spacing is skipped by looping back to read another word.
        /// </summary>
        internal bool GetHtmlWord(hc.ClsHtml html) {
            char ch = '\0';
            char oldch = '\0';
            const int maxlen = 300;
            int len = maxlen;
            char[] temp = new char[len + 1];
            string s;
            int i, j, startlevel;
            bool CtrlFlag;
            bool retflag, SpecCharPending = false;
            bool InTextSeq = false;
            bool InControlWord;
            hc.ClsHtmlGroup[] oldgroup;
            bool InFormField = false;
            // A control word returned by the previous call exempts a lone space from the
            // adjacent-space filter below; a pending line break lets one preformatted newline be
            // swallowed, but only while nothing is buffered for output.
            InControlWord = html.IsControlWord;
            retflag = html.LineBreak;
            if (html.OutBufLen > 0) retflag = false;

            // Each pass reads one candidate word; a pass that yields only a discardable space
            // restarts here with fresh per-word state.
            while (true) {
                if (html.eof) return false;

                html.SubEntry = html.GroupEnd = html.GroupBegin = false;
                html.IsControlWord = false;
                html.NewCharSet = e.DocWinCharSet;
                // The level and group array are captured per pass, so preformatting is judged at
                // the level in force when the word began, not by a tag read meanwhile.
                startlevel = html.GroupLevel;
                oldgroup = html.group;
                html.CurWord = html.CtrlArgs = "";
                html.WordLen = 0;

                i = 0;
                while (GetHtmlChar(html)) {

                    // Keeps at least 20 free slots in temp, growing it by 100 characters at a
                    // time, so the single write per character below stays in bounds.
                    if (i + 20 > len) {
                        len += 100;
                        temp = ReAlloc(temp, len);
                    }

                    oldch = ch;
                    ch = html.CurChar;

                    // Control characters other than CR, LF and TAB are dropped outright.
                    if (ch < ' ' && ch != '\n' && ch != '\r' && ch != '\t') continue;

                    // A '<' only opens a tag at the start of a word; mid-word it is pushed back so
                    // the current word ends first and the tag is read on the next call.
                    if (ch == '<') {
                        if (i == 0) {
                            if (GetHtmlChar(html)) {
                                // CR and LF right after '<' are discarded; only the first other
                                // character is pushed back, to be examined as the tag's first
                                // character.
                                while (html.CurChar == '\r' || html.CurChar == '\n') {
                                    if (!GetHtmlChar(html))
                                        break;
                                }
                                PushHtmlChar(html);

                                // A tag must start with '/', '!', '?' or an ASCII letter,
                                // otherwise the '<' falls through and is kept as text. When flags
                                // bit 4 or 8 is set the test passes here and is narrowed below.
                                if (html.CurChar == '/' || html.CurChar == '!' ||
                                  True(html.flags & 12) ||
                                  (html.CurChar >= 'a' && html.CurChar <= 'z') ||
                                  (html.CurChar >= 'A' && html.CurChar <= 'Z') ||
                                  html.CurChar == '?') {
                                    bool ok = true;
                                    if (True(html.flags & 12)) {
                                        string sTest = "";
                                        string sTarg;
                                        int iLen;

                                        // Bit 4 selects the target "/script", otherwise "/style"
                                        // is used; only that closing tag is treated as a tag, so
                                        // any other '<' stays literal text.
                                        if (True(html.flags & 4)) {
                                            sTarg = "/script";
                                        } else sTarg = "/style";

                                        iLen = sTarg.Length;

                                        // Reads ahead up to the target's length, then pushes the
                                        // characters back in reverse so the stack returns them in
                                        // order, e.g. "/style" is pushed as
                                        // 'e','l','y','t','s','/' and read again as
                                        // '/','s','t','y','l','e'.
                                        for (j = 0; j < iLen; j++) {
                                            if (!GetHtmlChar(html)) break;
                                            sTest += html.CurChar;
                                        }
                                        while (j > 0) {
                                            j--;
                                            html.CurChar = sTest[j];
                                            PushHtmlChar(html);
                                        }
                                        // The comparison ignores case, so "/SCRIPT" also matches.
                                        if (String.Compare(sTest, sTarg, true) != 0) ok = false;
                                    }
                                    if (ok) {
                                        // A comment comes back as success with an empty word, so
                                        // the loop keeps reading; a failure or a real tag returns
                                        // at once.
                                        CtrlFlag = ExtractHtmlControl(html, null);
                                        if (!CtrlFlag || html.WordLen > 0) return CtrlFlag;
                                        continue;
                                    }
                                }
                            }
                        }
                        else {
                            PushHtmlChar(html);
                            // When flags bit 4 or 8 is set, the text before '<' is returned as it
                            // is, skipping the entity decoding below.
                            if (True(html.flags & 12) && i > 0) return true;
                            break;
                        }
                    }

                    // Entity boundaries apply only when neither bit is set: an '&' at word start
                    // marks an entity as pending, an '&' mid-word is pushed back to end the
                    // current word, and the ';' of a pending entity ends the word so the entity is
                    // decoded alone.
                    if (!True(html.flags & 12)) {
                        // charset encoding support
                        // '&' or '&' + number of var-length + ending ';' e.g. "&#163;"
                        if (ch == '&') {
                            if (i == 0) SpecCharPending = true;
                            else {
                                PushHtmlChar(html);
                                break;
                            }
                        }
                        else if (ch == ';' && SpecCharPending) {
                            // The ';' is stored so the second pass finds the entity's terminator.
                            temp[i] = ch;
                            i++;
                            break;
                        }
                    }
                    // With bit 4, text goes straight into CurWord line by line, without the space,
                    // marker or entity handling applied to ordinary text.
                    if (True(html.flags & 4)) {
                        html.CurWord += new string(ch, 1);
                        i++;

                        if (ch == '\n') return true;
                        continue;
                    }

                    // With bit 8, text is also returned per line, a trailing CRLF or LF replaced
                    // by one space; e.g. "a{}\r\n" gives i = 5 at the LF, the CR at index 3 cuts
                    // it to "a{}", and the result is "a{} ".
                    if (True(html.flags & 8)) {
                        html.CurWord += new string(ch, 1);
                        i++;

                        if (ch == '\n') {
                            if (i - 1 > 0 && html.CurWord[i - 2] == '\r') {
                                i -= 2;//word not chng yet
                                html.CurWord = html.CurWord.Substring(0, i);
                            }
                            html.CurWord += ' ';
                            i++;
                            return true;
                        }
                        continue;
                    }

                    // InTextSeq and InFormField stay set for the rest of this call once a CR or LF
                    // is seen; a current form field whose type is 4 keeps its raw line breaks.
                    if ((ch == '\r' || ch == '\n')) {
                        InTextSeq = true;
                        if (html.CurForm >= 0 && html.CurField >= 0) {
                            var fld = e.InField[html.CurField];
                            if (fld.type == 4) InFormField = true;
                        }

                        // Keep CRLF for preformat (<pre>) text:
                        if (oldgroup[startlevel].InPreFormat) {
                            if (ch == '\r') continue; // Ignore CR
                            // One LF right after a pending line break is swallowed so the break is
                            // not doubled.
                            if (retflag) {
                                html.LineBreak = retflag = false;
                                continue;
                            }
                            // At the start of a word the newline becomes the "ssprebr" control
                            // word; mid-word it is pushed back so the text before it is returned
                            // first.
                            if (i == 0) {
                                return ExtractHtmlControl(html, "ssprebr");
                            }
                            PushHtmlChar(html);
                            break;
                        }

                        // Convert CRLF to a text break:
                        if (!InFormField) {
                            if (i == 0 && !html.NonSpaceTextWritten)  //strip leading crlf
                                continue;
                            if (oldch == ' ') //strip dbl space
                                continue;
                            ch = '\x15';
                            html.DelDblSpace = true;
                        }
                    }

                    // Convert all TAB chars to SPACE/s:
                    if (ch == '\t') ch = ' ';

                    // Characters up to 26 become spaces, except inside a line-break sequence of a
                    // type-4 form field, where raw CR and LF are kept.
                    if (ch <= 26) {
                        bool done = !InTextSeq || !InFormField;
                        if (done) ch = ' ';
                    }


                    // if UTF-8, handle encoding of 'extended foreign' chars:
                    if (html.IsUTF8 && ch >= 192 && ch <= 255) {
                        // ReadUTF8 consumes the continuation bytes itself, so one temp slot
                        // receives the whole decoded character.
                        temp[i] = ReadUTF8(html, ch);
                    }
                    else temp[i] = ch;
                    i++;

                    retflag = false;
                    // A space ends the word and stays in it, so ordinary text comes back one "word
                    // " at a time; inside a form field spaces do not split.
                    if (ch == ' ' && !InFormField) break;
                }

                // End of input with nothing collected ends the scan; a partial word read before
                // end of input is still returned.
                if (html.eof && i == 0) return false;

                temp[i] = '\0';
                if (InTextSeq) InControlWord = false;

                // When e.HtsFlags bit 256 is set and the word lies inside a table cell, a lone
                // space is kept even where the filters below would drop it.
                bool chkData = True(e.HtsFlags & 256);
                if (chkData && html.InTable) {
                    hc.ClsHtmlTable t = GetTablePtr(html);
                    if (!t.InCell) chkData = false;
                }

                // A word that is a single space outside preformatted text is dropped by restarting
                // the outer loop when one of the conditions below holds.
                if (i == 1 && temp[i - 1] == ' ' &&
                    !oldgroup[startlevel].InPreFormat && !chkData) {
                    j = html.PrevWord.Length;

                    // Exclude multiple adjacent space strings:
                    if (!InControlWord && j > 0 && html.PrevWord[j - 1] == ' ') continue;

                    // Exclude any space-only strings following paragraph or table cell break:
                    if (html.OutBufLen == 0 && (html.ParaEnded || html.LineBreak)) continue;
                }

                // Second pass: copies temp into temp2 while decoding entities and '\x15' markers.
                char[] temp2 = new char[i + 1];
                len = i;
                j = i = 0;
                while (j < len) {
                    // An entity runs from '&' to the next ';' within the word; j5 counts every
                    // character between them, including skipped '\x15' markers, so the jump past
                    // ';' stays aligned with temp.
                    if (temp[j] == '&') {
                        bool flag = false;
                        int j2;
                        int j3;
                        for (j2 = j + 1; j2 < len; j2++)
                            if (temp[j2] == ';')
                                break;
                        // Without a ';' the whole word is checked: exactly "&amp", "&lt", "&gt" or
                        // "&nbsp" gets a ';' appended; the same names followed by a space use the
                        // space's index as the terminator, and flag re-adds the space after
                        // decoding.
                        if (j2 == len) {
                            string sTest = new string(temp, 0, len);
                            if ((strcmpi(sTest, "&amp") == 0) || (strcmpi(sTest, "&lt") == 0) ||
                                (strcmpi(sTest, "&gt") == 0) || (strcmpi(sTest, "&nbsp") == 0)) {
                                temp[j2] = ';'; // Ecommerce hack
                                len++;
                                temp[len] = '\0';
                            }
                            else if ((strcmpi(sTest, "&amp ") == 0) || (strcmpi(sTest, "&lt ") == 0) ||
                                     (strcmpi(sTest, "&gt ") == 0) || (strcmpi(sTest, "&nbsp ") == 0)) {
                                sTest = sTest.Substring(0, len - 1);
                                sTest += ';';
                                j2 = len - 1;
                                flag = true;
                            }
                        }
                        if (j2 < len && j2 > j + 1) {
                            int j4 = 0;
                            int j5 = 0;
                            char[] tmp = new char[j2 + 1];
                            for (j3 = j + 1; j3 < j2; j3++) {
                                if (temp[j3] == '\x15') {
                                    // Ignore
                                }
                                else {
                                    tmp[j4] = temp[j3];
                                    j4++;
                                }
                                j5++;
                            }
                            s = new string(tmp, 0, j4);
                            // Fixed names resolve first, then the SpecWordToAnsi table, then "#"
                            // forms; e.g. "&lt;" gives s = "lt", one '<' in temp2, and j moves
                            // from '&' to ';' before the shared j++ steps past it.
                            if (OurCmp(s, "amp")) temp2[i++] = '&';
                            else if (OurCmp(s, "lt")) temp2[i++] = '<';
                            else if (OurCmp(s, "gt")) temp2[i++] = '>';
                            else if (OurCmp(s, "quot")) temp2[i++] = '"';
                            else if (OurCmp(s, "nbsp")) temp2[i++] = '\xE';
                            else if (SpecWordToAnsi(html, s, i, ref temp2)) {
                                // SpecWordToAnsi wrote at temp2[i] without advancing, so i is
                                // advanced here; NewCharSet drops to 0 for the decoded character.
                                html.NewCharSet = 0;
                                i++;
                            }
                            else if (s[0] == '#') {
                                e.TempString = s.Substring(1);
                                char k = (char)ToInt(e.TempString);
                                InFormField = false;
                                if (k == '\n' || k == '\r') {
                                    if (html.CurForm >= 0 && html.CurField >= 0) {
                                        var ofield = e.InField[html.CurField];
                                        if (ofield.type == 4) InFormField = true;
                                    }
                                    if (!InFormField) k = ' ';
                                }
                                else if (k < ' ' && k != '\x1C') k = ' ';

                                // Non-breaking space (160) maps to the internal '\xE' marker, the
                                // same as &nbsp.
                                if (k == 160) temp2[i++] = '\xE';
                                else temp2[i++] = k;

                                html.NewCharSet = 0;
                            }
                            else {
                                // An unrecognised name is not an entity: only the '&' is copied
                                // and scanning resumes at the next character, so the name and ';'
                                // pass through as text.
                                temp2[i++] = temp[j];
                                j++;
                                continue;
                            }

                            // Restores the space that served as terminator in the
                            // unterminated-name case above.
                            if (flag) {
                                temp2[i] = ' ';
                                i++;
                            }

                            j += j5 + 1;
                        }
                        else {
                            // No terminator, or an empty name as in "&;", copies the '&' alone;
                            // the rest follows as plain text.
                            temp2[i++] = temp[j];
                        }
                    }
                    else {
                        ch = temp[j];
                        // A '\x15' marker is dropped at the start of the output or after a space
                        // and otherwise becomes one space, so it never adds a second space.
                        if (ch == '\x15') {
                            if (i == 0 || temp2[i - 1] == ' ') {
                                j++;
                                continue;
                            }
                            else {
                                ch = ' ';
                            }
                        }

                        // On a non-Asian system with e.DocWinCharSet below 2, code 173 becomes the
                        // internal '\x6' marker and codes 145 to 148 are replaced by the quote
                        // characters shown.
                        if (!e.IsAsianSys && e.DocWinCharSet < 2) {
                            if (ch == 173) ch = '\x6'; //  -
                            else if (ch == 147) ch = '‘'; // ‘
                            else if (ch == 148) ch = '’'; // ’
                            else if (ch == 145) ch = '“'; // “
                            else if (ch == 146) ch = '”'; // ”
                        }

                        temp2[i++] = ch;
                    }
                    j++;
                }

                // PrevWord keeps the decoded word so the next call can detect adjacent spaces.
                html.CurWord = new string(temp2, 0, i);
                html.WordLen = i;
                html.PrevWord = html.CurWord;
                break;
            }
            return true;
        }

        /// <summary>
        /// Decodes entities and '\x15' markers in text with the same rules as GetHtmlWord's second
        /// pass, minus the unterminated-name cases; every "#" value below 32 becomes a space and
        /// only code 173 is remapped. Example: "a&amp;lt;b" puts '&lt;' at j3 = 1 and moves j from
        /// 1 to the ';' at 4, after which the shared increments resume at 'b', giving "a&lt;b".
        /// Always returns true.
        /// </summary>
        internal bool XlateInputValue(hc.ClsHtml html, ref string text) {
            int i, j, j2, j3;
            string s2 = text;
            i = s2.Length;
            string s;
            char ch;
            char[] tmp2 = new char[i + 1];
            j = j3 = 0;
            while (j < i) {
                if (s2[j] == '&') {
                    for (j2 = j + 1; j2 < i; j2++)
                        if (s2[j2] == ';')
                            break;
                    if (j2 < i) {
                        int j4 = 0;
                        int j5 = 0;
                        int j6;
                        char[] tmp = new char[j2 + 1];
                        for (j6 = j + 1; j6 < j2; j6++) {
                            if (s2[j6] == '\x15') {
                                // Ignore
                            }
                            else {
                                tmp[j4] = s2[j6];
                                j4++;
                            }
                            j5++;
                        }

                        s = new string(tmp, 0, j4);
                        if (OurCmp(s, "amp")) tmp2[j3] = '&';
                        else if (OurCmp(s, "lt")) tmp2[j3] = '<';
                        else if (OurCmp(s, "gt")) tmp2[j3] = '>';
                        else if (OurCmp(s, "quot")) tmp2[j3] = '"';
                        else if (OurCmp(s, "nbsp")) tmp2[j3] = '\xE';
                        else if (SpecWordToAnsi(html, s, j3, ref tmp2)) {
                            html.NewCharSet = 0;
                        }
                        else if (s.Length > 0 && s[0] == '#') {
                            e.TempString = s.Substring(1);
                            char k = (char)ToInt(e.TempString);

                            if (k < ' ') k = ' ';
                            if (k == 160) tmp2[j3] = '\xE';
                            else tmp2[j3] = k;

                            html.NewCharSet = 0;
                        } else {
                            tmp2[j3] = s2[j];
                            j++;
                            j3++;
                            continue;
                        }
                        j += j5 + 1;
                    }
                    else {
                        tmp2[j3] = s2[j];
                    }
                }
                else {
                    ch = s2[j];
                    // Markers are dropped at the start of the output or after a space, otherwise
                    // turned into a single space.
                    if (ch == '\x15') {
                        if (j3 == 0 || tmp2[j3 - 1] == ' ') {
                            j++;
                            continue;
                        }
                        ch = ' ';
                    }

                    if (!e.IsAsianSys && e.DocWinCharSet < 2 && ch == 173) ch = '\x6';

                    tmp2[j3] = ch;
                }
                j++;
                j3++;
            }
            text = new string(tmp2, 0, j3);
            return true;
        }

        /// <summary>
        /// Linear search over the first hc.TotalSpcWords entries of hc.SpcWord using an exact,
        /// case-sensitive string match; on a hit the paired hc.SpcVal value is written at
        /// CurWord[idx], and the caller advances its own index.
        /// </summary>
        internal bool SpecWordToAnsi(hc.ClsHtml html, string SpecWord, int idx, ref char[] CurWord) {
            for (int l = 0; l < hc.TotalSpcWords; l++) {
                if (hc.SpcWord[l] == SpecWord) {
                    CurWord[idx] = (char)hc.SpcVal[l];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads a tag after its '&lt;' up to the closing '&gt;', or takes CtrlWord as the tag name
        /// without reading when one is given. The first space splits the name into html.CurWord
        /// from the rest in html.CtrlArgs, with index i reused for both buffers. A tag beginning
        /// "!--" is read through to "--&gt;" and returned as an empty, non-control word. Returns
        /// false only when flushing text before an opening tag fails.
        /// </summary>
        internal bool ExtractHtmlControl(hc.ClsHtml html, string CtrlWord) {
            int i;
            char ch = '\0';
            char ch2 = '\0';
            char lastchar = '\0';
            char cType = '"';
            bool InCtrlArg = false;
            bool InComment = false;
            bool Inquote = false;
            const int cMaxLen = 300;
            int iWordLen = cMaxLen, iArgsLen = cMaxLen;
            char[] TempWord = new char[iWordLen + 1];
            char[] TempArgs = new char[iArgsLen + 1];
            bool InBase64Str = false;
            byte[] pB64 = null;
            int iB64Len = 0, iB64Max = 0;

            i = 0; html.CtrlArgs = html.CurWord = "";

            html.IsControlWord = true;
            if (CtrlWord != null && CtrlWord.Length > 0) {
                html.CurWord = CtrlWord;
                i = CtrlWord.Length;
            } else {
                // Base64 output is cleared before each scanned tag, so html.pBase64 reflects only
                // the latest tag.
                html.pBase64 = null; pB64 = null; html.Base64Len = 0;
                while (GetHtmlChar(html)) {
                    // The name and argument buffers grow separately, each to i + 100 once fewer
                    // than 20 slots remain in the one being filled.
                    if (!InCtrlArg && i + 20 > iWordLen) {
                        iWordLen = i + 100;
                        TempWord = ReAlloc(TempWord, iWordLen + 1);
                    }
                    if (InCtrlArg && i + 20 > iArgsLen) {
                        iArgsLen = i + 100;
                        TempArgs = ReAlloc(TempArgs, iArgsLen + 1);
                    }
                    lastchar = ch2; ch2 = ch; ch = html.CurChar;
                    // Inside base64 data, characters go straight into the byte buffer, skipping CR
                    // and LF, until a double quote, space or comma ends the data; that ending
                    // character is then handled normally. The buffer grows by a quarter, e.g. from
                    // 1000 to 1250 once iB64Len + 1 reaches 1000.
                    if (InBase64Str) {
                        if (ch == '"' || ch == ' ' || ch == ',')
                            InBase64Str = false;
                        else {
                            if (ch != '\r' && ch != '\n') {
                                if (iB64Len + 1 >= iB64Max) {
                                    iB64Max += iB64Max / 4; pB64 = ReAlloc(pB64, iB64Max + 10);
                                }
                                pB64[iB64Len] = (byte)ch;
                                iB64Len++;
                                continue;
                            }
                        }
                    }
                    // A '>' after "--" matters only inside a comment, where it returns an empty
                    // word with IsControlWord cleared; a '>' without "--" ends a tag outside
                    // comments.
                    if (ch == '>') {
                        bool data = ch2 == '-' && lastchar == '-';
                        if (data) {
                            if (InComment) {
                                html.CurWord = html.CtrlArgs = "";
                                html.WordLen = 0;
                                html.IsControlWord = false;
                                return true;
                            }
                        }
                        else {
                            if (!InComment)
                                break;
                        }
                    }

                    // Only double quotes toggle Inquote; it affects line-break handling but not
                    // the '>' check above.
                    if (ch == cType && !Inquote) Inquote = true;
                    else if (ch == cType && Inquote) Inquote = false;

                    // Line breaks become single spaces, and are dropped at the start of the
                    // current buffer, after a space, or inside double quotes.
                    if (ch == '\r' || ch == '\n') {
                        if (i == 0) continue;      //strip leading crlf
                        if (ch2 == ' ' || Inquote) continue;    //strip dbl space
                        ch = ' ';
                    }

                    if (ch == '\t') ch = ' ';

                    // The first space ends the tag name; later spaces stay within the arguments.
                    if (ch == ' ' && !InCtrlArg && !InComment) {
                        html.CurWord = new string(TempWord, 0, i);
                        html.WordLen = i;
                        i = 0;
                        InCtrlArg = true;
                        continue;
                    }

                    // Characters up to 26 and everything inside a comment are not stored.
                    if (!InComment && ch > 26) {
                        if (InCtrlArg) TempArgs[i] = ch;
                        else TempWord[i] = ch;
                        i++;
                    }

                    // Base64 handler:
                    // e.g. <img src='data:image/jpeg;base64,/9j/4AAQSkZJ
                    if (ch == ',' && InCtrlArg != false && !InComment && pB64 == null &&
                        !InBase64Str && i > 8) {
                        string test = ";base64,";
                        int len = test.Length;
                        string sEndData = new string(TempArgs, i - len, len);

                        if (strcmpi(sEndData, test) == 0) {
                            iB64Max = 1000;
                            pB64 = new byte[iB64Max + 10];
                            iB64Len = 0;
                            InBase64Str = true;
                        }
                    }

                    // A name beginning "!--" switches to comment mode, after which nothing is
                    // stored until "-->".
                    if (!InComment && i == 3 && TempWord[0] == '!' && TempWord[1] == '-' && TempWord[2] == '-') InComment = true;
                }

                html.pBase64 = pB64;
                html.Base64Len = iB64Len;

                // If the '>' came while reading arguments, the name was already set at the split;
                // otherwise the whole buffer is the name.
                if (InCtrlArg) html.CtrlArgs = new string(TempArgs, 0, i);
                else {
                    html.CurWord = new string(TempWord, 0, i);
                    html.WordLen = i;
                }
            }
            html.CurWord.Trim();
            html.CtrlArgs.Trim();

            // A leading '/' marks a closing tag and is removed; any other tag opens a group.
            if (html.CurWord[0] == '/') {
                html.GroupEnd = true;
                html.CurWord = html.CurWord.Substring(1);
            }
            else html.GroupBegin = true;

            // A trailing '/' on the arguments, or on the name when there are none, marks a
            // self-closing tag: both GroupBegin and GroupEnd are set and the '/' is removed, e.g.
            // "br/" gives "br".
            if (html.GroupBegin) {
                if (InCtrlArg) {
                    i = html.CtrlArgs.Length;
                    if (i > 0 && html.CtrlArgs[i - 1] == '/') {
                        html.GroupEnd = true;
                        i--;
                        html.CtrlArgs = html.CtrlArgs.Substring(0, i);
                    }
                }
                else {
                    i = html.CurWord.Length;
                    if (i > 0 && html.CurWord[i - 1] == '/') {
                        html.GroupEnd = true;
                        i--;
                        html.CurWord = html.CurWord.Substring(0, i);
                    }
                }
            }

            // Text buffered before an opening tag is sent before the new group is pushed;
            // ControlCount then counts on the new level for an opening tag or the current level
            // otherwise.
            if (html.GroupBegin) {
                if (!SendHtmlText(html)) return false;
                PushHtmlGroup(html);
            }
            html.group[html.GroupLevel].ControlCount++;
            return true;
        }

        /// <summary>
        /// Decodes one UTF-8 sequence whose lead is CurChar: a lead below 224 takes one
        /// continuation byte, below 240 two, otherwise three. Each continuation is read raw,
        /// bypassing the byte order mark check and character map, and added after a 6-bit shift
        /// before the offset for that length is subtracted. If input ends mid-sequence, the lead
        /// character is returned unchanged.
        /// </summary>
        private char ReadUTF8(hc.ClsHtml html, char CurChar) {
            uint[] offset =
            {
    0x00000000,  0x00003080,  0x000E2080,  0x03C82080,  0xFA082080,  0x82082080
      };

            char newch;
            uint i = 0;
            newch = CurChar;
            if (newch >= 192 && newch <= 255) {
                int nbytes;
                int k;

                if (newch < 224) nbytes = 1;
                else if (newch < 240) nbytes = 2;
                else nbytes = 3;

                i = newch;
                for (k = 0; k < nbytes; k++) {
                    i = i << 6;
                    if (!GetHtmlCharRaw(html)) return CurChar;
                    i += html.CurChar;
                }
                i -= offset[nbytes];
                return (char)i;
            }
            return newch;
        }

        /// <summary>
        /// Decodes UTF-8 sequences within a string using ReadUTF8's lead rules, copying other
        /// characters unchanged. A sequence cut off by the end of InStr stops the loop and is left
        /// out of OutStr. Returns true only if at least one sequence was decoded.
        /// </summary>
        private bool ConvertUTF8(hc.ClsHtml html, string InStr, out string OutStr) {
            uint[] offset =
            {
    0x00000000,  0x00003080,  0x000E2080,  0x03C82080,  0xFA082080,  0x82082080
      };

            char newch;
            uint i = 0;
            bool retval = false;

            int iLen = InStr.Length;
            char[] temp = new char[iLen + 1];
            int o = 0;

            for (int n = 0; n < iLen; n++) {
                newch = InStr[n];
                if (newch < 192 || newch > 255) {
                    temp[o] = newch; o++; continue;
                }
                int nbytes;
                int k;

                if (newch < 224) nbytes = 1;
                else if (newch < 240) nbytes = 2;
                else nbytes = 3;

                i = newch;
                // n advances with each continuation byte so the outer loop resumes after the
                // sequence.
                for (k = 0; k < nbytes; k++, n++) {
                    if (n + 1 >= iLen) break;
                    i = i << 6;
                    i += InStr[n + 1];
                }
                if (k < nbytes) break;

                i -= offset[nbytes];
                temp[o] = (char)i; o++;
                retval = true;
            }
            OutStr = new string(temp, 0, o);
            return retval;
        }

        /// <summary>
        /// At position 0, unless the input was found to be UTF-16, checks for the UTF-8 byte order
        /// mark 239 187 191; when found, IsUTF8 is set and the mark is skipped, otherwise the extra
        /// characters are pushed back. Then, when e.UseCharMap is set, characters below 256 are
        /// translated through e.DocCharMap.
        /// </summary>
        internal bool GetHtmlChar(hc.ClsHtml html) {
            bool InUnicodeTest = html.FilePos == 0;

            if (!GetHtmlCharRaw(html)) return false;

            if (InUnicodeTest) {//check for the UTF-8 byte order mark
                char ch = html.CurChar;
                if (ch == 239 && !html.IsUnicodeFile) {
                    if (!GetHtmlCharRaw(html)) return false;
                    char ch2 = html.CurChar;
                    if (!GetHtmlCharRaw(html)) return false;
                    char ch3 = html.CurChar;

                    if (ch2 == 187 && ch3 == 191) {
                        html.IsUTF8 = true;
                        if (!GetHtmlCharRaw(html)) return false;
                    }
                    else {
                        // Pushing ch3 then ch2 leaves ch2 on top of the stack, so the next reads
                        // return ch2 then ch3 while ch stays current.
                        PushHtmlChar(html);
                        html.CurChar = ch2;
                        PushHtmlChar(html);
                        html.CurChar = ch;
                    }
                }
            }
            if (e.UseCharMap && html.CurChar < 256)
                html.CurChar = e.DocCharMap[html.CurChar];
            return true;
        }

        /// <summary>
        /// Returns the pushback stack first, then html.hFile through the html.text buffer, else
        /// html.buf; FilePos counts each character returned. Returns false with eof set when the
        /// source is exhausted.
        /// </summary>
        internal bool GetHtmlCharRaw(hc.ClsHtml html) {
            bool InUnicodeTest = html.FilePos == 0;

            // Stacked characters come back last-in first-out, undoing PushHtmlChar's FilePos
            // decrement.
            if (html.StackLen > 0) {
                html.StackLen--;
                html.CurChar = html.stack[html.StackLen];
                html.FilePos++;
                return true;
            }
            html.eof = false;
            if (html.hFile != null) {
                if (html.TextIndex < html.TextLen) {
                    html.CurChar = html.text[html.TextIndex];
                    html.TextIndex++;
                    html.FilePos++;
                    return true;
                }
                byte[] bytes;
                int length, i;
                bool filled = false;

                // At position 0 two bytes are read to test for the FF FE byte order mark; if
                // absent, those bytes (fewer for a shorter file) become the first buffer fill,
                // e.g. "<h" yields TextLen 2.
                if (InUnicodeTest) {//check for FF FE byte order mark
                    bytes = new byte[2];
                    length = html.hFile.Read(bytes, 0, 2);
                    if (length < 2 || bytes[0] != 0xFF || bytes[1] != 0xFE) {
                        html.TextLen = length;
                        for (i = 0; i < html.TextLen; i++)
                            html.text[i] = (char)bytes[i];
                        filled = true;
                    }
                    else html.IsUnicodeFile = true;
                }
                // UTF-16 little-endian: each byte pair forms one character, low byte first, e.g.
                // 0x41 0x00 gives 'A'; an odd final byte of a read is dropped by the halving.
                if (!filled && html.IsUnicodeFile) {
                    bytes = new byte[html.text.Length * 2];
                    html.TextLen = html.hFile.Read(bytes, 0, html.text.Length * 2);
                    html.TextLen /= 2;
                    for (i = 0; i < html.TextLen; i++)
                        html.text[i] = (char)((bytes[2 * i + 1] << 8) + bytes[2 * i]);
                }
                else if (!filled) {
                    bytes = new byte[html.text.Length];
                    html.TextLen = html.hFile.Read(bytes, 0, html.text.Length);
                    for (i = 0; i < html.TextLen; i++)
                        html.text[i] = (char)bytes[i];
                }
                // A read of zero characters marks end of file.
                if (html.TextLen == 0) {
                    html.eof = true;
                    return false;
                }
                html.TextIndex = 0;
                html.CurChar = html.text[html.TextIndex];
                html.TextIndex++;
                html.FilePos++;
                return true;
            }
            // Buffered access to pre loaded pages
            if (html.BufLen >= 0 && html.BufIndex >= html.BufLen) {
                html.eof = true;
                return false;
            }
            html.CurChar = html.buf[html.BufIndex];
            html.BufIndex++;
            html.FilePos++;
            return true;
        }

        /// <summary>
        /// Grows the group array to GroupLevel + 50 when the next level would reach
        /// e.MaxHtmlGroups, then enters a new level that starts as a Copy of its parent with its
        /// counters and after-object flags reset. Always returns true.
        /// </summary>
        internal bool PushHtmlGroup(hc.ClsHtml html) {
            if (html.GroupLevel + 1 >= e.MaxHtmlGroups) {
                e.MaxHtmlGroups = html.GroupLevel + 50;
                html.group = ReAlloc(html.group, e.MaxHtmlGroups + 1);
            }
            html.GroupLevel++;
            if (html.GroupLevel > 0) html.group[html.GroupLevel] = html.group[html.GroupLevel - 1].Copy();
            html.group[html.GroupLevel].ControlCount = 0;
            html.group[html.GroupLevel].IgnoredLevels = 0;
            html.group[html.GroupLevel].StyPropUsed = 0;
            html.group[html.GroupLevel].StyProp2Used = 0;
            html.group[html.GroupLevel].TextAftObject = false;
            html.group[html.GroupLevel].ParaAftObject = false;
            return true;
        }

        /// <summary>
        /// Pushes CurChar onto the LIFO stack read by GetHtmlCharRaw and steps FilePos back, so a
        /// peek followed by a push leaves the position unchanged. A full stack reports through
        /// PrintError and returns its result.
        /// </summary>
        internal bool PushHtmlChar(hc.ClsHtml html) {
            if (html.StackLen >= html.stack.Length) return PrintError("Out of HTML character stack.", 1);

            html.stack[html.StackLen] = html.CurChar;
            html.StackLen++;
            html.FilePos--;
            return true;
        }
    }
}
