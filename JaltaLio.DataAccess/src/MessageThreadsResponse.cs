/*
 * One page of message threads, with the page number, page size and page count.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class MessageThreadsResponse
	{
		public List<MessageThreadResponse> Threads { get; set; }
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int PageCount { get; set; }
	}
}
