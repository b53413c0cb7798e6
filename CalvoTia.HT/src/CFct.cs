/*
 * Gathers the editor's helper operations behind one object. Each method of CFct passes its
 * arguments to the method of the same name on one of the members edit, init, inp, misc, outp or
 * scr, and returns that call's result unchanged. CFct adds no state or checks of its own, so null,
 * empty or out-of-range input is handled, or not, wholly by the called member. The methods are
 * grouped by the member they reach. Those members come from the base class, since CFct is not
 * partial and declares none of them.
 */
using System.Windows.Forms;
 
 
namespace CalvoTia.HT
{
	#region the inner class
	// C_FCT
	
	public class CFct: hc
	{
		/// <summary>
		/// Only hands Htn to the base constructor; CFct keeps no copy of it and runs no code of its
		/// own.
		/// </summary>
		internal CFct(Htn Htn): base(Htn) {}
	
		// C_FCT.C
		internal bool ParaSpaceEnabled(int ParaAuxId)
		{
			// Forwards to edit; every method down to GetParaRange reaches that same member.
			return edit.ParaSpaceEnabled(ParaAuxId);
		}
		
		internal bool CanInsertField(bool msg)
		{
			return edit.CanInsertField(msg);
		}
		
		internal bool SetPictFileName(int pict, string BasePictFile)
		{
			return edit.SetPictFileName(pict, BasePictFile);
		}
		
		internal bool SendFormData(int frm)
		{
			return edit.SendFormData(frm);
		}
		
		internal bool GetNewListName(int counter, out string name)
		{
			// name is an out parameter, so the callee must assign it before returning; CFct only
			// passes the caller's variable through.
			return edit.GetNewListName(counter, out name);
		}
		
		internal bool SetRuleParam(int width, int thickness,
		                    int align, ref int LeftIndent, ref int RightIndent, 
			                  ref int FirstIndent,
			                  ref int SpaceBefore, ref int SpaceAfter, ref int SpaceBetween,
			                  ref int shading, ref int ParaFlags)
		{
			// The seven ref values are passed by reference, so any change the callee makes to the
			// indents, spacing, shading or ParaFlags lands in the caller's variables; width,
			// thickness and align go in by value only.
			return edit.SetRuleParam(width, thickness,
		                    align,
		                    ref LeftIndent, ref RightIndent, ref FirstIndent,
			                  ref SpaceBefore, ref SpaceAfter, ref SpaceBetween, 
			                  ref shading, ref ParaFlags);
		}
		
		internal bool GetParaRange(int LineNo, out int FirstLine, out int LastLine)
		{
			return edit.GetParaRange(LineNo, out FirstLine, out LastLine);
		}
		
		// C_FCT.C
		internal Htn LocateFrameWin(Htn htn, CFct.ClsFrame FrameSet, string target)
		{
			// From here to HtsInitialize2 every call goes to init.
			return init.LocateFrameWin(htn, FrameSet, target);
		}
		
		internal bool SetFrameParent(Htn ParentHtn)
		{
			// This one-argument SetFrameParent goes to init, while the two-argument overload
			// further down goes to misc, so the two overloads differ in target as well as in
			// parameters.
			return init.SetFrameParent(ParentHtn);
		}
		
		internal bool DestroyFrameWindows(CFct.ClsFrame FrameSet)
		{
			return init.DestroyFrameWindows(FrameSet);
		}
	
		internal bool ResetForms()
		{
			return init.ResetForms();
		}
	
		internal bool TernClosing()
		{
			return init.TernClosing();
		}

		internal bool HtsInit(bool standalone,
	           string ScriptWinPath, string ScriptParentWinPath, string ScriptClassSuffix, int ScriptObj )
		{
			// HtsInit takes the standalone flag together with the four script arguments, the same
			// parameters that HtsInitialize and HtsInitialize2 below take between them; each of
			// the three forwards to the init method of its own name.
			return init.HtsInit(standalone,
	           ScriptWinPath, ScriptParentWinPath, ScriptClassSuffix, ScriptObj);
		}
		
		internal bool HtsInitialize(bool standalone)
		{
			return init.HtsInitialize(standalone);
		}
		
		internal bool HtsInitialize2(string ScriptWinPath, string ScriptParentWinPath, 
	           string ScriptClassSuffix, int ScriptObj)
		{
			return init.HtsInitialize2(ScriptWinPath,
	           ScriptParentWinPath, ScriptClassSuffix, ScriptObj);
		}
		
		// C_FCT.C
		internal bool ImportHtmlField(hc.ClsHtmlGroup group, bool InHtmlRead, bool repaint)
		{
			// The inp group runs from here to ExtractHtmlAttrib.
			return inp.ImportHtmlField(group, InHtmlRead, repaint);
		}
		
		internal bool ExpandFields()
		{
			return inp.ExpandFields();
		}
		
