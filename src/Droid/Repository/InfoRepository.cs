using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Android.Views;

namespace driverApp
{
    public class InfoRepository
    {
        public InfoRepository()
        {
        }
    }

    public class Info
    {
        public string strZone;
        public int nBookings;
        public int nCars;
        public string strCarInfo;

        public Info()
        {
            strZone = "";
            nBookings = 0;
            nCars = 0;
            strCarInfo = "";
        }
    }

    public class InfoAdapter : BaseAdapter<Info>
    {
        /// <summary>
        /// Static, so every InfoAdapter shares one list, and each new adapter replaces it for all
        /// existing ones.
        /// </summary>
        static List<Info> datas;
        Activity context;
        Zones _z;

        public InfoAdapter(Activity activity, Zones z)
        {
            datas = new List<Info>();
            context = activity;
            _z = z;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Info this[int index]
        {
            get { return datas[index]; }
        }

        public override int Count
        {
            get { return datas.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.info_item, null);
            }

            Info _currInfo = datas[position];

            TextView txt_zone = (TextView)view.FindViewById(Resource.Id.inf_zone);
            txt_zone.Text = _currInfo.strZone;

            TextView txt_bookings = (TextView)view.FindViewById(Resource.Id.inf_bookings);
            txt_bookings.Text = (_currInfo.nBookings).ToString();

            TextView txt_cars = (TextView)view.FindViewById(Resource.Id.inf_cars);
            txt_cars.Text = _currInfo.strCarInfo;

            Color c = Color.DarkSeaGreen;
            // Fewer bookings than cars is green, more is orange-red, equal is blue.
            if (_currInfo.nBookings < _currInfo.nCars) c = Color.DarkSeaGreen;
            if (_currInfo.nBookings > _currInfo.nCars) c = Color.OrangeRed;
            if (_currInfo.nBookings == _currInfo.nCars) c = Color.Blue;

            txt_zone.SetBackgroundColor(c);
            txt_bookings.SetBackgroundColor(c);
            txt_cars.SetBackgroundColor(c);

            view.SetBackgroundColor(c);
            return view;
        }

        public int Parse(string str)
        {
            int ret = 0;

            // Each call replaces the rows; input without ";;" leaves the list empty.
            datas.Clear();

            String[] resultString = System.Text.RegularExpressions.Regex.Split(str, ";;");
            int len = resultString.Count<string>();
            if (len >= 2)
            {
                // Segment 0 is always skipped. Each later segment is zone:bookings:carInfo, e.g.
                // "12:3:2 cars" gives "[12] " plus the zone name, 3 bookings and 2 cars.
                for (int i = 1; i < len; i++)
            {
                if (resultString[i] == "")
                    {
                        continue;
                    }

                    string s = resultString[i];
                    String[] fields = System.Text.RegularExpressions.Regex.Split(s, ":");
                    // Segments with fewer than three fields are dropped.
                    if (fields.Count<string>() > 2)
                {
                        Info info = new Info();

                        int nZone = 0;
                        // A zone that fails to parse is looked up as 0, but the prefix still shows
                        // the raw text.
                        Int32.TryParse(fields[0].Trim(), out nZone);
                        string prefix = "[" + fields[0].Trim() + "] ";
                        string strZoneName = _z.GetZoneName(nZone);
                        info.strZone = prefix + strZoneName;

                        Int32.TryParse(fields[1], out info.nBookings);
                        info.strCarInfo = fields[2];
                        
                        if (info.strCarInfo.Length > 0)
                        {
                            // Only the first character is read, so "12 cars" gives 1 and a
                            // non-digit gives 0.
                            Int32.TryParse(fields[2].Substring(0,1), out info.nCars);
                        }

                        datas.Add(info);
                }
                }
            }
            // Runs even when nothing was added, so the view refreshes to empty.
            NotifyDataSetChanged();

            return ret;
        }

    }

}
