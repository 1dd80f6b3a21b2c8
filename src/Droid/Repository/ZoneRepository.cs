using Android.Content;
using Android.Database;
using Android.Database.Sqlite;


namespace driverApp
{
    public class Zone
    {
        public string zone { get; set; }
        public string name { get; set; }
        public string data { get; set; }

        public Zone()
        {
            zone = "";
            name = "";
            data = "";
        }
    }
}
