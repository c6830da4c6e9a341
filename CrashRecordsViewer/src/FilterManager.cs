/*
 * Gives the filter page one entry point. Choice lists come from XMLManager, while clearing or
 * adding requirements goes through the session and match-cache managers built on the caller's
 * context.
 */
using System.Collections;
using System.Data.SqlClient;

namespace CrashRecordsViewer
{
	public class FilterManager
	{	
		XMLManager xmlManager;

		public FilterManager()
		{
			xmlManager = new XMLManager();
		}
		
		public System.Web.UI.WebControls.ListItemCollection GetChoiceList(string filterItem)
		{
			return xmlManager.GetChoiceList(filterItem);
		}

		public void ClearRequirements(IContext context)
		{
			CurrentPersistantManager mgr = new CurrentPersistantManager(context);
			mgr.RemoveAllCurrentRequirements();
		}

		public void ClearSavedRequirementMatches(IContext context)
		{
			RequirementMatchManager mgr = new RequirementMatchManager(context);
			mgr.ClearCache();
		}

		/// <summary>
		/// Each selected value becomes a requirement on the same filter. RequirementMatchManager
		/// joins their matches and narrows the session's records.
		/// </summary>
		public void AddRequirements(string filterItem, ArrayList values, IContext context)
		{	
			RequirementMatchManager mgr = new RequirementMatchManager(context);
			
			ArrayList reqs = new ArrayList();

			foreach(string val in values)
			{
				reqs.Add(new Requirement(filterItem, val));
			}

			mgr.AddRequirements(reqs);

        }

	}
}
