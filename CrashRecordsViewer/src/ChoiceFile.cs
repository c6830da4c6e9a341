using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace CrashRecordsViewer
{
	/// <summary>
	/// Builds a choice-list XML file in two passes, a per-filter transform of the data file and
	/// then a shared sort transform, and writes each result to disk.
	/// </summary>
	public class ChoiceFile
	{
		private const string DATA_FILE_KEY = "xmldatafile";
		private const string SORT_XSLT_KEY = "sort_transform_location";
		private const string SORT_XSLT_FILENAME = "/Sort.xslt";

		private string DATA_FILE = Configuration.GetValue(DATA_FILE_KEY);
		/// <summary>
		/// The filename starts with a slash, a separator on Windows and under Mono alike, so the
		/// configured folder must not end with one.
		/// </summary>
		private string SORT_XSLT = Configuration.GetValue(SORT_XSLT_KEY) + SORT_XSLT_FILENAME;

		public ChoiceFile()
		{
		}

		public XmlDocument CreatePreSortedChoiceFile(string transformName, string choicefile)
		{
			StringWriter swXSLOut = new StringWriter();			
			XslTransform xslTransform = new XslTransform();
			XmlDocument xmlData = new XmlDocument();
			XmlDocument preSortedChoiceList = new XmlDocument();
			StreamWriter streamWriterOut = null;

			xslTransform.Load(transformName);
			xmlData.Load(DATA_FILE);
			xslTransform.Transform(xmlData, null, swXSLOut, new XmlUrlResolver());

			// The transform output is parsed before the file is written, so malformed output
			// throws and no file is created.
			preSortedChoiceList.Load(new StringReader(swXSLOut.ToString()));

			try
			{
				// The file is overwritten (append is false) and saved as UTF-8, the encoding the
				// reader in XMLManager expects. Saving the parsed document declares the writer's
				// encoding, not the UTF-16 of the string the transform wrote.
				streamWriterOut = new StreamWriter(choicefile, false, System.Text.Encoding.UTF8);
				preSortedChoiceList.Save(streamWriterOut);
				streamWriterOut.Flush();
			}
			finally
			{
				if (streamWriterOut != null)
				{
					streamWriterOut.Close();
				}
			}

			return preSortedChoiceList;

		}

		/// <summary>
		/// Sorts the pre-sorted list and overwrites the same choice file with the sorted version.
		/// </summary>
		public XmlDocument CreateSortedChoiceFile(XmlDocument docPreSort, string choicefile)
			{

			StringWriter swXSLOut = new StringWriter();			
			XmlDocument docSortedChoice = new XmlDocument();
			StreamWriter streamWriterOut = null;

			XslTransform xslTransform = new XslTransform();
			
			try
			{
				xslTransform.Load(SORT_XSLT);
				xslTransform.Transform(docPreSort, null, swXSLOut, new XmlUrlResolver());

				docSortedChoice.Load(new StringReader(swXSLOut.ToString()));
				streamWriterOut = new StreamWriter(choicefile, false, System.Text.Encoding.UTF8);
				docSortedChoice.Save(streamWriterOut);
				streamWriterOut.Flush();
			}
			finally
			{
				if (streamWriterOut != null)
				{
					streamWriterOut.Close();
				}
			}
			
			return docSortedChoice;
		}
	}
}
