/*
 * A marketing consent flag plus an unsubscribed flag and its time, which reads DateTime.MinValue
 * when unset.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class PatientMarketingConsent
	{
		public bool MarketingUnsubscribed { get; set; }
		public DateTime MarketingUnsubscribedDateTime { get; set; }
		public bool Marketing { get; set; }
	}
}
