/*
 * Exchanges text messages, with fields joined by ";;" and ended by "\r\n", with a server over one
 * TCP connection, and queues the server's replies for polling. After Connect, BeginReading and
 * EndReading form a self-rearming asynchronous read loop that decodes each chunk as code page 1252
 * and splits it into lines through AddCommandString; GetCommand takes lines off the front under
 * the same lock. Each Send method builds one message and hands it to WriteString, which reconnects
 * through Restart when the link is down. _bConnected and m_bBusy are read by callers and by the
 * read callbacks alike.
 */
using System.Net.Sockets;
using System.Text;
using System;
using System.IO;
using Android.Locations;
using Android.Util;
using System.Collections.Generic;

namespace driverApp
{
    public class TTDSSocket
    {
        TcpClient client;
        NetworkStream stream;
        /// <summary>
        /// 32768 bytes; each read asks for bytesNeeded - bytesRead bytes at offset bytesRead, which
        /// with bytesNeeded at 8192 fits inside it.
        /// </summary>
        byte[] byteBuffer = new byte[0x8000];
        /// <summary>
        /// True only while Restart swaps the connection, so no read is started or ended on the
        /// stream being replaced.
        /// </summary>
        private bool m_bBusy = false;
        int bytesRead;
        private int bytesNeeded = (8 * 1024);
        public bool _bConnected = false;
        private string m_strServer;
        private int m_nPort;
        /// <summary>
        /// Received lines waiting for GetCommand; the last entry may still lack its "\n" until the
        /// next chunk arrives.
        /// </summary>
        List<string> listString = new List<string>();


        public TTDSSocket()
        {
        }
        
        /// <summary>
        /// Server and port are stored before trying, so Restart can retry them after a failed
        /// attempt. The TcpClient constructor connects and blocks; a null server or socket error
        /// gives false, while other exceptions, such as an out-of-range port, reach the caller.
        /// </summary>
        public bool Connect(string server, int port)
        {
            m_strServer = server;
            m_nPort = port;
            bool bTemp = false;
            _bConnected = false;
            try
            {
                client = new TcpClient(server, port);
                stream = client.GetStream();
                bTemp = true;
                _bConnected = true;
            }
            catch (ArgumentNullException e)
            {
                Console.WriteLine("ArgumentNullException: {0}", e);
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException: {0}", e);
            }
            return bTemp;
        }

        /// <summary>
        /// _bConnected is cleared first so read callbacks stop re-arming. Returns false on every
        /// path.
        /// </summary>
        public bool Close()
        {
            bool bTemp = false;
            _bConnected = false;
            try
            {
                if (stream != null)
                    stream.Close();
                if (client != null)
                    client.Close();
            }
            catch (ArgumentNullException e)
            {
                Console.WriteLine("ArgumentNullException: {0}", e);
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException: {0}", e);
            }
            return bTemp;
        }

        /// <summary>
        /// BeginReading does nothing if Connect failed. Before any Connect the stored server is
        /// null, so the reconnect logs an ArgumentNullException and stays disconnected.
        /// </summary>
        public void Restart()
        {
            m_bBusy = true;
            Close();
            Connect(m_strServer, m_nPort);
            m_bBusy = false;
            BeginReading();
        }

        /// <summary>
        /// Returns 0 after a successful write, or -1 when writing threw.
        /// </summary>
        public int WriteString(string message, bool bSendAgain = true)
        {
            int err = 0;
            if (!_bConnected)
            {
                // If this reconnect fails after an earlier connection, the old stream is closed
                // and the write below throws ObjectDisposedException, which the catch handles.
                Restart();
            }
          message += "\r\n";
          try
          {
              Encoding utf8Encoding = new UTF8Encoding();
              // The UTF-8 bytes are converted to code page 1252, so a character such as å goes out
              // as one byte instead of two.
              Encoding encoding = Encoding.GetEncoding(1252);
              byte[] bytes = utf8Encoding.GetBytes(message);
              byte[] bytesMessage = Encoding.Convert(utf8Encoding, encoding, bytes);
            if (stream != null)
              stream.Write(bytesMessage, 0, bytesMessage.Length);
              /* only the command code, the rest may hold a password */
              Log.Info("driverApp", "Sent: " + message.Split(new string[] { ";;" }, StringSplitOptions.None)[0]);
          }
          catch (ObjectDisposedException e)
          {
              Log.Error("driverApp", "ObjectDisposedException: " + e);
              Restart();
              err = -1;
          }
          catch (ArgumentNullException e)
          {
              Log.Error("driverApp", "ArgumentNullException: " + e);
              Restart();
              err = -1;
          }
          catch (SocketException e)
          {
              Log.Error("driverApp", "SocketException: " + e);
              Restart();
              err = -1;
          }
          catch (IOException e)
          {
              Log.Error("driverApp", "IOException: " + e);
              Restart();
              err = -1;
          }
          /* the connection was restarted: send the message once more */
          if (err != 0 && _bConnected && bSendAgain)
              err = WriteString(message.Substring(0, message.Length - 2), false);
          // The retry passes bSendAgain false, so at most one extra attempt is made, and drops the
          // "\r\n" added above because the call appends it again.
          return err;
         }

