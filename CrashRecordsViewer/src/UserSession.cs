using System;
using System.Collections;

namespace CrashRecordsViewer
{
	/// <summary>
	/// Per-user state: the current filtered record positions, the bookmark into them, and the last
	/// rendered HTML.
	/// </summary>
	public class UserSession
	{
		protected string m_currentOutput;
		protected int m_currentBookmark;
		protected ArrayList m_indicesList;
		protected bool m_filtered;

		public UserSession()
		{
			m_indicesList = new ArrayList();
			m_currentOutput = string.Empty;
			m_currentBookmark = -1;
		}

		public int CurrentBookmark
		{
			get
			{
				return m_currentBookmark;
			}
			set
			{
				m_currentBookmark = value;
			}
		}

		public string CurrentOutput
		{
			get
			{
				return m_currentOutput;
			}
			set
			{
				m_currentOutput = value;
			}
		}

		public int CurrentXMLIndex
		{
			get
			{
				// Throws when the bookmark is -1 or past the end, so callers check the range
				// first.
				return (int)m_indicesList[m_currentBookmark];
			}
		}
		
		public void AddIndicesList(ArrayList indicesList)
		{
			if (indicesList == null || indicesList.Count == 0)
			{
				throw new ArgumentException("Empty or null argument", "indicesList");
			}

			// The first filter since the last clear sets the indices. Later filters intersect with
			// them, keeping the order of the new list, so an empty intersection stays empty. For
			// example, [1,3,5] then [5,3,9] gives [5,3].
			if (!m_filtered)
			{
				m_filtered = true;
				m_indicesList.AddRange(indicesList);
				return;
			}
			
			ArrayList alTemp = new ArrayList();

			foreach(int index in indicesList)
			{
				if (m_indicesList.Contains(index))
				{
					alTemp.Add(index);
				}
			}

			m_indicesList = alTemp;
		}

		public void ClearCurrentIndices()
		{
			m_indicesList.Clear();
			m_filtered = false;
		}

		public int CountCurrentIndices()
		{
			return m_indicesList.Count;
		}
	}
}
