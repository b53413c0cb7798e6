/*
 * Turns the HTML form field at `html.CurField` into a Windows Forms control placed in the
 * document. It also handles the controls' click events and parses the style strings and CSS sizes
 * used for that and for paragraph layout. `ImportHtmlField` reads the size and border from the
 * tag's style, builds the control and inserts it with `tern.TerInsertControl`. It then lets
 * `InitControl` load the field's starting value and adds the returned picture id to the text. The
 * event handlers find a field by matching its `ctl` against the sender across `e.InField`.
 * `ExtractHtmlAttrib2` keeps the last parsed argument string and its pairs in `AttrArgs`,
 * `AttrString` and `AttrValue`, so repeated lookups on the same string skip the rescan.
 * `SizeToTwips2` passes its work text through the shared `e.TempString1`.
 */
namespace CalvoTia.HT
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using static hc;
	internal partial class CIn:COp
	{
		/// <summary>
		/// Returns false only when inserting the control, importing the image or building the list
		/// fails, and true when no field is current or the type is not handled. `InHtmlRead`
		/// chooses between appending the object while the HTML is being read and inserting it
		/// through `TerInsertObjectId` with the given `repaint` flag.
		/// </summary>
		internal bool ImportHtmlField (ClsHtmlGroup group,bool InHtmlRead,bool repaint)
		   {
			ClsHtml html;
			ClsField fld;
			// A picture id of 0 from the insert calls below is treated as failure.
			int pict = 0;
			// A value of -1 means the style gave no size; only positive values later override the
			// computed defaults.
			int nWidth=-1;
			int nHeight=-1;
			string pStyle="";
			string OutText;
			// Used as is when the tag has no style attribute.
			BorderStyle bs=BorderStyle.Fixed3D;
			bool IsPercentage=false;

			html=group.html;

			//-----------------------------------------------------
			// Exit if we're not in form

			if (html.CurField<0)
			   return true;

			fld=e.InField [html.CurField];

			//-----------------------------------------------------
			// Get WIDTH attribute: either by percentage (20%), or
			// by absolute size (20 pixels)

			if (ExtractHtmlAttrib (html.CtrlArgs,"style",out pStyle))
			   {
				// Both sides start at the same nonzero value, so a style that names neither
				// border-top nor border-left ends up with FixedSingle. For example, "width:100px"
				// alone gives 20 and 20, so FixedSingle.
				int top_thickness=20;
				int left_thickness=20;
				if (ExtractSpanStyleAttrib (pStyle,"width",out OutText))
				   {
					// A percentage such as "50%" comes back from `SizeToTwips` as -50, so it
					// cannot pass the `nWidth>0` checks below.
					nWidth=SizeToTwips (OutText,true,true,ref IsPercentage);
					nWidth=TwipsToScrX (nWidth);
				   }
				if (ExtractSpanStyleAttrib (pStyle,"height",out OutText))
				   {
					nHeight=SizeToTwips (OutText,true,true,ref IsPercentage);
					nHeight=TwipsToScrX (nHeight);
				   }

				if (ExtractSpanStyleAttrib (pStyle,"border-top",out OutText))
				   {
					bool BorderFound;
					int BorderWidth;
					bool ColorFound;
					Color color;

					GetStyBorder (html,OutText,out BorderFound,out BorderWidth,out ColorFound,out color);
					// A border-top value in which `GetStyBorder` finds no border counts as zero
					// thickness.
					if (BorderFound)
					   top_thickness=BorderWidth;
					else
					   top_thickness=0;
				   }

				if (ExtractSpanStyleAttrib (pStyle,"border-left",out OutText))
				   {
					bool BorderFound;
					int BorderWidth;
					bool ColorFound;
					Color color;

					GetStyBorder (html,OutText,out BorderFound,out BorderWidth,out ColorFound,out color);
					if (BorderFound)
					   left_thickness=BorderWidth;
					else
					   left_thickness=0;
				   }

				// Both sides zero gives no border, equal nonzero sides give a single line, and
				// differing sides give 3D. For example, top 1 and left 2 gives Fixed3D.
				if (top_thickness==0 &&
				    left_thickness==0)
				   bs=BorderStyle.None;
				else if (top_thickness==left_thickness)
				   bs=BorderStyle.FixedSingle;
				else
				   bs=BorderStyle.Fixed3D;
			   }


			if (fld.type==FTYPE_TEXT)
			   {
				TextBox txtbox;

				txtbox=new TextBox ();
				fld.CtlName="TextBox";
				fld.ctl=txtbox;

				// The width comes from the group's style width, or else from the field size plus 3
				// characters; a width in the tag's own style overrides both. For example,
				// `SysCharWidth` 8 and size 20 gives 8*23 = 184.
				if (True (group.StyPropUsed & SPROP_WIDTH))
				   txtbox.Width=TwipsToScrX (group.sty.width);
				else
				   txtbox.Width=e.SysCharWidth*(fld.size+3);

				if (nWidth>0)
				   txtbox.Width=nWidth;

				// Center is tested first, so it wins when both paragraph flags are set.
				if (True (group.ParaFlags & (int)PF.CENTER))
				   txtbox.TextAlign=HorizontalAlignment.Center;
				else if (True (group.ParaFlags & (int)PF.RIGHT))
				   txtbox.TextAlign=HorizontalAlignment.Right;

				// The default height is 7/4 of a character height; for example, 16 gives 28.
				if (True (group.StyPropUsed & SPROP_HEIGHT))
				   txtbox.Height=TwipsToScrY (group.sty.height);
				else
				   txtbox.Height=e.SysCharHeight*7/4;

				if (nHeight>0)
				   txtbox.Height=nHeight;

				// The control is inserted before `MaxLength`, the border and the value are set. On
				// failure the method returns with `fld.ctl` already pointing at the new control.
				if ((pict=tern.TerInsertControl (fld.ctl,fld.CtlName,1,fld.CtlId,false))==0)
				   return false;
				if (fld.MaxLength>0)
				   txtbox.MaxLength=fld.MaxLength;
				txtbox.BorderStyle=bs;
				InitControl (fld);
			   } // TEXT

			else if (fld.type==FTYPE_RADIO)
			   {
				int i;
				RadioButton rdobut;

				// initialize any radio buttons earlier in the group that
				// have this name

				for (i=0;i<e.TotalFields-1;i++)
					{
					// Only buttons in the form being read are considered. The loop stops before
					// the last entry of `e.InField`.
					if (e.InField [i].FormId!=html.CurForm)
					   continue;
					if (e.InField [i].type==FTYPE_RADIO &&
					    OurCmp (e.InField [i].name,fld.name))
						{
						// When the new button starts checked, each earlier checked button of the
						// same name is cleared in both data and control. For three buttons named
						// "a" with the first and third checked, the first is cleared once the
						// third is imported.
						if (True (fld.iData) && True (e.InField [i].iData))
						   {
							e.InField [i].iData=0;
							rdobut=(RadioButton)e.InField [i].ctl;
							rdobut.Checked=True (e.InField[i].iData);
						   }
					   }
					}

				fld.CtlName="RadioButton";

				rdobut=new RadioButton ();
				fld.ctl=rdobut;
				rdobut.Width=e.SysCharHeight;
				rdobut.Height=e.SysCharHeight;
				// Clicks do not toggle the button by themselves; `RadioButtonClick` and
				// `RadioButtonCheckedChanged` manage checking.
				rdobut.AutoCheck=false;

				if ((pict=tern.TerInsertControl (fld.ctl,fld.CtlName,1,fld.CtlId,false))==0)
				   return false;

				// The handlers are attached after `InitControl`, so setting the starting Checked
				// state does not fire `RadioButtonCheckedChanged` and uncheck the button's
				// siblings.
				InitControl (fld);
				rdobut.Click+=new EventHandler (RadioButtonClick);
				rdobut.CheckedChanged+=new EventHandler (RadioButtonCheckedChanged);
			   } // RADIO

			else if (fld.type==FTYPE_CHECKBOX)
			   {
				CheckBox chkbox;
				chkbox=new CheckBox ();
				fld.CtlName="CheckBox";
				fld.ctl=chkbox;
				chkbox.Width=e.SysCharHeight;
				chkbox.Height=e.SysCharHeight;
				if ((pict=tern.TerInsertControl (fld.ctl,fld.CtlName,1,fld.CtlId,false))==0)
				   return false;
				InitControl (fld);
			   } // CHECK

			else if (fld.type==FTYPE_SUBMIT || fld.type==FTYPE_RESET)
			   {
				int CharCount=4;
				Button button;

				button=new Button ();
				fld.ctl=button;
				fld.CtlName="Button";

				// The width is the label length plus 3 characters, using the default label when
				// none is given. For example, an unlabeled submit button is 6+3 = 9 characters, or
				// 72 pixels at `SysCharWidth` 8.
				if (True (fld.pData))
				   CharCount=fld.pData.Length+3;
				else if (fld.type==FTYPE_SUBMIT)
				   CharCount="Submit".Length+3;
				else if (fld.type==FTYPE_RESET)
				   CharCount="Reset".Length+3;

				button.Width=e.SysCharWidth*CharCount;
				button.Height=e.SysCharHeight*7/4;

				if ((pict=tern.TerInsertControl (fld.ctl,fld.CtlName,1,fld.CtlId,false))==0)
				   return false;
				InitControl (fld);
				button.Click+=new EventHandler (ButtonClick);
			   } // SUBMIT / RESET

			else if (fld.type==FTYPE_TEXTAREA)
			   {
				TextBox txtbox;
				int oldHeight;

				txtbox=new TextBox ();
				fld.CtlName="TextBox";
				fld.ctl=txtbox;

				// The textarea is sized by `cols`/`rows` instead of `size`. For example, 4 rows at
				// character height 16 gives 16*5 = 80.
				if (True (group.StyPropUsed & SPROP_WIDTH))
				   txtbox.Width=TwipsToScrX (group.sty.width);
				else
				   txtbox.Width=e.SysCharWidth*(fld.cols+3);

				if (nWidth>0)
				   txtbox.Width=nWidth;

				if (True (group.StyPropUsed & SPROP_HEIGHT))
				   txtbox.Height=TwipsToScrY (group.sty.height);
				else
				   txtbox.Height=e.SysCharHeight*(fld.rows+1);

				if (nHeight>0)
				   txtbox.Height=nHeight;

				// The height is saved because `InitControl` can grow a textarea to fit its lines.
				// If it grew, the embedded picture is resized to match.
				oldHeight=txtbox.Height;

				txtbox.Multiline=true;
				if ((pict=tern.TerInsertControl (fld.ctl,fld.CtlName,1,fld.CtlId,false))==0)
				   return false;
				txtbox.BorderStyle=bs;
				InitControl (fld);


				if (txtbox.Height!=oldHeight)
				   {
					tern.TerSetPictSize (pict,txtbox.Width,txtbox.Height);
				   }
			   }

			else if (fld.type==FTYPE_PASSWORD)
			   {
				TextBox txtbox;

				txtbox=new TextBox ();
				fld.CtlName="TextBox";
				fld.ctl=txtbox;
				// The password box ignores the group and tag style sizes and always uses the
				// character-based size.
				txtbox.Width=e.SysCharWidth*(fld.size+3);
				txtbox.Height=e.SysCharHeight*7/4;
				txtbox.PasswordChar='*';
				if ((pict=tern.TerInsertControl (fld.ctl,fld.CtlName,1,fld.CtlId,false))==0)
				   return false;
				if (fld.MaxLength>0)
				   txtbox.MaxLength=fld.MaxLength;
				txtbox.BorderStyle=bs;
				InitControl (fld);
			   } // PASSWORD

			else if (fld.type==FTYPE_IMAGE)
			   {
				// The image type creates no control, so `pict` stays 0 here and `fld.pict` records
				// 0.
				group.InLinkAnchor=true;
				if (!ImportHtmlPict (group))
				   return false;
			   }

			else if (fld.type==FTYPE_SELECT)
			   {
				if ((pict=CreateListBox (group))==0)
				   return false;
			   }

			else
			   return true;

			// Kept so that `AdjustTextBoxHeight` can resize the embedded picture later.
			fld.pict=pict;

			if (fld.type!=FTYPE_IMAGE)
			{
				// The control enters the text as one '\x18' character carrying the picture id.
				// Inside a table it is tied to the current cell id, otherwise to 0.
				string s=new string ('\x18',1);
				int nAppendFID=0;
				if (html.InTable)
				   nAppendFID=html.table[html.TableLevel].CellId;

				// While reading, the object is appended with the current group's paragraph, cell
				// and frame placement. Otherwise it is inserted as an object by id.
				if (InHtmlRead)
				   tern.TerAppendTextEx2 (s,pict,-1,nAppendFID,html.group[html.GroupLevel].ParaFID,
							html.group[html.GroupLevel].InsertBefCell,
							html.group[html.GroupLevel].InsertBefFrame,false);
				else
				   tern.TerInsertObjectId (pict,repaint);
			}
			
			return true;
		   } // ImportHtmlField

		internal void RadioButtonClick (object sender,System.EventArgs ev)
		   {
			// Because `AutoCheck` is off, the click sets Checked itself. A newly checked button
			// then fires `RadioButtonCheckedChanged`, which clears its siblings; clicking a button
			// that is already checked leaves it checked.
			RadioButton rdobut=(RadioButton) sender;

			rdobut.Checked=true;
		   }

		internal void ButtonClick (object sender,EventArgs ev)
		   {
			ClsField fld;
			Button but=(Button) sender;
			// The field is found by a linear search for the control that raised the event. If no
			// field owns it, the click is ignored.
			int i=0;

			for ( ; i<e.TotalFields;i++)
				if (e.InField[i].ctl == (Control) sender)
				   break;
			if (i==e.TotalFields)
			   return;

			fld=e.InField [i];
			if (fld.type==FTYPE_RESET)
				{
				// Reset re-runs `InitControl` on every field of the same form except reset
				// buttons, restoring each control from its field data. Resetting radio buttons can
				// fire `RadioButtonCheckedChanged` as their Checked state changes.
				i=0;
				while (i<e.TotalFields)
					{
					if (e.InField [i].FormId!=fld.FormId)
						{
						i++;
						continue;
						}
					if (e.InField [i].type!=FTYPE_RESET)
						InitControl (e.InField [i]);
					i++;
					}
				}

			else if (fld.type==FTYPE_SUBMIT)
				{
				// Submit passes only the form id; the form data is gathered by `SendFormData`.
				SendFormData (fld.FormId);
				}
		   } // ButtonClick

		internal void RadioButtonCheckedChanged (object sender,EventArgs ev)
		   {
			int i=0;
			RadioButton radOther=(RadioButton) sender;
			string name;
			int form;

			// Unchecking is ignored. This also stops the handler from repeating its work when it
			// unchecks the other buttons below, since each of those raises this event again.
			if (!radOther.Checked)
			   return;

			for ( ; i<e.TotalFields;i++)
				if (e.InField[i].ctl == (Control) sender)
				   break;
			if (i==e.TotalFields)
			   return;

			// Every other radio button with the same name in the same form is unchecked.
			name=e.InField [i].name;
			form=e.InField [i].FormId;
			i=0;
			while (i<e.TotalFields)
			   {
				if (e.InField[i].ctl == (Control) sender)
					{
					i++;
					continue;
					}
				// Names are compared with `!=`, an exact ordinal match, and only radio buttons in
				// the sender's form are unchecked.
				if (e.InField [i].name!=name ||
					e.InField [i].FormId!=form ||
					e.InField [i].type!=FTYPE_RADIO)
					{
					i++;
					continue;
					}
				else
					{
					radOther=(RadioButton) e.InField [i].ctl;
					radOther.Checked=false;
					}
				i++;
			   } // while
		   } // RadioButtonCheckedChanged

		internal int CreateListBox (ClsHtmlGroup group)
		   {
			ClsHtml html;
			ClsField fld;
			ClsSelectItem [] item;
			int i;
			int pict=0;
			int ItemHeight;
			int MaxChars=0;
			int w;
			bool combo=true;
			ComboBox combobox=null;
			ListBox listbox=null;


			html=group.html;
			fld=e.InField [html.CurField];
			item=fld.pItem;

			// `iData` holds the index of the last option, so an `iData` of 2 means 3 options, and
			// -1 means none.
			int nOptions=fld.iData+1;

			// A size above 1 asks for a visible list; otherwise a drop-down combo is built.
			if (fld.size>1) combo=false;
			for (i=0;i<nOptions;i++)
			    {
				if (True (item [i].pText) && item [i].pText.Length>MaxChars)
				   MaxChars=item [i].pText.Length;
			    }

			// The width comes from the longest option text, or 15 characters when there are no
			// options. It is clamped to `LIST_MIN_WIDTH`..`LIST_MAX_WIDTH`, then 3 characters are
			// added. For example, a longest text of 10 at `SysCharWidth` 8 gives 104, if 10 is
			// within the limits.
			if (nOptions==0)
			   MaxChars=15;

			if (MaxChars<ID.LIST_MIN_WIDTH)
			   MaxChars=ID.LIST_MIN_WIDTH;

			if (MaxChars>ID.LIST_MAX_WIDTH)
			   MaxChars=ID.LIST_MAX_WIDTH;

			w=e.SysCharWidth*(MaxChars+3);

			if (combo)
			   {
				combobox=new ComboBox ();
				fld.ctl=combobox;
				fld.CtlName="ComboBox";

				combobox.Width=w;
				// The combo is tall enough for its drop-down, but its picture is sized to one
				// item. For example, character height 16 gives an `ItemHeight` of 20, so the
				// picture is 25 high.
				combobox.Height=e.SysCharHeight*8;

				if ((pict=tern.TerInsertControl (fld.ctl,fld.CtlName,1,fld.CtlId,false))==0)
				   return 0;

				ItemHeight=(e.SysCharHeight*5)/4;
				combobox.ItemHeight=ItemHeight;
				tern.TerSetPictSize (pict,-1,ItemHeight+5);
			   } // combo

			else
			   {
				listbox=new ListBox ();
				fld.ctl=listbox;
				fld.CtlName="ListBox";

				listbox.Width=w;
				// The list shows `size`+2 rows of character height. A multiple select allows
				// extended multi-selection.
				listbox.Height=e.SysCharHeight*(fld.size+2);
				if (fld.multiple)
				   listbox.SelectionMode=System.Windows.Forms.SelectionMode.MultiExtended;

				if ((pict=tern.TerInsertControl (fld.ctl,fld.CtlName,1,fld.CtlId,false))==0)
				   return 0;
				tern.TerSetPictSize (pict,listbox.Width,listbox.Height);
			   }

			// The options are added after insertion and before `InitControl`, which selects by
			// index into this list.
			for (i=0;i<nOptions;i++)
			    {
				if (combo)
				   w=combobox.Items.Add (item [i].pText);
				else
				   w=listbox.Items.Add (item [i].pText);
			    }

			InitControl (fld);
			return pict;
		   } // CreateListBox


		/// <summary>
		/// Loads a field's starting value into its existing control. It runs at creation and again
		/// on form reset, and always returns true.
		/// </summary>
		internal bool InitControl (ClsField fld)
		   {
			if (fld.type==FTYPE_TEXT ||
				fld.type==FTYPE_TEXTAREA ||
				fld.type==FTYPE_PASSWORD)
			   {
				int FontSize=10;
				TextBox txtbox=(TextBox) fld.ctl;

				if (True (fld.pData))
					{
					string s=fld.pData;
					// Only the first character of a leading "\r\n" is dropped, so "\r\nabc"
					// becomes "\nabc".
					if (s.Length>=2 && s[0]=='\r' && s[1]=='\n')
						{
						s=s.Substring (1);
						}
					txtbox.Text=s;
					}
				else
				   txtbox.Text="";

				if (fld.type==FTYPE_TEXTAREA)
					{
					// A textarea uses 10-point Courier New and counts each line as (10+3)*20 = 260
					// twips. The height is capped at 8*`e.ScrResY` and only ever grows.
					System.Drawing.Font f = new System.Drawing.Font ("Courier New", FontSize);
					txtbox.Font=f;
					f.Dispose ();
					string [] lines=txtbox.Lines;
					int maxlines=lines.Length;
					int winheight=maxlines*TwipsToScrX ((FontSize+3)*20);

					if (winheight>8*e.ScrResY)
					   winheight=8*e.ScrResY;

					if (winheight>txtbox.Height)
					   txtbox.Height=winheight;
					}
			   } // TEXT / TEXTAREA

			else if (fld.type==FTYPE_RADIO)
			   {
				RadioButton rdo=(RadioButton) fld.ctl;

				rdo.Text=fld.pData;
				// Radio buttons and check boxes take their label from `pData` and are checked when
				// `iData` is nonzero.
				rdo.Checked=True (fld.iData);
			   }

			else if (fld.type==FTYPE_CHECKBOX)
			   {
				CheckBox box=(CheckBox) fld.ctl;

				box.Text=fld.pData;
				box.Checked=True (fld.iData);
			   }

			else if (fld.type==FTYPE_SUBMIT)
			   {
				Button button=(Button) fld.ctl;

				// An empty label falls back to "Submit", and for reset buttons below, to "Reset".
				if (True (fld.pData))
				   button.Text=fld.pData;
				else
				   button.Text="Submit";
			   } // SUBMIT

			else if (fld.type==FTYPE_RESET)
			   {
				Button button=(Button) fld.ctl;

				if (True (fld.pData))
				   button.Text=fld.pData;
				else
				   button.Text="Reset";
			   } // RESET

			else if (fld.type==FTYPE_SELECT)
				{
				ClsSelectItem [] item;
				int i;
				bool combo=true;
				ComboBox combobox;
				ListBox listbox;
				item=fld.pItem;
				int nOptions=fld.iData+1;

				bool FoundSelect=false;


				if (fld.size>1) combo=false;

				// The combo selects the first option marked selected, or option 0 when none is
				// marked.
				if (combo)
					{
					combobox=(ComboBox) fld.ctl;
					for (i=0;i<nOptions;i++)
						{
						if (item [i].selected)
							{
							combobox.SelectedIndex=i;
							FoundSelect=true;
							break;
							}
					   }
					if (!FoundSelect && nOptions>0)
					   combobox.SelectedIndex=0;
					} // combobox
				else
					{
					listbox=(ListBox) fld.ctl;
					// A multi-select list is cleared first and then gets every marked option. A
					// single-select list sets `SelectedIndex` for each marked option, so the last
					// marked one wins.
					if (fld.multiple)
						{
						for (i=0;i<nOptions;i++)
							{
							listbox.SetSelected (i,false);
							}
						}
					for (i=0;i<nOptions;i++)
						{
						if (item [i].selected)
							{
							if (fld.multiple)
								{
								listbox.SetSelected (i,true);
								}
							else
								{
								listbox.SelectedIndex=i;
								}
							FoundSelect=true;
							}
						} // for listbox

					// listbox default with no selection: select first item

					if (!FoundSelect && nOptions>0)
						{
						if (fld.multiple)
							listbox.SetSelected (0,true);
						else
							listbox.SelectedIndex=0;
						}
					} // else listbox
				} // select type
			return true;
		   }



////////////////////////////////////////////////////////////////

		internal bool AdjustTextBoxHeight (ClsHtml html,ClsField fld)
			{
			// Grows a multiline text box so its wrapped lines fit. It does nothing and returns
			// false unless `HTS2_ASYNCDOWNLOAD` is set and the box is multiline. The text is
			// measured on a screen-compatible device context that is created and deleted here.
			TextBox txtbox=(TextBox) fld.ctl;
			Font font;
			int maxWidth=txtbox.Width;
			int oldHeight=txtbox.Height;
			int newHeight=0;
			IntPtr MasterDC;
			Graphics MasterGraphics;

			SizeF siz;
			siz=new SizeF ();

			if (False (e.HtsFlags2 & HTS2_ASYNCDOWNLOAD) ||
				!txtbox.Multiline)
			   return false;


MasterDC=Win32.CreateCompatibleDC ((IntPtr) 0);
MasterGraphics=Graphics.FromHdc (MasterDC);

			font=new Font (txtbox.Font,txtbox.Font.Style);
			int fontsize=font.Height;

			// The wrap width is the box width less half the font height, or the font height when
			// that is not positive.
			int maxWidth2=maxWidth-fontsize/2;
			if (maxWidth2<=0)
			   {
				maxWidth2=fontsize;
			   }

			string [] lines=txtbox.Lines;
			for (int i=0;i<lines.Length;i++)
				{
				siz=MasterGraphics.MeasureString
					(lines [i],font);

				// The row count is the measured width divided by the wrap width, plus one,
				// truncated. A 250-pixel line in 100 pixels gives 3 rows, and an empty line gives
				// 1.
				int rows=(int) (((float) siz.Width)/ maxWidth2 + 1.0);
				// Each row is at least one font height tall.
				if (siz.Height<font.Height)
				   siz.Height=font.Height;


				newHeight+=(int) (rows*siz.Height);
				}
			// A quarter of a font height is added as a margin. The box, and its picture via
			// `fld.pict`, change only when the result exceeds the current height.
			newHeight+=font.Height/4;


			if (newHeight>oldHeight)
				{
				txtbox.Height=newHeight;
				tern.TerSetPictSize (fld.pict,txtbox.Width,txtbox.Height);
				}
			font.Dispose ();

MasterGraphics.Dispose ();
Win32.DeleteDC (MasterDC);

			return true;
			}


		/// <summary>
		/// Always resolves em and ex units against the current font size.
		/// </summary>
		internal int SizeToTwips (string size,
						   bool horz,
						   bool HandlePercentage,
						   ref bool pIsPercentage)
		   {
		    bool IsEm;
			return SizeToTwips2 (size,horz,HandlePercentage,ref pIsPercentage,
						 true,out IsEm);
		   } // SizeToTwips

		/// <summary>
		/// Converts one CSS length to twips. A percentage is returned as its negative. Text with no
		/// digit, '.', '-' or '+' returns 0. The number token starts at the first such character
		/// and runs to the next space, and a decimal comma is read as a point.
		/// </summary>
		internal int SizeToTwips2 (string size,
						   bool horz,
						   bool HandlePercentage,
						   ref bool pIsPercentage,
						   bool ResolveEm,
						   out bool pIsEm)
		   {
			int i;
			int digitstart,digitend;
			string token1=null;
			int twips;
			int nLen;
			int tempint;
			ClsHtml html=e.HtmlPtr;

			pIsPercentage=false;
			pIsEm=false;
			nLen=size.Length;
			i=0;
			for ( ; i<nLen; i++)
				{
				if (size [i]>='0' && size [i]<='9')
				   break;
				if (size [i]=='.')
				   break;
				if (size [i]=='-' || size [i]=='+')
				   break;
				}
			if (i==nLen)
			   return 0;
			digitstart=i;

			for ( ;i<nLen;i++)
				{
				if (size [i]==' ')
				   break;
				}
			digitend=i;

			e.TempString1=size.Substring (digitstart,digitend-digitstart);
			e.TempString1.ToUpper();
			e.TempString1=e.TempString1.Replace (',','.');

			nLen=e.TempString1.Length;

			// "25%" returns -25 and sets `pIsPercentage`. Values below 1 return -1. Callers turn
			// the value back into a width with `WinWidth*-value/100`.
			if (nLen>1 && e.TempString1 [nLen-1]=='%' && HandlePercentage)
			   {
				e.TempString1=e.TempString1.Substring (0,nLen-1);
				tempint=ToInt (e.TempString1);

				if (tempint<1)
				   tempint=1;

				pIsPercentage=true;
				return -tempint;
			   } // percentage

			// A unit needs at least 3 characters, such as "5pt". Shorter tokens such as "12" are
			// taken as pixels below.
			if (nLen>2)
				{
				if (nLen>=2)
					token1=e.TempString1.Substring (nLen-2);
				else
					token1="";
				if (OurCmp (token1,"pt"))
					{
					e.TempString1=e.TempString1.Substring (0,nLen-2);
					// Units convert as follows: points *20, picas *12*20, inches *1440, mm
					// *14400/254 and cm *1440*100/254. For example, 10mm gives 566 and 2.54cm
					// gives 1440.
					twips=(int) (ToDouble (e.TempString1)*20);
					}
				else if (OurCmp (token1,"pi"))
					{
					e.TempString1=e.TempString1.Substring (0,nLen-2);
					twips=ToInt (e.TempString1)*12*20;
					}
				else if (OurCmp (token1,"in"))
					{
					e.TempString1=e.TempString1.Substring (0,nLen-2);
					twips=(int) (ToDouble (e.TempString1)*1440);
					}
				else if (OurCmp (token1,"mm"))
					{
					e.TempString1=e.TempString1.Substring (0,nLen-2);
					twips=(int) ((ToDouble (e.TempString1)*14400/254));
					}
				else if (OurCmp (token1,"cm"))
					{
					e.TempString1=e.TempString1.Substring (0,nLen-2);
					twips=(int) ((ToDouble (e.TempString1)*1440*100/254));
					}
				else if (OurCmp (token1,"em") || OurCmp (token1,"ex"))
					{
					bool IsEx=OurCmp (token1,"ex");
					e.TempString1=e.TempString1.Substring (0,nLen-2);
					// An em uses the current group's point size, or the first `HtsFont` entry when
					// that is 0. For example, 1.5em at 12 points gives 360 twips. An ex is a
					// quarter of the em result. Without `ResolveEm`, a fixed 12 points is used and
					// `pIsEm` is set.
					if (ResolveEm)
						{
						int SubHeight=0;

						if (html!=null)
						   SubHeight=html.group [html.GroupLevel].PointSize;

						if (SubHeight==0)
						   SubHeight=e.HtsFont [0].PointSize;

						twips=(int) (SubHeight*20*ToDouble (e.TempString1));
						}
					else
						{
						// 12 points in 1 em
						twips=(int) (12*20*ToDouble (e.TempString1));
						pIsEm=true;
						}

					if (IsEx)
					   twips/=4;
					}

				else if (OurCmp (token1,"px"))
					{
					e.TempString1=e.TempString1.Substring (0,nLen-2);
					tempint=ToInt (e.TempString1);

					// Pixels convert along the axis picked by `horz`.
					if (horz)
						twips=ScrToTwipsX (tempint);
					else
						twips=ScrToTwipsY (tempint);
					}
				else
					{
					// Any other suffix is cut after the leading run of digits, '.' and ','. For
					// example, "12abc" becomes "12", which is read as pixels. If the first
					// character is not a digit, '.' or ',', the token is left whole.
					nLen=e.TempString1.Length;
					for (i=0;i<nLen;i++)
						if ((e.TempString1 [i]<'0' || e.TempString1 [i]>'9') &&
							(e.TempString1 [i]!='.') && (e.TempString1 [i]!=','))
							break;
					if (i>0 && i<nLen)
						e.TempString1=e.TempString1.Substring (0,i);

					tempint=ToInt (e.TempString1);
					if (horz)
						twips=ScrToTwipsX (tempint);
					else
						twips=ScrToTwipsY (tempint);
					}
				} // with type

			else
				{
				tempint=ToInt (e.TempString1);
				if (horz)
					twips=ScrToTwipsX (tempint);
				else
					twips=ScrToTwipsY (tempint);
				}
			return twips;
		   } // SizeToTwips2

		internal bool ExtractSpanStyleAttrib (string args,string locate,out string OutText)
		   {
			// Reads "name:value;" pairs, and an empty value counts as not found.
			bool found=ExtractHtmlAttrib2 (args,locate,out OutText,':',';');
			if (found && OutText.Length==0)
			   found=false;
			return found;
		   } // ExtractSpanStyleAttrib

		internal bool ExtractHtmlAttrib (string args,string locate,out string OutText)
		   {
			// Reads "name=value" pairs with no delimiter, so an unquoted value ends at the next
			// space.
			return ExtractHtmlAttrib2 (args,locate,out OutText,'=','\0');
		   }

		internal bool ExtractHtmlAttrib2 (string args,string locate,out string OutText,char AssignChar,char delim)
			{
			string TempWord;
			string TempOut="";
			int length,j=0;
			bool success=false;

			OutText="";

			if (args==null)
			   args="";

			// do not rescan
			if (args==AttrArgs &&
				AttrAssignChar==AssignChar &&
				AttrDelim==delim &&
				AttrCount<MAX_ATTR_COUNT)
				{
				for (int i=0;i<AttrCount;i++)
					{
					if (0==string.Compare (locate,AttrString [i],true,System.Globalization.CultureInfo.InvariantCulture))
						{
						OutText=AttrValue [i];
						// The value of a "style" attribute is always returned in lower case, on
						// the cached path and the fresh path alike.
						if (locate=="style")
						   OutText=OutText.ToLower ();
						return true;
						}
					}
				return false;
				}

			AttrArgs=args;
			AttrAssignChar=AssignChar;
			AttrDelim=delim;
			// A fresh scan stores every pair, up to `MAX_ATTR_COUNT`-1 of them, for later lookups.
			// The first name that matches is kept, and found is reported only when its value is
			// non-empty.
			AttrCount=0;

			while ((length=ExtractNextPair (args.Substring (j),out TempWord,out OutText,
							 AssignChar,delim))>0)
				{
				if (AttrCount+1<MAX_ATTR_COUNT)
					{
					AttrString [AttrCount]=TempWord;
					AttrValue [AttrCount]=OutText;
					AttrCount++;
					}

				if (!success && OurCmp (TempWord,locate))
					{
					TempOut=OutText;
					success=true;
					}
				// `j` advances by the length `ExtractNextPair` consumed, and the loop ends when
				// that call reports 0.
				j+=length;
				}

			if (success==true)
				{
				OutText=TempOut;
				if (locate=="style")
				   OutText=OutText.ToLower ();
				return OutText.Length>0;
				}

			OutText="";
			return false;
			} // ExtractHtmlAttrib2

		/// <summary>
		/// Returns how many characters of `str` one name/value pair used, or 0 when only separators
		/// remain. For "width: 10px; h" with ':' and ';' it yields "width" and "10px" and returns
		/// 12, just past the ';'.
		/// </summary>
		internal int ExtractNextPair (string str,out string CurWord,out string value,
								  char AssignChar, char delim)
			{
			int TempStart,TempLen;
			int TempPos=0;
			int length;
			char cQuote1='"';
			char cQuote2='\'';
			char QuoteMatch='\0';
			bool QuoteFound=false;


			CurWord="";
			value="";
			length=str.Length;
			if (length==0)
				return 0;

			// Spaces, tabs, ';' and character 255 between pairs are skipped.
			while (TempPos<length &&
				   (str [TempPos]==' ' || str[TempPos]==';' || str [TempPos]=='\t' ||
					str [TempPos]==(char)255))
				TempPos++;

			if (TempPos==length)
				return 0;

			TempStart=TempPos;
			// A name ends at the assign character, at '=' or at a space. A name with no value
			// returns right after the name.
			while (TempPos<length &&
				   str [TempPos]!=AssignChar && str [TempPos]!='=' &&
				   str [TempPos]!=' ')
				TempPos++;

			TempLen=TempPos-TempStart;
			CurWord=str.Substring (TempStart,TempLen);

			if (TempPos==length)
				return TempPos;

			while (TempPos<length && str [TempPos]==' ')
				TempPos++;
			if (TempPos==length)
				return TempPos;
			if (str [TempPos]!=AssignChar && str [TempPos]!='=')
				return TempPos;

			TempPos++;
			while (TempPos<length && str [TempPos]==' ')
				TempPos++;
			if (TempPos==length)
				return TempPos;

			// A quoted value runs to the matching quote. An unquoted value ends at a space only
			// when there is no delimiter, otherwise at the delimiter, so a style value such as
			// "1px solid red" stays whole.
			if (str [TempPos]==cQuote1 || str [TempPos]==cQuote2)
				{
				QuoteFound=true;
				QuoteMatch=str [TempPos];
				TempPos++;
				}

			TempStart=TempPos;

			while (TempPos<length &&
				   !(str [TempPos]==QuoteMatch))
				{
				if (!QuoteFound && delim==0 && str [TempPos]==' ')
					break;

				if (!QuoteFound && str [TempPos]==delim)
					break;

				TempPos++;
				}
			TempLen=TempPos-TempStart;
			value=str.Substring (TempStart,TempLen);

			if (TempPos<length && str [TempPos]==QuoteMatch)
				TempPos++;

			if (TempPos<length && delim != 0 && str [TempPos]==delim)
				TempPos++;
			return TempPos;
			} // ExtractNextPair

		internal int ExtractBorderWidth (ClsHtml html,string BorderWidth)
		   {
			bool BorderFound=false;
			bool ColorFound=false;
			int BorderWidth2;
			Color TempColor;
			string BorderStyle=BorderWidth;
			GetStyBorder (html,BorderStyle,out BorderFound,out BorderWidth2,out ColorFound,out TempColor);


			// Returns the border width `GetStyBorder` finds in the value, or 0 when it finds no
			// border.
			if (BorderFound)
			   return BorderWidth2;
			else
			   return 0;
		   } // ExtractBorderWidth


		/// <summary>
		/// Reads margins, text-indent, padding-left and borders from a style string into the ref
		/// arguments and the current HTML group. Each percentage becomes `WinWidth*pct/100` pixels
		/// and then twips. For example, 10% of an 800-pixel window is 80 pixels.
		/// </summary>
		internal bool ExtractHtmlIndent (ClsHtml html,string style,
								   ref int pLeftIndent,
								   ref int pRightIndent,
								   ref int pFirstIndent,
								   ref int pPaddingLeft)
			{
			bool IsPercentage=false;
			// The before/after spacing flags are cleared first, so only margins in this style set
			// them.
			ResetUintFlag (ref html.group [html.GroupLevel].GrpStyPropUsed,GrpStyAfterSpace+GrpStyBeforeSpace);
			string tag;

			// margin
			if (ExtractSpanStyleAttrib (style,"margin-left",out e.TempString))
				{
				int width=SizeToTwips (e.TempString,true,true,ref IsPercentage);
				if (IsPercentage)
					{
					width=(html.WinWidth*-width)/100;
					width=ScrToTwipsX (width);
					}
				pLeftIndent=width;
			   }
			if (ExtractSpanStyleAttrib (style,"margin-right",out e.TempString))
				{
				int width=SizeToTwips (e.TempString,true,true,ref IsPercentage);
				if (IsPercentage)
					{
					width=(html.WinWidth*-width)/100;
					width=ScrToTwipsX (width);
					}
				pRightIndent=width;
				}

			int width2;

			if (ExtractSpanStyleAttrib (style,"margin-top",out e.TempString))
				{
				width2=SizeToTwips (e.TempString,true,true,ref IsPercentage);
				if (IsPercentage)
					{
					width2=(html.WinWidth*-width2)/100;
					width2=ScrToTwipsX (width2);
					}
				html.group [html.GroupLevel].SpaceBefore=width2;
				html.group [html.GroupLevel].GrpStyPropUsed|=GrpStyBeforeSpace;
			   }

			if (ExtractSpanStyleAttrib (style,"margin-bottom",out e.TempString))
				{
				width2=SizeToTwips (e.TempString,true,true,ref IsPercentage);
				if (IsPercentage)
					{
					width2=(html.WinWidth*-width2)/100;
					width2=ScrToTwipsX (width2);
					}

				// A negative bottom margin is clamped to 0; the top margin is not clamped.
				if (width2<0) width2=0;
				html.group [html.GroupLevel].SpaceAfter=width2;

				html.group [html.GroupLevel].GrpStyPropUsed|=GrpStyAfterSpace;
				}



			// The shorthand is read after the single-side margins, so it overrides them. Part 1
			// sets top, bottom, left and right, part 2 sets left and right, part 3 sets bottom and
			// part 4 sets left. For example, "10px 20px" gives 10 above and below and 20 at each
			// side. Splitting on single spaces means a double space yields an empty part, which
			// converts to 0.
			if (ExtractSpanStyleAttrib (style,"margin",out e.TempString))
				{
				string[] margins=e.TempString.Split (' ');
				int num=margins.Length;

				if (margins.Length>0)
					{
					for (int i=0; i<num; i++)
						{
						width2=SizeToTwips (margins [i],true,true,ref IsPercentage);
						if (IsPercentage)
							{
							width2=(html.WinWidth*-width2)/100;
							width2=ScrToTwipsX (width2);
							}
						if (i==0)
							{
							html.group [html.GroupLevel].SpaceBefore=width2;
							html.group [html.GroupLevel].GrpStyPropUsed|=GrpStyBeforeSpace;
							html.group [html.GroupLevel].SpaceAfter=width2;
							html.group [html.GroupLevel].GrpStyPropUsed|=GrpStyAfterSpace;
							pRightIndent=width2;
							pLeftIndent=width2;
							}
						else if (i==1)
							{
							pRightIndent=width2;
							pLeftIndent=width2;
							}
						else if (i==2)
							{
							html.group [html.GroupLevel].SpaceAfter=width2;
							html.group [html.GroupLevel].GrpStyPropUsed|=GrpStyAfterSpace;
							}
						else if (i==3)
							{
							pLeftIndent=width2;
							}
						}
					}
				}
			if (ExtractSpanStyleAttrib (style,"text-indent",out e.TempString))
				{
				int width=SizeToTwips (e.TempString,true,true,ref IsPercentage);
				if (IsPercentage)
					{
					width=(html.WinWidth*-width)/100;
					width=ScrToTwipsX (width);
					}
				pFirstIndent=width;
				}

			// padding
			if (ExtractSpanStyleAttrib (style,"padding-left",out e.TempString))
				{
				int width=SizeToTwips (e.TempString,true,true,ref IsPercentage);
				if (IsPercentage)
					{
					width=(html.WinWidth*-width)/100;
					width=ScrToTwipsX (width);
					}
				pPaddingLeft=width;
				}


			// border
			ResetUintFlag (ref html.group [html.GroupLevel].ParaFlags,
						   (int)PF.BORDER_TOP+(int)PF.BORDER_BOT+(int)PF.BORDER_LEFT+(int)PF.BORDER_RIGHT+0x10000);


			// The four paragraph border flags were cleared just above. A "border" with a positive
			// width sets all four, plus 0x10000, and the per-side properties below add single
			// sides. The last color found wins.
			if (ExtractSpanStyleAttrib (style,"border",out tag))
				{
				bool BorderFound;
				int BorderWidth;
				bool ColorFound;
				Color color;

				GetStyBorder (html,tag,out BorderFound,out BorderWidth,out ColorFound,out color);
				if (BorderWidth>0)
					{
					html.group [html.GroupLevel].ParaFlags|=(int)PF.BORDER_TOP+(int)PF.BORDER_BOT+(int)PF.BORDER_LEFT+(int)PF.BORDER_RIGHT+0x10000;
					}
				if (ColorFound)
					html.group [html.GroupLevel].ParaBorderColor=color;
				}

			if (ExtractSpanStyleAttrib (style,"border-top",out tag))
				{
				bool BorderFound;
				int BorderWidth;
				bool ColorFound;
				Color color;
				GetStyBorder (html,tag,out BorderFound,out BorderWidth,out ColorFound,out color);
				if (BorderWidth>0)
					html.group [html.GroupLevel].ParaFlags|=(int)PF.BORDER_TOP;
				if (ColorFound)
					html.group [html.GroupLevel].ParaBorderColor=color;
				}

			if (ExtractSpanStyleAttrib (style,"border-bottom",out tag))
				{
				bool BorderFound;
				int BorderWidth;
				bool ColorFound;
				Color color;
				GetStyBorder (html,tag,out BorderFound,out BorderWidth,out ColorFound,out color);
				if (BorderWidth>0)
					html.group [html.GroupLevel].ParaFlags|=(int)PF.BORDER_BOT;
				if (ColorFound)
					html.group [html.GroupLevel].ParaBorderColor=color;
				}

			if (ExtractSpanStyleAttrib (style,"border-left",out tag))
				{
				bool BorderFound;
				int BorderWidth;
				bool ColorFound;
				Color color;
				GetStyBorder (html,tag,out BorderFound,out BorderWidth,out ColorFound,out color);
				if (BorderWidth>0)
					html.group [html.GroupLevel].ParaFlags|=(int)PF.BORDER_LEFT;
				if (ColorFound)
					html.group [html.GroupLevel].ParaBorderColor=color;
				}

			if (ExtractSpanStyleAttrib (style,"border-right",out tag))
				{
				bool BorderFound;
				int BorderWidth;
				bool ColorFound;
				Color color;
				GetStyBorder (html,tag,out BorderFound,out BorderWidth,out ColorFound,out color);
				if (BorderWidth>0)
					html.group [html.GroupLevel].ParaFlags|=(int)PF.BORDER_RIGHT;
				if (ColorFound)
					html.group [html.GroupLevel].ParaBorderColor=color;
				}
			return true;
			} // ExtractHtmlIndent


		internal bool HtmlIsTextWord (ClsHtml html)
		   {
			// Plain text counts when it is non-empty. Of the tags, p, br, hr, img, ul and ol
			// count, and td and th count only when they do not begin a group.
			if (!html.IsControlWord)
			   return html.CurWord.Length>0;

			if (OurCmp (html.CurWord,"p"))
			   return true;
			if (OurCmp (html.CurWord,"br"))
			   return true;
			if (OurCmp (html.CurWord,"hr"))
			   return true;
			if (OurCmp (html.CurWord,"img"))
			   return true;
			if (OurCmp (html.CurWord,"ul"))
			   return true;
			if (OurCmp (html.CurWord,"ol"))
			   return true;
			if (OurCmp (html.CurWord,"td") && !html.GroupBegin)
			   return true;
			if (OurCmp (html.CurWord,"th") && !html.GroupBegin)
			   return true;
			return false;
		   } // HtmlIsTextWord
	} // CIn
}