        /// <summary>
        /// Passes stream as the state so EndReading can tell a callback of the current stream from
        /// one replaced by Restart.
        /// </summary>
        public void BeginReading()
        {
            if (!m_bBusy && _bConnected)
            {
                try
                {
                    /* start waiting for the first answers */
                    stream.BeginRead(byteBuffer, bytesRead, bytesNeeded - bytesRead,new AsyncCallback (EndReading), stream);

                }
                catch (ObjectDisposedException e)
                {
                    Console.WriteLine("ObjectDisposedException: {0}", e);
                }
            }
        }


        /// <summary>
        /// Runs on the read callback. While busy, disconnected or unreadable it skips EndRead and
        /// only re-arms if still connected.
        /// </summary>
        public void EndReading(IAsyncResult ar)
        {
            if (!m_bBusy && _bConnected && stream.CanRead)
            {
                
                try
                {
                  int bytesRead = 0;
                  // 0 bytes means the server closed its side; Close then clears _bConnected, so
                  // the BeginReading after it starts nothing.
                  bytesRead = stream.EndRead(ar);
                  
                  if (bytesRead > 0)
                  {
                    
                    // Each byte maps to one character, so a chunk boundary never splits a
                    // character; AddCommandString rejoins split lines.
                    Encoding code = Encoding.GetEncoding(1252);
                    string response = code.GetString(byteBuffer, 0, bytesRead);
                    lock (listString)
                        AddCommandString(response);
                    }
                  else if (ar.AsyncState == stream)
                    /* the server has closed the connection */
                    Close();
                /* don't forget to start waiting for the next answer */
                    BeginReading();
                }
                catch (ObjectDisposedException e)
                {
                    // Any of these exceptions skips the re-arm, so the read loop stops until
                    // Restart.
                    Console.WriteLine("ObjectDisposedException: {0}", e);
                }
                catch (ArgumentNullException e)
                {
                    Console.WriteLine("ArgumentNullException: {0}", e);
                }
                catch (SocketException e)
                {
                    Console.WriteLine("SocketException: {0}", e);
                    /* a broken connection: the next write connects again */
                    if (ar.AsyncState == stream)
                        Close();
                }
                catch (IOException e)
                {
                    Console.WriteLine("IOException: {0}", e);
                    /* a broken connection: the next write connects again */
                    if (ar.AsyncState == stream)
                        Close();
                }
                
            }
            else if (_bConnected)
            {
                /* don't forget to start waiting for the next answer */
                BeginReading();
            }
        }
        
        /// <summary>
        /// Returns an empty string when nothing is queued.
        /// </summary>
        public string GetCommand()
        {
            string strTemp = "";
            lock (listString)
            {
              if (listString.Count > 0)
              {
                strTemp = listString[0];
                listString.RemoveAt(0);
              }
            }
            return strTemp;
        }

