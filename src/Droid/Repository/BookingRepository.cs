/*
 * Stores taxi bookings in a local SQLite table and keeps one pass's bookings for one day in
 * memory, with a cursor that the navigation, getter and update methods all share. Init must run
 * first. It sets the database path and connection, creates or upgrades the table, trims old rows,
 * and loads both the history summary and the current list. ParseOrder and ParseMessage turn
 * incoming ";;"-separated lines into Booking rows. They upsert each row through Insert, record it
 * in the accept lists, and reload CurrentBookings through RetrieveBookings. GetCurrentBookingText
 * renders the selected booking as HTML. Every database method opens the single static connection
 * and closes it again before returning.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Web;



namespace driverApp
{
	public class BookingRepository
	{
		static string databaseName = "test.db";
		/// <summary>
		/// Created by Init and shared by all methods. It stays closed between calls, and each
		/// method opens it only for its own statements.
		/// </summary>
		static SqliteConnection sqliteConnection = null;

		static string databasePath = "";
		/// <summary>
		/// Summary lines built by ReloadHistoryList and handed out by RetrieveHistoryList.
		/// </summary>
		static List<string> itemsList = new List<string> ();
		/// <summary>
		/// Holds the texts of newly parsed orders and messages, while _listAcceptId receives only
		/// order ids. The two lists can therefore differ in length and are not index-aligned.
		/// </summary>
		static List<string> _listAcceptString = new List<string> ();
		static List<long> _listAcceptId = new List<long> ();

		static Android.App.Activity _activity;

		/// <summary>
		/// Set by ReloadHistoryList to the newest day prefix and pass. Init uses them to choose
		/// which list to load.
		/// </summary>
		static string _currDate;
		static string _currPass;
		/// <summary>
		/// Non-empty while a V2 message could not be tied to a node. GetCurrentBookingText then
		/// shows this text instead of a booking. The next navigation call or parsed order clears
		/// it.
		/// </summary>
		static string _strMessageText = "";
		/// <summary>
		/// Set from the signature of each parsed order, or by ReloadHistoryList when still empty.
		/// ParseMessage falls back to it for "Start"/"Slut" messages and for some traffic codes.
		/// </summary>
		static string _LatestPassId = "";
		/// <summary>
		/// Index that SetCurrentAcceptBooking restores when called again within two minutes.
		/// Successful Next/PrevBooking moves also update it.
		/// </summary>
		public static int _lLastAcceptIndex = -1;
		/// <summary>
		/// Starts at MinValue, so the first SetCurrentAcceptBooking call always takes its full
		/// path.
		/// </summary>
		static DateTime _dtLastAccepted = DateTime.MinValue;
		public static  List<Booking> CurrentBookings {get; set;}
		public static int BookingIndex { get; set; }

		public static event EventHandler NewBooking;
		/// <summary>
		/// Raises NewBooking with a null sender. Subscribers cannot rely on the sender.
		/// </summary>
		public static void OnNewBooking()	{
			if (NewBooking != null)
				NewBooking(null, EventArgs.Empty);			
		}

		/// <summary>
		/// Called without an activity, as ClearDatabase does, it keeps the activity stored by an
		/// earlier call. The resource and preference lookups elsewhere need that activity.
		/// </summary>
		public static void Init(Android.App.Activity activity = null)
		{
			if (activity != null)
				{	_activity = activity;	}
			databasePath = Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), databaseName);

			// A missing file gets a fresh table with every column. An existing file is checked by
			// CheckUpdateDB so older tables gain the Message and Tur columns.
			if (!System.IO.File.Exists (databasePath)) 
			{	
				SqliteConnection.CreateFile (databasePath);

				sqliteConnection = new SqliteConnection ("Data Source=" + databasePath);
				sqliteConnection.Open ();
				using (var command = sqliteConnection.CreateCommand()) 
				{
					command.CommandText = "CREATE TABLE [Bookings] (Id ntext, PassId ntext, Date ntext, Text ntext, Lat NUMERIC, Lon NUMERIC, Ftj_Flag INTEGER, " +
						"StartDate ntext, EndDate ntext," +
						"Price NUMERIC," + 
						"PaymentId INTEGER," +
						"DestLat NUMERIC, " +
						"DestLon NUMERIC, "+
						"Message INTEGER," +
						" Tur INTEGER);";
					command.ExecuteNonQuery();
				}
				sqliteConnection.Close ();
			}
			else
			{	
				sqliteConnection = new SqliteConnection ("Data Source=" + databasePath);
				CheckUpdateDB ();
			}

			// Old rows are trimmed before the history is read, so the summary and the list chosen
			// from it reflect only the kept rows.
			ClearOldBookings ();
			bool bCurrentBooking = ReloadHistoryList();
			// With rows present, this loads the newest pass and day and selects its last booking.
			// For an empty list the index becomes -1, and CheckCurrentIndex later raises it to 0.
			if (bCurrentBooking) {
				CurrentBookings = RetrieveBookings (_currPass, _currDate);
				BookingIndex = CurrentBookings.Count () - 1;				
			}
		}

		// Clears database, number of nodes saved is save_count ; default=100
		static bool ClearOldBookings(int save_count = 100)
		{
			// Keeps the save_count rows whose Date text sorts last and deletes the rest. With 150
			// rows and the default, 50 are deleted. Rows sharing an Id with a kept row survive
			// because the filter is on Id. Returns false after logging a SqliteException.
			bool bRet = true;

			try 
			{
				string sql = "";
				sql = "DELETE FROM bookings WHERE id NOT IN (";
				sql += "SELECT id FROM bookings ORDER BY Date DESC LIMIT ";
				sql += (save_count);
				sql += ");";
				sqliteConnection.Open ();
				using (var command = sqliteConnection.CreateCommand()) 
				{
					command.CommandText = sql;
					command.ExecuteNonQuery();
					command.Dispose ();
				}
				sqliteConnection.Close ();
			} 
			catch (SqliteException e) 
			{
				sqliteConnection.Close ();
				bRet = false;
				Android.Util.Log.Error ("driverApp", e.Message);
			}

			return bRet;
		}

		static void CheckUpdateDB()
		{
			// Probes each added column with a one-row SELECT. A SqliteException whose message
			// contains "no such column" after its first character marks that column for an ALTER
			// TABLE. The ALTER also sets the column to 0 on existing rows, so later TryParse reads
			// see a number.
			bool bUpgrade = false;

			try 
			{
				sqliteConnection.Open ();
				using (var command = sqliteConnection.CreateCommand()) 
				{
					command.CommandText = "SELECT [Message] FROM [Bookings] LIMIT 1;";
					SqliteDataReader sqliteReader = command.ExecuteReader();
					sqliteReader.Close ();
					command.Dispose ();
				}

				sqliteConnection.Close ();
			} 
			catch (SqliteException e) 
			{
				sqliteConnection.Close ();
				string strErr = e.Message;

				int idx = strErr.IndexOf ("no such column");
				if (idx > 0) 
				{
					bUpgrade = true;
				}
			}

			if (bUpgrade) 
			{
				try 
				{
					sqliteConnection.Close ();
					sqliteConnection.Open ();
					using (var command = sqliteConnection.CreateCommand()) 
					{
						command.CommandText = "ALTER TABLE bookings ADD COLUMN Message INTEGER; ";
						command.CommandText += "UPDATE bookings SET Message=0;";
						SqliteDataReader sqliteReader = command.ExecuteReader();
						sqliteReader.Close ();
						command.Dispose ();
					}

					sqliteConnection.Close ();
				} 
				catch (SqliteException e) 
				{
					sqliteConnection.Close ();
					string strErr = e.Message;

					int idx = strErr.IndexOf ("no such column");
					if (idx > 0) 
					{
						bUpgrade = true;
					}					
				}
			}

			// Resets the flag so the Tur probe decides on its own, independent of the Message
			// result.
			bUpgrade = false;
			try 
			{
				sqliteConnection.Open ();
				using (var command = sqliteConnection.CreateCommand()) 
				{
					command.CommandText = "SELECT [Tur] FROM [Bookings] LIMIT 1;";
					SqliteDataReader sqliteReader = command.ExecuteReader();
					sqliteReader.Close ();
					command.Dispose ();
				}

				sqliteConnection.Close ();
			} 
			catch (SqliteException e) 
			{
				sqliteConnection.Close ();
				string strErr = e.Message;

				int idx = strErr.IndexOf ("no such column");
				if (idx > 0) 
				{
					bUpgrade = true;
				}
			}

			if (bUpgrade) 
			{
				try 
				{
					sqliteConnection.Close ();
					sqliteConnection.Open ();
					using (var command = sqliteConnection.CreateCommand()) 
					{
						command.CommandText = "ALTER TABLE bookings ADD COLUMN Tur INTEGER; ";
						command.CommandText += "UPDATE bookings SET Tur=0;";
						SqliteDataReader sqliteReader = command.ExecuteReader();
						sqliteReader.Close ();
						command.Dispose ();
					}

					sqliteConnection.Close ();
				} 
				catch (SqliteException e) 
				{
					sqliteConnection.Close ();
					string strErr = e.Message;

					int idx = strErr.IndexOf ("no such column");
					if (idx > 0) 
					{
						bUpgrade = true;
					}					
				}
			}
		}

		public static void ClearDatabase() 
		{
			// Deleting the file and calling Init recreates an empty table. Init then finds no
			// history and leaves CurrentBookings untouched, which is why the list is cleared
			// explicitly below.
			if (!string.IsNullOrEmpty(databasePath))
			{	
				System.IO.File.Delete (databasePath);
				Init ();				
			}
			if (CurrentBookings != null) {
				CurrentBookings.Clear ();
			}
			ReloadHistoryList ();
		}

		public static bool NextBooking()
		{
			// While a pending message text is shown, the first call only dismisses it and leaves
			// the index alone. Returns true only when the index actually moved. For example, with
			// 3 bookings at index 2 the index goes to 3, is clamped back to 2, and false is
			// returned.
			bool bRet = false;
			if (CurrentBookings != null)
			{
				bRet = true;
				long lTmp = BookingIndex;

				if (_strMessageText == "")
				{	
					BookingIndex += 1;
					if (BookingIndex > (CurrentBookings.Count - 1)) 
					{
						if (_strMessageText != "") 
							{	bRet = false;	}
						BookingIndex = CurrentBookings.Count - 1;
					}				
				}
				_strMessageText = "";

				if(lTmp == BookingIndex)
					bRet = false;
				else
					_lLastAcceptIndex = BookingIndex;
			}

			return bRet;
		}

		public static bool PrevBooking()
		{
			// Mirror of NextBooking: moves one step back and clamps at 0. Reaching the first
			// booking returns false and leaves _lLastAcceptIndex unchanged.
			bool bRet = false;
			if (CurrentBookings != null) 
			{
				bRet = true;
				long lTmp = BookingIndex;

				if (_strMessageText == "")
				{	
					BookingIndex -= 1;
					if (BookingIndex < 0) 
					{
						if (_strMessageText != "") 
							{	bRet = false;	}
						BookingIndex = 0;
					}				
				}
				_strMessageText = "";

				if(lTmp == BookingIndex)
					bRet = false;
				else
					_lLastAcceptIndex = BookingIndex;
			}
			return bRet;
		}

		public static string GetBookingText(long id, bool bConvertHTML = true)
		{
			// Returns "" when no row has this Id. With duplicate Ids, the last row read wins. HTML
			// encoding is applied after the read, so the stored text is never altered.
			string strRet = "";

			sqliteConnection.Open ();
			using (var command = sqliteConnection.CreateCommand()) 
			{
				command.CommandText = string.Format("SELECT [Text] FROM [Bookings] WHERE Id='{0}';",id);
				SqliteDataReader sqliteReader = command.ExecuteReader();
				while (sqliteReader.Read()) 
				{
					strRet = sqliteReader["Text"].ToString();
				}
				sqliteReader.Close ();
				command.Dispose ();
			}
			sqliteConnection.Close ();

			if (bConvertHTML) {
				strRet = System.Web.HttpUtility.HtmlEncode (strRet);
			}

			return strRet;
		}

		public static string GetBookingTextShort(long id)
		{
			string strRet = "";
			string strText = GetBookingText(id, false);
			if (strText != "") 
			{
				string[] words = strText.Split(new string[]{ "\r\n", "\n" }, StringSplitOptions.None);
				int iLines = words.Length;
				for (int i = 0; i < iLines && i < 10; ++i) {
					strRet += words [i];
					strRet += "\r\n";
				}
				if (strRet == "") {
					strRet = strText;
				}
			}

			return strRet;
		}

		public static string GetCurrentBookingText(bool bConvertHTML = true, bool bLandscape=true)
		{
			string strRet = "";

			// A pending message takes priority over any booking.
			if (_strMessageText != "") 
			{
				strRet = _strMessageText;			
			}
			else {

				string strCRLF = "\r\n";
				if (bLandscape)
					strCRLF = "</td><td>";

				// CheckCurrentIndex returns the count and also clamps BookingIndex, so indexing
				// below stays in range whenever the list is non-empty.
				if (CheckCurrentIndex () > 0) {
					strRet = CurrentBookings [BookingIndex].Text;

					// Rows flagged 3 or 999 are shown as their raw text, HTML-encoded on request.
					// All other rows are wrapped in a styled HTML page: a table, a price row and a
					// status footer.
					if (CurrentBookings [BookingIndex].Ftj_flag != 3 && CurrentBookings [BookingIndex].Ftj_flag != 999) {

						int status = -1;
						// 1 = not started
						// 2 = started, not finished
						// 3 = finished
						if (CurrentBookings [BookingIndex].StartDate == "") {
							status = 1;
						} else if (CurrentBookings [BookingIndex].EndDate == "") {
							status = 2;
						} else {
							status = 3;
						}

						// Orders built by ParseOrder already start with an "Id:" line. Only other
						// bookings get an Id row added.
						bool bHasId = false;
						if (strRet.StartsWith ("Id:")) {
							bHasId = true;
						}

						strRet = "" +
							"<STYLE TYPE=\"text/css\">\n" +
							"<!--\n" +
							".boldtable, .boldtable TD, .boldtable TH\n" +
							"{\n" +
							"font-family:sans-serif;\n" +
							"font-size:16pt;\n" +
							"}" +
							"-->\n" +
							"</STYLE>\n";


						strRet += "<style>\n";
						strRet += "body {\n" +
						"    background:url(Images/taxip.png) fixed no-repeat bottom right;";

						strRet += "\n}\n";
						strRet +=
							"footer { " +
							"position: fixed; " +
							"bottom: 4px; " +
							"width: 98%; " +
							"height: 32px; " +
							"border:2px solid black; ";

						switch (status) {
						case 1:
							strRet += "background-color: red; ";
							break;
						case 2:
							strRet += "background-color: yellow; ";
							break;
						case 3:
							strRet += "background-color: green; ";
							break;
						default:
							strRet += "background-color: blue;";
							break;
						}

						strRet +=
							"font-family:sans-serif; " +
							"font-size:18pt; " +
							"}\n\n";
						strRet += "</style>\n";

						strRet += "<table width=\"90%\" " + "class=\"boldtable\">";
						strRet += "<col style=\"width:25%\">\r\n";
						strRet += "<col style=\"width:75%\">\r\n";
						if (!bHasId) {
							strRet += "<tr>";
							strRet += "<td>";
							strRet += string.Format ("Id:{0}<b>{1}</b>\r\n", strCRLF, CurrentBookings [BookingIndex].Id);
							strRet += "</td>";
							strRet += "</tr>";
						}
						strRet += "<tr>";
						strRet += "<td>";
						strRet += CurrentBookings [BookingIndex].Text;
						// Each label/value pair in the stored text has the form
						// "Label:\r\n<b>value</b>\r\n". In landscape the first replacement splits
						// label and value into two cells, and the second turns the remaining line
						// breaks into row breaks. Both run on everything built so far, not only
						// the booking text.
						if (bLandscape) {
							strRet = strRet.Replace (":\r\n", "</td><td>");
							strRet = strRet.Replace ("\r\n", "</td></tr><tr><td>");
						}
						strRet += "</td>";
						strRet += "</tr>";

						// Payment ids 2 to 5 select a specific resource string by their offset
						// from 2, and any other id keeps str_betalsatt. For example, payid 4 gives
						// case 2, which is str_betalsatt_cash.
						string strPayment = _activity.Resources.GetText (Resource.String.str_betalsatt);		
						long payid = CurrentBookings [BookingIndex].PaymentId;
//						2 = CONTACT
//						3 = ACCESS_CONTACT
//						4 = ACCESS_CASH
//						5 = ACCESS
						if (payid >= 2 && payid <= 5) {
							switch (payid - 2) {
							case 0: // CONTACT
								strPayment = _activity.Resources.GetText (Resource.String.str_betalsatt_contact);		
								break;
							case 2: // ACCESS_CASH
								strPayment = _activity.Resources.GetText (Resource.String.str_betalsatt_cash);
								break;
							case 1: // ACCESS_CONTACT
								strPayment = _activity.Resources.GetText (Resource.String.str_betalsatt_access_contact);		
								break;
							case 3: // ACCESS
								strPayment = _activity.Resources.GetText (Resource.String.str_betalsatt_access);
								break;
							}
						}

						strRet += "<tr><td>";
						strRet += string.Format("{0}/{1}{2}<b>{3}/{4}</b>\r\n", 
							_activity.Resources.GetText(Resource.String.str_pris), 
							_activity.Resources.GetText(Resource.String.str_priser_exkmoms),
							strCRLF,
							CurrentBookings [BookingIndex].Price,
							strPayment);
						strRet += "</td></tr>";

						strRet += "</table>";

						// The footer text follows the same status as the footer colour chosen
						// earlier.
						switch (status) {
						case 1:
						strRet += "<footer><b><center>";

						strRet += _activity.Resources.GetText(Resource.String.str_ej_pabörjad);	
						break;
						case 2:
						strRet += "<footer><b><center>";

						strRet += _activity.Resources.GetText(Resource.String.str_pabörjad);
						break;
						case 3:
						strRet += "<footer><b><center>";

						strRet += _activity.Resources.GetText(Resource.String.str_slut);
						break;
						default:
						strRet += "<footer><b><center>";
						strRet += "???";
						break;
						}

						// MESSAGE FLAG
						if (CurrentBookings [BookingIndex].Message == 1) 
						{
							strRet += " - " + _activity.Resources.GetText(Resource.String.str_korrigeringav);
						}
						if (CurrentBookings [BookingIndex].Message == 3) 
						{
							strRet += " - " + _activity.Resources.GetText(Resource.String.str_simulering);
						}


						strRet += "</footer>";
					} else if (bConvertHTML) {
						strRet = System.Web.HttpUtility.HtmlEncode (strRet);
					}

				}
			}

			return strRet;
		}

		public static string GetCurrentBookingTextShort()
		{
			string strRet = "";

			// Uses the unencoded text, so the ten-line cut applies to the raw HTML or message
			// lines.
			string strAll = GetCurrentBookingText(false);

			string[] words = strAll.Split(new string[]{ "\r\n", "\n" }, StringSplitOptions.None);

			int iLines = words.Length;
			for (int i = 0; i < iLines && i < 10; ++i) {
				strRet += words [i];
				strRet += "\r\n";
			}

			if (strRet == "") {
				strRet = strAll;
			}

			return strRet;
		}

		public static long GetCurrentBookingID()
		{
			// Returns 0 when there is no list. A leading 'T' is removed before parsing, and an Id
			// that is still not numeric makes long.Parse throw.
			long lret = 0;
			if (CheckCurrentIndex () > 0) {
				string strBookId = CurrentBookings[BookingIndex].Id;
				if (strBookId[0] == 'T')
					strBookId = strBookId.Substring(1);

				lret  = long.Parse (strBookId);
			}

			return lret;
		}

		public static long GetCurrentBookingFtjFlag()
		{
			long lret = 0;
			if (CheckCurrentIndex () > 0) {
				lret = CurrentBookings[BookingIndex].Ftj_flag;
			}
			return lret;
		}

		public static string GetCurrentBookingDate()
		{
			string strret = "";
			if (CheckCurrentIndex () > 0) {
				strret = CurrentBookings[BookingIndex].Date;
			}
			return strret;
		}

		public static string GetCurrentBookingStartDate()
		{
			string strret = "";
			if (CheckCurrentIndex () > 0) {
				strret = CurrentBookings[BookingIndex].StartDate;
			}
			return strret;
		}

		public static string GetCurrentBookingEndDate()
		{
			string strret = "";
			if (CheckCurrentIndex () > 0) {
				strret = CurrentBookings[BookingIndex].EndDate;
			}
			return strret;
		}

		public static bool GetCurrentBookingLatLon(ref double lat, ref double lon)
		{
			bool bRet = false;

			// Coordinates are copied out whenever a booking is selected. The return value is true
			// only when both are non-zero, because 0 is stored when no position is known.
			if (CheckCurrentIndex () > 0) {
				lat = CurrentBookings[BookingIndex].Lat;
				lon = CurrentBookings[BookingIndex].Lon;
				if (lat != 0.0 && lon != 0.0)
					bRet = true;
			}
			return bRet;
		}

		public static bool GetCurrentBookingDestLatLon(ref double lat, ref double lon)
		{
			bool bRet = false;

			if (CheckCurrentIndex () > 0) {
				lat = CurrentBookings[BookingIndex].DestLat;
				lon = CurrentBookings[BookingIndex].DestLon;
				if (lat != 0.0 && lon != 0.0)
					bRet = true;
			}
			return bRet;
		}


		public static double GetCurrentBookingPrice()
		{
			double dret = 0.0;
			if (CheckCurrentIndex () > 0) {
				dret = CurrentBookings[BookingIndex].Price;
			}		
			return dret;
		}

		public static long GetCurrentBookingPaymentId()
		{
			long lret = 0;
			if (CheckCurrentIndex () > 0) {
				lret = CurrentBookings[BookingIndex].PaymentId;
			}		
			return lret;
		}




		public static int GetCurrentNode()
		{
			// Only rows flagged 3 yield a node number. If "PLA" occurs after the first character,
			// the number is the text after the next two newlines, up to a space. For example, "x
			// PLA\nfoo\n629 bar" gives 629. Otherwise the number is a leading token whose space
			// sits at position 1 to 9. Failed parses and negative results give 0.
			int iret = 0;
			if (CheckCurrentIndex () > 0) {
				if (CurrentBookings[BookingIndex].Ftj_flag == 3) {
					string strtmp = CurrentBookings[BookingIndex].Text;

					int  pos1 = strtmp.IndexOf("PLA", 0);
					if( pos1 > 0 ) //found PLA!?
					{
						// Ok, now find field[6]
						int pos2 = strtmp.IndexOf ("\n", pos1);
						if (pos2 > 0) {
							pos2 = strtmp.IndexOf ("\n", pos2 + 1);
							if (pos2 > 0) {
								int pos3 = strtmp.IndexOf (" ", pos2 + 1);
								string strField6 = strtmp.Substring (pos2+1, pos3-pos2-1);

								if (strField6 != "") {
									int.TryParse (strField6, out iret);
								}
							}
						}
					}
					else
					{
						// Start node!
						int pos3 = strtmp.IndexOf (" ", 0);
						if (pos3 > 0 && pos3 < 10) {
							string strField = strtmp.Substring (0, pos3);
							if (strField != "") {
								int.TryParse (strField, out iret);
							}
						}
					}
				}
			}
			if (iret < 0) {
				iret = 0;
			}
			return iret;
		}

		public static bool IsHeadBooking()
		{
			bool bRet = false;
			if (CurrentBookings != null) {
				if (CheckCurrentIndex () > 0) {
					// A booking counts as head booking only when its Message value is 2.
					if (CurrentBookings [BookingIndex].Message == 2) {
						bRet = true;
					}
				}
			}
			return bRet;
		}

		public static string GetCurrentPass()
		{
			return _LatestPassId;
		}

		public static string GetAcceptText()
		{
			string strRet = "";
			// Joins the texts with a dashed separator line between entries.
			for (int i = 0, tot = _listAcceptString.Count; i < tot; i++)
			{	
				if (i > 0) 
				{
					strRet += @"--------------------------------------------------" + "\r\n";
				}
				strRet += _listAcceptString[i];
			}
			// Three passes shrink runs of blank lines. Six consecutive "\r\n" become 4, then 3,
			// then 2. Longer runs can remain longer than two.
			strRet = strRet.Replace ("\r\n\r\n\r\n", "\r\n\r\n");
			strRet = strRet.Replace ("\r\n\r\n\r\n", "\r\n\r\n");
			strRet = strRet.Replace ("\r\n\r\n\r\n", "\r\n\r\n");

			strRet = strRet.Replace ("<b>", "");
			strRet = strRet.Replace ("</b>", "");

			return strRet;
		}

		public static List<long> GetAcceptId()
		{
			// Returns the live list itself. Changes made by the caller affect later
			// AcceptIdAlreadyExists checks and DeleteAcceptBookings.
			return _listAcceptId;
		}

		public static bool AcceptIdAlreadyExists(long id)
		{
			bool bExist = false;
			for (int i = 0, tot = _listAcceptId.Count; i < tot; i++)
			{	
				if (_listAcceptId[i] == id) 
				{
					bExist = true;
					break;
				}
			}
			return bExist;
		}

		public static void ClearAcceptLists()
		{
			_listAcceptString.Clear ();
			_listAcceptId.Clear ();
		}

		// Return: Count of current bookings, -1 if empty
		static int CheckCurrentIndex()
		{
			// Returns the list count, which is 0 for an empty list and -1 only when the list is
			// null. Callers test for > 0. For an empty list the index is first set to -1 and then
			// raised to 0.
			int iRet = -1;
			if (CurrentBookings != null) {
				iRet = CurrentBookings.Count ();

				if (BookingIndex > iRet - 1) {
					BookingIndex = iRet - 1;
				}
				if (BookingIndex < 0) {
					BookingIndex = 0;
				}
			}
			return iRet;
		}

		// Return: -1=not found
		static int GetIndex(long id)
		{
			int idx = -1;
			if (CurrentBookings != null) {
				int iCount = CurrentBookings.Count ();
				for (int i = 0; i < iCount; ++i) {
					long lId = 0;
					// An Id that fails to parse becomes 0, so a positive id never matches it. The
					// first match wins.
					long.TryParse (CurrentBookings [i].Id, out lId);	// message ids keep their letter
					if (lId == id) {
						idx = i;
						break;
					}
				}
			}
			return idx;
		}

		public static bool DeleteBooking(long lbookingID, bool bIgnorePlanet=false)
		{
			bool bRet = false;
			// Ids of 0 or below are ignored and return false. With bIgnorePlanet, rows flagged 3
			// are kept. Returns true even when no row matched, and false only after a
			// SqliteException.
			if (lbookingID > 0) {

				try 
				{
					sqliteConnection.Open ();
					using (var command = sqliteConnection.CreateCommand ()) {
						StringBuilder sb = new StringBuilder ();
						sb.Append ("DELETE FROM [Bookings] WHERE id='" + lbookingID + "'");
						if(bIgnorePlanet)
							sb.Append (" AND NOT Ftj_flag=3");
						sb.Append (";");
						command.CommandText = sb.ToString ();
						int iret = command.ExecuteNonQuery ();
						if (iret > 0) {
							// Removes the first in-memory match and moves the cursor back by one,
							// clamped at 0, whatever the cursor's position relative to the removed
							// item.
							int idx = GetIndex (lbookingID);
							if(idx >= 0)
							{
								CurrentBookings.RemoveAt (idx);
								BookingIndex -= 1;
								if(BookingIndex < 0) 
								{	BookingIndex = 0;	}
							}
						}
					}
					sqliteConnection.Close ();
					bRet = true;
				} 
				catch (SqliteException e) 
				{
					sqliteConnection.Close ();
					Android.Util.Log.Error ("driverApp", e.Message);
				}

				// Remember to reload retrieved bookings
				ReloadHistoryList();
			}
			return bRet;
		}

		public static void DeleteAcceptBookings()
		{
			List<long> accept = GetAcceptId ();
			// Deletes every accepted order id, sparing rows flagged 3. Message texts have no ids
			// in this list, so they are not deleted here.
			for (int i = 0, tot = accept.Count (); i < tot; ++i) {
				DeleteBooking (accept [i], true);
			}
		}

		public static void SetCurrentAcceptBooking()
		{
			DateTime now = DateTime.Now;
			TimeSpan span = DateTime.Now-_dtLastAccepted;
			double dmin = span.TotalMinutes;

			// Within two minutes of the last full run, only the saved index is restored, and the
			// timestamp is not refreshed. For example, a full run at 10:00 means a call at 10:01
			// restores and a call at 10:03 runs in full again.
			if (dmin < 2) {
				// Reset current index (may have changed from last accept)
				BookingIndex = _lLastAcceptIndex;
				if (BookingIndex < 0) {
					BookingIndex = 0;
				}
				return;
			}

			// Use the last accepted nr
			List<long> accept = GetAcceptId ();
			// Selects the first accepted id if it is in the current list, leaving the index
			// unchanged when it is absent. With no accepted ids, the last booking is selected.
			// CurrentBookings must not be null on this path.
			if (accept.Count () > 0) {
				long bookId = accept [0];
				int num_bookings = CurrentBookings.Count ();
				for(int i=0; i<num_bookings; ++i)
				{
					Booking bok = CurrentBookings[i];
					if(bok.Id == bookId.ToString())
					{
						BookingIndex = i;
						_lLastAcceptIndex = i;
						break;
					}
				}
			}
			else
			{	// Use last booking
				int i = CurrentBookings.Count () - 1;
				BookingIndex = i;
				_lLastAcceptIndex = i;
			}
			_dtLastAccepted = now;
		}

		public static bool UpdateLatLon(double lat, double lon)
		{
			bool bRet = false;
			long bookId = GetCurrentBookingID ();
			// Skips the update when either coordinate is 0, since 0 means "no position" for the
			// getters.
			if (bookId > 0 && lat != 0 && lon != 0) 
			{

				try
				{
					// double.ToString follows the current culture. Commas are replaced so the SQL
					// literal uses a dot, for example "57,7" becomes "57.7".
					string strLat = lat.ToString();
					strLat = strLat.Replace(",", ".");
					string strLon = lon.ToString();
					strLon = strLon.Replace(",", ".");
					sqliteConnection.Open();
					using (var command = sqliteConnection.CreateCommand()) 
					{
						StringBuilder sb = new StringBuilder();
						sb.Append("UPDATE [Bookings] SET ");
						sb.Append("Lat=" + strLat + ",");
						sb.Append("Lon=" + strLon + " ");

						sb.Append("WHERE id=" + bookId + ";");
						command.CommandText = sb.ToString();
						command.ExecuteNonQuery();

						int idx = GetIndex(bookId);
						if(idx >= 0)
						{
							CurrentBookings[idx].Lat = lat;
							CurrentBookings[idx].Lon = lon;
						}
					}
					sqliteConnection.Close();
					bRet = true;
				}
				catch (SqliteException e)
				{
					sqliteConnection.Close();
					Android.Util.Log.Error ("driverApp", e.Message);
				}
			}
			return bRet;
		}

		public static bool UpdateBooking(string strStartDate, string strEndDate, double price=0.0, long payment_id=-1, string strReference="")
		{
			bool bRet = false;
			long bookId = GetCurrentBookingID ();
			if (bookId > 0)
			{
				try
				{
					sqliteConnection.Open();
					using (var command = sqliteConnection.CreateCommand()) 
					{
						// Only arguments that differ from their defaults enter the SET clause:
						// non-empty strings, non-zero price, positive payment id. For example,
						// ("X", "", 0, -1, "") yields "UPDATE [Bookings] SET StartDate=@startDate
						// WHERE id=…". With every argument at its default the statement has no
						// assignments, the SqliteException is logged, and false is returned.
						StringBuilder sb = new StringBuilder();
						sb.Append("UPDATE [Bookings] SET ");
						bool bSetComma = false;
						if (strStartDate != "") {
							sb.Append ("StartDate=@startDate ");
							command.Parameters.AddWithValue ("@startDate", strStartDate ?? "");
							bSetComma = true;
						}
						if (strEndDate != "") {
							if(bSetComma) sb.Append (",");
							sb.Append ("EndDate=@endDate ");
							command.Parameters.AddWithValue ("@endDate", strEndDate ?? "");
							bSetComma = true;
						}
						if (price != 0.0) {
							if (bSetComma)
								sb.Append (",");
							sb.Append ("price=@price ");
							command.Parameters.AddWithValue ("@price", price);
							bSetComma = true;
						}
						if (payment_id > 0) {
							if (bSetComma)
								sb.Append (",");
							sb.Append ("PaymentId=" + payment_id + " ");
							bSetComma = true;
						}
						if (strReference != "") {
							if (bSetComma)
								sb.Append (",");
							sb.Append ("PassId=@reference ");
							command.Parameters.AddWithValue ("@reference", strReference ?? "");
							bSetComma = true;
						}

						sb.Append ("WHERE id=" + bookId + ";");
						command.CommandText = sb.ToString();
						command.ExecuteNonQuery();

						// The in-memory copy receives every changed field except the reference,
						// which is written to PassId only in the database.
						int idx = GetIndex(bookId);
						if(idx >= 0)
						{
							if (strStartDate != "") {
								CurrentBookings [idx].StartDate = strStartDate;				
							}
							if (strEndDate != "") {
								CurrentBookings [idx].EndDate = strEndDate;
							}
							if (price != 0.0) {
								CurrentBookings [idx].Price = price;
							}
							if (payment_id > 0) {
								CurrentBookings [idx].PaymentId = payment_id;
							}
						}
					}
					sqliteConnection.Close();
					bRet = true;
				}
				catch (SqliteException e)
				{
					sqliteConnection.Close();
					Android.Util.Log.Error ("driverApp", e.Message);
				}
			}
			return bRet;
		}

		public static long ParseOrder(string str, string strRealCar)
		{
			long lret = 0;

			string [] words;

			// Splits on the literal ";;". Only "T3"/"D3" records with at least 29 fields are
			// handled, and anything else returns 0 with no state changed.
			words  = System.Text.RegularExpressions.Regex.Split (str, ";;");
			int count = words.Length;

//			T144;;PBK;;2;;7;;8;;8;;0;;0;;1;;Offline car 1
//			T145;;PBK;;2;;7;;8;;8;;0;;0;;1;;Offline car 1
//			T146;;PBK;;2;;7;;8;;8;;0;;0;;1;;Offline car 1
//			T147;;PLA;;2;;2;;6;;6;;0;;0;;1;;Offline car 1
//			T148;;PBK;;2;;13;;14;;14;;0;;0;;1;;Offline car 1
//			T149;;PLA;;2;;2;;6;;6;;0;;0;;1;;Offline car 1
//			T150;;PBK;;2;;13;;14;;14;;0;;0;;1;;Offline car 1
			if (words [0] == "T3" || words [0] == "D3") {
				if (count >= 29) {
					// A new order dismisses any pending message text.
					_strMessageText = "";

					string tur= words [1];
					string bestnr = words [3];
					string ordertid = words [4];
					string uppdat = words [7];
					string kommentar = words [8];
					string kommentar2 = words [9];
					string turtext = words [13];
					string punktyp = words [15];
					string priserExkMoms = words [16];
					string betalsatt = words [17];
					string strLat = words [18];
					string strLon = words [19];
					string strDestLat = words [20];
					string strDestLon = words [21];
					string kast = words [28];
					string signatur = count > 29 ? words [29] : "";
					string turnr = count > 30 ? words [30] : "";
					string message = count > 32 ? words [32] : "";
					// A record naming a different, non-empty car in field 35 is dropped, and 0 is
					// returned.
					if (count >= 36) {
						string realCar = words [35];
						if (realCar != strRealCar  && realCar != "")
							return 0;
					}

					if (tur.Length >= 2) {							
						string strText = "";
						double lat=0;
						double lon=0;
						double destlat_=0;
						double destlon_=0;
						long ftj_flag = 0;
						double priserExkMoms_ = 0;
						long paymentid = 0;
						long message_ = 0;
						long tur_ = 0;

						if (tur [0] == 'T' || tur [0] == 'D') {
							tur = tur.Substring (1);	// Remove first letter
						}
						// The id is field 1 without its leading T or D. A non-numeric remainder
						// makes long.Parse throw before anything is stored.
						lret = long.Parse (tur);

						long.TryParse (kast,out ftj_flag);
						long.TryParse(betalsatt,out paymentid);
						long.TryParse (message, out message_);
						long.TryParse (turnr, out tur_);

						try 
						{
							priserExkMoms_ = double.Parse (priserExkMoms, CultureInfo.InvariantCulture.NumberFormat);
						} catch {
							priserExkMoms_ = 0.0;
						}

						// Flag-3 rows keep field 13 as their text, with "#" turned into line
						// breaks, and no coordinates. All other rows get labelled
						// "Label:\r\n<b>value</b>\r\n" lines, the form that GetCurrentBookingText
						// splits into table cells.
						if (ftj_flag == 3) 
						{	// Planet line, fix message and pass output
							strText = turtext.Replace ("#", "\r\n");
						} 
						else 
						{
							kommentar = kommentar.Trim ();
							strText = string.Format ("Id:\r\n<b>{0}</b>\r\n", tur);
							strText += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_bestillningsnr2), bestnr);
							strText += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_ordertid), ordertid);
							strText += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_uppdaterad), uppdat);
							if (kommentar != "") {
								strText += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_kommentar), kommentar);
							}

							strText += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_kommentar2), kommentar2);
							strText += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_turtext), punktyp);
							strText += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_flera_pa_samma_turtext), turtext);


							strLat = strLat.Trim ();
							strLon = strLon.Trim ();
							strDestLat = strDestLat.Trim ();
							strDestLon = strDestLon.Trim ();

							if (strLat != "") {
								lat = double.Parse (strLat, CultureInfo.InvariantCulture.NumberFormat);
							}
							if (strLon != "") {
								lon = double.Parse (strLon, CultureInfo.InvariantCulture.NumberFormat);
							}
							if (strDestLat != "") {
								destlat_ = double.Parse (strDestLat, CultureInfo.InvariantCulture.NumberFormat);
							}
							if (strDestLon != "") {
								destlon_ = double.Parse (strDestLon, CultureInfo.InvariantCulture.NumberFormat);
							}
						}

						// The signature becomes the latest pass, which ParseMessage uses for
						// messages without their own node.
						_LatestPassId = signatur;
						Booking bokning = new Booking () { 
							Id = tur,
							PassId = signatur,
							Date = ordertid,
							Text = strText,
							Lat = lat,
							Lon = lon,
							Ftj_flag = ftj_flag,
							DestLat = destlat_,
							DestLon = destlon_,
							Price = priserExkMoms_,
							PaymentId = paymentid,
							Message = message_,
							Tur=tur_
						};
						// Insert updates an existing row with the same Id, so a repeated order
						// replaces its earlier copy. The accept lists still gain it only once.
						Insert (bokning);

						if (!AcceptIdAlreadyExists (lret)) {
							_listAcceptString.Add (strText);
							_listAcceptId.Add (lret);
						}

						// Reloads the list for this pass and the first ten characters of the order
						// time, and selects the new booking. An order time shorter than ten
						// characters makes Substring throw.
						CurrentBookings = RetrieveBookings (signatur, ordertid.Substring (0, 10),tur);

						ReloadHistoryList ();
					}
				}
			}
			return lret;
		}

		public static long ParseMessage(string str, ref bool bAccept)
		{
			string[] words  = System.Text.RegularExpressions.Regex.Split (str, ";;");
			int count = words.Length;

			// bAccept is only ever set to true here, so the caller must initialise it.
			long lret = 0;
			// V2;;T609;;1052;;text
			if (words [0] == "V2") {
				if (count > 3) {
					string tur = words [1];
					string trafik = words [2];
					// Takes the leading 19-character timestamp of the text field, as in the sample
					// on the split below.
					string dat = words [3].Substring (0, 19);
					string text = words [3];

					lret = long.Parse (tur.TrimStart ('T'));

					//Message FLAG
					int node = 0;
					string signature = "";
					bool ok = false;

					string[] wordsMessage = System.Text.RegularExpressions.Regex.Split (text, "__");		// 2013-12-16 20:03:46__629 PLA__Correction!__text
					int countMessage = wordsMessage.Length;
					// The node comes from the second "__" part. "Start"/"Slut" use the latest
					// pass, and "<number> <word>" uses that number. For traffic codes 9997/9998
					// the latest pass is also the fallback.
					if (countMessage > 1) {
						if (wordsMessage [1].Length >= 4) {
							string msg = wordsMessage [1];
							msg = msg.Trim ();
							if (msg == "Start" || msg == "Slut") {
								signature = _LatestPassId;
								signature = signature.Trim ();
								ok = int.TryParse (signature, out node);
							} else {
								string[] wordsNode = System.Text.RegularExpressions.Regex.Split (msg, " ");
								if (wordsNode.Length == 2) {
									signature = wordsNode [0];
									signature = signature.Trim ();
									ok = int.TryParse (signature, out node);
								} 

								if(!ok)
								{
									if(trafik == "9997" || trafik=="9998")
									{	
										signature = _LatestPassId;
										signature = signature.Trim ();
										ok = int.TryParse (signature, out node);
									}
								}
							}
						}
					}

					if (node > 0 && ok != false) {
						string strNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
						dat = strNow;
						// For these codes, if the last listed booking is less than two hours old,
						// the message is dated one minute after it, so it sorts directly behind
						// that booking. Otherwise it keeps the current time.
						if (trafik == "9997" || trafik=="9998") {
							// Correction to last booking?
							int lastIndex= CurrentBookings != null ? CurrentBookings.Count()-1 : -1;
							if (lastIndex >= 0) {
								CultureInfo provider = new CultureInfo("sv-SE");
								DateTime dtTicket = DateTime.Parse(CurrentBookings[lastIndex].Date, provider, DateTimeStyles.AssumeLocal);
								TimeSpan span = DateTime.Now-dtTicket;
								if (span.TotalHours < 2) {
									TimeSpan offset = new TimeSpan (0, 1, 0);
									dtTicket = dtTicket + offset;
									dat = dtTicket.ToString ("yyyy-MM-dd HH:mm");
								}
							}
						}

						bAccept = true;
						text = text.Replace ("__", "\r\n");
						// Messages are stored as flag-999 rows keeping the 'T' in their Id.
						// GetIndex and DeleteBooking therefore never match them by number.
						Booking message = new Booking () {
							Id = tur,
							PassId = signature,
							Date = dat,
							Text = text,
							Lat = 0,
							Lon = 0,
							Ftj_flag = 999
						};
						Insert (message);

						if (!AcceptIdAlreadyExists (lret)) {
							_listAcceptString.Add (text);
							// Message ids are not added to the accept id list
						}

						// RetrieveBookings moves the cursor, so the earlier index is restored
						// afterwards, unless it was negative.
						int i = BookingIndex;
						CurrentBookings = RetrieveBookings (signature, dat.Substring (0, 10), tur);
						ReloadHistoryList ();

						if(i >= 0)
						{
							BookingIndex = i;
						}
					} 
					else 
					{
						// Without a usable node nothing is stored. The text is held as the pending
						// message shown in place of the current booking.
						text = text.Replace ("__", "\r\n");
						_strMessageText = text;
					}
				}
			}

			return lret;
		}

		public static void Insert(Booking booking)
		{
			// Upserts by the Id text: an existing Id is updated in every column, and otherwise a
			// row is inserted. Strings go in as parameters, while numbers are written as literals
			// with any decimal comma turned into a dot. Execution errors are logged, not thrown.
			sqliteConnection.Open ();

			bool bExist=false;
			using (var command = sqliteConnection.CreateCommand()) {
				StringBuilder sb = new StringBuilder();
				sb.Append("SELECT Id FROM [Bookings] WHERE Id=");
				sb.Append("@id;");
				command.CommandText = sb.ToString();
				command.Parameters.AddWithValue("@id", booking.Id ?? "");
				SqliteDataReader sqliteReader = command.ExecuteReader();
				if (sqliteReader.HasRows) {
					bExist = true;
				}
				command.Dispose();
				sqliteReader.Close();
			}

			if (!bExist) 
			{
				using (var command = sqliteConnection.CreateCommand()) {
					string strLat = booking.Lat.ToString();
					strLat = strLat.Replace(",", ".");
					string strLon = booking.Lon.ToString();
					strLon = strLon.Replace(",", ".");
					string strDestLat = booking.DestLat.ToString();
					strDestLat = strDestLat.Replace(",", ".");
					string strDestLon = booking.DestLon.ToString();
					strDestLon = strDestLon.Replace(",", ".");
					string strPrice = booking.Price.ToString();
					strPrice = strPrice.Replace(",", ".");

					StringBuilder sb = new StringBuilder();
					sb.Append("INSERT INTO [Bookings] (");
					sb.Append("[Id], [PassId], [Date], [Text], [Lat], [Lon], [Ftj_flag],[StartDate],[EndDate],[Price],[PaymentId], [DestLat], [DestLon], [Message], [Tur]) ");
					sb.Append("VALUES (");
					sb.Append("@id,");
					sb.Append("@passId,");
					sb.Append("@date,");
					sb.Append("@text,");
					sb.Append(strLat + ",");
					sb.Append(strLon + ",");
					sb.Append(booking.Ftj_flag + ",");
					sb.Append("@startDate,");
					sb.Append("@endDate,");
					sb.Append(strPrice + ",");
					sb.Append(booking.PaymentId + ",");
					sb.Append(strDestLat + ",");
					sb.Append(strDestLon + ",");
					sb.Append(booking.Message + ",");
					sb.Append(booking.Tur + ");");
					command.CommandText = sb.ToString();
					command.Parameters.AddWithValue("@id", booking.Id ?? "");
					command.Parameters.AddWithValue("@passId", booking.PassId ?? "");
					command.Parameters.AddWithValue("@date", booking.Date ?? "");
					command.Parameters.AddWithValue("@text", booking.Text ?? "");
					command.Parameters.AddWithValue("@startDate", booking.StartDate ?? "");
					command.Parameters.AddWithValue("@endDate", booking.EndDate ?? "");
					try 
					{
						command.ExecuteNonQuery();
					} 
					catch (SqliteException e) 
					{
						Android.Util.Log.Error ("driverApp", e.Message);
					}

					command.Dispose();
				}
			} 
			else
			{	// update

				SqliteCommand command = sqliteConnection.CreateCommand();
				try {
					string strLat = booking.Lat.ToString();
					strLat = strLat.Replace(",", ".");
					string strLon = booking.Lon.ToString();
					strLon = strLon.Replace(",", ".");
					string strDestLat = booking.DestLat.ToString();
					strDestLat = strDestLat.Replace(",", ".");
					string strDestLon = booking.DestLon.ToString();
					strDestLon = strDestLon.Replace(",", ".");
					string strPrice = booking.Price.ToString();
					strPrice = strPrice.Replace(",", ".");

					StringBuilder sb = new StringBuilder();
					sb.Append("UPDATE [Bookings] SET ");
					sb.Append("[PassId]=@passId,");
					sb.Append("[Date]=@date,");
					sb.Append("[Text]=@text,");
					sb.Append("[Lat]=" + strLat + ",");
					sb.Append("[Lon]=" + strLon + ",");
					sb.Append("[Ftj_flag]=" + booking.Ftj_flag + ",");
					sb.Append("[StartDate]=@startDate,");
					sb.Append("[EndDate]=@endDate,");
					sb.Append("[Price]=" + strPrice + ",");
					sb.Append("[PaymentId]=" + booking.PaymentId + ",");
					sb.Append("[DestLat]=" + strDestLat + ",");
					sb.Append("[DestLon]=" + strDestLon + ",");
					sb.Append("[Message]=" + booking.Message + ",");
					sb.Append("[Tur]=" + booking.Tur + " ");
					sb.Append("WHERE [Id]=@id;");
					command.CommandText = sb.ToString();
					command.Parameters.AddWithValue("@id", booking.Id ?? "");
					command.Parameters.AddWithValue("@passId", booking.PassId ?? "");
					command.Parameters.AddWithValue("@date", booking.Date ?? "");
					command.Parameters.AddWithValue("@text", booking.Text ?? "");
					command.Parameters.AddWithValue("@startDate", booking.StartDate ?? "");
					command.Parameters.AddWithValue("@endDate", booking.EndDate ?? "");
					try 
					{
						command.ExecuteNonQuery();
					} 
					catch (SqliteException e) 
					{
						Android.Util.Log.Error ("driverApp", e.Message);
					}
					command.Dispose();
				}
				finally
				{
					if (command != null)
						command.Dispose();
				}
			}

			sqliteConnection.Close();
		}

		// -1 if error, else new booking id
		public static long CreateStreetPickup(string strcarNo, string strCustNo,
			double  dPrice, 
			double dLat, double dLon,
			string  strPickup,
			string strNow,
			string strReference)		
		{			
			// A non-numeric car number becomes 0, so the id then consists of the counter digits
			// only.
			long lcarnr = 0;
		    long.TryParse(strcarNo, out lcarnr);

			// The booking gets pass "0", which ReloadHistoryList never picks as the latest pass.
			// It also gets a StartDate, so it renders as started. Returns the id from GetNextId,
			// which is 0 if those digits fail to parse.
			long id = GetNextId (lcarnr);
			Booking booking = new Booking ();
			booking.Id = id.ToString();
			booking.PassId = "0";
			booking.Date = strNow;
			booking.Text = string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_bestillningsnr2), _activity.Resources.GetText(Resource.String.str_gatupphamtning));
			booking.Text += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_kundnr2), strCustNo);
			booking.Text += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_ordertid), strNow);
			booking.Text += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_uppdaterad), strPickup);
			booking.Text += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_kommentar2), "");
			booking.Text += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_turtext), "");
			booking.Text += string.Format ("{0}:\r\n<b>{1}</b>\r\n", _activity.Resources.GetText(Resource.String.str_flera_pa_samma_turtext), "");

			booking.Lat = dLat;
			booking.Lon = dLon;
			booking.Ftj_flag = 0;
			booking.StartDate = strNow;
			booking.Price = dPrice;
			Insert (booking);

			// Reloads the pass-"0" list for the day of strNow and selects the new booking. strNow
			// needs at least ten characters.
			CurrentBookings = RetrieveBookings (booking.PassId, strNow.Substring (0, 10),id.ToString());
			ReloadHistoryList ();

			return id;
		}

		// return: 0 if error, else booking_id
		public static long SetRealBookingNumber(long booking_id, long tmp_booking_id)
		{
			// Replaces a temporary id with the real one in the database and in memory. Returns
			// booking_id only when the temporary id was found in the current list, otherwise 0.
			long lret = 0;

			try {
				sqliteConnection.Open ();

				using (var command = sqliteConnection.CreateCommand()) {

					StringBuilder sb = new StringBuilder ();
					sb.Append("UPDATE [Bookings] SET ");
					sb.Append ("id=" + booking_id + " ");
					sb.Append ("WHERE id=" + tmp_booking_id + ";");

					command.CommandText = sb.ToString ();
					command.ExecuteNonQuery ();

					int idx = GetIndex (tmp_booking_id);
					if (idx >= 0) {
						CurrentBookings [idx].Id = string.Format("{0}",booking_id);
						lret = booking_id;
					}
				}

				sqliteConnection.Close ();
			} 
			catch (SqliteException e) 
			{
				sqliteConnection.Close ();
				Android.Util.Log.Error ("driverApp", e.Message);
			}

			ReloadHistoryList ();
			// Points the cursor at the renamed booking. If it is absent, -1 is set here and later
			// raised to 0 by CheckCurrentIndex.
			BookingIndex = GetIndex (booking_id);

			return lret;
		}

		public static List<Booking> RetrieveBookings(string passId, string date, string bookId="")
		{
			// The cursor starts at 0 and moves to the row whose Id text equals bookId, if any. On
			// a SqliteException the list returned is empty or partial.
			BookingIndex = 0;

			List<Booking> bookingList = new List<Booking> ();

			try
			{
				sqliteConnection.Open();

				int iIndex = 0;
				using (var command = sqliteConnection.CreateCommand()) {
					command.CommandText = "SELECT [Id], [PassId], [Date], [Text], [Lat], [Lon], [Ftj_Flag],[StartDate],[EndDate],[Price],[PaymentId],[DestLat], [DestLon], [Message], [Tur] " +
										  "FROM [Bookings] WHERE PassId == @passId  AND [Date] like @date " +
										  "ORDER BY [Date],[Id]";
					command.Parameters.AddWithValue("@passId", passId ?? "");
					// The date acts as a prefix. A ten-character day matches every time on that
					// day, and the rows come back ordered by Date text, then Id text.
					command.Parameters.AddWithValue("@date", date + "%");
					SqliteDataReader sqliteReader = command.ExecuteReader();
					while (sqliteReader.Read())
					{
						long ltmpFtj = 0;				
						double dtmpPrice = 0.0;
						long ltmpPaymentId = 0;
						double dtmpDestLat = 0.0;
						double dtmpDestLon = 0.0;
						long ltmpMessage = 0;
						long ltmpTur = 0;
						long.TryParse(sqliteReader["Ftj_Flag"].ToString(),out ltmpFtj);
						double.TryParse(sqliteReader["Price"].ToString(),out dtmpPrice);
						long.TryParse(sqliteReader["PaymentId"].ToString(),out ltmpPaymentId);
						double.TryParse(sqliteReader["DestLat"].ToString(),out dtmpDestLat);
						double.TryParse(sqliteReader["DestLon"].ToString(),out dtmpDestLon);
						long.TryParse(sqliteReader["Message"].ToString(),out ltmpMessage);
						long.TryParse(sqliteReader["Tur"].ToString(),out ltmpTur);

						Booking booking = new Booking () 
						{
							Id = sqliteReader["Id"].ToString(),
							PassId = sqliteReader["PassId"].ToString(),
							Date = sqliteReader["Date"].ToString(),
							Text = sqliteReader["Text"].ToString(),
							Lat = double.Parse(sqliteReader["Lat"].ToString()),
							Lon = double.Parse(sqliteReader["Lon"].ToString()),
							Ftj_flag = ltmpFtj,
							StartDate = sqliteReader["StartDate"].ToString(),
							EndDate   = sqliteReader["EndDate"].ToString(),
							Price = dtmpPrice,
							PaymentId = ltmpPaymentId,
							DestLat = dtmpDestLat,
							DestLon = dtmpDestLon,
							Message = ltmpMessage,
							Tur = ltmpTur
						};


						if ((sqliteReader["Id"].ToString() == bookId)) {
							BookingIndex = iIndex;
						}
						bookingList.Add (booking);
						iIndex += 1;
					}
					sqliteReader.Close();
					command.Dispose();
				}

				sqliteConnection.Close();
			}
			catch (SqliteException e) 
			{
				sqliteConnection.Close();
				Android.Util.Log.Error ("driverApp", e.Message);
			}

			return bookingList;
		}

		public static bool ReloadHistoryList()
		{
			bool bRet = false;
			itemsList.Clear ();
			sqliteConnection.Open();

			using (var command = sqliteConnection.CreateCommand()) {
				// substr(Date,0,11) yields the first ten characters, because SQLite counts from 1
				// and a start of 0 takes one character less. Rows are grouped per day and pass,
				// newest day first, skipping empty pass ids.
				command.CommandText = "SELECT substr(Date,0,11) AS Date, PassId, COUNT(PassId) AS c FROM [Bookings] WHERE [PassId] <> '' GROUP BY substr(Date,0,11),PassId ORDER BY Date DESC,PassId DESC;";
				SqliteDataReader sqliteReader = command.ExecuteReader();
				int tot = 0;
				while (sqliteReader.Read())
				{
					string item = sqliteReader["Date"].ToString() + " Pass: " + sqliteReader["PassId"].ToString() + 
						" Antal Noder: " + sqliteReader["c"].ToString ();
					itemsList.Add (item);
					// The first row sets _currDate. The latest pass is filled only while empty,
					// and never with "0".
					if (tot == 0) {
						_currDate = sqliteReader ["Date"].ToString ();
					}
					if (_LatestPassId == "" && sqliteReader ["PassId"].ToString () != "0")
					{
						_LatestPassId = sqliteReader ["PassId"].ToString ();
						_currPass = sqliteReader ["PassId"].ToString ();
					}
					++tot;
					bRet = true;
				}


				sqliteReader.Close();
				command.Dispose();
			}

			sqliteConnection.Close();
			return bRet;
		}

		public static string[] RetrieveHistoryList()
		{
			// Reads the database only when the cached list is empty. Otherwise it returns the list
			// from the last reload.
			if (itemsList.Count() <= 0) {
				ReloadHistoryList ();
			}
			return itemsList.ToArray();	// tight list (not fixed length array)
		}

		public static long GetNextId(long lCarNo)
		{
			// Create booking id for street pickup bookings
			long lretid = 0;
			long lprefId = 0;

			// Uses the stored activity's shared preferences, so Init must have received an
			// activity before this runs.
			Android.Content.ISharedPreferences prefs = _activity.GetSharedPreferences ("DriverApp.preferences.id", Android.Content.FileCreationMode.Private);

			if (prefs.Contains ("LastBookingId")) {
				lprefId = prefs.GetLong ("LastBookingId", 0);
			}


			// The counter is incremented and saved on every call. The id is the car number
			// followed by the counter padded to five digits. For example, car 12 with last counter
			// 41 gives "1200042". Beyond 99999 the counter simply gets more digits, and a value
			// too large for long leaves the result at 0.
			lprefId += 1;
			string strNextMyBookingId = string.Format ("{0}{1:00000}", lCarNo, lprefId);
			long.TryParse (strNextMyBookingId, out lretid);

			Android.Content.ISharedPreferencesEditor editor = prefs.Edit ();
			editor.PutLong ("LastBookingId", lprefId);
			editor.Commit ();

			return lretid;
		}

	}
}
