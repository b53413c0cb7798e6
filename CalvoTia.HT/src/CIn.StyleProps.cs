/*
 * Converts the text of an inline CSS style declaration into a populated hc.ClsHtsStyle, with sizes
 * in twips, and also handles @media blocks inside a style sheet. GetStyleProps looks up each
 * supported property in a fixed order and writes it into a new style object. Each value it stores
 * also sets a bit in PropUsed or Prop2Used, so later code can tell set fields from defaults.
 * Borders go through GetStyBorder and GetStyBorderWidth, list markers through GetListStyleType,
 * and border-style through BorderSet. DoMediaScript and GetNextToken pull one media block out of
 * the style buffer and load it only when its media type matches the printing state, while
 * BuildStyleBuf builds up that buffer in e.pStyleBuf.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

using HT = CalvoTia.HT;
using d = System.Diagnostics.Debug;
using System.Runtime.CompilerServices;

using static System.Math;


using tc = CalvoTia.TE.tc;


namespace CalvoTia.HT
{
    internal partial class CIn : COp
    {





        /// <summary>
        /// Looks up each property on its own through ExtractSpanStyleAttrib, so declaration order
        /// in the input has no effect and the order of the blocks below decides precedence. margin
        /// runs before margin-left/right/top/bottom, background before background-color, and border
        /// before the per-side borders, so the more specific property overwrites the shorthand.
        /// font-size is parsed before letter-spacing because em spacing reads TwipsSize, and
        /// border-style comes after every border block because it rewrites their flags.
        /// e.TempString is shared scratch space for every step. Always returns true.
        /// </summary>
        internal bool GetStyleProps(hc.ClsHtml html, string pProp, int PropLen, out hc.ClsHtsStyle pStyle)
        {
            
            bool WidthUsed = false;
            int pWidth;
            bool ColorUsed = false;
            System.Drawing.Color pColor;
            bool PercentUsed = false;
            int len;
            int i;
            string ptr;
            int digit;            
            bool LeftMarRelative;

            // A fresh style object is created on every call, so fields whose flag bit stays clear
            // keep the class defaults and carry nothing over from earlier calls.
            pStyle = new hc.ClsHtsStyle();
            

            // Only the first PropLen characters are searched, so anything after that in pProp is
            // ignored.
            pProp = pProp.Substring(0, PropLen);

            // Keeps the family name before the first comma, capped at 33 characters. For example,
            // "Arial, sans-serif" becomes "Arial", and a 40-character name with no comma is cut to
            // 33.
            if(ExtractSpanStyleAttrib(pProp,"font-family", out e.TempString)) {                              
                len = e.TempString.Length;
                for (i=0;i<len;i++)
                    if (e.TempString[i]==',')break;
                if (i > 33)
                    i = 33;
                e.TempString = e.TempString.Substring(0,i);

                pStyle.TypeFace = e.TempString;
                pStyle.PropUsed |= hc.ClsHtsStyle.TYPEFACE;
            }

            if(ExtractSpanStyleAttrib (pProp, "font-style",out e.TempString)) {                
                if (OurCmp (e.TempString, "italic")|| OurCmp (e.TempString, "oblique")) {
                    pStyle.FontStyles |= hc.ClsHtsStyle.ITALIC;
                    pStyle.PropUsed |= hc.ClsHtsStyle.ITALIC_PROP;
                }
            }

            if(ExtractSpanStyleAttrib (pProp, "font-weight", out e.TempString)) {                
                // Only these five exact values turn bold on; "normal", "lighter", "400" or "900"
                // leave both the bit and its flag clear.
                if (OurCmp (e.TempString, "bold")|| OurCmp (e.TempString, "bolder")||OurCmp (e.TempString, "600")||OurCmp (e.TempString, "700")||OurCmp (e.TempString, "800")) {
                    pStyle.FontStyles |= hc.ClsHtsStyle.BOLD;
                    pStyle.PropUsed |= hc.ClsHtsStyle.BOLD_PROP;
                }
            }

            if(ExtractSpanStyleAttrib (pProp, "font-size", out e.TempString)) {
                // Entry 3 of hc.FontSize, minus one and times 20 twips per point, is the base for
                // the keyword sizes. Each keyword step multiplies or divides by 1.25. For example,
                // with an entry of 13 the base is 240, small gives 192, x-small gives 153
                // (240/1.5625 = 153.6, truncated), large gives 300, x-large 375 and xx-large 468.
                int BaseFontSize = (hc.FontSize[3]-1)*20;	
                double c = 1.25;

                if (OurCmp (e.TempString, "xx-small")) {
                    pStyle.TwipsSize =(int) (BaseFontSize / c / c /c);
                    pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                } else if (OurCmp (e.TempString, "x-small")) {
                    pStyle.TwipsSize =(int) (BaseFontSize / c / c);
                    pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                } else if (OurCmp (e.TempString, "small")) {
                    pStyle.TwipsSize =(int) (BaseFontSize / c);
                    pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                } else if (OurCmp (e.TempString, "medium")) {
                    pStyle.TwipsSize = BaseFontSize;
                    pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                } else if (OurCmp (e.TempString, "large")) {
                    pStyle.TwipsSize = (int) (BaseFontSize * c);
                    pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                } else if (OurCmp (e.TempString, "x-large")) {
                    pStyle.TwipsSize = (int) (BaseFontSize * c *c);
                    pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                } else if (OurCmp (e.TempString, "xx-large")) {
                    pStyle.TwipsSize = (int) (BaseFontSize * c * c * c);
                    pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                } else {
                    // Each unit suffix is tested only when the string is long enough to hold it,
                    // so Substring never gets a negative start.
                    len = e.TempString.Length;
                    if (len-2>=0 && OurCmp (e.TempString.Substring(len-2),"pt")) {
                        e.TempString = e.TempString.Substring(0,len-2);
                        // Points become twips at 20 per point, so "12pt" is stored as 240.
                        pStyle.TwipsSize= ToInt(e.TempString) * 20;
                        pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                    } else if (len-2>=0 && OurCmp (e.TempString.Substring(len-2),"em")) {
                        e.TempString = e.TempString.Substring(0,len-2);
                        // An em size is based on 240 twips, so "1.5em" becomes 360. EmUsed records
                        // that the size was relative.
                        pStyle.TwipsSize= (int) (240 * ToDouble(e.TempString));
                        pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                        pStyle.EmUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                    } else if (len-2>=0 && OurCmp (e.TempString.Substring(len-2),"px")) {
                        e.TempString = e.TempString.Substring(0,len-2);
                        i = ToInt(e.TempString);
                        pStyle.TwipsSize = ScrToTwipsY(i);
                        pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                    } else if (len-1>=0 && OurCmp (e.TempString.Substring(len-1),"%")) {
                        e.TempString = e.TempString.Substring(0,len-1);
                        // A percentage is stored as a negative number, so "150%" gives -150.
                        // Negative TwipsSize therefore means a percentage and not a twips size.
                        pStyle.TwipsSize= -ToInt(e.TempString);
                        pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                    } else {
                        // A bare number is taken as pixels, but only when it converts to a
                        // positive value; zero or text that fails to parse leaves the size unset.
                        i = ToInt(e.TempString);
                        if (i> 0) {
                            pStyle.TwipsSize= ScrToTwipsY(i);
                            pStyle.PropUsed |= hc.ClsHtsStyle.TWIPS_SIZE;
                        }
                    }
                }
            }

            if(ExtractSpanStyleAttrib (pProp, "letter-spacing", out e.TempString)) {
                // Trimmed first, so trailing spaces do not hide the unit suffix from the checks
                // below.
                e.TempString = e.TempString.Trim();
                len = e.TempString.Length;
                double per;
                if (len-2>=0 && OurCmp (e.TempString.Substring(len-2),"pt")) {
                    e.TempString = e.TempString.Substring(0,len-2);
                    pStyle.expand= ToInt(e.TempString) * 20;
                    pStyle.PropUsed |= hc.ClsHtsStyle.EXPAND;
                } else if (len-2>=0 && OurCmp (e.TempString.Substring(len-2),"px")) {
                    e.TempString = e.TempString.Substring(0,len-2);
                    i = ToInt(e.TempString);
                    pStyle.expand= ScrToTwipsY(i);
                    pStyle.PropUsed |= hc.ClsHtsStyle.EXPAND;
                } else if (len-2>=0 && OurCmp (e.TempString.Substring(len-2),"em")) {
                    e.TempString = e.TempString.Substring(0,len-2);
                    per = ToDouble(e.TempString);
                    // An em spacing is relative to this style's own font size when font-size was
                    // parsed above. Abs undoes the negative form used for percentages. Otherwise
                    // it uses the point size of e.HtsFont[0] times 20. For example, "0.1em" with
                    // TwipsSize 240 gives 24.
                    if (True(pStyle.PropUsed & hc.ClsHtsStyle.TWIPS_SIZE))
                        i = Abs(pStyle.TwipsSize);
                    else 
                        i = e.HtsFont[0].PointSize*20;
                    pStyle.expand = (int) (i * per);
                    pStyle.PropUsed |= hc.ClsHtsStyle.EXPAND;

                } else {
                    // A unitless positive value is treated as points, so "2" gives 40 twips; zero
                    // and negative values are ignored.
                    i = ToInt(e.TempString);
                    if (i> 0) {
                        pStyle.expand= i*20;
                        pStyle.PropUsed |= hc.ClsHtsStyle.EXPAND;
                    }

                }
            }

            if(ExtractSpanStyleAttrib (pProp, "font-variant", out e.TempString)) {

                if (OurCmp (e.TempString, "small-caps")) {
                    pStyle.FontStyles |= hc.ClsHtsStyle.SMALLCAPS;
                    pStyle.PropUsed |= hc.ClsHtsStyle.SMALLCAPS_PROP;
                }
            }
            if(ExtractSpanStyleAttrib (pProp, "text-decoration",out e.TempString)) {

                // Only the start of the value is checked, so "underline line-through" sets
                // underline alone and "line-through underline" sets strikeout alone.
                if (e.TempString.StartsWith("underline")) {
                    pStyle.FontStyles |= hc.ClsHtsStyle.UNDERLINE;
                    pStyle.PropUsed |= hc.ClsHtsStyle.UNDERLINE_PROP;
                }
                if (e.TempString.StartsWith("line-through")) {
                    pStyle.FontStyles |= hc.ClsHtsStyle.STRIKEOUT;
                    pStyle.PropUsed |= hc.ClsHtsStyle.STRIKEOUT_PROP;
                }

            }
            if(ExtractSpanStyleAttrib (pProp, "visibility", out e.TempString)) {
                
                if (OurCmp (e.TempString, "hidden")) {
                    pStyle.FontStyles |= hc.ClsHtsStyle.HIDDEN;
                    pStyle.PropUsed |= hc.ClsHtsStyle.HIDDEN_PROP;
                }
            }

            if(ExtractSpanStyleAttrib (pProp, "direction",out e.TempString)) {
                // Only rtl and ltr change flow, and no PropUsed bit is set here, so other values
                // keep the default flow.
                if (OurCmp (e.TempString, "rtl")) pStyle.flow = hc.ClsHtsStyle.RIGHT2LEFT;
                else if (OurCmp (e.TempString, "ltr"))pStyle.flow = hc.ClsHtsStyle.NORMAL;
            }

            if(ExtractSpanStyleAttrib (pProp, "margin",out e.TempString)) {

                // The percentage branch negates what SizeToTwips returns, so a percentage comes
                // back negative. The percentage is applied to html.WinWidth in screen units and
                // then converted to twips along X. The same pattern repeats for every margin side
                // and text-indent.
                digit = SizeToTwips(e.TempString, true, true, ref PercentUsed);
                if (PercentUsed) {
                    digit = (html.WinWidth * -digit) / 100;
                    digit = ScrToTwipsX(digit);
                }
                // A computed margin of 0 is stored as 1, so after this shorthand none of the four
                // sides is ever exactly zero.
                if (digit == 0) digit =1;
                pStyle.SpaceAfter =pStyle.SpaceBefore = pStyle.RightIndent = pStyle.LeftIndent= digit;
                pStyle.PropUsed |= hc.ClsHtsStyle.SPACE_AFTER | hc.ClsHtsStyle.SPACE_BEFORE | hc.ClsHtsStyle.LEFT_INDENT | hc.ClsHtsStyle.RIGHT_INDENT;

            }

            if(ExtractSpanStyleAttrib (pProp, "margin-left",out e.TempString)) {
                LeftMarRelative = false;
                // Unlike the other sides, this uses SizeToTwips2, which also reports whether the
                // value was relative. That result is stored in EmUsed under the LEFT_INDENT bit.
                digit = SizeToTwips2(e.TempString,true, true,ref PercentUsed,true,out LeftMarRelative);
                if (PercentUsed) {
                    digit = (html.WinWidth * -digit) / 100;
                    digit= ScrToTwipsX(digit);
                }
                pStyle.LeftIndent= digit;
                pStyle.PropUsed |= hc.ClsHtsStyle.LEFT_INDENT;
                if (LeftMarRelative)pStyle.EmUsed |= hc.ClsHtsStyle.LEFT_INDENT;
            }
            if(ExtractSpanStyleAttrib (pProp, "margin-right",out e.TempString)) {
                digit = SizeToTwips(e.TempString,true, true,ref PercentUsed);
                if (PercentUsed) {
                    digit = (html.WinWidth * -digit) / 100;
                    digit= ScrToTwipsX(digit);
                }
                pStyle.RightIndent= digit;
                pStyle.PropUsed |= hc.ClsHtsStyle.RIGHT_INDENT;
            }
            if(ExtractSpanStyleAttrib (pProp, "margin-top",out e.TempString)) {
                digit = SizeToTwips(e.TempString,true, true,ref PercentUsed);
                if (PercentUsed) {
                    digit = (html.WinWidth * -digit) / 100;
                    // Vertical margins are converted with the X scale as well, because the
                    // percentage is taken from the window width.
                    digit = ScrToTwipsX(digit);
                }

                pStyle.SpaceBefore= digit;
                pStyle.PropUsed |= hc.ClsHtsStyle.SPACE_BEFORE;
            }
            if(ExtractSpanStyleAttrib (pProp, "margin-bottom",out e.TempString)) {
                digit = SizeToTwips(e.TempString,true, true,ref PercentUsed);
                if (PercentUsed) {
                    digit = (html.WinWidth * -digit) / 100;
                    digit = ScrToTwipsX(digit);
                }

                pStyle.SpaceAfter= digit;
                pStyle.PropUsed |= hc.ClsHtsStyle.SPACE_AFTER;
            }

            if(ExtractSpanStyleAttrib (pProp, "color",out e.TempString)) {                
                pStyle.color= ExtractColor (e.TempString);                
                pStyle.PropUsed |= hc.ClsHtsStyle.TEXT_COLOR;                
            }

            if(ExtractSpanStyleAttrib (pProp, "background",out e.TempString)) {
                // The shorthand is skipped when it mentions transparent or url anywhere, or is
                // exactly none, so image backgrounds never get read as a color.
                if (e.TempString.IndexOf("transparent")<0 && strcmpi(e.TempString,"none")!=0 &&e.TempString.IndexOf("url")<0) {
                    pStyle.BkColor= ExtractColor(e.TempString);
                    // Pure white is replaced with CLR_WHITE_FORCE so that a white background the
                    // style sets explicitly is kept as a distinct value. background-color below
                    // does the same.
                    if (IsSameColor(pStyle.BkColor, tc.CLR_WHITE)) pStyle.BkColor = tc.CLR_WHITE_FORCE;
                    pStyle.PropUsed |= hc.ClsHtsStyle.BKGND_COLOR;
                }
            }
            if(ExtractSpanStyleAttrib (pProp, "background-color",out e.TempString)) {
                if (strcmpi(e.TempString,"transparent")!=0) {
                    pStyle.BkColor= ExtractColor(e.TempString);
                    if (IsSameColor(pStyle.BkColor, tc.CLR_WHITE)) pStyle.BkColor = tc.CLR_WHITE_FORCE;
                    pStyle.PropUsed |= hc.ClsHtsStyle.BKGND_COLOR;
                }
            }

            if(ExtractSpanStyleAttrib (pProp, "vertical-align",out e.TempString)) {
                // valign is cleared before matching, so an unrecognized value leaves it at 0
                // without the VALIGN flag. super and sub go into FontStyles instead of valign.
                pStyle.valign = 0;
                if (OurCmp (e.TempString, "baseline")) {
                    pStyle.valign = hc.ClsHtsStyle.BASELINEALIGN;
                    pStyle.PropUsed |= hc.ClsHtsStyle.VALIGN;
                } else if (OurCmp (e.TempString, "top")) {
                    pStyle.valign = hc.ClsHtsStyle.TOPALIGN;
                    pStyle.PropUsed |= hc.ClsHtsStyle.VALIGN;
                } else if (OurCmp (e.TempString, "bottom")) {
                    pStyle.valign = hc.ClsHtsStyle.BOTTOMALIGN;
                    pStyle.PropUsed |= hc.ClsHtsStyle.VALIGN;
                } else if (OurCmp (e.TempString, "middle")) {
                    pStyle.valign = hc.ClsHtsStyle.MIDDLEALIGN;
                    pStyle.PropUsed |= hc.ClsHtsStyle.VALIGN;
                } else if (OurCmp (e.TempString, "super")) {
                    pStyle.FontStyles |= hc.ClsHtsStyle.SUPERSCRIPT;
                    pStyle.PropUsed |= hc.ClsHtsStyle.SUPERSCRIPT_PROP;
                } else if (OurCmp (e.TempString, "sub")) {
                    pStyle.FontStyles |= hc.ClsHtsStyle.SUBSCRIPT;
                    pStyle.PropUsed |= hc.ClsHtsStyle.SUBSCRIPT_PROP;
                }
            }

            if(ExtractSpanStyleAttrib (pProp, "text-transform", out e.TempString)) {
                // capitalize and uppercase both map to the same CAPITALIZE bit.
                if (OurCmp (e.TempString, "capitalize")|| OurCmp (e.TempString,"uppercase")) {
                    pStyle.FontStyles |= hc.ClsHtsStyle.CAPITALIZE;
                    pStyle.PropUsed |= hc.ClsHtsStyle.CAPITALIZE_PROP;
                }
            }
            if(ExtractSpanStyleAttrib (pProp, "text-align", out e.TempString)) {
                e.TempString = e.TempString.Trim();
                // Alignment bits are OR-ed into ParaFlags. Any value other than right, center or
                // justify, including "left", falls through to LEFTALIGNED.
                if (OurCmp (e.TempString, "right")) pStyle.ParaFlags |= hc.ClsHtsStyle.RIGHTALIGNED;
                else if (OurCmp (e.TempString, "center")) pStyle.ParaFlags |= hc.ClsHtsStyle.CENTERALIGNED;
                else if (OurCmp (e.TempString, "justify")) pStyle.ParaFlags |= hc.ClsHtsStyle.JUSTIFIED;
               else pStyle.ParaFlags |= hc.ClsHtsStyle.LEFTALIGNED;
                pStyle.PropUsed |= hc.ClsHtsStyle.ALIGNMENT;
            }

            if(ExtractSpanStyleAttrib (pProp, "text-indent", out e.TempString)) {
                digit= SizeToTwips(e.TempString,true, true, ref PercentUsed);
                if (PercentUsed) {
                    digit = (html.WinWidth * -digit) / 100;
                    digit = ScrToTwipsX(digit);
                }
                pStyle.InitIndent = digit;
                pStyle.PropUsed |= hc.ClsHtsStyle.INIT_INDENT;
            }
            if(ExtractSpanStyleAttrib (pProp, "width", out e.TempString)) {
                // width and height store whatever SizeToTwips returns, with no conversion against
                // the window width.
                pStyle.width=SizeToTwips(e.TempString,true, true,ref PercentUsed);
                pStyle.PropUsed |= hc.ClsHtsStyle.CELL_WIDTH;
            }
            if(ExtractSpanStyleAttrib (pProp, "height", out e.TempString)) {
                pStyle.height=SizeToTwips(e.TempString,true, true, ref PercentUsed);
                pStyle.PropUsed |= hc.ClsHtsStyle.CELL_HEIGHT;
            }

            if(ExtractSpanStyleAttrib (pProp, "padding",out e.TempString)) {
                // The padding shorthand copies one size to all four sides. Padding flags go into
                // Prop2Used, not PropUsed.
                pStyle.PaddingBot = pStyle.PaddingTop = pStyle.PaddingRight = pStyle.PaddingLeft=SizeToTwips(e.TempString,true, true, ref PercentUsed);
                pStyle.Prop2Used |= hc.ClsHtsStyle.CELL_PADDING_LEFT | hc.ClsHtsStyle.CELL_PADDING_RIGHT | hc.ClsHtsStyle.CELL_PADDING_TOP | hc.ClsHtsStyle.CELL_PADDING_BOTTOM;
            }
            if(ExtractSpanStyleAttrib (pProp, "padding-left",out e.TempString)) {
                pStyle.PaddingLeft=SizeToTwips(e.TempString,true, true, ref PercentUsed);
                pStyle.Prop2Used |= hc.ClsHtsStyle.CELL_PADDING_LEFT;
            }
            if(ExtractSpanStyleAttrib (pProp, "padding-right",out e.TempString)) {
                pStyle.PaddingRight=SizeToTwips(e.TempString,true, true,ref PercentUsed);
                pStyle.Prop2Used |= hc.ClsHtsStyle.CELL_PADDING_RIGHT;
            }
            if(ExtractSpanStyleAttrib (pProp, "padding-top",out e.TempString)) {
                pStyle.PaddingTop=SizeToTwips(e.TempString,true, true, ref PercentUsed);
                pStyle.Prop2Used |= hc.ClsHtsStyle.CELL_PADDING_TOP;
            }
            if(ExtractSpanStyleAttrib (pProp, "padding-bottom",out e.TempString)) {
                pStyle.PaddingBot=SizeToTwips (e.TempString,true, true, ref PercentUsed);
                pStyle.Prop2Used |= hc.ClsHtsStyle.CELL_PADDING_BOTTOM;
            }

            if(ExtractSpanStyleAttrib (pProp, "border",out e.TempString)) {
                // Only a positive width from the shorthand sets BorderWidth; otherwise a raw bit
                // in Prop2Used is set instead. Color is recorded independently of width.
                GetStyBorder (html, e.TempString, out WidthUsed,out pWidth, out ColorUsed, out pColor);

                if (WidthUsed && pWidth>0) {
                    pStyle.BorderWidth = pWidth;
                    pStyle.PropUsed |= hc.ClsHtsStyle.BORDER_WIDTH;
                }
                else pStyle.Prop2Used |= 4096;
                if (ColorUsed) {
                    pStyle.BorderColor = pColor;
                    pStyle.PropUsed |= hc.ClsHtsStyle.BORDER_COLOR;
                }

            }
            if(ExtractSpanStyleAttrib (pProp, "border-top", out e.TempString)) {
                GetStyBorder (html, e.TempString, out WidthUsed,out pWidth, out ColorUsed, out pColor);

                // Per-side borders accept any width GetStyBorder reports, zero included, so
                // "border-top: none" records a zero top width.
                if (WidthUsed) {
                    pStyle.BrdrTopWidth= pWidth;
                    pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_TOP_WIDTH;
                }
                if (ColorUsed) {
                    pStyle.BrdrTopColor= pColor;
                    pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_TOP_COLOR;
                }
            }
            if(ExtractSpanStyleAttrib (pProp, "border-bottom",out e.TempString)) {
                GetStyBorder (html, e.TempString, out WidthUsed,out pWidth, out ColorUsed, out pColor);

                if (WidthUsed) {
                    pStyle.BrdrBotWidth= pWidth;
                    pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_BOT_WIDTH;
                }
                if (ColorUsed) {
                    pStyle.BrdrBotColor= pColor;
                    pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_BOT_COLOR;
                }
            }
            if(ExtractSpanStyleAttrib (pProp, "border-left",out e.TempString)) {
                GetStyBorder (html, e.TempString, out WidthUsed,out pWidth, out ColorUsed, out pColor);


                if (WidthUsed) {
                    pStyle.BrdrLeftWidth= pWidth;
                    pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_LEFT_WIDTH;
                }
                if (ColorUsed) {
                    pStyle.BrdrLeftColor= pColor;
                    pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_LEFT_COLOR;
                }
            }
            if(ExtractSpanStyleAttrib (pProp, "border-right",out e.TempString)) {
                GetStyBorder (html, e.TempString, out WidthUsed,out pWidth, out ColorUsed, out pColor);

                if (WidthUsed) {
                    pStyle.BrdrRightWidth= pWidth;
                    pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_RIGHT_WIDTH;
                }
                if (ColorUsed) {
                    pStyle.BrdrRightColor= pColor;
                    pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_RIGHT_COLOR;
                }
            }



            if(ExtractSpanStyleAttrib (pProp, "border-style",out e.TempString)) {
                i=0;
                // Records which width flags the border blocks above had set, then clears them all.
                // The flags are restored only for sides whose style BorderSet accepts, so a side
                // styled none, hidden or dotted loses its width flag.
                bool SetAllBorders = True(pStyle.PropUsed & hc.ClsHtsStyle.BORDER_WIDTH);
                bool SetAllBrdrProps = True(pStyle.Prop2Used & (hc.ClsHtsStyle.BRDR_TOP_WIDTH |hc.ClsHtsStyle.BRDR_BOT_WIDTH |hc.ClsHtsStyle.BRDR_LEFT_WIDTH |hc.ClsHtsStyle.BRDR_RIGHT_WIDTH));
                hc.ResetUintFlag(ref pStyle.PropUsed, hc.ClsHtsStyle.BORDER_WIDTH);
                hc.ResetUintFlag(ref pStyle.Prop2Used, hc.ClsHtsStyle.BRDR_TOP_WIDTH |hc.ClsHtsStyle.BRDR_BOT_WIDTH |hc.ClsHtsStyle.BRDR_LEFT_WIDTH |hc.ClsHtsStyle.BRDR_RIGHT_WIDTH);
                // When only the shorthand width was given, its width and color are first copied to
                // all four sides. That way the per-side flags restored below point at real values.
                if(SetAllBorders && !SetAllBrdrProps) {
                    pStyle.BrdrTopWidth=pStyle.BrdrBotWidth=pStyle.BrdrLeftWidth=pStyle.BrdrRightWidth =pStyle.BorderWidth;
                    pStyle.BrdrTopColor=pStyle.BrdrBotColor=pStyle.BrdrLeftColor=pStyle.BrdrRightColor = pStyle.BorderColor;
                    SetAllBrdrProps = true;
                }
                string []toks = e.TempString.Split(' ');
                i = toks.Length;
                // Tokens follow the CSS side order. One value applies to every side that already
                // had a width; with two, top/bottom then left/right. With three, top, then
                // left/right, then bottom; with four, top, right, bottom, left. With two to four
                // values, flags are set for accepted sides even if no width was given for them.
                if (i == 1) {
                    if (BorderSet(html,toks[0])) {
                        if (SetAllBorders)pStyle.PropUsed |= hc.ClsHtsStyle.BORDER_WIDTH; 
                        if (SetAllBrdrProps)pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_TOP_WIDTH | hc.ClsHtsStyle.BRDR_BOT_WIDTH | hc.ClsHtsStyle.BRDR_LEFT_WIDTH | hc.ClsHtsStyle.BRDR_RIGHT_WIDTH;
                    }
                } else if (i == 2) {
                    if (BorderSet(html,toks[0]))pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_TOP_WIDTH |  hc.ClsHtsStyle.BRDR_BOT_WIDTH;
                    if (BorderSet(html,toks[1]))pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_LEFT_WIDTH | hc.ClsHtsStyle.BRDR_RIGHT_WIDTH;
                } else if (i == 3) {
                    if (BorderSet(html,toks[0]))pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_TOP_WIDTH;
                    if (BorderSet(html,toks[1]))pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_LEFT_WIDTH | hc.ClsHtsStyle.BRDR_RIGHT_WIDTH;
                    if (BorderSet(html,toks[2]))pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_BOT_WIDTH;
                } else if (i == 4) {
                    if (BorderSet(html,toks[0]))pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_TOP_WIDTH;
                    if (BorderSet(html,toks[1]))pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_RIGHT_WIDTH;
                    if (BorderSet(html,toks[2]))pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_BOT_WIDTH;
                    if (BorderSet(html,toks[3]))pStyle.Prop2Used |= hc.ClsHtsStyle.BRDR_LEFT_WIDTH;
                }
            }




            if(ExtractSpanStyleAttrib (pProp, "page-break-before",out e.TempString)) {
                // Only a value starting with "always" requests a page break; auto, avoid and
                // others are ignored.
                if (e.TempString.StartsWith("always"))
                    pStyle.PropUsed |= hc.ClsHtsStyle.PAGINATE_BEFORE;
            }
            if(ExtractSpanStyleAttrib (pProp, "page-break-after",out e.TempString)) {
                if (e.TempString.StartsWith("always"))
                    pStyle.PropUsed |= hc.ClsHtsStyle.PAGINATE_AFTER;
            }


            if(ExtractSpanStyleAttrib (pProp, "list-style-type", out ptr)) {
                // The list marker is written straight into the style's BltChar and ListType
                // fields.
                GetListStyleType (html, ptr, out pStyle.BltChar, out pStyle.ListType);
                pStyle.Prop2Used |= hc.ClsHtsStyle.LIST_TYPE;
            }
            return true;

        }





        /// <summary>
        /// Defaults to ListType 0 with BltChar 1, so an unrecognized value gives that same pair.
        /// Bullet shapes change only BltChar, numbering styles change only ListType, and none sets
        /// both to 255. The alpha, greek and latin lower-case styles share one type code. Always
        /// returns true.
        /// </summary>
        internal bool GetListStyleType(hc.ClsHtml html, string str, out int pBltChar, out int pListType)
        {
            

            str = str.Trim();

            pListType = 0;
            pBltChar = 1;
            if (strcmpi (str,"none") == 0) pBltChar = pListType =255;  
            else if (strcmpi (str,"circle") == 0) pBltChar = 111;  //'o' char
            else if (strcmpi (str,"disk") == 0) pBltChar = 1;
            else if (strcmpi (str,"square") == 0)pBltChar = 3;
            else if (strcmpi (str,"decimal") == 0)pListType = 0;
            else if (strcmpi (str,"decimal-leading-zero") == 0)pListType = 22;
            else if (strcmpi (str,"lower-alpha") == 0)pListType = 4;
            else if (strcmpi (str,"lower-greek") == 0)pListType = 4;
            else if (strcmpi (str,"lower-latin") == 0)pListType = 4;
            else if (strcmpi (str,"lower-roman") == 0)pListType = 2;
            else if (strcmpi (str,"upper-alpha") == 0)pListType = 3;
            else if (strcmpi (str,"upper-latin") == 0)pListType = 3;
            else if (strcmpi (str,"upper-roman") == 0)pListType = 1;
            return true;
        }







        /// <summary>
        /// Accepts any style except none, hidden and dotted, so an unknown word counts as a visible
        /// border.
        /// </summary>
        internal bool BorderSet(hc.ClsHtml html, string str)
        {
            return strcmpi(str, "none") != 0 && strcmpi(str, "hidden") != 0 && strcmpi(str, "dotted") != 0;
        }




        /// <summary>
        /// Reads a border shorthand made of space-separated tokens in any order. A token starting
        /// with a digit or '.', or one of thin, medium, thick, is a width. "none" clears the width
        /// and blocks every later width token. "solid" only marks that a style was given. Anything
        /// else is tried as a color, and the last recognized color wins. When only "solid" was
        /// found, the width defaults to 40 twips, the same as medium. Always returns true.
        /// </summary>
        internal bool GetStyBorder(hc.ClsHtml html, string StyleStr, out bool WidthUsed, out int pWidth, out bool ColorUsed, out  System.Drawing.Color pColor)
        {
            
            int i;
            int num;
            bool usebrdrcolor;
            bool usebrdrangle=false;
            bool BorderNow=false;
            bool DefBrdrSet = false;
            System.Drawing.Color bcr;

            WidthUsed = ColorUsed = false;
            pWidth = 0;
            pColor = hc.CLR_BLACK;





            var toks = StyleStr.Split(' ');
            num = toks.Length;
            if (num == 0) return true;
            for(i=0;i<num;i++) {


                // Splitting on single spaces gives empty entries for repeated spaces; those are
                // skipped.
                if (toks[i] == null || toks[i].Length == 0) continue;;
                BorderNow = false;


                if (toks[i][0] >= '0' && toks[i][0] <= '9')BorderNow = true;
                else if (toks[i][0] == '.') BorderNow = true;
                else if (strcmpi(toks[i],"thin")==0)BorderNow = true;
                else if (strcmpi(toks[i],"medium")==0)BorderNow = true;
                else if (strcmpi(toks[i],"thick")==0)BorderNow = true;
                if (BorderNow) {
                    if (!usebrdrangle) {
                        WidthUsed = true;
                        pWidth = GetStyBorderWidth(html,toks[i]);
                    }
                } else if (strcmpi(toks[i],"none")==0) {
                    usebrdrangle =true;
                    WidthUsed = false;
                    pWidth =0;
                } else if (strcmpi(toks[i],"solid")==0) {
                    DefBrdrSet = true;
                } else {
                    string tempstr = toks[i];
                    bool rgbtype = false;
                    // An rgb(...) color written with spaces is split across tokens, so the next
                    // two tokens are joined back onto it. For example, "rgb(1," "2," "3)" becomes
                    // "rgb(1,2,3)". The two extra tokens are skipped only when the joined string
                    // parses as a color.
                    if (toks[i].ToLower().IndexOf("rgb(") == 0 && i + 2 < num) rgbtype = true;
                    if (rgbtype) {
                        tempstr += toks[i+1]  +  toks[i+2];
                    }
                    bcr = ExtractColor2(tempstr, out usebrdrcolor);
                    if (usebrdrcolor) {
                        ColorUsed = true;
                        pColor = bcr;
                        if (rgbtype) {
                            i +=2;
                        }
                    }
                }
            }
            if (!WidthUsed && !ColorUsed && DefBrdrSet) {
                WidthUsed =true;
                pWidth = 40;
            }
            

            return true;
        }




        /// <summary>
        /// Maps the keywords thin, medium and thick to 20, 40 and 60 twips; any other text goes to
        /// SizeToTwips. A percentage indicator from that call is discarded.
        /// </summary>
        internal int GetStyBorderWidth(hc.ClsHtml html, string width)
        {

            bool PercentUsed = false;

            if (strcmpi(width,"thin")==0) return 20;
            else if (strcmpi(width,"medium")==0) return 40;
            else if (strcmpi(width,"thick")==0) return 60;
            return SizeToTwips(width,true,true,ref PercentUsed);

        }




        /// <summary>
        /// Appends style text to e.pStyleBuf, creating it if null; null or empty input leaves the
        /// buffer unchanged. Always returns true.
        /// </summary>
        internal bool BuildStyleBuf(hc.ClsHtml html, string pStyText)
        {
            
            if (pStyText == null || pStyText.Length == 0) return true;
            if (e.pStyleBuf == null) e.pStyleBuf = "";
            e.pStyleBuf +=  pStyText;
            return true;
        }




        /// <summary>
        /// idx must point at the start of a media rule. The six characters there are skipped, then
        /// the media type and an opening brace are read as whitespace-separated tokens. The brace
        /// therefore has to stand apart from the type and from the block body. Returns the index of
        /// the matching closing brace, or len if the braces never balance, so the caller can resume
        /// after the block.
        /// </summary>
        internal int DoMediaScript(hc.ClsHtml html, string CurStyleBuf, int idx, int len)
        {
            int origidx = idx;
            int ptr = origidx+6;
            int endidx;
            string tok = "";
            string tok2 = "";
            char[] media = null;
            string mediabuf;
            int brackets =1;

            idx = ptr;
            idx = GetNextToken(out tok, CurStyleBuf,idx,len);
            // With no media type, or with no standalone "{" after it, nothing is read further and
            // the returned index points just past the tokens already consumed.
            if (tok == "") return idx;
            idx = GetNextToken(out tok2, CurStyleBuf,idx,len);//should be left bracket
            if (tok2 != "{") return idx;

            media = new char[len];
            endidx = idx;
            // The nesting count starts at 1 for the brace already read, so inner rule blocks are
            // copied whole and the loop stops at the brace that closes the media block.
            for (;idx < len;idx++) {
                if (CurStyleBuf[idx] == '{')brackets++;
                else if (CurStyleBuf[idx] == '}')brackets--;
                if (brackets==0)break;
                media[idx-endidx] = CurStyleBuf[idx];
            }
            if (idx-endidx == 0 ) mediabuf = "";
            else mediabuf = new string(media, 0,idx-endidx);


            bool process = false;
            // The block is loaded only when its type matches the current output: "print" while
            // printing or "screen" otherwise. Other types such as "all" are skipped.
            if (True(e.HtsFlags2 & hc.HTS_PRINTING)  && strcmpi(tok,"print")==0)process = true;
            else if (False(e.HtsFlags2 & hc.HTS_PRINTING) && strcmpi(tok,"screen")==0)process = true;

            if (process) {
                // LoadStyle reads e.pStyleBuf, so the block text is swapped in for that one call.
                // The outer buffer is restored afterwards so the rest of the style sheet can still
                // be processed.
                string oldbuf = e.pStyleBuf;
                e.pStyleBuf = mediabuf;
                LoadStyle(html);
                e.pStyleBuf = oldbuf;
            }



            return idx;
        }


        /// <summary>
        /// Skips leading spaces, tabs, CR and LF, then collects characters up to the next
        /// whitespace. It returns the index of that whitespace, or len. For example, "  print {"
        /// from index 0 gives "print" and returns 7. A buffer that is all whitespace yields an
        /// empty token.
        /// </summary>
        private int GetNextToken(out string TokenStr, string buf,int idx, int len)
        {
            int endidx,toklen=0;
            bool nonwhite = false;
            TokenStr = "";
            char[] tmp = new char[len];

            for (endidx = idx; endidx < len; endidx++) {
                if (buf[endidx] == ' ' || buf[endidx] == '\t' || buf[endidx] == '\n' || buf[endidx] == '\r') {
                    if (nonwhite)break;
                } else {
                    nonwhite = true;
                    tmp[toklen] = buf[endidx];
                    toklen++;
                }
            }
            TokenStr =  new string(tmp, 0, toklen);
            return endidx;
        }


    } //class


    


} //namespace
