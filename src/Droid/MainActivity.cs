/*
 * Runs the whole driver terminal as one activity. It shows a tabbed pager of login, booking,
 * history and info pages, and drives a one-second timer loop, a server link (TTDSSocket), a serial
 * taximeter link (CommTax) and Bluetooth printing. CommandTimer is the heartbeat: each tick it
 * advances the login state held in state and old_state, sends a status packet when due, polls the
 * taximeter and drains the socket through ParseCommand. ParseCommand updates BookingRepository and
 * hands UI work to RunOnUiThread. Buttons and dialogs change BookingRepository and _cd, send
 * through _sock, and often pull _dateNextLogin to now so the next tick reports status at once. _cd
 * holds the persisted settings and the current car status id; SavePreferences copies the login
 * fields into it before saving.
 */
using System;
using System.Timers;
using System.Threading;
using System.Globalization;
using System.Net;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Runtime;
using Android.Graphics;
using Android.Webkit;
using Android.Views;
using Android.Views.InputMethods;

using Android.Bluetooth;
using Android.Locations;
using Android.Media;
using Android.Net;
using Android.Preferences;

using Android.Support.V4.App;
using Android.Support.V4.View;

namespace driverApp
{
	/// <summary>
	/// Orientation and screen-size changes are handled by OnConfigurationChanged instead of
	/// recreating the activity, so the socket, timer and fragments survive rotation. SingleInstance
	/// lets the ongoing notification's intent come back to this same instance.
	/// </summary>
	[Activity ( Label = "driverApp", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, LaunchMode = Android.Content.PM.LaunchMode.SingleInstance )]
	public class MainActivity : FragmentActivity, ILocationListener
	{
        /// <summary>
        /// Id passed to NotificationManager.Notify in AddNotification; CloseNotification cancels
        /// all notifications, not only this id.
        /// </summary>
        static readonly int ButtonClickNotificationId = 1000;

        /// <summary>
        /// UpdateStatusBar compares these three timestamps with now. _dateGPS is the last fix with
        /// a nonzero latitude, _dateSYS the last time the socket returned a command, and _dateTAX
        /// is copied from cTax every second tick.
        /// </summary>
        private DateTime _dateGPS = DateTime.Now;
        private DateTime _dateSYS = DateTime.Now;
        private DateTime _dateTAX = DateTime.Now;
        /// <summary>
        /// Refreshed by OnUserInteraction; CommandTimer logs the driver out after 15 hours without
        /// a touch.
        /// </summary>
        private DateTime _lastActionDateTime = DateTime.Now;
        /// <summary>
        /// When now passes this, CommandTimer sends a login/status packet and moves it one hour
        /// ahead. Code that sets it to now forces a send on the next tick, and a +4 s value delays
        /// the send a few seconds. It starts one hour ahead, so before login nothing is sent until
        /// a handler pulls it in.
        /// </summary>
        private DateTime _dateNextLogin = DateTime.Now + new TimeSpan (1, 0, 0);
        /// <summary>
        /// Deadline for the accept dialog, set once when the dialog is created;
        /// ControlAcceptTimeout counts down to it.
        /// </summary>
        private DateTime _dateAccept = DateTime.Now;

        /// <summary>
        /// Stored as an int in state. Code tests "state &gt;= BREAK" to mean logged in.
        /// ParseCommand sets AVAIALABLE (no schedule) or BUSY from a D1 reply; the next tick turns
        /// BUSY into BREAK (logged in) and AVAIALABLE back into UNKNOWN with a not-logged-in toast.
        /// NOT_IN_USE is set when orders, deletions or messages arrive.
        /// </summary>
        enum State
        {
            NOT_INITIALZED = -1,
			UNKNOWN = 0,
			AVAIALABLE = 1,
			BUSY = 2,
			BREAK = 3,
			NOT_IN_USE = 4,
			SOFT_BUSY = 5,
			BLOCKED = 6,
			ALARM = 90,
			ALARM_TEST = 91,
		}
        /// <summary>
        /// Measured in OnCreate; _bLandscape is updated on rotation and passed to
        /// GetCurrentBookingText so the booking text can be laid out for the orientation.
        /// </summary>
        private bool _bTablet = true;
        private bool _bLandscape = true;

        /// <summary>
        /// Package version name, sent in Login and SendInit, shown in the window title and compared
        /// with the store version.
        /// </summary>
        private string _strVersion = "x.xx";
        /// <summary>
        /// Filled from the D1 login reply; UpdateStatusBar shows "name [system]" while it is
        /// non-empty.
        /// </summary>
        private string _strDriverName = "";
        private string _strSystem = "";
        private string _strSystemName = "";
        /// <summary>
        /// The system name and organisation number end up in the receipt footer built by
        /// PrintReceipt.
        /// </summary>
        private string _strSystemOrgNo = "";
        /// <summary>
        /// Default customer fields come from the T0 and CA server commands. They prefill street
        /// pickups and are re-requested every 60 ticks while still empty.
        /// </summary>
        private string _strDefault_customer_no = "";
        private string _strDefault_customer_name = "";
        private string _strDefault_customer_car_type_id = "";

        /// <summary>
        /// Seconds the accept dialog waits before auto-rejecting. T0 field 4 overwrites it;
        /// int.TryParse leaves 0 on a non-numeric field, and a 0 deadline expires on the first
        /// timer check.
        /// </summary>
        private int _lAcceptTime = 30;

        /// <summary>
        /// _sock is the server link opened in OnCreate or login. cTax is the taximeter link, used
        /// only when IsDigitaxF1 is true.
        /// </summary>
        private TTDSSocket _sock = new TTDSSocket();
		private CommTax cTax = new CommTax();
		/// <summary>
		/// The adaptor holds the page factories in a fixed order (0 login, 1 booking, 2 history, 3
		/// info). Tab indices and GetItem(n) calls throughout rely on that order. _vp reports the
		/// selected tab.
		/// </summary>
		private Android.Support.V4.View.ViewPager _pager;
		private GenericFragmentPagerAdaptor _adaptor;
		private ViewPageListenerForActionBar _vp;
		private bool _bHideInfo = false;
		private bool _bInfoTabAdded = false;

		private CarData _cd;
		/// <summary>
		/// Ticks left until the start/end button is re-enabled after a next-node request; set to 3,
		/// so the button comes back after about three seconds.
		/// </summary>
		private int counter_hide_next_node = 0;
		/// <summary>
		/// Passed to MyWebViewClient on each reload to say whether the user moved forward (_bTop)
		/// or back (_bBottom); a direct jump from history clears both.
		/// </summary>
		private bool _bTop = false;
		private bool _bBottom = false;

		private Zones _zones = new Zones();
		private Tariffs _tariffs = new Tariffs();
		/// <summary>
		/// Milliseconds of the last back press; OnBackPressed quits only on a second press within
		/// 2000 ms.
		/// </summary>
		private long _backPressedTime = 0;
		BluetoothAdapter bluetoothAdapter;
		ListView historyListView;
        ListView historyListViewBookings;
		private InfoAdapter _infoadapter;
		ListView infoListView;
		LocationManager _locationManager;
		string _locationProvider;
		/// <summary>
		/// Target for Navigate. 0 means no target; get_navigate resets it before new coordinates
		/// come from the booking or a PX reply.
		/// </summary>
		double _navLat = 0.0;
		double _navLon = 0.0;

		private System.Timers.Timer _timer = new System.Timers.Timer();
		private Booking _book = new Booking();
		/// <summary>
		/// Tick counter for the modulo schedule in CommandTimer: taximeter poll every 2 ticks,
		/// status every 15, init retry every 60.
		/// </summary>
		private int m_TimerCounter = 0;
		/// <summary>
		/// Raw command block last handled by ParseCommand for orders, deletions, messages,
		/// coordinates and info.
		/// </summary>
		private string _strLastCommand = "";

		/// <summary>
		/// old_state and old_car_state keep the previous tick's values so CommandTimer redraws the
		/// status bar only on a change.
		/// </summary>
		private int state = (int)State.UNKNOWN;
		private int old_state = (int)State.UNKNOWN;
		private long old_car_state = -1;

        /// <summary>
        /// Service UUID used to open the RFCOMM socket in both DoPrint and DoScan.
        /// </summary>
        private const string BTPA_UUID = "00001101-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// _player is the alert sound, played on login, order events and repeatedly while _DoBeep
        /// is set. _player_click gives feedback when paging or when a dialog is rejected.
        /// </summary>
        MediaPlayer _player;
		MediaPlayer _player_click;

		/// <summary>
		/// Set while an accept or delete dialog waits for the driver; CommandTimer then replays the
		/// alert every sixth tick, and each dialog handler clears it.
		/// </summary>
		bool _DoBeep = false;
		int nBeepTicker = 0;

		/// <summary>
		/// Number shown on the ongoing notification; it grows with each AddNotification call.
		/// </summary>
		int _count = 0;
		NotificationManager _notificationManager;

		/// <summary>
		/// The single accept dialog. Null means none is open; accept_order reuses an open one and
		/// only refreshes its text and ids.
		/// </summary>
		AlertDialog _dialog_accept = null;

        /// <summary>
        /// Request codes matched in OnActivityResult; the payment app uses the literal 9999.
        /// </summary>
        private const int REQUEST_CONNECT_DEVICE = 1;
        private const int REQUEST_ENABLE_BT = 2;
        private const int REQUEST_CONNECT_SERIAL_DEVICE = 3;
        /// <summary>
        /// Digital-style font loaded from assets for the status clock.
        /// </summary>
        Typeface _tf;

        /// <summary>
        /// Used synchronously by login, so the config download blocks the UI thread.
        /// </summary>
        WebClient webClient = new WebClient();

		/// <summary>
		/// The steps depend on order. Culture, repository and CarData are set up before any server
		/// URL is built. The content view is set before FindViewById. Fragments are added in tab
		/// order. Location, taximeter and socket come next, and the timer starts last so the first
		/// tick finds every field initialised.
		/// </summary>
		protected override void OnCreate ( Bundle bundle )
		{
			var locale = Resources.Configuration.Locale;


			_tf = Typeface.CreateFromAsset (Android.App.Application.Context.Assets, "fonts/digital-7.ttf");

			_bLandscape = IsLandscape (this);
			_bTablet = IsTabletDevice (this);



			_strVersion = this.PackageManager.GetPackageInfo (this.PackageName, 0).VersionName;


			// Passing null instead of the bundle means no saved fragment state is restored; the
			// adaptor rebuilds every page.
			base.OnCreate ( null );

			// A cloned culture with "." as the decimal separator is installed on this thread, so
			// number formatting here writes dots.
			CultureInfo ci = (CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone ();
			ci.NumberFormat.NumberDecimalSeparator = ".";
			System.Threading.Thread.CurrentThread.CurrentCulture = ci;

			// CarData must load before the lines below read _strWebServer. For a server value S
			// the zone API base becomes S + "/webapi/" and the tariff API base S + "/restapi/".
			BookingRepository.Init ( this );
			_cd = new CarData ( this );
			_zones._strServer = _cd._strWebServer + "/webapi/";
			_tariffs._strServer = _cd._strWebServer + "/restapi/";
            // Starts an asynchronous version check; OnGooglePlayPageDownloaded handles the result
            // later.
            fetchGooglePlayVersion();

			bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
			// Without an adapter only a toast is shown; start-up goes on, and OnStart skips its
			// enable request.
			if (bluetoothAdapter == null) 
			{
                Toast.MakeText(this, "Bluetooth is not available", ToastLength.Long).Show();
			}


            // The theme is set before SetContentView so the inflated views use it.
            this.SetTheme(Android.Resource.Style.ThemeHolo);
			this.SetContentView ( Resource.Layout.MyFragment );

			// Initialise the Action Bar
			ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

			// Get the ViewPager, adapax it with the views and add the OnPageChangeListener
			_pager = FindViewById<Android.Support.V4.View.ViewPager> ( Resource.Id.viewPager1 );

			// Each lambda inflates a page when the pager first needs it. The init=true reload
			// inside wires event handlers for that view instance.
			_adaptor = new GenericFragmentPagerAdaptor ( this.SupportFragmentManager );

			// Login page: ReloadLogin(…, true) attaches button, editor and spinner handlers and
			// fills the fields from _cd.
			_adaptor.AddFragmentView ( (i, v, b) => {
                var ret = i.Inflate(Resource.Layout.MyFragmentLogin, v, false);
                ReloadLogin(ret, true);
                return ret;
			});

			_adaptor.AddFragmentView ( (i, v, b) => {
				var ret = i.Inflate(Resource.Layout.MyFragmentBooking, v, false);

				var booking = ret.FindViewById<WebViewTouch>(Resource.Id.bookingWebView1);
				// A fling down moves to the next booking and a fling up to the previous one, the
				// same as the forward and back buttons.
				booking.PageFlingDown += delegate (object o, EventArgs e) {
					next_node(1);
				};
				booking.PageFlingUp += delegate (object o, EventArgs e) {
					next_node(-1);
				};
                // Double tap opens the driver popup menu only while logged in.
                booking.PageDoubleTap += delegate (object o, EventArgs e) {
                    if (state >= (int)State.BREAK)
                    {
                        PopupMenu();
                    }
                };

                ReloadBooking(ret, true);
				return ret;
			});

			// History page: the upper list shows passes and the lower list shows the bookings of
			// the selected pass.
			_adaptor.AddFragmentView ( (i, v, b) => {
				var ret = i.Inflate(Resource.Layout.MyFragmentHistory, v, false);
				historyListView = ret.FindViewById<ListView> (Resource.Id.listViewHistory);
				historyListView.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => {
					history_selected(e.Position);
				};
				historyListViewBookings = ret.FindViewById<ListView>(Resource.Id.listViewHistoryBookings);
				historyListViewBookings.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => {
						history_selected_bookings(e.Position);
				};

                ReloadHistory(ret, true);
				return ret;
			});

			// The info adapter is created once and kept, so a recreated fragment view reattaches
			// the same data.
			_adaptor.AddFragmentView ( (i, v, b) => {
				var ret = i.Inflate(Resource.Layout.MyFragmentInfo, v, false);
				infoListView = ret.FindViewById<ListView> (Resource.Id.listViewInfo);
                if (_infoadapter == null)
                {
                    _infoadapter = new InfoAdapter(this, _zones);
                }
                infoListView.Adapter = _infoadapter;

                ReloadInfo(ret, true);
				return ret;
			});

			// Adapt the adaptor to the view
			_pager.Adapter = _adaptor;
			// Tracks page changes so GetTab reports the current page to next_node, Print and
			// login.
			_vp = new ViewPageListenerForActionBar ( this.ActionBar );
			_pager.AddOnPageChangeListener(_vp);

            // Add tabs to the action bar
            ActionBar.AddTab(_pager.GetViewPageTab(ActionBar, this.Resources.GetText(Resource.String.str_start), Resource.Drawable.ic_login));
            ActionBar.AddTab(_pager.GetViewPageTab(ActionBar, this.Resources.GetText(Resource.String.str_booking), Resource.Drawable.ic_web));
            ActionBar.AddTab(_pager.GetViewPageTab(ActionBar, this.Resources.GetText(Resource.String.str_history), Resource.Drawable.ic_history));


			ConnectivityManager connectivityManager = (ConnectivityManager)this.GetSystemService (Android.Content.Context.ConnectivityService);
			NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;

			string strNetwork = "";
			// The toast names the active network type and extra info, or says there is no network.
			if (activeNetworkInfo != null && activeNetworkInfo.IsConnected) {

				strNetwork = this.Resources.GetText (Resource.String.str_network) + activeNetworkInfo.TypeName + " (" + activeNetworkInfo.ExtraInfo + ")";
			} else {
				strNetwork = this.Resources.GetText (Resource.String.str_no_network);
			}

			Toast.MakeText ( this, strNetwork, ToastLength.Long).Show ();


			// With no enabled provider matching the criteria the app shows a dialog and quits.
			// Otherwise updates are requested with zero minimum time and distance, so every fix is
			// delivered.
			InitializeLocationManager ();
			if ( _locationProvider == "" )
			{
				DoQuit(this.Resources.GetText (Resource.String.str_no_GPS), true);
			}
			else
			{
				_locationManager.RequestLocationUpdates ( _locationProvider, 0, 0, this );
			}

			_player = MediaPlayer.Create (this, Resource.Raw.textalert);
			_player_click = MediaPlayer.Create (this, Resource.Raw.click);


            TextView digitalClock = FindViewById<TextView>(Resource.Id.schedule_digital_clock);


            // Taximeter mode, chosen by printer id 2. With no stored serial address the device
            // list opens, and OnActivityResult connects once one is chosen. Connect is still
            // called here with the stored (possibly empty) address.
            if (IsDigitaxF1 ())
            {

                if (_cd._SerialAdress == "")
                {
                    Intent serverIntent2 = new Intent(this, typeof(DeviceListActivity));
                    StartActivityForResult(serverIntent2, REQUEST_CONNECT_SERIAL_DEVICE);
                }

                if (digitalClock != null)
                {
                    digitalClock.SetTypeface(_tf, TypefaceStyle.Bold);
                    digitalClock.TextSize = 40;
                }

                cTax.Connect(_cd._SerialAdress);
            }
            else
            {
				// Without a taximeter its status indicator is hidden; the clock view still gets
				// the digital font and shows the car status.
				TextView vTaxiTime = FindViewById<TextView>(Resource.Id.textView_taxameter);
				if (vTaxiTime != null)
				{
					vTaxiTime.Visibility = ViewStates.Invisible;
				}

				if (digitalClock != null)
				{
					digitalClock.SetTypeface(_tf, TypefaceStyle.Bold);
					digitalClock.TextSize = 40;
				}

            }



			// Connects at start-up only when a server IP and a positive port are stored from an
			// earlier login; otherwise login fetches them.
			if ( _cd._ServerIP != "" && _cd._ServerPort > 0 )
			{
				_sock.Connect ( _cd._ServerIP, _cd._ServerPort );
				_sock.BeginReading ();
			}


			// One-second ticks. CommandTimer disables the timer while it runs and re-enables it in
			// finally, so ticks never overlap.
			_timer.Elapsed += new ElapsedEventHandler ( CommandTimer );
			_timer.Interval = 1000.0;
			_timer.Enabled = true;
			_timer.Start ();
		}

        /// <summary>
        /// The handler is attached before the asynchronous download starts. Any exception thrown
        /// synchronously, such as an invalid or empty URL, is ignored and no check happens.
        /// </summary>
        private void fetchGooglePlayVersion()
        {
            _googleWebClient.Encoding = System.Text.Encoding.UTF8;

            this._googleWebClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.OnGooglePlayPageDownloaded);


            try 
            {
                _googleWebClient.DownloadStringAsync(new System.Uri(_cd._strUpdateCheckUrl));
            }
            catch (Exception)
            {
                // do nothing
            }
        }


