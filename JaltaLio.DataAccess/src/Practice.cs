/*
 * Links a cloud practice id to a membership user name, with a disabled flag.
 */
namespace JaltaLio.DataAccess
{
	public class Practice
	{
		public string CloudPracticeId { get; set; }
		public string MembershipUserName { get; set; }
		public bool Disabled { get; set; }
	}
}
