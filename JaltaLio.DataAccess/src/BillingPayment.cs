/*
 * Payment reference that carries only its numeric id.
 */
namespace JaltaLio.DataAccess
{
	public class BillingPayment
	{
		public int Id { get; set; }
	}
}