        /// <summary>
        /// Splits strCommand after each "\n", keeping the "\n" and any "\r" before it, and queues
        /// the pieces; a piece without "\n" stays open for the next chunk. Takes no lock itself;
        /// EndReading calls it under the list lock. Returns the number of pieces queued or joined.
        /// </summary>
        private int AddCommandString(string strCommand)
        {
          bool bFound = false;
          int nCount = 0;

          bool bAppend = false;
          // When the last entry is still open, the first piece of this chunk completes it instead
          // of starting a new entry.
          if (listString.Count >= 1)
          {
            string strOld = listString[listString.Count - 1];
            int nIndexOldR = strOld.IndexOf ("\n");
            if (nIndexOldR < 0)
            {
              bAppend = true;
            }
          }
          
          do
          {
            int nIndexR = strCommand.IndexOf ("\n");
    
            if (nIndexR >= 0)
            {
              if (nCount == 0 && bAppend != false)
              {
                // E.g. an open "S1;;880;;9999;;1\r" plus a chunk starting with "\n" becomes
                // "S1;;880;;9999;;1\r\n".
                listString [listString.Count - 1] = listString [listString.Count - 1] + strCommand.Substring (0, nIndexR +1);
              }
              else
              {
				  listString.Add (strCommand.Substring (0, nIndexR + 1));
              }
              strCommand = strCommand.Substring (nIndexR + 1);
            }
            else
            {
              if (strCommand != "")
              {
                if (nCount == 0 && bAppend != false)
                {
                  listString [listString.Count - 1] = listString [listString.Count - 1] + strCommand;
                }
                else
                {
                  listString.Add(strCommand);
                }
              }
              bFound = true;
            }
            nCount++;

          } while (!bFound);
          
          // The pass for an empty remainder queued nothing, so
          // "-1\r\nS1;;880;;9999;;1\r\nS0;;-1\r\n" makes four passes but returns 3.
          if (strCommand == "")
            nCount--;

          return nCount;
        }

        public string GetCommandTest()
        {
            string strTemp = "test";

            // Starting from an empty queue these leave five complete lines:
            // "S1;;880;;9999;;1\r\n", "S0;;;9999;;1\r\n", "S0;;-1\r\n", "S1;;880;;9999;;1\r\n",
            // "S0;;-1\r\n".
            AddCommandString("S1;;880;;9999;;1\r");
            AddCommandString("\nS0;;;9999;;1\r\nS0;;");
            AddCommandString("-1\r\nS1;;880;;9999;;1\r\nS0;;-1\r\n");

            return strTemp;
        }

        public int SendInit(string strCar, string strVer, string strCompanyId)
        {
            int err = 0;
            string strSend = "00;;";
            strSend += strCar + ";;";
            strSend += "0;;";
            strSend += strVer + ";;";
            strSend += "0;;";
            strSend += "0;;";
            strSend += "Android;;";
            // strCompanyId needs at least 7 characters or Substring throws
            // ArgumentOutOfRangeException; "ABCDEFGH" sends "EFG".
            strSend += strCompanyId.Substring(4, 3) + ";;";
            strSend += "0000000000;;";
            strSend += "0";
            err = WriteString(strSend);
            return err;
        }

        public int CheckCarDriver(string strCar, string strDriver, string strPassword)
        {
            int err = 0;
            string strSend = String.Format("D1;;{0};;{1};;{2}", strCar, strDriver,
                strPassword);
            err = WriteString(strSend);
            return err;
        }

        public int SendGetCustInfo(string strCar, string strCustNo, string strCustKST = "", 
          string strCustCode = "")
        {
            int err = 0;
          // With the optional arguments left empty, car 12 and customer 345 give
          // "C1;;12;;345;;;;".
          string strSend = String.Format("C1;;{0};;{1};;{2};;{3}", strCar, strCustNo, 
              strCustKST, strCustCode);
            err = WriteString(strSend);
            return err;
        }

        public int Login(string strCar, string strDriver, string strPassword, Location loc, 
            long LastMessageId, string strVer, long StatusId)
        {
            int err = 0;
            long Lat = 0;
            long Lon = 0;
            double Speed = 0;
            double Course = 0;
            
            // Without a location, position, speed and course are sent as 0.
            if (loc != null)
            {
              // Degrees are scaled by 100000 and truncated toward zero, e.g. 12.5 gives 1250000.
              Lat = (long)(loc.Latitude * 100000.00);
              Lon = (long)(loc.Longitude * 100000.00);
              // Metres per second to km/h, e.g. 10 becomes 36; Speed and Course use the current
              // culture's decimal separator.
              Speed = loc.Speed*3.6;
              Course = loc.Bearing;
            }
            
            string strSend = String.Format("54;;");
            strSend += String.Format("{0};;", strCar);
            /* PIN-code */
            strSend += String.Format("{0};;", strPassword);
            strSend += String.Format("-1;;");
            strSend += String.Format("{0};;", StatusId);
            strSend += String.Format("{0};;", LastMessageId);
            strSend += String.Format("{0};;{1};;", Lat, Lon);
            // E.g. version "1.2" is sent as "1.2|A".
            strSend += String.Format("{0}|A;;", strVer);
            strSend += String.Format("{0};;{1};;", Speed, Course);
            /* Driver number */
            strSend += String.Format("{0};;", strDriver);
            err = WriteString(strSend);
            return err;
        }

        public int SendLogout(string strCar)
        {
            int err = 0;
            string strSend = String.Format("99;;{0}", strCar);
            err = WriteString(strSend);
            return err;
        }

