// Stand-in for the editor control (see Tern.cs): the rest of the members its callers use, which
// keep the setting or value they are given and do nothing more.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace CalvoTia.TE
{
    public partial class Tern
    {
        /// <summary>
        /// Plain public fields, not properties: assigning one raises no event and causes no
        /// repaint. None of the methods in this file reads them.
        /// </summary>
        public bool BorderMargin;
        public int Command;
        public string DictPath;
        public bool DoClassCleanup;
        /// <summary>
        /// Holds the array reference it is given; nothing here parses the bytes or makes a copy.
        /// </summary>
        public byte[] DocxData;
        public bool FittedView;
        public bool HorzScrollBar;
        /// <summary>
        /// Key and path strings are kept as given, and TerSetLicenseKey does not compare its
        /// argument with TernKey.
        /// </summary>
        public string HtmlAddOnKey;
        public bool InServer;
        public bool InWebPage;
        public bool PageMode;
        public bool PrintViewMode;
        public bool RTFOutput;
        public bool ReadOnlyMode;
        public bool ShowRuler;
        public bool ShowStatusBar;
        public bool ShowToolBar;
        public bool ShowVertRuler;
        public string SpellTimeDllFolder;
        public string SpellTimeKey;
        public string TernKey;
        public bool UseWindow;
        public bool VertScrollBar;
        public bool WordWrap;
        // Refuses every key: no product key is held to check it against.
        public static bool TerSetLicenseKey(string key) { return false; }
        /// <summary>
        /// The editing, formatting, table and picture calls below ignore their arguments and return
        /// true, so checking the result cannot show that the document is unchanged.
        /// </summary>
        public bool DeselectTerText(bool p0) { return true; }
        public bool InsertRtfBuf(string p0, int p1, int p2, bool p3) { return true; }
        public bool SetTerCharStyle(int p0, bool p1, bool p2) { return true; }
        public bool SetTerFont(string p0, bool p1) { return true; }
        public bool SetTerParaFmt(int p0, bool p1, bool p2) { return true; }
        public bool SetTerPointSize(int p0, bool p1) { return true; }
        public bool TerAddImageMapRect(int p0, string p1, string p2, string p3, int p4, int p5, int p6, int p7) { return true; }
        public bool TerAdjustHtmlTable() { return true; }
        public bool TerCellColor(int p0, Color p1, bool p2) { return true; }
        /// <summary>
        /// Calls that would create or resolve an id return -1, so no valid index comes out of them.
        /// TerCreateShape also sets its out value to 0, as C# requires of every out parameter
        /// before a normal return.
        /// </summary>
        public int TerCreateHtmlRule(int p0, int p1, int p2, Color p3, int p4) { return -1; }
        public int TerCreateImageMap(string p0) { return -1; }
        public int TerCreateListBulletId(int p0, int p1) { return -1; }
        public int TerCreateShape(int p0, int p1, int p2, int p3, int p4, int p5, int p6, Color p7, int p8, int p9, bool p10, out int p11, bool p12) { p11 = 0; return -1; }
        public bool TerCreateTable(int p0, int p1, bool p2) { return true; }
        public bool TerDeleteCells(int p0, bool p1) { return true; }
        public bool TerDeleteHdrFtr(char p0, bool p1) { return true; }
        /// <summary>
        /// The ref strings in TerDocName, TerFindHlinkField, TerPictAltInfo and TerPictLinkName
        /// come back exactly as passed, and so do the ref ints in TerFindHlinkField.
        /// </summary>
        public bool TerDocName(bool p0, ref string p1) { return true; }
        public bool TerEquateHtmlTable(int p0, int p1) { return true; }
        public bool TerFindHlinkField(string p0, string p1, ref int p2, ref int p3) { return true; }
        public bool TerFlushUndo() { return true; }
        /// <summary>
        /// The info getters set every out value to false, 0 or null and still return true, so a
        /// caller reads empty data as a success. TerGetBulletInfo2 returns -1 instead.
        /// </summary>
        public bool TerGetBulletInfo(int p0, int p1, out bool p2, out int p3, out int p4, out int p5, out int p6) { p2 = false; p3 = 0; p4 = 0; p5 = 0; p6 = 0; return true; }
        public int TerGetBulletInfo2(int p0, int p1, out bool p2, out int p3, out int p4, out int p5, out int p6, out int p7) { p2 = false; p3 = 0; p4 = 0; p5 = 0; p6 = 0; p7 = 0; return -1; }
        public bool TerGetHypertextEx(out string p0, out string p1, bool p2) { p0 = null; p1 = null; return true; }
        public bool TerGetImageMapRectInfo(int p0, int p1, out string p2, out string p3, out string p4, out int p5, out int p6, out int p7, out int p8) { p2 = null; p3 = null; p4 = null; p5 = 0; p6 = 0; p7 = 0; p8 = 0; return true; }
        public int TerGetInputFieldId(string p0) { return -1; }
        public int TerGetListId(string p0) { return -1; }
        public bool TerGetListInfo(int p0, out string p1, out int p2, out int p3) { p1 = null; p2 = 0; p3 = 0; return true; }
        public bool TerGetListLevelInfo(bool p0, int p1, int p2, out int p3, out int p4, out int p5, out string p6, out int p7, out int p8) { p3 = 0; p4 = 0; p5 = 0; p6 = null; p7 = 0; p8 = 0; return true; }
        public bool TerGetListOrInfo(int p0, out int p1, out int p2, out int p3) { p1 = 0; p2 = 0; p3 = 0; return true; }
        /// <summary>
        /// The picture rectangle comes back as Rectangle.Empty, a zero origin and zero size.
        /// </summary>
        public bool TerGetPictInfo(int p0, out int p1, out Rectangle p2, out int p3, out int p4) { p1 = 0; p2 = Rectangle.Empty; p3 = 0; p4 = 0; return true; }
        public int TerGetPictMapId(int p0) { return -1; }
        public bool TerHtmlCellWidthFlag(int p0, int p1, bool p2) { return true; }
        /// <summary>
        /// Returns 0 where the id lookups above return -1, so a name lookup never reports a
        /// negative not-found value.
        /// </summary>
        public int TerImageMapNameToId(string p0) { return 0; }
        public int TerInsertControl(Control p0, string p1, int p2, int p3, bool p4) { return -1; }
        public int TerInsertHyperlink(string p0, string p1, int p2, bool p3) { return -1; }
        public bool TerInsertObjectId(int p0, bool p1) { return true; }
        public int TerInsertPictureFile(string p0, bool p1, int p2, bool p3) { return -1; }
        public bool TerInsertTableCol(bool p0, bool p1, bool p2) { return true; }
        public bool TerInsertTableRow(bool p0, bool p1) { return true; }
        public bool TerInternetGet(string p0, string p1) { return true; }
        public bool TerLineSelected(int p0) { return true; }
        /// <summary>
        /// Both menu calls return 0, while TerMenuSelect2 returns true.
        /// </summary>
        public int TerMenuEnable(int p0) { return 0; }
        public int TerMenuSelect(int p0) { return 0; }
        public bool TerMenuSelect2(int p0) { return true; }
        public int TerNewDivId2(int p0, int p1, int p2, int p3, Color p4, int p5) { return 0; }
        public bool TerNormalizeBlock() { return true; }
        /// <summary>
        /// Overload resolution picks this Bitmap version for a Bitmap argument and the Image
        /// version for any other Image. Both versions behave the same.
        /// </summary>
        public bool TerPastePicture(string p0, Bitmap p1, int p2, int p3, bool p4) { return true; }
        public bool TerPastePicture(string p0, Image p1, int p2, int p3, bool p4) { return true; }
        public bool TerPictAltInfo(int p0, bool p1, ref string p2) { return true; }
        /// <summary>
        /// Returns 0, like TerNewDivId2, rather than the -1 of the creators above.
        /// </summary>
        public int TerPictFromImage(Image p0, int p1, bool p2, string p3) { return 0; }
        public bool TerPictLinkName(int p0, bool p1, ref string p2) { return true; }
        public bool TerPosLineAtTop(int p0, bool p1) { return true; }
        public bool TerPrint(bool p0) { return true; }
        public bool TerRepaginate(bool p0) { return true; }
        public bool TerSavePict(int p0, string p1, ImageFormat p2) { return true; }
        public bool TerSavePict2(int p0, string p1, ImageFormat p2, bool p3) { return true; }
        public bool TerSetBkPictId(int p0, int p1, bool p2) { return true; }
        public bool TerSetCaretPos(int p0) { return true; }
        public bool TerSetCellBorderColor(int p0, Color p1, Color p2, Color p3, Color p4) { return true; }
        public bool TerSetCellInfo(int p0, Color p1, int p2) { return true; }
        public bool TerSetCellInfo2(int p0, Color p1, int p2, int p3) { return true; }
        public bool TerSetCellParam(int p0, int p1, int p2, bool p3) { return true; }
        public bool TerSetCheckboxInfo(int p0, bool p1) { return true; }
        public bool TerSetDefTabWidth(int p0, bool p1) { return true; }
        public bool TerSetDefTextColor(Color p0, bool p1) { return true; }
        public bool TerSetEffectiveFont(int p0) { return true; }
        /// <summary>
        /// A true first argument sets the bits of the mask in TerFlags, and false clears them. From
        /// 0x6, (false, 0x2) leaves 0x4 and (true, 0x1) then gives 0x5; the result is true either
        /// way. The Flags3 to Flags5 and Flags8 setters work the same.
        /// </summary>
        public bool TerSetFlags(bool p0, int p1) { int old = TerFlags; if (p0) TerFlags |= p1; else TerFlags &= ~p1; return true; }
        public bool TerSetFlags3(bool p0, int p1) { int old = TerFlags3; if (p0) TerFlags3 |= p1; else TerFlags3 &= ~p1; return true; }
        public bool TerSetFlags4(bool p0, int p1) { int old = TerFlags4; if (p0) TerFlags4 |= p1; else TerFlags4 &= ~p1; return true; }
        public bool TerSetFlags5(bool p0, int p1) { int old = TerFlags5; if (p0) TerFlags5 |= p1; else TerFlags5 &= ~p1; return true; }
        /// <summary>
        /// Unlike the bool-returning setters, this one and TerSetFlags7 return the value from
        /// before the change: from 0x3, (true, 0x4) returns 0x3 and leaves 0x7.
        /// </summary>
        public int TerSetFlags6(bool p0, int p1) { int old = TerFlags6; if (p0) TerFlags6 |= p1; else TerFlags6 &= ~p1; return old; }
        public int TerSetFlags7(bool p0, int p1) { int old = TerFlags7; if (p0) TerFlags7 |= p1; else TerFlags7 &= ~p1; return old; }
        public bool TerSetFlags8(bool p0, int p1) { int old = TerFlags8; if (p0) TerFlags8 |= p1; else TerFlags8 &= ~p1; return true; }
        public bool TerSetFontId(int p0) { return true; }
        public bool TerSetFontStyle(int p0, int p1, bool p2) { return true; }
        public bool TerSetFrameParam(int p0, int p1, int p2) { return true; }
        public bool TerSetHtmlAutoSpacing(bool p0) { return true; }
        public bool TerSetHtmlCellHeight(int p0, int p1) { return true; }
        public bool TerSetHtmlCellPadding(int p0, int p1, int p2) { return true; }
        public bool TerSetHtmlCellPaddingH(int p0, int p1, int p2) { return true; }
        public bool TerSetHtmlTblCellSpacing(int p0, int p1) { return true; }
        public bool TerSetHtmlTblWidth(int p0, int p1) { return true; }
        public bool TerSetMapRectInfo(int p0, int p1, string p2, string p3, string p4) { return true; }
        public bool TerSetMargin(int p0, int p1, int p2, int p3, bool p4) { return true; }
        public bool TerSetNextFontAux1Id(int p0) { return true; }
        public bool TerSetNextParaAux1Id(int p0) { return true; }
        public bool TerSetOutputFormat(int p0) { return true; }
        public bool TerSetParaAuxId(int p0, int p1, int p2) { return true; }
        public bool TerSetParaSpacing(int p0, int p1, int p2, bool p3) { return true; }
        public bool TerSetPictFrame(int p0, int p1, bool p2) { return true; }
        public bool TerSetPictInfo(int p0, int p1, int p2, int p3) { return true; }
        public bool TerSetPictMapId(int p0, int p1) { return true; }
        public bool TerSetPictPctSize(int p0, int p1, int p2, bool p3, bool p4) { return true; }
        public bool TerSetPictSize(int p0, int p1, int p2) { return true; }
        public bool TerSetRowFlags(int p0, int p1, int p2, bool p3) { return true; }
        public bool TerSetRowKeep(int p0, bool p1, bool p2) { return true; }
        public bool TerSetRtfDocInfo(int p0, string p1) { return true; }
        public bool TerSetSpannedCellProp(int p0, bool p1) { return true; }
        public bool TerTableOutlineBorder(int p0, int p1, Color p2, bool p3) { return true; }
        public bool TerTableOutlineBorder2(int p0, int p1, Color p2, int p3, Color p4, int p5, Color p6, int p7, Color p8, bool p9) { return true; }
        public bool TerUpdateHyperlinkCode(string p0) { return true; }
    }
}
