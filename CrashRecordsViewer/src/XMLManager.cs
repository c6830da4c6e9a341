/*
 * Works on the configured crash data file. It builds drop-down choices for each filter from files
 * in the choice folder and creates a file through ChoiceFile when it is missing. It rebuilds every
 * choice file on request, finds which records match a requirement, and runs the summary
 * transforms. Each instance reads its settings from Configuration when it is constructed.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web.UI.WebControls;
using System.Collections;

using System.Xml.XPath;
using System.Xml.Schema;

namespace CrashRecordsViewer
{
	public class XMLManager
	{	
		private const string XML_SUFFIX = ".xml";
		private const string VALUEPAIR_XPATH = "//valuepair";
		private const string VALUE_XPATH = "value";
		private const string TEXT_XPATH = "text";
		private const string CHOICEAUTO_FILENAME = "/choiceauto/";
		private const string CRASH_XPATH_KEY = "crash_xpath";
		private const string CHOICE_FOLDER_KEY = "choiceauto_location";
		private const string DATA_FILE_KEY = "xmldatafile";
		private const string CHOICES_KEY = "choice_label";
		private const string CHOICE_TRANSFORMS_KEY = "choice_transform";
		private const string CHOICE_XPATHS_KEY = "choice_xpath";
		private const string SUMMARY_TRANSFORMS_KEY = "summary_transform";
		private const string SUMMARY_DATA_FILES_KEY = "summaryxmldatafile";

		private const string SELECT_ALL_XPATH = "/*";

		private string CRASH_XPATH = Configuration.GetValue(CRASH_XPATH_KEY);
		/// <summary>
		/// For example, a location of C:/data and a filter x give the choice file
		/// C:/data/choiceauto/x.xml.
		/// </summary>
		private string CHOICE_FOLDER = Configuration.GetValue(CHOICE_FOLDER_KEY) + CHOICEAUTO_FILENAME;
		private string DATA_FILE = Configuration.GetValue(DATA_FILE_KEY);
		/// <summary>
		/// CHOICES, CHOICE_TRANSFORMS and CHOICE_XPATHS are parallel lists read in document order:
		/// the i-th label uses the i-th transform and the i-th XPath, so all three must be listed
		/// in the same order.
		/// </summary>
		private string[] CHOICES = Configuration.GetValues(CHOICES_KEY);
		private string[] CHOICE_TRANSFORMS = Configuration.GetValues(CHOICE_TRANSFORMS_KEY);
		private string[] CHOICE_XPATHS = Configuration.GetValues(CHOICE_XPATHS_KEY);
		private string[] SUMMARY_TRANSFORMS = Configuration.GetValues(SUMMARY_TRANSFORMS_KEY);
		private string[] SUMMARY_DATA_FILES = Configuration.GetValues(SUMMARY_DATA_FILES_KEY);

		public XMLManager()
		{
		}

		public ListItemCollection GetChoiceList(string filterName)
		{
			ListItemCollection liCollection = new ListItemCollection();

			XmlDocument choiceList = new XmlDocument();

			// Creating the folder here gives the choice file writer a directory to write into.
			if(!Directory.Exists(CHOICE_FOLDER))
			{
				Directory.CreateDirectory(CHOICE_FOLDER);
			}
				
			// An existing file is reused as it is. It holds the sorted list written by
			// CreateChoiceFile, read back as UTF-8.
			if (File.Exists(CHOICE_FOLDER + filterName + XML_SUFFIX))
			{
				StreamReader streamReaderIn = new StreamReader(CHOICE_FOLDER + filterName + XML_SUFFIX, System.Text.Encoding.UTF8);

				// The whole text is read and the stream closed before parsing, so the file is not
				// held open while it is parsed.
				StringReader srIn = new StringReader(streamReaderIn.ReadToEnd());

				streamReaderIn.Close();

				choiceList.Load(srIn);
			}
			else
			{
				// Validates the data file before any transform reads it, and throws on the first
				// validation event.
				ValidateXMLFile(DATA_FILE);

				int i = 0;

				// When filterName is not configured, i ends at CHOICES.Length and the next line
				// throws IndexOutOfRangeException.
				for(i = 0; i < CHOICES.Length; i++)
				{
					if (filterName == CHOICES[i])
					{
						break;
					}
				}

				string transform = CHOICE_TRANSFORMS[i];

				choiceList = CreateChoiceFile(filterName, transform);
			}

			XmlNode root = choiceList.DocumentElement;

			// Each valuepair needs both a value and a text child. If two pairs share a value, only
			// the first one's text is kept: pairs (A,1) and (B,1) give one item, A, with value 1.
			XmlNodeList list = root.SelectNodes(VALUEPAIR_XPATH);

			foreach(XmlNode node in list)
			{
				XmlNode valueNode = node.SelectSingleNode(VALUE_XPATH);

				XmlNode textNode = node.SelectSingleNode(TEXT_XPATH);

				ListItem li = new ListItem(textNode.InnerText, valueNode.InnerText);
				
				if (liCollection.FindByValue(valueNode.InnerText) == null)
				{
					liCollection.Add(li);
				}
			}

			return liCollection;
		}

		/// <summary>
		/// Deletes every file directly in the choice folder, so GetChoiceList cannot reuse an old
		/// list. It then validates the data and regenerates the file for every configured filter.
		/// </summary>
		public void LoadDataFile()
		{
			if(!Directory.Exists(CHOICE_FOLDER))
			{
				Directory.CreateDirectory(CHOICE_FOLDER);
			}

			string[] files = Directory.GetFiles(CHOICE_FOLDER);

			foreach(string file in files)
			{
				File.Delete(file);
			}

			ValidateXMLFile(DATA_FILE);

			for(int i = 0; i < CHOICES.Length; i++)
			{
				CreateChoiceFile(CHOICES[i], CHOICE_TRANSFORMS[i]);
			}
		}

		/// <summary>
		/// Reads to the end of the document so every node is checked against the schemas it uses.
		/// </summary>
		public void ValidateXMLFile(string xmlPath)
		{			
			XmlValidatingReader reader = new XmlValidatingReader(new XmlTextReader(new StreamReader(xmlPath)));
			reader.ValidationType = ValidationType.Schema;
			
			reader.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler (reader_ValidationEventHandler);
	
			try
			{
				while (reader.Read ()) {}
			}
			finally
			{
				reader.Close();
			}
		}
		
		/// <summary>
		/// Any validation event, warning or error, becomes an XmlException that ends the read.
		/// </summary>
		private void reader_ValidationEventHandler(object sender, ValidationEventArgs e)
		{
			throw new XmlException(e.Message);
		}

		/// <summary>
		/// Pairs the i-th summary data file with the i-th summary transform and returns each
		/// transform's text output in configuration order.
		/// </summary>
		public ArrayList GetSummary()
		{

			ArrayList arrOutputs = new ArrayList();

			ArrayList arrTransforms = new ArrayList();

			ArrayList arrXMLFiles = new ArrayList();

			for (int i = 0; i < SUMMARY_DATA_FILES.Length; i++)
			{
				arrXMLFiles.Add(SUMMARY_DATA_FILES[i]);
				arrTransforms.Add(SUMMARY_TRANSFORMS[i]);
			}

			for (int i = 0; i < arrXMLFiles.Count; i++)
			{
				XslTransform xslTransform = new XslTransform();
				StringWriter swXSLOut = new StringWriter();	
				XmlDocument xmlData = new XmlDocument();
				xslTransform.Load(arrTransforms[i].ToString());
			
				xmlData.Load(arrXMLFiles[i].ToString());
			
				xslTransform.Transform(xmlData, null, swXSLOut, new XmlUrlResolver());
				arrOutputs.Add(swXSLOut.ToString());	
			}

			return arrOutputs;
		}

		/// <summary>
		/// Returns the one-based positions, among the nodes CRASH_XPATH selects in document order,
		/// of the records whose property node text equals the requirement's value. For example, a
		/// match in the third crash node adds 3. HTMLOutputManager passes these numbers as
		/// recordIndex.
		/// </summary>
		public ArrayList IndicesForRequirement(Requirement req)
		{
			ArrayList completeXMLIndices = new ArrayList();

			int count = 0;
			XmlDocument xmlData = new XmlDocument();

			int i = 0;
			for(i = 0; i < CHOICES.Length; i++)
			{
				if (req.FilterName == CHOICES[i])
				{
					break;
				}
			}

			string xpath = CHOICE_XPATHS[i];

			xmlData.Load(DATA_FILE);

			XmlNode root = xmlData.DocumentElement;

			XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlData.NameTable); 
			
			// Only prefixed namespace declarations on the root element are registered. The XPaths
			// must therefore use those prefixes, because an unprefixed xmlns declaration has an
			// empty Prefix and is skipped.
			foreach (XmlAttribute attr in xmlData.SelectSingleNode(SELECT_ALL_XPATH).Attributes)
			{
				if (attr.Prefix == "xmlns")
				{
					nsmgr.AddNamespace(attr.LocalName, attr.Value);
				}
			}
			
			XmlNodeList ndListCrash = root.SelectNodes(CRASH_XPATH, nsmgr);
			
			foreach(XmlNode node in ndListCrash)
			{
				count++;

				// Copying each record into its own document makes even an XPath that starts with
				// // search only that record.
				XmlDocument singleNode = new XmlDocument();

				singleNode.Load(new StringReader(node.OuterXml));

				XmlNode subroot = singleNode.DocumentElement;

				XmlNodeList ndListProperty = subroot.SelectNodes(xpath, nsmgr);

				foreach(XmlNode valueNode in ndListProperty)
				{
					// The comparison is exact string equality, and a record is added once even
					// when several of its property nodes match.
					if (valueNode.InnerText == req.Value && !completeXMLIndices.Contains(count))
					{
						completeXMLIndices.Add(count);
					}
				}
			}
		
			
			return completeXMLIndices;
		}

		/// <summary>
		/// Writes the unsorted list to the choice file and validates that file. On an XML or schema
		/// error it deletes the file and rethrows. Otherwise the sorted list overwrites the same
		/// path and is returned.
		/// </summary>
		private XmlDocument CreateChoiceFile(string filterName, string transformName)
		{
			ChoiceFile cw = new ChoiceFile();

			string choicefile = CHOICE_FOLDER + filterName + XML_SUFFIX;

			XmlDocument docPreSort = cw.CreatePreSortedChoiceFile(transformName, choicefile);

			if (docPreSort == null)
			{
				return null;
			}

			try
			{
				ValidateXMLFile(choicefile);
			}
			catch (XmlException xmlex)
			{
				if (File.Exists(choicefile))
				{
					File.Delete(choicefile);
				}
				throw xmlex;
			}
			catch (XmlSchemaException scex)
			{
				if (File.Exists(choicefile))
				{
					File.Delete(choicefile);
				}
				throw scex;
			}
			
			XmlDocument docSortedChoiceList = cw.CreateSortedChoiceFile(docPreSort, choicefile);

			return docSortedChoiceList;
		}


	}
}
