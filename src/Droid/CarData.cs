/*
 * Holds the app's car, driver, printer, display and server settings in public fields and mirrors
 * them to a private Android SharedPreferences file. The constructor loads stored values at once,
 * so each field starts at its default and is replaced only by a key that exists. SavePreferences
 * writes the values back, but only once both car and system id are set. Other code reads and
 * changes the fields directly between the two calls.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using Android.Locations;
using Android.Content;
using Android.App;

namespace driverApp
{
  public class CarData
  {
    /// <summary>
    /// Used only to open the preferences file, so it must be set before LoadPreferences runs.
    /// </summary>
    Android.App.Activity _activity;
    public string _Car = "";
    public string _Driver = "";
    /// <summary>
    /// Unlike the other strings this starts as null and stays null until a stored Password is
    /// loaded.
    /// </summary>
    public string _Password;
    public string _SystemId = "";
    public long _StatusId;
    public long _LastMessageId;
    public long _PrinterId;
    public string _PrinterAdress = "";
    public string _SerialAdress = "";
    public bool _bShowClock;
    public bool _bShowDark;
    public string _ServerIP = "";
    public int _ServerPort;
    public Location _currentLocation;
    public string _strMD5Zones = "";
    /// <summary>
    /// Defaults kept until LoadPreferences finds a stored WebServer, UpdateCheckUrl or UpdateUrl
    /// key.
    /// </summary>
    public string _strWebServer = "http://203.0.113.10";
    public string _strUpdateCheckUrl = "https://play.google.com/store/apps/details?id=driverApp.driverApp";
    public string _strUpdateUrl = "http://updates.example/dl/android/driverApp.test.apk";

    public CarData(Android.App.Activity activity)
    {
      _activity = activity;
      LoadPreferences ();
    }
        
    /// <summary>
    /// Reads each key only if it exists, so fields keep their current values otherwise. Returns
    /// true on every path.
    /// </summary>
    public bool LoadPreferences()
    {
      bool bRet = true;
      //get preferences
      ISharedPreferences prefs = _activity.GetSharedPreferences ("DriverApp.preferences", FileCreationMode.Private);

      if (prefs.Contains ("Car"))
      {
        _Car = prefs.GetString ("Car", "");
      }
      if (prefs.Contains ("Driver"))
      {
        _Driver = prefs.GetString ("Driver", "");
      }
      if (prefs.Contains ("Password"))
      {
        _Password = prefs.GetString ("Password", "");
      }
      if (prefs.Contains ("LastMessageId"))
      {
        _LastMessageId = prefs.GetLong ("LastMessageId", 0);
      }
      if (prefs.Contains ("SystemId"))
      {
        _SystemId = prefs.GetString ("SystemId", "");
      }
      if (prefs.Contains ("PrinterId"))
      {
        // Stored values of 3 or more are clamped to 2 below, e.g. 5 becomes 2; negative values
        // pass through unchanged.
        _PrinterId = prefs.GetLong ("PrinterId", 0);
        /* just in case */
        if (_PrinterId >= 3)
          _PrinterId = 2;
      }
      if (prefs.Contains ("PrinterAdress"))
      {
        _PrinterAdress = prefs.GetString ("PrinterAdress", "");
      }
      if (prefs.Contains ("SerialAdress"))
      {
        _SerialAdress = prefs.GetString ("SerialAdress", "");
      }
        if (prefs.Contains("ShowClock"))
        {
          _bShowClock = prefs.GetBoolean("ShowClock", false);
        }
        if (prefs.Contains("ShowDark"))
        {
          _bShowDark = prefs.GetBoolean("ShowDark", false);
        }
      if (prefs.Contains ("ServerIP"))
      {
        _ServerIP = prefs.GetString ("ServerIP", "");
      }
      if (prefs.Contains ("ServerPort"))
      {
        _ServerPort = prefs.GetInt ("ServerPort", 0);
      }
      if (prefs.Contains ("MD5Zones"))
            {
          _strMD5Zones = prefs.GetString ("MD5Zones", "");
            }
      // Passing the current value as the fallback has the same effect as the Contains checks
      // above.
      _strWebServer = prefs.GetString ("WebServer", _strWebServer);
      _strUpdateCheckUrl = prefs.GetString ("UpdateCheckUrl", _strUpdateCheckUrl);
      _strUpdateUrl = prefs.GetString ("UpdateUrl", _strUpdateUrl);
        return bRet;
    }

      /// <summary>
      /// Returns false and writes nothing when _Car or _SystemId is empty; otherwise all keys are
      /// put in one editor batch and true is returned.
      /// </summary>
      public bool SavePreferences()
      {
          bool bRet = true;
          if (_Car == "")
              bRet = false;
          if (_SystemId == "")
              bRet = false;

          if (bRet)
          {
              //save preferences
              ISharedPreferences prefs = _activity.GetSharedPreferences("DriverApp.preferences", FileCreationMode.Private);
              ISharedPreferencesEditor editor = prefs.Edit();

              editor.PutString("Car", _Car);
              editor.PutString("Driver", _Driver);
              editor.PutString("Password", _Password);
              editor.PutLong("LastMessageId", _LastMessageId);
              editor.PutString("SystemId", _SystemId);
              editor.PutLong("PrinterId", _PrinterId);
              editor.PutString("PrinterAdress", _PrinterAdress);
              editor.PutString("SerialAdress", _SerialAdress);
              editor.PutBoolean("ShowClock", _bShowClock);
              editor.PutBoolean("ShowDark", _bShowDark);
              editor.PutString("ServerIP", _ServerIP);
              editor.PutInt("ServerPort", _ServerPort);
              editor.PutString("MD5Zones", _strMD5Zones);

              // Commit writes the batch synchronously; its result is not checked.
              editor.Commit();
          }
          return bRet;
      }
    
  }
}
