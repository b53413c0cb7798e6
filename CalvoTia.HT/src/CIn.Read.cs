using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using CalvoTia.TE;
using static CalvoTia.HT.hc;


namespace CalvoTia.HT
{
	internal partial class CIn: COp
	{
		//---------------------------------------------------------------------------------//
		// HtsRead : Read HTML text  from file or HtmlData
		//---------------------------------------------------------------------------------//
		public bool HtsRead(int input, string pInFile, string HtmlData, string dest)
		{
			FileStream htm_pfile = null;
			ClsHtml html = null;
			ClsHtmlGroup[] group = null;
			StrStackFont[] StackFont = null;
			tc.StrTerField TF;
			bool is_true = true;
			bool delete_tmp = false;
			bool aborted = false;
			int r;
			string infile;
			bool oldGroupbegin;
			string tmp = "";
			string tmp_file = "";
			char[] buf = null;
			int buf_size = 0;


			// Used only to give the temporary download file a per-thread name.
			int tid = Thread.CurrentThread.GetHashCode();

			if (!DrawEval())
				return false;

			// When a target frame is named, the read is handed to that window if it is not this
			// one.
			if (e.TargetFrame != "")
			{
				Htn WinPointer = GetWindowPointer(true);
				if (WinPointer != e)
					return WinPointer.HtsRead(input, pInFile, HtmlData, dest);
			}

			if (input == 0)
			{
				infile = pInFile;

				infile = infile.Trim();

				if (infile.Length == 0)
					return false;

				// Web addresses are downloaded into a temporary .HTM file, which is deleted once
				// reading ends.
				delete_tmp = e.HtsIsHttpFile(infile);
				if (delete_tmp)
				{
					if (e.ProjectDir.Length > 0)
						tmp = e.ProjectDir + "\\" + "hts_";
					else
						tmp = e.DefBasePictFile;

					tmp = tmp + "TMP" + tid.ToString() + ".HTM";
					if (!e.HtsInternetGet(infile, tmp, true))
						return false;
				}
				else
				// If current file is on the web, and required file is not a local file
				if (e.HtsIsHttpFile(e.FileName) && !e.HtsIsLocalFile(pInFile))
				// Then , the required file is relative to the current file
				{
					delete_tmp = true;
					MakeHttpPath(e.FileName, pInFile, out infile);
					if (e.ProjectDir.Length > 0)
						tmp = e.ProjectDir + "\\" + "hts_";
					else
						tmp = e.DefBasePictFile;

					tmp = tmp + "TMP" + tid.ToString() + ".HTM";
					if (!e.HtsInternetGet(infile, tmp, true))
						return false;

				}
				else
					tmp = infile;

				try
				{
					htm_pfile = new FileStream(tmp, FileMode.Open, FileAccess.Read, FileShare.Read);
				}
				catch (IOException)
				{
					// An IOException from opening the file makes the read fail quietly.
					return false;
				}
				tmp_file = tmp;
				e.FileName = infile;
			}
			else
			{
				buf = HtmlData.ToCharArray();
				buf_size = HtmlData.Length;
				// With bit 0 of HtsOpFlags clear, text input leaves the document without a file
				// name.
				if (False(True(e.HtsOpFlags & 1)))
					e.FileName = "";
			}

			tern.TerSetHtmlAutoSpacing(true);


			//
			// TE Html control struct
			//
			bool is_ro;

			is_ro = tern.TerGetReadOnly();

			int locale;
			e.HtmlPtr = html = new ClsHtml();
			html.InBody = true; // <body> outside header is None sense but possible
			html.ParaEnded = true;
			html.dest = dest;

			html.CurForm = -1; // none
			html.CurField = -1; // none
			html.IgnoreText = false;
			html.BltColor = tc.CLR_BLACK;
			html.BltSize = e.HtsFont[0].PointSize;
			html.BltFontFace = ""; // empty means native font face
			html.BltStyle = 0;
			html.CurCharSet = html.NewCharSet = e.DocWinCharSet;
			html.CharSetFound = false;
			html.PrevWord = "";

			html.PageBeginY = 0;
			int cx, cy;
			tern.TerGetPageOrientEx(0, out cx, out cy);
			html.PageHeight = cy;
			html.LeftMarg = tern.TerGetSectParam(0, 15);


			tern.GetTerFields(out TF);

			html.WinWidth = TF.TerWinRect.Width;

			locale = tern.TerGetParam(60);
			// Locales 177 and 178 switch import into right-to-left mode.
			if (locale == 177 || locale == 178)
				html.InRtlLocale = true;

			e.SaveHtml = new ClsSaveHtml();

			if (input == 0) 
				html.hFile = htm_pfile;
			else
			{
				html.buf = buf;
				html.BufLen = buf_size;
				html.hFile = null;
			}

			e.MaxHtmlGroups = 100;
			// One extra slot so indexes 0 through MaxHtmlGroups are valid.
			html.group = group = new ClsHtmlGroup[e.MaxHtmlGroups + 1];

			for (r = 0; r < e.MaxHtmlGroups + 1; r++)
				group[r] = new ClsHtmlGroup();

			// Group 0 holds the defaults that nested groups inherit and is used again to restore
			// the document after import.
			group[0].html = html;
			group[0].TextBkColor = Color.White;
			group[0].ParaBkColor = Color.White;
			group[0].DivBkColor = Color.White;
			group[0].ParaBorderColor = tc.CLR_BLACK;
			group[0].ParaBorderSpace = 20;

			group[0].EleClass = "";
			group[0].EleName = "";
			group[0].EleId = "";
			group[0].StyId = -1;
			group[0].sty = new ClsHtsStyle();
			group[0].InnerObjectLevel = -1;
			group[0].TextAftObject = false;
			group[0].ParaAftObject = false;

			SaveGroupProps(html, 0, true);

			html.StackFont = StackFont = new StrStackFont[101];
			// Only the first 100 of the 101 slots are initialised.
			for (r = 0; r < 100; r++)
				StackFont[r] = default(StrStackFont).init();
			

			html.LastStackFont = -1;

			BuildWinObject();

			// Mode 1 prepares the import; mode 2 after the loop restores the current document.
			bool imported = ImportHtmlData(1, group[html.GroupLevel], group[html.GroupLevel], null);

			while (imported)
			{		
				// Close unclosed tables because TE needs tables to be closed before document end.

				if (html.IsControlWord)
					tmp = html.CurWord;
				else
					tmp = "";
				// Captured before GetHtmlWord replaces it, so the repairs below can look at the
				// previous tag and the current one together.
				oldGroupbegin = html.GroupBegin;

				if (!GetHtmlWord(html)  )
					break;

				group = html.group;

				//////////////////// LOOP NORMALIZATION ////////////////////
				// Html4 strict allow a <table> without <tr>
				if (OurCmp(tmp, "table") && oldGroupbegin == true && // Force <tr> after <table>
					html.InTable && string.Compare(html.CurWord, "tr", true) != 0 &&
					!((!HtmlIsTextWord(html) && // Text fits in less than one cell
					!(html.IsControlWord && OurCmp(html.CurWord, "td")) && // No <td> tag
					!(html.IsControlWord && OurCmp(html.CurWord, "table") && html.GroupBegin) // nested table
					)))

				{
					// Push <tr>
					SetFakeTag(html, "tr", true);
					// Each injected tag runs through the normal control handler; after it,
					// ResetFakeTag restores the real token so the final ProcessHtmlControl at the
					// bottom of the loop still handles it.
					r = ProcessHtmlControl(html, group, StackFont);
					if (r == 1) // end of document
						break;
					if (r == 2) // must break
					{
						aborted = true;
						break;
					}
					ResetFakeTag(html);
					// Updating tmp and oldGroupbegin makes the following checks see the injected
					// tag as the previous token, so several repairs can chain within one pass.
					tmp = "tr";
					oldGroupbegin = true;

				}
				// Normalize nested tables without a closing </table> before the nested table
				// We assume that tables are quite correctly nested and we close the last opened one
				// before anything new
				if (OurCmp(tmp, "tr") && oldGroupbegin == false && html.InTable && html.IsControlWord &&
					html.GroupBegin && OurCmp(html.CurWord, "table"))
				{
					// Push </table>
					SetFakeTag(html, "table", false);
					r = ProcessHtmlControl(html, group, StackFont);
					if (r == 1) // end of document
						break;
					if (r == 2) // must break
					{
						aborted = true;
						break;
					}
					ResetFakeTag(html);
					tmp = "table";
					oldGroupbegin = false;

				}
				// Push automatically an orphan </tr>
				if (OurCmp(tmp, "tr") && oldGroupbegin == false && html.InTable &&
					(!html.IsControlWord ||
					html.IsControlWord && !OurCmp(html.CurWord, "table") && // no </tr><table>
					!OurCmp(html.CurWord, "tr") && // no </tr><tr>
					!OurCmp(html.CurWord, "td") && // no </tr><td>
					!OurCmp(html.CurWord, "th") &&
					!OurCmp(html.CurWord, "tbody") &&
					!OurCmp(html.CurWord, "thead")
					))
				{
					bool notblank = true;
					if (!html.IsControlWord)
					{
						// Leaves r equal to WordLen only when every character is a space.
						for (r = 0; r < html.WordLen; r++)
							if (html.CurWord[r] != ' ')
								break;
						if (r == html.WordLen)
							notblank = false;
					}

					if (notblank)
					{
						// Push </table>
						SetFakeTag(html, "table", false);
						r = ProcessHtmlControl(html, group, StackFont);
						if (r == 1) // end of document
							break;
						if (r == 2) // must break
						{
							aborted = true;
							break;
						}
						ResetFakeTag(html);
						tmp = "table";
						oldGroupbegin = false;
					}
				}


				// Push automatically an orphan <tr>
				if (OurCmp(tmp, "tr") && oldGroupbegin == false && html.InTable &&
					string.Compare(html.CurWord, "tr", true) != 0 &&
					(html.IsControlWord && OurCmp(html.CurWord, "td") || html.IsControlWord && OurCmp(html.CurWord, "table") && html.GroupBegin))
				{
					// Push <tr>
					SetFakeTag(html, "tr", true);
					r = ProcessHtmlControl(html, group, StackFont);
					if (r == 1) // end of document
						break;
					if (r == 2) // must break
					{
						aborted = true;
						break;
					}
					ResetFakeTag(html);
					tmp = "tr";
					oldGroupbegin = true;

				}
				// Push automatically an orphan <td>
				if (OurCmp(tmp, "tr") && oldGroupbegin == true && html.InTable &&
					string.Compare(html.CurWord, "td", true) != 0 &&
					string.Compare(html.CurWord, "th", true) != 0 &&
					!((!HtmlIsTextWord(html) && // Text fits in less than one cell
					!(html.IsControlWord && OurCmp(html.CurWord, "tr")) && // No <tr> tag
					!(html.IsControlWord && OurCmp(html.CurWord, "table") && html.GroupBegin) // nested table
					))
					)
				{
					// Push <td>
					SetFakeTag(html, "td", true);
					r = ProcessHtmlControl(html, group, StackFont);
					if (r == 1) // end of document
						break;
					if (r == 2) // must break
					{
						aborted = true;
						break;
					}
					ResetFakeTag(html);
					tmp = "td";
					oldGroupbegin = true;

				}
				// A cell closed and followed directly by a new <tr> means the current row was
				// never closed, so a </tr> is inserted.
				if ((OurCmp(tmp, "td") || OurCmp(tmp, "th")) && oldGroupbegin == false && html.InTable && html.IsControlWord &&
					html.GroupBegin && OurCmp(html.CurWord, "tr"))
				{
					// Push </tr>
					SetFakeTag(html, "tr", false);
					r = ProcessHtmlControl(html, group, StackFont);
					if (r == 1) // end of document
						break;
					if (r == 2) // must break
					{
						aborted = true;
						break;
					}
					ResetFakeTag(html);
					tmp = "tr";
					oldGroupbegin = false;

				}
				//////////////////////////////////////////////////////////////

				r = ProcessHtmlControl(html, group, StackFont);
				if (r == 1) // end of document
					break;
				if (r == 2) // must break
				{
					aborted = true;
					break;
				}
			}

			// The partial result is kept; the user is only told reading stopped, and position
			// details are logged.
			if (aborted)
			{
				ShowMessage("Read aborted", null, MessageBoxButtons.OK);
				OurPrintf("pos: ", html.FilePos, "control: ", html.IsControlWord, "beg group:", html.GroupBegin, "end group: ", html.GroupEnd,
				" word: ", html.CurWord, " word len", html.WordLen);
			}

			// Text remainder
			//

			SendHtmlText(html);

			// Close derelict table
			while (html.InTable)
				TerminateTable(html);


			// Restore current document
			ImportHtmlData(2, group[0], group[0], null);


			// Close Html file
			//

			if (htm_pfile != null)
				htm_pfile.Close();

			// Delete temporary file
			//

			if (delete_tmp)
				File.Delete(tmp_file);

			// Deallocate struct
			//

			StackFont = null;
			group = null;
			html = null;
			e.HtmlPtr = null;

			return is_true;


		}