		internal int InsertHtmlPict(string pFile, int align)
		{
			return inp.InsertHtmlPict(pFile, align);
		}
		
		internal bool ExpandForms()
		{
			return inp.ExpandForms();
		}
		
		internal bool ResizeFrames(CFct.ClsFrame FrameSet)
		{
			return inp.ResizeFrames(FrameSet);
		}
		
		internal bool CalcFrameSizes(CFct.ClsFrame FrameSet)
		{
			return inp.CalcFrameSizes(FrameSet);
		}
	
		internal bool ExtractHtmlAttrib(string args, string locate, out string OutText)
		{
			// OutText holds whatever the callee assigns; CFct does not look at the returned bool
			// before handing both back.
			return inp.ExtractHtmlAttrib(args, locate, out OutText);
		}
		
		// C_FCT.C
		internal string FloatToStr(float nbr, int dec)
		{
			return misc.FloatToStr(nbr, dec);
		}
		
		internal string FloatToStr(float nbr)
		{
			return misc.FloatToStr(nbr);
		}
		
		internal char SlashChar(string path)
		{
			return misc.SlashChar(path);
		}
		
		internal string SlashStr(string path)
		{
			return misc.SlashStr(path);
		}
		
		internal bool IsSlash(char chr)
		{
			return misc.IsSlash(chr);
		}
		
		internal double ToDouble(System.Windows.Forms.TextBox item, bool DoCmToInches)
		{
			return misc.ToDouble(item, DoCmToInches);
		}
	
		internal double ToDouble(System.Windows.Forms.TextBox item)
		{
			return misc.ToDouble(item);
		}
		
		internal double ToDouble(string txt)
		{
			return misc.ToDouble(txt);
		}
	
		internal double ToDouble(string txt, bool neutral)
		{
			return misc.ToDouble(txt, neutral);
		}
	
		internal double ToDouble(string txt, out bool error, bool neutral)
		{
			return misc.ToDouble(txt, out error, neutral);
		}
	
		internal int strcmpi(string str1, string str2)
		{
			return misc.strcmpi(str1, str2);
		}
		
		internal bool CallDialogBox(Form dlg)
		{
			return misc.CallDialogBox(dlg);
		}
		
		internal int PointSizeToSize(int PointSize, int font)
		{
			return misc.PointSizeToSize(PointSize, font);
		}
		
		internal bool SetFrameTop(Htn e, Htn TopHtn)
		{
			return misc.SetFrameTop(e, TopHtn);
		}
	
		internal bool SetFrameParent(Htn e, Htn PrntHtn)
		{
			return misc.SetFrameParent(e, PrntHtn);
		}
		
		internal int GetFileLength(string FlName)
		{
			return misc.GetFileLength(FlName);
		}
		
		internal int SizeToPointSize(int size, int PointSize, int font)
		{
			return misc.SizeToPointSize(size, PointSize, font);
		}
		
		internal int ToInt(System.Windows.Forms.TextBox item)
		{
			return misc.ToInt(item);
		}
		
		internal int ToInt(string txt)
		{
			return misc.ToInt(txt);
		}
	
		internal int ToInt(string txt, out bool error)
		{
			return misc.ToInt(txt, out error);
		}
		
		internal bool MakeHttpPath(string FileBase, string file, 
	             out string path)
		{
			return misc.MakeHttpPath(FileBase, file, out path);
		}
		
		internal bool SplitPath(string path, 
	             out string pDir, out string pFile)
		{
			return misc.SplitPath(path, out pDir, out pFile);
		}
		
		internal bool IsSameFile(string path1, string path2)
		{
			return misc.IsSameFile(path1, path2);
		}
	
		internal bool XlateCrLf(ref string str, bool CrLfToN)
		{
			return misc.XlateCrLf(ref str, CrLfToN);
		}
	
		internal bool XlateHexChars(ref string str)
		{
			return misc.XlateHexChars(ref str);
		}
		
		internal int HexStrToDec(string str, int len)
		{
			return misc.HexStrToDec(str, len);
		}
		
		internal bool ResetOneTag(int tag)
		{
			return misc.ResetOneTag(tag);
		}
		
		internal bool ResetTags()
		{
			return misc.ResetTags();
		}
	
		internal int SaveTag(int type, int id, string data1)
		{
			return misc.SaveTag(type, id, data1);
		}
		
		internal int GetParaFlag(int flag, int BitOffset, int BitCount)
		{
			return misc.GetParaFlag(flag, BitOffset, BitCount);
		}
		
		internal int SetParaFlag(int flag, int BitOffset, int BitCount, int value)
		{
			// flag is passed by value, so SetParaFlag can only hand back a changed flag through
			// its int return, and the caller must store that result. The SetFlag methods below
			// instead take flag by ref, change the caller's variable directly, and return only a
			// bool.
			return misc.SetParaFlag(flag, BitOffset, BitCount, value);
		}
		
