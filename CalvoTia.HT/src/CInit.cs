/*
 * Sets up and tears down the runtime state of an Htn HTML view. CommonInit fills the shared tables
 * in hc once: font sizes, style names, HTML-to-Windows charset pairs and named character entities.
 * It also runs the evaluation check, and hc.GlbInitDone guards it so later calls return at once.
 * HtsInitialize and HtsInitialize2 both go through HtsInit, which calls CommonInit when needed and
 * then resets the per-instance state in e, its fonts, frame, screen metrics and script engine.
 * HtsClearWindow, ResetForms, DestroyFrameWindows and TernClosing undo that state: clearing a
 * window resets its forms and tags and destroys any child frame windows, and closing also removes
 * the instance from hc.OpenHtn.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalvoTia.TE;

namespace CalvoTia.HT
{
    /// <summary>
    /// Initialization and teardown operations for one Htn, working through e, tern, edit and the
    /// shared tables in hc.
    /// </summary>
    internal class CInit : COp
    {
        internal CInit(Htn Htn) : base(Htn) { }

        /// <summary>
        /// Fills the shared tables in hc. GlbInitDone is set only on the last line, so a call that
        /// throws partway leaves it false and the next call refills everything from the start.
        /// </summary>
        internal void CommonInit()
        {   if (hc.GlbInitDone) return;
            hc.TotalOpenWins=0;
            // Starting flag values; HtsInit copies them into each instance's HtsFlags and
            // HtsFlags2.
            hc.HtsGlbFlags=0x3002400;
            hc.HtsGlbFlags2=1;
            hc.TotalCache = 0;
            // Seven ascending point sizes at indexes 0 to 6.
            hc.FontSize[0]=7; hc.FontSize[1]=9;  hc.FontSize[2]=10; hc.FontSize[3]=12; hc.FontSize[4]=15; hc.FontSize[5]=20; hc.FontSize[6]=30;
            // Names for the 20 style slots 0 to 19, which line up with the 20 HtsFont slots set in
            // HtsInit; for example slot 12, Preformatted Text, gets Courier New at 10 points
            // there.
            hc.FontDesc[0]="Body Text";
            hc.FontDesc[1]="Header 1";      hc.FontDesc[2]="Header 2";     hc.FontDesc[3]="Header 3"; hc.FontDesc[4]="Header 4"; hc.FontDesc[5]="Header 5"; hc.FontDesc[6]="Header 6"; hc.FontDesc[7]="Header 7";
            hc.FontDesc[8]="Address";       hc.FontDesc[9]="Block Quote";   hc.FontDesc[10]="Menu List";   hc.FontDesc[11]="Directory List"; hc.FontDesc[12]="Preformatted Text";
            hc.FontDesc[13]="Example";      hc.FontDesc[14]="Variables";    hc.FontDesc[15]="Keyboard Input"; hc.FontDesc[16]="Sample Text";
            // Entries are written by index, so setting 18 before 17 does not change the result.
            hc.FontDesc[18]="Helvetica Font";
            hc.FontDesc[17]="Times Roman";  hc.FontDesc[19]="Typewriter Style";

            // k starts at -1 and is incremented before each entry, so the first pair lands at
            // index 0 and the count afterwards is k+1. HtmlCharSet[k] and WinCharSet[k] are
            // parallel: the HTML charset name at an index maps to the Windows charset value at the
            // same index.
            int k=-1;
            // Both Western names map to 0, the GDI ANSI charset value.
            k++; hc.HtmlCharSet[k]="windows-1252";   hc.WinCharSet[k] = 0; 
            k++; hc.HtmlCharSet[k]="iso-8859-1";     hc.WinCharSet[k] = 0;   
            k++; hc.HtmlCharSet[k]="windows-1253";   hc.WinCharSet[k]=TerHeader.GREEK_CHARSET;
            k++; hc.HtmlCharSet[k]="iso-8859-7";     hc.WinCharSet[k]=TerHeader.GREEK_CHARSET;
            k++; hc.HtmlCharSet[k]="windows-1250";   hc.WinCharSet[k]=TerHeader.EE_CHARSET;
            k++; hc.HtmlCharSet[k]="iso-8859-2";     hc.WinCharSet[k]=TerHeader.EE_CHARSET;
            k++; hc.HtmlCharSet[k]="windows-1251";   hc.WinCharSet[k]=TerHeader.RUSSIAN_CHARSET;
            k++; hc.HtmlCharSet[k]="iso-8859-5";     hc.WinCharSet[k]=TerHeader.RUSSIAN_CHARSET;
            k++; hc.HtmlCharSet[k]="iso-8859-3";     hc.WinCharSet[k]=TerHeader.RUSSIAN_CHARSET;
            k++; hc.HtmlCharSet[k]="koi8-r";         hc.WinCharSet[k]=TerHeader.RUSSIAN_CHARSET;
            k++; hc.HtmlCharSet[k]="windows-1254";   hc.WinCharSet[k]=TerHeader.TURKISH_CHARSET;
            k++; hc.HtmlCharSet[k]="iso-8859-9";     hc.WinCharSet[k]=TerHeader.TURKISH_CHARSET;
            k++; hc.HtmlCharSet[k]="windows-1257";   hc.WinCharSet[k]=TerHeader.BALTIC_CHARSET;
            k++; hc.HtmlCharSet[k]="iso-8859-4";     hc.WinCharSet[k]=TerHeader.BALTIC_CHARSET;
            k++; hc.HtmlCharSet[k]="big5";           hc.WinCharSet[k]=TerHeader.CHINESEBIG5_CHARSET;
            k++; hc.HtmlCharSet[k]="GB2312";         hc.WinCharSet[k]=TerHeader.GB2312_CHARSET;
            k++; hc.HtmlCharSet[k]="euc-kr";         hc.WinCharSet[k]=TerHeader.HANGEUL_CHARSET;
            k++; hc.HtmlCharSet[k]="iso-2022-kr ";   hc.WinCharSet[k]=TerHeader.HANGEUL_CHARSET;
            // Eighteen pairs were written, k ends at 17, so TotalCharSets is 18.
            hc.TotalCharSets=k+1;
            // k restarts for a second pair of parallel arrays: SpcWord[k] is an HTML entity name
            // and SpcVal[k] its character code, for example "copy" with 169.
            k = -1;
            k++; hc.SpcVal[k]=161; hc.SpcWord[k]="iexcl";
            k++; hc.SpcVal[k]=162; hc.SpcWord[k]="cent";
            k++; hc.SpcVal[k]=163; hc.SpcWord[k]="pound";
            k++; hc.SpcVal[k]=164; hc.SpcWord[k]="curren";
            k++; hc.SpcVal[k]=165; hc.SpcWord[k]="yen";
            k++; hc.SpcVal[k]=166; hc.SpcWord[k]="brvbar";
            k++; hc.SpcVal[k]=167; hc.SpcWord[k]="sect";
            k++; hc.SpcVal[k]=168; hc.SpcWord[k]="uml";
            k++; hc.SpcVal[k]=169; hc.SpcWord[k]="copy";
            k++; hc.SpcVal[k]=170; hc.SpcWord[k]="ordf";
            k++; hc.SpcVal[k]=171; hc.SpcWord[k]="laquo";
            k++; hc.SpcVal[k]=172; hc.SpcWord[k]="not";
            k++; hc.SpcVal[k]=173; hc.SpcWord[k]="shy";
            k++; hc.SpcVal[k]=174; hc.SpcWord[k]="reg";
            k++; hc.SpcVal[k]=175; hc.SpcWord[k]="macr";
            k++; hc.SpcVal[k]=176; hc.SpcWord[k]="deg";
            k++; hc.SpcVal[k]=177; hc.SpcWord[k]="plusmn";
            k++; hc.SpcVal[k]=178; hc.SpcWord[k]="sup2";
            k++; hc.SpcVal[k]=179; hc.SpcWord[k]="sup3";
            k++; hc.SpcVal[k]=180; hc.SpcWord[k]="acute";
            k++; hc.SpcVal[k]=181; hc.SpcWord[k]="micro";
            k++; hc.SpcVal[k]=182; hc.SpcWord[k]="para";
            k++; hc.SpcVal[k]=183; hc.SpcWord[k]="middot";
            k++; hc.SpcVal[k]=184; hc.SpcWord[k]="cedil";
            k++; hc.SpcVal[k]=185; hc.SpcWord[k]="sup1";
            k++; hc.SpcVal[k]=186; hc.SpcWord[k]="ordm";
            k++; hc.SpcVal[k]=187; hc.SpcWord[k]="raquo";
            k++; hc.SpcVal[k]=188; hc.SpcWord[k]="frac14";
            k++; hc.SpcVal[k]=189; hc.SpcWord[k]="frac12";
            k++; hc.SpcVal[k]=190; hc.SpcWord[k]="frac34";
            k++; hc.SpcVal[k]=191; hc.SpcWord[k]="iquest";
            k++; hc.SpcVal[k]=192; hc.SpcWord[k]="Agrave";
            k++; hc.SpcVal[k]=193; hc.SpcWord[k]="Aacute";
            k++; hc.SpcVal[k]=194; hc.SpcWord[k]="Acirc";
            k++; hc.SpcVal[k]=195; hc.SpcWord[k]="Atilde";
            k++; hc.SpcVal[k]=196; hc.SpcWord[k]="Auml";
            k++; hc.SpcVal[k]=197; hc.SpcWord[k]="Aring";
            k++; hc.SpcVal[k]=198; hc.SpcWord[k]="AElig";
            k++; hc.SpcVal[k]=199; hc.SpcWord[k]="Ccedil";
            k++; hc.SpcVal[k]=200; hc.SpcWord[k]="Egrave";
            k++; hc.SpcVal[k]=201; hc.SpcWord[k]="Eacute";
            k++; hc.SpcVal[k]=202; hc.SpcWord[k]="Ecirc";
            k++; hc.SpcVal[k]=203; hc.SpcWord[k]="Euml";
            k++; hc.SpcVal[k]=204; hc.SpcWord[k]="Igrave";
            k++; hc.SpcVal[k]=205; hc.SpcWord[k]="Iacute";
            k++; hc.SpcVal[k]=206; hc.SpcWord[k]="Icirc";
            k++; hc.SpcVal[k]=207; hc.SpcWord[k]="Iuml";
            k++; hc.SpcVal[k]=208; hc.SpcWord[k]="ETH";
            k++; hc.SpcVal[k]=209; hc.SpcWord[k]="Ntilde";
            k++; hc.SpcVal[k]=210; hc.SpcWord[k]="Ograve";
            k++; hc.SpcVal[k]=211; hc.SpcWord[k]="Oacute";
            k++; hc.SpcVal[k]=212; hc.SpcWord[k]="Ocirc";
            k++; hc.SpcVal[k]=213; hc.SpcWord[k]="Otilde";
            k++; hc.SpcVal[k]=214; hc.SpcWord[k]="Ouml";
            k++; hc.SpcVal[k]=215; hc.SpcWord[k]="times";
            k++; hc.SpcVal[k]=216; hc.SpcWord[k]="Oslash";
            k++; hc.SpcVal[k]=217; hc.SpcWord[k]="Ugrave";
            k++; hc.SpcVal[k]=218; hc.SpcWord[k]="Uacute";
            k++; hc.SpcVal[k]=219; hc.SpcWord[k]="Ucirc";
            k++; hc.SpcVal[k]=220; hc.SpcWord[k]="Uuml";
            k++; hc.SpcVal[k]=221; hc.SpcWord[k]="Yacute";
            k++; hc.SpcVal[k]=222; hc.SpcWord[k]="THORN";
            k++; hc.SpcVal[k]=223; hc.SpcWord[k]="szlig";
            k++; hc.SpcVal[k]=224; hc.SpcWord[k]="agrave";
            k++; hc.SpcVal[k]=225; hc.SpcWord[k]="aacute";
            k++; hc.SpcVal[k]=226; hc.SpcWord[k]="acirc";
            k++; hc.SpcVal[k]=227; hc.SpcWord[k]="atilde";
            k++; hc.SpcVal[k]=228; hc.SpcWord[k]="auml";
            k++; hc.SpcVal[k]=229; hc.SpcWord[k]="aring";
            k++; hc.SpcVal[k]=230; hc.SpcWord[k]="aelig";
            k++; hc.SpcVal[k]=231; hc.SpcWord[k]="ccedil";
            k++; hc.SpcVal[k]=232; hc.SpcWord[k]="egrave";
            k++; hc.SpcVal[k]=233; hc.SpcWord[k]="eacute";
            k++; hc.SpcVal[k]=234; hc.SpcWord[k]="ecirc";
            k++; hc.SpcVal[k]=235; hc.SpcWord[k]="euml";
            k++; hc.SpcVal[k]=236; hc.SpcWord[k]="igrave";
            k++; hc.SpcVal[k]=237; hc.SpcWord[k]="iacute";
            k++; hc.SpcVal[k]=238; hc.SpcWord[k]="icirc";
            k++; hc.SpcVal[k]=239; hc.SpcWord[k]="iuml";
            k++; hc.SpcVal[k]=240; hc.SpcWord[k]="eth";
            k++; hc.SpcVal[k]=241; hc.SpcWord[k]="ntilde";
            k++; hc.SpcVal[k]=242; hc.SpcWord[k]="ograve";
            k++; hc.SpcVal[k]=243; hc.SpcWord[k]="oacute";
            k++; hc.SpcVal[k]=244; hc.SpcWord[k]="ocirc";
            k++; hc.SpcVal[k]=245; hc.SpcWord[k]="otilde";
            k++; hc.SpcVal[k]=246; hc.SpcWord[k]="ouml";
            k++; hc.SpcVal[k]=247; hc.SpcWord[k]="divide";
            k++; hc.SpcVal[k]=248; hc.SpcWord[k]="oslash";
            k++; hc.SpcVal[k]=249; hc.SpcWord[k]="ugrave";
            k++; hc.SpcVal[k]=250; hc.SpcWord[k]="uacute";
            k++; hc.SpcVal[k]=251; hc.SpcWord[k]="ucirc";
            k++; hc.SpcVal[k]=252; hc.SpcWord[k]="uuml";
            k++; hc.SpcVal[k]=253; hc.SpcWord[k]="yacute";
            k++; hc.SpcVal[k]=254; hc.SpcWord[k]="thorn";
            k++; hc.SpcVal[k]=255; hc.SpcWord[k]="yuml";
            k++; hc.SpcVal[k]=338; hc.SpcWord[k]="OElig";
            k++; hc.SpcVal[k]=339; hc.SpcWord[k]="oelig";
            k++; hc.SpcVal[k]=352; hc.SpcWord[k]="Scaron";
            k++; hc.SpcVal[k]=353; hc.SpcWord[k]="scaron";
            k++; hc.SpcVal[k]=376; hc.SpcWord[k]="Yuml";
            k++; hc.SpcVal[k]=402; hc.SpcWord[k]="fnof";
            k++; hc.SpcVal[k]=710; hc.SpcWord[k]="circ";
            k++; hc.SpcVal[k]=732; hc.SpcWord[k]="tilde";
            k++; hc.SpcVal[k]=913; hc.SpcWord[k]="Alpha";
            k++; hc.SpcVal[k]=914; hc.SpcWord[k]="Beta";
            k++; hc.SpcVal[k]=915; hc.SpcWord[k]="Gamma";
            k++; hc.SpcVal[k]=916; hc.SpcWord[k]="Delta";
            k++; hc.SpcVal[k]=917; hc.SpcWord[k]="Epsilon";
            k++; hc.SpcVal[k]=918; hc.SpcWord[k]="Zeta";
            k++; hc.SpcVal[k]=919; hc.SpcWord[k]="Eta";
            k++; hc.SpcVal[k]=920; hc.SpcWord[k]="Theta";
            k++; hc.SpcVal[k]=921; hc.SpcWord[k]="Iota";
            k++; hc.SpcVal[k]=922; hc.SpcWord[k]="Kappa";
            k++; hc.SpcVal[k]=923; hc.SpcWord[k]="Lambda";
            k++; hc.SpcVal[k]=924; hc.SpcWord[k]="Mu";
            k++; hc.SpcVal[k]=925; hc.SpcWord[k]="Nu";
            k++; hc.SpcVal[k]=926; hc.SpcWord[k]="Xi";
            k++; hc.SpcVal[k]=927; hc.SpcWord[k]="Omicron";
            k++; hc.SpcVal[k]=928; hc.SpcWord[k]="Pi";
            k++; hc.SpcVal[k]=929; hc.SpcWord[k]="Rho";
            k++; hc.SpcVal[k]=931; hc.SpcWord[k]="Sigma";
            k++; hc.SpcVal[k]=932; hc.SpcWord[k]="Tau";
            k++; hc.SpcVal[k]=933; hc.SpcWord[k]="Upsilon";
            k++; hc.SpcVal[k]=934; hc.SpcWord[k]="Phi";
            k++; hc.SpcVal[k]=935; hc.SpcWord[k]="Chi";
            k++; hc.SpcVal[k]=936; hc.SpcWord[k]="Psi";
            k++; hc.SpcVal[k]=937; hc.SpcWord[k]="Omega";
            k++; hc.SpcVal[k]=945; hc.SpcWord[k]="alpha";
            k++; hc.SpcVal[k]=946; hc.SpcWord[k]="beta";
            k++; hc.SpcVal[k]=947; hc.SpcWord[k]="gamma";
            k++; hc.SpcVal[k]=948; hc.SpcWord[k]="delta";
            k++; hc.SpcVal[k]=949; hc.SpcWord[k]="epsilon";
            k++; hc.SpcVal[k]=950; hc.SpcWord[k]="zeta";
            k++; hc.SpcVal[k]=951; hc.SpcWord[k]="eta";
            k++; hc.SpcVal[k]=952; hc.SpcWord[k]="theta";
            k++; hc.SpcVal[k]=953; hc.SpcWord[k]="iota";
            k++; hc.SpcVal[k]=954; hc.SpcWord[k]="kappa";
            k++; hc.SpcVal[k]=955; hc.SpcWord[k]="lambda";
            k++; hc.SpcVal[k]=956; hc.SpcWord[k]="mu";
            k++; hc.SpcVal[k]=957; hc.SpcWord[k]="nu";
            k++; hc.SpcVal[k]=958; hc.SpcWord[k]="xi";
            k++; hc.SpcVal[k]=959; hc.SpcWord[k]="omicron";
            k++; hc.SpcVal[k]=960; hc.SpcWord[k]="pi";
            k++; hc.SpcVal[k]=961; hc.SpcWord[k]="rho";
            k++; hc.SpcVal[k]=962; hc.SpcWord[k]="sigmaf";
            k++; hc.SpcVal[k]=963; hc.SpcWord[k]="sigma";
            k++; hc.SpcVal[k]=964; hc.SpcWord[k]="tau";
            k++; hc.SpcVal[k]=965; hc.SpcWord[k]="upsilon";
            k++; hc.SpcVal[k]=966; hc.SpcWord[k]="phi";
            k++; hc.SpcVal[k]=967; hc.SpcWord[k]="chi";
            k++; hc.SpcVal[k]=968; hc.SpcWord[k]="psi";
            k++; hc.SpcVal[k]=969; hc.SpcWord[k]="omega";
            k++; hc.SpcVal[k]=977; hc.SpcWord[k]="thetasym";
            k++; hc.SpcVal[k]=978; hc.SpcWord[k]="upsih";
            k++; hc.SpcVal[k]=982; hc.SpcWord[k]="piv";
            k++; hc.SpcVal[k]=8206; hc.SpcWord[k]="lrm";
            k++; hc.SpcVal[k]=8207; hc.SpcWord[k]="rlm";
            k++; hc.SpcVal[k]=8211; hc.SpcWord[k]="ndash";
            k++; hc.SpcVal[k]=8212; hc.SpcWord[k]="mdash";
            k++; hc.SpcVal[k]=8216; hc.SpcWord[k]="lsquo";
            k++; hc.SpcVal[k]=8217; hc.SpcWord[k]="rsquo";
            k++; hc.SpcVal[k]=8218; hc.SpcWord[k]="sbquo";
            k++; hc.SpcVal[k]=8220; hc.SpcWord[k]="ldquo";
            k++; hc.SpcVal[k]=8221; hc.SpcWord[k]="rdquo";
            k++; hc.SpcVal[k]=8222; hc.SpcWord[k]="bdquo";
            k++; hc.SpcVal[k]=8224; hc.SpcWord[k]="dagger";
            k++; hc.SpcVal[k]=8225; hc.SpcWord[k]="Dagger";
            k++; hc.SpcVal[k]=8226; hc.SpcWord[k]="bull";
            k++; hc.SpcVal[k]=8230; hc.SpcWord[k]="hellip";
            k++; hc.SpcVal[k]=8240; hc.SpcWord[k]="permil";
            k++; hc.SpcVal[k]=8242; hc.SpcWord[k]="prime";
            k++; hc.SpcVal[k]=8243; hc.SpcWord[k]="Prime";
            k++; hc.SpcVal[k]=8249; hc.SpcWord[k]="lsaquo";
            k++; hc.SpcVal[k]=8250; hc.SpcWord[k]="rsaquo";
            k++; hc.SpcVal[k]=8254; hc.SpcWord[k]="oline";
            k++; hc.SpcVal[k]=8260; hc.SpcWord[k]="frasl";
            k++; hc.SpcVal[k]=8364; hc.SpcWord[k]="euro";
            k++; hc.SpcVal[k]=8465; hc.SpcWord[k]="image";
            k++; hc.SpcVal[k]=8472; hc.SpcWord[k]="weierp";
            k++; hc.SpcVal[k]=8476; hc.SpcWord[k]="real";
            k++; hc.SpcVal[k]=8482; hc.SpcWord[k]="trade";
            k++; hc.SpcVal[k]=8501; hc.SpcWord[k]="alefsym";
            k++; hc.SpcVal[k]=8592; hc.SpcWord[k]="larr";
            k++; hc.SpcVal[k]=8593; hc.SpcWord[k]="uarr";
            k++; hc.SpcVal[k]=8594; hc.SpcWord[k]="rarr";
            k++; hc.SpcVal[k]=8595; hc.SpcWord[k]="darr";
            k++; hc.SpcVal[k]=8596; hc.SpcWord[k]="harr";
            k++; hc.SpcVal[k]=8629; hc.SpcWord[k]="crarr";
            k++; hc.SpcVal[k]=8656; hc.SpcWord[k]="lArr";
            k++; hc.SpcVal[k]=8657; hc.SpcWord[k]="uArr";
            k++; hc.SpcVal[k]=8658; hc.SpcWord[k]="rArr";
            k++; hc.SpcVal[k]=8659; hc.SpcWord[k]="dArr";
            k++; hc.SpcVal[k]=8660; hc.SpcWord[k]="hArr";
            k++; hc.SpcVal[k]=8704; hc.SpcWord[k]="forall";
            k++; hc.SpcVal[k]=8706; hc.SpcWord[k]="part";
            k++; hc.SpcVal[k]=8707; hc.SpcWord[k]="exist";
            k++; hc.SpcVal[k]=8709; hc.SpcWord[k]="empty";
            k++; hc.SpcVal[k]=8711; hc.SpcWord[k]="nabla";
            k++; hc.SpcVal[k]=8712; hc.SpcWord[k]="isin";
            k++; hc.SpcVal[k]=8713; hc.SpcWord[k]="notin";
            k++; hc.SpcVal[k]=8715; hc.SpcWord[k]="ni";
            k++; hc.SpcVal[k]=8719; hc.SpcWord[k]="prod";
            k++; hc.SpcVal[k]=8721; hc.SpcWord[k]="sum";
            k++; hc.SpcVal[k]=8722; hc.SpcWord[k]="minus";
            k++; hc.SpcVal[k]=8727; hc.SpcWord[k]="lowast";
            k++; hc.SpcVal[k]=8730; hc.SpcWord[k]="radic";
            k++; hc.SpcVal[k]=8733; hc.SpcWord[k]="prop";
            k++; hc.SpcVal[k]=8734; hc.SpcWord[k]="infin";
            k++; hc.SpcVal[k]=8736; hc.SpcWord[k]="ang";
            k++; hc.SpcVal[k]=8743; hc.SpcWord[k]="and";
            k++; hc.SpcVal[k]=8744; hc.SpcWord[k]="or";
            k++; hc.SpcVal[k]=8745; hc.SpcWord[k]="cap";
            k++; hc.SpcVal[k]=8746; hc.SpcWord[k]="cup";
            k++; hc.SpcVal[k]=8747; hc.SpcWord[k]="int";
            k++; hc.SpcVal[k]=8756; hc.SpcWord[k]="there4";
            k++; hc.SpcVal[k]=8764; hc.SpcWord[k]="sim";
            k++; hc.SpcVal[k]=8773; hc.SpcWord[k]="cong";
            k++; hc.SpcVal[k]=8776; hc.SpcWord[k]="asymp";
            k++; hc.SpcVal[k]=8800; hc.SpcWord[k]="ne";
            k++; hc.SpcVal[k]=8801; hc.SpcWord[k]="equiv";
            k++; hc.SpcVal[k]=8804; hc.SpcWord[k]="le";
            k++; hc.SpcVal[k]=8805; hc.SpcWord[k]="ge";
            k++; hc.SpcVal[k]=8834; hc.SpcWord[k]="sub";
            k++; hc.SpcVal[k]=8835; hc.SpcWord[k]="sup";
            k++; hc.SpcVal[k]=8836; hc.SpcWord[k]="nsub";
            k++; hc.SpcVal[k]=8838; hc.SpcWord[k]="sube";
            k++; hc.SpcVal[k]=8839; hc.SpcWord[k]="supe";
            k++; hc.SpcVal[k]=8853; hc.SpcWord[k]="oplus";
            k++; hc.SpcVal[k]=8855; hc.SpcWord[k]="otimes";
            k++; hc.SpcVal[k]=8869; hc.SpcWord[k]="perp";
            k++; hc.SpcVal[k]=8901; hc.SpcWord[k]="sdot";
            k++; hc.SpcVal[k]=8968; hc.SpcWord[k]="lceil";
            k++; hc.SpcVal[k]=8969; hc.SpcWord[k]="rceil";
            k++; hc.SpcVal[k]=8970; hc.SpcWord[k]="lfloor";
            k++; hc.SpcVal[k]=8971; hc.SpcWord[k]="rfloor";
            k++; hc.SpcVal[k]=9001; hc.SpcWord[k]="lang";
            k++; hc.SpcVal[k]=9002; hc.SpcWord[k]="rang";
            k++; hc.SpcVal[k]=9674; hc.SpcWord[k]="loz";
            k++; hc.SpcVal[k]=9824; hc.SpcWord[k]="spades";
            k++; hc.SpcVal[k]=9827; hc.SpcWord[k]="clubs";
            k++; hc.SpcVal[k]=9829; hc.SpcWord[k]="hearts";
            k++; hc.SpcVal[k]=9830; hc.SpcWord[k]="diams";
            // These five entries follow 9830, so the table is not in ascending code order.
            k++; hc.SpcVal[k]=8194; hc.SpcWord[k]="ensp";
            k++; hc.SpcVal[k]=8195; hc.SpcWord[k]="emsp";
            k++; hc.SpcVal[k]=8201; hc.SpcWord[k]="thinsp";
            k++; hc.SpcVal[k]=8204; hc.SpcWord[k]="zwnj";
            k++; hc.SpcVal[k]=8205; hc.SpcWord[k]="zwj";
            // Entries run from index 0 to 246, so TotalSpcWords is 247.
            hc.TotalSpcWords=k+1;

            // Runs the evaluation check with no key supplied, so CheckEval tries its key file and
            // then the registry trial date; the bool it returns is not used here, only the hc.eval
            // and hc.expired state it sets.
            CheckEval(false,"");
            hc.GlbInitDone = true;
        }

        /// <summary>
        /// Plain entry point: passes no script window paths and a script object of 0, so HtsInit
        /// falls back to the defaults "top", "" and "Top" and, when standalone, loads its own
        /// script engine.
        /// </summary>
        internal bool HtsInitialize(bool standalone)
        {
            return HtsInit(standalone,null,null,null,0);
        }

        /// <summary>
        /// Script entry point: always standalone, and hands the caller's window paths, class suffix
        /// and script object through to HtsInit.
        /// </summary>
        internal bool HtsInitialize2(string ScriptWinPath, string ScriptParentWinPath, string ScriptClassSuffix, int ScriptObj)
        {
            return HtsInit(true,ScriptWinPath,ScriptParentWinPath,ScriptClassSuffix,ScriptObj);
        }

        /// <summary>
        /// Builds the full per-instance state. Steps, in order: shared tables, control creation,
        /// form and field arrays, document state reset, 20 style fonts, editor setup (standalone)
        /// or link attribute copy (embedded), frame size, screen metrics, then scripting. Its only
        /// return is true.
        /// </summary>
        internal bool HtsInit(bool standalone, string ScriptWinPath, string ScriptParentWinPath, string ScriptClassSuffix, int ScriptObj)
        {   int f,p;
            IntPtr w,z;
            string s;
            int[] fmt;
            CalvoTia.TE.tc.StrTerField tf;
            COp.TEXTMETRIC tm;

            if (!hc.GlbInitDone) CommonInit();  // just once per DLL initialization!
            // Creates the control's handle first when it is missing, so the later tern calls run
            // against a created control.
            if (!tern.IsHandleCreated) tern.TerCreateControl();

            e.MaxForms=100;
            // The array holds MaxForms+1 slots, but the loop fills only indexes 0 to 99, so slot
            // 100 stays null; the field array below follows the same pattern with 200.
            e.form = new hc.ClsForm[e.MaxForms+1];
            for (f=0; f<e.MaxForms; f++) e.form[f] = new hc.ClsForm().init();

            e.MaxFields=200;
            e.InField = new hc.ClsField[e.MaxFields+1];
            for (f=0; f<e.MaxFields; f++) e.InField[f] = new hc.ClsField().init();

            // Counters and tables go back to zero or null, and the instance flags are copied from
            // the shared defaults, so a second HtsInit on the same instance starts from an empty
            // document.
            e.TotalForms=0; e.TotalFields=0; e.TotalStyles=0; e.MaxStyles=0; e.HtsStyle=null;
            e.pStyleBuf=null; e.HtsFlags=hc.HtsGlbFlags; e.HtsFlags2=hc.HtsGlbFlags2; e.SentForm=-1;
            e.ParaChar='\u0015'; e.BulletChar='\u0095';
            // These two spacings are passed to TerSetParaSpacing in the standalone branch below.
            e.ParaSpaceAfter=270; e.ParaSpaceBefore=135;
            e.LinkBase=""; e.NextFieldId=FIRST_FIELD_ID; e.FileName=""; e.BkndPictFile="";
            e.DocTitle=""; e.SrcTagDir=""; e.IsHtmlFile=true; e.BaseFontSize=3; e.InRtfToHtml=false; e.MaxTags=0; e.TotalTags=0; e.TagTbl=null;
            e.InViewMode=tern.ReadOnlyMode;  e.UsfList=0;
            e.ProjectDir=""; 
            // Stored as a bool: true only when the control reports 1 for parameter 29.
            e.IsAsianSys = tern.TerGetParam(29)==1;
            e.DocHtmlCharSet=""; 
            e.DocWinCharSet = 1;
            e.ScriptLang= 1;
            e.ScriptObject=ScriptObj;  
            // Null or empty arguments fall back to defaults; for example HtsInitialize passes
            // null, giving WinPath "top", ParentWinPath "" and ClassSuffix "Top".
            if (ScriptWinPath!=null && ScriptWinPath.Length>0) e.WinPath=ScriptWinPath; else e.WinPath="top";
            if (ScriptParentWinPath!=null && ScriptParentWinPath.Length>0) e.ParentWinPath=ScriptParentWinPath; else e.ParentWinPath="";
            if (ScriptClassSuffix!=null && ScriptClassSuffix.Length>0) e.ClassSuffix=ScriptClassSuffix; else e.ClassSuffix="Top";
            e.pScript=null;  e.ScriptLen=0;
            e.TargetFrame=""; e.FrameName=""; e.DefTarget="";
            // Frame, frame parent and top window all start as this instance; SetFrameParent can
            // later replace FrmParentHtn.
            e.FrmHtn=e.FrmParentHtn=e.TopHtn=e;  e.ActiveHtn=null;  e.IgnoreActiveWnd=false;
            e.HtsAnim = new hc.StrAnim();
            // hc.DefBkColor is used unless it equals the auto color, in which case white is used.
            // The result also seeds CurWinBkColor on the next line.
            if (!IsSameColor(hc.DefBkColor,CalvoTia.TE.tc.CLR_AUTO)) e.TextDefBkColor=hc.DefBkColor; else e.TextDefBkColor=Color.White;
            e.CurWinBkColor=e.TextDefBkColor;  e.BkColorSet=false;  e.CurTextColor=Color.Black;

            // Each of the 20 slots starts as a copy of the control's font 0: typeface, point size,
            // text color and background color, with style 0.
            for (f=0; f<20; f++)
            { e.HtsFont[f].init();
              tern.GetFontInfo(0,out e.HtsFont[f].typeface,out e.HtsFont[f].PointSize,out p);
              tern.TerGetTextColor(0,out e.HtsFont[f].TextColor,out e.HtsFont[f].TextBkColor);
              e.HtsFont[f].style=0;     // Normal
            }
            // Typeface overrides by slot index, matching FontDesc: slot 11 (Directory List) uses
            // Century Gothic, slot 18 (Helvetica Font) uses Arial, and slots 12 to 16 and 19 use
            // Courier New.
            e.HtsFont[11].typeface="Century Gothic";
            e.HtsFont[13].typeface="Courier New";
            e.HtsFont[12].typeface="Courier New";
            e.HtsFont[19].typeface="Courier New";
            e.HtsFont[14].typeface="Courier New";
            e.HtsFont[15].typeface="Courier New";
            e.HtsFont[16].typeface="Courier New";
            e.HtsFont[18].typeface="Arial";

            // The body size is forced to 11 only when standalone; an embedded instance keeps the
            // size read from the control. Slots 8 to 10 and 14 to 18 keep the control's size in
            // both cases.
            if (standalone) e.HtsFont[0].PointSize=11;
            e.HtsFont[1].PointSize=24;
            e.HtsFont[2].PointSize=18;
            e.HtsFont[3].PointSize=14;
            e.HtsFont[4].PointSize=12;
            e.HtsFont[5].PointSize=10;
            e.HtsFont[6].PointSize=8;
            e.HtsFont[7].PointSize=8;
            e.HtsFont[11].PointSize=14;
            e.HtsFont[13].PointSize=9;
            e.HtsFont[12].PointSize=10;
            e.HtsFont[19].PointSize=9;

            // Slots 1 to 7 (the headers) get style 2 and slot 8 (Address) gets style 4; every
            // other slot keeps the style 0 set in the loop above.
            e.HtsFont[1].style=2;
            e.HtsFont[2].style=2;
            e.HtsFont[3].style=2;
            e.HtsFont[4].style=2;
            e.HtsFont[5].style=2;
            e.HtsFont[6].style=2;
            e.HtsFont[7].style=2;                                                                           
            e.HtsFont[8].style=4;

            if (tern.TerGetParam(1)==1)
                {   tern.TerGetLine(0,out s,out fmt); }

            // Standalone setup turns the control into an HTML viewer: tab width, link appearance,
            // editor fields, paragraph spacing, event handlers and extra flag bits.
            if (standalone)
             {  tern.TerSetDefTabWidth(260,false);
                e.LinkColor=ToColor(0xff0000);
                e.LinkStyle=1;
                // Read-modify-write: the whole field structure is fetched, edited in tf and
                // written back by SetTerFields; edits to tf have no effect on the control until
                // that call.
                tern.GetTerFields(out tf);
                tf.TextBkColor=e.TextDefBkColor;
                tf.LinkStyle=0x4080;
                tf.LinkColor=e.LinkColor;
                tf.LinkDblClick=false;
                tf.ShowProtectCaret=false;
                tf.ModifyProtectColor=false;
                tf.modified=false; 
                tf.ShowTableGridLines=false;
                tf.HtmlMode=true;
                tern.SetTerFields(tf);
                tern.TerSetParaSpacing(e.ParaSpaceBefore,e.ParaSpaceAfter,0,false);
                tern.Command=710;
            
                // Routes the control's hypertext and resize events to the handlers on edit.
                tern.Hypertext += new Tern.EventHypertext(edit.EvHypertext);
                tern.Resize += new EventHandler(edit.EvResize);
                tern.TerSetFlags(true, 0x4000000);
                tern.TerSetFlags3(true, 0x2000);
                tern.TerSetFlags5(true, 0x10000);
              }
            else  // if not standalone, load main window link attributes for when loading links
             {  tern.GetTerFields(out tf);
                e.LinkStyle=tf.LinkStyle;
                e.LinkColor=tf.LinkColor;
            }
            // The top frame is a frame set that covers the control's window rectangle and points
            // back to this instance.
            e.frame = new hc.ClsFrame();
            e.frame.IsFrameSet=true;  e.frame.x=tf.TerWinRect.X;  e.frame.y=tf.TerWinRect.Y;
            e.frame.htn=e;  e.frame.width=tf.TerWinRect.Width;  e.frame.height=tf.TerWinRect.Height;
            // Reads the window style (GWL_STYLE). When WS_VSCROLL is set and the fixed vertical
            // scroll flag is clear, the frame widens by the vertical scroll bar width; when
            // WS_HSCROLL is set, it grows by the horizontal bar height. For example, a 600-pixel
            // rectangle with a 17-pixel vertical bar gives a frame width of 617.
            if (tern.UseWindow)
            {   f=Win32.GetWindowLong(tern.Handle, -16);
                if (True(f & 0x200000) && !True(e.HtsFlags & HFLAG_FIXED_VSCROLL))
                    e.frame.width+=Win32.GetSystemMetrics(2);
                if (True(f & 0x100000)) e.frame.height+=Win32.GetSystemMetrics(3);
            }

            // A memory DC compatible with the screen gives the horizontal and vertical pixels per
            // logical inch (LOGPIXELSX and LOGPIXELSY) and the font metrics below.
            w=Win32.CreateCompatibleDC(IntPtr.Zero);
            e.ScrResX=GetDeviceCaps(w, 88);
            e.ScrResY=GetDeviceCaps(w, 90);
            // The previously selected object is saved in z and put back before DeleteDC, so the DC
            // is deleted in the same state it was created in.
            z=SelectObject(w,Win32.GetStockObject(16));  // system fixed font
            Win32.GetTextMetrics(w,out tm);
            SelectObject(w,z);
            e.SysCharHeight=tm.tmHeight;
            // Integer arithmetic: an average width of 8 gives 8*87/100 = 696/100 = 6.
            e.SysCharWidth=(tm.tmAveCharWidth*87)/100;  /* so pages are fit to windows, subtract some width so pages split */
            Win32.DeleteDC(w);

            // Scripting starts only for a standalone instance whose HFLAG_NO_SCRIPT bit is clear.
            // A new engine is loaded only when no script object was passed in (ScriptObj 0);
            // InitScript runs in both cases.
            if (standalone && !True(e.HtsFlags & HFLAG_NO_SCRIPT))
              {  // create scripting object & load styles so DOM can do its thing
                 if (e.ScriptObject==0)
                        LoadScriptEngine();
                 InitScript();
              }
            // Clears the modified state so the setup changes above do not count as edits to the
            // document.
            tern.TerSetModify(false);
            return(true);
        }

        /// <summary>
        /// Drops form data first. When child frames exist, it makes the top window active before
        /// destroying them. Finally, it finds this instance in hc.OpenHtn by linear search and
        /// nulls its slot. TotalOpenWins is left unchanged, and if the instance is not found, f
        /// ends equal to TotalOpenWins and nothing is written.
        /// </summary>
        internal bool TernClosing()
        {   ResetForms();  if (e.frame.TotalFrames>0) { e.HtsSetActiveWnd(e.HtsGetTopWin()); DestroyFrameWindows(e.frame); }
            int f;
            for (f=0; f<hc.TotalOpenWins; f++) if (hc.OpenHtn[f]==e) break;
            if (f<hc.TotalOpenWins) hc.OpenHtn[f]=null;
            return(true);
        }

        /// <summary>
        /// Replaces only FrmParentHtn, which HtsInit set to this instance; always returns true.
        /// </summary>
        internal bool SetFrameParent(Htn ParentHtn)
        {   e.FrmParentHtn=ParentHtn;
            return(true);
        }

        public Htn HtsGetTopWin()
        { return(e.TopHtn);
        }

        /// <summary>
        /// Nulls each live field's item, data and OnClick/OnChange references and each form's name,
        /// then drops both arrays and zeroes all four counts. Afterwards form and InField are null
        /// with MaxForms and MaxFields at 0; HtsInit is the code here that allocates them.
        /// </summary>
        internal bool ResetForms()
        {   for (int f=0; f<e.TotalFields; f++)
            {   e.InField[f].pItem=null; e.InField[f].pData=null;
                e.InField[f].OnClick=null;  e.InField[f].OnChange=null;
            }
            for (int f=0; f<e.TotalForms; f++)
            {   e.form[f].name=null;
            }
            e.TotalForms=0; e.TotalFields=0;  e.form=null; e.InField=null;  e.MaxForms=0; e.MaxFields=0;
            return(true);
        }

        /// <summary>
        /// Walks the frame tree depth first. Nested frame sets recurse, leaf frames with an
        /// instance have their window cleared and their control disposed, and leaves with a null
        /// instance are skipped. The child list is dropped and its counts zeroed only after every
        /// child has been handled; an empty set returns at once.
        /// </summary>
        internal bool DestroyFrameWindows(hc.ClsFrame FrameSet)
        {
            if (FrameSet.TotalFrames==0) return(true);
            for (int f=0; f<FrameSet.TotalFrames; f++)
             {  hc.ClsFrame frame=FrameSet.child[f];
                if (frame.IsFrameSet) DestroyFrameWindows(frame);
                else { if (frame.htn==null) continue;
                       frame.htn.HtsClearWindow();
                       frame.htn.tern.Dispose();
                       frame.htn=null;
                }
             }
            FrameSet.child=null;   FrameSet.TotalFrames=FrameSet.MaxFrames=0;
            return(true);
        }

        /// <summary>
        /// When a target frame name is set, GetWindowPointer(true) may resolve to another instance,
        /// and then that instance is cleared instead of this one and its result returned.
        /// </summary>
        public bool HtsClearWindow()
        {   if (e.TargetFrame!="")
                {   Htn Which=GetWindowPointer(true);
                    if (Which!=e) return(Which.HtsClearWindow());
                }
            // Read-only is lifted only when the instance is not in view mode, so a view-mode
            // window stays read-only after clearing.
            if (!e.HtsInViewMode() && tern.TerGetReadOnly()) tern.TerSetReadOnly(false);
            tern.TerSetBkPictId(0,2,false); // no background picture
            tern.TerSetFlags(false,0x8000);
            tern.Data="";  /* reset the data to empty state */
            tern.TerSetFlags(false,0x200);
            // All 20 style slots are marked unused and rebuilt through RetrieveFont with the
            // document's Windows charset.
            for (int f=0; f<20; f++) { e.HtsFont[f].InUse=false; RetrieveFont(f,0,Color.Black,Color.White,false,0,0,null,e.DocWinCharSet,0); }
            e.LinkBase="";  e.BkndPictFile="";
            e.UsfList=0; ResetForms();
            ResetTags();
            if (e.frame.TotalFrames>0)                      // Must Destroy Old Frame Windows
            {   string OldTarget; e.HtsGetTarget(out OldTarget); e.HtsSetTarget(""); 
                e.HtsSetActiveWnd(e.HtsGetTopWin()); DestroyFrameWindows(e.frame); e.HtsSetTarget(OldTarget);
            }
            // Drops the style count; the style buffers set in HtsInit are not touched here.
            e.TotalStyles=0;
            return(true);
        }

        /// <summary>
        /// Returns true immediately once hc.eval is false. Otherwise it takes the key from the
        /// argument, or from a fixed file when none is supplied. A key whose length and three fixed
        /// segments match hc.LicenseKey turns evaluation off and returns true. Any other key falls
        /// through to the trial-date check, which sets hc.expired and returns false.
        /// </summary>
        internal static bool CheckEval(bool KeyProvided, string key)
        {   if (!hc.eval) return(true);

            if (!KeyProvided)
            {   string KeyFile="k:\\htn\\key.txt";  /* read key from this file on first load */
                if (System.IO.File.Exists(KeyFile))
                { System.IO.StreamReader str=null;
                  if ((str=new System.IO.StreamReader(KeyFile))!=null)
                     { key=str.ReadToEnd(); str.Close();
                       // ReadToEnd returns the whole file, including any trailing line break, so
                       // the text is cut to the license key's length before the length comparison
                       // below.
                       if (key.Length>hc.LicenseKey.Length) key=key.Substring(0,hc.LicenseKey.Length);
                    }
                }
            }
            if (key.Length==hc.LicenseKey.Length)
            {   if (key.Substring(0,4)==hc.LicenseKey.Substring(0,4) && key.Substring(5,5)==hc.LicenseKey.Substring(5,5)
                && key.Substring(11,5)==hc.LicenseKey.Substring(11,5))
                 {  hc.eval=false;  hc.expired=false; return(true); }
            }
            string subkeyname="Software\\CalvoTia\\Htn15\\Eval";
            Microsoft.Win32.RegistryKey basekey=Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey subkey=null; object key1 =null; System.DateTime createddate=System.DateTime.Now;
            // If the subkey is missing, OpenSubKey returns null and GetValue throws, which is
            // caught, leaving subkey null. If the stored value is not a number, the parse throws
            // after key1 is set, so createddate stays DateTime.Now and nothing is rewritten.
            try { subkey=basekey.OpenSubKey(subkeyname,true); key1 = subkey.GetValue("Date"); createddate=new System.DateTime(Convert.ToInt64(key1.ToString()));}
            catch (System.Exception) {}
            // First run (no subkey or no Date value): creates the subkey and stores today's date
            // as ticks, so the trial counts from today.
            if (subkey==null || key1==null)
            {   subkey = basekey.CreateSubKey(subkeyname); createddate=System.DateTime.Today;  subkey.SetValue("Date", createddate.Ticks);
            }
            subkey.Close();
            // Whole days since the stored date; for example, a date stored 15 days ago gives 15
            // days used, 0 remaining and expired true, while 3 days ago gives 12 remaining.
            hc.EvalDaysUsed=(System.DateTime.Today-createddate).Days;
            hc.EvalDaysRemaining=15-hc.EvalDaysUsed;
            hc.expired = (hc.EvalDaysRemaining<=0);
            return(false);
        }

        /// <summary>
        /// Checks the supplied key and shows a message box when evaluation is still on. It returns
        /// true when the key was accepted or evaluation was already off, in which case CheckEval
        /// returns at once and no message appears.
        /// </summary>
        static public bool HtsSetLicenseKey(string key)
        {   CheckEval(true,key);
            if (hc.eval) MessageBox.Show("Invalid Product License Key for HTML Add-on!");
            return(!hc.eval);
        }
    }
}
