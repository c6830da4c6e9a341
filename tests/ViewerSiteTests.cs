/*
 * Tests that send HTTP requests to a running copy of the site through the fixture that the Site
 * collection shares, so the tests of this class run one after another on the same server and data.
 * Each test gets its own WebSession, with its own cookies and posted-back hidden fields. Control
 * names are the page's generated form field names, and the helpers read list options and crash ids
 * out of the returned HTML with regular expressions.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	[Collection("Site")]
	public class ViewerSiteTests
	{
		/// <summary>
		/// The list boxes sit in data grid rows four to a row: ctl01 is the first row and ctl02 the
		/// second, so the LIGHT list is the fifth list on the page.
		/// </summary>
		private const string COUNTY = "findRecord$dgItems$ctl01$Listbox0";
		private const string WEATHER = "findRecord$dgItems$ctl01$Listbox2";
		private const string LIGHT = "findRecord$dgItems$ctl02$Listbox0";
		private const string FIND = "findRecord$btnFind";
		private const string CLEAR = "findRecord$btnClear";
		private const string NEXT = "displayRecord$btnNext";
		private const string PREVIOUS = "displayRecord$btnPrevious";

		private readonly SiteFixture m_site;
		private readonly WebSession m_session;

		public ViewerSiteTests(SiteFixture site)
		{
			m_site = site;
			m_session = new WebSession(site);
		}

		private static string[] Options(string sHtml, string sListbox)
		{
			// Singleline lets .*? cross line breaks, and being lazy it stops at this list's own
			// closing tag.
			string sSelect = Regex.Match(sHtml, "<select name=\"" + Regex.Escape(sListbox) + "\".*?</select>", RegexOptions.Singleline).Value;
			// The optional selected attribute lets selected and unselected options both match, and
			// the values come back in page order.
			return Regex.Matches(sSelect, "<option (selected=\"selected\" )?value=\"([^\"]*)\"").Cast<Match>()
				.Select(m => m.Groups[2].Value).ToArray();
		}

		private static string[] CrashIds(string sHtml)
		{
			// A crash id is any cell holding 10 followed by two digits.
			return Regex.Matches(sHtml, "<td>(10\\d\\d)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
		}

		[Fact]
		public void ContentsLinksToViewerAndSummary()
		{
			string sHtml = m_session.Get("Contents.aspx");

			Assert.Contains("href=\"Viewer.aspx\"", sHtml);
			Assert.Contains("href=\"Summary.aspx\"", sHtml);
			Assert.Contains("id=\"lnkCode\"", sHtml);
		}

		[Fact]
		public void ViewerListsTheChoicesFourToARow()
		{
			string sHtml = m_session.Get("Viewer.aspx");

			Assert.Equal(new[] { "Linn", "Polk", "Scott", "Story" }, Options(sHtml, COUNTY));
			Assert.Equal(new[] { "Dark", "Dawn", "Daylight", "Dusk" }, Options(sHtml, LIGHT));
			Assert.Equal(5, Regex.Matches(sHtml, "<select ").Count);
		}

		[Fact]
		public void FindShowsTheFirstCrashOfBothFilters()
		{
			m_session.Get("Viewer.aspx");
			string sHtml = m_session.Post(COUNTY, "Polk", WEATHER, "Rain", FIND, "Find");

			Assert.Contains("Record 1 of 2", sHtml);
			Assert.Equal(new[] { "1003" }, CrashIds(sHtml));

			// A list box's selection is sent only with the post that carries it, so this Find runs
			// with nothing selected and shows no record.
			sHtml = m_session.Post(FIND, "Find");
			Assert.Empty(CrashIds(sHtml));
			Assert.DoesNotContain("Record ", sHtml);
		}

		[Fact]
		public void NextAndPreviousPageThroughTheMatches()
		{
			m_session.Get("Viewer.aspx");
			string sHtml = m_session.Post(COUNTY, "Polk", FIND, "Find");
			Assert.DoesNotContain(PREVIOUS, sHtml);

			// The county is posted again with each button, because a selection left out of a post
			// is dropped, as the Find test above shows.
			sHtml = m_session.Post(COUNTY, "Polk", NEXT, "Next");
			Assert.Contains("Record 2 of 4", sHtml);
			Assert.Equal(new[] { "1003" }, CrashIds(sHtml));

			sHtml = m_session.Post(COUNTY, "Polk", PREVIOUS, "Previous");
			Assert.Contains("Record 1 of 4", sHtml);
			Assert.Equal(new[] { "1001" }, CrashIds(sHtml));
			// On the first record the Previous button's name is absent from the page.
			Assert.DoesNotContain(PREVIOUS, sHtml);
		}

		[Fact]
		public void ClearUnselectsEveryListAndShowsNoRecord()
		{
			m_session.Get("Viewer.aspx");
			m_session.Post(COUNTY, "Polk", WEATHER, "Rain", FIND, "Find");
			string sHtml = m_session.Post(COUNTY, "Polk", WEATHER, "Rain", CLEAR, "Clear");

			// The posted selections are sent with Clear, so the missing selected attributes show
			// that Clear itself unselected them.
			Assert.DoesNotContain("selected=", sHtml);
			Assert.Empty(CrashIds(sHtml));
		}

		[Fact]
		public void ReloadShowsAChoiceAddedToTheData()
		{
			string sDataFile = Path.Combine(m_site.Folder, "data/crashes.xml");
			string sData = File.ReadAllText(sDataFile);
			try
			{
				File.WriteAllText(sDataFile, sData.Replace("<County>Linn</County>", "<County>Boone</County>"));
				m_session.Get("Viewer.aspx");
				string sHtml = m_session.Post("btnReload", "Reload data");

				Assert.Equal(new[] { "Boone", "Polk", "Scott", "Story" }, Options(sHtml, COUNTY));
			}
			finally
			{
				// The data is restored and reloaded, because every test in the collection uses
				// this running site.
				File.WriteAllText(sDataFile, sData);
				m_session.Post("btnReload", "Reload data");
			}
		}

		[Fact]
		public void SummarySortsByAHeaderBothWaysAndPagesInThatOrder()
		{
			string sHtml = m_session.Get("Summary.aspx");
			Assert.Contains(">Crash Time</a>", sHtml);
			Assert.Equal(new[] { "1001", "1002", "1003", "1004", "1005" }, CrashIds(sHtml));

			// Posting a header link's name as __EVENTTARGET does what clicking that link does.
			// Posting the same target twice reverses the order, and the header's sort mark changes
			// from 5 to 6.
			sHtml = m_session.Post("__EVENTTARGET", "dgSummary$ctl01$ctl02");
			Assert.Equal(new[] { "1007", "1009", "1001", "1005", "1012" }, CrashIds(sHtml));
			Assert.Contains("Webdings;font-size:12pt;\">5</span>", sHtml);

			sHtml = m_session.Post("__EVENTTARGET", "dgSummary$ctl01$ctl02");
			Assert.Equal(new[] { "1003", "1011", "1006", "1002", "1008" }, CrashIds(sHtml));
			Assert.Contains("Webdings;font-size:12pt;\">6</span>", sHtml);

			sHtml = m_session.Post("__EVENTTARGET", "dgSummary$ctl08$ctl01");
			// This page ends with 1012, 1005 and 1001, which are the last three of the first
			// ascending page in reverse. That shows the paging follows the reversed order.
			Assert.Equal(new[] { "1010", "1004", "1012", "1005", "1001" }, CrashIds(sHtml));
		}
	}
}
