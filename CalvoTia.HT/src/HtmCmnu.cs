/*
 * Builds the editor's WinForms main menu and routes its events to editor and text-engine calls.
 * Each command item is an OurMenuItem carrying an integer CmdId. BuildMenu wires Click on every
 * command item to MenuClick, which forwards the id to HtsCommand, and wires Popup on each
 * top-level menu to MenuPopup. When a top menu opens, MenuPopup walks its whole subtree and sets
 * each leaf's Enabled and Checked flags from HtsMenuEnable and HtsMenuSelect. Those two methods
 * re-read the cursor's line, paragraph, font and field state from tern and e on every call, so
 * menu state is computed fresh each time a menu opens.
 */
namespace CalvoTia.HT {
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using CalvoTia.TE;

	//=============================================================
	internal class CMnu : COp
	{
		internal CMnu(Htn Htn): base(Htn) 
		{
		}

		//---------------------------------------------------------
		public MainMenu BuildMenu()
		{
			MainMenu cm = new MainMenu() ;
			OurMenuItem mi = AddTopMenu (cm, "&File");
			AddMenuItem (mi, "&New...", HTM_NEW);
			AddMenuItem (mi, "&Open...", HTM_OPEN);
			AddMenuItem (mi, "&Save", HTM_SAVE);
			AddMenuItem (mi, "&Save &As", HTM_SAVE_AS);
			AddSeparator (mi) ;
			AddMenuItem (mi, "&Print...", HTM_PRINT) ;
			AddMenuItem (mi, "Printer Setup...", HTM_PRINT_OPTIONS) ;
			AddMenuItem (mi, "Printer Pre&view", HTM_PRINT_PREVIEW);
			AddSeparator (mi) ;
			// The Exit item uses the literal id 12096, which HtsCommand matches to call
			// e.FireClose with the current file name.
			AddMenuItem (mi, "E&xit", 12096);

			mi = AddTopMenu (cm, "&Edit") ;
			AddMenuItem (mi, "&Cut", HTM_CUT);
			AddMenuItem (mi, "Copy", HTM_COPY);
			AddSeparator (mi);
			AddMenuItem (mi, "&Edit Link...", HTM_EDIT_LINK);
			AddSeparator (mi);
			AddMenuItem (mi, "&Form Table...", HTM_EDIT_FORM_ID);
			AddMenuItem (mi, "&Set Form Id...", HTM_SET_FORM_ID);
			AddSeparator (mi);
			AddMenuItem (mi, "&Horizontal Rule...", HTM_EDIT_RULE);
			AddSeparator (mi);
			AddMenuItem (mi, "&Add Selection Item...", HTM_ADD_SELECT_ITEM);
			AddMenuItem (mi, "&Delete Selection Item", HTM_DEL_SELECT_ITEM);

			mi = AddTopMenu (cm, "&View");
			AddMenuItem (mi, "&Viewer", HTM_VIEWER);
			AddMenuItem (mi, "&Editor", HTM_EDITOR);
			AddSeparator (mi);
			AddMenuItem (mi, "&Fonts...", HTM_FONTS);
			AddMenuItem (mi, "&Link...", HTM_LINK);
			AddSeparator (mi);
			AddMenuItem (mi, "&Paragraph &Marker", HTM_SHOW_PARA_MARK);
			AddMenuItem (mi, "&Hidden Text", HTM_SHOW_HIDDEN);
			AddSeparator (mi);
			AddMenuItem (mi, "&Reformat", HTM_REFORMAT);

			mi = AddTopMenu (cm, "&Insert");
			AddMenuItem (mi, "&Picture...", HTM_INSERT_PICT);
			AddMenuItem (mi, "&Link...", HTM_INSERT_LINK);
			AddSeparator (mi) ;
			AddMenuItem (mi, "&Horizontal Rule", HTM_INSERT_RULE);
			AddSeparator (mi) ;
			AddMenuItem (mi, "&Text Field...", HTM_INSERT_TEXT_FIELD);
			AddMenuItem (mi, "&Button Field...", HTM_INSERT_BUTTON_FIELD);
			AddMenuItem (mi, "&Image Field...", HTM_INSERT_IMAGE_FIELD);
			AddMenuItem (mi, "&Selection Field...", HTM_INSERT_SELECT_FIELD);

			mi = AddTopMenu (cm, "&Style") ;
			AddMenuItem (mi, "&Normal Style", HTM_CHAR_NORMAL) ;
			AddMenuItem (mi, "&Bold", HTM_BOLD) ;
			AddMenuItem (mi, "&Italic", HTM_ITALIC) ;
			AddMenuItem (mi, "&Underline", HTM_ULINE) ;
			AddMenuItem (mi, "Su&perscript", HTM_SUPSCR) ;
			AddMenuItem (mi, "Su&bscript", HTM_SUBSCR) ;
			AddMenuItem (mi, "&Strike", HTM_STRIKE);
			AddSeparator (mi) ;
			AddMenuItem (mi, "Font &Color...", HTM_FONT_COLOR) ;
			AddMenuItem (mi, "Font Si&ze...", HTM_FONT_SIZE) ;

			OurMenuItem  mim ;
			mi = AddTopMenu (cm, "&Paragraph") ;
			AddMenuItem (mi, "&Normal", HTM_PARA_NORMAL) ;
			AddSeparator (mi) ;
			mim = AddSubMenu (mi, "&Align") ;
			AddMenuItem (mim, "Left", HTM_LEFT) ;
			AddMenuItem (mim, "Right", HTM_RIGHT) ;
			AddMenuItem (mim, "Center", HTM_CENTER) ;
			AddMenuItem (mim, "Justify", HTM_JUSTIFY) ;
			mim = AddSubMenu (mi, "&Header") ;
			// The id is computed as HTM_HDR1+k-1, which assumes HTM_HDR1 to HTM_HDR7 are
			// consecutive. For example, k=3 yields HTM_HDR1+2, and that value must equal HTM_HDR3
			// for HtsCommand and HtsMenuSelect to recognise the item.
			for (short k=1; k<=7; k++) 
			{
				string s = "Header "+k;
				AddMenuItem(mim,s, HTM_HDR1+k-1);
			}
			mim = AddSubMenu (mi, "&List") ;
			AddMenuItem (mim, "Bulleted List", HTM_LIST_UL);
			AddMenuItem (mim, "Numbered List", HTM_LIST_OL);
			AddMenuItem (mim, "Definition Tern", HTM_LIST_DT);
			AddMenuItem (mim, "Definition Description", HTM_LIST_DD);
			AddSeparator (mim);
			// The same consecutive-constant rule applies here: level k maps to HTM_LIST_LVL1+k-1,
			// so HTM_LIST_LVL1 to HTM_LIST_LVL7 must be adjacent integers.
			for (short k=1; k<=7; k++) 
			{
				string s = "Level "+k;
				AddMenuItem(mim,s, HTM_LIST_LVL1+k-1);
			}
			AddSeparator(mim);
			AddMenuItem (mim, "Begin List Item", HTM_NEW_LIST_ITEM);
			AddSeparator (mi) ;
			AddMenuItem (mi, "Preformatted", HTM_PRE);
			AddMenuItem (mi, "Para Space", HTM_PARA_SPACE);
			AddSeparator (mi) ;
			AddMenuItem (mi, "Form", HTM_PARA_FORM) ;

			mi = AddTopMenu(cm,"&Table");
			// The Other top menu is added after Table but gets no items. mi still refers to the
			// Table menu, so every item below is placed under Table.
			AddTopMenu(cm,"&Other");

			AddMenuItem (mi, "Create Table", HTM_TBL_CREATE);
			AddSeparator (mi) ;
			AddMenuItem (mi, "Insert Row", HTM_TBL_INSERT_ROW);
			AddMenuItem (mi, "Append Row", HTM_TBL_APPEND_ROW);
			AddMenuItem (mi, "Insert Column", HTM_TBL_INSERT_COL);
			AddMenuItem (mi, "Append Column", HTM_TBL_APPEND_COL);
			AddSeparator (mi) ;
			AddMenuItem (mi, "Delete Row", HTM_TBL_DELETE_ROW);
			AddMenuItem (mi, "Delete Column", HTM_TBL_DELETE_COL);
			AddSeparator (mi) ;
			AddMenuItem (mi, "Cell Color", HTM_TBL_CELL_COLOR);
			AddMenuItem (mi, "Set Cell Width Flag", HTM_TBL_CELL_WIDTH_FLAG);

			return cm;
		}
		//----------------------------------------------------------
		internal void MenuPopup (Object sender, EventArgs ev)
		{
			OurMenuItem menu = (OurMenuItem) sender;
			OurMenuItem mi;
			int CmdId;

			foreach (System.Windows.Forms.MenuItem m in menu.MenuItems)
			{
				if (m.Text == "-") continue;
				mi = (OurMenuItem) m;
				// A submenu has no command of its own, so only its children get Enabled and
				// Checked values.
				if (mi.MenuItems.Count >0) MenuPopup(mi,ev);
				else
				{
					CmdId = mi.CmdId;
					mi.Enabled = HtsMenuEnable (CmdId) ;
					mi.Checked = HtsMenuSelect (CmdId) ;
				}
			}
		}
		//--------------------------------------------
		internal void MenuClick (Object sender, EventArgs ev)
		{
			OurMenuItem menu = (OurMenuItem) sender;
			int CmdId = menu.CmdId;
			if (CmdId != 0) HtsCommand (CmdId);
		}
		//----------------------------------------------------------
		internal OurMenuItem AddTopMenu (MainMenu parent, string text)
		{
			OurMenuItem  mi = new OurMenuItem();
			mi.Popup += new EventHandler (this.MenuPopup);
			mi.Text = text;
			parent.MenuItems.Add(mi);
			return mi;
		}
		//----------------------------------------------------------
		internal OurMenuItem AddTopMenuItem (MainMenu parent, string text, int CmdId)
		{
			OurMenuItem  mi = new OurMenuItem();
			mi.Click += new EventHandler (this.MenuClick);
			mi.Text = text;
			mi.CmdId = CmdId;
			parent.MenuItems.Add(mi);
			return mi;
		}
		//----------------------------------------------------------
		//  Add a submenu, specifying parent submenu
		internal OurMenuItem AddSubMenu (System.Windows.Forms.MenuItem parent, string text)
		{
			OurMenuItem  mi = new OurMenuItem() ;
			mi.Text = text;
			mi.CmdId = 0;
			if (parent != null) parent.MenuItems.Add(mi);
			return mi;
		}
		//----------------------------------------------------------
		internal void AddMenuItem (System.Windows.Forms.MenuItem parent, string text, int CmdId)
		{
			OurMenuItem  mi = new OurMenuItem() ;
			mi.Text = text;
			mi.Click += new EventHandler (this.MenuClick);
			mi.CmdId = CmdId;
			mi.ShowShortcut = false;
			if (parent != null) parent.MenuItems.Add(mi);
		}
		//----------------------------------------------------------
		internal void AddMenuItem (ContextMenu parent, string text, int CmdId, 
					bool ShowShortcut, Shortcut shortcut)
		{
			OurMenuItem  mi = new OurMenuItem() ;
			mi.Text = text;
			mi.Click += new EventHandler (this.MenuClick);
			mi.CmdId = CmdId;
			mi.ShowShortcut = ShowShortcut;
			if (shortcut != Shortcut.None)
				mi.Shortcut = shortcut;
			if (parent != null) parent.MenuItems.Add(mi);
		}
		//---------------------------------------------------------
		//  Add a separator to parent submenu
		internal void AddSeparator (System.Windows.Forms.MenuItem parent)
		{
			System.Windows.Forms.MenuItem mi = new System.Windows.Forms.MenuItem("-") ;
			if (parent != null) parent.MenuItems.Add(mi);
		}
		//---------------------------------------------------------
		internal void AddSeparator (ContextMenu parent)
		{
			System.Windows.Forms.MenuItem mi = new System.Windows.Forms.MenuItem("-") ;
			if (parent != null) parent.MenuItems.Add(mi);
		}
		//-----------------------------------------------------------
		public bool HtsCommand (int MenuId)
		{
			string ErrMsg;

			switch (MenuId) 
			{
			case HTM_NEW: 
				e.TopHtn.HtsNewFile();
				break;
			case HTM_OPEN:
				e.TopHtn.HtsOpenFile ();
				break;
			case HTM_SAVE:
				// ErrMsg is filled by the save and write calls but never read afterwards.
				e.TopHtn.HtsSave (0, e.FileName, out ErrMsg);
				break;
			case HTM_SAVE_AS: 
				e.TopHtn.HtsWrite (2, e.FileName, out ErrMsg, false);
				break;
			case HTM_PRINT:
				tern.TerPrint (true);
				break;
			case HTM_PRINT_PREVIEW:
				tern.TerCommand (TERM_PREVIEW) ;
				break;
			case HTM_PRINT_OPTIONS:
				tern.TerCommand (TERM_PRINT_SETUP);
				break;
			case HTM_PARA_FORM: 
				// Toggles form state by passing the opposite of the item's current checked state.
				// If HtsMenuSelect fails its state queries it returns false, so the call then
				// turns the form on.
				e.HtsSetForm (!HtsMenuSelect (HTM_PARA_FORM), true);
				break;
			case 12096: 
				e.FireClose (e.FileName);
				break;
			case HTM_FONTS:
				e.HtsSetFontDlg(-1);
				break;
			case HTM_LINK:
				e.HtsSetLinkInfoDlg();
				break;
			case HTM_COPY:
				tern.TerCommand (TERM_COPY);
				break;
			case HTM_CUT:
				tern.TerCommand (TERM_CUT);
				break;
			case HTM_REFORMAT:
				e.TopHtn.HtsReformat();
				break;
			case HTM_VIEWER: 
			{
				Htn	h = e.TopHtn;
				// Switching only happens when not already in view mode. If the document is
				// modified and the HTSF_HT_MODIFIED_IS_OK flag is clear, the user is asked first.
				// Answering No breaks out of the case, leaving the mode unchanged while HtsCommand
				// still returns true.
				if (!e.InViewMode)
				{
					if (h.HtsModified() && False(h.HtsFlags&HTSF_HT_MODIFIED_IS_OK) &&
						DialogResult.No == ShowMessage (
					 "File Modified. A Hyperlink Jump in the Viewer Mode may Lose the Modifications. Do You Still Wish to Switch to the Viewer Mode?",
						"", MessageBoxButtons.YesNo))
							break;
					// Read-only is set before the reformat, so the reformat runs with the document
					// already read-only.
					h.HtsSetReadOnly (true);
					h.HtsReformat();
				}
				break;
			}
			case HTM_EDITOR: 
			{
				Htn h = e.TopHtn;
				if (e.InViewMode) 
				{
					h.HtsSetReadOnly (false);
					h.HtsReformat();
				}
				break;
			}
			case HTM_EDIT_LINK:
				e.HtsUpdateLink (null, null, true);
				break;
			case HTM_EDIT_FORM_ID:
				e.HtsEditFormId(false, 0, 0, null, true);
				break;
			case HTM_SET_FORM_ID:
				e.HtsSetFormId (-1);
				break;
			case HTM_EDIT_RULE:
				e.HtsEditRule (0,0,0,true);
				break;
			case HTM_ADD_SELECT_ITEM:
				e.HtsAddSelectionItem (-1, null, null, true, true);
				break;
			case HTM_DEL_SELECT_ITEM:
				e.HtsDelSelectionItem (-1);
				break;
			case HTM_SHOW_PARA_MARK:
				tern.TerCommand (TERM_SHOW_PARA_MARK);
				break;
			case HTM_SHOW_HIDDEN: 
				tern.TerCommand (TERM_SHOW_HIDDEN);
				break;
			case HTM_INSERT_RULE: 
				e.HtsInsertRule (true);
				break;
			case HTM_INSERT_PICT:
				e.HtsInsertPicture (null, 0, false, false, true);
				break;
			case HTM_INSERT_LINK:
				e.HtsInsertLink (null, null, null, null, false, true);
				break;
			case HTM_INSERT_TEXT_FIELD:
				e.HtsInsertTextField (null, 0, 0, 0, 0, null, true);
				break;
			case HTM_INSERT_BUTTON_FIELD:
				e.HtsInsertButtonField (null, 0, false, null, true);
				break;
			case HTM_INSERT_IMAGE_FIELD:
				e.HtsInsertPicture (null, 0, false, true, true);
				break;
			case HTM_INSERT_SELECT_FIELD:
				e.HtsInsertSelectField (null, false, 0, true);
				break;
			case HTM_FONT_COLOR:
				tern.TerCommand (TERM_SET_COLOR_DLG);
				break;
			case HTM_FONT_SIZE:
				e.HtsSetFontSize (0, true, true);
				break;
			case HTM_BOLD:
				tern.SetTerCharStyle (TE_CHR_BOLD, true, true);
				break;
			case HTM_ITALIC:
				tern.SetTerCharStyle (TE_CHR_ITALIC, true, true);
				break;
			case HTM_ULINE:
				tern.SetTerCharStyle (TE_CHR_UNDER, true, true);
				break;
			case HTM_SUPSCR:
				tern.SetTerCharStyle (TE_CHR_SUPRSCR, true, true);
				break;
			case HTM_SUBSCR:
				tern.SetTerCharStyle (TE_CHR_SUBSCR, true, true);
				break;
			case HTM_STRIKE:
				tern.SetTerCharStyle (TE_CHR_STRIKE, true, true);
				break;
			case HTM_CHAR_NORMAL: 
				tern.SetTerCharStyle (TE_CHR_NORMAL, false, true);
				break;
			case HTM_PARA_NORMAL:
				e.HtsParaNormal (true);
				break;
			case HTM_LEFT:
				tern.SetTerParaFmt (TE_PARA_LEFT, true, true);
				break;
			case HTM_RIGHT:
				tern.SetTerParaFmt (TE_PARA_RIGHT, true, true);
				break;
			case HTM_CENTER:
				tern.SetTerParaFmt (TE_PARA_CENTER, true, true);
				break;
			case HTM_JUSTIFY:
				tern.SetTerParaFmt (TE_PARA_JUSTIFY, true, true);
				break;
			case HTM_HDR1: 
				e.HtsSetHeader (1,true);
				break;
			case HTM_HDR2:
				e.HtsSetHeader (2,true);
				break;
			case HTM_HDR3: 
				e.HtsSetHeader (3,true);
				break;
			case HTM_HDR4: 
				e.HtsSetHeader (4,true);
				break;
			case HTM_HDR5:
				e.HtsSetHeader (5,true);
				break;
			case HTM_HDR6:
				e.HtsSetHeader (6,true);
				break;
			case HTM_HDR7:
				e.HtsSetHeader (7,true);
				break;
			case HTM_LIST_OL:
				// The list type codes match HtsMenuSelect: 1 checks Numbered and 2 checks
				// Bulleted. Type 5, with third argument 1 or 2, is the definition list;
				// HtsMenuSelect separates term from description by the TE_PARF_DT flag.
				e.HtsSetList (1, 0, 0, true);
				break;
			case HTM_LIST_UL:
				e.HtsSetList (2, 0, 0, true);
				break;
			case HTM_LIST_DT:
				e.HtsSetList (5, 0, 1, true);
				break;
			case HTM_LIST_DD:
				e.HtsSetList (5, 0, 2, true);
				break;
			case HTM_LIST_LVL1: 
				// Level items pass type 0 with levels 1 to 7. Begin List Item below passes all
				// zeros.
				e.HtsSetList (0, 1, 0, true);
				break;
			case HTM_LIST_LVL2: 
				e.HtsSetList (0, 2, 0, true);
				break;
			case HTM_LIST_LVL3: 
				e.HtsSetList (0, 3, 0, true);
				break;
			case HTM_LIST_LVL4: 
				e.HtsSetList (0, 4, 0, true);
				break;
			case HTM_LIST_LVL5: 
				e.HtsSetList (0, 5, 0, true);
				break;
			case HTM_LIST_LVL6: 
				e.HtsSetList (0, 6, 0, true);
				break;
			case HTM_LIST_LVL7: 
				e.HtsSetList (0, 7, 0, true);
				break;
			case HTM_NEW_LIST_ITEM: 
				e.HtsSetList (0, 0, 0, true);
				break;
			case HTM_PRE:
				// Misc paragraph type 4 is the same value HtsMenuSelect tests (parfm == 4) to
				// check Preformatted.
				e.HtsSetMiscParaType (4, true);
				break;
			case HTM_PARA_SPACE: 
				// Toggles paragraph spacing from the current checked state, in the same way as the
				// form case.
				e.HtsSetParaSpace (!HtsMenuSelect (HTM_PARA_SPACE), true); 
				break;
			case HTM_TBL_CREATE: 
				tern.TerCreateTable (-1, -1, true);
				break;
			case HTM_TBL_APPEND_ROW:
				// The first argument chooses append (true) or insert (false); the column calls
				// below follow the same rule.
				tern.TerInsertTableRow (true, true);
				break;
			case HTM_TBL_INSERT_ROW:
				tern.TerInsertTableRow (false, true);
				break;
			case HTM_TBL_DELETE_ROW:
				tern.TerDeleteCells (TERM_CELLS_ROW, true);
				break;
			case HTM_TBL_APPEND_COL:
				tern.TerInsertTableCol (true, true, true);
				break;
			case HTM_TBL_INSERT_COL:
				tern.TerInsertTableCol (false, true, true);
				break;
			case HTM_TBL_DELETE_COL:
				tern.TerDeleteCells (TERM_CELLS_COL, true);
				break;
			case HTM_TBL_CELL_WIDTH_FLAG:
				tern.TerHtmlCellWidthFlag (0, 0, true) ;
				break;
			case HTM_TBL_CELL_COLOR: 
				tern.TerCellColor (0, tc.CLR_BLACK, true);
				break;
			default:
				return false;
			}
			return true;
		}
		//-------------------------------------------------------------------
		public bool HtsMenuEnable (int MenuId) 
		{
			bool RdOnlyFlag = tern.TerGetReadOnly();

			if (MenuId >=  HTM_HDR1 && MenuId <= HTM_TBL_CELL_COLOR)
			{
				if (RdOnlyFlag) return false;
				tc.StrTerField tf;
				if (!tern.GetTerFields (out tf)) return false;

				int ln, tflags, blks, y, w, x;
				int flags;
				string FontName;

				// Only a few outputs are used: y (second), tflags (line flags) and, from the
				// paragraph call, blks (sixth). Every other output is dumped into ln.
				tern.TerGetLineInfo (tf.CurLine, out ln, out y, out ln,  out ln, out ln, 
					               out ln, out tflags, out ln);
				tern.TerGetParaInfo (tf.CurLine, out ln, out ln, out ln, out ln, out ln, 
					                out blks, out ln, out ln, out ln, out ln, out ln, out ln);
				w = tern.TerGetEffectiveFont();
				tern.GetFontInfo (w, out FontName, out ln, out flags);
				// x is the field id of the font at the cursor; it is compared with HIL_ICON to
				// treat icon fields like links.
				x = tern.TerGetFontFieldId (tern.TerGetCurFont(tf.CurLine, tf.CurCol));
				// Inside a table, only the rule, form table and table editing ids stay possible.
				// Every other editing id, including Create Table, is disabled.
				if (True (tflags & TERF_IN_TABLE))
				{
					if (MenuId != HTM_EDIT_RULE  &&
						MenuId != HTM_EDIT_FORM_ID   && MenuId != HTM_TBL_INSERT_ROW &&
						MenuId != HTM_TBL_INSERT_COL && MenuId != HTM_TBL_APPEND_ROW &&
						MenuId != HTM_TBL_APPEND_COL && MenuId != HTM_TBL_DELETE_ROW && 
						MenuId != HTM_TBL_DELETE_COL && MenuId != HTM_TBL_CELL_WIDTH_FLAG &&
						MenuId != HTM_TBL_CELL_COLOR) return false;
				}

				// These literal ids and Font Size are enabled only when the cursor highlight is a
				// form field.
				if (MenuId == 12148 || MenuId == 12149 || MenuId == 12150 || 
					MenuId == 12151 || MenuId == 12152 || MenuId == 12122 ||
					MenuId == HTM_FONT_SIZE)
				{
					if (tf.HilightType == (short) ThlHtml.HTH_FORM_FIELD) return true;
					return false;
				}
				// Edit Rule can only pass the table filter above when the cursor is in a table, so
				// this test mirrors that filter.
				if (MenuId == HTM_EDIT_RULE) return True (tflags & TERF_IN_TABLE) ? true:false;
				if (MenuId == HTM_INSERT_LINK) 
					return (!True (flags & TE_CHR_HAS_LINK) && x != (int)HtlChetInfo.HIL_ICON) ? true:false;
				if (MenuId == HTM_EDIT_LINK) 
					return (!True (flags & TE_CHR_HAS_LINK) && x != (int)HtlChetInfo.HIL_ICON) ? false:true;
				if (MenuId == HTM_SET_FORM_ID) return True (blks & TE_PARF_FORM) ? true:false;
				if (MenuId == HTM_INSERT_TEXT_FIELD || 
					MenuId == HTM_INSERT_BUTTON_FIELD || 
					MenuId == HTM_INSERT_IMAGE_FIELD ||
					MenuId == HTM_INSERT_SELECT_FIELD) return CanInsertField (false);
				if (MenuId == HTM_ADD_SELECT_ITEM || MenuId == HTM_DEL_SELECT_ITEM) 
				{
					// w is reused as a loop index. When no field has focus, it ends at
					// e.TotalFields and the test below fails. Add needs a focused generic list
					// field; Delete also needs iData >= 0.
					for (w=0; w<e.TotalFields; w++)
					{
						if (e.InField[w].ctl !=null && e.InField[w].ctl.Focused) break;
					}
					if (w < e.TotalFields && e.InField[w].type == (int)ThlHtml.HTS_GENERIC_LIST_FIELD)
					{
						if (MenuId == HTM_ADD_SELECT_ITEM) return true;
						if (e.InField[w].iData >=0) return true;
					}
					return false;
				}

				if (MenuId == HTM_TBL_CREATE) return true;

				if (MenuId == HTM_TBL_INSERT_COL  || MenuId == HTM_TBL_INSERT_ROW ||
					MenuId == HTM_TBL_APPEND_COL || MenuId == HTM_TBL_APPEND_ROW ||
					MenuId == HTM_TBL_DELETE_COL || MenuId == HTM_TBL_DELETE_ROW ||
					MenuId == HTM_TBL_CELL_WIDTH_FLAG || MenuId == HTM_TBL_CELL_COLOR)
				{
					// Table row and column commands need y > 0 from the line info.
					return (y > 0) ? true:false;
				}

				if (MenuId == HTM_CUT) 
					return (tern.TerMenuEnable (TERM_CUT) == 0) ? true : false;

				if (MenuId == HTM_PARA_SPACE)
					return ParaSpaceEnabled (blks);
				return true;
			}
			else
			{
				// Fonts and Link are disabled when the document is editable, so they are only
				// available in read-only mode.
				if (!RdOnlyFlag && (MenuId == HTM_FONTS || MenuId == HTM_LINK)) return false;
				if (MenuId == HTM_COPY)
					return (tern.TerMenuEnable (TERM_COPY) == 0) ? true : false;
				if (MenuId == HTM_PRINT_PREVIEW) 
					return (tern.TerMenuEnable (TERM_PREVIEW) == 0);
			}
			return true;
		}
		//------------------------------------------------------------
		public bool HtsMenuSelect (int MenuId) 
		{
			int cflags, blks, ListType, ListLevel;
			int parf, parfm, parf2, pflags;
			int type;
			tc.StrTerField tf;

			Rectangle rect = new Rectangle();

			
			if (MenuId == HTM_PRINT_PREVIEW) return (tern.TerMenuSelect (TERM_PREVIEW) == TERM_PUSHED); 
			int font = tern.TerGetEffectiveFont();
			// cflags (character style bits) and type (the field type tested by the HTM_EXAMPLE to
			// HTM_TT items) both come from the picture info of the effective font.
			tern.TerGetPictInfo (font, out cflags, out rect, out int tmp, out type);
			if (!e.HtsGetParaAttrib (out blks, out ListType, out ListLevel, out parf, out parfm)) return false;
			if (!tern.GetTerFields (out tf)) return false;
			// parf was filled by HtsGetParaAttrib, but it is overwritten here by the sixth output
			// of TerGetParaInfo. All later tests on parf see this value. pflags, the last output,
			// holds the alignment bits.
			if (!tern.TerGetParaInfo (tf.CurLine, 
									  out parf2, 
									  out parf2, 
									  out parf2, 
									  out parf2, 
									  out parf2, 
									  out parf, 
									  out parf2, 
									  out parf2, 
									  out parf2, 
									  out parf2, 
									  out parf2, 
									  out pflags)) return false;
			if (MenuId == HTM_SHOW_PARA_MARK) 
				  return tf.ShowParaMark ? true:false;
			if (MenuId == HTM_SHOW_HIDDEN)
				  return tf.ShowHiddenText ? true:false ; 
			if (MenuId == HTM_VIEWER) return e.HtsInViewMode() ? true:false;
			if (MenuId == HTM_EDITOR) return e.HtsInViewMode() ? false : true;
			if (MenuId == HTM_BOLD) return True (cflags & TE_CHR_BOLD) ? true : false;
			if (MenuId == HTM_ITALIC) return True (cflags & TE_CHR_ITALIC) ? true : false;
			if (MenuId == HTM_ULINE) return True (cflags & TE_CHR_UNDER) ? true : false;
			if (MenuId == HTM_SUPSCR) return True (cflags & TE_CHR_SUPRSCR) ? true : false;
			if (MenuId == HTM_SUBSCR) return True (cflags & TE_CHR_SUBSCR) ? true:false;
			if (MenuId == HTM_STRIKE) return True (cflags & TE_CHR_STRIKE) ? true:false;
			if (MenuId == HTM_EXAMPLE) return (type == (int)HtlChetInfo.HIL_EXAMPLE) ? true:false;
			if (MenuId == HTM_KBD) return (type == (int)HtlChetInfo.HIL_KBD) ? true:false;
			if (MenuId == HTM_SAMP) return (type == (int)HtlChetInfo.HIL_SAMP) ? true:false;
			if (MenuId == HTM_VAR) return (type == (int)HtlChetInfo.HIL_VAR) ? true:false;
			if (MenuId == HTM_TT) return (type == (int)HtlChetInfo.HIL_TT) ? true:false;
			if (MenuId == HTM_PARA_NORMAL) 
				return (blks == 0 && ListType == 0 && parfm == 0)? true:false; 
			if (MenuId == HTM_RIGHT) return True (pflags & TE_PARA_RIGHT) ? true:false;
			if (MenuId == HTM_CENTER) return True (pflags & TE_PARA_CENTER) ? true:false;
			if (MenuId == HTM_JUSTIFY) return True (pflags & TE_PARA_JUSTIFY) ? true:false;
			// Left has no flag of its own: it is checked whenever none of the right, center or
			// justify bits are set.
			if (MenuId == HTM_LEFT) return True (pflags & (TE_PARA_RIGHT|TE_PARA_CENTER|TE_PARA_JUSTIFY)) ? false:true;
			if (MenuId == HTM_PARA_SPACE) 
				return (tf.ParaSpaceBefore > 0 || tf.ParaSpaceAfter > 0) && ParaSpaceEnabled (parf);
			// Header n is checked when blks equals n, for n from 1 to 7.
			if (MenuId == HTM_HDR1) return (blks == 1) ? true: false;
			if (MenuId == HTM_HDR2) return (blks == 2) ? true: false;
			if (MenuId == HTM_HDR3) return (blks == 3) ? true: false;
			if (MenuId == HTM_HDR4) return (blks == 4) ? true: false;
			if (MenuId == HTM_HDR5) return (blks == 5) ? true: false;
			if (MenuId == HTM_HDR6) return (blks == 6) ? true: false;
			if (MenuId == HTM_HDR7) return (blks == 7) ? true: false;
			if (MenuId == HTM_LIST_OL) return (ListType == 1) ? true: false;
			if (MenuId == HTM_LIST_UL) return (ListType == 2) ? true: false;
			if (MenuId == HTM_LIST_DT) return (ListType == 5 && 
												True (parf & TE_PARF_DT)) ? true: false;
			if (MenuId == HTM_LIST_DD) return (ListType == 5 && 
												!True (parf & TE_PARF_DT)) ? true: false;
			if (MenuId == HTM_LIST_LVL1) return (ListLevel == 1) ? true: false;
			if (MenuId == HTM_LIST_LVL2) return (ListLevel == 2) ? true: false;
			if (MenuId == HTM_LIST_LVL3) return (ListLevel == 3) ? true: false;
			if (MenuId == HTM_LIST_LVL4) return (ListLevel == 4) ? true: false;
			if (MenuId == HTM_LIST_LVL5) return (ListLevel == 5) ? true: false;
			if (MenuId == HTM_LIST_LVL6) return (ListLevel == 6) ? true: false;
			if (MenuId == HTM_LIST_LVL7) return (ListLevel == 7) ? true: false;
			// Begin List Item needs parf to equal TE_PARF_LIST_ELEM exactly, not just contain the
			// bit.
			if (MenuId == HTM_NEW_LIST_ITEM) return (parf == TE_PARF_LIST_ELEM) ? true: false;
			if (MenuId == HTM_BLOCKQUOTE) return (parfm == 1) ? true:false;
			if (MenuId == HTM_ADDRESS) return (parfm == 2) ? true:false;
			if (MenuId == HTM_PRE) return (parfm == 4) ? true:false;
			if (MenuId == HTM_PARA_FORM) return (True (parf&TE_PARF_FORM)) ? true:false;
			return false;
		}
	}

	//=============================================================
	internal class OurMenuItem : MenuItem 
	{
		/// <summary>
		/// Zero means no command; it is used for top menus and submenus.
		/// </summary>
		internal int CmdId;

		public OurMenuItem()
		{
		}
	}
}
