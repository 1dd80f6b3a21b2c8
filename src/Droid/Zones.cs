/*
 * Fetches a company's zone list as JSON from getzones.php, writes the raw reply to zones.txt on
 * external storage and deserializes it into Zone objects for name lookup by zone number. FetchMD5
 * keeps the server's digest reply in _strMD5, and FetchZones downloads and parses the list. Caught
 * web, I/O and access errors are stored as text in _strError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

using Newtonsoft.Json;

namespace driverApp
{
	// Zones ////////////////////////////////////////////////////////////////
	public class Zones
	{
		private int _nzones;
		private List<Zone> _zones;
		public string _strError = "";
		public string _strMD5 = "";

		public string _strServer = "http://203.0.113.10/webapi/";

		public Zones()
		{
			_nzones = 0;
		}

		public string FetchMD5(string strCompanyId, string strVersion)
		{
			WebClient wc = new WebClient();

			string result = "";
			string url =
					String.Format(_strServer + "getzones.php?company_ids={0}&version={1}&md5=True",
					strCompanyId, strVersion);

			try
			{
				var data = wc.DownloadData(url);
				UTF8Encoding enc = new UTF8Encoding();
				result = enc.GetString(data);
			}
			catch( WebException e)
			{
				_strError = e.ToString();
			}
			wc.Dispose();

			_strMD5 = result;

			return result;
		}

		public int FetchZones(string strCompanyId, string strVersion, bool bMini)
		{
			WebClient wc = new WebClient();

			int result = 0;
			string url =
					String.Format(_strServer + "getzones.php?company_ids={0}&version={1}&mini={2}",
					strCompanyId, strVersion, bMini);

			try
			{
				var data = wc.DownloadData(url);
				UTF8Encoding enc = new UTF8Encoding();
				string str = enc.GetString(data);

				// Write the string to a file.
				if( str != "" )
				{
					string externalPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
					string path = System.IO.Path.Combine(externalPath, "zones.txt");

					using (StreamWriter file = new StreamWriter(path, false))
					{
						file.WriteLine(str);
					}

					result = ParseData(str);
				}
			}
			catch (WebException e)
			{
				_strError = e.ToString();
			}
			catch (IOException e)
			{
				_strError = e.ToString();
			}
			catch (UnauthorizedAccessException e)
			{
				_strError = e.ToString();
			}
			wc.Dispose();

			// Zero after any caught failure, which makes GetZoneName find nothing even while an
			// earlier list is still held in _zones.
			_nzones = result;

			return result;
		}

		public int ParseData(string str)
		{
			int result = 0;

			if( str != "" )
			{
				_zones = JsonConvert.DeserializeObject<List<Zone>>(str);
				result = _zones.Count;
			}

			return result;
		}

		public string GetZoneName(int zone)
		{
			string result = "";
			// Only the first _nzones entries are searched, the count set by the last FetchZones;
			// an unparsable zone string counts as 0, and the first match is returned.
			for (int i = 0; i < _nzones; i++)
			{
				int number = 0;
				Int32.TryParse(_zones[i].zone, out number);
				if (number == zone)
				{
					result = _zones[i].name;
					break;
				}
			}

			return result;
		}
	}
}
