/*
 * Declares a COp subclass whose constructor only passes the Htn to the base.
 */
namespace CalvoTia.HT {
using System.Windows.Forms;
using CalvoTia.TE;

	internal class CImg:COp
	{
		internal CImg (Htn Htn) : base (Htn)
		{
		}
	}
}