		/// <summary>
		/// Any touch or key resets the inactivity clock behind the 15-hour automatic logout.
		/// </summary>
		public override void OnUserInteraction()
		{
			this._lastActionDateTime = DateTime.Now;

			base.OnUserInteraction ();
		}


		/// <summary>
		/// Stores the new orientation and rebuilds the booking HTML. ReloadBooking(null) also
		/// selects the booking tab, so rotating always switches to it.
		/// </summary>
		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);

			if(newConfig.Orientation == Android.Content.Res.Orientation.Portrait)
			{
				_bLandscape = false;
				ReloadBooking(null, false);
			}
			else if(newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
			{
				_bLandscape = true;
				ReloadBooking(null, false);
			}
		}


		public override bool OnCreateOptionsMenu ( IMenu menu )
		{
		    base.OnCreateOptionsMenu ( menu );

		    MenuInflater menuInflater = this.MenuInflater;
		    menuInflater.Inflate ( Resource.Menu.itemlayout, menu );

		    return true;
		}


        /// <summary>
        /// While logged in (state &gt;= BREAK), clearing login data, parameters and clearing
        /// history are disabled. The clock and dark items show the action that a tap would perform.
        /// </summary>
        public override bool OnMenuOpened(int featureId, IMenu menu)
        {
            if (menu != null)
            {
                base.OnMenuOpened(featureId, menu);

                if (menu.FindItem(Resource.Id.action_clear_login_data) != null) {

                    bool bEnabled = true;
                    if (state >= (int)State.BREAK)
                    {
                        bEnabled = false;
                    }

                    menu.FindItem(Resource.Id.action_clear_login_data).SetEnabled(bEnabled);
                    menu.FindItem(Resource.Id.parameters).SetEnabled(bEnabled);
                    menu.FindItem(Resource.Id.clear_history).SetEnabled(bEnabled);

                    string strClock = this.Resources.GetText(Resource.String.str_show_clock_on);
                    if ( _cd._bShowClock )
                    {
                        strClock = this.Resources.GetText(Resource.String.str_show_clock_off);
                    }

                    string strDark = this.Resources.GetText(Resource.String.str_show_dark_off);
                    if ( _cd._bShowDark )
                    {
                        strDark = this.Resources.GetText(Resource.String.str_show_dark_on);
                    }

					bool bShowDigitax = false;
					// The test item is enabled only for these five literal car numbers.
					if ( _cd._Car == "880" ||
						 _cd._Car == "881" ||
						 _cd._Car == "882" ||
						 _cd._Car == "883" ||
						 _cd._Car == "884" )
					{
						bShowDigitax = true;
					}

					menu.FindItem(Resource.Id.action_test_digitax).SetEnabled(bShowDigitax);

                    menu.FindItem(Resource.Id.action_show_clock).SetTitle(strClock);
                    menu.FindItem(Resource.Id.action_show_dark).SetTitle(strDark);
                }
            }
            // True if the menu should be shown
            return true;
        }

        /// <summary>
        /// Every item returns true, whether or not a case matched.
        /// </summary>
        public override bool OnOptionsItemSelected ( IMenuItem item )
		{
			base.OnOptionsItemSelected ( item );

            switch (item.ItemId)
            {
                // The test action depends on the printer id: 0 launches the payment-app test and
                // shows the geocoded address, 1 queries the printer, 2 (taximeter mode) starts a
                // shift readout.
                case Resource.Id.action_test_digitax:
                    {
                        if (_cd._PrinterId == 0)
                        {
                            Test();
                            string strGPSPosMessage;

                            // Fixed fallback coordinates are used when no GPS fix has arrived yet.
                            double lat = 59.329495;
                            double lon = 17.910590;
                            if (_cd._currentLocation != null)
                            {
                                lat = _cd._currentLocation.Latitude;
                                lon = _cd._currentLocation.Longitude;
                            }
                            strGPSPosMessage = GetCurrentAdress(lat, lon);
                            Toast.MakeText(this, strGPSPosMessage, ToastLength.Long).Show();

                        }
                        if (_cd._PrinterId == 1)
                        {
                            string strPrinterStatus = DoScan();
                        }

                        if (IsDigitaxF1())
                        {
                            TestCommTax();
                        }
                    }
                    break;

                // Switches to the login tab and unlocks the system-id field, which ReloadLogin
                // otherwise locks once a value is stored.
                case Resource.Id.parameters:
                {
	                    Android.Views.View v = _adaptor.GetItem(0).View;
	                    if (v != null)
	                    {
	                        ActionBar.SelectTab ( ActionBar.GetTabAt ( 0 ) );

	                        EditText editText = v.FindViewById<EditText> ( Resource.Id.editTextSystemId );
	                        editText.Enabled = true;
	                        editText.RequestFocus ();
	                    }
                }
                break;

                // Both toggles only flip a flag in _cd and rebuild the booking HTML; SetHtmlText
                // and ReloadBooking read the flags.
                case Resource.Id.action_show_clock:
                    {
                        if (!_cd._bShowClock)
                        {
                            _cd._bShowClock = true;
                        }
                        else
                        {
                            _cd._bShowClock = false;
                        }
                        ReloadBooking(null, false);
                    }
                    break;

                case Resource.Id.action_show_dark:
                    {
                        if (!_cd._bShowDark)
                        {
                            _cd._bShowDark = true;
                        }
                        else
                        {
                            _cd._bShowDark = false;
                        }
                        ReloadBooking(null, false);
                    }
                    break;

                case Resource.Id.exit:
                    {
                        DoQuit(this.Resources.GetText(Resource.String.str_exit), false);
                    }
                    break;

                // With an empty address, the next DoPrint or DoScan opens the device list instead
                // of connecting.
                case Resource.Id.action_clear_printer_adress:
                    {
                        _cd._PrinterAdress = "";
                        _cd.SavePreferences();
                    }
                    break;

			    // Clears only the stored serial (taximeter) address; in taximeter mode the next
			    // start opens the device picker.
			    case Resource.Id.action_clear_login_data:
                    {
                        _cd._SerialAdress = "";
                        _cd.SavePreferences();
                    }
                    break;

                case Resource.Id.clear_history:
                    {
                        clear_history();
                    }
                    break;

                // Downloads the update package from _cd._strUpdateUrl and starts the installer
                // (see DownloadFile).
                case Resource.Id.action_test_update:
				{
					DownloadFile(_cd._strUpdateUrl);
				}
				break;
            }
		    return true;
		}


		public override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();

