/*
 * One text message between a patient phone number and a practice phone number, with sender, read,
 * sent and marketing flags.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class MessageResponse
	{
		public string patientPhoneNumber { get; set; }
		public string practicePhoneNumber { get; set; }
		public bool marketing { get; set; }
		public bool messageSent { get; set; }
		public DateTime messageDateTime { get; set; }
		public string messageText { get; set; }
		public int messageId { get; set; }
		public bool messageRead { get; set; }
		public string messageEvent { get; set; }
		public string patientName { get; set; }
		public int sentUserId { get; set; }
		public string sentUserName { get; set; }
		/// <summary>
		/// imageUrls is an array that stays null unless set. Callers must handle both null and an
		/// empty array.
		/// </summary>
		public string[] imageUrls { get; set; }
		public int patientId { get; set; }
	}
}
