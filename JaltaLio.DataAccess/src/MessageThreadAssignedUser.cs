/*
 * An id and name pair for the user a message thread is assigned to.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class MessageThreadAssignedUser
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
