using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using CrashRecordsViewer;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A copy of the viewer's site folder, its built bin/ included, so that a test may change its data.
	/// </summary>
	internal static class SiteFolder
	{
		private static readonly string SOURCE = Path.GetFullPath(Path.Combine(
			AppDomain.CurrentDomain.BaseDirectory, "../../../../CrashRecordsViewer"));

		public static string Copy()
		{
			string sTarget = Path.Combine(Path.GetTempPath(), "crashrecords." + Guid.NewGuid().ToString("N"));
			foreach (string sFile in Directory.GetFiles(SOURCE, "*", SearchOption.AllDirectories))
			{
				string sRelative = sFile.Substring(SOURCE.Length + 1);
				if (sRelative.StartsWith("obj/") || sRelative.StartsWith("src/") || sRelative.StartsWith("data/choiceauto/"))
					continue;
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(sTarget, sRelative)));
				File.Copy(sFile, Path.Combine(sTarget, sRelative));
			}
			return sTarget;
		}
	}

	/// <summary>
	/// Runs the site's start script on a copy of the site, on a free port of 127.0.0.1.
	/// </summary>
	public class SiteFixture : IDisposable
	{
		public readonly string Folder = SiteFolder.Copy();
		public readonly string BaseUrl;
		private readonly Process m_process;

		public SiteFixture()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			BaseUrl = "http://127.0.0.1:" + iPort + "/";
			m_process = Process.Start(new ProcessStartInfo("bash", "-c \"exec bash start.sh " + iPort + " >/dev/null 2>&1\"")
				{ WorkingDirectory = Folder, UseShellExecute = false });
			using (HttpClient client = new HttpClient())
				for (int i = 0; i < 120; i++)
				{
					try
					{
						if (client.GetAsync(BaseUrl + "Contents.aspx").Result.IsSuccessStatusCode)
							return;
					}
					catch (AggregateException) { }
					Thread.Sleep(500);
				}
			throw new InvalidOperationException("The site did not start.");
		}

		public void Dispose()
		{
			Process.Start("kill", "-TERM " + m_process.Id).WaitForExit();
			m_process.WaitForExit(10000);
			Directory.Delete(Folder, true);
		}
	}

	[CollectionDefinition("Site")]
	public class SiteCollection : ICollectionFixture<SiteFixture> { }

	/// <summary>
	/// A browser's session: keeps the cookie and posts each page's hidden fields back.
	/// </summary>
	internal class WebSession
	{
		private readonly HttpClient m_client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
		private readonly string m_sBaseUrl;
		private string m_sPage;
		private string m_sHtml;

		public WebSession(SiteFixture site)
		{
			m_sBaseUrl = site.BaseUrl;
		}

		public string Get(string sPage)
		{
			m_sPage = sPage;
			return m_sHtml = m_client.GetStringAsync(m_sBaseUrl + sPage).Result;
		}

		/// <summary>
		/// Takes name and value in turn; a name may come more than once, as a listbox's does.
		/// </summary>
		public string Post(params string[] fields)
		{
			Dictionary<string, string> hidden = new Dictionary<string, string>();
			foreach (Match m in Regex.Matches(m_sHtml, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
				hidden[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
			List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
			for (int i = 0; i < fields.Length; i += 2)
			{
				if (hidden.ContainsKey(fields[i]))
					hidden[fields[i]] = fields[i + 1];
				else
					form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
			}
			form.AddRange(hidden);
			HttpResponseMessage response = m_client.PostAsync(m_sBaseUrl + m_sPage, new FormUrlEncodedContent(form)).Result;
			return m_sHtml = response.Content.ReadAsStringAsync().Result;
		}
	}

	/// <summary>
	/// Session and cache in memory, for the managers outside the site.
	/// </summary>
	internal class MemoryContext : IContext
	{
		private readonly Hashtable m_session = new Hashtable();
		private readonly Hashtable m_cache = new Hashtable();

		public object GetSessionValue(string key) { return m_session[key]; }
		public object GetCacheValue(string key) { return m_cache[key]; }
		public void RemoveFromCache(string key) { m_cache.Remove(key); }
		public void InsertIntoCache(string key, object value) { m_cache[key] = value; }
		public void InsertIntoSession(string key, object value) { m_session[key] = value; }
	}
}
