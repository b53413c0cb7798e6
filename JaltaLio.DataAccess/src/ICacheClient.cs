/*
 * Disposable client that returns and clears cached DataSets for IDataAccessCacheObject stores,
 * which many contracts here also implement. It exposes storage flags, last-modified lookup by
 * name, and settable clock-sync state: last sync, server time, offset and a stopwatch.
 */
using System;
using System.Data;

using System.Diagnostics;

namespace JaltaLio.DataAccess
{
	public interface ICacheClient : IDisposable
	{
		IDataAccessClient Client { get; }
		string Name { get; }
		bool StorageEncryptionEnabled { get; }
		bool StorageKeepPatientFiles { get; }
		DateTime? ClockLastSync { get; set; }
		DateTime? ClockLastSyncServerTime { get; set; }
		TimeSpan? ClockLastSyncOffset { get; set; }
		Stopwatch ClockStopwatch { get; set; }
		DataSet GetCacheDataSet(IDataAccessCacheObject obj);
		DateTime? GetLastModified(string name);
		void ClearCacheDataSet(IDataAccessCacheObject obj);
		void ClearCacheIfNeeded(DataTable dtDataSetCaching, params string[] names);
		void ClearCache(string name, DateTime? lastModifiedServer = null);
	}
}
