/*
 * Downloads a company's tariff list as JSON over HTTP, saves the raw reply to tariffs.txt on
 * external storage and deserializes it into Tariff objects so a tariff's name can be found by its
 * number. FetchMD5 asks the same gettariffs.php endpoint for a digest and keeps the reply in
 * _strMD5. FetchTariffs fetches the list itself and hands it to ParseData, which replaces the
 * stored list. Caught web, I/O and access exceptions leave their text in _strError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

using Newtonsoft.Json;

namespace driverApp
{
	// Tariff ///////////////////////////////////////////////////////////////
	public class Tariff
	{
		public string nr { get; set; }

		public string name { get; set; }

		public double vat { get; set; }

		public double start { get; set; }

		public double start_max { get; set; }

		public double krkm { get; set; }

		public double krh { get; set;}

		public double extra { get; set; }

		public double extra_passenger_price { get; set; }

		/// <summary>
		/// Empty strings and zeros stay in place for any property the JSON leaves out, since
		/// deserialization sets only the properties it finds.
		/// </summary>
		public Tariff()
		{
			nr = "";
			name = "";
			vat = 0.0D;
			start = 0.0D;
			start_max = 0.0D;
			krkm = 0.0D;
			krh = 0.0D;
			extra = 0.0D;
			extra_passenger_price = 0.0D;
		}
	}

	// Tariffs //////////////////////////////////////////////////////////////
	public class Tariffs
	{
		private int _ntariffs;
		private List<Tariff> _tariffs;
		public string _strError = "";
		public string _strMD5 = "";

		public string _strServer = "http://203.0.113.10/restapi/";

		public Tariffs()
		{
			_ntariffs = 0;
		}

		public string FetchMD5(string strCompanyId, string strVersion)
		{
			WebClient wc = new WebClient();

			string result = "";
			string url =
					String.Format( "{0}gettariffs.php?company_ids={1}&version={2}&md5=True",
						_strServer, strCompanyId, strVersion);

			try
			{
				var data = wc.DownloadData(url);
				UTF8Encoding enc = new UTF8Encoding();
				result = enc.GetString(data);
			}
			catch(WebException e)
			{
				_strError = e.ToString();
			}
			wc.Dispose();

			// Stored even on failure, so a failed request clears the previous digest to an empty
			// string.
			_strMD5 = result;

			return result;
		}

		public int FetchTariffs(string strCompanyId, string strVersion, bool bMini)
		{
			WebClient wc = new WebClient();

			int result = 0;
			// bMini is written as True or False, e.g. company 7 and version 2 give
			// gettariffs.php?company_ids=7&version=2&mini=False.
			string url =
				String.Format( "{0}gettariffs.php?company_ids={1}&version={2}&mini={3}",
					_strServer, strCompanyId, strVersion, bMini );

			try
			{
				var data = wc.DownloadData(url);
				UTF8Encoding utf8Enc = new UTF8Encoding();
				string str = utf8Enc.GetString(data);

				// Write the string to a file.
				if( str != "" )
				{
					string externalPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
					string path = System.IO.Path.Combine(externalPath, "tariffs.txt");

					using (System.IO.StreamWriter file = new StreamWriter(path, false))
					{
						file.WriteLine(str);
					}

					// Parsing runs only after the file write succeeds; a caught write error leaves
					// the result at zero and the previous list untouched.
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

			_ntariffs = result;

			return result;
		}

		public int ParseData(string str)
		{
			int result = 0;

			if( str != "" )
			{
				_tariffs = JsonConvert.DeserializeObject<List<Tariff>>(str);
				result = _tariffs.Count;
			}

			return result;
		}

		/// <summary>
		/// Each nr is parsed as an integer and an unparsable one counts as 0; the first match wins,
		/// and an empty string comes back when nothing matches or no list has been loaded.
		/// </summary>
		public string GetTariffName(int tariff)
		{
			string result = "";
			for( int i = 0; _tariffs != null && i < _tariffs.Count; i++ )
			{
				int number = 0;
				Int32.TryParse( _tariffs[i].nr, out number );
				if( number == tariff ) 
				{
					result = _tariffs[i].name;
					break;
				}
			}

			return result;
		}
	}
}
