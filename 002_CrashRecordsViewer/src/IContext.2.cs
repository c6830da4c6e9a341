namespace CrashRecordsViewer
{
	/// <summary>
	/// Session and cache reads, writes and removals, addressed by string key.
	/// </summary>
	public interface IContext
	{
		object GetSessionValue(string key);
		object GetCacheValue(string key);
		void RemoveFromCache(string key);
		void InsertIntoCache(string key, object value);
		void InsertIntoSession(string key, object value);
	}
}
