/*
 * Separates per-user session values from application-wide cache values, so managers need no
 * HttpContext.
 */
using System.Web.SessionState;

namespace CrashRecordsViewer
{
	public interface IContext
	{
		object GetSessionValue(string key);

		object GetCacheValue(string key);

		void RemoveFromCache(string key);

		void InsertIntoCache(string key, object value);

		void InsertIntoSession(string key, object value);
	}
}
