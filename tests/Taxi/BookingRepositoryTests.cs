/*
 * Tests work on BookingRepository's static calls against the SQLite file the app opens in Dir/app.
 * Start launches the app with no server and then clears the accept lists, so no accepted orders
 * carry over between tests. Rows go in directly through Insert or through ParseOrder with order
 * lines built by Order. They are read back through RetrieveBookings, the history list and
 * CurrentBookings.
 */
using System;
using System.IO;
using System.Linq;
using driverApp;
using Mono.Data.Sqlite;
using Xunit;

namespace DriverApp.Tests.Taxi
{
	// The bookings database (test.db in the app's data folder) as the app started on the runner opens it.
	[Collection ("taxi start")]
	public class BookingRepositoryTests : TaxiSession
	{
		void Start ()
		{
			StartOffline ();
			BookingRepository.ClearAcceptLists ();
		}

		/// <summary>
		/// A minimal booking whose text is the id prefixed with t; its ftj flag is 0 unless given.
		/// </summary>
		static Booking Row (string id, string pass, string date, long ftj = 0)
		{
			return new Booking { Id = id, PassId = pass, Date = date, Text = "t" + id, Ftj_flag = ftj };
		}

		[Fact]
		public void UpgradesAnOldTableWithoutMessageAndTur ()
		{
			// The data folder is created before the app starts, so the app finds this old table
			// when it opens the file.
			string file = Path.Combine (Directory.CreateDirectory (Path.Combine (Dir, "app")).FullName, "test.db");
			SqliteConnection.CreateFile (file);
			using (var db = new SqliteConnection ("Data Source=" + file))
			{
				db.Open ();
				var command = db.CreateCommand ();
				// This old table has no Message and no Tur column.
				command.CommandText = "CREATE TABLE [Bookings] (Id ntext, PassId ntext, Date ntext, Text ntext, Lat NUMERIC, Lon NUMERIC, Ftj_Flag INTEGER, " +
					"StartDate ntext, EndDate ntext, Price NUMERIC, PaymentId INTEGER, DestLat NUMERIC, DestLon NUMERIC);" +
					"INSERT INTO [Bookings] VALUES ('5', '7', '2026-12-09 08:00', 'old', 59.5, 18.25, 0, '', '', 120, 1, 0, 0);";
				command.ExecuteNonQuery ();
			}
			Start ();

			var old = BookingRepository.RetrieveBookings ("7", "2026-12-09").Single ();
			// After the upgrade the old row reads Message and Tur as 0, and its price of 120 comes
			// back as a double.
			Assert.Equal (new object[] { "old", 59.5, 120.0, 0L, 0L }, new object[] { old.Text, old.Lat, old.Price, old.Message, old.Tur });
			BookingRepository.Insert (new Booking { Id = "6", PassId = "7", Date = "2026-12-09 09:00", Text = "new", Message = 2, Tur = 4 });
			var added = BookingRepository.RetrieveBookings ("7", "2026-12-09").Last ();
			Assert.Equal (new object[] { "new", 2L, 4L }, new object[] { added.Text, added.Message, added.Tur });
		}

		[Fact]
		public void StoresAnOrderOncePerId ()
		{
			Start ();
			Assert.True (File.Exists (Path.Combine (Dir, "app", "test.db")));

			// The order line's id field is T9001, and ParseOrder returns it as the number 9001.
			Assert.Equal (9001, BookingRepository.ParseOrder (Order ("9001", pass: "7"), "101"));
			// An insert with an existing Id replaces that row, so a single booking with the new
			// text remains.
			BookingRepository.Insert (new Booking { Id = "9001", PassId = "7", Date = "2026-12-10 10:00", Text = "changed", StartDate = "2026-12-10 10:35", EndDate = "" });
			var booking = BookingRepository.RetrieveBookings ("7", "2026-12-10").Single ();
			Assert.Equal (new object[] { "changed", "2026-12-10 10:35" }, new object[] { booking.Text, booking.StartDate });
		}

		[Fact]
		public void GroupsHistoryByDateAndPassNewestFirst ()
		{
			Start ();
			// Pass 7 has three rows on 2026-12-10, pass 8 has one, pass 7 has one on 2026-12-09,
			// and row 40 has an empty pass.
			foreach (var b in new[] { Row ("12", "7", "2026-12-10 11:00"), Row ("11", "7", "2026-12-10 11:00"), Row ("10", "7", "2026-12-10 08:00"),
				Row ("20", "8", "2026-12-10 09:00"), Row ("30", "7", "2026-12-09 23:00"), Row ("40", "", "2026-12-10 12:00") })
				BookingRepository.Insert (b);

			BookingRepository.ReloadHistoryList ();
			// Row 40, with its empty pass, has no history line, and 2026-12-10 comes before
			// 2026-12-09.
			Assert.Equal (new[] { "2026-12-10 Pass: 8 Antal Noder: 1", "2026-12-10 Pass: 7 Antal Noder: 3", "2026-12-09 Pass: 7 Antal Noder: 1" },
				BookingRepository.RetrieveHistoryList ());

			// The bookings come back as 10, 11 and 12, and the selected id 11 sits at index 1.
			var pass = BookingRepository.RetrieveBookings ("7", "2026-12-10", "11");
			Assert.Equal (new[] { "10", "11", "12" }, pass.Select (b => b.Id));
			Assert.Equal (1, BookingRepository.BookingIndex);
		}

		[Fact]
		public void DeclineDeletesTheOrdersButKeepsPlanetLines ()
		{
			Start ();
			BookingRepository.ParseOrder (Order ("9001", pass: "7"), "101");
			// An ftj flag of 3 makes 9002 a Planet line.
			BookingRepository.ParseOrder (Order ("9002", pass: "7", ftj: 3), "101");

			// Only 9001 is deleted; the Planet line stays.
			BookingRepository.DeleteAcceptBookings ();
			Assert.Equal (new[] { "9002" }, BookingRepository.RetrieveBookings ("7", "2026-12-10").Select (b => b.Id));
			// Deleting the last booking returns true and leaves no current bookings and no
			// history.
			Assert.True (BookingRepository.DeleteBooking (9002));
			Assert.Empty (BookingRepository.CurrentBookings);
			Assert.Empty (BookingRepository.RetrieveHistoryList ());
		}

		[Fact]
		public void EachStartKeepsOnlyTheNewestHundredBookings ()
		{
			Start ();
			// This writes 101 bookings, one per day starting 2026-08-01.
			for (int i = 0; i <= 100; i++)
				BookingRepository.Insert (Row ((1000 + i).ToString (), "7", new DateTime (2026, 8, 1).AddDays (i).ToString ("yyyy-MM-dd HH:mm")));

			// A second Init, like a new start, drops the oldest day, so 2026-08-02 is the last of
			// the 100 that remain.
			BookingRepository.Init ();
			var days = BookingRepository.RetrieveHistoryList ();
			Assert.Equal (100, days.Length);
			Assert.Equal ("2026-08-02 Pass: 7 Antal Noder: 1", days.Last ());
		}
	}
}
