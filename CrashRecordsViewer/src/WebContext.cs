/*
 * Adapts the ASP.NET HttpContext. Session entries belong to one user, while cache entries are
 * shared by the whole application; entries set through the Cache indexer may be dropped by the
 * runtime under memory pressure.
 */
using System.Web;
using System.Web.Caching;

namespace CrashRecordsViewer
{
	public class WebContext : IContext
	{
		private HttpContext context;

		public WebContext(HttpContext p_context)
		{
			context = p_context;
		}

		public object GetSessionValue(string key)
		{
			return context.Session[key];
		}

		public object GetCacheValue(string key)
		{			
			return context.Cache[key];
		}

		public void RemoveFromCache(string key)
		{
			context.Cache.Remove(key);
		}

		public void InsertIntoCache(string key, object value)
		{			
			context.Cache[key] = value;
		}

		public void InsertIntoSession(string key, object value)
		{
			context.Session[key] = value;
		}
	}
}
