/*
 * Id, name, phone number and photo URL of the patient on a message thread.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class MessageThreadPatient
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string PhoneNumber { get; set; }
		public string PhotoUrl { get; set; }
	}
}
