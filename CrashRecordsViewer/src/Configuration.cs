/*
 * Reads settings from an XML file whose path comes from the appSettings entry configuration_file.
 * Each lookup scans every add element for a key attribute equal to the requested key and returns
 * its value attribute. The file is loaded again on each call, so edits take effect on the next
 * read. Setting ConfigFilePath changes the path for every later call in the process.
 */
using System.Collections;
using System.Xml;
using System.Configuration;

namespace CrashRecordsViewer
{
	public sealed class Configuration
	{
		private const string CONFIGURATION_FILE_KEY = "configuration_file";
		private static string CONFIG_FILE = ConfigurationSettings.AppSettings.Get(CONFIGURATION_FILE_KEY);
		public static string ConfigFilePath
		{
			get
			{
				return CONFIG_FILE;
			}
			set
			{
				CONFIG_FILE = value;
			}
		}
		private const string KEY = "key";
		private const string VALUE = "value";
		private const string ITEM_XPATH = "//add";

		/// <summary>
		/// Returns every match in document order, so a repeated key forms an ordered list. Returns
		/// null, not an empty array, when nothing matches.
		/// </summary>
		public static string[] GetValues(string key)
		{
			ArrayList alValues = new ArrayList();

			XmlDocument configFile = new XmlDocument();

			configFile.Load(CONFIG_FILE);

			XmlNode root = configFile.DocumentElement;

			XmlNodeList list = root.SelectNodes(ITEM_XPATH);
			foreach(XmlNode node in list)
			{
				// Every add element in the file needs both a key and a value attribute, or reading
				// Value throws NullReferenceException.
				string nodeKey = node.Attributes[KEY].Value;
				string nodeValue = node.Attributes[VALUE].Value;

				if(nodeKey == key)
				{
					alValues.Add(nodeValue);
				}
			}

			if(alValues.Count > 0)
			{
				string[] strValues = new string[alValues.Count];
				int i = 0;
				foreach(string sValue in alValues)
				{
					strValues[i] = sValue;
					i++;
				}
				return strValues;
			}
			else
			{
				return null;
			}			
		}

		/// <summary>
		/// The first match wins when a key repeats; returns null when the key is absent.
		/// </summary>
		public static string GetValue(string key)
		{
			XmlDocument configFile = new XmlDocument();

			configFile.Load(CONFIG_FILE);

			XmlNode root = configFile.DocumentElement;

			XmlNodeList list = root.SelectNodes(ITEM_XPATH);
			foreach(XmlNode node in list)
			{
				string nodeKey = node.Attributes[KEY].Value;
				string nodeValue = node.Attributes[VALUE].Value;

				if(nodeKey == key)
				{
					return nodeValue;
				}
			}
			return null;
		}
	}
}