		////////////////////////////////////////////////////////////////////
		internal bool SetFakeTag(ClsHtml html, string FakeTag, bool FakeTagBegin)
		{
			// Only one token can be saved, so each SetFakeTag must be matched by ResetFakeTag
			// before the next one.
			e.SaveHtml.CurWord = html.CurWord;
			e.SaveHtml.CtrlArgs = html.CtrlArgs;
			e.SaveHtml.GroupBegin = html.GroupBegin;
			e.SaveHtml.GroupEnd = html.GroupEnd;
			e.SaveHtml.IsControlWord = html.IsControlWord;

			html.CurWord = FakeTag;
			html.IsControlWord = true;
			html.CtrlArgs = "";
			html.GroupBegin = FakeTagBegin;
			html.GroupEnd = !FakeTagBegin;
			html.IsFakeTag = true;

			return true;
		}
		////////////////////////////////////////////////////////////////////
		internal bool ResetFakeTag(ClsHtml html)
		{

			html.CurWord = e.SaveHtml.CurWord;
			html.CtrlArgs = e.SaveHtml.CtrlArgs;
			html.GroupBegin = e.SaveHtml.GroupBegin;
			html.GroupEnd = e.SaveHtml.GroupEnd;
			html.IsControlWord = e.SaveHtml.IsControlWord;
			html.IsFakeTag = false;

			return true;
		}

	}
}
