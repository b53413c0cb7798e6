/*
 * Declares a COp subclass whose constructor passes the Htn to the base. Each of its six bool
 * methods ignores its arguments and returns true without doing any work. A caller that checks
 * these results therefore always sees success, whatever form index or script line it passes.
 */
namespace CalvoTia.HT {
using System.Windows.Forms;

	internal class CScr:COp
	{
		internal CScr (Htn Htn) : base (Htn)
		{
		}

		//-----------------------------------------------------------
		internal  bool AddFormToScript (int CurForm)
		{
			return true;
		}
		//-----------------------------------------------------------
		internal bool LoadScriptEngine ()
		{
			return true;
		}
		//------------------------------------------------------
		internal bool InitScript ()
		{
			return true;
		}
		//-----------------------------------------------------------
		internal bool BuildWinObject ()
		{
			return true;
		}
		//-----------------------------------------------------------
		internal bool LoadScript ()
		{
			return true;
		}
		//-----------------------------------------------------------
		internal bool BuildScript (string ScriptLine, bool load)
		{
			return true;
		}
	}
}
