#pragma warning disable 1591

namespace driverApp {
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
		}
		
		public partial class Array {
			
			// aapt resource value: 0x7f060002
			public const int info_array = 2131099650;
			
			// aapt resource value: 0x7f060001
			public const int payment_array = 2131099649;
			
			// aapt resource value: 0x7f060000
			public const int printer_array = 2131099648;
			
			// aapt resource value: 0x7f060003
			public const int printer_values = 2131099651;
			
			// aapt resource value: 0x7f060004
			public const int TIMESCALE_menu_strings = 2131099652;
			
			// aapt resource value: 0x7f060005
			public const int payment_menu_strings = 2131099653;

			static Array() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Array() {
			}
		}

	
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}

	
		public partial class Drawable {

			// aapt resource value: 0x7f020000
			public const int arrow_down = 2130837504;

			// aapt resource value: 0x7f020001
			public const int arrow_up = 2130837505;

			// aapt resource value: 0x7f020002
			public const int arrowrighticon = 2130837506;

			// aapt resource value: 0x7f020003
			public const int arrowrighticon64 = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int break_icon = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int history = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int home = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int Icon = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int information = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int lockclose = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int lockopen = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int mapsicon = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int menu = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int moneyicon = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int notification = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int order = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int printicon = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int slide_in_bottom = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int slide_in_top = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int taxi_passanger = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int taxisystem = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int taxisystemsmall = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int ic_login = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int ic_web = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int ic_history = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int ic_info = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int secure = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int steering = 2130837531;

			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f070015
			public const int button1 = 2131165205;

			// aapt resource value: 0x7f070030
			public const int buttonAbort = 2131165232;

			// aapt resource value: 0x7f07002f
			public const int buttonBreak = 2131165231;

			// aapt resource value: 0x7f070024
			public const int buttonEmpty = 2131165220;
			
			// aapt resource value: 0x7f070023
			public const int buttonLogin = 2131165219;
			
			// aapt resource value: 0x7f07002c
			public const int buttonManualNavigation = 2131165228;
			
			// aapt resource value: 0x7f070004
			public const int buttonNavigate = 2131165188;
			
			// aapt resource value: 0x7f070003
			public const int buttonNextNode = 2131165187;
			
			// aapt resource value: 0x7f070005
			public const int buttonPrint = 2131165189;
			
			// aapt resource value: 0x7f070031
			public const int buttonPrintBooking = 2131165233;

			// aapt resource value: 0x7f070033
			public const int buttonPrintReceipt = 2131165235;

			// aapt resource value: 0x7f070018
			public const int buttonRefresh = 2131165208;

			// aapt resource value: 0x7f07002e
			public const int buttonStreetPickup = 2131165230;
			
			// aapt resource value: 0x7f07000e
			public const int button_scan = 2131165198;
			
			// aapt resource value: 0x7f07003b
			public const int changesystem = 2131165243;

			// aapt resource value: 0x7f07003e
			public const int clearhistory = 2131165246;

			// aapt resource value: 0x7f07003c
			public const int clearprinter = 2131165244;

			// aapt resource value: 0x7f07003d
			public const int clearserial = 2131165245;

			// aapt resource value: 0x7f070040
			public const int downloadTest = 2131165248;

			// aapt resource value: 0x7f070034
			public const int editCustomer = 2131165236;

			// aapt resource value: 0x7f070032
			public const int editEgenPrice = 2131165234;
			
			// aapt resource value: 0x7f070011
			public const int editPrice = 2131165201;
			
			// aapt resource value: 0x7f070037
			public const int editReference = 2131165239;

			// aapt resource value: 0x7f07001e
			public const int editTextCar = 2131165214;

			// aapt resource value: 0x7f07001f
			public const int editTextDriver = 2131165215;

			// aapt resource value: 0x7f070020
			public const int editTextPassword = 2131165216;

			// aapt resource value: 0x7f070021
			public const int editTextSystem = 2131165217;

			// aapt resource value: 0x7f070025
			public const int footer = 2131165221;
			
			// aapt resource value: 0x7f070007
			public const int imageButtonDown = 2131165191;
			
			// aapt resource value: 0x7f070006
			public const int imageButtonUp = 2131165190;
			
			// aapt resource value: 0x7f07000f
			public const int imageView1 = 2131165199;
			
			// aapt resource value: 0x7f07001d
			public const int infolistrow = 2131165213;

			// aapt resource value: 0x7f070002
			public const int left_side = 2131165186;
			
			// aapt resource value: 0x7f070014
			public const int listViewHistory = 2131165204;

			// aapt resource value: 0x7f070016
			public const int listViewHistoryBookings = 2131165206;

			// aapt resource value: 0x7f07001c
			public const int listViewInfo = 2131165212;

			// aapt resource value: 0x7f070038
			public const int mainMenu = 2131165240;

			// aapt resource value: 0x7f07000d
			public const int new_devices = 2131165197;
			
			// aapt resource value: 0x7f07002d
			public const int numberPickerNavigate = 2131165229;
			
			// aapt resource value: 0x7f07002b
			public const int pager = 2131165227;
			
			// aapt resource value: 0x7f07000b
			public const int paired_devices = 2131165195;
			
			// aapt resource value: 0x7f070042
			public const int quit = 2131165250;

			// aapt resource value: 0x7f070008
			public const int relativeLayout1 = 2131165192;
			
			// aapt resource value: 0x7f070039
			public const int showclock = 2131165241;

			// aapt resource value: 0x7f07003a
			public const int showdark = 2131165242;
			
			// aapt resource value: 0x7f070022
			public const int spinner = 2131165218;
			
			// aapt resource value: 0x7f070017
			public const int spinnerMinutes = 2131165207;
			
			// aapt resource value: 0x7f070013
			public const int spinnerPayment = 2131165203;
			
			// aapt resource value: 0x7f070036
			public const int spinnerTariff = 2131165238;

			// aapt resource value: 0x7f07003f
			public const int subMisc = 2131165247;
			
			// aapt resource value: 0x7f070041
			public const int testtaximeter = 2131165249;
			
			// aapt resource value: 0x7f070019
			public const int text1 = 2131165209;
			
			// aapt resource value: 0x7f07001a
			public const int text2 = 2131165210;
			
			// aapt resource value: 0x7f07001b
			public const int text3 = 2131165211;

			// aapt resource value: 0x7f070000
			public const int textAccept = 2131165184;
			
			// aapt resource value: 0x7f070001
			public const int textId = 2131165185;

			// aapt resource value: 0x7f070010
			public const int textView1 = 2131165200;
			
			// aapt resource value: 0x7f070012
			public const int textView2 = 2131165202;

			// aapt resource value: 0x7f07002a
			public const int textViewDriver = 2131165226;

			// aapt resource value: 0x7f070026
			public const int textViewGPS = 2131165222;
			
			// aapt resource value: 0x7f070027
			public const int textViewSYS = 2131165223;
			
			// aapt resource value: 0x7f070028
			public const int textViewTAX = 2131165224;

			// aapt resource value: 0x7f070035
			public const int textViewTariff = 2131165237;

			// aapt resource value: 0x7f070029
			public const int textViewTaximeter = 2131165225;

			// aapt resource value: 0x7f07000c
			public const int title_new_devices = 2131165196;
			
			// aapt resource value: 0x7f07000a
			public const int title_paired_devices = 2131165194;
			
			// aapt resource value: 0x7f070009
			public const int webView1 = 2131165193;
			
			// aapt resource value: 0x7f070043
			public const int viewPager1 = 2131165251;
			
			// aapt resource value: 0x7f070044
			public const int schedule_digital_clock = 2131165252;
			
			// aapt resource value: 0x7f070045
			public const int textView_taxameter = 2131165253;
			
			// aapt resource value: 0x7f070046
			public const int textView_status_gps = 2131165254;
			
			// aapt resource value: 0x7f070047
			public const int textView_server = 2131165255;
			
			// aapt resource value: 0x7f070048
			public const int textViewStatus = 2131165256;
			
			// aapt resource value: 0x7f070049
			public const int buttonAuthenticate = 2131165257;
			
			// aapt resource value: 0x7f07004a
			public const int editTextSystemId = 2131165258;
			
			// aapt resource value: 0x7f07004b
			public const int spinnerPrinter = 2131165259;
			
			// aapt resource value: 0x7f07004c
			public const int bookingWebView1 = 2131165260;
			
			// aapt resource value: 0x7f07004d
			public const int buttonStartEnd = 2131165261;
			
			// aapt resource value: 0x7f07004e
			public const int buttonBack = 2131165262;
			
			// aapt resource value: 0x7f07004f
			public const int buttonForward = 2131165263;
			
			// aapt resource value: 0x7f070050
			public const int buttonStatusUpdate = 2131165264;
			
			// aapt resource value: 0x7f070051
			public const int SpinnerTimeScale = 2131165265;
			
			// aapt resource value: 0x7f070052
			public const int inf_zone = 2131165266;
			
			// aapt resource value: 0x7f070053
			public const int inf_bookings = 2131165267;
			
			// aapt resource value: 0x7f070054
			public const int inf_cars = 2131165268;
			
			// aapt resource value: 0x7f070055
			public const int textViewDialogPrice = 2131165269;
			
			// aapt resource value: 0x7f070056
			public const int spinnerDialogPaymentType = 2131165270;
			
			// aapt resource value: 0x7f070057
			public const int buttonPrintJob = 2131165271;
			
			// aapt resource value: 0x7f070058
			public const int editTextPrice = 2131165272;
			
			// aapt resource value: 0x7f070059
			public const int buttonSaveReceipt = 2131165273;
			
			// aapt resource value: 0x7f07005a
			public const int buttonCancel = 2131165274;
			
			// aapt resource value: 0x7f07005b
			public const int buttonStartStreet = 2131165275;
			
			// aapt resource value: 0x7f07005c
			public const int textViewDialogCustomerNo = 2131165276;
			
			// aapt resource value: 0x7f07005d
			public const int textViewDialogCost = 2131165277;
			
			// aapt resource value: 0x7f07005e
			public const int acceptOrderIdViev = 2131165278;
			
			// aapt resource value: 0x7f07005f
			public const int spinnerDialogTariffType = 2131165279;
			
			// aapt resource value: 0x7f070060
			public const int textViewDialogPriceTar = 2131165280;
			
			// aapt resource value: 0x7f070061
			public const int buttonNavigateGoogle = 2131165281;
			
			// aapt resource value: 0x7f070062
			public const int numberPickerNodeId = 2131165282;
			
			// aapt resource value: 0x7f070063
			public const int acceptOrderTextViev = 2131165283;
			
			// aapt resource value: 0x7f070064
			public const int action_test_digitax = 2131165284;
			
			// aapt resource value: 0x7f070065
			public const int parameters = 2131165285;
			
			// aapt resource value: 0x7f070066
			public const int action_show_clock = 2131165286;
			
			// aapt resource value: 0x7f070067
			public const int action_show_dark = 2131165287;
			
			// aapt resource value: 0x7f070068
			public const int exit = 2131165288;
			
			// aapt resource value: 0x7f070069
			public const int action_clear_printer_adress = 2131165289;
			
			// aapt resource value: 0x7f07006a
			public const int action_clear_login_data = 2131165290;
			
			// aapt resource value: 0x7f07006b
			public const int clear_history = 2131165291;
			
			// aapt resource value: 0x7f07006c
			public const int action_test_update = 2131165292;

			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}

		public partial class Layout {
			
			// aapt resource value: 0x7f030000
			public const int Accept = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int Booking = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int device_list = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int device_name = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int EndTrip = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int History = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int Info = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int InfoList = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int Login = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int Main = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int my_list = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int NavigatePlanet = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int PopupMenu = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int Print = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int Second = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int StartTrip = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int MyFragment = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int MyFragmentLogin = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int MyFragmentBooking = 2130903058;
			
			// aapt resource value: 0x7f030013
			public const int MyFragmentHistory = 2130903059;
			
			// aapt resource value: 0x7f030014
			public const int MyFragmentInfo = 2130903060;
			
			// aapt resource value: 0x7f030015
			public const int ListItem = 2130903061;
			
			// aapt resource value: 0x7f030016
			public const int info_item = 2130903062;
			
			// aapt resource value: 0x7f030017
			public const int dialog_customer = 2130903063;
			
			// aapt resource value: 0x7f030018
			public const int dialog_customer_end = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int dialog_print = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public const int dialog_popup = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int dialog_NAV = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int dialog_accept = 2130903068;

			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Raw {
			
			// aapt resource value: 0x7f040000
			public const int car_honk = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int doorbell = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int short_click = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int textalert = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int click = 2130968580;

			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f050034
			public const int AVAILABLE = 2131034164;

			// aapt resource value: 0x7f050011
			public const int Abort = 2131034129;

			// aapt resource value: 0x7f050015
			public const int AbortBreak = 2131034133;

			// aapt resource value: 0x7f050012
			public const int Aborted = 2131034130;
			
			// aapt resource value: 0x7f050013
			public const int Accept = 2131034131;
			
			// aapt resource value: 0x7f05005f
			public const int AcceptBooking = 2131034207;

			// aapt resource value: 0x7f050001
			public const int ApplicationName = 2131034113;
			
			// aapt resource value: 0x7f050038
			public const int BLOCKED = 2131034168;

			// aapt resource value: 0x7f050037
			public const int BREAK = 2131034167;

			// aapt resource value: 0x7f050035
			public const int BUSY = 2131034165;
			
			// aapt resource value: 0x7f050060
			public const int BookingAccepted = 2131034208;

			// aapt resource value: 0x7f050062
			public const int BookingDeleted = 2131034210;

			// aapt resource value: 0x7f050061
			public const int BookingDenied = 2131034209;

			// aapt resource value: 0x7f050014
			public const int Break = 2131034132;
			
			// aapt resource value: 0x7f05000a
			public const int Car = 2131034122;
			
			// aapt resource value: 0x7f050044
			public const int CarInfo = 2131034180;

			// aapt resource value: 0x7f050053
			public const int Cash = 2131034195;

			// aapt resource value: 0x7f05001c
			public const int ChangeSystem = 2131034140;

			// aapt resource value: 0x7f05003b
			public const int ChooseNavigate = 2131034171;

			// aapt resource value: 0x7f050020
			public const int ClearAllHistory = 2131034144;

			// aapt resource value: 0x7f05001f
			public const int ClearHistory = 2131034143;

			// aapt resource value: 0x7f050027
			public const int ConnectedInternetConnection = 2131034151;

			// aapt resource value: 0x7f05002c
			public const int ContactLicenseServer = 2131034156;

			// aapt resource value: 0x7f050041
			public const int CreateBooking = 2131034177;

			// aapt resource value: 0x7f050055
			public const int CreditCard = 2131034197;

			// aapt resource value: 0x7f05004b
			public const int Customer = 2131034187;

			// aapt resource value: 0x7f050046
			public const int CustomerNumber = 2131034182;

			// aapt resource value: 0x7f05001a
			public const int DarkBackground = 2131034138;

			// aapt resource value: 0x7f05004c
			public const int Date = 2131034188;

			// aapt resource value: 0x7f050063
			public const int Deny = 2131034211;
			
			// aapt resource value: 0x7f05004f
			public const int Destination = 2131034191;
			
			// aapt resource value: 0x7f05000b
			public const int Driver = 2131034123;
			
			// aapt resource value: 0x7f05005c
			public const int ENDED = 2131034204;

			// aapt resource value: 0x7f05000d
			public const int EmptyTax = 2131034125;

			// aapt resource value: 0x7f05005d
			public const int EndTrip = 2131034205;

			// aapt resource value: 0x7f05005e
			public const int Ended = 2131034206;

			// aapt resource value: 0x7f050032
			public const int Error = 2131034162;
			
			// aapt resource value: 0x7f050031
			public const int Fetching = 2131034161;

			// aapt resource value: 0x7f05002f
			public const int FetchingTariffs = 2131034159;

			// aapt resource value: 0x7f05002e
			public const int FetchingZones = 2131034158;

			// aapt resource value: 0x7f050028
			public const int GPSMustBeActivated = 2131034152;

			// aapt resource value: 0x7f050059
			public const int HEAD = 2131034201;
			
			// aapt resource value: 0x7f050000
			public const int Hello = 2131034112;

			// aapt resource value: 0x7f050019
			public const int HideClock = 2131034137;

			// aapt resource value: 0x7f050010
			public const int History = 2131034128;

			// aapt resource value: 0x7f050021
			public const int HistoryDeleted = 2131034145;

			// aapt resource value: 0x7f050050
			public const int Info = 2131034192;
			
			// aapt resource value: 0x7f050023
			public const int InstallTestVersion = 2131034147;

			// aapt resource value: 0x7f050054
			public const int Invoice = 2131034196;

			// aapt resource value: 0x7f05000f
			public const int Jobs = 2131034127;

			// aapt resource value: 0x7f050033
			public const int LOGGEDOUT = 2131034163;

			// aapt resource value: 0x7f05001b
			public const int LightBackground = 2131034139;
			
			// aapt resource value: 0x7f050029
			public const int LoggedOutInactivity = 2131034153;
			
			// aapt resource value: 0x7f050022
			public const int Misc = 2131034146;
			
			// aapt resource value: 0x7f05004a
			public const int Name = 2131034186;
			
			// aapt resource value: 0x7f05003a
			public const int Navigate = 2131034170;

			// aapt resource value: 0x7f05003e
			public const int Next = 2131034174;
			
			// aapt resource value: 0x7f050039
			public const int NextNode = 2131034169;
			
			// aapt resource value: 0x7f050017
			public const int No = 2131034135;
			
			// aapt resource value: 0x7f050026
			public const int NoInternetConnection = 2131034150;

			// aapt resource value: 0x7f050056
			public const int NoShow = 2131034198;

			// aapt resource value: 0x7f05005b
			public const int ONGOING = 2131034203;

			// aapt resource value: 0x7f050064
			public const int Ok = 2131034212;

			// aapt resource value: 0x7f050067
			public const int OwnPrice = 2131034215;

			// aapt resource value: 0x7f05000c
			public const int Password = 2131034124;

			// aapt resource value: 0x7f050052
			public const int PaymentType = 2131034194;

			// aapt resource value: 0x7f050051
			public const int Phone = 2131034193;

			// aapt resource value: 0x7f05004d
			public const int Pickup = 2131034189;
			
			// aapt resource value: 0x7f05002b
			public const int PressBackAgainToQuit = 2131034155;

			// aapt resource value: 0x7f05003d
			public const int Prev = 2131034173;
			
			// aapt resource value: 0x7f050048
			public const int Price = 2131034184;
			
			// aapt resource value: 0x7f05003c
			public const int Print = 2131034172;
			
			// aapt resource value: 0x7f050066
			public const int PrintBooking = 2131034214;

			// aapt resource value: 0x7f050065
			public const int PrintMenu = 2131034213;

			// aapt resource value: 0x7f050068
			public const int PrintRecipt = 2131034216;

			// aapt resource value: 0x7f050024
			public const int Quit = 2131034148;
			
			// aapt resource value: 0x7f050025
			public const int Quitting = 2131034149;
			
			// aapt resource value: 0x7f050049
			public const int Reference = 2131034185;
			
			// aapt resource value: 0x7f050042
			public const int Refresh = 2131034178;

			// aapt resource value: 0x7f05001d
			public const int ResetPrinterConnection = 2131034141;

			// aapt resource value: 0x7f05001e
			public const int ResetTaximeterConnection = 2131034142;

			// aapt resource value: 0x7f050057
			public const int ReversedInvoice = 2131034199;

			// aapt resource value: 0x7f050058
			public const int SHARED = 2131034200;

			// aapt resource value: 0x7f050036
			public const int SOFTBUSY = 2131034166;

			// aapt resource value: 0x7f050018
			public const int ShowClock = 2131034136;

			// aapt resource value: 0x7f05000e
			public const int Start = 2131034126;

			// aapt resource value: 0x7f05003f
			public const int StartBooking = 2131034175;

			// aapt resource value: 0x7f05002d
			public const int StartLogin = 2131034157;

			// aapt resource value: 0x7f050040
			public const int StartingBooking = 2131034176;

			// aapt resource value: 0x7f050045
			public const int StreetPickup = 2131034181;

			// aapt resource value: 0x7f050047
			public const int Tariff = 2131034183;

			// aapt resource value: 0x7f05005a
			public const int UPCOMING = 2131034202;

			// aapt resource value: 0x7f050030
			public const int UpdatingBookingInfo = 2131034160;

			// aapt resource value: 0x7f05004e
			public const int Via = 2131034190;

			// aapt resource value: 0x7f05002a
			public const int WrongCarDriverOrPassword = 2131034154;

			// aapt resource value: 0x7f050016
			public const int Yes = 2131034134;

			// aapt resource value: 0x7f050043
			public const int Zone = 2131034179;

			// aapt resource value: 0x7f050008
			public const int button_scan = 2131034120;

			// aapt resource value: 0x7f050005
			public const int none_found = 2131034117;
			
			// aapt resource value: 0x7f050004
			public const int none_paired = 2131034116;
			
			// aapt resource value: 0x7f050009
			public const int printer_prompt = 2131034121;
			
			// aapt resource value: 0x7f050002
			public const int scanning = 2131034114;
			
			// aapt resource value: 0x7f050003
			public const int select_device = 2131034115;
			
			// aapt resource value: 0x7f050007
			public const int title_other_devices = 2131034119;
			
			// aapt resource value: 0x7f050006
			public const int title_paired_devices = 2131034118;
			
			// aapt resource value: 0x7f050069
			public const int str_start = 2131034217;
			
			// aapt resource value: 0x7f05006a
			public const int str_booking = 2131034218;
			
			// aapt resource value: 0x7f05006b
			public const int str_history = 2131034219;
			
			// aapt resource value: 0x7f05006c
			public const int str_network = 2131034220;
			
			// aapt resource value: 0x7f05006d
			public const int str_no_network = 2131034221;
			
			// aapt resource value: 0x7f05006e
			public const int str_no_GPS = 2131034222;
			
			// aapt resource value: 0x7f05006f
			public const int str_show_clock_on = 2131034223;
			
			// aapt resource value: 0x7f050070
			public const int str_show_clock_off = 2131034224;
			
			// aapt resource value: 0x7f050071
			public const int str_show_dark_on = 2131034225;
			
			// aapt resource value: 0x7f050072
			public const int str_show_dark_off = 2131034226;
			
			// aapt resource value: 0x7f050073
			public const int str_exit = 2131034227;
			
			// aapt resource value: 0x7f050074
			public const int str_request_info = 2131034228;
			
			// aapt resource value: 0x7f050075
			public const int str_pickup = 2131034229;
			
			// aapt resource value: 0x7f050076
			public const int str_customer_end = 2131034230;
			
			// aapt resource value: 0x7f050077
			public const int str_job_end = 2131034231;
			
			// aapt resource value: 0x7f050078
			public const int str_accept_order = 2131034232;
			
			// aapt resource value: 0x7f050079
			public const int str_login = 2131034233;
			
			// aapt resource value: 0x7f05007a
			public const int str_login_wait = 2131034234;
			
			// aapt resource value: 0x7f05007b
			public const int str_yes = 2131034235;
			
			// aapt resource value: 0x7f05007c
			public const int str_no = 2131034236;
			
			// aapt resource value: 0x7f05007d
			public const int str_done = 2131034237;
			
			// aapt resource value: 0x7f05007e
			public const int str_cancel = 2131034238;
			
			// aapt resource value: 0x7f05007f
			public const int str_abort = 2131034239;
			
			// aapt resource value: 0x7f050080
			public const int str_print = 2131034240;
			
			// aapt resource value: 0x7f050081
			public const int str_break_on = 2131034241;
			
			// aapt resource value: 0x7f050082
			public const int str_break_off = 2131034242;
			
			// aapt resource value: 0x7f050083
			public const int str_street_pickup = 2131034243;
			
			// aapt resource value: 0x7f050084
			public const int str_street_pickup_start = 2131034244;
			
			// aapt resource value: 0x7f050085
			public const int str_navigate = 2131034245;
			
			// aapt resource value: 0x7f050086
			public const int str_navigate_choose = 2131034246;
			
			// aapt resource value: 0x7f050087
			public const int str_navigate_delivery = 2131034247;
			
			// aapt resource value: 0x7f050088
			public const int str_navigate_pickup = 2131034248;
			
			// aapt resource value: 0x7f050089
			public const int str_new_order = 2131034249;
			
			// aapt resource value: 0x7f05008a
			public const int str_reject = 2131034250;
			
			// aapt resource value: 0x7f05008b
			public const int str_reject2 = 2131034251;
			
			// aapt resource value: 0x7f05008c
			public const int str_accept = 2131034252;
			
			// aapt resource value: 0x7f05008d
			public const int str_info_pickup = 2131034253;
			
			// aapt resource value: 0x7f05008e
			public const int str_delete = 2131034254;
			
			// aapt resource value: 0x7f05008f
			public const int str_clear_history = 2131034255;
			
			// aapt resource value: 0x7f050090
			public const int str_clear_history2 = 2131034256;
			
			// aapt resource value: 0x7f050091
			public const int str_clear_history_done = 2131034257;
			
			// aapt resource value: 0x7f050092
			public const int str_loading = 2131034258;
			
			// aapt resource value: 0x7f050093
			public const int str_loading2 = 2131034259;
			
			// aapt resource value: 0x7f050094
			public const int str_not_logged_in = 2131034260;
			
			// aapt resource value: 0x7f050095
			public const int str_not_logged_in2 = 2131034261;
			
			// aapt resource value: 0x7f050096
			public const int str_free = 2131034262;
			
			// aapt resource value: 0x7f050097
			public const int str_busy = 2131034263;
			
			// aapt resource value: 0x7f050098
			public const int str_break = 2131034264;
			
			// aapt resource value: 0x7f050099
			public const int str_soft_busy = 2131034265;
			
			// aapt resource value: 0x7f05009a
			public const int str_blocked = 2131034266;
			
			// aapt resource value: 0x7f05009b
			public const int str_preline = 2131034267;
			
			// aapt resource value: 0x7f05009c
			public const int str_loading_test_app = 2131034268;
			
			// aapt resource value: 0x7f05009d
			public const int str_update_error = 2131034269;
			
			// aapt resource value: 0x7f05009e
			public const int str_bestillningsnr2 = 2131034270;
			
			// aapt resource value: 0x7f05009f
			public const int str_betalsatt = 2131034271;
			
			// aapt resource value: 0x7f0500a0
			public const int str_betalsatt_access = 2131034272;
			
			// aapt resource value: 0x7f0500a1
			public const int str_betalsatt_access_contact = 2131034273;
			
			// aapt resource value: 0x7f0500a2
			public const int str_betalsatt_cash = 2131034274;
			
			// aapt resource value: 0x7f0500a3
			public const int str_betalsatt_contact = 2131034275;
			
			// aapt resource value: 0x7f0500a4
			public const int str_ej_pabörjad = 2131034276;
			
			// aapt resource value: 0x7f0500a5
			public const int str_pabörjad = 2131034277;
			
			// aapt resource value: 0x7f0500a6
			public const int str_slut = 2131034278;
			
			// aapt resource value: 0x7f0500a7
			public const int str_flera_pa_samma_turtext = 2131034279;
			
			// aapt resource value: 0x7f0500a8
			public const int str_gatupphamtning = 2131034280;
			
			// aapt resource value: 0x7f0500a9
			public const int str_kommentar = 2131034281;
			
			// aapt resource value: 0x7f0500aa
			public const int str_kommentar2 = 2131034282;
			
			// aapt resource value: 0x7f0500ab
			public const int str_korrigeringav = 2131034283;
			
			// aapt resource value: 0x7f0500ac
			public const int str_kundnr2 = 2131034284;
			
			// aapt resource value: 0x7f0500ad
			public const int str_ordertid = 2131034285;
			
			// aapt resource value: 0x7f0500ae
			public const int str_pris = 2131034286;
			
			// aapt resource value: 0x7f0500af
			public const int str_priser_exkmoms = 2131034287;
			
			// aapt resource value: 0x7f0500b0
			public const int str_simulering = 2131034288;
			
			// aapt resource value: 0x7f0500b1
			public const int str_turtext = 2131034289;
			
			// aapt resource value: 0x7f0500b2
			public const int str_uppdaterad = 2131034290;

			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Menu {
			
			// aapt resource value: 0x7f080000
			public const int itemlayout = 2131230720;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
	}
}
#pragma warning restore 1591
