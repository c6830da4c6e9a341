/*
 * Tests that call the viewer's manager classes directly on a fresh copy of the site folder, with
 * no web server. Each test instance makes its own copy and sets it as the process working
 * directory, so the relative data, choice and settings paths resolve inside the copy.
 * MemoryContext stands in for session and cache. FilterManager writes filters into that context
 * and HTMLOutputManager reads them from it, so both must be given the same context.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.UI.WebControls;
using System.Xml;
using CrashRecordsViewer;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The viewer's managers on a copy of the site, which is the working folder as it is the host's.
	/// </summary>
	public class ViewerRuleTests : IDisposable
	{
		private const string DATA_FILE = "data/crashes.xml";

		private readonly string m_sFolder = SiteFolder.Copy();
		private readonly MemoryContext m_context = new MemoryContext();

		public ViewerRuleTests()
		{
			Environment.CurrentDirectory = m_sFolder;
			// The settings path is relative, so it has to be set after the working directory moves
			// into the copy.
			Configuration.ConfigFilePath = "settings.xml";
		}

		public void Dispose()
		{
			// The working directory is moved out of the copy before the copy is deleted, so the
			// process no longer points into a folder that is being removed.
			Environment.CurrentDirectory = Path.GetTempPath();
			Directory.Delete(m_sFolder, true);
		}

		private static string[] Texts(ListItemCollection items)
		{
			return items.Cast<ListItem>().Select(li => li.Text).ToArray();
		}

		private static void ReplaceInData(string sOld, string sNew)
		{
			File.WriteAllText(DATA_FILE, File.ReadAllText(DATA_FILE).Replace(sOld, sNew));
		}

		[Fact]
		public void ChoiceListIsSortedWithoutDuplicatesAndCachedUntilReload()
		{
			// The first load of a fresh copy, which has no choice folder yet, writes files that
			// load by their path.
			new XMLManager().LoadDataFile();
			string sChoiceFile = "data/choiceauto/County.xml";
			new XmlDocument().Load(sChoiceFile);

			FilterManager fm = new FilterManager();
			Assert.Equal(new[] { "Linn", "Polk", "Scott", "Story" }, Texts(fm.GetChoiceList("County")));

			// Once the choice file is edited, the next list shows "Cached". This shows that the
			// list follows the generated file, not the data.
			File.WriteAllText(sChoiceFile, File.ReadAllText(sChoiceFile).Replace("Scott", "Cached"));
			Assert.Contains("Cached", Texts(fm.GetChoiceList("County")));

			ReplaceInData("<County>Linn</County>", "<County>Boone</County>");
			// Reloading writes the choice files again from the changed data, which drops "Cached"
			// and sorts Boone first.
			new XMLManager().LoadDataFile();
			Assert.Equal(new[] { "Boone", "Polk", "Scott", "Story" }, Texts(fm.GetChoiceList("County")));
		}

		[Fact]
		public void DataFileThatBreaksItsSchemaIsRefused()
		{
			// Only the text of one value changes, so a well-formed file still fails, and it fails
			// only on the type its schema requires.
			ReplaceInData("<Vehicles>4</Vehicles>", "<Vehicles>four</Vehicles>");

			Assert.Throws<XmlException>(() => new XMLManager().ValidateXMLFile(DATA_FILE));
		}

		[Fact]
		public void SummaryTableHoldsEveryCrash()
		{
			DataTable dt = new HTMLOutputManager(m_context).GetSummaryDataTable();

			Assert.Equal(new[] { "Crash_ID", "Crash_Date", "Crash_Time", "County", "Severity", "Vehicles" },
				dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
			Assert.Equal(12, dt.Rows.Count);
		}

		[Fact]
		public void ValuesOfOneFilterUniteAndASecondFilterIntersects()
		{
			FilterManager fm = new FilterManager();
			HTMLOutputManager hom = new HTMLOutputManager(m_context);

			// Two values of one filter unite: Linn or Scott gives 5 crashes. A second filter then
			// intersects: adding Fog leaves 2, and the first of them is 1007.
			fm.AddRequirements("County", new ArrayList { "Linn", "Scott" }, m_context);
			Assert.Equal(5, hom.GetTotalNumRecords());

			fm.AddRequirements("Weather", new ArrayList { "Fog" }, m_context);
			Assert.Equal(2, hom.GetTotalNumRecords());
			Assert.Contains("<td>1007</td>", hom.GetFirstRecordHTML());

			// An empty intersection stays empty under a further filter.
			fm.AddRequirements("Road Surface", new ArrayList { "Ice" }, m_context);
			fm.AddRequirements("Light", new ArrayList { "Dark" }, m_context);
			Assert.Equal(0, hom.GetTotalNumRecords());
		}

		[Fact]
		public void NoMatchAndSteppingPastTheLastRecordShowNoRecord()
		{
			FilterManager fm = new FilterManager();
			HTMLOutputManager hom = new HTMLOutputManager(m_context);

			fm.AddRequirements("County", new ArrayList { "Nowhere" }, m_context);
			Assert.Equal(hom.noRecordsOutput, hom.GetFirstRecordHTML());

			fm.AddRequirements("Weather", new ArrayList { "Snow" }, m_context);
			Assert.Contains("<td>1002</td>", hom.GetFirstRecordHTML());
			// Stepping past 1002 still moves the page counter to 2, but shows the no-record text
			// instead of a crash.
			hom.LoadNextRecord();
			Assert.Equal(hom.noRecordsOutput, hom.GetCurrentRecordHTML());
			Assert.Equal(2, hom.GetCurrentRecordPage());
		}
	}
}
