/*
 * Gathers, in one PdfConverter subclass, a set of internal wrappers that forward each call
 * unchanged to members reached as Flow, Objects and misc. Each wrapper returns the target's result
 * and passes out parameters straight through. Callers in this assembly create one instance,
 * optionally around a PdfDocument, and use it as a single entry point. The wrappers keep no state
 * of their own, so whatever order of calls the output needs is not checked here. The using
 * directive exists for the DialogResult and MessageBoxButtons types in the message wrapper.
 */
using System.Windows.Forms;
namespace CalvoTia.Pdf
{
public class PdfFacade:PdfConverter
{
	/// <summary>
	/// Both constructors are internal, so only code in this assembly can create a facade; this one
	/// relies on PdfConverter's parameterless constructor.
	/// </summary>
	internal PdfFacade(){}
	/// <summary>
	/// Hands the document to PdfConverter's constructor; the facade itself stores no reference to
	/// it.
	/// </summary>
	internal PdfFacade(PdfDocument doc):base(doc){}
	/// <summary>
	/// InLen, the out length and the returned buffer all come from or go to Flow.SsDeflate; nothing
	/// is checked or copied here.
	/// </summary>
	internal byte[] SsDeflate(byte[] InBuf,int InLen,out int pOutLen,bool HiComp){return(Flow.SsDeflate(InBuf,InLen,out pOutLen,HiComp));}
	/// <summary>
	/// Char-array twin of the byte overload, with the same pass-through of pOutLen and HiComp.
	/// </summary>
	internal char[] SsDeflate(char[] InBuf,int InLen,
		    out int pOutLen,bool HiComp) {return(Flow.SsDeflate(InBuf,InLen,out pOutLen,HiComp));}
	internal bool PdfOut(PdfConverter.ClsPdfOut pdf,char[] InBuf,int len) {return(Objects.PdfOut(pdf,InBuf,len));}
	internal char[] ToHex(byte CurChar) {return(Objects.ToHex(CurChar));}
	internal int InsertPdfString(PdfConverter.ClsPdfOut pdf,int off,string str) {return(Objects.InsertPdfString(pdf,off,str));}
	internal bool WritePdfString(string str,bool DoEncrypt,int obj) {return(Objects.WritePdfString(str,DoEncrypt,obj));}
	internal bool WritePdfDictU(string name,string pVal,int val,bool DoEncrypt,int obj) {return(Objects.WritePdfDictU(name,pVal,val,DoEncrypt,obj));}
	internal bool WritePdfTextCrLf(PdfConverter.ClsPdfOut pdf,string text,bool flush) {return(Objects.WritePdfTextCrLf(pdf,text,flush));}
	internal bool WritePdfHexString(byte[] ptr,int len) {return(Objects.WritePdfHexString(ptr,len));}
	internal bool PdfNewDoc() {return(Objects.PdfNewDoc());}
	/// <summary>
	/// Begin and end are forwarded as separate calls, so pairing BeginPdfObject with EndPdfObject
	/// is left to the caller; BeginPdfObject2 takes an explicit object number instead.
	/// </summary>
	internal int BeginPdfObject() {return(Objects.BeginPdfObject());}
	internal int BeginPdfObject2(int obj) {return(Objects.BeginPdfObject2(obj));}
	internal int EndPdfObject() {return(Objects.EndPdfObject());}
	internal bool BeginPdfDict() {return(Objects.BeginPdfDict());}
	internal bool EndPdfDict() {return(Objects.EndPdfDict());}
	internal bool WritePdfDict(string name,string pVal,int val,bool DoEncrypt,int obj) {return(Objects.WritePdfDict(name,pVal,val,DoEncrypt,obj));}
	internal bool WritePdfDict2(string name,string pVal,int val,bool DoEncrypt,int obj,bool IsUnicode) {return(Objects.WritePdfDict2(name,pVal,val,DoEncrypt,obj,IsUnicode));}
	/// <summary>
	/// This overload takes an explicit length, so only the first len bytes are meant to be written
	/// rather than the whole array.
	/// </summary>
	internal bool WritePdfText(PdfConverter.ClsPdfOut pdf, byte[] bytes, int len, bool flush) {return(Objects.WritePdfText(pdf,bytes,len,flush));}
	internal bool WritePdfText(PdfConverter.ClsPdfOut pdf,string text,bool flush) {return(Objects.WritePdfText(pdf,text,flush));}
	/// <summary>
	/// Shorthand for the three-argument overload with flush fixed to true.
	/// </summary>
	internal bool WritePdfText(PdfConverter.ClsPdfOut pdf,string text) {return(Objects.WritePdfText(pdf,text,true));}
	internal bool WritePdfText2(PdfConverter.ClsPdfOut pdf,string text,bool flush,int StreamType) {return(Objects.WritePdfText2(pdf,text,flush,StreamType));}
	internal bool PutPdfSpecChar(PdfConverter.ClsPdfOut pdf,char CurChar) {return(Objects.PutPdfSpecChar(pdf,CurChar));}
	internal bool PutPdfHexChar(PdfConverter.ClsPdfOut pdf,char ChrCurChar) {return(Objects.PutPdfHexChar(pdf,ChrCurChar));}
	internal bool PutPdfChar(PdfConverter.ClsPdfOut pdf,char CurChar) {return(Objects.PutPdfChar(pdf,CurChar));}
	internal bool FlushPdfLine(PdfConverter.ClsPdfOut pdf) {return(Objects.FlushPdfLine(pdf));}
	internal bool FlushPdfLineNoCrLf(PdfConverter.ClsPdfOut pdf) {return(Objects.FlushPdfLineNoCrLf(pdf));}
	internal bool FlushPdfContent(PdfConverter.ClsPdfOut pdf) {return(Objects.FlushPdfContent(pdf));}
	internal bool FlushPdfResource(PdfConverter.ClsPdfOut pdf) {return(Objects.FlushPdfResource(pdf));}
	internal bool FlushPdfField(PdfConverter.ClsPdfOut pdf) {return(Objects.FlushPdfField(pdf));}