        /* Planet commands */
        public int SendPlanet(string strCar, string strCommand, long booking_id = -1, long node = -1)
        {
            int err = 0;
            string strSend;
            // The long form is used only for booking_id above 0, and node is then sent as is, the
            // default -1 included.
            if (booking_id > 0)
              strSend = String.Format("PL;;{0};;{1};;{2};;{3}", strCar, strCommand, booking_id, node);
            else
              strSend = String.Format("PL;;{0};;{1}", strCar, strCommand);
            err = WriteString(strSend);
            return err;
        }

        /* Accept job */
        public int SendAccept(string strCar, bool bAccept, long lBookingId, int nMinutes, string strDriver)
        {
            int err = 0;
            string strSend;
            if (bAccept)
            {
                // Accept and reject carry the same fields and differ only in the leading code.
                strSend = String.Format("02;;{0};;{1};;{2};;{3}", strCar, lBookingId, nMinutes, strDriver);
            }
            else
            {
                strSend = String.Format("0X;;{0};;{1};;{2};;{3}", strCar, lBookingId, nMinutes, strDriver);
            }
            err = WriteString(strSend);
            return err;
        }

        /* Wrong car Accept job */
        public int SendWrongCar(string strCar, string strBookingId)
        {
            int err = 0;
            string strSend;
            strSend = String.Format("0Y;;{0};;{1}", strCar, strBookingId);
            err = WriteString(strSend);
            return err;
        }

        /* Start job */
        public int SendStartJob(string strCar, long lBookingId, string strStartDate, string strEndDate,
            double price, long payment_id, string strReference)
        {
            int err = 0;
            int info_id = 1;
            // Reference comes before the dates, unlike the parameter order, and a fixed 0.0 and
            // info_id follow payment_id.
            string strSend = 
                String.Format("T2;;{0};;{1};;{2};;{3};;{4};;{5};;{6};;{7};;{8}", strCar,
                lBookingId, strReference, strStartDate, strEndDate,
                price, payment_id, 0.0, 
                info_id);
            err = WriteString(strSend);
            return err;
        }

        /* Create streetpickup */
        public int CreateStreetPickup(string strCar, long lBookingId, string strStartDate, 
            string strPickup, double lat, double lon, double price, long payment_id, 
            string strCustNo, string strCarTypeID, string strReference)
        {
            int err = 0;
            string strSend = "T3;;";
            strSend += String.Format("{0};;{1};;{2};;{3};;", strCar, "NY", strStartDate, "Kund på Gatan");
            // Pickup text and coordinates share one field joined by "_", e.g. "Main St_12.5_3.25";
            // the message ends with ";;".
            strSend += String.Format("{0}_{1}_{2};;", strPickup, lat, lon);
            strSend += String.Format("{0};;", "");
            strSend += String.Format("{0};;", "");
            strSend += String.Format("{0};;", price);
            strSend += String.Format("{0};;", payment_id);
            strSend += String.Format("{0};;", strCustNo);
            strSend += String.Format("{0};;", strReference);
            strSend += String.Format("{0};;", "99");
            strSend += String.Format("{0};;", "");
            strSend += String.Format("{0};;", lBookingId);
            strSend += String.Format("{0};;", "");
            strSend += String.Format("{0};;", "");
            strSend += String.Format("{0};;", "0");
            strSend += String.Format("{0};;", "0");
            strSend += String.Format("{0};;", "0");
            strSend += String.Format("{0};;", "0");
            strSend += String.Format("{0};;", "0");
            strSend += String.Format("{0};;", strCarTypeID);
            err = WriteString(strSend);
            return err;
        }

        /* Send info to passanger */
        public int SendInfoDirect(string strCar, int minutes, bool bShowAll)
        {
            int err = 0;
            string showall = "0";
            if (bShowAll)
                showall = "1";

            string strSend = String.Format("05;;{0};;{1};;{2}", strCar, minutes, showall);
            err = WriteString(strSend);
            return err;
        }

        /* Send shift data */
        public int SendShiftData(string strCar, long shift_no, string strShiftData, string strTaximeterVersion,
          string strTaximeterSubVersion)
        {
          int err = 0;
          string strSend = "";
            strSend = String.Format("K1;;{0};;{1};;{2};;{3};;{4}", strCar, shift_no, strShiftData,
              strTaximeterVersion, strTaximeterSubVersion);
          err = WriteString(strSend);
          return err;
        }

    }
}
