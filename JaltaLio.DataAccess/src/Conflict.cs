/*
 * One conflict to report, with a heading, text and a severity flag.
 */
namespace JaltaLio.DataAccess
{
	public class Conflict
	{
		public string Header { get; set; }
		public string Text { get; set; }
		public bool Severe { get; set; }
	}
}
