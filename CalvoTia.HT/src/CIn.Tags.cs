/*
 * Turns one parsed HTML token into editor content. ProcessHtmlControl receives the parser state
 * (html) and its array of per-nesting-level property groups, and acts on html.CurWord. A tag is
 * dispatched by name: it updates group properties such as indents, alignment, colors, fonts, list
 * and table state, and calls the tern editor API to create frames, tables, list definitions,
 * rules, image maps and form fields. Text inside script or style elements is routed to the script
 * and style builders. Other text is collected in html.OutBuf and flushed through SendHtmlText.
 * Many tags lower html.GroupLevel themselves, both empty tags that have no closing tag and end
 * tags, so the parser's level stays matched to the open elements. The method returns 0 to
 * continue, 1 when text or a marker could not be sent, and 2 when ImportHtmlData fails.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.CompilerServices;

#region class xchg
namespace CalvoTia.HT
{
	internal partial class CIn : COp
	{
		#region ProcessHtmlControl

		/// <summary>
		/// The token is handled in one of four ways. html.IsControlWord selects tag handling.
		/// Otherwise, bit 4 of html.flags sends the word to BuildScript and bit 8 sends it to
		/// BuildStyleBuf. Any other non-empty word that isn't ignored is appended to OutBuf. group
		/// is indexed by html.GroupLevel; each tag handler works on group[g_level] and re-reads
		/// g_level after it lowers the level.
		/// </summary>
		internal int ProcessHtmlControl( hc.ClsHtml html, hc.ClsHtmlGroup[] group, hc.StrStackFont[] StackFont )
		{
			int ii, g_level, org_level;
			// DivHsp receives the fourth output of ExtractHtmlIndent at each call that passes it;
			// in the li handler the first-indent output lands here instead.
			int DivHsp = 0;
			int id;
			int cc_len, frame_id;
			int li_ix, li_ref, li_cnt;
			// Used by the link handler as an "apply this stylesheet" switch: it starts true and is
			// cleared for media="print".
			bool UsedAsSquare = false;
			// Passed by reference to each SizeToTwips call; nothing in this method reads it
			// afterwards.
			bool isClippedY = false;
			bool InPara;
			// g_level is the working level and is re-read from html.GroupLevel after a handler
			// lowers it. org_level keeps the level on entry so the check after the tag dispatch
			// can restore it.
			g_level = org_level = html.GroupLevel;
			// The div level that owned this group on entry. After an end tag it is compared with
			// the DivGroup of the level that was reached, so an end tag cannot climb out of the
			// enclosing div.
			int div_level = group[g_level].DivGroup;

			string ssTmp2;
			string ssStyle;

			bool bln, bln2;

		#region control words
			// Tag handling. It runs for both begin and end tags, and html.GroupBegin and
			// html.GroupEnd tell them apart.
			if( html.IsControlWord )
			{
				// Buffered text is flushed before any tag except p, br, ssprebr and div, and only
				// inside body or head. The text is sent with the group properties in force before
				// this tag changes them. The four excluded tags end the paragraph themselves, so
				// they handle pending text in their own branches.
				if( string.Compare( html.CurWord, "p", true ) != 0
				&& string.Compare( html.CurWord, "br", true )  != 0
				&& string.Compare( html.CurWord, "ssprebr", true ) != 0
				&& string.Compare( html.CurWord, "div", true ) != 0
				&& ( html.InBody == true || html.InHead == true ) )
				{
					if ( SendHtmlText( html ) == false ) return 1;
				}

				bln = true;
				// Records which tag opened this level. The group keeps the name for as long as the
				// level is open.
				if( html.GroupBegin == true ) group[g_level].ControlWord = html.CurWord;

				#region no-text wordgroup

				// For table, div and hr below the outermost level, two flags on the outer group
				// are checked: ParaAftObject (set at </p>) and TextAftObject. On a begin tag, if a
				// paragraph ended after an object and no text followed, the line is terminated and
				// both flags are cleared. ParaEnded is forced false first so TerminatePrevLine
				// emits a break. On an end tag both flags are simply cleared.
				if( ( IsWordInList( "table,div,hr", html.CurWord ) == true ) && g_level > 0 )
				{
					int gg;

					// The outer group is searched from the parent level, which is why the
					// condition above requires g_level > 0.
					gg = GetOuterGroup( html, g_level-1 );
					if( html.GroupBegin == true )
					{
						if( group[gg].ParaAftObject == true && group[gg].TextAftObject == false )
						{
							html.ParaEnded = false;
							if( TerminatePrevLine( html, false ) == false ) return 1;
							bln = false;
							group[gg].TextAftObject = bln;
							group[gg].ParaAftObject = bln;
						}
					}
					else
					{
						bln = false;
						group[gg].ParaAftObject = bln;
						group[gg].TextAftObject = bln;
					}
				}
				#endregion no-text wordgroup

				#region begin/end blocks

				// Begin tags pick up their stylesheet and inline-style properties here. List
				// containers and li are left out because they call SetStyleInfo themselves, after
				// TerminatePrevLine2 has closed the previous line with the old properties.
				if( html.GroupBegin == true )
				{
					string ssTmp;

					ssTmp = "ol,ul,li,menu,dl,dir";
					if( IsWordInList( ssTmp, html.CurWord ) == false )
						SetStyleInfo( html, g_level );
				}
				#endregion begin/end blocks

				#region <head>
				// Entering head sets InHead and clears InBody, and </head> does the reverse. Any
				// text buffered before either tag is discarded rather than sent.
				if( OurCmp( html.CurWord, "head" ) == true )
				{
					html.InBody = html.GroupEnd;
					html.InHead = html.GroupBegin;
					html.OutBuf = "";
					html.OutBufLen = 0;
				}
				#endregion <head>

				#region <title>
				else if( OurCmp( html.CurWord, "title" ) == true )
				{
					// Title is honoured only inside head. OutBuf is cleared at <title> so it
					// collects only the title text. At </title> that text becomes e.DocTitle, and
					// FireFileTitle is raised only when this instance is the top-level one
					// (e.TopHtn == e). After </title>, InBody becomes true and InTitle false.
					if( html.InHead == true )
					{
						if( html.GroupEnd == true )
						{
							if( e.TopHtn == e ) e.FireFileTitle( html.OutBuf );
							e.DocTitle = html.OutBuf;
							// The title level is lowered here on the end tag. The head branch
							// above does not lower the level.
							if( html.GroupLevel > 0 ) html.GroupLevel--;
						}
						html.OutBuf = "";
						html.OutBufLen = 0;
						html.InTitle = html.GroupBegin;
						if( html.GroupEnd == true ) html.InTitle = false;
						html.InBody = html.GroupEnd;
						
					}
				}
				#endregion <title>

				#region <base>
				else if( OurCmp( html.CurWord, "base" ) == true && html.GroupBegin == true )
				{
					// The HREF is reported through FireDocBase and stored with TerSetRtfDocInfo. A
					// base tag without HREF only lowers the level.
					bln = ExtractHtmlAttrib( html.CtrlArgs, "HREF", out e.TempString );
					if( bln == true )
					{
						e.FireDocBase(e.TempString);
						tern.TerSetRtfDocInfo( 9, e.TempString );
					}
					// Tags such as base, basefont, meta, br, hr, img and input have no closing
					// tag, so their begin tag lowers the level it just opened.
					if( html.GroupLevel > 0 ) html.GroupLevel--;
				}
				#endregion

				#region <basefont>
				else if( OurCmp( html.CurWord, "basefont" ) == true && html.GroupBegin == true )
				{
					// BaseFontSize is the base for relative font sizes. With a base of 3, <font
					// size="+2"> later gives FontSize 5.
					ExtractHtmlAttrib( html.CtrlArgs, "size", out e.TempString );
					e.BaseFontSize = ToInt( e.TempString );
					if( html.GroupLevel > 0 ) html.GroupLevel--;
				}
				#endregion

				#region <?xml>
				else if( OurCmp( html.CurWord, "?xml" ) == true && html.GroupBegin == true )
				{
					// The XML encoding is rewritten as "charset=..." so that SetCharSet parses it
					// like meta content. Both NewCharSet and CurCharSet take the result, so the
					// plain-text branch sees no charset change at its next word.
					if( ExtractHtmlAttrib( html.CtrlArgs, "encoding", out e.TempString ) == true )
					{
						ssTmp2 = "charset=" + e.TempString;
						SetCharSet( html, ssTmp2 );
						html.NewCharSet = html.CurCharSet = e.DocWinCharSet ;
					}
				}
				#endregion <?xml>

				#region <meta>
				else if( OurCmp( html.CurWord, "meta" ) == true && html.GroupBegin == true )
				{
					// An http-equiv meta is saved as tag type 3 with subtype 1, and a name meta
					// with subtype 2. id stays -1 when neither attribute is present. The content
					// is stored in data2 of that entry and also passed to SetCharSet, the same
					// routine used for the XML encoding.
					id = -1;
					if( ExtractHtmlAttrib( html.CtrlArgs, "http-equiv", out e.TempString ) == true )
					{
						id = SaveTag( 3, 1, e.TempString );
					}
					else if( ExtractHtmlAttrib( html.CtrlArgs, "name", out e.TempString ) == true )
					{
						id = SaveTag( 3, 2, e.TempString );
					}

					if ( id >= 0 )
					{
						if( ExtractHtmlAttrib( html.CtrlArgs, "content", out e.TempString ) == true )
						{
							e.TagTbl[id].data2 = e.TempString;
							SetCharSet( html, e.TagTbl[id].data2 );
							html.NewCharSet = html.CurCharSet = e.DocWinCharSet ;
						}
					}
					// The UserTagId and UserTagData pair is read whether or not http-equiv or name
					// was present. Both must be present for HtsSetUserTag to be called.
					if( ExtractHtmlAttrib( html.CtrlArgs, "UserTagId", out e.TempString ) == true )
					{
						id = ToInt( e.TempString );
						if( ExtractHtmlAttrib( html.CtrlArgs, "UserTagData", out e.TempString ) == true )
						{
							 e.HtsSetUserTag( id, e.TempString );
						}
					}
				}
				#endregion <meta>

				#region <body>
				else if( OurCmp( html.CurWord, "body" ) == true )
				{
					// A body tag met while already in body (a second <body> or </body>) closes the
					// open paragraph. A paragraph char is appended when the paragraph hasn't ended
					// or a frame is open at this level, and the buffer is flushed. If the last
					// text went into a frame (LastFID > 0), the level's ParaFID is cleared and
					// another paragraph marker is sent.
					if( html.InBody == true )
					{
						if( html.ParaEnded == false || group[g_level].ParaFID > 0 )
						{
							// insert closing para-char
							html.OutBuf += e.ParaChar;
							html.OutBufLen ++;
						}
						if( SendHtmlText( html ) == false ) return 1;
						if( html.LastFID > 0 )
						{
							group[g_level].ParaFID = 0;
							if( SendMarker( html, e.ParaChar, true ) == false ) return 1;
						}
					}
					
					if( html.GroupBegin == true )
					{

						// The background image is reported through FireBkPict and inserted as a
						// picture. Only a positive picture id becomes the page background and is
						// remembered in BkndPictFile.
						if( ExtractHtmlAttrib( html.CtrlArgs, "BACKGROUND", out e.TempString ) == true )
						{
							e.FireBkPict();
							id = InsertHtmlPict( e.TempString, 0 );
							if( id > 0 )
							{
								tern.TerSetBkPictId( id, 2, false );
								e.BkndPictFile = e.TempString;
							}
						}

						// A bgcolor attribute takes precedence over a stylesheet background. The
						// page color is set whenever BkColorSet is true, which includes a value
						// set by an earlier body tag.
						if( ExtractHtmlAttrib( html.CtrlArgs, "bgcolor", out e.TempString ) == true )
						{
							e.NewWinBkColor = ExtractColor( e.TempString );
							e.BkColorSet = true;
						}
						else if( ( group[g_level].StyPropUsed & (int)ePROP.BKGD ) > 0 )
						{
							e.NewWinBkColor = group[g_level].StyBkColor;
							e.BkColorSet = true;
						}

						if( e.BkColorSet == true )
							tern.TerSetPageBkColor( e.NewWinBkColor );

						// The text attribute, or else a stylesheet color, sets the document text
						// color. e.TextColorSet records that one was given.
						if( ExtractHtmlAttrib( html.CtrlArgs, "text", out e.TempString ) == true )
						{
							e.CurTextColor = ExtractColor( e.TempString );
							e.TextColorSet = true;
						}
						else if( ( group[g_level].StyPropUsed & (int)ePROP.COLOR ) > 0 )
						{
							e.CurTextColor = group[g_level].StyColor;
							e.TextColorSet = true;
						}

						// After the body's font properties are read, they are copied to every
						// level below body. Code that falls back to an outer group, such as tables
						// taking group[0].FontFace, then gets the body font.
						ReadFontStyles( html );
						for( ii=0; ii<g_level; ii++ )
						{
							html.group[ii].FontFace = html.group[g_level].FontFace;
							html.group[ii].FontSize = html.group[g_level].FontSize;
							html.group[ii].PointSize = html.group[g_level].PointSize;
							html.group[ii].style = html.group[g_level].style;
							html.group[ii].TextColor = html.group[g_level].TextColor;
							html.group[ii].TextBkColor = html.group[g_level].TextBkColor;
							html.group[ii].expand = html.group[g_level].expand;
						}

						// Searches for a stylesheet rule on the bare p element, with no class and
						// no id. When one exists, CurWord is briefly set to "p" with empty
						// arguments so SetStyleInfo applies that rule to the body level, and then
						// "body" is restored. Text placed directly in body therefore gets p
						// styling.
						for( ii=0; ii<e.TotalStyles; ii++ )
						{
							if( e.HtsStyle[ii].EleClass.Length > 0 || e.HtsStyle[ii].EleId.Length > 0) continue;
							if( strcmpi( e.HtsStyle[ii].element, "p" ) == 0 ) break;
						}
						if( ii < e.TotalStyles )
						{
							html.CurWord = "p";
							html.CtrlArgs = "";
							SetStyleInfo( html, g_level );
							html.CurWord = "body";
						}

						// From here on, text goes into the body and starts a fresh paragraph.
						html.InBody     = true;
						html.ParaEnded  = true;
					}
					if( html.GroupEnd == true )
					{
						if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
				}
				#endregion <body>

				#region <script>
				else if( OurCmp( html.CurWord, "script" ) == true )
				{
					// e.UsfList records that the document contained a script. Bit 4 routes the
					// following words to BuildScript at the bottom of this method. IgnoreScript is
					// cleared only for a LANGUAGE of JavaScript or JScript, so a script without
					// LANGUAGE is ignored and ScriptLang is set to 0.
					e.UsfList |= (int)eST.SCRIPT;
					if( html.GroupBegin == true )
					{
						html.flags |= 4;
						html.IgnoreText   = true;
						html.IgnoreScript = true;
						if( ExtractHtmlAttrib( html.CtrlArgs, "LANGUAGE", out ssTmp2 ) == true )
						{
							if( OurCmp( ssTmp2, "JavaScript" ) == true || OurCmp( ssTmp2, "JScript" ) == true )
								html.IgnoreScript = false;
						}
						if( html.IgnoreScript == true ) e.ScriptLang = 0;
					}
					else
					{
						// On </script> the collected script is loaded, the routing bit is cleared,
						// the level is lowered and text is accepted again.
						LoadScript();

						hc.ResetUintFlag( ref html.flags, 4 );
						if( html.GroupLevel > 0 ) html.GroupLevel--;
						html.IgnoreText = false;
					}
				}

				#endregion <script>

				#region <style>
				else if( OurCmp( html.CurWord, "style" ) == true )
				{
					// Bit 8 routes the following words to BuildStyleBuf. At </style>, LoadStyle
					// parses what was collected and normal text handling resumes.
					if( html.GroupBegin == true )
					{
						html.flags     |= 8;
						html.IgnoreText = true;
					}
					else
					{
						LoadStyle( html );

						hc.ResetUintFlag( ref html.flags, 8 );
						if( html.GroupLevel > 0 ) html.GroupLevel--;
						html.IgnoreText = false;
					}
				}
				#endregion <style>

				#region <link>
				else if( OurCmp( html.CurWord, "link" ) == true )
				{
					if( html.GroupBegin == true )
					{
						// A stylesheet link is applied only when rel is stylesheet, href is
						// present and media isn't print. LocatePicture resolves href to a local
						// file, and rm reports that the file must be deleted after reading.
						// Newlines, carriage returns and tabs become spaces. The text is placed in
						// e.pStyleBuf and parsed by LoadStyle, the same path as an inline style
						// element.
						UsedAsSquare = true;
						if( ExtractHtmlAttrib( html.CtrlArgs, "media", out ssTmp2 ) == true )
						{
							if( strcmpi( ssTmp2, "print" ) == 0 ) UsedAsSquare = false;
						}
						if( UsedAsSquare == true )
						{
							if( ExtractHtmlAttrib( html.CtrlArgs, "rel", out ssTmp2 ) == true )
								if( strcmpi( ssTmp2, "stylesheet" ) == 0 )
								if( ExtractHtmlAttrib( html.CtrlArgs, "href", out ssTmp2 ) == true )
								{
									cc_len = 0;
									char[] c_cc = null;
									bool rm;
									rm = false;
									if( LocatePicture( ref ssTmp2, out rm ) == true )
										c_cc = tern.TerFileToMem( ssTmp2, out cc_len );
									if( rm == true ) System.IO.File.Delete( ssTmp2 );
									// c_cc stays null when the file couldn't be located or read,
									// and then the stylesheet is skipped.
									if( c_cc != null )
									{
										for( ii=0; ii < cc_len; ii ++ )
											if( c_cc[ii] == '\n' || c_cc[ii] == '\r' || c_cc[ii] == '\t' ) c_cc[ii] = ' ';
										e.pStyleBuf = new string( c_cc, 0, cc_len );
										LoadStyle( html );
									}
								}
						}
						if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
				}
				#endregion <link>

				#region misc
				else
				{
					// Every tag from here on is dropped outside body and head. A begin tag lowers
					// the level it opened and the method returns 0 without further work.
					if( html.InBody == false && html.InHead == false )
					{
						if( html.GroupBegin == true && html.GroupLevel > 0 ) html.GroupLevel--;
						return 0;
					}

					#region <p>,<div>
					// p and div share one handler. p paragraphs work on the parent level, while a
					// div keeps its own level and may become a frame, a table or a div block.
					if( OurCmp( html.CurWord, "p" ) == true || OurCmp( html.CurWord, "div" ) == true )
					{
						if( html.GroupBegin == true )
						{
							#region < begin >

							// para_break records that a paragraph marker was sent here, so a
							// floating div that becomes a frame can take it back. AlignSet and
							// BkcolSet record explicit alignment and background. v_height is the
							// div height passed to TerNewDivId2.
							bool para_break = false;
							bool AlignSet   = false;
							bool BkcolSet   = false;
							int v_height    = 0;
							int i_align     = 0;
							int i_top=0, i_bot=0, i_left=0, i_right=0;

							// InPara is set when the style has overflow:hidden. The div height is
							// then passed to TerNewDivId2 as a negative number.
							InPara = false;
							bln = true;
							// A paragraph marker is sent only if the previous paragraph is still
							// open and the text isn't preformatted. Before it, a trailing line
							// break is removed so no empty line is left. DivEnding tells the
							// marker code that a div caused the break.
							if( html.ParaEnded == false && group[g_level].InPreFormat == false )
								bln = false;

							if( bln == false )
							{
								if( html.LineBreak == true ) DelLastBreak( html, (char)eKey.LINE );
								if( OurCmp( html.CurWord, "div" ) == true ) html.DivEnding = true;
								if( SendMarker( html, e.ParaChar, true ) == false ) return 1;
								para_break = true;
							}
							// <p> does not keep its own level. The level just opened is lowered
							// and the parent's properties are saved with SaveGroupProps(...,
							// true), which is paired with the SaveGroupProps(..., false) call at
							// </p>.
							if( strcmpi( html.CurWord, "p" ) == 0 )
							{
								if( g_level > 0 )
								{
									html.GroupLevel--;
									SaveGroupProps( html, html.GroupLevel, true );
								}
							}
							// Paragraph properties at the working level are reset before styles
							// are applied. Indents are cleared unless the level is in a list or
							// blockquote. Borders, shading and direction are cleared, and the
							// hidden flag is cleared unless the level is in a hidden table row.
							// Spacing becomes zero, flow left, background white and group
							// style-property bits zero.
							g_level = html.GroupLevel;
							if( group[g_level].ListType == (int)eLIST.NONE &&
								False( GetFlagMisc( group[g_level].AuxFlags )&(int)eMISC.BLOCKQUOTE ) )
							{
								group[g_level].LeftIndent = group[g_level].RightIndent = group[g_level].FirstIndent = 0;
							}
							group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.BORDERS|PF.SHADING) );
							group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.DIRMASK) );
							if( False( group[g_level].HiddenTblRow ) )
								hc.ResetUintFlag( ref group[g_level].style, (int)MYF.HIDDEN );
							group[g_level].SpaceBefore  = 0;
							group[g_level].SpaceAfter   = 0;
							group[g_level].SpaceBetween = 0;
							group[g_level].ParaFlow = (int)eCDIR.LEFT;
							group[g_level].ParaBkColor = CalvoTia.TE.tc.CLR_WHITE;
							group[g_level].GrpStyPropUsed = 0;
							// A div becomes the DivGroup of its own level. Its frame picture,
							// table conversion and inline state start cleared.
							if( strcmpi( html.CurWord, "div" ) == 0 )
							{
								group[g_level].PictId = 0;
								group[g_level].DivToTable = false;
								group[g_level].DivGroup = g_level;
								group[g_level].InlineDiv = false;
							}
							// Stylesheet alignment is kept in i_align, so it can be applied again
							// after a table cell's alignment replaces the paragraph flags below.
							SetStyleInfo( html, g_level );

							if( ( group[g_level].StyPropUsed & (int)ePROP.ALIGN ) > 0 )
								 i_align = group[g_level].ParaFlags & (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY);
							// The address-continuation bit is cleared once a real paragraph break
							// was sent.
							if( para_break == true && ( group[g_level].AuxFlags & (int)eMISC.ADR_CONT ) > 0 )
							{
								group[g_level].AuxFlags = hc.ResetUintFlag( ref group[g_level].AuxFlags, (int)eMISC.ADR_CONT );
							}

							// clear to-table alignment if any
							if( html.InTable == true )
							{
								hc.ClsHtmlTable tbl;
								// Inside a table, the whole ParaFlags word is replaced by the
								// current cell's alignment, not only its alignment bits.
								tbl = GetTablePtr( html );
								if( tbl != null )
								{
									group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY) );
									group[g_level].ParaFlags = tbl.cell.CellAlign;
								}
							}

							// Alignment precedence is the ALIGN attribute, then the stylesheet
							// alignment saved in i_align, then alignment from the text direction
							// when ParaFlow is nonzero: RTL gives PF.RIGHT, otherwise PF.LEFT. A
							// text-align in the style attribute, read further on, can still
							// replace any of these. For example, <div dir="rtl"> with no align
							// ends up right-aligned.
							if( ExtractHtmlAttrib( html.CtrlArgs, "ALIGN", out e.TempString ) == true )
							{
								group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY) );
								if( OurCmp( e.TempString, "right" ) == true ) group[g_level].ParaFlags |= (int)PF.RIGHT;
								else if( OurCmp( e.TempString, "center" ) == true ) group[g_level].ParaFlags |= (int)PF.CENTER;
								else if( OurCmp( e.TempString, "middle" ) == true ) group[g_level].ParaFlags |= (int)PF.CENTER;
								else if( OurCmp( e.TempString, "justify" ) == true ) group[g_level].ParaFlags |= (int)PF.JUSTIFY;
								else group[g_level].ParaFlags |= (int)PF.LEFT;
								AlignSet = true;
							}
							else if ( i_align > 0 )
							{
								group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY) );
								group[g_level].ParaFlags |= i_align;
                                AlignSet = true;
							}
							// The dir attribute, or else a direction from the stylesheet, sets the
							// paragraph flow. A div also keeps that flow in DivRtl.
							if ( ExtractHtmlAttrib( html.CtrlArgs, "dir", out e.TempString ) == true )
							{
								if ( strcmpi( e.TempString, "rtl" ) == 0 )
									group[g_level].ParaFlow = (int)eCDIR.RTL ;
								else if ( strcmpi( e.TempString, "ltr" ) == 0 )
									group[g_level].ParaFlow = (int)eCDIR.LEFT ;
								if ( strcmpi( html.CurWord, "div" ) == 0 )
									group[g_level].DivRtl = group[g_level].ParaFlow;
							}
							else if ( group[g_level].sty.flow != 0 )
							{
								group[g_level].ParaFlow = group[g_level].sty.flow;
								if ( strcmpi( html.CurWord, "div" ) == 0 )
									group[g_level].DivRtl = group[g_level].ParaFlow;
							}
							if( AlignSet == false && group[g_level].ParaFlow != 0 )
							{
								group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY) );
								if( group[g_level].ParaFlow == (int)eCDIR.RTL )
									group[g_level].ParaFlags |= (int)PF.RIGHT;
								else
								group[g_level].ParaFlags |= (int)PF.LEFT;
							}
							// A stylesheet background fills both the div and the paragraph
							// background, and the text background is reset to white.
							if( ( group[g_level].StyPropUsed & (int)ePROP.BKGD ) > 0 )
							{
								group[g_level].DivBkColor  =
								group[g_level].ParaBkColor = group[g_level].StyBkColor;
								group[g_level].TextBkColor = hc.CLR_WHITE;
							}

							// Everything from here to the font styles reads the inline style
							// attribute. The div frame and div block processing inside this branch
							// run only when the tag carries a style attribute.
							if( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
							{
								bool tmp_ffloat;
								bool abs_pos;
								bool rel_pos;

								tmp_ffloat = false;
								abs_pos = false;
								rel_pos = false;

								// ExtractHtmlIndent fills the left, right and first-line indents
								// from the style. When a first-line indent results and a line
								// break is pending, LineBreakToPara is called.
								ExtractHtmlIndent( html, ssStyle, ref group[g_level].LeftIndent, ref group[g_level].RightIndent, ref group[g_level].FirstIndent, ref DivHsp );
								if( group[g_level].FirstIndent != 0 &&  html.LineBreak )
									LineBreakToPara( html );

								if ( ExtractSpanStyleAttrib( ssStyle, "text-align", out e.TempString ) == true )
								{
									hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY) );
									if( OurCmp( e.TempString, "right" ) == true ) group[g_level].ParaFlags |= (int)PF.RIGHT;
									else if( OurCmp( e.TempString, "center" ) == true ) group[g_level].ParaFlags |= (int)PF.CENTER;
									else if( OurCmp( e.TempString, "justify" ) == true ) group[g_level].ParaFlags |= (int)PF.JUSTIFY;
									else group[g_level].ParaFlags |= (int)PF.LEFT;
								}
								// A negative result from SizeToTwips is taken as a percentage of
								// 240 twips. For example, -150 gives MulDiv(240, 150, 100) = 360
								// twips.
								if ( ExtractSpanStyleAttrib( ssStyle, "line-height", out e.TempString ) == true )
								{
									group[g_level].SpaceBetween = SizeToTwips( e.TempString, true, true,  ref isClippedY );
									if( group[g_level].SpaceBetween < 0 )
									{
										int per;
										per = -group[g_level].SpaceBetween;
										group[g_level].SpaceBetween = MulDiv( 240, per, 100 ); // 100% of 12pt
									}
								}
								// The background shorthand is checked first and is skipped when it
								// mentions transparent or url. background-color is consulted only
								// when the shorthand is absent.
								if ( ExtractSpanStyleAttrib( ssStyle, "background", out e.TempString ) == true )
								{
									if ( e.TempString.IndexOf( "transparent" ) < 0 && e.TempString.IndexOf( "url" ) < 0 )
									{
										BkcolSet = true;
										group[g_level].ParaBkColor = ExtractColor( e.TempString );
									}
								}
								else if( ExtractSpanStyleAttrib( ssStyle, "background-color", out e.TempString ) == true )
								{
									if ( strcmpi( e.TempString, "transparent" ) != 0 && e.TempString.IndexOf( "url" ) < 0 )
									{
										 BkcolSet = true;
										 group[g_level].ParaBkColor = ExtractColor( e.TempString );
									}
								}
								if ( BkcolSet == true && strcmpi( html.CurWord, "div" ) == 0 )
									group[g_level].DivBkColor = group[g_level].ParaBkColor;

								// Paddings are converted to twips. They are used only if this div
								// becomes a frame, where they become the frame's inner margins.
								if ( ExtractSpanStyleAttrib( ssStyle, "padding-top", out e.TempString ) == true )
								{
									i_top  = SizeToTwips( e.TempString, true, true,  ref isClippedY );
								}
								if ( ExtractSpanStyleAttrib( ssStyle, "padding-bottom", out e.TempString ) == true )
								{
									i_bot  = SizeToTwips( e.TempString, true, true,  ref isClippedY );
								}
								if ( ExtractSpanStyleAttrib( ssStyle, "padding-left", out e.TempString ) == true )
								{
									i_left  = SizeToTwips( e.TempString, true, true,  ref isClippedY );
								}
								if ( ExtractSpanStyleAttrib( ssStyle, "padding-right", out e.TempString ) == true )
								{
									i_right  = SizeToTwips( e.TempString, true, true,  ref isClippedY );
								}
								// visibility:hidden and display:none both mark the group hidden.
								// display:inline marks the div inline, so its end tag emits no
								// paragraph marker.
								if ( ExtractSpanStyleAttrib( ssStyle, "visibility", out e.TempString ) == true )
								{
									if( OurCmp( e.TempString, "hidden" ) == true ) 
										group[g_level].style |= (int)MYF.HIDDEN;
								}
								if ( ExtractSpanStyleAttrib( ssStyle, "display", out e.TempString ) == true )
								{
									if( OurCmp( e.TempString, "none" ) == true )
										group[g_level].style |= (int)MYF.HIDDEN;
									else if( OurCmp( e.TempString, "inline" ) == true )
										group[g_level].InlineDiv = true;
								}
								// Because of short-circuit evaluation, page-break-before is tried
								// first and page-break-after only when it is absent. "always" is
								// compared against whichever one was found. Only then is a
								// form-feed marker sent, and a failed send returns 1.
								if ( ( ExtractSpanStyleAttrib( ssStyle, "page-break-before", out e.TempString ) == true ||
									   ( ExtractSpanStyleAttrib( ssStyle, "page-break-after", out e.TempString ) == true ) ) &&
									 string.Compare( e.TempString, "always", true ) == 0 &&
									 SendMarker( html, (char)eKey.FF, true ) == false )
										return 1;
								// For p, the height becomes the paragraph height. For a div, it
								// becomes v_height for the div block.
								if ( ExtractSpanStyleAttrib( ssStyle, "height", out e.TempString ) == true )
								{
									if( OurCmp( html.CurWord, "p" ) == true )
										group[g_level].ParaHeight = SizeToTwips( e.TempString, true, true,  ref isClippedY );
									else
									v_height = SizeToTwips( e.TempString, true, true,  ref isClippedY );
								}
								if ( ExtractSpanStyleAttrib( ssStyle, "overflow", out e.TempString ) == true )
								{
									if( OurCmp( e.TempString, "hidden" ) == true ) InPara = true;
								}
								// float, position and clear decide whether a div becomes a frame.
								// A clear value other than none counts as relative positioning
								// unless the position is absolute. The ABSMODE flag cancels float
								// and position, but clear is read after that reset and can still
								// set relative positioning.
								if ( ExtractSpanStyleAttrib( ssStyle, "float", out e.TempString ) == true )
									tmp_ffloat = true;
								if ( ExtractSpanStyleAttrib( ssStyle, "position", out e.TempString ) == true )
								{
									abs_pos = OurCmp( e.TempString, "absolute" );
									rel_pos = OurCmp( e.TempString, "relative" );
								}
								if ( True( e.HtsFlags2 & (int)eHTS2.ABSMODE ) ) /* ignore if no-css2, to workarnd some sites */
								{
									tmp_ffloat = false; abs_pos = false; rel_pos = false;
								}
								if ( ExtractSpanStyleAttrib( ssStyle, "clear", out e.TempString ) == true )
									if( !OurCmp( e.TempString, "none" ) && !abs_pos ) rel_pos = true;

								#region PROCESS DIV
								// A div becomes a frame only when it floats or is positioned and
								// no frame is open at its level yet. Otherwise, if a frame is
								// already open and the table nesting limit allows, the div is
								// turned into a table by BeginTableForDiv.
								if( strcmpi( html.CurWord, "div" ) == 0 )
								{
									// check div for frames
									if( ( ( tmp_ffloat == true || abs_pos == true) || rel_pos == true ) && group[g_level].ParaFID == 0 )
									{
										// div_rows is the frame height. It starts from the
										// paragraph height, which a style height sets only for p,
										// so a div frame starts from whatever ParaHeight the group
										// carries.
										int div_left, div_top, div_width, div_rows;

										div_left  = 0;  div_top = 0;  div_width = 0;
										div_rows  = group[g_level].ParaHeight;
										bool right_f = false, left_f = false, nobord = false, div_bcolor = false;
										int div_border = 0;
										int di;
										Color div_color = CalvoTia.TE.tc.CLR_BLACK;

										// A floating div is treated as relatively positioned,
										// never absolutely. Its float side selects the left or
										// right zone.
										if( tmp_ffloat == true ) { rel_pos = true; abs_pos = false; }
										if( rel_pos == true && ExtractSpanStyleAttrib( ssStyle, "float", out e.TempString ) == true )
										{
											if( strcmpi( e.TempString, "left" ) == 0  ) left_f = true;
											if( strcmpi( e.TempString, "right" ) == 0 ) right_f = true;
										}

										if( ExtractSpanStyleAttrib( ssStyle, "width", out e.TempString ) == true )
										{
											div_width = SizeToTwips( e.TempString, true, true,  ref isClippedY );
										}

										// An absolute left is measured from the page edge, so the
										// left margin is subtracted. A left float ignores left.
										if( ExtractSpanStyleAttrib( ssStyle, "left", out e.TempString ) == true )
										{
											div_left  = SizeToTwips( e.TempString, true, true,  ref isClippedY );
											if( abs_pos == true ) div_left -= html.LeftMarg;
											if( left_f == true )  div_left = 0;  // left given as both positioned abs left
										}
										if( ExtractSpanStyleAttrib( ssStyle, "top", out e.TempString ) == true )
										{
											div_top  = SizeToTwips( e.TempString, true, true,  ref isClippedY );
										}
										// If an absolute top lies past the current page, a page
										// break is sent and the page origin moves one page down.
										// The top is then made relative to the page. For example,
										// PageBeginY 0, PageHeight 15840 and top 16000 give a form
										// feed, PageBeginY 15840 and div_top 160.
										if( abs_pos == true && div_top > html.PageBeginY + html.PageHeight ) // absolute positions works
										{
											if( SendMarker( html, (char)eKey.FF, true ) == false )
												return 1;
											html.PageBeginY += html.PageHeight;
										}

										// The div top becomes relative to the current page for
										// absolute positioning only.
										if( abs_pos == true ) div_top -= html.PageBeginY;
										if( ExtractSpanStyleAttrib( ssStyle, "border", out ssTmp2 ) == true )
										{
											GetStyBorder( html, ssTmp2, out nobord, out div_border, out div_bcolor, out div_color );
										}

										// The frame property words are built here. Absolute divs
										// go below text, and a frame without a border, a frame
										// inside a table and a right or left float each add their
										// own bit. A div that doesn't float is placed from the
										// current paragraph.
										int div_prop = 0;
										int div_prop2 = 0;
										div_prop  |= (int)PROP1.INNER_HORZ_PROP;
										div_prop2 |= (int)PROP1.VERT_PROP;
										if( abs_pos == true ) div_prop |= (int)PROP1.BELOW_TEXT;
										if( nobord == true  )    div_prop |= (int)PROP1.NOBORDER;
										if( html.InTable == true ) div_prop |= (int)PROP1.POST_TABLE;
										if( right_f == true ) div_prop |= (int)PROP1.RIGHT_ZONE;
										if( left_f == true  ) div_prop2 |= (int)PROP1.LEFT_ZONE;
										if( left_f == false && right_f == false )
											div_prop |= (int)PROP1.FROM_CURPAR;
										if( group[g_level].ParaFID > 0 )
										{
											hc.ResetUintFlag( ref div_prop, 97 );
											div_prop |= HFLAG_COPY_CELL_PCT;
										}
										// A rectangle frame is created with the computed position,
										// size, border and properties. di is the shape id and
										// frame_id the frame that will hold the div's text.
										di = tern.TerCreateShape( (int)eOT.RECT, div_left, div_top, div_width,
																		 div_rows, group[g_level].ParaFID, div_border, div_color,
																		 div_prop, div_prop2, false, out frame_id, false );

										// On success the shape id is kept for the end tag. A
										// paragraph break sent at the start is removed, so the
										// frame anchors in the current paragraph.
										if( di > 0 && frame_id > 0 )
										{
											group[g_level].PictId = di;
											if( para_break == true )
											{
												DelLastBreak( html, '\u0015' );
												html.ParaEnded = false;
												para_break = false;
											}
											if( i_top > 0 )
												tern.TerSetFrameParam( frame_id, (int)eSORT.INNER_TOP, i_top );
											if( i_bot > 0 )
												tern.TerSetFrameParam( frame_id, (int)eSORT.INNER_BOT, i_bot  );
											// Left and right padding become a single horizontal
											// inner margin, their average. For example, 200 and
											// 100 give 150.
											if( i_left > 0 || i_right > 0 )
												tern.TerSetFrameParam( frame_id, (int)eSORT.INNER_HORZ, (i_left+i_right)/2 );
											// The frame is opaque only when the div has a
											// background from its style or from the stylesheet.
											if( BkcolSet == true || ( ( group[g_level].StyPropUsed & (int)ePROP.BKGD ) > 0 ) )
											{
												tern.TerSetFrameParam( frame_id, (int)hc.eFPARM.FP_OPAQUE, 1);
											}
											else tern.TerSetFrameParam( frame_id, (int)hc.eFPARM.FP_OPAQUE, 0);
											// Inside a table, the current cell is recorded, and
											// text for the div is inserted before that cell.
											if( html.InTable == true )
												group[g_level].InsertBefCell = html.table[html.TableLevel].CellId;
											// A frame nested in another frame records its parent,
											// both for insertion order and as its zone.
											if( group[g_level].ParaFID > 0 )
											{
												group[g_level].InsertBefFrame = group[g_level].ParaFID;
												tern.TerSetFrameParam( frame_id, (int)hc.eFPARM.FP_ZONEID, group[g_level].ParaFID );
											}
											group[g_level].ParaFID = frame_id;
											// From now on the div's text goes into the new frame.
											// The table stack is pushed here and popped at </div>.
											PushTableStack( html );
										}
										hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.BORDERS|PF.SHADING) );
									}
									else if (group[g_level].ParaFID > 0 && html.TableLevel < (int)eST.TAB_LIMIT)
										BeginTableForDiv( html );
								}
								#endregion //PROCESS DIV

								#region PROCESS RELATIVES
								// A div that became neither a frame nor a table gets a div block
								// id, chained to the parent level's DivId. A negative first indent
								// widens the block to the left: LeftIndent 720 and FirstIndent
								// -360 give mar_left 360.
								if( OurCmp( html.CurWord, "div" ) == true && group[g_level].PictId == 0 && !group[g_level].DivToTable)
								{
									int mar_left;
									mar_left  = group[g_level].LeftIndent;
									if ( group[g_level].FirstIndent < 0 ) mar_left += group[g_level].FirstIndent;
									if ( InPara == true ) v_height = -v_height;
									group[g_level].DivId = tern.TerNewDivId2( group[g_level-1].DivId, v_height, mar_left, group[g_level].RightIndent,
																					    group[g_level].ParaBkColor, group[g_level].ParaFlags );
								}
								#endregion
								ReadFontStyles( html );
							}

							// Justified right-to-left paragraphs are right-aligned instead.
							if( group[g_level].sty.flow == (int)eCDIR.RTL 
								&& ( group[g_level].ParaFlags & (int)PF.JUSTIFY ) > 0 )
							{
								group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY) );
								group[g_level].ParaFlags |= (int)PF.RIGHT;
							}
							// The stylesheet background is set again last, so it takes precedence
							// over a background from the style attribute.
							if( ( group[g_level].StyPropUsed & (int)ePROP.BKGD ) > 0 )
								group[g_level].ParaBkColor = group[g_level].StyBkColor;
							// The paragraph level is remembered. Unknown tags inside it count
							// their levels in its IgnoredLevels.
							if( OurCmp( html.CurWord, "p" ) == true )
							{
								html.InParaGroup = true;
								html.ParaGroupLevel = g_level;
							}
							#endregion < begin >
						}
						if( html.GroupEnd == true )
						{
							#region < end >

							int pict_id = 0;
							int cell;
							// </div> met at a deeper level than the div's own jumps straight back
							// to the div's level. A negative DivGroup is held at 0.
							if( strcmpi( html.CurWord, "div" ) == 0 && g_level > group[g_level].DivGroup)
							{
								html.GroupLevel = g_level = group[g_level].DivGroup;
								if( g_level < 0 ) html.GroupLevel = g_level = 0;
							}

							// With a frame open at this level, its shape id is kept for closing,
							// and ParaEnded is cleared so a marker ends the frame text.
							if( group[g_level].ParaFID > 0 )
							{
								pict_id     = group[g_level].PictId;
								html.ParaEnded = false;
							}

							// A div that was turned into a table is closed here, unless it is
							// closing a frame.
							if( pict_id == 0 && group[g_level].DivToTable == true && strcmpi( html.CurWord, "div" ) == 0 )
								TerminateTableForDiv( html );

							int lt;
							// An open list item that wrote no text yet, in a list with earlier
							// items, has its line terminated first.
							li_ix    = group[g_level].ListGroupIndex;
							lt       = group[g_level].ListType;
							if( lt > 0 && group[li_ix].ListTextWritten == false && group[li_ix].ListCounter > 1 )
							{
								html.ParaEnded = false;
								if( TerminatePrevLine( html, false ) == false ) return 1;
							}
							// Text from a nested inline div was flushed without a paragraph end,
							// so this enclosing level must end the paragraph now.
							if( group[g_level].HasNestedInlineText == true ) html.ParaEnded = false;

							// The paragraph is ended by a marker, except for an inline div that is
							// neither a table nor a frame. Such a div only flushes its text. It
							// then marks the nearest enclosing non-inline level with
							// HasNestedInlineText, and that level ends the paragraph at its own
							// end tag.
							if( html.ParaEnded == false || html.OutBufLen > 0 )
							{
								if( OurCmp( html.CurWord, "div" ) == true ) html.DivEnding = true;
								bln2 = true;
								if( html.DivEnding == true && group[g_level].InlineDiv == true &&
									group[g_level].DivToTable == false && group[g_level].ParaFID == 0 ) bln2 = false;
								if( bln2 == true )
								{
									if( html.LineBreak == true ) DelLastBreak( html, (char)eKey.LINE );
									if( SendMarker( html, e.ParaChar, true ) == false ) return 1;
								}
								else
								{
									if( html.OutBufLen > 0 ) SendHtmlText( html );
									html.ParaEnded = true;
									for( ii=html.GroupLevel-1; ii >= 0; ii-- )
									{
										if( group[ii].InlineDiv == false )
										{
											group[ii].HasNestedInlineText = true;
											break;
										}
									}
								}

								if( ( group[g_level].AuxFlags & (int)eMISC.ADR_CONT ) > 0 )
								{
									group[g_level].AuxFlags = hc.ResetUintFlag( ref group[g_level].AuxFlags, (int)eMISC.ADR_CONT );
								}

								group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.JUSTIFY) );

								// Indents are cleared unless the level is in a list, and the
								// alignment goes back to left for the following text.
								g_level = html.GroupLevel;
								if( group[g_level].ListType == (int)eLIST.NONE )
								{
									group[g_level].LeftIndent = group[g_level].RightIndent = group[g_level].FirstIndent = 0;
								}
								group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY) );
								group[g_level].ParaFlags |= (int)PF.LEFT;
							}
							// Only div lowers the level here, because p gave up its level at the
							// begin tag.
							if( html.GroupLevel > 0 && strcmpi( html.CurWord, "div" ) == 0 ) html.GroupLevel--;
							g_level = html.GroupLevel;
							// Closing a frame div pops the table stack. It then appends a
							// frame-marker char that carries the shape id, followed by a paragraph
							// char, into the current cell and the parent frame, before
							// InsertBefFrame.
							if( strcmpi( html.CurWord, "div" ) == 0 && pict_id > 0 )
							{
								PopTableStack( html );
								cell = html.InTable == true ? html.table[html.TableLevel].CellId : 0;
								ssTmp2 = new string( (char)eKey.FTM, 1 );
								tern.TerAppendTextEx2( ssTmp2, pict_id, -1, cell, group[g_level].ParaFID, 0, group[g_level].InsertBefFrame, false );
								ssTmp2 = new string( e.ParaChar, 1 );
								tern.TerAppendTextEx2( ssTmp2, 0, -1, cell,  group[g_level].ParaFID, 0, group[g_level].InsertBefFrame, false );
								html.ParaEnded = true;
							}
							// Restores the properties saved by SaveGroupProps(..., true) at <p>.
							if( strcmpi( html.CurWord, "p" ) == 0 ) SaveGroupProps( html, html.GroupLevel, false );
							g_level = html.GroupLevel;
							if( ( group[g_level].AuxFlags & (int)eMISC.ADR_CONT ) > 0 )
							{
								group[g_level].AuxFlags = hc.ResetUintFlag( ref group[g_level].AuxFlags, (int)eMISC.ADR_CONT );
							}
							// After </p>, the font face comes from the parent level, or from
							// default font 0 at the outermost level.
							if( OurCmp( html.CurWord, "p" ) == true )
							{
								html.InParaGroup = false;
								g_level = html.GroupLevel;
								if( g_level > 0 )
								{
									group[g_level].FontFace = group[g_level-1].FontFace;
								}
								else
								{
									group[g_level].FontFace = e.HtsFont[0].typeface;
								}
								// The outer group is told that a paragraph ended. TextAftObject is
								// carried over from the level the p used, which is one above the
								// current level.
								ii = GetOuterGroup( html, html.GroupLevel );
								group[ii].ParaAftObject = true;
								if( group[html.GroupLevel+1].TextAftObject ) group[ii].TextAftObject = true;
							}
							#endregion < end >
						}
					}
					#endregion <p>,<div>

					#region <br>
					else if( (OurCmp( html.CurWord, "br" ) == true || OurCmp( html.CurWord, "br/" ) == true ||
						     OurCmp( html.CurWord, "ssprebr" ) == true) && html.GroupBegin == true )
					{
						// br, its self-closed form and ssprebr emit a line-break marker, unless a
						// page break replaces it or the tag has a clear attribute.
						bool br_clr_done = false;
								
						hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)( PF.BORDERS|PF.SHADING) );


						if ( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
						{
							if( ( ExtractSpanStyleAttrib( ssStyle, "page-break-before", out e.TempString ) == true ||
							            ExtractSpanStyleAttrib( ssStyle, "page-break-after",  out e.TempString ) == true ) &&
							       string.Compare( e.TempString, "always", true ) == 0 )
							{
								if ( SendMarker( html, (char)eKey.FF, true ) == false )
									return 1;
								br_clr_done = true;
							}
						}						

						// A br with a clear attribute emits nothing at all.
						if ( br_clr_done == false &&
						     ExtractHtmlAttrib( html.CtrlArgs, "clear", out e.TempString ) == false )
						{
							if( SendMarker( html, (char)eKey.LINE, true ) == false ) return 1;
							// After ssprebr, LineBreak is cleared. A following p or div therefore
							// does not delete this break as a trailing one.
							if( OurCmp( html.CurWord, "ssprebr" ) == true ) html.LineBreak = false;
						}
						if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion <br>

					#region <page>
					else if( OurCmp( html.CurWord, "page" ) == true )
					{
						if( html.GroupBegin == true )
						{
							// A page tag sends a form feed only outside tables.
							if( html.InTable == false )
							if( SendMarker( html, (char)eKey.FF, true ) == false ) return 1;
							if( html.GroupLevel > 0 ) html.GroupLevel--;
						}
					}
					#endregion <page>

					#region <map>
					else if( OurCmp( html.CurWord, "map" ) == true )
					{
						// A named map creates an image map whose id is kept in MapId for the area
						// tags inside it. The end tag resets it to 0.
						if( html.GroupBegin == true )
						{
							if( ExtractHtmlAttrib( html.CtrlArgs, "name", out e.TempString ) == true )
							{
								html.MapId = tern.TerCreateImageMap( e.TempString );
							}
						}
						else
						{
							html.MapId = 0;
							if( html.GroupLevel > 0 ) html.GroupLevel--;
						}
					}
					#endregion <map>

					#region <area>
					else if( OurCmp( html.CurWord, "area" ) == true )
					{
						// An area is recorded only inside a map. The values are passed to
						// TerAddImageMapRect as x, y, w and h.
						if( html.MapId > 0 )
						{
							int li_x=0, li_y=0, li_w=0, li_h=0;
							string ls_alt="", ls_href="", ls_target="";

							// Up to four comma-separated numbers are parsed. "10,20,30,40" gives x
							// 10, y 20, w 30 and h 40. "10,20" leaves w and h at 0, because after
							// y the scan position passes the string length.
							if( ExtractHtmlAttrib( html.CtrlArgs, "coords", out e.TempString ) == true )
							{
								int li_len;
								li_cnt = 0;
								li_len = e.TempString.Length;
								for( li_ix=li_cnt; li_ix < e.TempString.Length; li_ix++ )
									if( e.TempString[li_ix] == ',' ) break;
                                li_x = ToInt( e.TempString.Substring( li_cnt, li_ix - li_cnt ) );
								li_cnt = li_ix+1;
								li_len = e.TempString.Length;
								if( li_cnt < li_len )
								{
									for( li_ix=li_cnt; li_ix < li_len; li_ix++ )
										if( e.TempString[li_ix] == ',' ) break;
									li_y = ToInt( e.TempString.Substring( li_cnt, li_ix - li_cnt ) );
									li_cnt = li_ix+1;
								}
								li_len = e.TempString.Length;
								if( li_cnt < li_len )
								{
									for( li_ix=li_cnt; li_ix < li_len; li_ix++ )
										if( e.TempString[li_ix] == ',' ) break;
									li_w = ToInt( e.TempString.Substring( li_cnt, li_ix - li_cnt ) );
									li_cnt = li_ix+1;
								}
								li_len = e.TempString.Length;
								if( li_cnt < li_len )
								{
									for( li_ix=li_cnt; li_ix < li_len; li_ix++ )
										if( e.TempString[li_ix] == ',' ) break;
									li_h = ToInt( e.TempString.Substring( li_cnt, li_ix - li_cnt ) );
									li_cnt = li_ix+1;
								}
							}
							// Missing alt, href or target attributes are passed as the out values
							// ExtractHtmlAttrib gives back.
							ExtractHtmlAttrib( html.CtrlArgs, "alt",   out ls_alt );
							ExtractHtmlAttrib( html.CtrlArgs, "href",  out ls_href );
							ExtractHtmlAttrib( html.CtrlArgs, "target",out ls_target );
							tern.TerAddImageMapRect( html.MapId, ls_alt, ls_href, ls_target, li_x, li_y, li_w, li_h );
						}
						if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion <area>

					#region <frameset>

					else if( OurCmp( html.CurWord, "frameset" ) == true )
					{
						// A frameset ends the current line on both its begin and end tags. Its
						// begin builds the frameset, and a frame adds one frame to it.
						if( TerminatePrevLine( html, true ) == false ) return 1;
						if( html.GroupBegin == true )
							BuildFrameSet( html, group[g_level] );
						else if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					else if( OurCmp( html.CurWord, "frame" ) == true )
					{
						if( html.GroupBegin == true ) AddFrame( html, group[g_level] );
						if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					else if( OurCmp( html.CurWord, "noframes" ) == true )
					{
						// noframes content is suppressed through the group's own IgnoreText, not
						// html.IgnoreText, until the end tag.
						if( html.GroupBegin == true )
							group[g_level].IgnoreText = true;
						else if( html.GroupLevel > 0 ) html.GroupLevel--;
					}						
					#endregion <frameset>

					#region TABLES

					#region <table>
					else if( OurCmp( html.CurWord, "table" ) == true )
					{
						if( html.GroupEnd == true )
						{
							// The end tag hands all table closing to TerminateTable.
							TerminateTable( html );
						}
						else
						{
							hc.ClsHtmlTable tbl = null;
							bool rulespec = false, cellded = false, has_spacing = false;
								
							// A table inside a list item closes the item's line and detaches the
							// level from its list, so the table isn't a list paragraph.
							if( group[g_level].ListId > 0 )
							{
								li_ix = group[g_level].ListGroupIndex;
								if( group[li_ix].ListTextWritten == false )
								{
									html.ParaEnded = false;
								}
								if( TerminatePrevLine2( html, false, true ) == false ) return 1;
								group[g_level].ListId = 0;
							}

							// An open paragraph before the table is ended, and a trailing line
							// break is dropped first.
							if( html.ParaEnded == false )
							{
								if( html.LineBreak == true ) DelLastBreak( html, (char)eKey.LINE );
								if( TerminatePrevLine( html, true ) == false ) return 1;
							}

							// For a nested table, the enclosing table's record is taken before
							// TableLevel rises. Its cell background is inherited below.
							if( html.InTable == true ) tbl = GetTablePtr( html );
							if( html.InTable == true ) html.TableLevel++;
							else html.TableLevel = 0;

							// Past TAB_LIMIT the table is recorded in UsfList as not supported.
							// Only its bgcolor is applied, to the enclosing cell, in the else
							// branch.
							if( html.TableLevel >= (int)eST.TAB_LIMIT ) e.UsfList |= (int)eST.TABLES;
							if( html.TableLevel < (int)eST.TAB_LIMIT )
							{
								// The new table's record is reset. It becomes the current table
								// and text is ignored until a row opens.
								hc.ClsHtmlTable tbl2;
								tbl2 = GetTablePtr( html );
								html.InTable       = true;
								html.TableFound    = true;
								html.IgnoreText    = true;
								tbl2.RowSpan       = 1;
								tbl2.ColSpan       = 1;
								tbl2.CellId        = 0;
								tbl2.NewRow        = true;
								tbl2.InCell        = false;
								//
								tbl2.TotalCols     = 0;
								tbl2.CurCol        = 0;
								tbl2.TableAlign    = 0;
								//
								tbl2.rtl           = false;
								tbl2.tbl.CellRightWidth  =
								tbl2.tbl.CellLeftWidth   =
								tbl2.tbl.CellBotWidth    =
								tbl2.tbl.CellTopWidth    =
								tbl2.tbl.CellWidth       =
								tbl2.RowHeight           = 0;
								tbl2.TableBorderWidth    = 0;
								tbl2.SaveCaption   = false;
								tbl2.pCapFirst     = tbl2.pCapLast = null;
								// CellMargin is -1 until cellpadding or cellspacing gives a value.
								tbl2.tbl.CellMargin      = -1;
								tbl2.tbl.CellBackColor   = hc.CLR_WHITE;
								tbl2.tbl.CellAlign       = 0;
								//
								tbl2.RowIndent     = group[g_level].LeftIndent;
								tbl2.tbl.OrigCellSpacing =
								tbl2.tbl.cellspacing     =
								tbl2.tbl.cellpadding     = 0;
								//
								tbl2.tbl.CellVertAlign   = (int)eCELLV.CELL_MIDDLE;
								tbl2.StyId               =  group[g_level].StyId;
								//
								tbl2.TotalGrpCols  = 0;
								tbl2.col           = null;
								tbl2.TblPictId     = 0;
								tbl2.rules         = 0;
								tbl2.tframe        = 0;
								//
								tbl2.LayoutFixed   = false;
								//
								group[g_level].font = 0;
								group[g_level].style = 0;
								if( group[g_level].HiddenTblRow == true )
									group[g_level].style |= (int)MYF.HIDDEN;

								group[g_level].FontFace = group[0].FontFace;
								group[g_level].FontSize  = 0; // use default from html->group

								group[g_level].PointSize = 0; // use default from html->group
								group[g_level].TextColor = hc.CLR_BLACK;
								group[g_level].ParaBkColor = hc.CLR_WHITE;
								group[g_level].TextBkColor = hc.CLR_WHITE;
								group[g_level].expand = 0;
								group[g_level].LeftIndent = group[g_level].RightIndent = group[g_level].FirstIndent = 0;
								group[g_level].SpaceBefore = group[g_level].SpaceAfter   = group[g_level].SpaceBetween = 0;

								group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.BORDERS|PF.SHADING) );

								SetFlagListType( ref group[g_level].AuxFlags, (int)eLIST.NONE );

								SetStyleInfo( html, g_level );

								// BORDER="0" means no border, and RULES and FRAME are then
								// skipped. Any other value gives 15-twip cell borders and 3D
								// borders. A table border width is set only for values above 1, so
								// border="1" leaves TableBorderWidth at 0.
								if( ExtractHtmlAttrib( html.CtrlArgs, "BORDER", out e.TempString ) == true )
								{
									if( strcmpi( e.TempString, "0" ) == 0 ) rulespec = true; // no border, use rules
									else
									{
										int ti;
										ti = ToInt( e.TempString );
										tbl2.tbl.CellRightWidth  =
										tbl2.tbl.CellLeftWidth   =
										tbl2.tbl.CellBotWidth    =
										tbl2.tbl.CellTopWidth    = 15;
										if( ti > 1 ) tbl2.TableBorderWidth = ScrToTwipsY( ti );
										tbl2.tbl.Border3D        = true;
										cellded                  = true;
									}
								}

								// RULES selects which internal rules to draw. FRAME ORs together
								// the outer sides to draw, and VOID replaces them with
								// eTRULES.DELETE.
								if ( rulespec == false )
								{
									if( ExtractHtmlAttrib( html.CtrlArgs, "RULES", out e.TempString ) == true )
									{
										if( OurCmp( e.TempString, "all" ) == true ) tbl2.rules = 1;
										else if( OurCmp( e.TempString, "rows" ) == true ) tbl2.rules = 2;
										else if( OurCmp( e.TempString, "cols" ) == true ) tbl2.rules = 3;
										else tbl2.rules = 0;
									}
									if( ExtractHtmlAttrib( html.CtrlArgs, "FRAME", out e.TempString ) == true )
									{
										if( strcmpi( e.TempString, "above" ) == 0 ) tbl2.tframe |= (int)eTRULES.ABOVE;
										else if( strcmpi( e.TempString, "below" ) == 0 ) tbl2.tframe |= (int)eTRULES.BELOW;
										else if( strcmpi( e.TempString, "lhs" ) == 0 )   tbl2.tframe |= (int)eTRULES.LEFT;
										else if( strcmpi( e.TempString, "rhs" ) == 0 )   tbl2.tframe |= (int)eTRULES.RIGHT;
										else if( strcmpi( e.TempString, "hsides" ) == 0 )  tbl2.tframe |= (int)(eTRULES.ABOVE|eTRULES.BELOW);
										else if( strcmpi( e.TempString, "vsides" ) == 0 )  tbl2.tframe |= (int)(eTRULES.LEFT|eTRULES.RIGHT);
										else if( strcmpi( e.TempString, "box" ) == 0 )   tbl2.tframe |= (int)(eTRULES.LEFT|eTRULES.RIGHT|eTRULES.ABOVE|eTRULES.BELOW);
										else if( strcmpi( e.TempString, "border" ) == 0 )  tbl2.tframe |= (int)(eTRULES.LEFT|eTRULES.RIGHT|eTRULES.ABOVE|eTRULES.BELOW);
										else if( strcmpi( e.TempString, "VOID" ) == 0 ) tbl2.tframe = (int)eTRULES.DELETE;
									}
								} // if ( rulespec == false )

								// Width comes from the WIDTH attribute, else from a stylesheet
								// width, else 0.
								if( ExtractHtmlAttrib( html.CtrlArgs, "WIDTH", out e.TempString ) == true )
								{
									tbl2.TableWidth = SizeToTwips( e.TempString, true, true,  ref isClippedY ) ;
								}
								else if( ( group[g_level].StyPropUsed & (int)ePROP.COLWID ) > 0 )
								{
									tbl2.TableWidth = group[g_level].width;
								}
								else tbl2.TableWidth = 0;

								// Without an ALIGN attribute, the table inherits centre or right
								// alignment from the surrounding paragraph.
								if( ExtractHtmlAttrib( html.CtrlArgs, "ALIGN", out e.TempString ) == true )
								{
									if( OurCmp( e.TempString, "center" ) == true ) tbl2.TableAlign |= (int)TBA.CENTER;
                                    if( OurCmp( e.TempString, "middle" ) == true ) tbl2.TableAlign |= (int)TBA.CENTER;
									else if( OurCmp( e.TempString, "right" ) == true  ) tbl2.TableAlign |= (int)TBA.RIGHT;
                                    else if( OurCmp( e.TempString, "justify" ) == true ) tbl2.TableAlign |= (int)TBA.JUSTIFY;
									else if( OurCmp( e.TempString, "left" ) == true   ) tbl2.TableAlign |= (int)TBA.LEFT;
								}
                                else
                                {
									if( ( group[g_level].ParaFlags & (int)PF.CENTER) > 0 ) tbl2.TableAlign |= (int)TBA.CENTER;
									else if( ( group[g_level].ParaFlags & (int)PF.RIGHT) > 0 ) tbl2.TableAlign |= (int)TBA.RIGHT;
                                }
								// For dir="rtl", a plain left or right table alignment is swapped.
								if( ExtractHtmlAttrib( html.CtrlArgs, "dir", out e.TempString ) == true )
								{
									if( strcmpi( e.TempString, "rtl" ) == 0 ) 
									{
										tbl2.rtl = true;
										if( tbl2.TableAlign == (int)TBA.LEFT ) tbl2.TableAlign = (int)TBA.RIGHT;
										else if( tbl2.TableAlign == (int)TBA.RIGHT ) tbl2.TableAlign = (int)TBA.LEFT;
									}
								}

								group[g_level].FirstIndent = 0;

								if( group[g_level].font == (int)MYF.BLOCKQUOTE )
								{
									// <table> inside <blockquote>
									tbl2.RowIndent = 520;
									group[g_level].font = 0;
									SetFlagMisc( ref group[g_level].AuxFlags, (int)eMISC.NONE );
									group[g_level].LeftIndent = 0;
								}

								bln = true;
								// cellpadding is in pixels and is converted to twips for the cell
								// margin.
								if( ExtractHtmlAttrib( html.CtrlArgs, "cellpadding", out e.TempString ) == true )
								{
									tbl2.tbl.cellpadding = ToInt( e.TempString );
									tbl2.tbl.CellMargin  = tbl2.tbl.cellpadding;
									tbl2.tbl.CellMargin  = ScrToTwipsX( tbl2.tbl.CellMargin );
								}
								// cellspacing 0 turns off 3D borders.
								if( ExtractHtmlAttrib( html.CtrlArgs, "cellspacing", out e.TempString ) == true )
								{
									tbl2.tbl.OrigCellSpacing = tbl2.tbl.cellspacing = ToInt( e.TempString );
									if( tbl2.tbl.cellspacing == 0 ) tbl2.tbl.Border3D = false;
									if( tbl2.tbl.cellspacing > 0  ) has_spacing = true;
									// When no padding was given but spacing was, the spacing is
									// used as padding and cellspacing becomes 0, while
									// OrigCellSpacing keeps the original. For example,
									// cellspacing=4 with no cellpadding gives cellpadding 4,
									// CellMargin ScrToTwipsX(4) and cellspacing 0.
									if( tbl2.tbl.cellpadding == 0
									&& tbl2.tbl.cellspacing != 0  )
									{
										tbl2.tbl.cellpadding = tbl2.tbl.CellMargin = ToInt( e.TempString );
										tbl2.tbl.CellMargin = ScrToTwipsX( tbl2.tbl.CellMargin );
										tbl2.tbl.cellspacing  = 0;
									}
								}

									 // Cell background precedence is the bgcolor attribute, then
									 // the stylesheet background, then the enclosing table's cell
									 // color, then the page background, then the div background.
									 if( ExtractHtmlAttrib( html.CtrlArgs, "bgcolor", out e.TempString ) == true )
									 {
									 tbl2.tbl.CellBackColor = ExtractColor( e.TempString );
										// An explicit white is stored as CLR_WHITE_FORCE, which
										// keeps it apart from the CLR_WHITE default.
										if( IsSameColor( tbl2.tbl.CellBackColor, CalvoTia.TE.tc.CLR_WHITE) == true ) 
											tbl2.tbl.CellBackColor = CalvoTia.TE.tc.CLR_WHITE_FORCE;
									}
								else if( ( group[g_level].StyPropUsed & (int)ePROP.BKGD )> 0 ) tbl2.tbl.CellBackColor = group[g_level].StyBkColor;
								else if ( tbl != null ) tbl2.tbl.CellBackColor = tbl.cell.CellBackColor;
								else if ( e.BkColorSet == true ) tbl2.tbl.CellBackColor = e.NewWinBkColor;
								else tbl2.tbl.CellBackColor = group[g_level].DivBkColor;

								// A background or background-image attribute is inserted as a
								// picture for the table.
								if( ExtractHtmlAttrib( html.CtrlArgs, "background", out e.TempString ) == true ||
									ExtractHtmlAttrib( html.CtrlArgs, "background-image", out e.TempString ) == true )
								{
									ssTmp2 = e.TempString;
									tbl2.TblPictId = InsertHtmlPict( ssTmp2, 0);
								}

								// bordercolor colors the table border and all four cell sides.
								// Without it, the table border color is automatic.
								if( ExtractHtmlAttrib( html.CtrlArgs, "bordercolor", out e.TempString ) == true )
								{
									tbl2.TableBorderColor = ExtractColor( e.TempString );
									tbl2.tbl.CellLeftColor  = 
									tbl2.tbl.CellRightColor = 
									tbl2.tbl.CellTopColor   =
									tbl2.tbl.CellBotColor = tbl2.TableBorderColor;
								}
								else tbl2.TableBorderColor = hc.CLR_AUTO;
									 
								if( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
								{
									// got_border starts true only when the BORDER attribute
									// produced a table border width.
									bool got_border = tbl2.TableBorderWidth > 0 ? true : false;

									if ( ExtractSpanStyleAttrib( ssStyle, "background-color", out ssTmp2 ) == true )
									{
										if ( strcmpi( ssTmp2, "transparent" ) != 0 )
											tbl2.tbl.CellBackColor = ExtractColor( ssTmp2 );
										if( IsSameColor( tbl2.tbl.CellBackColor, CalvoTia.TE.tc.CLR_WHITE) == true ) 
											tbl2.tbl.CellBackColor = CalvoTia.TE.tc.CLR_WHITE_FORCE;
									}
									// Only the first word of the background shorthand is used as
									// the color. "#ccc no-repeat" gives "#ccc", while values that
									// mention url or transparent are skipped.
									if ( ExtractSpanStyleAttrib( ssStyle, "background", out ssTmp2 ) == true )
									{
										if ( ssTmp2.IndexOf( "transparent" ) < 0 && ssTmp2.IndexOf( "url" ) < 0 )
										{
											if( (li_cnt=ssTmp2.IndexOf( ' ' )) > 0 ) ssTmp2 = ssTmp2.Substring(0, li_cnt);
											tbl2.tbl.CellBackColor = ExtractColor( ssTmp2 );
										}
									if( IsSameColor( tbl2.tbl.CellBackColor, CalvoTia.TE.tc.CLR_WHITE) == true ) 
										tbl2.tbl.CellBackColor = CalvoTia.TE.tc.CLR_WHITE_FORCE;
									}
									if( ExtractSpanStyleAttrib( ssStyle, "width", out e.TempString ) == true )
									{
										tbl2.TableWidth = SizeToTwips( e.TempString, true, true,  ref isClippedY ) ;
									}
									if( ExtractSpanStyleAttrib( ssStyle, "table-layout", out e.TempString ) == true )
									{
										if ( strcmpi( e.TempString, "fixed" ) == 0 )
											tbl2.LayoutFixed = true;
									}
									if( ExtractSpanStyleAttrib( ssStyle, "border-width", out e.TempString ) == true )
									{
										tbl2.TableBorderWidth = SizeToTwips( e.TempString, true, true,  ref isClippedY );
									}
									// Border colors are read in the order top, bottom, left,
									// right, then border-color. The last one found sets
									// TableBorderColor.
									if( ExtractSpanStyleAttrib( ssStyle, "border-top-color", out e.TempString ) == true )
									{
										tbl2.TableBorderColor = ExtractColor( e.TempString );
									}
									if( ExtractSpanStyleAttrib( ssStyle, "border-bottom-color", out e.TempString ) == true )
									{
										tbl2.TableBorderColor = ExtractColor( e.TempString );
									}
									if( ExtractSpanStyleAttrib( ssStyle, "border-left-color", out e.TempString ) == true )
									{
										tbl2.TableBorderColor = ExtractColor( e.TempString );
									}
									if( ExtractSpanStyleAttrib( ssStyle, "border-right-color", out e.TempString ) == true )
									{
										tbl2.TableBorderColor = ExtractColor( e.TempString );
									}
									if( ExtractSpanStyleAttrib( ssStyle, "border-color", out e.TempString ) == true )
									{
										tbl2.TableBorderColor = ExtractColor( e.TempString );
									}
									if( ExtractSpanStyleAttrib( ssStyle, "border-style", out e.TempString ) == true )
									{
										if ( strcmpi( e.TempString, "none" ) != 0 )
											got_border = true;
									}
									// The border shorthand sets the width only when GetStyBorder
									// reports one, and sets the color when it reports one.
									if( ExtractSpanStyleAttrib( ssStyle, "border", out e.TempString ) == true )
									{
										// e.g. 1px solid gray
										bool tmp_nb;
										bool tj;
										int ti;
										Color tC;
										string sstr;

										tmp_nb = false;
										tj     = false;
										sstr   = e.TempString;
										GetStyBorder( html, sstr, out tmp_nb, out ti, out tj, out tC );
										if( tmp_nb == true )
										{
											tbl2.TableBorderWidth = ti;
											got_border = true;
										}
                                        if ( tj == true )
											tbl2.TableBorderColor = tC;
									}
									// text-align: right
									if( ExtractSpanStyleAttrib( ssStyle, "text-align", out e.TempString ) == true )
									{
										// text-align sets the default alignment for cells. Any
										// value other than right, center or justify means left.
										tbl2.tbl.CellAlign = 0;
										if( OurCmp( e.TempString, "right" ) == true ) tbl2.tbl.CellAlign |= (int)PF.RIGHT;
										else if( OurCmp( e.TempString, "center" ) == true ) tbl2.tbl.CellAlign |= (int)PF.CENTER;
                                        else if( OurCmp( e.TempString, "justify" ) == true ) tbl2.tbl.CellAlign |= (int)PF.JUSTIFY;
                                        else tbl2.tbl.CellAlign |= (int)PF.LEFT;
                                    }
									if( got_border == false )
									{
										tbl2.TableBorderWidth = 0;
										tbl2.TableBorderColor  = hc.CLR_BLACK; // key for cell effects
									}
								}
								// With cellspacing, no BORDER attribute and a non-white
								// background, the cells get 15-twip borders, and the table border
								// color is set to the cell background.
								if( cellded == false && has_spacing == true &&
									tbl2.tbl.CellBackColor != CalvoTia.TE.tc.CLR_WHITE &&
									tbl2.tbl.CellBackColor != CalvoTia.TE.tc.CLR_WHITE_FORCE )
								{
									tbl2.tbl.CellRightWidth =
									tbl2.tbl.CellLeftWidth  =
									tbl2.tbl.CellBotWidth   =
									tbl2.tbl.CellTopWidth   = 15;
									tbl2.TableBorderColor = tbl2.tbl.CellBackColor;
								}
								ReadFontStyles( html );
								// The cell, row and thead properties all start from the
								// table-level properties.
								tbl2.cell = tbl2.row = tbl2.thead = tbl2.tbl;
							}
							else
							{
								// Past the nesting limit, only bgcolor is applied, to the
								// enclosing table's current cell.
								string s_id;
								if( ExtractHtmlAttrib( html.CtrlArgs, "bgcolor", out s_id ) == true )
								{
									Color clr;
									clr = ExtractColor( s_id );
									tbl = GetTablePtr( html );
									if( tbl.CellId > 0 ) tern.TerSetCellInfo( tbl.CellId, clr, -1 );
								}
							}
						}
					}
					#endregion <table>

					#region <colgroup>
					else if( OurCmp( html.CurWord, "colgroup" ) == true && html.InTable == true )
					{
						if( html.TableLevel < (int)eST.TAB_LIMIT )
						{
							hc.ClsHtmlTable tbl;
							tbl = GetTablePtr( html );
							if( html.GroupBegin == true )
							{
								// colgroup prepares a fresh column array. Its col children fill
								// it.
								tbl.col = new hc.StrHtmlCell[(int)eST.COL_LIMIT+1];
							}
							else
							{
								if( html.GroupLevel > 0) html.GroupLevel--;
							}
						}
					}
					#endregion <colgroup>

					#region <col>
					else if( OurCmp( html.CurWord, "col" ) == true && html.InTable == true )
					{
						if( html.TableLevel < (int)eST.TAB_LIMIT )
						{
							if( html.GroupBegin == true )
							{
								hc.ClsHtmlTable tbl;
								tbl = GetTablePtr( html );
								// Each col takes a slot, starting from the table properties plus
								// its own attributes. At most COL_LIMIT - 1 entries are kept, and
								// further col tags are skipped.
								if( tbl.TotalGrpCols+1 < (int)eST.COL_LIMIT )
								{
									int ic;
									ic = tbl.TotalGrpCols;
									tbl.TotalGrpCols++;
									if( tbl.col == null ) tbl.col = new hc.StrHtmlCell[(int)eST.COL_LIMIT];
									tbl.col[ic] = tbl.tbl;
									GetCellProps( html, ref tbl.col[ic] );
								}
								if( html.GroupLevel > 0 ) html.GroupLevel--;
							}
						}
						else
						{
							if( html.GroupBegin == true && html.GroupLevel > 0) html.GroupLevel--;
						}
					}
					#endregion <col>

					#region <thead>
					else if( OurCmp( html.CurWord, "thead" ) == true && html.InTable == true )
					{
						if( html.TableLevel < (int)eST.TAB_LIMIT )
						{
							hc.ClsHtmlTable tbl;
							tbl = GetTablePtr( html );
							if( html.GroupBegin == true )
							{
								// thead properties start from the table and add the tag's own
								// attributes. Rows opened inside thead inherit them through
								// tbl.row = tbl.thead. </thead> resets all three back to the table
								// properties.
								tbl.thead = tbl.tbl;
								group[g_level].InTHead = true;
								GetCellProps( html, ref tbl.thead );
								ReadFontStyles( html );
								tbl.cell = tbl.row = tbl.thead;
							}
							else
							{
								tbl.cell = tbl.row = tbl.thead = tbl.tbl;
								if( html.GroupLevel > 0) html.GroupLevel--;
							}
						}
					}
					#endregion <thead>

					#region <tbody>
					else if( OurCmp( html.CurWord, "tbody" ) == true && html.InTable == true )
					{
						if( html.TableLevel < (int)eST.TAB_LIMIT )
						{
							hc.ClsHtmlTable tbl;
							tbl = GetTablePtr( html );
							// tbody changes nothing. Its end tag only lowers the level.
							if( html.GroupBegin == true )
							{
							}
							else
							{
								if( html.GroupLevel > 0) html.GroupLevel--;
							}
						}
					}
					#endregion <tbody>

					#region <tr>
					else if( OurCmp( html.CurWord, "tr" ) == true && html.InTable == true )
					{
						if( html.TableLevel < (int)eST.TAB_LIMIT )
						{
							hc.ClsHtmlTable tbl;
							tbl = GetTablePtr( html );
							if( html.GroupBegin == true )
							{
								// A new row first closes the previous row if it is still open. An
								// unclosed cell gets a cell-end marker, and its trailing paragraph
								// is removed and its level lowered. An unclosed row then gets a
								// row-end marker.
								if( tbl.RowOpened == true ) CloseTableRow( html );
								if( tbl.CellId > 0 )
								{
									if( tbl.InCell == true )
									{
										if( html.ParaEnded == true ) DelLastBreak( html, e.ParaChar );
										if( SendMarker( html, (char)eKey.FTC, true ) == false ) return 1;
										if( html.GroupLevel > 0 ) html.GroupLevel--;
									}
									if( tbl.InRow == true )
										if( SendMarker( html, (char)eKey.FTR, true ) == false ) return 1;
								}
								// The new row starts at column 0 with no height. Its properties
								// come from thead, which outside a thead equals the table
								// properties.
								tbl.NewRow = true;
								tbl.InRow  = true;
								tbl.RowOpened   = true;
								tbl.CurCol = 0;
								tbl.RowHeight = 0;
								tbl.row = tbl.thead;
								GetCellProps( html, ref tbl.row );
								if( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
								{
									if( ExtractSpanStyleAttrib( ssStyle, "vertical-align", out e.TempString ) == true )
									{
										if( OurCmp( e.TempString, "top" ) == true ) tbl.row.CellVertAlign = (int)eCELLV.CELL_TOP;
										else if( OurCmp( e.TempString, "middle" ) == true ) tbl.row.CellVertAlign |= (int)eCELLV.CELL_MIDDLE;
										else if( OurCmp( e.TempString, "bottom" ) == true ) tbl.row.CellVertAlign |= (int)eCELLV.CELL_BOTTOM;
										else tbl.row.CellVertAlign |= (int)eCELLV.CELL_TOP;
									}
									// display:none hides the row. HiddenTblRow then keeps the
									// hidden style on p and nested tables inside it.
									if ( ExtractSpanStyleAttrib( ssStyle, "display", out e.TempString ) == true )
									{
										if( OurCmp( e.TempString, "none" ) == true )
										{
											group[g_level].style |= (int)MYF.HIDDEN;
											group[g_level].HiddenTblRow = true;
										}
									}
								}
								if ( ( group[g_level].StyPropUsed & (int)ePROP.COLOR )> 0 ) 
								{
									group[g_level].TextColor = group[g_level].StyColor;
								}
								ReadFontStyles( html );
								// Text is accepted again inside the row, after <table> turned it
								// off.
								html.IgnoreText = false;
								tbl.cell = tbl.row;
							}
							else
							{
								// The end tag closes the row and lowers its level.
								CloseTableRow( html );
								if( html.GroupLevel > 0 ) html.GroupLevel--;
							}
						}
						else
						{
							// Past the nesting limit, rows become plain lines and the text after
							// </tr> is ignored.
							if( html.GroupEnd == true && TerminatePrevLine( html, false ) == false ) return 1;
							if( html.GroupBegin == true && html.GroupLevel > 0) html.GroupLevel--;
							html.IgnoreText = html.GroupEnd;
						}
					}
					#endregion <tr>

					#region <td> and <th>
					else if( OurCmp( html.CurWord, "td" ) == true || OurCmp( html.CurWord, "th" ) == true )
					{
						if( html.InTable == true )
						{
							if( html.TableLevel < (int)eST.TAB_LIMIT )
							{
								if( html.GroupBegin == true )
								{
									// CreateCell opens the cell. A th cell starts bold.
									CreateCell( html );
									if( OurCmp( html.CurWord, "th" ) == true ) group[g_level].style |= (int)MYF.BOLD;
								}
								else
								{
									hc.ClsHtmlTable tbl;
									tbl = GetTablePtr( html );
									// A field left open in the cell is dropped. The cell is closed
									// with a cell-end marker, and its trailing paragraph is
									// removed first.
									html.FieldId   = 0;

									html.FieldCode = "";
									if( tbl.InCell == true )
									{
										if( html.ParaEnded == true ) DelLastBreak( html, e.ParaChar );
										if( SendMarker( html, (char)eKey.FTC, true ) == false ) return 1;
									}
									// The following cells start again from the row's properties.
									tbl.cell = tbl.row;
									if( html.GroupLevel > 0 ) html.GroupLevel--;
								}
							}
							else
							{
								// Past the nesting limit, cells become text separated by spaces.
								// Text after the end tag is ignored.
								if( html.GroupEnd == true )
								{
									html.OutBuf += ' ';
									html.OutBufLen++;
									if( SendHtmlText( html ) == false ) return 1;
								}
								if( html.GroupBegin == true && html.GroupLevel > 0) html.GroupLevel--;
								html.IgnoreText = html.GroupEnd;
							}
						}
						else if( html.GroupBegin == true && html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion <td>

					#region <caption>
					else if( OurCmp( html.CurWord, "caption" ) == true && html.InTable == true && html.TableLevel < (int)eST.TAB_LIMIT )
					{
						if( html.GroupBegin == true )
						{
							// A caption with a style attribute is formatted by it. Without one, it
							// is centred and bold.
							if( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
							{
								ReadFontStyles( html );
							}
							else
							{
								group[g_level].ParaFlags |= (int)PF.CENTER;
								group[g_level].style |= (int)MYF.BOLD;
							}
							// Bit 2 of html.flags marks caption text until the end tag clears it.
							html.flags |= 2;

							// A caption with align="bottom" sets SaveCaption on the table, and the
							// end tag clears it.
							if( ExtractHtmlAttrib( html.CtrlArgs, "ALIGN", out e.TempString ) == true )
							{
								if ( OurCmp( e.TempString, "bottom" ) == true )
									GetTablePtr( html ).SaveCaption = true;
							}
							html.IgnoreText = false;
						}
						else
						{
							if( TerminatePrevLine( html, true ) == false ) return 1;
							if( html.GroupLevel > 0 ) html.GroupLevel--;
							hc.ResetUintFlag( ref html.flags, 2 );
							GetTablePtr( html ).SaveCaption = false;
							// After the caption, the table content is back at table level, where
							// text is ignored.
							html.IgnoreText = true;
						}
					}
					#endregion <caption>

					#endregion TABLES

					#region <center>
					else if( OurCmp( html.CurWord, "center" ) == true )
					{
						if( html.GroupBegin == true )
						{
							// center works through the html-level SetParaFlags and ResetParaFlags
							// requests. InCenterTag lets headers inside it stay centred.
							if( TerminatePrevLine( html, true ) == false ) return 1;
							html.SetParaFlags |= (int)PF.CENTER;
							group[g_level].InCenterTag = true;
						}
						else
						{
							if( TerminatePrevLine( html, true ) == false ) return 1;
							html.ResetParaFlags |= (int)PF.CENTER;
							if( html.GroupLevel > 0 ) html.GroupLevel--;
							g_level = html.GroupLevel;
							// The group's centre flag, and the pending request, are cleared only
							// once the paragraph has ended.
							if( html.ParaEnded == true )
							{
								group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)PF.CENTER );
								html.SetParaFlags = hc.ResetUintFlag( ref html.SetParaFlags, (int)PF.CENTER );
							}
						}
					}
					#endregion <center>

					#region <pre>
					else if( OurCmp( html.CurWord, "pre" ) == true )
					{
						// pre ends the current line on both tags. InPreFormat follows begin and
						// end, so a p inside pre doesn't break the line.
						if( TerminatePrevLine( html, true ) == false ) return 1;
						group[g_level].InPreFormat = html.GroupBegin;
						if( html.GroupBegin == true )
						{
							// The PRE font face is used only when the current face is not
							// available.
							bln = false;
							ssStyle = "";
							ssTmp2 = "";
							group[g_level].font = (int)MYF.PRE;
							if( tern.TerIsAvailableFont( group[g_level].FontFace ) == false )
								group[g_level].FontFace = e.HtsFont[(int)MYF.PRE].typeface;
							if ( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
							{
								if ( ExtractSpanStyleAttrib( ssStyle, "word-wrap", out ssTmp2 ) == true )
								{
									if ( strcmpi( ssTmp2, "break-word" ) == 0 ) bln = true;
								}
							}
							// Lines are kept from breaking inside words unless the style asks for
							// word-wrap: break-word.
							if( bln == false ) group[g_level].ParaFlags1 |= (int)PROP1.NOWORDCROSS;
							SetFlagMisc( ref group[g_level].AuxFlags, (int)eMISC.PRE );
							ReadFontStyles2( html, true );
						}
						else if( html.GroupEnd == true && html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion <pre>

					#region <hr>
					else if(  ( OurCmp( html.CurWord, "hr" ) == true || OurCmp( html.CurWord, "hr/" ) == true ) && html.GroupBegin == true )
					{
						// The rule defaults to 100% width, size 0, centred and black.
						int hr_width  = 100, hr_size  = 0,
							hr_align  = (int)PF.CENTER;
						Color hr_clr;
						bool pr_active = true;
						hc.ClsHtmlGroup pg;
						int g_level2;
						CalvoTia.TE.tc.StrTerField terFld;

						hr_clr = CalvoTia.TE.tc.CLR_BLACK;
						pg = group[g_level];

						// When the editor flag FULL_RULELINE is set, the rule is drawn as a
						// paragraph border (SetRuleParam) instead of a rule object.
						if ( ( tern.TerSetFlags6( true, 0 ) & (int)(TERF6.FULL_RULELINE) ) > 0 )
							pr_active = false;

						// An open paragraph is ended first. In border mode, it gets a 120-twip
						// space after it and the MARTOP bit for that call only. g_level2 holds the
						// old property bits so they can be restored.
						if( html.ParaEnded == false )
						{
							g_level2 = pg.StyPropUsed;
							if( pr_active == false )
							{
								pg.StyPropUsed |= (int)ePROP.MARTOP;
								pg.SpaceAfter = 120; // 6 points
							}
							if( TerminatePrevLine( html, true ) == false ) return 1;
							pg.StyPropUsed = g_level2;
						}
						if( ExtractHtmlAttrib( html.CtrlArgs, "size", out e.TempString ) == true )
						{
							hr_size = SizeToTwips( e.TempString, true, false,  ref isClippedY );
						}
						else hr_size = 0;
						// The sign of hr_width encodes its unit: zero or positive is a percentage,
						// negative is twips. "50%" gives 50, clamped to 0..100, and an absolute
						// width gives minus its twips. A style width, read further on, is negative
						// as well.
						if( ExtractHtmlAttrib( html.CtrlArgs, "width", out e.TempString ) == true )
						{
							li_cnt = e.TempString.Length;
							tern.GetTerFields( out terFld );
							if( li_cnt > 0 && e.TempString[li_cnt - 1] == '%' )
							{
								e.TempString = e.TempString.Substring( 0, li_cnt-1 );
								hr_width = ToInt(e.TempString);
								if ( hr_width < 0 ) hr_width = 0;
								if ( hr_width > 100 ) hr_width = 100;
							}
							else
							{
								hr_width = SizeToTwips( e.TempString, false, false,  ref isClippedY );
								ii = ScrToTwipsX( terFld.TerWinRect.Width );
								if ( hr_width < 0 ) hr_width = 0;
								hr_width = -hr_width;
							}
						}
						if( ExtractHtmlAttrib( html.CtrlArgs, "align", out e.TempString ) == true )
						{
							if (      OurCmp( e.TempString, "left" ) == true ) hr_align = (int)PF.LEFT ;
							else if ( OurCmp( e.TempString, "right" ) == true ) hr_align = (int)PF.RIGHT ;
						}
						if ( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
						{
							if ( ExtractSpanStyleAttrib( ssStyle, "height", out ssTmp2) == true )
							{
								hr_size = SizeToTwips( ssTmp2, true, true,  ref isClippedY );
							}
							if ( ExtractSpanStyleAttrib( ssStyle, "width", out ssTmp2) == true )
							{
								hr_width = -SizeToTwips( ssTmp2, true, true,  ref isClippedY );
							}
							if( ExtractSpanStyleAttrib( ssStyle, "background-color", out e.TempString ) == true )
							{
								if ( strcmpi( e.TempString, "transparent") != 0 ) 
								{
									pg.ParaBorderColor =
									pg.ParaBkColor = ExtractColor( e.TempString );
									hr_clr = pg.ParaBkColor;
								}
							}
							if( ExtractSpanStyleAttrib( ssStyle, "background", out e.TempString ) == true )
							{
								if ( e.TempString.IndexOf( "transparent" ) < 0 && e.TempString.IndexOf( "url" ) < 0 )
								{
									pg.ParaBorderColor  =
									pg.ParaBkColor = ExtractColor( e.TempString );
									hr_clr = pg.ParaBkColor;
								}
							}
							if( ExtractSpanStyleAttrib( ssStyle, "color", out e.TempString ) == true )
							{
								if ( strcmpi( e.TempString, "transparent") != 0 && e.TempString.IndexOf( "url" ) < 0 )
								{
									pg.ParaBorderColor =
									pg.ParaBkColor = ExtractColor( e.TempString );
									hr_clr = pg.ParaBkColor;
								}
							}
						}

						if( pr_active == true ) 
						{
							int yy;
							int xalign;
							int rule_flags;

							yy = 0;
							xalign   = 0;
							rule_flags = 0;
							// TerCreateHtmlRule takes the opposite sign, so the value is negated.
							// 50% becomes -50, and 4500 twips stored as -4500 becomes 4500.
							hr_width = -hr_width;
							// Inside a table, xalign holds the current cell id and the rule is
							// flagged for adding to that cell.
							if( html.InTable == true ) xalign = html.table[html.TableLevel].CellId;

							if( xalign > 0 ) rule_flags |= (int)(PROP1.POST_TABLE); // to be added to cell

							if( (hr_align & (int)PF.CENTER ) > 0 ) rule_flags |= (int)(eSORT.CUR_HORZ);
							else if ( (hr_align & (int)PF.RIGHT) > 0 ) rule_flags |= (int)(eSORT.MARGIN_RIGHT);

							// yy is the rule's id. It is attached to the text group through
							// OverrideFontId only while the marker is sent.
							yy = tern.TerCreateHtmlRule( 0, hr_width, hr_size, hr_clr, rule_flags );

							// supress paragraph flags from the 'div' to the 'hr' group
							hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.DIRMASK|PF.CENTER|PF.RIGHT|PF.JUSTIFY) );
							group[g_level].ParaBorderColor = group[g_level].ParaBkColor = hc.CLR_WHITE;
							// specify the text group for the 'rule' text that hold 'rule' marker, attributes, border, size		
							group[g_level].OverrideFontId = yy;

							// send hidden text, hook hr group with text group
							html.OutBuf += (char)eKey.FTM;
							html.OutBufLen++;
							if( SendHtmlText( html ) == false ) return 1;
							// remove fontid
							group[g_level].OverrideFontId = 0;
						}
						else
						{
							// In border mode, SetRuleParam sets the indents, spacing, shading and
							// flags from the rule's size, width and alignment. A non-black color
							// drops the shading and border spacing.
							SetRuleParam( hr_width, hr_size, hr_align, 
									 ref group[g_level].LeftIndent, ref group[g_level].RightIndent, ref group[g_level].FirstIndent,
									 ref group[g_level].SpaceBefore, ref group[g_level].SpaceAfter, ref group[g_level].SpaceBetween,
									 ref group[g_level].shading, ref group[g_level].ParaFlags );
							if ( group[g_level].ParaBorderColor != CalvoTia.TE.tc.CLR_BLACK )  // i.e. not black
							{
								group[g_level].shading = 0;
								group[g_level].ParaBorderSpace = 0;
							}


							SetFlagMisc( ref group[g_level].AuxFlags, (int)eMISC.HR );
							// ParaAux1Id packs the width in the low bits, converted to screen
							// units when given in twips, and a centre or right alignment shifted
							// 16 bits up.
							group[g_level].ParaAux1Id = 0;
							if( hr_width >= 0 ) group[g_level].ParaAux1Id |= hr_width;
							else group[g_level].ParaAux1Id |= TwipsToScrX( hr_width );
							if( hr_align == (int)PF.CENTER || hr_align == (int)PF.RIGHT )
								group[g_level].ParaAux1Id |= (hr_align<<16);
						}
						// The rule ends its own paragraph.
						html.OutBuf += e.ParaChar;
						html.OutBufLen++;
						if( SendHtmlText( html ) == false ) return 1;

						if( html.GroupLevel > 0 ) html.GroupLevel--;
						// After a rule the outer group has no pending paragraph-after-object
						// state.
						ii = GetOuterGroup( html, html.GroupLevel);
						group[ii].ParaAftObject = group[ii].TextAftObject = false;
					}
					#endregion <hr>

					#region <h1> - <h7>
					else if( OurCmp( html.CurWord, "h1" ) == true || OurCmp( html.CurWord, "h2" ) == true || 
						     OurCmp( html.CurWord, "h3" ) == true || OurCmp( html.CurWord, "h4" ) == true || 
						     OurCmp( html.CurWord, "h5" ) == true || OurCmp( html.CurWord, "h6" ) == true || 
							 OurCmp( html.CurWord, "h7" ) == true)
					{
						int h_level;
						// The header level comes from the second character, with 48 being the code
						// of '0', so "h3" gives 3. It is clamped to 0..7.
						h_level = html.CurWord[1] - 48;  // n th header
						if( h_level <= 0) h_level = 0;
						if( h_level > 7 ) h_level = 7;

						if( TerminatePrevLine( html, true ) == false ) return 1;

						// Header paragraphs start without borders, shading or character style.
						// Only the alignment bits of the paragraph flags are kept.
						hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)( PF.BORDERS|PF.SHADING) );
						group[g_level].style = 0;
						int iTmp  = (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY);
						group[g_level].ParaFlags &= iTmp;

						if( group[g_level].InCenterTag == true )
						{
							group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY) );
							group[g_level].ParaFlags |= (int)PF.CENTER;
						}

						// Styles and the header level are applied on both the begin and the end
						// tag.
						SetStyleInfo( html, g_level );

						SetFlagHdr( ref group[g_level].AuxFlags, h_level );
						if( html.GroupBegin == true )
						{
							if( h_level == 1 ) group[g_level].font = (int)MYF.H1;
							else if( h_level == 2 ) group[g_level].font = (int)MYF.H2;
							else if( h_level == 3 ) group[g_level].font = (int)MYF.H3;
							else if( h_level == 4 ) group[g_level].font = (int)MYF.H4;
							else if( h_level == 5 ) group[g_level].font = (int)MYF.H5;
							else if( h_level == 6 ) group[g_level].font = (int)MYF.H6;
							else if( h_level == 7 ) group[g_level].font = (int)MYF.H7;
                            if ( ExtractHtmlAttrib( html.CtrlArgs, "ALIGN", out e.TempString ) == true )
							{
								g_level = html.GroupLevel ;
								group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY) );
								if ( OurCmp( e.TempString, "right" ) == true ) group[g_level].ParaFlags |= (int)PF.RIGHT ;
								else if ( OurCmp( e.TempString, "center" ) == true ) group[g_level].ParaFlags |= (int)PF.CENTER ;
								else if ( OurCmp( e.TempString, "middle" ) == true ) group[g_level].ParaFlags |= (int)PF.CENTER ;
                                else if ( OurCmp( e.TempString, "justify" ) == true ) group[g_level].ParaFlags |= (int)PF.JUSTIFY;
								else group[g_level].ParaFlags |= (int)PF.LEFT ;
							}
							// Indents from the style are applied, and a text-align adds its
							// alignment bit.
							if ( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
							{
								ExtractHtmlIndent( html, ssStyle, ref group[g_level].LeftIndent, ref group[g_level].RightIndent, ref group[g_level].FirstIndent, ref DivHsp );
								if( ExtractSpanStyleAttrib( ssStyle, "text-align", out e.TempString ) == true )
									if( OurCmp( e.TempString, "right" ) == true ) group[g_level].ParaFlags |= (int)PF.RIGHT;
									else if( OurCmp( e.TempString, "center" ) == true ) group[g_level].ParaFlags |= (int)PF.CENTER;
                                    else if( OurCmp( e.TempString, "justify" ) == true ) group[g_level].ParaFlags |= (int)PF.JUSTIFY;
									else group[g_level].ParaFlags |= (int)PF.LEFT;
							}
							ReadFontStyles( html );
						}
						else
						{
							// The header's end tag lowers the level and clears the alignment
							// there.
							if( html.GroupLevel > 0 ) html.GroupLevel--;
							g_level = html.GroupLevel;
							group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY) );
						}
					}
					#endregion <h1> - <h7>

					#region <a>
					else if( OurCmp( html.CurWord, "a" ) == true )
					{
						if( html.GroupBegin == true )
						{
							// Pending text is flushed so it does not become part of the link.
							li_cnt = html.CtrlArgs.Length;
							if( SendHtmlText( html ) == false ) return 1;
							// A new <a> while an anchor is still open at this level closes that
							// anchor first. An empty anchor receives a field char, so the field is
							// never empty.
							if( group[g_level].InAnchor == true )
							{
								if( html.AnchorTextFound == false )
								{
									html.OutBuf += (char)eKey.FIELD;
									html.OutBufLen++;
									if( SendHtmlText( html ) == false ) return 1;
								}
								if( html.EleLevel[0] > 0 ) html.EleLevel[0]--;
								if( html.GroupLevel > 0 ) html.GroupLevel--;
								g_level = html.GroupLevel;
							}
							// The HREF is hex-decoded unless the UTF8_ESC flag is set, and then
							// reported through FireLinkUrl.
							bln = ExtractHtmlAttrib( html.CtrlArgs, "HREF", out e.TempString );
							if( bln == true )
							{
								if( True( e.HtsFlags & (int)eHTS.UTF8_ESC ) == false ) XlateHexChars(ref e.TempString);
								e.FireLinkUrl(e.TempString);
							}
							ReadFontStyles( html );
							// The whole tag argument string becomes the field code, with &amp;
							// turned back into &. Without HREF it is a named anchor, with no link
							// style.
							html.FieldId   = 14;  // flLInk = flLINK + flHIDE; // 14
							html.FieldCode = html.CtrlArgs;
							html.FieldCode = html.FieldCode.Replace( "&amp;", "&" );
							if( bln == true )
							{
								group[g_level].TextColor = e.LinkColor;
								group[g_level].style |= (int)MYF.LINK | e.LinkStyle;
								group[g_level].InLinkAnchor = true;
							}
							group[g_level].InAnchor = true;
							html.AnchorTextFound = false;
							// EleLevel[0] counts the open anchors.
							html.EleLevel[0]++;
						}
						if( html.GroupEnd == true )
						{
							// </a> acts only when an anchor is open and there is a level to lower.
							// CanDescend decides whether the level is actually lowered.
							if( html.EleLevel[0] > 0 && html.GroupLevel > 0 )
							{
								if( html.AnchorTextFound == false )
								{
									html.OutBuf += (char)eKey.FIELD;
									html.OutBufLen++;
									if( SendHtmlText( html ) == false ) return 1;
								}
								if( CanDescend( html ) == true ) html.GroupLevel--;
								html.EleLevel[0]--;
								html.FieldId   = 0;
								html.FieldCode = "";
							}
						}
					}
					#endregion <a>

					#region <ssfield>
					else if( OurCmp( html.CurWord, "ssfield" ) == true )
					{
						if ( html.GroupBegin == true )
						{
							if( SendHtmlText( html ) == false ) return 1;
							html.FieldId   = 0;
							html.FieldCode = "";
							// Only PageNo and PageCount names create a field. Their code attribute
							// becomes the field code.
							if( ExtractHtmlAttrib( html.CtrlArgs, "name", out e.TempString ) == true )
							{
								if( strcmpi( e.TempString, "PageNo" ) == 0 ) html.FieldId = 1;// flPAGENO;
								else if( strcmpi( e.TempString, "PageCount" ) == 0 ) html.FieldId = 5;// flPAGECOUNT;
							}
							if ( html.FieldId > 0 )
							{
								if ( ExtractHtmlAttrib( html.CtrlArgs, "code", out e.TempString ) == true )
								{
									html.FieldCode = e.TempString;
								}
							}
						}
						else
						{
							// The end tag flushes the field's text and clears the field state.
							if( SendHtmlText( html ) == false ) return 1;
							html.FieldId   = 0;
							html.FieldCode = "";
						}
					}
					#endregion <ssfield>

					#region <font>
					else if( OurCmp( html.CurWord, "font" ) == true )
					{
						hc.ClsHtmlGroup pg;
						// pg is the group at the current level, which is the font tag's own level.
						pg = group[html.GroupLevel];
						if ( html.GroupBegin == true )
						{
							// The font state is pushed so </font> can restore it with
							// PopFontStack.
							PushFontStack( html );
							SetStyleInfo( html, html.GroupLevel );
							if ( ExtractHtmlAttrib( html.CtrlArgs, "color", out e.TempString ) == true )
							{
								pg.TextColor = ExtractColor( e.TempString );
							}
							else if ( ( pg.StyPropUsed & (int)ePROP.COLOR )> 0 ) pg.TextColor = pg.StyColor;
							if( ExtractHtmlAttrib( html.CtrlArgs, "face", out e.TempString ) == true )
							{
								bln = true;
								// Only the first font family is used: "Arial, Helvetica" gives
								// "Arial". Inside pre, a face is accepted only if it is installed.
								li_cnt = e.TempString.IndexOf( "," );
								if( li_cnt > 0 ) e.TempString = e.TempString.Substring( 0, li_cnt );
								if ( group[g_level].font == (int)MYF.PRE )
									if( tern.TerIsAvailableFont( e.TempString ) == false ) bln = false;
								if ( bln == true ) pg.FontFace = e.TempString;
							}
							// A relative size is added to BaseFontSize and is held at 1 or more
							// when the offset is nonzero: base 3 with "+2" gives 5, and with "-5"
							// gives 1. An absolute size n is stored as 100 + n, at least 101:
							// size="3" gives 103 and size="0" gives 101.
							if( ExtractHtmlAttrib( html.CtrlArgs, "size", out e.TempString ) == true )
							{
								if( e.TempString.Length > 0 &&
									( e.TempString[0] == '-' || e.TempString[0] == '+' ) )
								{
									li_ix = ToInt( e.TempString.Substring(1) );
									if( e.TempString[0] == '-' ) li_ix = -li_ix;
									bln = false;
									pg.FontSize = e.BaseFontSize + li_ix;
									if( pg.FontSize < 1 && Math.Abs(li_ix) > 0 ) pg.FontSize = 1;
								}
								else
								{
									pg.FontSize = 100 + ToInt( e.TempString );
									if( pg.FontSize <= 100 ) pg.FontSize = 101;
								}
								// PointSize is cleared so the new HTML size takes effect.
								pg.PointSize = 0;
							}
							else bln = true;
							ReadFontStyles( html );
						}
						else                  /** </font> **/
						{
							PopFontStack( html );
							if( html.GroupLevel > 0 && CanDescend( html ) == true ) html.GroupLevel--;
						}
					}
					#endregion <font>

					#region <span>
					else if( OurCmp( html.CurWord, "span" ) == true )
					{
						hc.ClsHtmlGroup pg;
						pg = group[html.GroupLevel];
                        if ( html.GroupBegin == true )
                        {
                            li_cnt = 0;
							if ( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
							{
								// A span height becomes the parent level's paragraph height.
								if ( ExtractSpanStyleAttrib( ssStyle, "height", out ssTmp2 ) == true )
								{
									li_cnt = SizeToTwips( ssTmp2, true, true,  ref isClippedY );
								}
							}
							if ( li_cnt > 0 && g_level > 0 ) group[g_level-1].ParaHeight = li_cnt;

							// A span's dir sets the character flow. Without dir the flow is
							// cleared.
							if ( ExtractHtmlAttrib( html.CtrlArgs, "dir", out e.TempString ) == true )
							{
								if ( OurCmp( e.TempString, "rtl" ) == true )
									group[g_level].CharFlow = (int)eCDIR.RTL ;
								else if ( strcmpi( e.TempString, "ltr" ) == 0 )
									group[g_level].CharFlow = (int)eCDIR.LEFT ;
							}
							else group[g_level].CharFlow = 0;

							// The font state is saved for </span>, then stylesheet and style
							// attributes are applied to the span's level.
							PushFontStack( html );
							SetStyleInfo( html, html.GroupLevel );
							ReadFontStyles( html );

						}
						else                  /** </span> **/
						{
							PopFontStack( html );
							if( html.GroupLevel > 0 && CanDescend( html ) ) html.GroupLevel--;
						}
					}
					#endregion <span>

					#region <form>
					else if( OurCmp( html.CurWord, "form" ) == true && e.InRtfToHtml == false)
					{
						if( html.GroupBegin == true )
						{
							if( TerminatePrevLine( html, true ) == false ) return 1;
							// Forms are handled only when not converting RTF to HTML. Each form
							// takes the next slot, and the array grows when full.
							if( e.TotalForms >= e.MaxForms) ExpandForms();
							html.CurForm = e.TotalForms;
							e.TotalForms++;
							hc.ClsForm tf = new hc.ClsForm().init();
							e.form[html.CurForm] = tf;
							// METHOD="GET" gives 0 and any other method gives 1. Without the
							// attribute, the value ClsForm.init leaves is kept.
							if( ExtractHtmlAttrib( html.CtrlArgs, "METHOD", out e.TempString ) == true )
							{
								if( OurCmp( e.TempString, "GET" ) == true ) 
									tf.method = 0;
								else 
									tf.method = 1; // POST
							}
							if( ExtractHtmlAttrib( html.CtrlArgs, "ACTION", out e.TempString ) == true )
							{
								tf.action = e.TempString;
							}
							// An empty NAME counts as no name.
							tf.name = null;
							if( ExtractHtmlAttrib( html.CtrlArgs, "NAME", out e.TempString ) == true )
							{
								if( e.TempString.Length > 0 ) 
								{
									tf.name = e.TempString;
								}
							}
							group[g_level].AuxFlags |= (int)eMISC.FORM_CELL;
						}
						else
						{
							// At </form>, if the paragraph has already ended but the form owns a
							// visible field, ParaEnded is cleared so TerminatePrevLine still emits
							// the form's paragraph.
							if( html.CurForm >= 0 )
							{
								group[g_level].ParaAux1Id = html.CurForm;
								if( html.ParaEnded == true )
								{
									for( ii=0; ii<e.TotalFields; ii++ )
									{
										if( e.InField[ii].FormId == html.CurForm &&
											e.InField[ii].type != (int)eFIELD.HIDDEN ) break;
									}
									if( ii < e.TotalFields ) html.ParaEnded = false;
								}
							}
							if( SendHtmlText( html ) == false ) return 1;
							if( TerminatePrevLine( html, true ) == false ) return 1;
							// The form is added to the script object when one exists. After that,
							// no form or field is current.
							if( e.ScriptObject != 0 ) AddFormToScript( html.CurForm );
							if( html.GroupLevel > 0 ) html.GroupLevel--;
							html.CurForm  = -1;
							html.CurField = -1;
						}
					}
					#endregion <form>

					#region <input>
					else if( OurCmp( html.CurWord, "input" ) == true && html.GroupBegin == true )
					{
						// An input outside a form uses the default form, which is created on first
						// use and marked IsDefForm.
						if( html.CurForm < 0 )
						{
							for( ii=0; ii<e.TotalForms; ii++ )
							{
								if( e.form[ii].IsDefForm == true ) break;
							}
							if( ii < e.TotalForms ) html.CurForm = ii;
							else
							{
								if( e.TotalForms >= e.MaxForms) ExpandForms();
								html.CurForm = e.TotalForms;
								e.TotalForms++;
								hc.ClsForm tf = new hc.ClsForm().init();
								e.form[html.CurForm] = tf;
								tf.name = null;
								tf.IsDefForm = true;
							}
						}
						// The fields array is grown before the new slot is taken.
						if( e.TotalFields >= e.MaxFields) ExpandFields();
						hc.ClsField fd;
						fd = e.InField[e.TotalFields];
						if( e.TotalFields < e.MaxFields)
						{
							html.CurField = e.TotalFields;
							e.TotalFields++;
							hc.ClsField tf = new hc.ClsField().init();
							e.InField[html.CurField] = tf;

							fd = tf;
							fd.FormId = html.CurForm;
							fd.CtlId  = e.NextFieldId;
							// FieldNo numbers the fields within their form, and CtlId numbers them
							// across the whole document.
							fd.FieldNo = e.form[html.CurForm].FieldCount;
							e.form[html.CurForm].FieldCount++;
							e.NextFieldId++;
							if( ExtractHtmlAttrib( html.CtrlArgs, "TYPE", out e.TempString ) == true )
							{
								if( OurCmp( e.TempString, "TEXT" ) == true )          fd.type = (int)eFIELD.TEXT;
								else if( OurCmp( e.TempString, "CHECKBOX" ) == true ) fd.type = (int)eFIELD.CHECK;
								else if( OurCmp( e.TempString, "RADIO" ) == true )    fd.type = (int)eFIELD.RADIO;
								else if( OurCmp( e.TempString, "BUTTON" ) == true )   fd.type = (int)eFIELD.BUTTON;
								else if( OurCmp( e.TempString, "SUBMIT" ) == true )   fd.type = (int)eFIELD.BUTTON;
								else if( OurCmp( e.TempString, "RESET" ) == true )    fd.type = (int)eFIELD.RESET;
								else if( OurCmp( e.TempString, "HIDDEN" ) == true )   fd.type = (int)eFIELD.HIDDEN;
								else if( OurCmp( e.TempString, "PASSWORD" ) == true ) fd.type = (int)eFIELD.PASSWORD;
								else if( OurCmp( e.TempString, "IMAGE" ) == true ) fd.type = (int)eFIELD.IMBUTTON;
							}
							if( ExtractHtmlAttrib( html.CtrlArgs, "NAME", out e.TempString ) == true )
							{
								fd.name = e.TempString;
							}
							if( ExtractHtmlAttrib( html.CtrlArgs, "VALUE", out e.TempString ) == true )
							{
								ssTmp2 = e.TempString;
								XlateInputValue( html, ref ssTmp2 );
								fd.pData = ssTmp2;
							}
							if( ExtractHtmlAttrib( html.CtrlArgs, "SIZE", out e.TempString ) == true )
							{
								fd.size = ToInt( e.TempString );
							}
							else fd.size = 40;
							if( ExtractHtmlAttrib( html.CtrlArgs, "MAXLENGTH", out e.TempString ) == true )
							{
								fd.MaxLength = ToInt( e.TempString );
							}
							else fd.MaxLength = 0;
							// CHECKED marks the field checked unless its value is "no" or "false".
							if( ExtractHtmlAttrib( html.CtrlArgs, "CHECKED", out e.TempString ) == true )
							{
								if( strcmpi( e.TempString, "no" ) != 0 && strcmpi( e.TempString, "false" ) != 0 ) fd.iData = 1;
							}
							if( ExtractHtmlAttrib( html.CtrlArgs, "ONCLICK", out e.TempString ) == true )
							{
								fd.OnClick = e.TempString;
							}
							if( ExtractHtmlAttrib( html.CtrlArgs, "ONCHANGE", out e.TempString ) == true )
							{
								fd.OnChange = e.TempString;
							}
							// A hidden input sends no pending text and leaves the paragraph state
							// alone.
							if( fd.type != (int)eFIELD.HIDDEN )
							{
								if( SendHtmlText( html ) == false ) return 1;
							}
							// Alignment is cleared, and then set from a text-align in the style if
							// there is one.
							hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.CENTER|PF.RIGHT|PF.LEFT|PF.JUSTIFY) );
							if( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
								if( ExtractSpanStyleAttrib( ssStyle, "text-align", out e.TempString ) == true )
									if( OurCmp( e.TempString, "right" ) == true ) group[g_level].ParaFlags |= (int)PF.RIGHT;
									else if( OurCmp( e.TempString, "center" ) == true ) group[g_level].ParaFlags |= (int)PF.CENTER;
                                    else if( OurCmp( e.TempString, "justify" ) == true ) group[g_level].ParaFlags |= (int)PF.JUSTIFY;
									else group[g_level].ParaFlags |= (int)PF.LEFT;
							// ImportHtmlData inserts the control; a failure ends the method with
							// 2.
							if( ImportHtmlData( (int)ePARAGRAPH.FORM_ELE, group[g_level], group[g_level], null ) == false ) return 2;
							if( fd.type != (int)eFIELD.HIDDEN ) html.ParaEnded = false;
							html.CurField = -1;
						}
						// A field in the default form does not keep that form current. The next
						// control searches for it again.
						if( e.form[html.CurForm].IsDefForm == true ) html.CurForm = -1;
						if( html.GroupLevel > 0 ) html.GroupLevel--;
					}

					#endregion <input>

					#region <textarea>

					else if( OurCmp( html.CurWord, "textarea" ) == true && e.InRtfToHtml == false)
					{
						if( html.GroupBegin == true )
						{
							// The level holding the textarea is recorded as its inner object
							// level.
							group[g_level].InnerObjectLevel = g_level;
							if( SendHtmlText( html ) == false ) return 1;
							if( html.CurForm < 0 )
							{
								for( ii=0; ii<e.TotalForms; ii++ )
								{
									if( e.form[ii].IsDefForm == true ) break;
								}
								if( ii < e.TotalForms ) html.CurForm = ii;
								else
								{
									if( e.TotalForms >= e.MaxForms) ExpandForms();
									html.CurForm = e.TotalForms;
									e.TotalForms++;
									hc.ClsForm tf = new hc.ClsForm().init();
									e.form[html.CurForm] = tf;
									tf.name = null;
									tf.IsDefForm = true;
								}
							}
							if( e.TotalFields >= e.MaxFields) ExpandFields();
							hc.ClsField fd2 = e.InField[e.TotalFields];
							if( e.TotalFields < e.MaxFields)
							{
								html.CurField = e.TotalFields;
								e.TotalFields++;
								hc.ClsField tf = new hc.ClsField().init();
								e.InField[html.CurField] = tf;


								fd2 = tf;
								fd2.FormId = html.CurForm;
								fd2.CtlId  = e.NextFieldId;
								fd2.type   = (int)eFIELD.TEXTA;
								e.NextFieldId++;
								if( ExtractHtmlAttrib( html.CtrlArgs, "NAME", out e.TempString ) == true )
								{
									fd2.name = e.TempString;
								}
								if( ExtractHtmlAttrib( html.CtrlArgs, "ROWS", out e.TempString ) == true )
								{
									fd2.rows = ToInt( e.TempString );
								}
								else fd2.rows = 3;  // default rows
								if( ExtractHtmlAttrib( html.CtrlArgs, "COLS", out e.TempString ) == true )
								{
									fd2.cols = ToInt( e.TempString );
								}
								else fd2.cols = 40; // default cols
								// MaxLength comes from the area size: the defaults of 3 rows and
								// 40 columns give 3*40+1 = 121.
								fd2.MaxLength = fd2.rows * fd2.cols + 1;
								fd2.pData    = "";
								if( ExtractHtmlAttrib( html.CtrlArgs, "ONCLICK", out e.TempString ) == true )
								{
									fd2.OnClick = e.TempString;
								}
								if( ExtractHtmlAttrib( html.CtrlArgs, "ONCHANGE", out e.TempString ) == true )
								{
									fd2.OnChange = e.TempString;
								}
							}

							group[g_level].CopyCtrlArgs = html.CtrlArgs;
							// The begin tag's arguments are saved in the group for the end tag. A
							// new level is pushed for the textarea content.
							PushHtmlGroup( html );
							// PushHtmlGroup can replace html.group, so the local reference is
							// refreshed before it is used again.
							group = html.group;            // reposition group
							group[html.GroupLevel].InnerObjectLevel = html.GroupLevel;
						}
						else
						{
							if( html.CurForm >= 0 )
							{
								// At </textarea> the content text is flushed and the content level
								// is lowered.
								if( SendHtmlText( html ) == false ) return 1;
								if ( html.GroupLevel > 0 ) html.GroupLevel--;
								g_level = html.GroupLevel;
								// The saved begin-tag arguments are restored, so ImportHtmlData
								// builds the control from them. The text box height is then fitted
								// to the field.
								html.CtrlArgs = group[g_level].CopyCtrlArgs;
								if( ImportHtmlData( (int)ePARAGRAPH.FORM_ELE, group[g_level], group[g_level], null ) == false ) return 2;
								AdjustTextBoxHeight( html, e.InField[html.CurField] );
								html.CurField = -1;
							}
							if( html.GroupLevel > 0 ) html.GroupLevel--;
						}
					}
					#endregion <textarea>

					#region <select>
					else if( OurCmp( html.CurWord, "select" ) == true && e.InRtfToHtml == false)
					{
						if( html.GroupBegin == true )
						{
							if( html.CurForm < 0 )
							{
								for( ii=0; ii<e.TotalForms; ii++ )
								{
									if( e.form[ii].IsDefForm == true ) break;
								}
								if( ii < e.TotalForms ) html.CurForm = ii;
								else
								{
									if( e.TotalForms >= e.MaxForms) ExpandForms();
									html.CurForm = e.TotalForms;
									e.TotalForms++;
									hc.ClsForm tf = new hc.ClsForm().init();
									e.form[html.CurForm] = tf;
									tf.name = null;
									tf.IsDefForm = true;
								}
							}
							if( e.TotalFields >= e.MaxFields) ExpandFields();
							hc.ClsField fd3 = e.InField[e.TotalFields];
							if( e.TotalFields < e.MaxFields)
							{
								if( SendHtmlText( html ) == false ) return 1;
								html.CurField = e.TotalFields;
								e.TotalFields++;
								hc.ClsField tf = new hc.ClsField().init();
								e.InField[html.CurField] = tf;


								fd3 = tf;
								fd3.FormId = html.CurForm;
								fd3.CtlId  = e.NextFieldId;
								fd3.type   = (int)eFIELD.SELECT;
								// iData holds the index of the last option added. It starts at -1,
								// and the first option therefore gets index 0.
								fd3.iData    = -1; // selected item# (-1 - none)
								e.NextFieldId++;
								// The item array has one slot more than MaxItems.
								fd3.pItem    = new hc.ClsSelectItem[(int)eFIELD.TOP+1];
                                fd3.MaxItems = (int)eFIELD.TOP;
								if( ExtractHtmlAttrib( html.CtrlArgs, "NAME", out e.TempString ) == true )
								{
									fd3.name = e.TempString;
								}
								if( ExtractHtmlAttrib( html.CtrlArgs, "MULTIPLE", out e.TempString ) == true )
								{
									fd3.multiple = true;
								}
								// Without SIZE, a multiple-selection list shows 5 rows and a
								// single-selection list 1.
								if( ExtractHtmlAttrib( html.CtrlArgs, "SIZE", out e.TempString ) == true )
								{
									fd3.size = ToInt( e.TempString );
								}
								else
								{
									if( fd3.multiple == true ) fd3.size = 5;
									else fd3.size = 1;
								}
								if( ExtractHtmlAttrib( html.CtrlArgs, "ONCLICK", out e.TempString ) == true )
								{
									fd3.OnClick = e.TempString;
								}
								if( ExtractHtmlAttrib( html.CtrlArgs, "ONCHANGE", out e.TempString ) == true )
								{
									fd3.OnChange = e.TempString;
								}
							}
						}
						else
						{
							if( html.CurForm >= 0 )
							{
								if( SendHtmlText( html ) == false ) return 1;
								// The control is inserted at </select>, after all its options are
								// known.
								if( ImportHtmlData( (int)ePARAGRAPH.FORM_ELE, group[g_level], group[g_level], null ) == false ) return 2;
								html.CurField = -1;
							}
							if( html.GroupLevel > 0 ) html.GroupLevel--;
						}
					}
					#endregion <select>

					#region <option>
					else if( OurCmp( html.CurWord, "option" ) == true && html.GroupBegin == true && e.InRtfToHtml == false)
					{
						// An option is recorded only while a form and a select field are current.
						if( html.CurForm >= 0 && html.CurField >= 0 )
						{
							if( e.TotalFields >= e.MaxFields ) ExpandFields();
							hc.ClsField fd4 = e.InField[html.CurField];
							if( e.TotalFields < e.MaxFields)
							{
								if( SendHtmlText( html ) == false ) return 1;
								fd4.iData++;
								// When the item array is full it grows by eFIELD.TOP entries,
								// keeping one spare slot.
								if( fd4.iData >= fd4.MaxItems )
								{
									fd4.MaxItems += (int)eFIELD.TOP;
									fd4.pItem = ReAlloc( fd4.pItem, fd4.MaxItems+1);
								}
								// Each option starts with empty text.
								hc.ClsSelectItem fe = new hc.ClsSelectItem().init();
								fd4.pItem[fd4.iData] = fe;
								fe.pText = "";
								if( ExtractHtmlAttrib( html.CtrlArgs, "SELECTED", out e.TempString ) == true )
								{
									fe.selected = true;
								}
								if( ExtractHtmlAttrib( html.CtrlArgs, "value", out e.TempString ) == true )
								{
									fe.pValue = e.TempString;
								}
							}
						}
						if( html.GroupLevel > 0 ) html.GroupLevel--;
					}

					#endregion <option>

					#region <img>
					else if( OurCmp( html.CurWord, "img" ) == true && html.GroupBegin == true )
					{
						// ImportHtmlData inserts the picture from the img attributes; a failure
						// ends the method with 2.
						if( ImportHtmlData( (int)ePARAGRAPH.PICTURE, group[g_level], group[g_level], null ) == false ) return 2;
						if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion <img>

					#region <ol>, <ul>, <menu>, <dl>
					else if(
							( OurCmp( html.CurWord, "ol" ) == true )   ||
							( OurCmp( html.CurWord, "ul" ) == true )   ||
							( OurCmp( html.CurWord, "menu" ) == true ) ||
							( OurCmp( html.CurWord, "dl" ) == true )   ||
							( OurCmp( html.CurWord, "dir" ) == true ) )
					{
						if( html.GroupBegin == true )
						{
							bool marg_set = false, fd_set = false;
							bool mtop_given = false;
							bool list_margin;
							int ss_dot, mtop;

							ss_dot = 0;
							// A list opened inside a list (InPara) gets no top margin. A style
							// margin-top of 0 removes it too.
							InPara = false;
							if( g_level > 0 && group[g_level].ListType > 0 ) InPara = true;  // nested list

							hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)(PF.BORDERS|PF.SHADING) );
							list_margin = InPara == true ? false : true;
							if( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
							{
								if( ExtractSpanStyleAttrib( ssStyle, "margin-top", out ssTmp2 ) == true )
								{
									mtop = SizeToTwips( ssTmp2, true, true,  ref mtop_given);
									if( mtop == 0 ) list_margin = false;
								}
							}
							group[g_level].ListMargin = list_margin;
							// The previous line is ended with or without a list margin before the
							// list's own styles are applied.
							if( TerminatePrevLine2( html, list_margin, true ) == false ) return 1;

							SetStyleInfo( html, g_level );
							// li_ix holds the list kind. It is stored as ListType and in the
							// list-type bits of AuxFlags.
							if( OurCmp( html.CurWord, "ol" ) == true ) li_ix = (int)eLIST.DECIMAL;
							else if( OurCmp( html.CurWord, "ul" ) == true ) li_ix = (int)eLIST.BULLET;
							else if( OurCmp( html.CurWord, "menu" ) == true ) li_ix = (int)eLIST.MENU;
							else if( OurCmp( html.CurWord, "dl" ) == true ) li_ix = (int)eLIST.DEFINITION;
							else li_ix = (int)eLIST.DIR;
							if( li_ix == (int)eLIST.DECIMAL ) SetFlagListType( ref group[g_level].AuxFlags, (int)eLIST.DECIMAL );
							else if( li_ix == (int)eLIST.BULLET ) SetFlagListType( ref group[g_level].AuxFlags, (int)eLIST.BULLET );
							else if( li_ix == (int)eLIST.MENU ) SetFlagListType( ref group[g_level].AuxFlags, (int)eLIST.MENU );
							else if( li_ix == (int)eLIST.DEFINITION ) SetFlagListType( ref group[g_level].AuxFlags, (int)eLIST.DEFINITION );
							else if( li_ix == (int)eLIST.DIR ) SetFlagListType( ref group[g_level].AuxFlags, (int)eLIST.DIR );

							group[g_level].ListNumType = li_ix == (int)eLIST.DECIMAL ? 0 : 23; //MSBullet
							// Stylesheet list settings take precedence over a type attribute.
							// Numbered type values match case-sensitively: "A", "a", "I" and "i".
							if( True( group[g_level].StyProp2Used & (int)ePROP2.LIST ) )
							{
								if ( li_ix == (int)eLIST.BULLET )
								{
									ss_dot = group[g_level].sty.BltChar;
									fd_set = true;
								}
								else if ( li_ix == (int)eLIST.DECIMAL )
									group[g_level].ListNumType = group[g_level].sty.ListType;
							}
							else if( li_ix == (int)eLIST.DECIMAL && ExtractHtmlAttrib( html.CtrlArgs, "type", out ssTmp2 ) == true )
							{
								if( ssTmp2 == "A" ) group[g_level].ListNumType = (int)eLTYP.ALPHAUC;
								else if( ssTmp2 == "a" ) group[g_level].ListNumType = (int)eLTYP.ALPHALC;
								else if( ssTmp2 == "I" ) group[g_level].ListNumType = (int)eLTYP.ROMANUC;
								else if( ssTmp2 == "i" ) group[g_level].ListNumType = (int)eLTYP.ROMANLC;
							}
							else if( li_ix == (int)eLIST.BULLET && ExtractHtmlAttrib( html.CtrlArgs, "type", out ssTmp2 ) == true )
							{
								fd_set = true;
								if( strcmpi( ssTmp2, "disc" ) == 0 ) ss_dot = (int)eLIST_TYPE.BULLET_DISC;
								else if( strcmpi( ssTmp2, "circle" ) == 0 ) ss_dot = (int)eLIST_TYPE.BULLET_HOLLOW;
								else if( strcmpi( ssTmp2, "square" ) == 0 ) ss_dot = (int)eLIST_TYPE.BULLET_LINE;
								else fd_set = false;
							}
							group[g_level].ListStart = (int)eLIST_PARAM.START;
							// A start attribute sets the first number, only for numbered lists.
							if ( li_ix == (int)eLIST.DECIMAL && ExtractHtmlAttrib( html.CtrlArgs, "start", out ssTmp2 ) == true )
							{		
								group[g_level].ListStart = ToInt( ssTmp2 );
							}

							// The bullet format starts from the group's text. Stylesheet face,
							// size and color can replace it, and the style attribute below can
							// adjust it further.
							html.BltColor  = group[g_level].TextColor;
							html.BltSize   = SizeToPointSize( group[g_level].FontSize, group[g_level].PointSize, 0 ); 
							html.BltStyle  = group[g_level].style;
							html.BltFontFace = group[g_level].FontFace;
							if( True( group[g_level].StyPropUsed & (int)ePROP.FACE ) ) html.BltFontFace = group[g_level].FontFace;
							if( True( group[g_level].StyPropUsed & (int)ePROP.TSIZE ) ) html.BltSize = group[g_level].PointSize;
							if( True( group[g_level].StyPropUsed & (int)ePROP.COLOR ) )  group[g_level].BulletColor = group[g_level].StyColor;

							if( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
							{
								// list-style-type maps to a number format for numbered lists and
								// to a bullet character for bullet lists.
								if( ExtractSpanStyleAttrib( ssStyle, "list-style-type", out e.TempString ) == true )
								{
									if( li_ix == (int)eLIST.DECIMAL )
									{
										if( strcmpi( e.TempString, "lower-roman" ) == 0 ) group[g_level].ListNumType = (int)eLTYP.ROMANLC;
										else if( strcmpi( e.TempString, "upper-roman" ) == 0 ) group[g_level].ListNumType = (int)eLTYP.ROMANUC;
										else if( strcmpi( e.TempString, "lower-alpha" ) == 0 ) group[g_level].ListNumType = (int)eLTYP.ALPHALC;
										else if( strcmpi( e.TempString, "upper-alpha" ) == 0 ) group[g_level].ListNumType = (int)eLTYP.ALPHAUC;
										else if( strcmpi( e.TempString, "lower-latin" ) == 0 ) group[g_level].ListNumType = (int)eLTYP.ALPHALC;
										else if( strcmpi( e.TempString, "upper-latin" ) == 0 ) group[g_level].ListNumType = (int)eLTYP.ALPHAUC;
										else if( strcmpi( e.TempString, "decimal-leading-zero" ) == 0 ) group[g_level].ListNumType = (int)eLTYP.ZERO;
										else if( strcmpi( e.TempString, "none" ) == 0 ) group[g_level].ListNumType = 255; // no number/bullet
										else group[g_level].ListNumType = 0; // decimal
									}
									if( li_ix == (int)eLIST.BULLET )
									{
										if( strcmpi( e.TempString, "disc" ) == 0 ) ss_dot = (int)eLIST_TYPE.BULLET_DISC;
										else if( strcmpi( e.TempString, "circle" ) == 0 ) ss_dot = (int)eLIST_TYPE.BULLET_DISC;
										else if( strcmpi( e.TempString, "square" ) == 0 ) ss_dot = (int)eLIST_TYPE.BULLET_LINE;
										else ss_dot = (int)eLIST_TYPE.BULLET_DISC;
										fd_set = true;
									}
								}
								if( ExtractSpanStyleAttrib( ssStyle, "text-indent", out e.TempString ) == true )
								{
									ExtractHtmlIndent( html, ssStyle, ref group[g_level].LeftIndent, ref group[g_level].RightIndent, ref group[g_level].FirstIndent, ref DivHsp );
									marg_set = true;
								}
								if( ExtractSpanStyleAttrib( ssStyle, "text-align", out e.TempString ) == true )
									if( OurCmp( e.TempString, "right" ) == true ) group[g_level].ParaFlags |= (int)PF.RIGHT;
									else if( OurCmp( e.TempString, "center" ) == true ) group[g_level].ParaFlags |= (int)PF.CENTER;
                                    else if( OurCmp( e.TempString, "justify" ) == true ) group[g_level].ParaFlags |= (int)PF.JUSTIFY;
									else group[g_level].ParaFlags |= (int)PF.LEFT;
								if( ExtractSpanStyleAttrib( ssStyle, "font-family", out e.TempString ) == true )
								{
									html.BltFontFace = e.TempString;
								}
								// Only sizes ending in "pt" are used for bullets: "12pt" gives 12,
								// and any other unit is ignored.
								if( ExtractSpanStyleAttrib( ssStyle, "font-size", out e.TempString ) == true )
								{
									li_cnt = e.TempString.Length;
									if( li_cnt > 1 && OurCmp( e.TempString.Substring(li_cnt-2), "pt" ) )
									{
										e.TempString = e.TempString.Substring(0, li_cnt - 2);
										html.BltSize = ToInt( e.TempString );
									}
								}
								if( ExtractSpanStyleAttrib( ssStyle, "font-style", out e.TempString ) == true )
								{
									if( OurCmp( e.TempString, "italic" ) == true ) html.BltStyle |= (int)MYF.ITALIC;
								}
								if( ExtractSpanStyleAttrib( ssStyle, "font-weight", out e.TempString ) == true )
								{
									if( OurCmp( e.TempString, "bold" ) == true ) html.BltStyle |= (int)MYF.BOLD;
								}
								if( ExtractSpanStyleAttrib( ssStyle, "font-decoration", out e.TempString ) == true )
								{
									if( OurCmp( e.TempString, "underline" ) == true ) html.BltStyle |= (int)MYF.UNDERLINE;
								}
								if( ExtractSpanStyleAttrib( ssStyle, "color", out e.TempString ) == true )
								{
									group[g_level].BulletColor = ExtractColor( e.TempString );
								}
							}
							group[g_level].ListType = li_ix;
							// The list starts with counter 1, and its own level becomes the list
							// group that li tags refer to.
							group[g_level].ListCounter = 1;
							group[g_level].ListGroupIndex = html.GroupLevel;
							if( li_ix == (int)eLIST.MENU ) group[g_level].font = (int)MYF.MENU;
							else if( li_ix == (int)eLIST.DIR ) group[g_level].font = (int)MYF.DIR;
							else group[g_level].font = 0;
							// ListLevel counts nesting depth and is held at 7 or less.
							group[g_level].ListLevel++;
							if( group[g_level].ListLevel > 7 ) group[g_level].ListLevel = 7;

							// Numbered and bullet lists are backed by an editor list definition,
							// which a first-level list creates. The name passed is "HTML-List"
							// plus ListCount, so the third top-level list is "HTML-List3".
							if( li_ix == (int)eLIST.DECIMAL || li_ix == (int)eLIST.BULLET ) 
							{
								if( group[g_level].ListLevel == 1 )
								{
									html.ListCount++;
									GetNewListName( html.ListCount, out ssTmp2 );
									ssTmp2 = "HTML-List" + html.ListCount.ToString();
									group[g_level].ListId = tern.TerEditList( true, 0, false, ssTmp2, true, 0 );
									group[g_level].ListOrId = tern.TerEditListOr( true, 0, false, group[g_level].ListId, false, 0 );
								}
								ssTmp2 = "";
								// A numbered level's text is "~n~." for level n, for example
								// "~2~." at level 2. A bullet level's text is the bullet
								// character.
								if( li_ix == (int)eLIST.DECIMAL )
								{
									ssTmp2 = "~" + group[g_level].ListLevel.ToString() + "~.";
								}
								else
								{
									if( fd_set == false )
									{
										// Without an explicit bullet, level 1 uses a disc and
										// levels 3 and deeper use BULLET_LINE. The HEB_LIST flag
										// forces a disc at every level.
										switch( group[g_level].ListLevel )
										{
											case 1: ss_dot = (int)eLIST_TYPE.BULLET_DISC; break;
											case 2: ss_dot = 2; break;
											case 3: ss_dot = (int)eLIST_TYPE.BULLET_LINE; break;
											default: ss_dot = (int)eLIST_TYPE.BULLET_LINE; break;
										}
                                        if ( True( e.HtsFlags & (int)eHTS.HEB_LIST ) )
                                            ss_dot = (int)eLIST_TYPE.BULLET_DISC;
                                    }
									if( ss_dot == (int)eLIST_TYPE.BULLET_OFF ) ss_dot = (int)eLIST_TYPE.BULLET_BLANK;
									ssTmp2 = new string( (char)ss_dot, 1 );
								}
								tern.TerEditListLevel( true, group[g_level].ListId, group[g_level].ListLevel-1,
													group[g_level].ListStart, group[g_level].ListNumType, 0, ssTmp2, 0, 0 );
								// For bullets, every deeper level up to 9 is given the same bullet
								// as this one.
								if( li_ix == (int)eLIST.BULLET )
								{
									// simulate hanging circle/square bullet
									for( ii = group[g_level].ListLevel + 1; ii <= 9; ii++ )
									{
										tern.TerEditListLevel( true, group[g_level].ListId, ii-1,
													group[g_level].ListStart, group[g_level].ListNumType, 0, ssTmp2, 0, 0 );
									}
								}
							}

							// Without a text-indent in the style, the indent is worked out from
							// the depth in steps of 260 twips. A first-level ul whose InitIndent
							// is 0 gets 260 + 260 = 520. At level 2 with no stylesheet margin it
							// gets 520 + 260 + 260 = 1040. Definition lists skip the last 260.
							if( marg_set == false )
							{
								int lm;
								lm = True( group[g_level].StyPropUsed & (int)ePROP.NOSPACE ) ? group[g_level].sty.LeftIndent : 0;
								group[g_level].FirstIndent = 0;
								if( group[g_level].ListLevel == 1 ) group[g_level].InitIndent = group[g_level].LeftIndent;
								group[g_level].LeftIndent  = 260*group[g_level].ListLevel + group[g_level].InitIndent;
								if( group[g_level].ListLevel > 1 ) group[g_level].LeftIndent += (group[g_level].ListLevel-1)*260;
								if( group[g_level].ListLevel > 1 ) group[g_level].LeftIndent += lm;
								if( li_ix != (int)eLIST.DEFINITION ) group[g_level].LeftIndent += 260;
							}
							group[g_level].ListIndent    = group[g_level].LeftIndent;
							// The gap from the list edge to the number is 260 at the first level.
							// Deeper levels add 520 to the parent's margin and adjustment: a
							// parent at 260 with adjustment 0 gives 780.
							if ( group[g_level].ListLevel == 1 || g_level == 0 )
								group[g_level].ListMarginLeft = 260; // initial left margin between list border and list-nr start pos
							else
							{
								group[g_level].ListMarginLeft = group[g_level-1].ListMarginLeft + group[g_level-1].ListMarginLeftAdj + 520;
							}
							group[g_level].ListMarginLeftAdj = 0;
							// No item text is pending yet, so a list end or a new item right after
							// this does not force a paragraph.
							group[g_level].ListTextWritten = true;
							SetFlagListLevel( ref group[g_level].AuxFlags, group[g_level].ListLevel );
						}
						else
						{
							// At the list end, an item that wrote no text still gets its
							// paragraph. It is marked LIST1_NP unless the level is in address
							// mode.
							li_ref = group[g_level].ListGroupIndex;
							if( group[li_ref].ListTextWritten == false )
							{
								if( False( group[g_level].ParaFlags & (int)PF.ADDRESS ) )
									group[g_level].ParaFlags |= (int)PF.LIST1_NP;
								html.ParaEnded = false;
							}
							if( TerminatePrevLine2( html, false, true ) == false ) return 1;
							group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)PF.LIST1_NP );
							if( html.GroupLevel > 0 ) html.GroupLevel--;
							g_level = html.GroupLevel;
							// The enclosing list's pending-text state is cleared, but only when
							// its index is a valid level at or below the current one.
							li_ref = group[g_level].ListGroupIndex;
							if( li_ref >= 0 && li_ref <= g_level ) group[li_ref].ListTextWritten = true;
						}
					}
					#endregion <ol>, <ul>, <menu>, <dl>

					#region <li>
					else if( OurCmp( html.CurWord, "li" ) == true && html.GroupBegin == true )    // insert bullet, decimal word
					{
						// li_ref is the level of the list group, and li_ix is the list kind seen
						// at this level.
						li_ref = group[g_level].ListGroupIndex;
						li_ix = group[g_level].ListType;

						// A previous item that wrote no text is still closed as its own paragraph.
						if( group[li_ref].ListTextWritten == false && group[li_ref].ListCounter > 1 )
						{
							if( False( group[g_level].ParaFlags & (int)PF.ADDRESS ) )
								group[g_level].ParaFlags |= (int)PF.LIST1_NP;
							html.ParaEnded = false;
						}
						if( TerminatePrevLine2( html, false, true ) == false ) return 1;
						group[g_level].ParaFlags = hc.ResetUintFlag( ref group[g_level].ParaFlags, (int)PF.LIST1_NP );
						group[g_level].SpaceBefore  = 
						group[g_level].SpaceAfter   =
						group[g_level].SpaceBetween = 0;
						group[g_level].style = 0;
						SetStyleInfo( html, g_level );
						group[g_level].AuxFlags |= (int)eMISC.LI;
						group[g_level].BulletColor = CalvoTia.TE.tc.CLR_BLACK;

						// The ADDRESS bit is both requested and scheduled for reset for the item's
						// paragraph.
						html.SetParaFlags  |= (int)PF.ADDRESS;
						html.ResetParaFlags |= (int)PF.ADDRESS;

						html.BltColor  = group[g_level].TextColor;
						html.BltSize   = SizeToPointSize( group[g_level].FontSize, group[g_level].PointSize, 0);
						html.BltStyle  = group[g_level].style;
						html.BltFontFace = group[g_level].FontFace;

						if( True( group[g_level].StyPropUsed & (int)ePROP.FACE ) ) html.BltFontFace   = group[g_level].FontFace ;
						if( True( group[g_level].StyPropUsed & (int)ePROP.TSIZE ) ) html.BltSize = group[g_level].PointSize;
						if( True( group[g_level].StyPropUsed & (int)ePROP.COLOR ) )  group[g_level].BulletColor = group[g_level].StyColor;

						int lm, ti, bm; 
						lm = ti = bm = 0;
						if( ExtractHtmlAttrib( html.CtrlArgs, "style", out ssStyle ) == true )
						{
							// Here the fourth output of ExtractHtmlIndent goes to ti, and the
							// first-indent output goes to DivHsp.
							ExtractHtmlIndent( html, ssStyle, ref lm, ref bm, ref DivHsp, ref ti );
							if( ExtractSpanStyleAttrib( ssStyle, "text-align", out e.TempString ) == true )
								if( OurCmp( e.TempString, "right" ) == true ) group[g_level].ParaFlags |= (int)PF.RIGHT;
								else if( OurCmp( e.TempString, "center" ) == true ) group[g_level].ParaFlags |= (int)PF.CENTER;
                                else if( OurCmp( e.TempString, "justify" ) == true ) group[g_level].ParaFlags |= (int)PF.JUSTIFY;
								else group[g_level].ParaFlags |= (int)PF.LEFT;
							if( ExtractSpanStyleAttrib( ssStyle, "font-family", out e.TempString ) == true )
							{
								html.BltFontFace = e.TempString;
							}
							if( ExtractSpanStyleAttrib( ssStyle, "font-size", out e.TempString ) == true )
							{
								li_cnt = e.TempString.Length;
								if( li_cnt > 1 && OurCmp( e.TempString.Substring(li_cnt-2), "pt" ) )
								{
									e.TempString = e.TempString.Substring(0, li_cnt - 2);
									html.BltSize = ToInt( e.TempString );
								}
							}
							if( ExtractSpanStyleAttrib( ssStyle, "font-style", out e.TempString ) == true )
							{
								if( OurCmp( e.TempString, "italic" ) == true ) html.BltStyle |= (int)MYF.ITALIC;
							}
							if( ExtractSpanStyleAttrib( ssStyle, "font-weight", out e.TempString ) == true )
							{
								if( OurCmp( e.TempString, "bold" ) == true ) html.BltStyle |= (int)MYF.BOLD;
							}
							if( ExtractSpanStyleAttrib( ssStyle, "font-decoration", out e.TempString ) == true )
							{
								if( OurCmp( e.TempString, "underline" ) == true ) html.BltStyle |= (int)MYF.UNDERLINE;
							}
							if( ExtractSpanStyleAttrib( ssStyle, "color", out e.TempString ) == true )
							{
								group[g_level].BulletColor = ExtractColor( e.TempString );
							}
						}
						// Items inside a list set the indents on every level from the list group
						// up to this one, and copy this level's flags, spacing and style onto
						// them.
						if( li_ix > 0 )
						{
							int li_level;
							li_level = group[g_level].ListLevel - 1;
							int lmna = group[g_level].ListMarginLeft;
							int O = 360;

							if( g_level > 0 )
								group[g_level-1].ListMarginLeftAdj = lm;
							if( html.InRtlLocale == true && group[g_level].ParaFlow == (int)eCDIR.AUTO )
								group[g_level].ParaFlow = (int)eCDIR.LEFT;
							
							for( ii = li_ref; ii <= g_level; ii++ )
							{
								// Without style margins, each level takes the list indent with a
								// -325 hanging first line; bullets add 97, giving -228. With
								// margins, LeftIndent = lm + ListMarginLeft + ti + 360 and
								// FirstIndent = -ti - 360. For example, lm 200, margin 260 and ti
								// 0 give 820 and -360.
								if( lm == 0 && ti == 0 )
								{
									group[ii].LeftIndent  = group[li_ref].ListIndent;
									group[ii].FirstIndent = -325 - ti;
									if( group[g_level].ListType == (int)eLIST.BULLET ) group[ii].FirstIndent += 97;
								}
								else
								{
									group[ii].LeftIndent   = lm + lmna  + ti + O;
									group[ii].FirstIndent  = -  ti           - O;
								}
								group[ii].RightIndent      = bm;
								group[ii].AuxFlags         = group[g_level].AuxFlags;
								group[ii].BulletColor      = group[g_level].BulletColor;
								group[ii].ParaFlags        = group[g_level].ParaFlags;
								group[ii].ParaFlow         = group[g_level].ParaFlow;
								group[ii].SpaceBefore      = group[g_level].SpaceBefore;
								group[ii].SpaceAfter       = group[g_level].SpaceAfter;
								group[ii].SpaceBetween     = group[g_level].SpaceBetween;
								group[ii].style            = group[g_level].style;
							}
							group[li_ref].ListCounter++;
							// The new item has written no text yet.
							group[li_ref].ListTextWritten = false;
						}
						if( html.GroupLevel > 0 ) html.GroupLevel--;
						ii = html.GroupLevel;
						group[ii].ParaAftObject = group[ii].TextAftObject = false;
						// An li outside any list opens a bullet list through SetOpenList.
						if( li_ix == (int)eLIST.NONE ) SetOpenList( html, (int)eLIST.BULLET, false );
						html.ParaEnded = true;
					}
					#endregion <li>

					#region <dt>
					else if( OurCmp( html.CurWord, "dt" ) == true && html.GroupBegin == true )
					{
						li_ref = group[g_level].ListGroupIndex;
						li_ix = group[g_level].ListType;

						if( TerminatePrevLine( html, false ) == false ) return 1;
						// dt marks the level as a term in a definition list. Inside a list, the
						// levels get a 260-twip hanging first line and bold text.
						group[g_level].AuxFlags |= (int)(eMISC.DT|eMISC.DLIST);
						if( li_ix > 0 )
						{
							for( ii = li_ref; ii <= g_level; ii++ )
							{
								group[ii].FirstIndent = -260;
								group[ii].style      |= (int)MYF.BOLD;
								group[ii].AuxFlags   = group[g_level].AuxFlags;
							}
						}
						group[li_ref].ListCounter++;
						if( html.GroupLevel > 0 ) html.GroupLevel--;
						// A dt outside a list opens a definition list.
						if( li_ix == 0 ) SetOpenList( html, (int)eLIST.DEFINITION, true );
					}
					#endregion <dt>

					#region <dd>
					else if( OurCmp( html.CurWord, "dd" ) == true && html.GroupBegin == true )
					{
						li_ref = group[g_level].ListGroupIndex;
						li_ix = group[g_level].ListType;

						if( TerminatePrevLine( html, false ) == false ) return 1;
						// dd clears the term bit. Inside a list, the levels go back to no
						// first-line indent and non-bold text.
						group[g_level].AuxFlags = hc.ResetUintFlag( ref group[g_level].AuxFlags, (int)eMISC.DT );
						group[g_level].AuxFlags |= (int)eMISC.DLIST;
						if( li_ix > 0 )
						{
							for( ii = li_ref; ii <= g_level; ii++ )
							{
								group[ii].FirstIndent = 0;
								group[ii].style      = hc.ResetUintFlag( ref group[ii].style, (int)MYF.BOLD );
								group[ii].AuxFlags   = group[g_level].AuxFlags;
							}
						}
						group[li_ref].ListCounter++;
						if( html.GroupLevel > 0 ) html.GroupLevel--;
						if( li_ix == 0 ) SetOpenList( html, (int)eLIST.DEFINITION, false );
					}
					#endregion <dd>

					#region <em>
					else if( OurCmp( html.CurWord, "em" ) == true )
					{
						// SetCharStyle applies the style on the begin tag and handles the end tag
						// itself.
						SetCharStyle( html, (int)MYF.ITALIC );
					}
					#endregion <em>

					#region <ins>,<u>
					else if( OurCmp( html.CurWord, "u" ) == true || OurCmp( html.CurWord, "ins" ) == true)
					{
						SetCharStyle( html, (int)MYF.UNDERLINE );
					}
					#endregion <ins>,<u>

					#region <strong>
					else if( OurCmp( html.CurWord, "strong" ) == true )
					{
						SetCharStyle( html, (int)MYF.BOLD );
					}
					#endregion <strong>

					#region <i>
					else if( OurCmp( html.CurWord, "i" ) == true )
					{
						SetCharStyle( html, (int)MYF.ITALIC );
					}
					#endregion <i>

					#region <b>
					else if( OurCmp( html.CurWord, "b" ) == true )
					{
						SetCharStyle( html, (int)MYF.BOLD );
					}
					#endregion <b>

					#region <sup>
					else if( OurCmp( html.CurWord, "sup" ) == true )
					{
						SetCharStyle( html, (int)MYF.SUP );
					}
					#endregion

					#region <sub>
					else if( OurCmp( html.CurWord, "sub" ) == true )
					{
						SetCharStyle( html, (int)MYF.SUB );
					}
					#endregion

					#region <strike>
					else if( OurCmp( html.CurWord, "strike" ) == true || OurCmp( html.CurWord, "s" ) == true || OurCmp( html.CurWord, "del" ) == true )
					{
						SetCharStyle( html, (int)MYF.STRIKE );
					}
					#endregion

					#region <cite>
					else if( OurCmp( html.CurWord, "cite" ) == true )
					{
						SetCharStyle( html, (int)MYF.ITALIC );
					}
					#endregion

					#region <tt>
					else if( OurCmp( html.CurWord, "tt" ) == true )
					{
						// These tags only select a font class on begin and lower the level on end.
						if( html.GroupBegin == true )
						{
							group[g_level].font = (int)MYF.TTY;
						}
						else if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion

					#region <dfn>
					else if( OurCmp( html.CurWord, "dfn" ) == true )
					{
						SetCharStyle( html, (int)MYF.BOLD );
					}
					#endregion

					#region <code>
					else if( OurCmp( html.CurWord, "code" ) == true )
					{
						if( html.GroupBegin == true )
						{
							group[g_level].font = (int)MYF.CODE;
						}
						else if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion

					#region <var>
					else if( OurCmp( html.CurWord, "var" ) == true )
					{
						if( html.GroupBegin == true )
						{
							group[g_level].font = (int)MYF.VAR;
						}
						else if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion

					#region <kbd>
					else if( OurCmp( html.CurWord, "kbd" ) == true )
					{
						if( html.GroupBegin == true )
						{
							group[g_level].font = (int)MYF.KBD;
						}
						else if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion

					#region <samp>
					else if( OurCmp( html.CurWord, "samp" ) == true )
					{
						if( html.GroupBegin == true )
						{
							group[g_level].font = (int)MYF.SAMP;
						}
						else if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion

					#region <hv>
					else if( OurCmp( html.CurWord, "hv" ) == true )
					{
						if( html.GroupBegin == true )
						{
							group[g_level].font = (int)MYF.HV;
						}
						else if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion

					#region <blockquote>
					else if( OurCmp( html.CurWord, "blockquote" ) == true )
					{
						if( TerminatePrevLine( html, true ) == false ) return 1;
						if( html.GroupBegin == true )
						{
							// Each blockquote adds 520 twips to the left indent through the
							// unconditional addition, and marks the level as a blockquote.
							group[g_level].font = (int)MYF.BLOCKQUOTE;
							group[g_level].StyPropUsed |= (int)ePROP.NOSPACE;
							if( False( group[g_level].StyPropUsed & (int)ePROP.NOSPACE ) )
								group[g_level].LeftIndent += 520;
							group[g_level].LeftIndent += 520;
							if( True( group[g_level].StyPropUsed & (int)ePROP.BKGD ) )
							{
								group[g_level].DivBkColor =
								group[g_level].ParaBkColor = group[g_level].StyBkColor;
								group[g_level].TextBkColor = hc.CLR_WHITE;
							}
							SetFlagMisc( ref group[g_level].AuxFlags, (int)eMISC.BLOCKQUOTE );
						}
						else if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion

					#region <address>
					else if( OurCmp( html.CurWord, "address" ) == true )
					{
						if( TerminatePrevLine( html, true ) == false ) return 1;
						if( html.GroupBegin == true )
						{
							group[g_level].font = (int)MYF.ADDRESS;
							SetFlagMisc( ref group[g_level].AuxFlags, (int)eMISC.ADDRESS );
						}
						else if( html.GroupLevel > 0 ) html.GroupLevel--;
					}
					#endregion

					#region ignore

					else
					{
						// An unknown begin tag lowers its level at once. The paragraph level's
						// IgnoredLevels counts these tags, and their end tags decrement it.
						if( html.GroupBegin == true && html.GroupLevel > 0 ) 
						{
							html.GroupLevel--;
							g_level = html.GroupLevel;
							group[html.ParaGroupLevel].IgnoredLevels++;
						}
						if( html.GroupEnd == true )
							group[html.ParaGroupLevel].IgnoredLevels--;
					}

					#endregion

				} // end else
				#endregion misc

				// After an end tag inside a div, if the level dropped below the level held on
				// entry into a group owned by another div, the level on entry is restored. Only
				// </div> may leave its div this way.
				if( html.GroupEnd == true && div_level > 0 && html.GroupLevel < org_level &&
					group[html.GroupLevel].DivGroup != div_level )
				{
					if( strcmpi( html.CurWord, "div" ) != 0 ) html.GroupLevel = org_level;
				}
			} // IsControl Word
			#endregion control words

			#region script
			else if( True( html.flags & 4 ) ) // script
			{
				// Script words go to the script builder only when the script's language was
				// accepted.
				if( html.IgnoreScript == false ) BuildScript( html.CurWord, false );
			}
			#endregion

			#region style
			else if( True( html.flags & 8 ) ) // style
			{
				// Style words are collected unless CSS1 handling is turned off.
				if( False( e.HtsFlags & (int)eHTS.NO_CSS1 ) )
					BuildStyleBuf( html, html.CurWord );
			}
			#endregion

			#region plain text
			else if( html.WordLen > 0 && html.IgnoreText == false )
			{
				// diff_code is true when the charset changed since the last word. It forces a
				// flush, so each run of text is sent with its own charset.
				int pre_char = html.NewCharSet;
				int cur_char = html.CurCharSet;
				bool diff_code = ( pre_char != cur_char ) ? true : false;
				char lc;
				lc = '\0';
				html.LineBreak = false;
				if( html.OutBufLen > 0 ) lc = html.OutBuf[html.OutBufLen-1];
				// Collapses a space across a word boundary: if the buffer ends with a space or
				// non-breaking space and the word starts with one, the buffer's last char is
				// removed. DelDblSpace holds for one word only.
				if( html.DelDblSpace == true && ( lc == ' ' || lc == (char)eCHR.SPC_NBRK ) )
				{
					if( html.CurWord[0] == ' ' || html.CurWord[0] == (char)eCHR.SPC_NBRK ) 
					{
						html.OutBufLen --;
						if( html.OutBuf.Length > 0 ) html.OutBuf = html.OutBuf.Substring( 0, html.OutBuf.Length-1);
					}
					html.DelDblSpace = false;
				}
				// Text is flushed when the buffer would pass 80 chars: 75 buffered plus a 10-char
				// word flushes first, then appends. Outside body and head nothing is flushed and
				// the text stays buffered.
				if( html.OutBufLen + html.WordLen > 80 || diff_code )
				{
					if( ( html.InBody == true || html.InHead == true ) && SendHtmlText( html ) == false ) return 1;
				}
				html.OutBuf += html.CurWord;
				html.OutBufLen += html.WordLen;
				html.CurCharSet = html.NewCharSet;
			}
			#endregion

			// 0 tells the caller to go on with the next token.
			return 0;
		} // ProcessHtmlControl
		#endregion ProcessHtmlControl

	}
}
#endregion namespace CalvoTia.HT
