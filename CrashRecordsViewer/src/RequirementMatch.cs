using System.Collections;

namespace CrashRecordsViewer
{
	/// <summary>
	/// A requirement together with the 1-based record positions that match it.
	/// </summary>
	public class RequirementMatch
	{
		private Requirement m_req;
		private ArrayList m_indices;

		public RequirementMatch()
		{}

		public RequirementMatch(Requirement req, ArrayList indices)
		{
			m_req = req;
			m_indices = indices;
		}

		public Requirement Req
		{
			get
			{
				return m_req;
			}
			set
			{
				m_req = value;
			}
		}

		public ArrayList Indices
		{
			get
			{
				return m_indices;
			}
			set
			{
				m_indices = value;
			}
		}

		/// <summary>
		/// Equals a Requirement with the same pair. ArrayList.Contains and IndexOf call the cached
		/// element's Equals, so this is what finds a Requirement in the match cache.
		/// </summary>
		public override bool Equals(object obj)
		{
			return m_req.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
	}
}
