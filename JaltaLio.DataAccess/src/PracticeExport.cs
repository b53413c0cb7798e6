/*
 * Pairs a membership user name and a cloud practice id with a disabled flag.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class PracticeExport
	{
		public string MembershipUserName { get; set; }
		public string CloudPracticeId { get; set; }
		public bool Disabled { get; set; }
	}
}
