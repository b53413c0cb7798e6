/*
 * A correspondence consent flag plus an unsubscribed flag and its time, which reads
 * DateTime.MinValue when unset.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class PatientCorrespondenceConsent
	{
		public bool CorrespondenceUnsubscribed { get; set; }
		public DateTime CorrespondenceUnsubscribedDateTime { get; set; }
		public bool Correspondence { get; set; }
	}
}