			string strTitle = string.Format ("driverApp {0}", _strVersion);
			this.Window.SetTitle(strTitle);
		}

		/// <summary>
		/// history_selected fills the lower list from the last booking to the first, so positions
		/// are reversed. With 5 bookings, tapping position 0 selects index 4. The move flags are
		/// cleared because this is a jump, not a step.
		/// </summary>
		private void history_selected_bookings(int position)
		{
			int count = BookingRepository.CurrentBookings.Count();
			if (count > 0)
			{
				BookingRepository.BookingIndex = count - 1 - position;

				_bTop = false;
				_bBottom = false;
				ActionBar.SelectTab ( ActionBar.GetTabAt ( 1 ) );
				ReloadBooking(null, false);
			}
		}


		/// <summary>
		/// Each history entry is expected to look like "&lt;key&gt; Pass: &lt;travel id&gt; Antal
		/// Noder: ...". For "K Pass: 77 Antal Noder: 3" the bookings are fetched with travel id
		/// "77" and key "K", and the first one becomes current.
		/// </summary>
		private void history_selected(int position)
		{
			string[] strList = BookingRepository.RetrieveHistoryList ();

			if (strList.Length > 0)
			{
				string  strHistoryItem = strList[position];
				string[] strSplit = strHistoryItem.Split (new string[] { " Pass: " }, StringSplitOptions.None);

				string[] strTravelId = strSplit[1].Split (new string[] { " Antal Noder: " }, StringSplitOptions.None);
				BookingRepository.CurrentBookings = BookingRepository.RetrieveBookings ( strTravelId[0], strSplit[0], "");
				BookingRepository.BookingIndex = 0;


				List<string> strArrBooking = new List<string>();
				if (BookingRepository.CurrentBookings.Count () > 0) {

					// Listed from last to first, which history_selected_bookings undoes.
					for (int i = (BookingRepository.CurrentBookings.Count () - 1); i >= 0; --i) {

						string strText = BookingRepository.CurrentBookings [i].Text;
						// Bookings with flag 3 or higher get line breaks turned into spaces. Lower
						// flags lose their bold tags (a closing tag becomes a space) and line
						// breaks. Every line is cut to 100 characters.
						if (BookingRepository.CurrentBookings [i].Ftj_flag >= 3) {
							strText = strText.Replace ("\r\n", " ");
						} else if (BookingRepository.CurrentBookings [i].Ftj_flag < 3) {
							strText = strText.Replace ("<b>", "");
							strText = strText.Replace ("</b>", " ");
							strText = strText.Replace ("\r\n", "");
						}

						strText = strText.Substring (0, Math.Min (strText.Length, 100));
						strArrBooking.Add (strText);
					}
				}

				ArrayAdapter <string> strAdaptor = new ArrayAdapter <string> (this, Resource.Layout.ListItem, strArrBooking.ToArray ());
				if (historyListViewBookings != null)
					historyListViewBookings.Adapter = strAdaptor;
			}
		}


		/// <summary>
		/// Skipped entirely when the info page is hidden. Parse("") clears the list before the
		/// request. The spinner position maps to minutes (e.g. position 3 gives 30), and 45 is used
		/// when the page view does not exist yet.
		/// </summary>
		private void refresh_info()
		{
            if (_bHideInfo == false)
            {
                if (_infoadapter != null)
                {
                    _infoadapter.Parse("");
                }

                int nTimeScale = 45;
                Android.Views.View v = _adaptor.GetItem(3).View;
                if (v != null)
                {
                    Spinner timeScaleSpinner = (Spinner)v.FindViewById(Resource.Id.SpinnerTimeScale);
                    int sp_selected = timeScaleSpinner.SelectedItemPosition;

                    switch (sp_selected)
                    {
                        case 0: nTimeScale = 5; break;
                        case 1: nTimeScale = 10; break;
                        case 2: nTimeScale = 15; break;
                        case 3: nTimeScale = 30; break;
                        case 4: nTimeScale = 45; break;
                        case 5: nTimeScale = 60; break;
                        case 6: nTimeScale = 90; break;
                    }
                }

                Toast.MakeText(this, this.Resources.GetText(Resource.String.str_request_info), ToastLength.Short).Show();
                _sock.SendInfoDirect(_cd._Car, nTimeScale, true);
            }
		}


		/// <summary>
		/// Acts only on the booking tab. The repository moves its index, and the view is redrawn
		/// with a click only if the move succeeded, i.e. not past either end. The top/bottom flags
		/// go to MyWebViewClient in ReloadBooking.
		/// </summary>
		private void next_node( int direction = 1 )
		{
			int nTab = _vp.GetTab ();
			Android.Support.V4.App.Fragment f = _adaptor.GetItem (nTab);

			if (nTab == 1)
			{
				bool res = false;
				if (direction > 0)
				{
					res = BookingRepository.NextBooking ();

					_bTop = true;
					_bBottom = false;
				}
				else
				{
					res = BookingRepository.PrevBooking ();

					_bTop = false;
					_bBottom = true;
				}

				if (res)
				{
					ReloadBooking (f.View);
					_player_click.Start();
				}
			}
		}


		/// <summary>
		/// The Done key on the password field logs in only from the logged-out state; otherwise the
		/// event is left unhandled.
		/// </summary>
		private void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
		{
			e.Handled = false;

			if (e.ActionId == Android.Views.InputMethods.ImeAction.Done && state == (int)State.UNKNOWN)
			{
				login ();

				e.Handled = true;
			}
		}


		/// <summary>
		/// A null view means "the login page": the tab is selected and the fragment's view is used,
		/// if it exists yet. init=true wires handlers once for a fresh view. Every call refills the
		/// fields from _cd and locks or unlocks them by login state.
		/// </summary>
		private void ReloadLogin(Android.Views.View v, bool init = false)
		{
			if (v == null) {
				v = _adaptor.GetItem(0).View;
				ActionBar.SelectTab ( ActionBar.GetTabAt ( 0 ) );
			}

			if (v != null)
			{
				if (init)
				{
					Android.Widget.Button authenticateButton = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonAuthenticate);
					authenticateButton.Click += delegate { login (); }; 


					Android.Widget.Button buttonEmpty = v.FindViewById <Android.Widget.Button> (Resource.Id.buttonEmpty);
					if (IsDigitaxF1 ())
					{
						// Asks the taximeter for shift data and disables the button. CommandTimer
						// enables it again once the shift has been uploaded.
						buttonEmpty.Click += delegate { cTax.SendGetShift ( 0 ); buttonEmpty.Enabled=false; };
					}
					else
					{
						buttonEmpty.Visibility = ViewStates.Invisible;
					}

                    // The clock lives in the activity layout, not the fragment, so the listener
                    // guard stops a recreated login view from adding a second click handler.
                    TextView digitalClock = FindViewById<TextView> (Resource.Id.schedule_digital_clock);
                    if (!digitalClock.HasOnClickListeners)
                    {
    					digitalClock.Click += (sender, e) =>
    					{
							if (state >= (int)State.BREAK)
                            {
    						    PopupMenu();
                            }
						};
                    }

					EditText passwordEdit = v.FindViewById<EditText>(Resource.Id.editTextPassword);
					passwordEdit.EditorAction += HandleEditorAction;

					Spinner printerSpinner = v.FindViewById<Spinner> ( Resource.Id.spinnerPrinter );
					printerSpinner.ItemSelected += new System.EventHandler <AdapterView.ItemSelectedEventArgs> ( spinner_ItemSelected );

					var adapter = ArrayAdapter.CreateFromResource ( this, Resource.Array.printer_values, Android.Resource.Layout.SimpleSpinnerItem );
					adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

					printerSpinner.Adapter = adapter;
					printerSpinner.Focusable = true;
					printerSpinner.FocusableInTouchMode = true;

					if (state < (int)State.BREAK)
                    {
						printerSpinner.RequestFocus(Android.Views.FocusSearchDirection.Up);
					}
				}

				TextView editTextCar = v.FindViewById<EditText> ( Resource.Id.editTextCar );
				editTextCar.Text = _cd._Car;

				TextView editTextDriver = v.FindViewById<EditText> ( Resource.Id.editTextDriver );
				editTextDriver.Text = _cd._Driver;

				TextView editTextPassword = v.FindViewById<EditText> ( Resource.Id.editTextPassword );
				editTextPassword.Text = _cd._Password;

				TextView editTextSystemId = v.FindViewById<EditText> ( Resource.Id.editTextSystemId );
				editTextSystemId.Text = _cd._SystemId;

				Spinner spinner = v.FindViewById<Spinner> ( Resource.Id.spinnerPrinter );
				spinner.SetSelection ( (int)_cd._PrinterId );



				// While logged in, the button becomes Logout and every login field is locked;
				// login() reads state to pick the branch.
				if (state >= (int)State.BREAK)
				{
					Android.Widget.Button authenticateButton = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonAuthenticate);
					authenticateButton.Text = "Logout";

					editTextCar.Enabled = false;
					editTextDriver.Enabled = false;
					editTextPassword.Enabled = false;
					editTextSystemId.Enabled = false;
					spinner.Enabled = false;
				}
				else
				{
					Android.Widget.Button authenticateButton = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonAuthenticate);
					authenticateButton.Text = "Login";

					editTextCar.Enabled = true;
					editTextDriver.Enabled = true;
					editTextPassword.Enabled = true;
					// Once a system id is stored it stays locked unless the parameters menu item
					// unlocks it.
					if (_cd._SystemId == "")
					{
						editTextSystemId.Enabled = true;
					}
					else
					{
						editTextSystemId.Enabled = false;
					}
					spinner.Enabled = true;
				}



				// Hides the soft keyboard after each refresh so it does not cover the page.
				if (this.CurrentFocus != null)
				{
					InputMethodManager imm = (InputMethodManager)GetSystemService( Context.InputMethodService);
					imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
				}
			}
		}


		/// <summary>
		/// Rebuilds the booking page from BookingRepository's current booking. A null view selects
		/// the booking tab first. Colour and button label depend on the booking flag and its dates;
		/// button handlers are wired only when init is true.
		/// </summary>
		private void ReloadBooking(Android.Views.View v, bool init = false)
		{
			if (v == null)
			{
				v = _adaptor.GetItem(1).View;
				ActionBar.SelectTab ( ActionBar.GetTabAt ( 1 ) );
			}

			if (v != null)
			{
				Android.Graphics.Color bkClr = Android.Graphics.Color.White;
				if ( _cd._bShowDark )
				{
					bkClr = Android.Graphics.Color.Black;
				}

				long ftj_flag = BookingRepository.GetCurrentBookingFtjFlag();
				// Flags other than 3 and 999 follow progress. No start date shows the pickup label
				// on the default background. A start but no end shows the customer-end label on
				// light yellow. Both dates show the job-end label on light green. A head booking
				// overrides the colour with orange.
				if ( ftj_flag != 3 && ftj_flag != 999)
				{
					bool bIsHead = BookingRepository.IsHeadBooking ();

					if ( BookingRepository.GetCurrentBookingStartDate() == "" )
					{
						Android.Widget.Button buttonBook = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonStartEnd);
						buttonBook.Text = this.Resources.GetText(Resource.String.str_pickup);
					}
					else if ( BookingRepository.GetCurrentBookingEndDate() == "" )
					{
						Android.Widget.Button buttonBook = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonStartEnd);
						buttonBook.Text = this.Resources.GetText(Resource.String.str_customer_end);

						bkClr = Android.Graphics.Color.LightYellow;
					}
					else
					{
						Android.Widget.Button buttonBook = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonStartEnd);
						buttonBook.Text = this.Resources.GetText(Resource.String.str_job_end);

						bkClr = Android.Graphics.Color.LightGreen;
					}

					if (bIsHead == true)
					{
						bkClr = Android.Graphics.Color.Orange;
					}
				}
				else
				{
					// Flag 3 or 999 bookings show the accept-order label. They turn red when their
					// date is more than two hours old; an unparsable date is logged and leaves the
					// colour unchanged.
					string strNow = BookingRepository.GetCurrentBookingDate();
					try
					{
					if (strNow != "") {
						DateTime dtNow = Convert.ToDateTime (strNow);
						DateTime dtTimeNow = DateTime.Now;

						TimeSpan ts = dtTimeNow - dtNow;
						if (ts.TotalHours > 2.0) {
							bkClr = Android.Graphics.Color.Red;
						}
					}
					}
					catch ( FormatException e )
					{
						Log.Error ( "driverApp", e.Message);
					}

					Android.Widget.Button buttonBookOrder = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonStartEnd);
					buttonBookOrder.Text = this.Resources.GetText(Resource.String.str_accept_order);
				}

				string strText = BookingRepository.GetCurrentBookingText( true, _bLandscape );
				// Line breaks become <br> tags before SetHtmlText wraps the text in a full page.
				string strHtml = strText.Replace("\r\n", "<br>\r\n");
				strHtml = SetHtmlText(strHtml, bkClr, BookingRepository.GetCurrentBookingFtjFlag());

				
				var webView1 = v.FindViewById<Android.Webkit.WebView>(Resource.Id.bookingWebView1);

				// The current zoom is read before reloading and reapplied as a percentage, so a
				// scale of 1.5 gives an initial scale of 150 and the driver's zoom survives the
				// refresh.
				var scale = webView1.Scale;

				webView1.Settings.BuiltInZoomControls = true;
				webView1.Settings.SetSupportZoom (true);
				webView1.Settings.JavaScriptEnabled = true;

				// A new client is made on each reload so it carries this reload's top/bottom
				// flags.
				var wvc = new MyWebViewClient ();
				wvc.activity = this;
				wvc.bTop = _bTop;
				wvc.bBottom = _bBottom;
				webView1.SetWebViewClient (wvc);
				webView1.LoadDataWithBaseURL ("file:///android_asset/", strHtml, "text/html", "UTF-8", "");


				webView1.SetBackgroundColor (bkClr);
				webView1.SetInitialScale((int)(100 * scale));


				// Printer id 0 means no printer, so printing is disabled.
				if (_cd._PrinterId == 0)
				{
					v.FindViewById <Android.Widget.Button> (Resource.Id.buttonPrint).Enabled = false;
				}
				else
				{
					v.FindViewById <Android.Widget.Button> (Resource.Id.buttonPrint).Enabled = true;
				}


				// Handlers are attached only on first inflation; repeated reloads would otherwise
				// stack click handlers.
				if (init == true)
				{
					webView1.Settings.TextZoom = 120;


					Android.Widget.Button buttonBook = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonStartEnd);
					buttonBook.Click += delegate { get_next_node (); };


					Android.Widget.Button buttonNav = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonNavigate);
					buttonNav.Click += delegate { get_navigate (); };


					Android.Widget.Button buttonPrint = v.FindViewById <Android.Widget.Button> (Resource.Id.buttonPrint);
					buttonPrint.Click += delegate { PrintMenu (); };


					Android.Widget.Button buttonBack = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonBack);
					buttonBack.Click += delegate { next_node (-1); };

					Android.Widget.Button buttonForward = v.FindViewById <Android.Widget.Button>(Resource.Id.buttonForward);
					buttonForward.Click += delegate { next_node (1); };
				}


				// Start/end and navigate work only while logged in.
				if (state >= (int)State.BREAK)
				{
					v.FindViewById<Android.Widget.Button>(Resource.Id.buttonStartEnd).Enabled = true;
					v.FindViewById<Android.Widget.Button>(Resource.Id.buttonNavigate).Enabled = true;
				} 
				else
				{
					v.FindViewById<Android.Widget.Button>(Resource.Id.buttonStartEnd).Enabled = false;
					v.FindViewById<Android.Widget.Button>(Resource.Id.buttonNavigate).Enabled = false;
				}
			}
		}


		/// <summary>
		/// Rebinds the pass list from the repository. On first inflation it also fills the booking
		/// list by selecting the first pass.
		/// </summary>
		private void ReloadHistory(Android.Views.View v, bool init = false)
		{
			string[] strList = BookingRepository.RetrieveHistoryList ();
			
			ArrayAdapter <string> strAdaptor = new ArrayAdapter <string> (this, Resource.Layout.ListItem, strList);
			if (historyListView != null)
			{
				historyListView.Adapter = strAdaptor;
				if (init == true)
				{
					history_selected ( 0 );
				}
			}

			if (v == null)
			{
				v = _adaptor.GetItem(2).View;
			}
		}


		/// <summary>
		/// Wires the status-update button once and rebinds the time-scale spinner; selecting a
		/// scale triggers refresh_info.
		/// </summary>
		private void ReloadInfo(Android.Views.View v, bool init = false)
		{
			if (v == null)
			{
				v = _adaptor.GetItem(3).View;
			}

			if (v != null)
			{
				if (init == true)
				{
					Android.Widget.Button buttonStatusUpdate = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonStatusUpdate);
					if (!buttonStatusUpdate.HasOnClickListeners)
					{
						buttonStatusUpdate.Click += delegate {refresh_info(); };
					}
				}
			}

			Spinner timeScaleSpinner = v.FindViewById<Spinner> ( Resource.Id.SpinnerTimeScale );

			var adapterTimeScale = ArrayAdapter.CreateFromResource ( this, Resource.Array.TIMESCALE_menu_strings, Android.Resource.Layout.SimpleSpinnerItem );
			adapterTimeScale.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

            if (!timeScaleSpinner.HasOnClickListeners)
            {
			    timeScaleSpinner.ItemSelected += delegate {refresh_info(); };
            }
			timeScaleSpinner.Adapter = adapterTimeScale;
			timeScaleSpinner.Focusable = true;
			timeScaleSpinner.FocusableInTouchMode = true;
		}


		/// <summary>
		/// Every non-null fix is stored for navigation, street pickups and login packets. Only a
		/// nonzero latitude refreshes the GPS timestamp, so the indicator turns red after 10 s
		/// without a real fix.
		/// </summary>
		public void OnLocationChanged ( Android.Locations.Location location )
		{
			if ( location != null )
			{
				_cd._currentLocation = location;
				if ( _cd._currentLocation.Latitude != 0 )
				{
					_dateGPS = DateTime.Now;
				}
			}
		}


		/// <summary>
		/// With a stored target and a node other than -1, starts turn-by-turn navigation to it.
		/// Otherwise, or when node is -1, it opens a map at the current position, and does nothing
		/// if there is no fix.
		/// </summary>
		private void Navigate ( int node = 0 )
		{
			int nTab = _vp.GetTab ();


			if (node != -1 && _navLat != 0.0 && _navLon != 0.0)
			{
				// Commas are turned into dots so a comma-decimal culture still yields a valid URI,
				// e.g. "59,5" becomes "59.5".
				string strLat = String.Format("{0}", _navLat);
                strLat = strLat.Replace(",", ".");
				string strLon = String.Format("{0}", _navLon);
                strLon = strLon.Replace(",", ".");

				string geoUri = string.Format("google.navigation:q={0},{1}", strLat, strLon);

				var nav = Android.Net.Uri.Parse(geoUri);
				var intent = new Intent(Intent.ActionView, nav);
				StartActivity(intent);
			}
			else if ( _cd._currentLocation != null )
			{
				double my_lat = _cd._currentLocation.Latitude;
				double my_lon = _cd._currentLocation.Longitude;

				string geoUri = string.Format("geo:{0},{1}", my_lat, my_lon);

				var nav = Android.Net.Uri.Parse(geoUri);
				var intent = new Intent(Intent.ActionView, nav);
				StartActivity(intent);
			}
		}


		/// <summary>
		/// Prints the current booking text from the booking tab only, with bold tags removed and
		/// three trailing line breaks to feed the paper.
		/// </summary>
		private void Print()
		{
			int nTab = _vp.GetTab ();
			Android.Support.V4.App.Fragment f = _adaptor.GetItem (nTab);

			if (nTab == 1)
			{
				var bookingWebView = f.View.FindViewById<Android.Webkit.WebView>(Resource.Id.bookingWebView1);

				string strText = BookingRepository.CurrentBookings [BookingRepository.BookingIndex].Text;

				strText=strText.Replace("<b>", "");
				strText=strText.Replace("</b>", "");

				strText+= "\r\n\r\n\r\n";

				DoPrint (strText);
			}
		}


        /// <summary>
        /// Builds a fixed receipt with today's date, car, pass, driver, the whole-number price from
        /// PrintMenu and the system footer, then sends it to DoPrint.
        /// </summary>
        private void PrintReceipt(long price)
        {
            DateTime now = DateTime.Now;
			string strDate = now.ToString("yyyy-MM-dd");

			string strPass = BookingRepository.GetCurrentPass();
		
            string strText = "KVITTO - Egenavgift\r\n\r\n";
			strText = strText + "Datum : " + strDate + "\r\n";
			strText = strText + "Bil   : " + _cd._Car + "\r\n";
			strText = strText + "Pass  : " + strPass + "\r\n";
			strText = strText + "Förare: " + _cd._Driver + "\r\n";

			strText = strText + "\r\n";
			strText = strText + "Egenavgift: " + price + " SEK\r\n";
            strText = strText + "(moms ingår med 6%)\r\n";

			strText = strText + "\r\n";
			strText = strText + "\r\n";
			strText = strText + "\r\n";
			strText = strText + "-----------------------------\r\n";
			strText = strText + _strSystemName + "\r\n";
			strText = strText + "Org.no: " + _strSystemOrgNo + "\r\n\r\n\r\n";

			DoPrint(strText);
        }


		/// <summary>
		/// With no printer address the device list opens, and OnActivityResult stores the pick and
		/// calls Print, which prints the current booking. Connection errors show a toast and
		/// return; finally closes the socket on every path.
		/// </summary>
		private void DoPrint ( string text )
		{
			if (_cd._PrinterAdress == "")
			{
				Intent serverIntent = new Intent(this, typeof(DeviceListActivity));
				StartActivityForResult(serverIntent, REQUEST_CONNECT_DEVICE);
				return;
			}
			BluetoothSocket socket = null;
			try 
			{
				var device = bluetoothAdapter.GetRemoteDevice ( _cd._PrinterAdress );

				socket = device.CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID.FromString(BTPA_UUID) );
				try {
					socket.Connect();
				}catch (Java.Lang.Exception e) {
					Toast.MakeText ( this, "Error connecting " + e.Message, ToastLength.Long).Show ();
					return;
				}

				// UnicodeEncoding produces UTF-16 little-endian bytes, two per character, so every
				// character is followed by its high byte.
				System.Text.UnicodeEncoding unicode = new System.Text.UnicodeEncoding();
				byte[] msgBuffer = unicode.GetBytes (text);

				bool bWoosim = false;
				// For a device whose name equals this literal, listed byte values are replaced
				// one-for-one before sending; any other byte is left as it is.
				if (device.Name.ToString() == "WOOSIM") {
					bWoosim = true;
				}

				if (bWoosim) {
					for ( int i = 0; i < msgBuffer.Length; ++i ) {
						byte bt = msgBuffer [i];
						switch (bt) {
						case 196: 
							msgBuffer [i] = 142;
							break;
						case 197:
							msgBuffer [i] = 143;
							break;
						case 201:
							msgBuffer [i] = 144;
							break;
						case 214:
							msgBuffer [i] = 153;
							break;
						case 220:
							msgBuffer [i] = 154;
							break;
						case 228:
							msgBuffer [i] = 132;
							break;
						case 229:
							msgBuffer [i] = 134;
							break;
						case 233:
							msgBuffer [i] = 130;
							break;
						case 246:
							msgBuffer [i] = 148;
							break;
						case 252:
							msgBuffer [i] = 129;
							break;
						default:
							break;
						}
					}
				}

				socket.OutputStream.Write ( msgBuffer, 0, msgBuffer.Length );
				socket.OutputStream.Flush ();

				// Blocks the calling thread for three seconds after flushing, before the socket is
				// closed.
				Thread.Sleep ( 3000 );

				socket.Close();

				Toast.MakeText ( this, "Printing done", ToastLength.Short).Show ();
			}
			catch ( Java.Lang.Exception e) 
			{
				Toast.MakeText ( this, "Error printing " + e.Message, ToastLength.Long).Show ();
				e.PrintStackTrace ();
			}
			finally
			{
				if (socket != null)
					socket.Close ();
			}

		}


		/// <summary>
		/// Sends a three-byte query to the printer and returns its reply as ASCII; the reply is
		/// also shown as a toast. Returns "" when a device must first be chosen, and "Error" when
		/// the connection fails.
		/// </summary>
		private string DoScan()
		{
            string strResult = "";

            if (_cd._PrinterAdress == "")
			{
				Intent serverIntent = new Intent(this, typeof(DeviceListActivity));
				StartActivityForResult(serverIntent, REQUEST_CONNECT_DEVICE);
			}
			else
			{
				BluetoothSocket socket = null;
		        try
		        {
					var device = bluetoothAdapter.GetRemoteDevice(_cd._PrinterAdress);

					socket = device.CreateInsecureRfcommSocketToServiceRecord (Java.Util.UUID.FromString (BTPA_UUID));
					try
					{
						socket.Connect ();
					}
					catch (Java.Lang.Exception e) 
					{
						Toast.MakeText ( this, "Error connecting " + e.Message, ToastLength.Long).Show ();
						return "Error";
					}

					byte[] msgBuffer = new byte[3];
					// ESC M D
					msgBuffer[0] = 27;
					msgBuffer[1] = 77;
					msgBuffer[2] = 68;

					socket.OutputStream.Write ( msgBuffer, 0, msgBuffer.Length );
					socket.OutputStream.Flush ();


					byte[] buffer = new byte[128];
					int nRead = 0;
					int nLen = 0;

					// Reads one byte at a time into a 128-byte buffer. After the first byte it
					// waits 500 ms so the rest can arrive. The loop stops on byte 0x03, on a
					// zero-length read, or when no more data is available. A reply of a single
					// byte is discarded.
					do
					{
						nLen = socket.InputStream.Read ( buffer, nRead, 1 );
						if (nLen > 0)
						{
							if (nRead == 0)
							{
								Thread.Sleep ( 500 );
							}

							nRead += nLen;

							if ((char)(buffer[nRead-1]) == '\x03')
							{
								nLen = 0;
							}

							if (!socket.InputStream.IsDataAvailable ())
							{
									nLen = 0;
							}
						}
					}while( nLen > 0 );


					if (nRead > 1)
					{
						strResult = System.Text.Encoding.ASCII.GetString ( buffer, 0, nRead );
					}

				    Thread.Sleep(1000);

				    socket.Close ();

					Toast.MakeText ( this, strResult, ToastLength.Short).Show ();
				}
				catch ( Java.Lang.Exception e) 
				{
					Toast.MakeText ( this, "Error scan" + e.Message, ToastLength.Long).Show ();
					e.PrintStackTrace ();
				}
				finally
				{
					if (socket != null)
						socket.Close ();
				}
			}

			return strResult;
		}


		/// <summary>
		/// Acts only on the login tab and toggles by login state. Logging in saves the typed
		/// fields, downloads the system config, opens the socket and sends the credentials. The D1
		/// reply then completes the login in ParseCommand and CommandTimer. Logging out resets
		/// state and clears the credentials.
		/// </summary>
		private void login ()
		{
			int nTab = _vp.GetTab ();
			Android.Support.V4.App.Fragment f = _adaptor.GetItem (nTab);

			if (nTab == 0)
			{
				_player.Start ();

				if (state < (int)State.BREAK)
				{
					AddNotification ();
					// Copies the typed fields into _cd first so the check and the request below
					// use what is on screen.
					SavePreferences ();

					if (_cd._Car == "" || _cd._Driver == "" || _cd._Password == "" || _cd._SystemId == "" )
					{
						Toast.MakeText ( this, "Uppgifter saknas! Fyll i alla uppgifter innan inlogging!", ToastLength.Short).Show ();
						return;
					}
					Toast.MakeText ( this, this.Resources.GetText(Resource.String.str_login), ToastLength.Short).Show ();

					string _url = string.Format(_cd._strWebServer + "/webapi/driverapp.php?company_ids={0}", _cd._SystemId);
					try
					{
						Byte[] pageData = webClient.DownloadData(_url);
						UTF8Encoding utf8 = new UTF8Encoding();
						string strListIp = utf8.GetString(pageData);
						string[] strArr = Regex.Split(strListIp, "\r\n");

						int nLen = strArr.Count();

						if (nLen > 10)
						{
							_strSystem = strArr[0];

							string strPreBook = nLen > 22 ? strArr[22] : "";
							if (strPreBook == "106")
							{
								_bHideInfo = true;	
							}

							if (nLen >= 25)
							{
								_strSystemName = strArr[23].Trim();
								_strSystemOrgNo = strArr[24].Trim();
								if (_strSystemName != "")
								{
									_strSystem = _strSystemName;
								}

							}

							_cd._ServerIP = strArr[3];
							// The connect port is one higher than the listed one: a line "5000"
							// connects to 5001.
							_cd._ServerPort = int.Parse(strArr[6]) +1;

							if (_sock._bConnected == false)
							{
								_sock.Connect(_cd._ServerIP, _cd._ServerPort);
								_sock.BeginReading();
							}
						}


						// Both are sent even when the config reply was too short; the socket then
						// keeps its previous connection.
						_sock.CheckCarDriver(_cd._Car, _cd._Driver, _cd._Password);
						_sock.SendInit(_cd._Car, _strVersion, _cd._SystemId);

						Toast.MakeText ( this, this.Resources.GetText(Resource.String.str_login_wait), ToastLength.Long).Show ();
					}
					catch (System.Net.WebException ex)
					{
						Toast.MakeText ( this, ex.ToString(), ToastLength.Long).Show ();
					}
				}
				else
				{
					CloseNotification ();

					state = (int)State.UNKNOWN;
					_strDriverName="";
					_strSystem="";

					// In taximeter mode the driver may also close the shift on the meter; Yes
					// sends "CS", and the logout continues either way.
					if ( IsDigitaxF1 () == true)
					{
						AlertDialog.Builder b = new AlertDialog.Builder (this);
						string strText = this.Resources.GetText(Resource.String.str_yes);
						b.SetPositiveButton (strText, (sender, args) => 
							{
								cTax.Send("CS", "", 0, 0xFF, 0xffffffff);
							});
						b.SetNegativeButton (this.Resources.GetText(Resource.String.str_no), (sender, args) => 
							{
							});
						b.SetMessage ("Vill du avsluta körpasset?");
						b.SetTitle ("Loggga ut");
						b.Show ();
					}


					Toast.MakeText ( this, "Utloggad!", ToastLength.Long).Show ();

					_sock.Close();
					
					// The driver and password are cleared in _cd and on screen before
					// SavePreferences, which copies the on-screen fields back into _cd.
					_cd._Driver = "";
					_cd._Password = "";
					f.View.FindViewById<TextView>(Resource.Id.editTextDriver).Text = _cd._Driver;
					f.View.FindViewById<TextView>(Resource.Id.editTextPassword).Text = _cd._Password;

					SavePreferences ();

					_cd._StatusId=0;
					UpdateStatusBar();
				}
				ReloadLogin ( f.View, false );
			}
		}


		/// <summary>
		/// Flag 3 or 999 bookings (or the popup's forced request) ask the server for the next node
		/// with code "4000". The status send is delayed 4 s and the button disabled for three
		/// ticks. Other bookings open the start dialog if unstarted, or the end dialog if started
		/// but not ended.
		/// </summary>
		private void get_next_node( bool bForceNextNode = false )
		{
			if (BookingRepository.GetCurrentBookingFtjFlag () == 3 ||
                BookingRepository.GetCurrentBookingFtjFlag() == 999||
				bForceNextNode == true)
			{
				Toast.MakeText ( this, "Kontaktar Planet. Begär nästa nod. Vänta...", ToastLength.Long).Show ();
				_sock.SendPlanet(_cd._Car, "4000", -1, -1 );

                _dateNextLogin = DateTime.Now + new TimeSpan(0, 0, 4); // +4secs

				Android.Views.View v = _adaptor.GetItem(1).View;
				if (v != null)
				{
                    Android.Widget.Button buttonBook = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonStartEnd);
					buttonBook.Enabled = false;

					counter_hide_next_node = 3;
				}
			}
			else 
			{
				string strNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm");

				if ( BookingRepository.GetCurrentBookingStartDate() == "" )
				{
					StartBooking ( false );
				}
				else if ( BookingRepository.GetCurrentBookingEndDate() == "" )
				{
					EndBooking ();
				}
			}
		}


		/// <summary>
		/// Shows the end-of-job dialog; handlerEndBooking does the work. The price comes from the
		/// booking, or in taximeter mode from the meter fare in hundredths (12345 gives 123.45).
		/// The stored payment id is mapped to a spinner position, e.g. id 4 gives position 2.
		/// Always returns false.
		/// </summary>
		public bool EndBooking ()
		{
			bool ret = false;

			AlertDialog.Builder dialog = new AlertDialog.Builder(this);

			dialog.SetView(this.LayoutInflater.Inflate(Resource.Layout.dialog_customer_end, null));
			dialog.Create ();

			dialog.SetMessage (this.Resources.GetText(Resource.String.str_customer_end));


			dialog.SetPositiveButton ( this.Resources.GetText(Resource.String.str_done), handlerEndBooking);
			dialog.SetNegativeButton ( this.Resources.GetText(Resource.String.str_cancel), handlerEndBooking);

			AlertDialog addDialog = dialog.Show();

			EditText textPrice = (EditText)addDialog.FindViewById(Resource.Id.textViewDialogPrice);		
			double price = BookingRepository.GetCurrentBookingPrice();
			textPrice.Text = price.ToString();

			if ( IsDigitaxF1 () == true )
			{
				double dPrice = ((double)(cTax.f1_rb.fare)) / 100;
				textPrice.Text = String.Format("{0}",  dPrice);
			}


			Spinner paymentSpinner = (Spinner)addDialog.FindViewById(Resource.Id.spinnerDialogPaymentType);
			var adapter = ArrayAdapter.CreateFromResource ( this, Resource.Array.payment_menu_strings, Android.Resource.Layout.SimpleSpinnerItem );
			adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			paymentSpinner.Adapter = adapter;

			long payment_id = BookingRepository.GetCurrentBookingPaymentId();
			int spinnerId = 0;
			switch (payment_id)
			{
			case 1: spinnerId = 0; break;
			case 2: spinnerId = 1; break;
			case 3: spinnerId = 3; break;
			case 4: spinnerId = 2; break;
			case 5: spinnerId = 4; break;
			default: spinnerId = 0; break;
			}
			paymentSpinner.SetSelection(spinnerId);


			// Sends key 0 to the meter when the dialog opens; handlerEndBooking sends key 4 and
			// then key 0 on Done, or key 4 on cancel.
			if ( IsDigitaxF1 () == true )
			{
				cTax.SendKey( 0, false );
			}

			return ret;
		}


		/// <summary>
		/// Shared by both buttons, told apart by their text. Done stores the end time, price and
		/// payment, tells the meter, marks the car free, forces a status send and reports the job
		/// with both dates. An invoice (payment id 2) with price 0 reopens the dialog instead.
		/// </summary>
		private void handlerEndBooking(object sender, DialogClickEventArgs e)
		{
			AlertDialog dialog = sender as AlertDialog;
			Button btn = dialog.GetButton(e.Which);
			if (btn.Text == this.Resources.GetText(Resource.String.str_done))
			{
				double price = 0;
                EditText priceEdit = (EditText)dialog.FindViewById(Resource.Id.textViewDialogPrice);
				double.TryParse(priceEdit.Text, out price);

				long payment_id = 1; // 1 = cash
				Spinner paymentSpinner = (Spinner)dialog.FindViewById(Resource.Id.spinnerDialogPaymentType);
				int spinnerIndex = paymentSpinner.SelectedItemPosition;
				// Inverse of the mapping in EndBooking: position 2 gives payment id 4 and position
				// 3 gives id 3.
				switch (spinnerIndex)
				{
				case 0: payment_id = 1; break;
				case 1: payment_id = 2; break;
				case 2: payment_id = 4; break;
				case 3: payment_id = 3; break;
				case 4: payment_id = 5; break;
				default: payment_id = 1; break;
				}

				if ( price == 0 && payment_id == 2)
				{
					Toast.MakeText ( this, "Pris måste anges på fakturabokningar!", ToastLength.Long).Show ();
					_player_click.Start ();
					EndBooking ();
					return;
				}

                string strNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
				BookingRepository.UpdateBooking ( "", strNow, price, payment_id, "" );

				if (IsDigitaxF1 () == true)
				{
					cTax.SendBookingID ( BookingRepository.GetCurrentBookingID() );
					cTax.SendKey( 4, false );
					// The 300 ms pauses separate the meter commands; they block the UI thread.
					Thread.Sleep(300);
					cTax.SendPaymentType ( payment_id );
					Thread.Sleep(300);
					cTax.SendKey( 0, false );
				}

				Toast.MakeText ( this, "Avslutar bokningen", ToastLength.Long).Show ();
				_cd._StatusId = 1; // Free

				_dateNextLogin = DateTime.Now + new TimeSpan (0, 0, 0);

				ReloadBooking(null, false);
                _player.Start();

				_sock.SendStartJob ( _cd._Car, BookingRepository.GetCurrentBookingID(), BookingRepository.GetCurrentBookingStartDate(), strNow, price, payment_id, "" );
			}
			else
			{
				if (IsDigitaxF1 () == true)
				{
					cTax.SendKey ( 4, true );
				}
				Toast.MakeText ( this, this.Resources.GetText(Resource.String.str_abort), ToastLength.Short).Show ();
			}
			_DoBeep = false;
		}


		/// <summary>
		/// Print dialog with job print, receipt and cancel. The price field is prefilled only when
		/// the booking price is nonzero. The receipt price is parsed as a whole number, so "120.50"
		/// fails and prints 0. Always returns false.
		/// </summary>
		public bool PrintMenu ()
		{
			bool ret = false;

			AlertDialog.Builder dialog = new AlertDialog.Builder (this);

			dialog.SetView (this.LayoutInflater.Inflate (Resource.Layout.dialog_print, null));
			dialog.Create ();

			dialog.SetMessage (this.Resources.GetText(Resource.String.str_print));

			AlertDialog addDialog = dialog.Show ();

			Button btnPrint = (Button)addDialog.FindViewById(Resource.Id.buttonPrintJob);
			btnPrint.Click += delegate { addDialog.Dismiss (); Print(); };

			EditText textPrice = (EditText)addDialog.FindViewById(Resource.Id.editTextPrice);
			double _dPrice = BookingRepository.GetCurrentBookingPrice();
			if (_dPrice != 0)
			{
				textPrice.Text = System.Convert.ToString(_dPrice);
			}

			Button btnReceipt = (Button)addDialog.FindViewById(Resource.Id.buttonSaveReceipt);
			btnReceipt.Click += delegate 
			{
				EditText priceEdit = (EditText)addDialog.FindViewById(Resource.Id.editTextPrice);
				
				long price = 0;
				long.TryParse(priceEdit.Text, out price);

				addDialog.Dismiss (); 
				PrintReceipt(price);
			};


			Button btnCancel = (Button)addDialog.FindViewById(Resource.Id.buttonCancel);
			btnCancel.Click += delegate { addDialog.Dismiss ();	};


			addDialog.Show ();
			return ret;
		}


		/// <summary>
		/// Driver menu: street pickup, forced next node and a break toggle. The toggle switches
		/// status 3 and 1 and forces an immediate status send. Always returns false.
		/// </summary>
		public bool PopupMenu ()
		{
			bool ret = false;

			AlertDialog.Builder dialog = new AlertDialog.Builder (this);

			dialog.SetView (this.LayoutInflater.Inflate (Resource.Layout.dialog_popup, null));
			dialog.Create ();
			dialog.SetMessage ("Menu");


			AlertDialog addDialog = dialog.Show ();

			Button btnStreet = (Button)addDialog.FindViewById(Resource.Id.buttonStartStreet);
			btnStreet.Click += delegate 
			{ 
				addDialog.Dismiss (); 
				StartBooking (true); 
			};

			Button btnNextNode = (Button)addDialog.FindViewById(Resource.Id.buttonStartEnd);
			btnNextNode.Click += delegate
			{
				addDialog.Dismiss ();
				get_next_node (true);
			};


			Button btnBreak = (Button)addDialog.FindViewById(Resource.Id.buttonBreak);
			if (_cd._StatusId == 3 )
			{
				btnBreak.Text = this.Resources.GetText(Resource.String.str_break_off);
			}
			else
			{
				btnBreak.Text = this.Resources.GetText(Resource.String.str_break_on);
			}
			btnBreak.Click += delegate
			{
				addDialog.Dismiss ();

				if ( _cd._StatusId == 3 )
				{
					_cd._StatusId = 1;
				}
				else
				{
					_cd._StatusId = 3;
				}
				_dateNextLogin = DateTime.Now + new TimeSpan (0, 0, 0);
			};

			Button btnCancel = (Button)addDialog.FindViewById(Resource.Id.buttonCancel);
			btnCancel.Click += delegate { addDialog.Dismiss ();	};


			addDialog.Show ();
			return ret;
		}


		/// <summary>
		/// Opens the start dialog for either a street pickup or the current booking. The booking-id
		/// field is left empty for street pickups, and handlerStartBooking uses it to tell the two
		/// apart. The tariff choice appears only in taximeter mode.
		/// </summary>
		public bool StartBooking ( bool bStreetPickup)
		{
			bool ret = false;

			AlertDialog.Builder dialog = new AlertDialog.Builder (this);

			dialog.SetView(this.LayoutInflater.Inflate(Resource.Layout.dialog_customer, null));
			dialog.Create ();

			dialog.SetPositiveButton ( this.Resources.GetText(Resource.String.str_start), handlerStartBooking);
			dialog.SetNegativeButton ( this.Resources.GetText(Resource.String.str_cancel), handlerStartBooking);

			AlertDialog addDialog = dialog.Show ();

			Button btnHeader = (Button)addDialog.FindViewById(Resource.Id.buttonStartStreet);
			if (bStreetPickup)
			{
				btnHeader.Text = this.Resources.GetText(Resource.String.str_street_pickup);
			}
			else
			{
				btnHeader.Text = this.Resources.GetText(Resource.String.str_pickup);
			}

			if (bStreetPickup)
			{
				EditText textCustomerNo = (EditText)addDialog.FindViewById(Resource.Id.textViewDialogCustomerNo);
				textCustomerNo.Text = _strDefault_customer_no;
			}
			else
			{
				EditText textPrice = (EditText)addDialog.FindViewById(Resource.Id.textViewDialogPrice);		
				textPrice.Text = BookingRepository.GetCurrentBookingPrice().ToString();
			}

			TextView booking_id = (TextView)addDialog.FindViewById(Resource.Id.acceptOrderIdViev);
			if (!bStreetPickup)
			{
				booking_id.Text = BookingRepository.GetCurrentBookingID().ToString();
			}
			else
			{
				booking_id.Text = "";
			}

			Spinner tariffSpinner = addDialog.FindViewById <Spinner> ( Resource.Id.spinnerDialogTariffType );
			TextView textTarTyp = (TextView)addDialog.FindViewById(Resource.Id.textViewDialogPriceTar);

            if (tariffSpinner != null && textTarTyp != null)
            {
                if (IsDigitaxF1())
                {
                    string[] items = { "Tariff 1", "Tariff 2", "Tariff 3", "Tariff 4" };
                    var adapter = new ArrayAdapter<string>(this, Resource.Layout.ListItem, items);
                    adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    tariffSpinner.Adapter = adapter;
                    tariffSpinner.Focusable = true;
                    tariffSpinner.FocusableInTouchMode = true;
                }
                else
                {
                    tariffSpinner.Visibility = ViewStates.Invisible;
                    textTarTyp.Visibility = ViewStates.Invisible;
                }
            }

            btnHeader.RequestFocus(Android.Views.FocusSearchDirection.Up);

			return ret;
		}


		/// <summary>
		/// A nonzero booking id starts that booking; otherwise a street pickup is created from the
		/// current position. In taximeter mode the tariff is sent first as position + 1, so
		/// position 2 selects tariff 3. Both paths set status 2 and force a status send.
		/// </summary>
		private void handlerStartBooking(object sender, DialogClickEventArgs e)
		{
			AlertDialog dialog = sender as AlertDialog;
			Button btn = dialog.GetButton(e.Which);
			if (btn.Text == this.Resources.GetText(Resource.String.str_start))
			{
				long nBookingid;
				TextView booking_id = (TextView)dialog.FindViewById(Resource.Id.acceptOrderIdViev);		
				long.TryParse(booking_id.Text, out nBookingid);

                string note = "";
                EditText noteEdit = (EditText)dialog.FindViewById(Resource.Id.textViewDialogCustomerNo);		
				note= noteEdit.Text;

                double price = 0;
                EditText priceEdit = (EditText)dialog.FindViewById(Resource.Id.textViewDialogPrice);		
				double.TryParse(priceEdit.Text, out price);

                string note2 = "";
                EditText note2Edit = (EditText)dialog.FindViewById(Resource.Id.textViewDialogCost);		
                note2 = note2Edit.Text;
            
				var strNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm");

				Spinner tariffSpinner = dialog.FindViewById <Spinner> ( Resource.Id.spinnerDialogTariffType );
				if (tariffSpinner != null)
				{
                    if (IsDigitaxF1())
                    {
					    long tariff_id = tariffSpinner.SelectedItemPosition + 1;
					    cTax.Send("BT", "", (byte)tariff_id, 0xff, 0xFFFFFFFF);
                    }
				}


                // The booking keeps its price from the dialog; -1 is passed as the payment id and
                // note2 goes with the start time.
                if (nBookingid > 0)
                {
					BookingRepository.UpdateBooking ( strNow, "", price, -1, note2);
					Toast.MakeText ( this, this.Resources.GetText(Resource.String.str_pickup), ToastLength.Long).Show ();
					ReloadBooking(null, false);
					_player.Start();

					_sock.SendStartJob ( _cd._Car, BookingRepository.GetCurrentBookingID(), strNow, "", BookingRepository.GetCurrentBookingPrice(), BookingRepository.GetCurrentBookingPaymentId(), note2 );                    
                }
                else // street pickup
                {
					Toast.MakeText ( this, this.Resources.GetText(Resource.String.str_street_pickup_start), ToastLength.Long).Show ();

					// Without a fix the pickup is recorded at 0,0 with address "?".
					double my_lat = 0;
					double my_lon = 0;
					string strText = "?";
					if (_cd._currentLocation != null )
					{
						my_lat = _cd._currentLocation.Latitude;
						my_lon = _cd._currentLocation.Longitude;

						strText = GetCurrentAdress( my_lat, my_lon);
					}

					long _id = BookingRepository.CreateStreetPickup (_cd._Car, note, price, my_lat, my_lon, strText, strNow, note2);

					_sock.CreateStreetPickup (_cd._Car, _id, strNow, strText, my_lat, my_lon, price, 1, note, _strDefault_customer_car_type_id, note2 );

					// Refreshes the pass list and shows the first pass's bookings so the new
					// pickup appears.
					ReloadHistory(null, false);
					history_selected ( 0 );
					
                }
          
				_cd._StatusId = 2; // busy
				_dateNextLogin = DateTime.Now + new TimeSpan (0, 0, 0);

				ReloadBooking(null, false);
                _player.Start();
			}
			else
			{
				Toast.MakeText ( this, this.Resources.GetText(Resource.String.str_abort), ToastLength.Short).Show ();
			}

			_DoBeep = false;
		}


		/// <summary>
		/// Flag 3 or 999 bookings ask the server for node coordinates; others choose between the
		/// booking's pickup and delivery coordinates.
		/// </summary>
		private void get_navigate()
		{
			_navLat = 0;
			_navLat = 0;

			long ftj_flag = BookingRepository.GetCurrentBookingFtjFlag();

			if ( ftj_flag == 3 || ftj_flag == 999)
			{
				ChooseNavigatePlanet();
			}
			else 
			{
				ChooseNavigate();
			}
		}


		private bool ChooseNavigate()
		{
			bool ret = false;

			AlertDialog dialog = new AlertDialog.Builder(this).Create();
			dialog.SetTitle(this.Resources.GetText(Resource.String.str_navigate));
			string strText = this.Resources.GetText(Resource.String.str_navigate_choose);
			dialog.SetMessage(strText);


			dialog.SetButton(this.Resources.GetText(Resource.String.str_navigate_delivery), handlerEndNavigate );
			dialog.SetButton2(this.Resources.GetText(Resource.String.str_navigate_pickup), handlerEndNavigate );
			dialog.Show();

			return ret;
		}


		/// <summary>
		/// The repository fills the target by ref, and navigation starts only when it reports
		/// coordinates. The button text decides which pair is used.
		/// </summary>
		private void handlerEndNavigate(object sender, DialogClickEventArgs e)
		{
			AlertDialog dialog = sender as AlertDialog;
			Button btn = dialog.GetButton(e.Which);
			if (btn.Text == this.Resources.GetText(Resource.String.str_navigate_pickup) ) 
			{
				if (BookingRepository.GetCurrentBookingLatLon (ref _navLat, ref _navLon))
				{
							Navigate( 0 );
						}
			}

			if (btn.Text == this.Resources.GetText(Resource.String.str_navigate_delivery) ) 
			{
				if (BookingRepository.GetCurrentBookingDestLatLon (ref _navLat, ref _navLon))
				{
							Navigate( 0 );
						}
			}

			_DoBeep = false;
		}


		/// <summary>
		/// Node dialog: the map button skips the server and opens the map at the current position
		/// (node -1). The picker allows nodes 1–50 and starts at the current node, or 1 when there
		/// is none. Always returns false.
		/// </summary>
		private bool ChooseNavigatePlanet ()
		{
			bool ret = false;

			AlertDialog.Builder dialog = new AlertDialog.Builder (this);
			dialog.SetView (this.LayoutInflater.Inflate (Resource.Layout.dialog_NAV, null));
			dialog.Create ();
			dialog.SetMessage (this.Resources.GetText(Resource.String.str_navigate));

			dialog.SetPositiveButton ( base.GetText(Resource.String.str_navigate), handlerEndNavigatePlanet);
			dialog.SetNegativeButton ( this.Resources.GetText(Resource.String.str_cancel), handlerEndNavigatePlanet);


			AlertDialog addDialog = dialog.Show ();

			Button btnStreet = (Button)addDialog.FindViewById(Resource.Id.buttonNavigateGoogle);
			btnStreet.Click += delegate 
			{ 
				addDialog.Dismiss (); 

				Navigate(-1);
			};


			int nCurrentNode = BookingRepository.GetCurrentNode();
			if (nCurrentNode <= 0)
				nCurrentNode = 1;

			NumberPicker nodePicker = (NumberPicker)addDialog.FindViewById(Resource.Id.numberPickerNodeId);

			nodePicker.MinValue = 1;
			nodePicker.MaxValue = 50;
			nodePicker.Value = nCurrentNode;

			return ret;

		}


		/// <summary>
		/// Sends code "5020" with the booking id and the picked node. The PX reply handled in
		/// ParseCommand stores the coordinates and starts navigation. The status send waits 4 s.
		/// </summary>
		private void handlerEndNavigatePlanet(object sender, DialogClickEventArgs e)
		{
			AlertDialog dialog = sender as AlertDialog;
			Button btn = dialog.GetButton(e.Which);
			if (btn.Text == this.Resources.GetText(Resource.String.str_navigate)) 
			{
				NumberPicker nodePicker = (NumberPicker)dialog.FindViewById(Resource.Id.numberPickerNodeId);

				Toast.MakeText ( this, "Kontaktar Planet. Koordinater begärs. Vänta...", ToastLength.Long).Show ();
				_sock.SendPlanet(_cd._Car, "5020", BookingRepository.GetCurrentBookingID(), nodePicker.Value);

				_dateNextLogin = DateTime.Now + new TimeSpan (0, 0, 4); // +4secs
			}
			else
			{
				Toast.MakeText ( this, this.Resources.GetText(Resource.String.str_abort), ToastLength.Short).Show ();
			}

			_DoBeep = false;
		}


		/// <summary>
		/// Creates the accept dialog once and sets its deadline. Later calls only refresh the text
		/// and ids, so orders arriving while it is open join the same dialog. A reject button
		/// exists only when bSendAccept is true and the flag is not 3. Message-driven calls get an
		/// info button instead.
		/// </summary>
		public void accept_order ( bool bSendAccept = true )
		{			
			_DoBeep = true;

			if ( _dialog_accept == null )
			{
				_dateAccept = DateTime.Now + TimeSpan.FromSeconds ( _lAcceptTime );

				var dialog = new AlertDialog.Builder(this);

				dialog.SetView(this.LayoutInflater.Inflate(Resource.Layout.dialog_accept, null));
				dialog.Create ();

				dialog.SetTitle(this.Resources.GetText(Resource.String.str_new_order));
				dialog.SetIcon(Resource.Drawable.secure);


				long ftj_flag = BookingRepository.GetCurrentBookingFtjFlag();

				if (bSendAccept)
				{
					dialog.SetPositiveButton(this.Resources.GetText(Resource.String.str_done), handlerAcceptBooking);

					if ( ftj_flag != 3 )
					{
						dialog.SetNegativeButton(this.Resources.GetText(Resource.String.str_reject), handlerAcceptBooking); 
					}
				}
				else
				{
					dialog.SetPositiveButton(this.Resources.GetText(Resource.String.str_info_pickup), handlerAcceptBooking); 
				}


				_dialog_accept = dialog.Show();

				TextView textView = (TextView)_dialog_accept.FindViewById(Android.Resource.Id.Message);
				if (textView != null)
				{
					textView.SetTextSize (Android.Util.ComplexUnitType.Sp, 18);
				}
			}

			if (_dialog_accept != null)
			{
				TextView order_text = (TextView)_dialog_accept.FindViewById(Resource.Id.acceptOrderTextViev);
				order_text.Text = BookingRepository.GetAcceptText();

				TextView order_id = (TextView)_dialog_accept.FindViewById(Resource.Id.acceptOrderIdViev);
				order_id.Text = "";

				List<long> list = BookingRepository.GetAcceptId ();
				// Ids are joined with commas, e.g. [12, 15] gives "12,15".
				for (int i = 0; i < list.Count (); ++i) {
					if (i != 0) {
						order_id.Text = order_id.Text + ",";
					}
					order_id.Text = order_id.Text + list [i];
				}
			}
		}


		/// <summary>
		/// Closes and forgets the dialog before anything else, so a new order can open a fresh one.
		/// Each pending id is sent as accepted or rejected. Rejected bookings are deleted; accepted
		/// ones become current.
		/// </summary>
		private void handlerAcceptBooking(object sender, DialogClickEventArgs e)
		{
			AlertDialog dialog = sender as AlertDialog;
			Button btn = dialog.GetButton(e.Which);
			TextView order_id = (TextView)dialog.FindViewById(Resource.Id.acceptOrderIdViev);

			_dialog_accept.Dismiss ();
			_dialog_accept = null;
			_DoBeep = false;


			bool bAccept = true;
			var strToast = "";
			// The reject label may carry a countdown such as "Reject [12]", so only its prefix is
			// compared. Any other button, including the info button, leaves bAccept true.
			var strReject = this.Resources.GetText (Resource.String.str_reject);

			if ( btn.Text == this.Resources.GetText(Resource.String.str_done)) 
			{
				bAccept = true;
				strToast = this.Resources.GetText(Resource.String.str_accept);
			}
			else if (btn.Text.Length >= strReject.Length && btn.Text.Substring (0, strReject.Length) == strReject )
			{
				bAccept = false;
				strToast = this.Resources.GetText(Resource.String.str_reject2);
			}

			List <long> list = BookingRepository.GetAcceptId ();
			for ( int i = 0; i < list.Count(); ++i )
			{
				_sock.SendAccept (_cd._Car, bAccept, list[i], 0, _cd._Driver);
			}

			if (bAccept == false)
			{
				BookingRepository.DeleteAcceptBookings ();
			}
			else
			{
				BookingRepository.SetCurrentAcceptBooking ();
			}

			ReloadBooking (null, false);
			BookingRepository.ClearAcceptLists ();
			Toast.MakeText ( this, strToast, ToastLength.Short).Show ();
		}


		/// <summary>
		/// Runs on the UI thread every tick while a dialog exists. Each tick writes the remaining
		/// seconds into the reject label. At the deadline it clicks reject, so the booking is
		/// rejected through handlerAcceptBooking. A dialog without a visible reject button never
		/// times out.
		/// </summary>
		public void ControlAcceptTimeout()
		{
			if (_dialog_accept != null && _dialog_accept.IsShowing == true)
			{
				DateTime dateNow = DateTime.Now;

				Button btnReject = _dialog_accept.GetButton((int)DialogButtonType.Negative);
				if (btnReject != null && btnReject.Visibility != ViewStates.Gone && btnReject.Visibility != ViewStates.Invisible )
				{
					TimeSpan ts = _dateAccept - dateNow;
					if ( ts.TotalSeconds > 0 )
					{
						string strTimeText = string.Format("{0} [{1}]", this.Resources.GetText(Resource.String.str_reject), (int)ts.TotalSeconds);
						btnReject.Text = strTimeText;
					}
					else
					{
						btnReject.PerformClick();
					}
				}
			}
		}


		/// <summary>
		/// Only bookings the repository knows (non-empty text) are deleted and shown. The alert
		/// repeats until the driver presses OK.
		/// </summary>
		public void delete_order(long id)
		{
			string strText = BookingRepository.GetBookingTextShort(id);
			if ( strText != "")
			{
				_DoBeep = true;

				strText=strText.Replace("<b>", "");
				strText=strText.Replace("</b>", "");

				BookingRepository.DeleteBooking ( id, false );

				AlertDialog del = new AlertDialog.Builder(this).Create();
				del.SetTitle(this.Resources.GetText(Resource.String.str_delete));
				del.SetMessage(strText);

				del.SetButton("Ok", handlerDeleteOrder );
				del.Show();
			}
		}


		private void handlerDeleteOrder(object sender, DialogClickEventArgs e)
		{
			_DoBeep = false;

			AlertDialog dialog = sender as AlertDialog;
			Button btn = dialog.GetButton(e.Which);

			Toast.MakeText ( this, this.Resources.GetText(Resource.String.str_delete), ToastLength.Short).Show ();
		}


		public void clear_history()
		{
			AlertDialog del = new AlertDialog.Builder(this).Create();
			del.SetTitle(this.Resources.GetText(Resource.String.str_clear_history));
			del.SetMessage(this.Resources.GetText(Resource.String.str_clear_history2));

			del.SetButton(this.Resources.GetText(Resource.String.str_yes), handlerClearHistory );
			del.SetButton2(this.Resources.GetText(Resource.String.str_no), handlerClearHistory );
			del.Show();
		}


		/// <summary>
		/// Yes clears the booking database. It reloads the stored preferences, resets the last
		/// message id to 0 and saves, then empties both history lists.
		/// </summary>
		private void handlerClearHistory(object sender, DialogClickEventArgs e)
		{
			AlertDialog dialog = sender as AlertDialog;
			Button btn = dialog.GetButton(e.Which);

			if (btn.Text == this.Resources.GetText(Resource.String.str_yes)) 
			{
				BookingRepository.ClearDatabase ();

				_cd.LoadPreferences ();
				_cd._LastMessageId = 0;
				_cd.SavePreferences ();

				ReloadHistory (null, false);
				history_selected ( 0 );

				Toast.MakeText ( this, this.Resources.GetText(Resource.String.str_clear_history_done), ToastLength.Short).Show ();
			}
		}


        /// <summary>
        /// Calls DoQuit without a dialog, so pressing the button in the problem dialog ends the
        /// process.
        /// </summary>
        private void handlerQuit(object sender, DialogClickEventArgs e)
        {
            DoQuit (this.Resources.GetText (Resource.String.str_exit));
        }


		private void spinner_ItemSelected ( object sender, AdapterView.ItemSelectedEventArgs e ) 
		{
			Spinner spinner = (Spinner)sender;
			var toast = string.Format ( "The printer is {0}" , spinner.GetItemAtPosition ( e.Position ) );
		}


		/// <summary>
		/// 9999 is the payment app's result; its extras are read and nothing else happens. A chosen
		/// printer is stored and Print runs straight away. A chosen serial device is stored and
		/// connected.
		/// </summary>
		protected override void OnActivityResult ( int requestCode, Result resultCode, Intent data )
		{    
            if (requestCode == 9999 && data != null)
            {
				var requestStatus = data.Extras.GetString("requestStatus");
				var responseCode = data.Extras.GetString("responseCode");
				var responseData = data.Extras.GetString("responseData");

				var responseDataAmount = data.Extras.GetString("responseDataAmount");
				var responseDataTime = data.Extras.GetString("responseDataTime");
				var responseDataSubject = data.Extras.GetString("responseDataSubject");

				return;
           }

			switch (requestCode) 
			{
			case REQUEST_CONNECT_DEVICE:
				{
					if (resultCode == Result.Ok) {
						_cd._PrinterAdress = data.Extras.GetString("device_address");
						_cd.SavePreferences ();
						Print (); 
					}
					break;
				}
			case REQUEST_CONNECT_SERIAL_DEVICE:
				{
					if (resultCode == Result.Ok) {
						_cd._SerialAdress = data.Extras.GetString("device_address");
						_cd.SavePreferences ();
						cTax.Connect (_cd._SerialAdress);
					}
					break;
				}
			case REQUEST_ENABLE_BT:
				{
					if (resultCode == Result.Ok) {
						
						Toast.MakeText (this, "BT enabled", ToastLength.Short).Show ();
						// Bluetooth is now Enabled
					} else {
						Toast.MakeText (this, "BT not enabled", ToastLength.Short).Show ();
						// User did not enable Bluetooth or an error occurred
					}
					break;
				}
			}
		}


		/// <summary>
		/// Losing the location provider shows the quit dialog.
		/// </summary>
		public void OnProviderDisabled ( string provider )
		{
			{
				_locationManager.GetGpsStatus ( null );
				DoQuit(this.Resources.GetText (Resource.String.str_no_GPS), true);
			}
		}


		public void OnProviderEnabled ( string provider )
		{
			Toast.MakeText ( this, "GPS Enabled!", ToastLength.Long ).Show();
        }


		/// <summary>
		/// An Available status also refreshes the GPS timestamp, as a fix does.
		/// </summary>
		public void OnStatusChanged (string provider, Availability status, Bundle extras)
		{
			if ( status == Availability.Available )
			{
				_dateGPS = DateTime.Now;
			}
		}


		/// <summary>
		/// Asks for fine accuracy with bearing and speed and takes the first enabled matching
		/// provider. An empty provider tells OnCreate to quit.
		/// </summary>
		void InitializeLocationManager ()
		{
			_locationManager = (LocationManager)GetSystemService ( LocationService );
			Criteria criteriaForLocationService = new Criteria
				{
					Accuracy = Accuracy.Fine,
					PowerRequirement = Power.NoRequirement,
					AltitudeRequired = false,
					BearingRequired = true,
					SpeedRequired   = true,
					CostAllowed     = true
				};

			IList<string> acceptableLocationProviders = _locationManager.GetProviders ( criteriaForLocationService, true);

			if (acceptableLocationProviders.Any ())
			{
				_locationProvider = acceptableLocationProviders.First();
			}
			else
			{
				_locationProvider = string.Empty;
			}
		}


		/// <summary>
		/// Returns "street_number_locality" from the first of up to ten geocoder results, e.g.
		/// "Main_12_Town". With no result each part stays "?". On an exception a toast is shown and
		/// "?_?_?" is returned.
		/// </summary>
		private string GetCurrentAdress( double lat, double lon )
		{
			string strGata = "?";
			string strNr = "?";
			string strOrt = "?";

			try 
			{
				Geocoder geocoder = new Geocoder(this);
				IList<Android.Locations.Address> addressList = geocoder.GetFromLocation(lat, lon, 10);
				Android.Locations.Address address = addressList.FirstOrDefault();
				if (address != null)
				{
					strGata = address.Thoroughfare;
					strNr = address.SubThoroughfare;
					strOrt = address.Locality;
				}
			}
			catch ( System.Exception ex) 
			{
				Toast.MakeText ( this, ex.ToString(), ToastLength.Long ).Show();
			}

			return string.Format ("{0}_{1}_{2}", strGata, strNr, strOrt);
		}


		/// <summary>
		/// Runs on the timer thread, so every view change goes through RunOnUiThread. The block is
		/// split into CRLF lines, each line into ";;" fields, and lines with fewer than two fields
		/// are skipped. Each known command in field 0 updates state or the repository. Always
		/// returns 0.
		/// </summary>
		private int ParseCommand( string str )
		{
            int ret = 0;

			string[] strArray = Regex.Split(str, "\r\n");

            int nLen = strArray.Count();
			for ( int i = 0; i < nLen; ++i )
			{
				string[] strCmdArr = Regex.Split(strArray[i], ";;");
				int nCmdLen = strCmdArr.Count ();

				if (nCmdLen >= 2)
				{
					if ( strCmdArr [0] == "D1")
					{
						// D1 is the login reply. A schedule of 0 or less means the login was
						// refused (AVAIALABLE). A positive one stores the driver name, marks BUSY,
						// sets the car free, forces a status send, adds the info tab, tells the
						// meter and fetches zones. CommandTimer completes either case on the next
						// tick.
						long nSchedule = long.Parse(strCmdArr [1]);

						old_state = state;

						if (nSchedule <= 0)
						{
							state = (int)State.AVAIALABLE;
						}
						else
						{
							_strDriverName = nCmdLen > 2 ? strCmdArr[2] : "";
							state = (int)State.BUSY;

							_cd._StatusId = 1;
							_dateNextLogin = DateTime.Now + new TimeSpan (0, 0, 0);

							if (!_bHideInfo)
							{
								RunOnUiThread(() =>
								{
									if ( _bInfoTabAdded == false )
									{
										ActionBar.AddTab(_pager.GetViewPageTab(ActionBar, "Info", Resource.Drawable.ic_info));
									}
									_bInfoTabAdded = true;
								});
							}

							if (IsDigitaxF1())
							{
								cTax.Send("OT", _cd._Driver, 0, 0xFF, 0xFFFFFFFF);
							}

							RunOnUiThread (() => 
								{
									Toast.MakeText ( this, this.Resources.GetText (Resource.String.str_loading), ToastLength.Short ).Show();
									if ( _zones.FetchZones(_cd._SystemId, _strVersion, true) <= 0 )
									{
										Toast.MakeText ( this, _zones._strError, ToastLength.Short ).Show();
									}
								});
						}
					}

					// T0 needs at least seven fields: field 6 is the default customer number,
					// field 4 the accept timeout in seconds. Customer details are requested at
					// once.
					if ( strCmdArr [0] == "T0" && nCmdLen > 6)
					{
						_strDefault_customer_no = strCmdArr [6];

						int.TryParse(strCmdArr [4], out _lAcceptTime);

						_sock.SendGetCustInfo ( _cd._Car, _strDefault_customer_no, "", "" );
                    }

					// S1 field 3 toggles soft busy. "1" moves a free car (1) to 5 and forces a
					// status send; "0" moves 5 back to 1. CommandTimer reports 5 to the server as
					// 1.
					if ( strCmdArr [0] == "S1" && nCmdLen > 3 )
					{
						if ( strCmdArr [3] == "1" )
						{
							if ( _cd._StatusId == 1 )
							{
								_cd._StatusId = 5;

								_dateNextLogin = DateTime.Now + new TimeSpan (0, 0, 0);
							}
						}
						else if ( strCmdArr [3] == "0" )
						{
							if ( _cd._StatusId == 5 )
							{
								_cd._StatusId = 1; // Free
							}
						}
					}
				
					// CA needs at least nine fields; field 1 is the customer name and field 6 the
					// car type id used for street pickups.
					if ( strCmdArr [0] == "CA" && nCmdLen > 8 )
					{
					    _strDefault_customer_name = strCmdArr[1];
                         _strDefault_customer_car_type_id = strCmdArr [6];
					}


					// T3 and D3 carry an order. If the repository accepts it for this car, the UI
					// plays the alert, redraws and opens or refreshes the accept dialog.
					if (strCmdArr [0] == "T3" || strCmdArr [0] == "D3")
					{
						if (BookingRepository.ParseOrder (strArray [i],  _cd._Car) > 0)
						{
							state = (int)State.NOT_IN_USE;

							RunOnUiThread (() => 
								{
									_player.Start ();
									ReloadBooking (null, false);
									ReloadHistory (null, false);
									accept_order ( true );
							});
						}
						else
						{
							// A rejected order is re-split as one field list and needs at least 29
							// fields. The car id in field 1 loses a leading T or D ("T123" becomes
							// "123") and is reported back as a wrong car.
							string[] strArray2 = Regex.Split(str, ";;");
							int nLen2 = strArray2.Count ();

							if (strArray2[0] == "T3" || strArray2[0] == "D3")
							{
								if (nLen2 >= 29)
								{
									string strWrongCarId = strCmdArr[1];
									if (strWrongCarId [0] == 'T' || strWrongCarId[0] == 'D')
									{
										strWrongCarId = strWrongCarId.Substring(1);
									}

									_sock.SendWrongCar(_cd._Car, strWrongCarId);
								}
							}
						}

						_strLastCommand=str;
					}

					// YN is a remote answer for the open accept dialog: "1" clicks accept and "2"
					// clicks reject. Any other answer only shows the toast.
					if ( strCmdArr [0] == "YN" && nCmdLen >= 3 )
					{
						string strBeeperCar = strCmdArr[1];
						string strAnswer = strCmdArr [2];

						if (strBeeperCar [0] == 'T' || strBeeperCar [0] == 'D')
						{
							strBeeperCar = strBeeperCar.Substring (1);
						}

						RunOnUiThread (() => 
							{
								Toast.MakeText ( this, "Beeper Answer...", ToastLength.Short ).Show();

							    if (_dialog_accept != null && _dialog_accept.IsShowing == true)
								{
									if ( strAnswer == "1" )
									{
										_dialog_accept.GetButton((int)DialogButtonType.Positive).PerformClick();
									}

									if ( strAnswer == "2" )
									{
										_dialog_accept.GetButton((int)DialogButtonType.Negative).PerformClick();
									}
								}
							});
					}

                    // X3 links a local booking id to the server's booking number when both parse
                    // as positive, then redraws the booking page.
                    if (strCmdArr[0] == "X3" && nCmdLen > 2)
                    {
                        long order_booking_id = 0;
                        long order_booking_system_id = 0;
                        long.TryParse(strCmdArr[1], out order_booking_id);
                        long.TryParse(strCmdArr[2], out order_booking_system_id);

                        if (order_booking_id > 0 && order_booking_system_id > 0)
                        {
                            BookingRepository.SetRealBookingNumber(order_booking_id, order_booking_system_id);

						RunOnUiThread (() => 
							{
								ReloadBooking ( null, false );
							});
                        }
                    }

                    // TX deletes the booking with the given id. The deletion and alert run on the
                    // UI thread, and nothing happens for an id of 0 or less.
                    if (strCmdArr[0] == "TX")
                    {
                        if (strCmdArr.Count() >= 2)
                        {
                            long booking_id = 0;

                            long.TryParse(strCmdArr[1], out booking_id);

						    state = (int)State.NOT_IN_USE;

						    if (booking_id > 0)
						    {
							    RunOnUiThread (() =>
									{
										delete_order ( booking_id );
										ReloadBooking (null, false);
										ReloadHistory (null, false);
									});
						    }
                        }
                    
						_strLastCommand=str;
					}


					// V2 is a message. A positive id becomes the last message id and is saved, so
					// later status packets carry it. If the message asks for acceptance, the
					// accept dialog opens with only an info button.
					if ( strCmdArr [0] == "V2" )
					{
						bool bAccept = false;
						long order_id = BookingRepository.ParseMessage ( strArray[i], ref bAccept );

						if (order_id > 0)
						{
							_cd._LastMessageId = order_id;
							RunOnUiThread (() => { SavePreferences (); });
						}

						state = (int)State.NOT_IN_USE;

						RunOnUiThread (() => 
							{
								_player.Start ();
								ReloadBooking (null, false);
								ReloadHistory (null, false);

								if (bAccept == true)
								{
									accept_order(false);
								}
							});

						_strLastCommand=str;
					}


					// PX carries coordinates parsed with the invariant culture, so "59.33" works
					// under any locale. They are stored on the booking and navigation starts.
					if ( strCmdArr [0] == "PX" && nCmdLen > 1 )
					{
						if (nCmdLen >= 3)
						{
							_navLat = double.Parse ( strCmdArr [1], CultureInfo.InvariantCulture.NumberFormat);
							_navLon = double.Parse ( strCmdArr [2], CultureInfo.InvariantCulture.NumberFormat);

									BookingRepository.UpdateLatLon (_navLat, _navLon);

							RunOnUiThread (() =>
									{
										Navigate(0);
									});
						}

						_strLastCommand=str;
					}


					// S5 hands the whole block to the info adapter, only once the info list view
					// exists.
					if ( strCmdArr [0] == "S5" )
					{
						if ( nCmdLen >= 2 && infoListView != null )
						{
							RunOnUiThread (() => 
								{
									if ( _infoadapter != null )
									{
										_infoadapter.Parse(str);
									}
								});
						}

						_strLastCommand=str;
					}
				}
			}

			return ret;
		}


		/// <summary>
		/// Runs on a timer thread once per second. The timer is off until finally, so a tick slowed
		/// by synchronous network calls never overlaps the next. The order matters: state
		/// transitions come before the status send, so a login completed this tick is reported in
		/// the same pass.
		/// </summary>
		public void CommandTimer(object source, ElapsedEventArgs e)
		{
			_timer.Enabled = false;
			try
			{

			var now = DateTime.Now;

			// Redraws the status bar when the login state or car status changed since the last
			// tick.
			if ( state != old_state || _cd._StatusId != old_car_state )
			{
				RunOnUiThread (() => { UpdateStatusBar () ; });
			}

			old_car_state = _cd._StatusId;


			// Counts down from 3 after a next-node request and re-enables the start/end button
			// when it reaches 0.
			if (counter_hide_next_node > 0 )
			{
				counter_hide_next_node--;
				if (counter_hide_next_node <= 0 )
				{
					RunOnUiThread (() => 
						{
							Android.Views.View v = _adaptor.GetItem(1).View;
							if ( v != null )
							{
								Android.Widget.Button buttonBook = v.FindViewById<Android.Widget.Button>(Resource.Id.buttonStartEnd);
								buttonBook.Enabled = true;
							}
						});
				}
			}

			if (_dialog_accept != null)
			{
				RunOnUiThread (() => 
					{
						ControlAcceptTimeout ();
					});
			}

			// While _DoBeep is set the alert replays every sixth tick, about every six seconds.
			if (_DoBeep == true && _player != null)
			{
				nBeepTicker++;
				if (nBeepTicker % 6 == 0)
					_player.Start ();
			}

			if (state != (int)State.UNKNOWN)
			{
				TimeSpan ts = now - this._lastActionDateTime;
				// 3600 × 15 = 54000 s without any touch logs the driver out, closes the socket and
				// skips the rest of this tick.
				if (ts.TotalSeconds > 3600 * 15) // 15 hours
				{
					CloseNotification ();

					state = (int)State.UNKNOWN;
					_strDriverName="";
					_strSystem="";
		
					RunOnUiThread (() => 
						{
							UpdateStatusBar ();
							Toast.MakeText ( this, this.Resources.GetText(Resource.String.str_not_logged_in), ToastLength.Long).Show ();
							ReloadLogin(null, false);
						});

					_sock.Close ();

					_timer.Enabled = true;

					return;
				}
			}

			string str = "";
			// A refused login (D1 with no schedule) returns to UNKNOWN with status 0 and a toast.
			if ( old_state < (int)State.AVAIALABLE && state == (int)State.AVAIALABLE )
			{
				state = (int)State.UNKNOWN;
				old_state = state;
				_cd._StatusId = 0;

				RunOnUiThread (() => 
					{
						Toast.MakeText ( this, this.Resources.GetText(Resource.String.str_not_logged_in2), ToastLength.Long).Show ();
					});
			}

			// An accepted login moves BUSY to BREAK, the logged-in state, and sets the car free.
			// Zone and tariff checksums decide whether the lists are downloaded again; the
			// downloads run on the UI thread before the login page and booking page are redrawn.
			if ( old_state <= (int)State.BUSY && state == (int)State.BUSY )
			{
				old_state = state;

				state = (int)State.BREAK;

				_cd._StatusId = 1;

				bool bFetchZones = false;
				bool bFetchTariffs = false;

				if (!_bHideInfo && _zones != null)
				{
					var md = _zones.FetchMD5 (_cd._SystemId, _strVersion);
					if (md != _cd._strMD5Zones)
					{
						bFetchZones = true;
					}
					_cd._strMD5Zones = md;
				}

				var md_Tariffs = _tariffs.FetchMD5 (_cd._SystemId, _strVersion);
				if (md_Tariffs != _cd._strMD5Zones)
				{
					bFetchTariffs = true;
				}


				RunOnUiThread (() => 
					{
						if (bFetchZones)
						{
							Toast.MakeText ( this, this.Resources.GetText (Resource.String.str_loading), ToastLength.Short).Show ();
							if ( _zones.FetchZones(_cd._SystemId, _strVersion, true) <= 0 )
							{
								Toast.MakeText ( this, _zones._strError, ToastLength.Short).Show ();
							}
						}

						if (bFetchTariffs)
						{
							Toast.MakeText ( this, this.Resources.GetText (Resource.String.str_loading2), ToastLength.Short).Show ();

							if ( _tariffs.FetchTariffs(_cd._SystemId, _strVersion, true) <= 0 )
							{
								Toast.MakeText ( this, _tariffs._strError, ToastLength.Short).Show ();
							}
						}

						UpdateStatusBar ();
						Toast.MakeText ( this, "Login Ok!", ToastLength.Long).Show ();
						ReloadLogin(null, false);
						ReloadBooking (null, false);
					});

			}


			// The status packet goes out when the deadline has passed, or every 15 ticks while
			// logged in. The deadline then moves one hour ahead as a fallback. Soft busy (5) is
			// reported as free (1).
			bool bSend = false;
			if (now > _dateNextLogin)
			{
				bSend = true;
			}

			m_TimerCounter++;
			if ( (state >= (int)State.BREAK  && m_TimerCounter % 15 == 0) || bSend)
			{
				_dateNextLogin = now + new TimeSpan (1, 0, 0); // +1h safety!

				long ncarSendStatusId = _cd._StatusId;
				if (ncarSendStatusId == 5)
				{
					ncarSendStatusId = 1;
				}

				_sock.Login (_cd._Car, _cd._Driver, _cd._Password, _cd._currentLocation, _cd._LastMessageId, _strVersion, ncarSendStatusId);

				RunOnUiThread (() => 
					{
						UpdateStatusBar ();
					});
			}

			// Every 60 ticks while logged in, the init request is repeated until a default
			// customer is known, then customer info until its name arrives.
			if (state >= (int)State.BREAK && m_TimerCounter % 60 == 0 )
			{
				if (_strDefault_customer_no == "")
				{
				    _sock.SendInit(_cd._Car, _strVersion, _cd._SystemId);
				}
				else
				{
					if (_strDefault_customer_name == "")
					{
						_sock.SendGetCustInfo ( _cd._Car, _strDefault_customer_no, "", "" );
					}
				}
			}

			// Every second tick in taximeter mode: "RG" every fourth tick while no driver is
			// logged on the meter, otherwise "RB" every second tick. The status bar is redrawn and
			// any meter toast shown.
			if ( IsDigitaxF1 () && m_TimerCounter % 2 == 0 )
			{
				_dateTAX = cTax._dateTAX;

				if (cTax.f1_rg.driver <= 0)
				{
					if ( m_TimerCounter % 4 == 0 )
					{
						cTax.Send ( "RG", "", 0, 0xFF, 0xffffffff );
					}
				}
				else
				{
					cTax.Send ( "RB", "", 0, 0xFF, 0xffffffff );
				}

				RunOnUiThread (() => 
					{
						UpdateStatusBar ();
						if (cTax._strToast != "")
						{
							Toast.MakeText ( this, cTax._strToast, ToastLength.Long).Show ();
						}
					});

				// A finished shift readout is uploaded, cleared locally and on the meter, and the
				// empty button is enabled again.
				if (cTax._strBase64Shift != "")
				{
					_sock.SendShiftData ( _cd._Car, cTax._lShiftId, cTax._strBase64Shift, cTax._strTaximeterVersion, cTax._strTaximeterSubVersion);
					
					cTax._strBase64Shift = "";
					cTax._lShiftId = 0;
					cTax.SendClearShift ( 0 );

					RunOnUiThread (() => 
						{
							Android.Views.View v = _adaptor.GetItem(0).View;
							if ( v != null )
							{
								Android.Widget.Button buttonEmpty = v.FindViewById <Android.Widget.Button> (Resource.Id.buttonEmpty);		
								buttonEmpty.Enabled=true;
							}
						});
				}
			}

			// Any text from the socket refreshes the server timestamp and goes to ParseCommand;
			// the raw text is also logged.
			string strRead = _sock.GetCommand ();
			if (strRead != "")
			{
				_dateSYS = DateTime.Now;
				int ntransfered = ParseCommand(strRead);

				str = str + strRead;
				str = str + "";
			}


			if (str != "")
			{
				Log.Info("driverApp", str);
			}

			}
			finally
			{
				_timer.Enabled = true;
			}
		}


		/// <summary>
		/// With a printer or taximeter configured (id above 0) and Bluetooth off, asks the user to
		/// turn Bluetooth on; the answer is shown in OnActivityResult.
		/// </summary>
		protected override void OnStart()
		{
            base.OnStart();

            if ( (_cd._PrinterId > 0) && (bluetoothAdapter != null) )
            {
                if (!bluetoothAdapter.IsEnabled)
                {
                    Intent enableIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
                    StartActivityForResult(enableIntent, REQUEST_ENABLE_BT);
                }
            }
		}


		/// <summary>
		/// Saves the login fields whenever the activity leaves the foreground.
		/// </summary>
		protected override void OnPause()
		{
			SavePreferences ();

			base.OnPause ();
		}


		/// <summary>
		/// The first press, or one more than 2000 ms after the last, only goes to the login tab
		/// with a hint. A second press within 2000 ms quits: presses at 0 and 1500 ms quit, at 0
		/// and 2500 ms they do not.
		/// </summary>
		public override void OnBackPressed()
		{
            long now = Java.Lang.JavaSystem.CurrentTimeMillis();
            if (now - _backPressedTime > 2000)
            {
                _backPressedTime = now;

                if (ActionBar != null)
                {
                    ActionBar.SelectTab (ActionBar.GetTabAt (0));
                }
                Toast.MakeText(this, this.Resources.GetText(Resource.String.str_preline), ToastLength.Long).Show();

                return;
            }

            base.OnBackPressed();

            DoQuit(this.Resources.GetText(Resource.String.str_exit));
		}


		/// <summary>
		/// Stops the timer before closing the socket so no tick runs against a closed link;
		/// location updates stop and the fields are saved.
		/// </summary>
		protected override void OnDestroy()
		{
			state = (int)State.UNKNOWN;

			CloseNotification ();

			_timer.Stop ();
			_sock.Close ();
			_locationManager.RemoveUpdates (this);

			SavePreferences ();

			base.OnDestroy ();
		}


		/// <summary>
		/// Colours the indicators. All show yellow while logged out; once logged in, GPS turns red
		/// after 10 s without a fix and the server after 30 s without a command. In taximeter mode
		/// the meter turns red after 10 s and the clock shows the meter state; otherwise the clock
		/// shows the car status label.
		/// </summary>
		private void UpdateStatusBar()
		{
			DateTime now = DateTime.Now;

			TimeSpan ts_gps = now - _dateGPS;
			TimeSpan ts_pos = now - _dateSYS;
			TimeSpan ts_tax = now - _dateTAX;

			TextView status_gps = FindViewById<TextView>(Resource.Id.textView_status_gps);
			if (status_gps != null)
			{
				if (state < (int)State.BREAK)
				{
					status_gps.SetBackgroundColor (Android.Graphics.Color.Yellow);
				}
				else
				{
					if (ts_gps.TotalSeconds > 10)
					{
						status_gps.SetBackgroundColor (Android.Graphics.Color.Red);
					}
					else
					{
						status_gps.SetBackgroundColor (Android.Graphics.Color.Green);
					}
				}
			}

			TextView status_server = FindViewById<TextView>(Resource.Id.textView_server);
			if (status_server != null)
			{
				if (state < (int)State.BREAK)
				{
					status_server.SetBackgroundColor (Android.Graphics.Color.Yellow);
				}
				else
				{
					if (ts_pos.TotalSeconds > 30)
					{
						status_server.SetBackgroundColor (Android.Graphics.Color.Red);
					}
					else
					{
						status_server.SetBackgroundColor (Android.Graphics.Color.Green);
					}
				}
			}

			TextView status_taximeter = FindViewById<TextView>(Resource.Id.textView_taxameter);
			if (status_taximeter != null)
			{
				float f1_fare = 0.0f;				
				TextView schedule_digital_clock = FindViewById<TextView>(Resource.Id.schedule_digital_clock);
				if (IsDigitaxF1 () == true)
				{
					if (ts_tax.TotalSeconds > 10)
					{
						status_taximeter.SetBackgroundColor (Android.Graphics.Color.Red);
					}
					else
					{
						status_taximeter.SetBackgroundColor (Android.Graphics.Color.Green);
					}

					// "oFF" with no driver on the meter. A running fare shows in hundredths with
					// its tariff, so fare 12345 on tariff 2 gives "123.45 t2". Otherwise "LEdIG".
					string strTariff = "???" + (cTax.f1_rb.tariff).ToString ("D");
					if (cTax.f1_rg.driver <= 0)
					{
						strTariff = "oFF";
					}
					else if (cTax.f1_rb.tariff > 0 && cTax.f1_rb.status != 1)
					{
						f1_fare = (float)cTax.f1_rb.fare / 100;
						strTariff = f1_fare.ToString ("N2") + " t" + (cTax.f1_rb.tariff).ToString ("D");
					}
					else
					{
						strTariff = "LEdIG";
					}

					if (schedule_digital_clock != null)
					{
						schedule_digital_clock.Text = strTariff;
					}
				}
				else
				{
					string strCarStatus = "???";
					// Status ids 0, 1, 2, 3, 5 and 6 have labels; any other id shows "???".
					switch (_cd._StatusId)
					{
						case 0: strCarStatus = this.Resources.GetText(Resource.String.str_login); break;
						case 1: strCarStatus = this.Resources.GetText(Resource.String.str_free); break;
						case 2: strCarStatus = this.Resources.GetText(Resource.String.str_busy); break;
						case 3: strCarStatus = this.Resources.GetText(Resource.String.str_break); break;
						case 5: strCarStatus = this.Resources.GetText(Resource.String.str_soft_busy); break;
						case 6: strCarStatus = this.Resources.GetText(Resource.String.str_blocked); break;
					}
					schedule_digital_clock.Text = strCarStatus;
				}
			}

			TextView statusText = FindViewById<TextView>(Resource.Id.textViewStatus);
			if (statusText != null)
			{
				if (_strDriverName != "")
				{
					string strText = _strDriverName;
					strText += " [";
					strText += _strSystem;
					strText += "]";
					statusText.Text = strText;
				}
				else
				{
					statusText.Text = "";
				}
			}
		}


		#region GUI
		/// <summary>
		/// Posts an ongoing notification that reopens this activity. Because of SingleInstance the
		/// existing instance is brought back. The counter grows with each login.
		/// </summary>
		private void AddNotification()
		{
			Bundle bundle = new Bundle ();
			bundle.PutInt ("count", _count);

			var contentIntent = new Intent(this, typeof(MainActivity));
			contentIntent.SetFlags(ActivityFlags.PreviousIsTop);
			contentIntent.PutExtras(bundle);
			PendingIntent activityIntent = PendingIntent.GetActivity(this.ApplicationContext, 0, contentIntent, PendingIntentFlags.UpdateCurrent);

			NotificationCompat.Builder builder = new NotificationCompat.Builder(this)
				.SetOngoing(true)
				.SetContentIntent(activityIntent)
				.SetContentTitle("driverApp")
				.SetNumber(_count)
				.SetSmallIcon(Resource.Drawable.steering)
				.SetContentText(string.Format("Aktivera", new object[0]));


			_notificationManager = (NotificationManager)GetSystemService(NotificationService);
			_notificationManager.Notify(ButtonClickNotificationId, builder.Build());


			_count++;
		}


		private void CloseNotification()
		{
			if (_notificationManager != null)
			{
				_notificationManager.CancelAll ();
			}
		}


		/// <summary>
		/// Copies the login fields and printer choice from the login page into _cd and saves them;
		/// returns true without saving when the page has no view yet. A changed system id resets
		/// the last message id to 0.
		/// </summary>
		private bool SavePreferences()
		{
			bool bRes = true;

			Android.Support.V4.App.Fragment f = _adaptor.GetItem(0);
			if (f != null && f.View != null)
			{
				_cd._Car = f.View.FindViewById<EditText>(Resource.Id.editTextCar).Text;
				_cd._Driver = f.View.FindViewById<EditText>(Resource.Id.editTextDriver).Text;
				_cd._Password = f.View.FindViewById<EditText>(Resource.Id.editTextPassword).Text;

				if (_cd._SystemId != f.View.FindViewById<EditText>(Resource.Id.editTextSystemId).Text)
				{
					_cd._LastMessageId = 0;
				}
				_cd._SystemId = f.View.FindViewById<EditText>(Resource.Id.editTextSystemId).Text;

				_cd._PrinterId = f.View.FindViewById<Spinner>(Resource.Id.spinnerPrinter).SelectedItemId;

				bRes = _cd.SavePreferences ();
			}

			return bRes;
		}
		#endregion


		public void TestCommTax()
		{
			int nNode = BookingRepository.GetCurrentNode();
            if (IsDigitaxF1())
            {
                Toast.MakeText(this, "Startar tömning av körpass", ToastLength.Long).Show();

                cTax.SendGetShift(0);
            }
		}


		/// <summary>
		/// With bDialog the message is shown and the quit happens when its button runs handlerQuit.
		/// Otherwise it closes the notification, stops the timer, closes the socket, saves and ends
		/// the process with exit code 0.
		/// </summary>
		public void DoQuit(string strMessage, bool bDialog = false)
		{
            state = (int)State.UNKNOWN;

			if (bDialog)
			{
				AlertDialog dialog = new AlertDialog.Builder(this).Create();
				dialog.SetTitle("Problem!");
				dialog.SetMessage(strMessage);
				dialog.SetButton("Stäng", handlerQuit );
				dialog.Show();
				return;
			}

			CloseNotification ();

			Toast.MakeText ( this, strMessage, ToastLength.Long).Show ();

			if (_timer != null)
				_timer.Stop ();

			if (_sock != null)
				_sock.Close ();

			SavePreferences ();

			Java.Lang.JavaSystem.Exit (0);
		}


        /// <summary>
        /// Wraps the booking text in an XHTML page. With the clock enabled the page adds a script
        /// that writes HH:MM into the clock span every second, changing the span only when the
        /// minute changes. A black background adds a script that makes the body text white.
        /// </summary>
        public string SetHtmlText ( string strText, Android.Graphics.Color bkClr, long ftj_flag )
		{
			string strHtml = "";

			if (_cd._bShowClock)
			{
				strHtml += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\r\n";
				strHtml += "<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\"en\" lang=\"en\">\r\n";
				strHtml += "<head>\r\n";
				strHtml += "<style type=\"text/css\">\r\n";
				strHtml += "#clock { font-size: 5em; color: white; background-color: black; border: 2px solid white; padding: 4px; }\r\n";
				strHtml += "</style>\r\n";
				strHtml += "<script type=\"text/javascript\">\r\n";
				strHtml += "<!--\r\n";
				strHtml += "var oldTimeString='';\r\n";
				strHtml += "function init ( )\r\n";
				strHtml += "{\r\n";
				   strHtml += "timeDisplay = document.createTextNode ( \"\" );\r\n";
				   strHtml += "document.getElementById(\"clock\").appendChild ( timeDisplay );\r\n";
				strHtml += "}\r\n";



				strHtml += "function updateClock ( )\r\n";
				strHtml += "{\r\n";

				   strHtml += "var currentTime = new Date ( );\r\n";
				strHtml += "var currentHours = currentTime.getHours ( );\r\n";
				strHtml += "var currentMinutes = currentTime.getMinutes ( );\r\n";
				strHtml += "var currentSeconds = currentTime.getSeconds ( );\r\n";

				   strHtml += "currentMinutes = ( currentMinutes < 10 ? \"0\" : \"\" ) + currentMinutes;\r\n";
				strHtml += "currentSeconds = ( currentSeconds < 10 ? \"0\" : \"\" ) + currentSeconds;\r\n";
				strHtml += "currentHours = ( currentHours < 10 ? \"0\" : \"\" ) + currentHours;\r\n";

				strHtml += "var currentTimeString = currentHours + \":\" + currentMinutes;\r\n";
				strHtml += "if(currentTimeString!=oldTimeString)\r\n";
				   strHtml += "document.getElementById(\"clock\").firstChild.nodeValue = currentTimeString;\r\n";
				strHtml += "oldTimeString=currentTimeString;\r\n";
			strHtml += "}\r\n";





			strHtml += "<!--\r\n";
			strHtml += "</script>\r\n";
			strHtml += "</head>\r\n";
			   strHtml += "<body onload=\"updateClock(); setInterval('updateClock()', 1000 )\">\r\n";
				strHtml += "<div style=\"clear: both;\"> </div>\r\n";
				strHtml += "<div style=\"width: 13em; float:right;\">\r\n";
				strHtml += "<span id=\"clock\">&nbsp;</span>\r\n";
				strHtml += "</div>\r\n";
				if (bkClr == Android.Graphics.Color.Black) {
					strHtml += "<script>javascript:document.body.style.color=\"white\";</script>";
				}
				strHtml += strText;
				strHtml += "</body>\r\n";
				strHtml += "</html>\r\n";
			}
			else
			{
				strHtml += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\r\n";
				strHtml += "<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\"en\" lang=\"en\">\r\n";
				strHtml += "<head>\r\n";
				strHtml += "</head>\r\n";
				strHtml += "<body>\r\n";

				if (bkClr == Android.Graphics.Color.Black) {
					strHtml += "<script>javascript:document.body.style.color=\"white\";</script>";
				}

				strHtml += strText;
				strHtml += "</body>\r\n";
				strHtml += "</html>\r\n";
			}

			return strHtml;
		}


        /// <summary>
        /// Taximeter mode is selected through the printer spinner: printer id 2 means a taximeter,
        /// not a printer.
        /// </summary>
        private bool IsDigitaxF1()
        {
			bool res = false;

			if ( _cd._PrinterId == 2 )
            {
				res = true;
			}
	
			return res;
		}


		/// <summary>
		/// The diagonal in inches decides the device class. 1200×1920 pixels at 240 dpi is 5 × 8
		/// inches, a diagonal of about 9.4, so that counts as a tablet; anything under 6 does not.
		/// </summary>
		private static bool IsTabletDevice ( Android.Content.Context context ) 
		{
			Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;

			float widthInches = metrics.WidthPixels / metrics.Xdpi;
			float heightInches = metrics.HeightPixels / metrics.Ydpi;
			double diagonalInches = Math.Sqrt(Math.Pow(heightInches, 2) + Math.Pow(widthInches, 2));

			return  diagonalInches >= 6;
		}


		/// <summary>
		/// Compares pixel width and height at start-up; OnConfigurationChanged keeps the flag
		/// current afterwards.
		/// </summary>
		private static bool IsLandscape ( Android.Content.Context context ) 
		{
			Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;
			float width = metrics.WidthPixels;
			float height = metrics.HeightPixels;

			return  width > height;
		}


        /// <summary>
        /// Separate client for the version check so its handler does not collide with the
        /// synchronous login download.
        /// </summary>
        WebClient _googleWebClient = new System.Net.WebClient();
        string _googlePlayVersion = "";

        /// <summary>
        /// Looks for "softwareVersion" in the store page, takes 25 characters starting 16 after it,
        /// and matches the first "digits.digits". Only four-character versions like "1.25" are
        /// compared; dots become commas and both sides are parsed with a comma-decimal culture.
        /// Store "1.25" against app "1.20" shows the toast. Any exception, including a failed
        /// download, is ignored.
        /// </summary>
        private void OnGooglePlayPageDownloaded(object s, DownloadStringCompletedEventArgs e)
        {
            try
            {
                String downloadeddata = e.Result;
                int ind = downloadeddata.IndexOf("softwareVersion");

                if (ind != -1)
                {
                    String ver = downloadeddata.Substring(ind + 16, 25);
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"[0-9]+[.][0-9]+");
                    System.Text.RegularExpressions.Match m = reg.Match(ver);

                    if (m.Success)
                    {
                        _googlePlayVersion = m.Value;
                        if (_googlePlayVersion.Length == 4)
                        {
                            _googlePlayVersion = _googlePlayVersion.Replace(".", ",");

                            var appVersion = _strVersion.Replace(".", ",");

                            if (float.Parse(_googlePlayVersion, new CultureInfo("sv-SE")) > float.Parse(appVersion, new CultureInfo("sv-SE")))
                            {
                                RunOnUiThread(() => { Toast.MakeText(this, "A new version is available on google play " + _googlePlayVersion, ToastLength.Long).Show(); });
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                //do nothing
            }
        }

		/// <summary>
		/// Shows the last version found by the store check.
		/// </summary>
		private void ShowNewVersionAvailable()
		{
			Toast.MakeText(this, "A new version is available on google play " + _googlePlayVersion, ToastLength.Long).Show();
		}

        /// <summary>
        /// Deletes any earlier package at the fixed download path, then downloads with a spinner
        /// dialog that shows the progress percentage. On success it opens the package installer and
        /// quits; on error it shows the message.
        /// </summary>
        public void DownloadFile ( string m_uri )
		{
			// Storing the file on SD Card
			string strPath = Android.OS.Environment.ExternalStorageDirectory + "/download/driverAppTest.apk";

			// if file alread exists, delete to download again
			File.Delete ( strPath );


			var client = new WebClient();


			var uri = new System.Uri(m_uri);

            ProgressDialog progress = new ProgressDialog(this);
            progress.Indeterminate = true;
            progress.SetCanceledOnTouchOutside(false);
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
			progress.Max = 100;
			progress.Progress = 0;
            progress.SetMessage("Contacting server. Please wait...");
			progress.SetCancelable(false);
			progress.Show();

			client.DownloadProgressChanged += (s, e) =>
			{
				System.Int32 bytesIn = System.Convert.ToInt32 (e.TotalBytesToReceive.ToString());
				int bytesReceived = System.Convert.ToInt32(e.BytesReceived.ToString());
				int prog = System.Convert.ToInt32(e.ProgressPercentage.ToString());

				var strTxt = string.Format("{0} Testversion: {1} %%", Resources.GetText(Resource.String.str_loading_test_app), prog);
				progress.SetMessage(strTxt);
			};
				
			client.DownloadFileCompleted += (s, e) =>
			{
				string str = "";
				if (e != null && e.Error != null)
				{
					str = Resources.GetText(Resource.String.str_update_error) + ": " + e.Error.Message;
				}

				progress.Hide();

				if (str == "")
				{
						// Set up for installation of application
					Intent promptInstall = new Intent(Intent.ActionView).SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(strPath)), "application/vnd.android.package-archive");
					promptInstall.AddFlags(ActivityFlags.NewTask);

						// Start installer for driverApp update
					StartActivity(promptInstall);

					DoQuit(Resources.GetText(Resource.String.str_exit));
				}
				else
				{
					Toast.MakeText(this, str, ToastLength.Long).Show();
				}
			};
			client.DownloadFileAsync(uri, strPath);
		}


		/// <summary>
		/// If the payment app is missing, opens its store page. Otherwise starts its card activity
		/// with a fixed test amount and reference, and the result comes back to OnActivityResult as
		/// request 9999.
		/// </summary>
		private void Test()
		{
				string strTaxany = "com.thepaymenthouse.android.eezeepos";

				Android.Content.PM.PackageManager manager = this.PackageManager;
				Intent launch = manager.GetLaunchIntentForPackage(strTaxany);

				if( launch == null )
				{
					this.StartActivity( new Intent( Intent.ActionView, Android.Net.Uri.Parse( "market://details?id=" + strTaxany ) ) );
					return;
				}

				// initiate the basic intent
				launch = new Intent();
				launch.AddCategory(Intent.CategoryDefault);

				launch.SetAction("EZPOSCARD_PAY");  // our pos will call CardActivity for the payment
				launch.SetType("text/plain");  // set the type of data you will be sending to the POS for payment
				launch.SetComponent(new ComponentName("com.thepaymenthouse.android.eezeepos", "com.thepaymenthouse.android.eezeepos.CardActivity"));

				// pass values here to fill up the Transaction Table
				launch.PutExtra("ClientID", "YOUR_CLIENT_ID"); //Your own client Id and secret
				launch.PutExtra("ClientSecret", "YOUR_CLIENT_SECRET");
				launch.PutExtra("Amount", "11.00"); // amount to pay which is going to be processed in the EPOS, not your app
				launch.PutExtra("ReferenceText", "876543210"); // any reference text for the transaction such as some invoice number, this will be noted in the POS's transaction table
				launch.PutExtra("Callback", "driverApp.driverApp"); // {package}.{activity} -- this will be called when the EPOS will return back to your app

				StartActivityForResult(launch, 9999);
		}
	}
}