		internal bool SetFlagMisc(ref int flag, int value)
		{
			return misc.SetFlagMisc(ref flag, value);
		}
		
		internal bool SetFlagHdr(ref int flag, int value)
		{
			return misc.SetFlagHdr(ref flag, value);
		}
		
		internal bool SetFlagListType(ref int flag, int value)
		{
			return misc.SetFlagListType(ref flag, value);
		}
		
		internal bool SetFlagListLevel(ref int flag, int value)
		{
			return misc.SetFlagListLevel(ref flag, value);
		}
		
		internal int GetFlagMisc(int flag)
		{
			return misc.GetFlagMisc(flag);
		}
		
		internal int GetFlagHdr(int flag)
		{
			return misc.GetFlagHdr(flag);
		}
		
		internal int GetFlagListType(int flag)
		{
			return misc.GetFlagListType(flag);
		}
		
		internal int GetFlagListLevel(int flag)
		{
			return misc.GetFlagListLevel(flag);
		}
		
		internal bool PrintError(string desc, int code)
		{
			return misc.PrintError(desc, code);
		}
		
		internal CFct.ClsFrame GetFramePtr(Htn htn)
		{
			return misc.GetFramePtr(htn);
		}
		
		internal CFct.ClsFrame GetFramePtrII(CFct.ClsFrame FrameSet, Htn htn)
		{
			// GetFramePtrII takes the frame set to search in, where GetFramePtr takes only the
			// Htn; both return whatever ClsFrame misc gives, and CFct does not check it for null.
			return misc.GetFramePtrII(FrameSet, htn);
		}
	
		internal bool FrameModified(CFct.ClsFrame FrameSet)
		{
			return misc.FrameModified(FrameSet);
		}
		
		internal bool IsFrameTop(Htn htn)
		{
			return misc.IsFrameTop(htn);
		}
		
		internal bool SetTopHtn(Htn e, Htn TopPtr)
		{
			return misc.SetTopHtn(e, TopPtr);
		}
		
		internal Htn GetWindowPointer(bool CheckTarget)
		{
			return misc.GetWindowPointer(CheckTarget);
		}
		
		internal DialogResult ShowMessage(string msg1, string msg2, 
	             MessageBoxButtons buttons)
		{
			// Returns the DialogResult from misc unchanged, so callers compare it against the
			// results that the buttons they passed can produce.
			return misc.ShowMessage(msg1, msg2, buttons);
		}
		
		internal int RetrieveFont(int font, int style, 
	            System.Drawing.Color TextColor, System.Drawing.Color TextBkColor,
	            bool InAnchor, int FontSize, int PointSize,
	            string FontFace, int CurCharSet, int expand)
		{
			return misc.RetrieveFont(font, style,
	            TextColor, TextBkColor,
	            InAnchor, FontSize, PointSize,
	            FontFace, CurCharSet, expand);
		}
		
		internal bool OurPrintf(params object[] msg)
		{
			// The params array is handed on as the single argument msg; CFct neither formats nor
			// inspects the values.
			return misc.OurPrintf(msg);
		}
		
		internal bool LogPrintf(params object[] msg)
		{
			return misc.LogPrintf(msg);
		}
		
		internal bool DrawEval()
		{
			return misc.DrawEval();
		}
	
		// C_FCT.C
		internal int FindFirstFormField(int BeginLine)
		{
			// The outp group is FindFirstFormField, LineIsBullet and GetFileName.
			return outp.FindFirstFormField(BeginLine);
		}
		
		internal bool LineIsBullet(int line)
		{
			return outp.LineIsBullet(line);
		}
		
		internal int GetFileName(bool open, ref string file, string DefExt, string filter)
		{
			// file is ref, so the caller's string goes in and any replacement the callee makes
			// comes back in the same variable.
			return outp.GetFileName(open, ref file, DefExt, filter);
		}
		
		// C_FCT.C
		internal bool BuildScript(string ScriptLine, bool load)
		{
			// Last group, forwarded to scr. CFct enforces no order among BuildScript, LoadScript,
			// LoadScriptEngine and InitScript, so any required sequence must be kept by scr or by
			// the callers.
			return scr.BuildScript(ScriptLine, load);
		}
		
		internal bool LoadScript()
		{
			return scr.LoadScript();
		}
		
		internal bool AddFormToScript(int CurForm)
		{
			return scr.AddFormToScript(CurForm);
		}
		
		internal bool BuildWinObject()
		{
			return scr.BuildWinObject();
		}
		
		internal bool LoadScriptEngine()
		{
			return scr.LoadScriptEngine();
		}
		
		internal bool InitScript()
		{
			return scr.InitScript();
		}	
	}
	#endregion
}
