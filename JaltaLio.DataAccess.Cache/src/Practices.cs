/*
 * Memoizes the ISms phone number getters in a static dictionary keyed by delegate. Delegates with
 * the same target and method compare equal, so each getter runs once per obj and its first result
 * is never refreshed.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Cache {
	public static class Practices {

		private static Dictionary<object, object> dic = new Dictionary<object, object>();

		public static T Cache<T>(Func<T> func) {
			if (!dic.ContainsKey(func)) {
				dic.Add(func, func.Invoke());
			}

			return (T)dic[func];
		}

		public static string GetPhoneNumbersCache(this ISms obj) {
			return Cache<string>(obj.GetPhoneNumbers);
		}

		public static string GetMarketingPhoneNumberCache(this ISms obj) {
			return Cache<string>(obj.GetMarketingPhoneNumber);
		}

		public static string GetCorrespondencePhoneNumberCache(this ISms obj) {
			return Cache<string>(obj.GetCorrespondencePhoneNumber);
		}
	}
}
