/*
 * Holds one filter name and value pair that a user picked. Two requirements with the same pair are
 * equal, which is how the match cache finds entries.
 */
namespace CrashRecordsViewer
{
	public class Requirement
	{
		
		private string m_filtername;
		private string m_value;
		
		/// <summary>
		/// Leaves both fields null.
		/// </summary>
		public Requirement()
		{
		}

		public Requirement(string filtername, string Value)
		{	
			m_filtername = filtername;

			m_value = Value;
		}

		public string FilterName
		{
			get
			{
				return m_filtername;
			}
			set
			{
				m_filtername = value;
			}
		}

		public string Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
			}
		}

		/// <summary>
		/// Also equals a RequirementMatch with the same pair, as RequirementMatch.Equals does the
		/// other way round.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is Requirement)
			{
				// Compares both strings with ordinal ==, so case matters and two null fields count
				// as equal.
				return (((Requirement)obj).FilterName == FilterName && ((Requirement)obj).Value == Value);
			}
			else if (obj is RequirementMatch)
			{
				return (((RequirementMatch)obj).Req.FilterName == FilterName && ((RequirementMatch)obj).Req.Value == Value);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
	}
}
