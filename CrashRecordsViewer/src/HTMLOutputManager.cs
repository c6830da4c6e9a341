/*
 * Turns the session's list of matching record numbers into HTML, one record at a time. The
 * bookmark is a zero-based position in that list. The record number at that position is passed to
 * the configured record transform as recordIndex, and the HTML it produces is stored as the
 * session's current output. The class also builds a summary table from the summary transforms.
 */
using System.Collections;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Data;

namespace CrashRecordsViewer
{
	public class HTMLOutputManager
	{
		private const string PARAM_NAME = "recordIndex";
		private const string XML_DATA_FILE_KEY = "xmldatafile";
		private const string FORMATTED_RECORD_KEY = "formatted_record_transform";

		private CurrentPersistantManager cpm;

		private string DATA_FILE = Configuration.GetValue(XML_DATA_FILE_KEY);
		private string RECORD_XSLT_FILE = Configuration.GetValue(FORMATTED_RECORD_KEY);

		public string noRecordsOutput = "No records";

		public HTMLOutputManager(IContext context)
		{
			cpm = new CurrentPersistantManager(context);
		}

		public void LoadPreviousRecord()
		{
			// Below zero, the output becomes the no-records text and the bookmark stays at -1.
			cpm.SetCurrentBookmark(cpm.GetCurrentBookmark() - 1);

			if (cpm.GetCurrentBookmark() < 0)
			{
				cpm.SetCurrentOutput(noRecordsOutput);
			}
			else
			{
				cpm.SetCurrentOutput(CalculateOutput(cpm.GetCurrentIndex()));
			}
		}

		public void LoadNextRecord()
		{
			// With 3 records, moving from bookmark 2 gives 3, which is not below the count, so the
			// no-records text is stored.
			cpm.SetCurrentBookmark(cpm.GetCurrentBookmark() + 1);

			if (cpm.GetCurrentBookmark() >= cpm.GetCurrentNumRecords())
			{
				cpm.SetCurrentOutput(noRecordsOutput);
			}
			else
			{
				cpm.SetCurrentOutput(CalculateOutput(cpm.GetCurrentIndex()));
			}
		}

		public string GetCurrentRecordHTML()
		{
			return cpm.GetCurrentOutput(); 
		}

		public string GetFirstRecordHTML()
		{
			// The bookmark is set to 0 even when there are no records, so GetCurrentRecordPage
			// then returns 1.
			cpm.SetCurrentBookmark(0);

			if (cpm.GetCurrentNumRecords() > 0)
			{
				cpm.SetCurrentOutput(CalculateOutput(cpm.GetCurrentIndex()));
			}
			else
			{
				cpm.SetCurrentOutput(noRecordsOutput);
			}

			return cpm.GetCurrentOutput();
		}

		public int GetCurrentRecordPage()
		{
			return cpm.GetCurrentBookmark() + 1;
		}

		public int GetTotalNumRecords()
		{
			return cpm.GetCurrentNumRecords();
		}

		/// <summary>
		/// Loads the transform and the data file again on every call.
		/// </summary>
		private string CalculateOutput(int recordIndex)
		{
			XslTransform xslT = new XslTransform();
			StringWriter swXSLOut = new StringWriter();
			XmlDocument xmlData = new XmlDocument();
			
			xslT.Load(RECORD_XSLT_FILE);
			xmlData.Load(DATA_FILE);

			XsltArgumentList xslArg = new XsltArgumentList();

			xslArg.AddParam(PARAM_NAME, string.Empty, recordIndex);
			
			xslT.Transform(xmlData, xslArg, swXSLOut, new XmlUrlResolver());
			
			return swXSLOut.ToString();
		}

		/// <summary>
		/// Every summary output is read into one DataSet and the first table is returned, so at
		/// least one output must produce a table.
		/// </summary>
		public DataTable GetSummaryDataTable()
		{
			XMLManager mgmt = new XMLManager();
			ArrayList alOutputs = mgmt.GetSummary();
			ArrayList alReaders = new ArrayList();
			DataSet dataSet = new DataSet();

			for (int i = 0; i < alOutputs.Count; i++)
			{
				StringReader sr = new StringReader(alOutputs[i].ToString());
				alReaders.Add(sr);
			}

			for (int i = 0; i < alReaders.Count; i++)
			{
				dataSet.ReadXml(alReaders[i] as StringReader);
			}

			return dataSet.Tables[0];
		}
	}
}
