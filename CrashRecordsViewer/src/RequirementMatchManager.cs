/*
 * Keeps one application-wide list of RequirementMatch entries, each pairing a requirement with the
 * record numbers it matches. XMLManager therefore looks up each filter value once for all users.
 * AddRequirements fills that list and hands the union of the requested values' matches to the
 * session, which intersects it with earlier filters.
 */
using System;
using System.Collections;
using System.Web.SessionState;

namespace CrashRecordsViewer
{
	public class RequirementMatchManager
	{
		private const string REQUIREMENTS_MATCH = "requirementsmatch";

		private IContext context;

		private CurrentPersistantManager cpm;

		/// <summary>
		/// The match cache is shared by every request, so its reads and changes take this lock.
		/// </summary>
		private static object cacheLock = new object();

		public RequirementMatchManager(IContext p_context)
		{
			context = p_context;
			
			cpm = new CurrentPersistantManager(context);

			// The list is created only when absent, inside the lock, so two requests starting
			// together do not each create one.
			lock (cacheLock)
			{
				if (context.GetCacheValue(REQUIREMENTS_MATCH) == null)
				{
					context.InsertIntoCache(REQUIREMENTS_MATCH, new ArrayList());
				}
			}
		}

		private ArrayList ReqsMatchCache
		{
			get
			{
				return context.GetCacheValue(REQUIREMENTS_MATCH) as ArrayList;
			}
		}

		/// <summary>
		/// Emptying the list first also empties it for any other holder of the same reference.
		/// After removal, ReqsMatchCache returns null until a new manager is constructed.
		/// </summary>
		public void ClearCache()
		{
			lock (cacheLock)
			{
				ReqsMatchCache.Clear();
				context.RemoveFromCache(REQUIREMENTS_MATCH);
			}
		}

		public void AddRequirements(ArrayList reqs)
		{
			lock (cacheLock)
			{
				ArrayList reqMatches = new ArrayList();
			
				// Cached values are kept. A new value is kept and cached only when it matches at
				// least one record.
				foreach(Requirement req in reqs)
				{
					if(!IsInCache(req))
					{
						ArrayList indices = FindIndices(req);
					
						if(indices.Count > 0)
						{
							ReqsMatchCache.Add(new RequirementMatch(req, FindIndices(req)));
							reqMatches.Add(req);
						}
					}
					else
					{
						reqMatches.Add(req);
					}
				}
						
				// For example, values matching [1,4] and [4,7] give [1,4,7]. An empty union leaves
				// the session's indices unchanged.
				ArrayList unionIndices = GetIndexList(GetRequirementMatches(reqMatches));

				if (unionIndices.Count > 0)
				{
					cpm.AddCurrentIndices(unionIndices);
				}
			}
		}

		private ArrayList FindIndices(Requirement req)
		{			
			XMLManager xmlManager = new XMLManager();
			return xmlManager.IndicesForRequirement(req);
		}

		private ArrayList GetIndexList(ArrayList reqmatches)
		{
			ArrayList indexList = new ArrayList();

			foreach(RequirementMatch reqMatch in reqmatches)
			{
				foreach(int index in reqMatch.Indices)
				{
					if(!indexList.Contains(index))
					{
						indexList.Add(index);
					}
				}
			}
			return indexList;
		}

		private ArrayList GetRequirementMatches(ArrayList reqs)
		{
			ArrayList reqMatches = new ArrayList();
			
			foreach(Requirement req in reqs)
			{
				reqMatches.Add(CompleteMatch(req));
			}

			return reqMatches;
		}

		private RequirementMatch CompleteMatch(Requirement req)
		{
			// Only called for requirements known to be cached. Equality goes through
			// RequirementMatch.Equals.
			return ReqsMatchCache[ReqsMatchCache.IndexOf(req)] as RequirementMatch;
		}

		private bool IsInCache(Requirement req)
		{
			return ReqsMatchCache.Contains(req);
		}
	}
}
