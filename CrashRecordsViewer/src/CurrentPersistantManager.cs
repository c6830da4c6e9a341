/*
 * Keeps one UserSession per user under the session key currentsession and forwards reads and
 * changes of its bookmark, output and index list to it. The constructor creates that object when
 * it is missing, so any method can be called right after construction.
 */
using System.Collections;
using System.Web.SessionState;

namespace CrashRecordsViewer
{
	public class CurrentPersistantManager
	{
		private const string CURRENT_SESSION = "currentsession";

		private IContext context;

		public CurrentPersistantManager(IContext p_context)
		{
			context = p_context;
			
			if (context.GetSessionValue(CURRENT_SESSION) == null)
			{
				context.InsertIntoSession(CURRENT_SESSION, new UserSession());
			}
		}

		private UserSession CurrentSession
		{
			get
			{
				return context.GetSessionValue(CURRENT_SESSION) as UserSession;
			}
		}

		public int GetCurrentNumRecords()
		{
			return CurrentSession.CountCurrentIndices();
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException when the bookmark is -1 or past the last index.
		/// </summary>
		public int GetCurrentIndex()
		{
			return CurrentSession.CurrentXMLIndex;
		}

		public int GetCurrentBookmark()
		{
			return CurrentSession.CurrentBookmark;
		}

		public string GetCurrentOutput()
		{
			return CurrentSession.CurrentOutput;
		}

		public void AddCurrentIndices(ArrayList indices)
		{
			
			CurrentSession.AddIndicesList(indices);

		}

		/// <summary>
		/// Puts the session back into the state of a new UserSession.
		/// </summary>
		public void RemoveAllCurrentRequirements()
		{
			CurrentSession.CurrentOutput = string.Empty;
			CurrentSession.CurrentBookmark = -1;
			CurrentSession.ClearCurrentIndices();
		}

		public void SetCurrentBookmark(int bookmark)
		{
			CurrentSession.CurrentBookmark = bookmark;
		}

		public void SetCurrentOutput(string output)
		{
			CurrentSession.CurrentOutput = output;
		}
	}
}
