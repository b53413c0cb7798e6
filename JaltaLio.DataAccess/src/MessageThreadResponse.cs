/*
 * Summarises one message thread. Message ids mark the first, last, last read and last assigned
 * messages, alongside unread state, an unread count, archive and marketing flags.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class MessageThreadResponse
	{
		public int LastMessageId { get; set; }
		public bool MarketingThread { get; set; }
		public int LastAssignedMessageId { get; set; }
		public string PracticePhoneNumber { get; set; }
		public string PatientPhoneNumber { get; set; }
		public int FirstMessageId { get; set; }
		public int LastReadMessageId { get; set; }
		public DateTime LastMessageDateTime { get; set; }
		public string LastMessageText { get; set; }
		public bool NonRead { get; set; }
		public bool Archived { get; set; }
		public int NonReadCount { get; set; }
		/// <summary>
		/// Patient and AssignedUser are references that start null unless set, so readers must
		/// check them before use.
		/// </summary>
		public MessageThreadPatient Patient { get; set; }
		public MessageThreadAssignedUser AssignedUser { get; set; }
	}
}