	/// <summary>
	/// From here calls go to misc rather than Objects; the out parameters pCodePage, pSize and
	/// error are assigned there and reach the caller unchanged.
	/// </summary>
	internal bool IsMbcsCharSet(int CharSet,out int pCodePage){return(misc.IsMbcsCharSet(CharSet,out pCodePage));}
	internal bool MemToFileBytes(string file,byte[] data) {return(misc.MemToFileBytes(file,data));}
	internal byte[] FileToMemBytes(string file,out int pSize) {return(misc.FileToMemBytes(file,out pSize));}
	internal int strcmpi(string str1,string str2) {return(misc.strcmpi(str1,str2));}
	internal string FloatToStr(float nbr) {return(misc.FloatToStr(nbr));}
	/// <summary>
	/// The dec argument is passed on as given; the one-argument overload leaves the number of
	/// decimals to misc.
	/// </summary>
	internal string FloatToStr(float nbr,int dec) {return(misc.FloatToStr(nbr,dec));}
	internal bool CheckEval(bool KeyProvided,string key) {return(misc.CheckEval(KeyProvided,key));}
	internal bool SetLicenseKey(string key) {return(misc.SetLicenseKey(key));}
	internal int GetFileLength(string FlName) {return(misc.GetFileLength(FlName));}
	internal int ToInt(string txt){return(misc.ToInt(txt));}
	internal int ToInt(string txt,out bool error) {return(misc.ToInt(txt,out error));}
	internal double ToDouble(string txt){return(misc.ToDouble(txt));}
	internal double ToDouble(string txt,out bool error) {return(misc.ToDouble(txt,out error));}
	internal bool DrawEval() {return(misc.DrawEval());}
	/// <summary>
	/// Returns misc's DialogResult as is, so callers can branch on the button the user chose.
	/// </summary>
	internal DialogResult ShowMessage(string msg1,string msg2,MessageBoxButtons buttons){return(misc.ShowMessage(msg1,msg2,buttons));}
	internal bool PrintError(int code,string desc){return(misc.PrintError(code,desc));}
}
}
