/*
 * Plain settable properties with no logic: dates are kept as strings, positions and Price as
 * doubles, and Ftj_flag, PaymentId, Message and Tur as longs.
 */
using System;

namespace driverApp
{
	// One row of the [Bookings] table (see BookingRepository)
	public class Booking
	{
		public string Id { get; set; }
		public string PassId { get; set; }
		public string Date { get; set; }
		public string Text { get; set; }
		public double Lat { get; set; }
		public double Lon { get; set; }
		public long Ftj_flag { get; set; }
		public string StartDate { get; set; }
		public string EndDate { get; set; }
		public double Price { get; set; }
		public long PaymentId { get; set; }
		public double DestLat { get; set; }
		public double DestLon { get; set; }
		public long Message { get; set; }
		public long Tur { get; set; }
	}
}
