/*
 * Success is true only while ErrorMessage is null, so even an empty message counts as failure.
 */
namespace JaltaLio.DataAccess
{
	public class MyJaltaLioSyncResponse
	{
		public bool Success => ErrorMessage == null;
		public string ErrorMessage { get; set; }
	}
}
