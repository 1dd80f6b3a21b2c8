/*
 * Talks to a taximeter over a Bluetooth RFCOMM serial link. The Send helpers queue outgoing
 * commands, and a 250 ms timer sends them one at a time, framing each as SOH, STX, a hex-coded
 * header and fields, a checksum and ETX. An asynchronous read loop collects incoming bytes until
 * an ETX arrives. The shared _bWaitAck and _bWaitEot flags run a handshake: a reply to a sent
 * frame is answered with EOT, each frame that parses is answered with ACK, and the timer holds the
 * queue back until both flags clear or it gives up after repeated busy ticks. Received frames are
 * decoded from hex, or from an escaped binary mode, and ParseData stores meter status,
 * registration, version and shift-transfer data in public fields. A shift download starts with
 * SendGetShift, gathers SQ packets into f1_sq and, on the closing EOT, exposes them
 * zlib-compressed and Base64-encoded in _strBase64Shift.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

using System.IO;
using System.Threading;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net.Security;

using Android.Bluetooth;
using Android.Content;
using Android.Net.Http;
using Android.OS;
using Android.Util;

using Java.Util;

namespace driverApp
{
    public class CommTax
    {
        /// <summary>
        /// Well-known Bluetooth Serial Port Profile UUID; Connect uses it to open the RFCOMM
        /// channel to the meter.
        /// </summary>
        private const string BTPA_UUID = "00001101-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// One queued outgoing command whose fields map onto DoSend's arguments, where byte_data 0,
        /// byte_data2 255 and long_data 0xffffffff mean the field is left out of the frame. Being a
        /// struct it compares by field values, which the queue lookup in Send relies on.
        /// </summary>
        public struct _sendQS
        {
            public string cmd;
            public string data;
            public byte byte_data;
            public byte byte_data2;
            public long long_data;
        } // _sendQS;

        /// <summary>
        /// Templates holding Send's default arguments for RG, RB, RP and SV 14; Send looks for a
        /// value-equal copy in _sendQ, so a default poll of these commands waits in the queue at
        /// most once at a time.
        /// </summary>
        private _sendQS qRG;
        private _sendQS qRB;
        private _sendQS qRP = new _sendQS();
        private _sendQS qSV14 = new _sendQS();

        /// <summary>
        /// Synchronized so callers of Send and the timer thread running WriteTimer can enqueue and
        /// dequeue concurrently.
        /// </summary>
        public Queue _sendQ = Queue.Synchronized(new Queue());

        /// <summary>
        /// Result of a finished shift transfer: the SQ payloads in f1_sq, compressed and
        /// Base64-encoded by EndReading; SendGetShift empties it before a new request.
        /// </summary>
        public String _strBase64Shift = "";
        /// <summary>
        /// Status text set when a shift transfer starts (ParseShift) and ends (EndReading), and
        /// cleared by an EOT that arrives with no transfer running.
        /// </summary>
        public String _strToast = "";

        /// <summary>
        /// Registration data filled from an SG reply by ParseData.
        /// </summary>
        public struct F1_RG_STRUCT
        {
            public string vehicle;
            public long driver;
            public int status;
            public string country_version;
            public string country_version_date;
        } // F1_RG_STRUCT;

        /// <summary>
        /// Meter status filled from an SB reply; fare and extra hold the parsed decimal text, 0
        /// when it does not parse.
        /// </summary>
        public struct F1_RB_STRUCT
        {
            public Int32 status;
            public Int32 counting_mode;
            public Int32 seat_sensor;
            public Int32 tariff;
            public Int32 fare;
            public Int32 extra;
            public Int32 tip;
        } // F1_RB_STRUCT;

        private enum PacketType
        {			// data after 1z							addr(hex)
            F1_RG_TYPE,				// 61 Registration status 					00 (10 text) 30 31 31 31 31 31 30 30 31 30 31 Tax. plate, data display id 34 (double id) New firmware ..0 (1 text) 131 (4 hex) Driver id , flag 44 (12 text) Country Version

            F1_RB_TYPE,				// 62 Meter status 							00 (2 text) 33 35 taxameter status, couting mode 33 (1 hex) 36 Seat sensor 34 (1 text) 30 Price plan 35 (8 text) 32 36 30 30 31 36 30 30 Fare 43 (8 text) 30 30 30 30 30 30 30 30 extra fare 
            F1_SQ_TYPE,				// 71 Transfer data 						00 (1 hex) 31 Packet counter 02 (1 hex) 32 first byte of text is mapped to DF16 bit 7 33 (239 hexadecimal coded) ASCII-Shift, data

            F1_RZ_TYPE,				// 7a End of transfer 						00 no longer used

            F1_CD_TYPE,				// 63 Reprint receipt 						00 char 41 reprint count

            F1_ID_TYPE,				// 69 Fixed Price (for testing) 			00 char 41 reprint count

            F1_RP_TYPE,				// 72 Payment done status 					00 char i Payment type	,	

            F1_RQ_TYPE,				// 71 Driver login external						00 char
            F1_XE_TYPE,				//78 65 Taxameter errors
            F1_TC_TYPE,				// 7a 63 Tariff command
            F1_SM_TYPE,				//73 6d Send messages

            F1_KE_TYPE,				// 6b 65 A key has been pressed

            F1_AR_TYPE,				//61 72 After receipt

            F1_ST_TYPE,				//73 74 Debug Status

            F1_SS_TYPE,

            F1_SV3_TYPE,            // SV - version data

            F1_RX_TYPE,
        } // PacketType;

        /// <summary>
        /// Accumulates SQ payload bytes across a shift transfer; data_len counts the bytes used so
        /// far in the 32769-byte array the constructor allocates.
        /// </summary>
        public struct F1_SQ_STRUCT
        {
            public byte[] data;
            public int data_len;
            public bool bSendFirstAckData;
        } // F1_SQ_STRUCT;



        /// <summary>
        /// ASCII control codes framing the link: SOH and STX open a frame, ETX closes it, and ACK
        /// and EOT form the handshake around each frame.
        /// </summary>
        private const byte SOH = 0x01;
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte EOT = 0x04;
        private const byte ACK = 0x06; 

        public F1_RG_STRUCT f1_rg;
        public F1_RB_STRUCT f1_rb;
        public F1_SQ_STRUCT f1_sq;
        /// <summary>
        /// Number of SQ packets received in the current transfer; 0 marks the next SQ as the first,
        /// whose payload ParseShift reads, and only a nonzero count lets a closing EOT finish the
        /// transfer.
        /// </summary>
        private int _f1_sq_packet;

        /// <summary>
        /// Shift id read from the first SQ packet of a transfer.
        /// </summary>
        public long _lShiftId = 0;

        /// <summary>
        /// Send pump that fires every 250 ms on a thread-pool thread once Connect starts it;
        /// WriteTimer disables it for the length of each tick so ticks never overlap.
        /// </summary>
        private System.Timers.Timer _wtimer = new System.Timers.Timer();

        /// <summary>
        /// Wires the timer without starting it, fills the deduplication templates with Send's
        /// default arguments and allocates the shift accumulation buffer.
        /// </summary>
        public CommTax()
        {
            _wtimer.Enabled = false;
            _wtimer.Interval = 250;
            _wtimer.Elapsed += new System.Timers.ElapsedEventHandler(WriteTimer);

            qRG.cmd = "RG";
            qRG.data = "";
            qRG.byte_data = 0; qRG.byte_data2 = 255; qRG.long_data = 0xffffffff;
            qRB.cmd = "RB";
            qRB.data = ""; qRB.byte_data = 0; qRB.byte_data2 = 255; qRB.long_data = 0xffffffff;
            qRP.cmd = "RP";
            qRP.data = ""; qRP.byte_data = 0; qRP.byte_data2 = 255; qRP.long_data = 0xffffffff;
            qSV14.cmd = "SV";
            qSV14.data = ""; qSV14.byte_data = 14; qSV14.byte_data2 = 255; qSV14.long_data = 0xffffffff;
            f1_sq.data = new byte[32769];
            f1_sq.data_len = 0;
        } // CommTax

        /// <summary>
        /// Opens the RFCOMM socket to the given address, or to the one remembered from an earlier
        /// call when the argument is empty. Returns false when there is no address, no adapter or
        /// the connection fails; on success it marks the link connected and running, starts the
        /// read loop and then the send timer.
        /// </summary>
        public bool Connect(string aserialAdress = "")
        {
            // bSecure stays false here, so the insecure RFCOMM socket below is the one created.
            bool f = false, bSecure = false;

            if (aserialAdress != "")
            {
                serialAdress = aserialAdress;
            }
            if (serialAdress == "")
            {
                return f;
            }

            bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            if (bluetoothAdapter == null)
            {
                // Device does not support Bluetooth
                return f;
            }

            try
            {
                BluetoothDevice device = null;
                device = bluetoothAdapter.GetRemoteDevice(serialAdress);
                if (bSecure)
                {
                    bluetoothSocket = device.CreateRfcommSocketToServiceRecord(UUID.FromString(BTPA_UUID));
                }
                else
                {
                    bluetoothSocket = device.CreateInsecureRfcommSocketToServiceRecord(UUID.FromString(BTPA_UUID));
                }

                try
                {
                    // Blocks until the link is up or throws; on failure the socket is closed and
                    // false returned before the timer starts.
                    bluetoothSocket.Connect();

                    // Only the input stream is kept; writes go straight to
                    // bluetoothSocket.OutputStream in EndReading and DoSend.
                    stream = bluetoothSocket.InputStream;
                }
                catch (Java.Lang.Exception ex)
                {
                    ex.PrintStackTrace();
                    bluetoothSocket.Close();
                    return f;
                }

                _bConnected = true;
                _bRunning = true;
                f = true;

                // The flags must be set first, because BeginReading and EndReading do nothing
                // unless _bConnected is true.
                BeginReading();
            }
            catch (Java.Lang.Exception ex)
            {
                ex.PrintStackTrace();
            }


            // Also reached after the outer catch, so the timer may start even though f is false.
            _wtimer.Start();
            _wtimer.Enabled = true;

            return f;
        }

        /// <summary>
        /// Clears _bConnected before closing so the read loop stops restarting itself, closes the
        /// socket and stops the send timer; returns true only when the close call itself succeeded.
        /// </summary>
        public bool Close()
        {
            bool f = false;
            _bConnected = false;

            try
            {
                bluetoothSocket.Close();
                f = true;
            }
            catch (ArgumentNullException e)
            {
                System.Console.WriteLine("ArgumentNullException: {0}", e);
            }
            catch (Java.Lang.Exception e)
            {
                // Something went wrong
                System.Console.WriteLine("SocketException: {0}", e);
            }

            _wtimer.Stop();
            _wtimer.Enabled = false;
            return f;
        }

        /// <summary>
        /// Starts one asynchronous read into the free tail of byteBuffer, from _byteBufferPointer
        /// up to bytesNeeded, with EndReading as callback; the loop continues only because
        /// EndReading calls this again.
        /// </summary>
        public void BeginReading()
        {
            if(!_bBusy && _bConnected)
            {
                try
                {
                    stream.BeginRead(byteBuffer, _byteBufferPointer, bytesNeeded - _byteBufferPointer, EndReading, stream);
                }
                catch (System.IO.IOException e)
                {
                    System.Console.WriteLine("IOException: {0}", e);
                }
            }
        } // BeginReading()

        /// <summary>
        /// Completes a read and drives the receive side of the handshake: while _bWaitAck is set,
        /// any reply to a frame sent by DoSend is answered with EOT, and while _bWaitEot is set,
        /// the byte after our ACK is checked for EOT, which may finish a shift transfer. Otherwise
        /// bytes collect in byteBuffer until an ETX appears; the frame then goes to
        /// HandleIncomingData, and an ACK is sent if it parsed. The read restarts except after an
        /// IOException or once the link is no longer connected.
        /// </summary>
        public void EndReading(IAsyncResult ar)
        {
            try
            { 
                if (!_bBusy && _bConnected && stream.CanRead)
                {
                    int n = stream.EndRead(ar);
                    if (n > 0)
                    {
                        bool bActionStart = false;

                        // Either a sent frame is unanswered or our ACK awaits its EOT, so the
                        // first byte of this read belongs to that handshake rather than to a new
                        // frame.
                        if (_bWaitAck == true || _bWaitEot == true)
                        {
                            // The byte is not checked to be ACK: any reply ends the wait, and EOT
                            // is sent back to close the exchange.
                            if (_bWaitAck == true)
                            {
                                bActionStart = true;
                                _bWaitAck = false;

                                byte[] _bytes = new byte[2];
                                _bytes[0] = EOT;
                                bluetoothSocket.OutputStream.Write(_bytes, 0, 1);
                                bluetoothSocket.OutputStream.Flush();

                                if (n > 1)
                                {
                                    if (n > 1)
                                    {
                                        DoLog(string.Format("bWaitAck: {0}", n));
                                    }
                                }
                            }
                            if (_bWaitEot == true)
                            {
                                bActionStart = true;
                                _bWaitEot = false;

                                // The pointer is already 0 after the acknowledged frame, so index
                                // 0 holds this read's first byte.
                                _byteBufferPointer = 0;
                                if (n >= 1)
                                {
                                    // An STX instead of EOT means the meter began a new frame at
                                    // once; clearing bActionStart lets the ETX scan below treat
                                    // the whole read as frame data.
                                    if (byteBuffer[0] == STX)
                                    {
                                        bActionStart = false;
                                    }

                                    if (byteBuffer[0] == EOT)
                                    {
                                        // EOT after at least one SQ packet closes a shift
                                        // transfer: the packet count is reset, the collected
                                        // payload is compressed and Base64-encoded into
                                        // _strBase64Shift, and RG/RB/RP polling switched off by
                                        // SendGetShift is allowed again.
                                        if (_f1_sq_packet > 0)
                                        {
                                            _strToast = "Överföring klar!";

                                            _f1_sq_packet = 0;
                                            if (f1_sq.data_len > 0)
                                            {
                                                _f1_sq_packet = 0;

                                                byte[] bcompressed = compress(f1_sq.data, f1_sq.data_len);
                                                _strBase64Shift = System.Convert.ToBase64String(bcompressed);
                                            }
                                            _bEnableRGRB = true;
                                        }
                                        else
                                        {
                                            _strToast = "";
                                        }
                                    }
                                }
                            }

                            // When a handshake byte arrived together with more data, the first
                            // byte is dropped and the rest moved to the buffer start. The pointer
                            // marks them as kept, so they are scanned for ETX together with the
                            // next read. Example: a 5-byte read of EOT, SOH, STX, '0', '2' keeps 4
                            // bytes with _byteBufferPointer 4.
                            if (n > 1)
                            {
                                if (bActionStart)
                                {
                                    int newn = n - 1;
                                    byte[] newbuffer = new byte[newn];
                                    Buffer.BlockCopy(byteBuffer, 1, newbuffer, 0, newn);
                                    Buffer.BlockCopy(newbuffer, 0, byteBuffer, 0, newn);
                                    _byteBufferPointer = newn;
                                }
                            }
                        }

                        // Probably just SOH in the beginning of the package, therefore skip it!!!
                        if (n == 1 && byteBuffer[0] == SOH)
                        {
                            // The byte is not removed: the ETX scan below finds no end and adds it
                            // to the buffer, and the pause only lets more of the frame arrive
                            // before the next read.
                            System.Threading.Thread.Sleep(100);
                        }

                        // Probably just STX in the beginning of the package, therefore skip it!!!
                        if (n == 1 && byteBuffer[0] == STX)
                        {
                            System.Threading.Thread.Sleep(100);
                        }

                        // Have we got an ETX_char in the buffer???
                        if (!bActionStart)
                        {
                            // Scans everything held so far, earlier bytes plus this read, for the
                            // end of a frame.
                            bool _isComplete = false;
                            for (int i = 0; i < (_byteBufferPointer + n); ++i)
                            {
                                if (byteBuffer[i] == ETX)
                                {
                                    _isComplete = true;
                                    break;
                                }
                            }

                            if (_isComplete)
                            {
                                // HandleIncomingData returns 1 only when ParseData recognised the
                                // frame; then ACK is sent and _bWaitEot set, so the meter's next
                                // byte is taken as handshake. An unrecognised frame gets no ACK.
                                int t = HandleIncomingData(ref byteBuffer, _byteBufferPointer + n);
                                if (t == 1)
                                {
                                    byte[] _bytes = new byte[2];
                                    _bytes[0] = ACK;
                                    bluetoothSocket.OutputStream.Write(_bytes, 0, 1);
                                    bluetoothSocket.OutputStream.Flush();
                                    _bWaitAck = false;
                                    _bWaitEot = true;
                                }
                                // Reset in both cases, so any bytes that followed the ETX in this
                                // same read are discarded with the frame.
                                _byteBufferPointer = 0;
                            }
                            else
                            {
                                // Add the number of read bytes to the current byte pointer.
                                _byteBufferPointer += n;
                                // A short pause, so the next read is likely to bring the rest of
                                // the frame rather than a few bytes.
                                System.Threading.Thread.Sleep(100);
                            }
                        }
                    }
                    else if (_byteBufferPointer < bytesNeeded)
                    {
                        // End of the stream: the meter has dropped the link
                        Close();
                    }
                    else
                    {
                        // The buffer is full and holds no ETX: drop it
                        _byteBufferPointer = 0;
                    }
                    // Restarts the read after every branch above; after Close it does nothing
                    // because _bConnected is false.
                    BeginReading();
                }
            }
            catch (System.IO.IOException e)
            {
                // An I/O failure is treated as a lost link.
                Close();
                System.Console.WriteLine("IOException: {0}", e);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Exception: {0}", e);
                // Drop the bad packet and go on reading
                _byteBufferPointer = 0;
                BeginReading();
            }
        }

        /// <summary>
        /// Sends at most one queued command per tick, and only when no handshake is pending and the
        /// output stream can write. While a handshake is pending, each tick counts a busy error; on
        /// the 11th, about 2.75 s at 250 ms, both wait flags are forced clear so a lost ACK or EOT
        /// cannot block the queue for good. The count is not reset by a successful send, so busy
        /// ticks from separate waits add up. The finally block re-enables the timer whatever
        /// happens in the tick.
        /// </summary>
        public void WriteTimer(object source, System.Timers.ElapsedEventArgs e)
        {
            _wtimer.Enabled = false;
            try
            {

            if (_sendQ.Count > 0)
            {
                if (_bWaitAck == true || _bWaitEot == true)
                {
                    DoLog("WriteTimer, busy...");
                    _nSendErrors++;
                    if (_nSendErrors > 10)
                    {
                        _nSendErrors = 0;
                        _bWaitAck = false;
                        _bWaitEot = false;
                    }
                }
                else if (!bluetoothSocket.OutputStream.CanWrite)
                {
                    DoLog("WriteTimer, Cant Write...");
                }
                else
                {
                    // Dequeued only here, so a command stays in the queue, and blocks its
                    // duplicates in Send, until it is actually written.
                    _sendQS t = (_sendQS)_sendQ.Dequeue();
                    DoSend(t.cmd, t.data, t.byte_data, t.byte_data2, t.long_data);
                }
            }

            }
            finally
            {
                _wtimer.Enabled = true;
            }
        }


        private void DoLog(string str)
        {
        }

        /// <summary>
        /// Formats bytes 0 through len inclusive as two-digit lowercase hex, 32 per line, and
        /// passes the text to DoLog.
        /// </summary>
        private void DumpData(ref byte[] pek, int len)
        {
            string str = string.Format("DumpData: {0} bytes\r\n", len);

            int i = 0;
            foreach (byte ch in pek)
            {
                if (i > len)
                {
                    break;
                }

                if (i > 0 && ((i % 32) == 0))
                {
                    str += "\r\n";
                }
                str += string.Format("{0:x2} ", pek[i]);
                i++;
            }

            DoLog(str);
        } // DumpData

        /// <summary>
        /// Lets callers switch RG/RB/RP queuing on or off directly; Send drops these three commands
        /// while it is off.
        /// </summary>
        public void EnableRGRB(bool bEnable)
        {
            _bEnableRGRB = bEnable;
        }

        /// <summary>
        /// Maps keys 0 to 4 onto the key bits 1, 16, 8, 4 and 2, adds the high bit for a press and
        /// queues KP. Example: key 2 pressed gives 0x08 + 128 = 0x88, sent as the text 88. Any
        /// other key with bPress false leaves key_code 0, which DoSend omits, so KP goes out with
        /// no key byte.
        /// </summary>
        public int SendKey(int key, bool bPress)
        {
            int ret = -1;

            byte key_code = 0; // {return=1,divider=16,undo=8,CR=4,stop=2}
            if (key == 0)
            {
                key_code = 1;
            }
            if (key == 1)
            {
                key_code = 16;
            }
            if (key == 2)
            {
                key_code = 0x08;
            }
            if (key == 3)
            {
                key_code = 0x04;
            }
            if (key == 4)
            {
                key_code = 0x02;
            }
            if (bPress == true)
            {
                key_code += 128;
            }

            ret = Send("KP", "", key_code);
            

            return ret;

        }	// SendKey

        /// <summary>
        /// Converts the price to hundredths, rounded, and queues BT with byte 0x3e and the amount
        /// as the 32-bit field; the 0xff second byte is left out. Example: 123.456 becomes 12345.6,
        /// rounds to 12346 (0x303A) and is written as 3A300000.
        /// </summary>
        public int SendFixedPrice(double price)
        {
            int ret = -1;


            double dPrice = (price) * 100;
            long nPrice = (long)Math.Round(dPrice);

            ret = Send("BT", "", 0x3e, 0xff, nPrice);

            return ret;

        } // SendFixedPrice

        /// <summary>
        /// Payment ids 5 and above are sent as 2; the id goes out as the second data byte after
        /// sub-command 0x0c, so id 0 is still sent, because only 0xff is omitted.
        /// </summary>
        public int SendPaymentType(long payment_id)
        {
            int ret = -1;

            if (payment_id >= 5)
            {
                payment_id = 2;
            }

            ret = Send("SV", "", 0x0c, (byte)payment_id);

            return ret;
        } // SendPaymentType


        /// <summary>
        /// Queues SV sub-command 5 with the booking id as the 32-bit field; an id equal to
        /// 0xffffffff matches DoSend's no-value default and is left out.
        /// </summary>
        public int SendBookingID(long booking_id)
        {
            int ret = -1;

            ret = Send("SV", "", 0x05, 0xff, booking_id);

            return ret;

        }	//  SendBookingID
        

        /// <summary>
        /// Prepares a fresh shift transfer before requesting it: switches off RG/RB/RP queuing,
        /// clears the previous result and resets the packet count and buffer length. EndReading
        /// turns polling back on when the transfer's closing EOT arrives; if no SQ packet ever
        /// arrives, polling stays off until EnableRGRB is called or a later transfer ends.
        /// </summary>
        public int SendGetShift(int bucket = 0)
        {
            int ret = -1;

            _bEnableRGRB = false;

            _strBase64Shift = "";

            _f1_sq_packet = 0;
            f1_sq.data_len = 0;

            ret = Send("SV", "", 9, (byte)bucket);

            return ret;
        }

        /// <summary>
        /// Queues SV sub-command 10 with the bucket number; bucket 0 is still sent, because only
        /// 0xff is omitted.
        /// </summary>
        public int SendClearShift(int bucket = 0)
        {
            int ret = -1;

            ret = Send("SV", "", 10, (byte)bucket);

            return ret;
        }


        /// <summary>
        /// Queues SV 14, which qSV14 keeps to one pending default entry; the SV branch of ParseData
        /// handles the reply.
        /// </summary>
        public int SendGetSubVersion()
        {
            int ret = -1;

            ret = Send("SV", "", 14);

            return ret;
        }


        /// <summary>
        /// Queues a command for WriteTimer instead of writing it, returning 1 when queued and 0
        /// when not connected, filtered out or already waiting. RG, RB and RP are dropped while
        /// _bEnableRGRB is false, and a new RG, RB, RP or SV 14 is dropped whenever an entry equal
        /// to its default-argument template is already queued.
        /// </summary>
        public int Send(string strSend, string strData = "", byte bData = 0, byte bData2 = 0xff, long lLong = 0xffffffff)
        {
            int ret = 0;

            if (_bConnected == false)
            {
                // May block while Connect opens the socket; if the attempt fails, _bConnected
                // stays false and nothing is queued.
                Connect(serialAdress);
            }
            if (_bConnected == false)
            {
                return ret;
            }

            _sendQS q;
            q.cmd = strSend;
            q.data = strData;
            q.byte_data = bData;
            q.byte_data2 = bData2;
            q.long_data = lLong;

            if (_bEnableRGRB == false)
            {
                if ((strSend == "RB") || (strSend == "RG") || (strSend == "RP"))
                {
                    ret = 0;
                    return ret;
                }
            }


            if ((_sendQ.Contains(qRB) && strSend == "RB") ||
                    (_sendQ.Contains(qRG) && strSend == "RG") ||
                    (_sendQ.Contains(qRP) && strSend == "RP") ||
                    (_sendQ.Contains(qSV14) && strSend == "SV" && bData == 14))
            {
                ret = 0;
                DoLog(string.Format("CommTax Already in buffer: {0}", strSend));
            }
            else
            {
                ret = 1;
                _sendQ.Enqueue(q);
            }

            return ret;
        }

        /// <summary>
        /// Builds and writes one frame at once, bypassing the queue: SOH, STX, two four-digit
        /// header numbers, the two command letters, a two-digit count, the optional fields as hex
        /// text, a checksum over everything from STX on, and ETX. It sets _bWaitAck so EndReading
        /// treats the next byte read as the answer.
        /// </summary>
        public int DoSend(string strSend, string strData = "", byte bData = 0, byte bData2 = 0xff, long lLong = 0xffffffff)
        {
            int ret = -1;

            if (_bConnected == false)
            {
                Connect(serialAdress);
            }
            if (_bConnected == false)
            {
                return ret;
            }

            byte[] buffer = new byte[4096];
            int length = 0;
            int pdf_count = 1;
            bool bSoh = true;

            if (bSoh)
            {
                buffer[length++] = SOH;
            }
            buffer[length++] = STX;

            // AddInt with nPad 4 writes the low two decimal digits before the high two, so 2
            // becomes 0200 and 1 becomes 0100.
            length += AddInt(2, ref buffer, 4, length); // ipod serial number - 1
            length += AddInt(1, ref buffer, 4, length); // ipod serial number - 2

            // Each command letter is written as its ASCII code in hex, so SV becomes 5356.
            length += AddChar(strSend[0], ref buffer, length);
            length += AddChar(strSend[1], ref buffer, length);
            length += AddInt(pdf_count, ref buffer, 2, length);
            pdf_count++;
            if (pdf_count > 7)
            {
                pdf_count = 1;
            }

            // Optional fields use sentinels: an empty string, bData 0, bData2 0xff and lLong
            // 0xffffffff are each left out, so a zero first data byte is never sent. Example:
            // Send("SV", "", 14) adds only 0E.
            if (strData != "")
            {
                length += AddString(strData, ref buffer, length);
            }
            if (bData != 0)
            {
                length += AddChar(bData, ref buffer, length);
            }
            if (bData2 != 0xff)
            {
                length += AddChar(bData2, ref buffer, length);
            }
            if (lLong != 0xffffffff)
            {
                length += AddLong(lLong, ref buffer, 4, length);
            }

            if (bSoh)
            {
                // The checksum starts after SOH, so it covers STX and every character written up
                // to here.
                length += AddCRC(ref buffer, length, 1);
            }
            else
            {
                length += AddCRC(ref buffer, length, 0);
            }

            // Terminate message
            buffer[length++] = ETX;

            // wait for ack
            _bWaitAck = true;

            // _bWaitAck is already set before the write, so a fast reply handled on the read
            // thread cannot see it still false.
            bluetoothSocket.OutputStream.Write(buffer, 0, length);
            bluetoothSocket.OutputStream.Flush();

            return ret;
        } // DoSend


        /// <summary>
        /// Writes the value as eight hex characters, least significant byte first. Example: 12346
        /// (0x303A) gives b 0x3A, c 0x30, e 0 and d 0, so the text is 3A300000. Returns nPad * 2,
        /// which is 8 for the nPad 4 callers use, matching the characters written.
        /// </summary>
        private int AddLong(long nValue, ref byte[] pek, int nPad, int pos)
        {
            long d;

            d = nValue / (256 * 256 * 256);
            if (d > 1)
            {
                nValue -= (256 * 256 * 256);
            }

            long e = nValue / (256 * 256) % 256;
            if (e > 1)
            {
                nValue -= (256 * 256);
            }
            long c = nValue / 256 % 256;
            long b = nValue % 256;

            string str = "";
            str += b.ToString("X2");
            str += c.ToString("X2");
            str += e.ToString("X2");
            str += d.ToString("X2");

            byte[] conv_num = new byte[16];
            conv_num = System.Text.Encoding.ASCII.GetBytes(str.Substring(0, 8));
            conv_num.CopyTo(pek, pos);

            return nPad * 2;
        } // AddLong

        /// <summary>
        /// Writes a decimal value as ASCII digits. With nPad 4 it pads to four digits and puts the
        /// low pair first, so 1234 becomes 3412; otherwise it writes two digits, and a value above
        /// 99 keeps only its first two (123 gives 12). Returns nPad as the number of characters
        /// written.
        /// </summary>
        private int AddInt(int nValue, ref byte[] pek, int nPad, int pos)
        {
            byte[] conv_num = new byte[16];
            string str;

            if (nPad == 4) // use 4 bytes to write 2 ints..
            {
                str = nValue.ToString("D4");
                conv_num = System.Text.Encoding.ASCII.GetBytes(str.Substring(2, 2));
                conv_num.CopyTo(pek, pos);

                conv_num = System.Text.Encoding.ASCII.GetBytes(str.Substring(0, 2));
                conv_num.CopyTo(pek, pos + 2);
            }
            else
            {
                str = nValue.ToString("D2");
                conv_num = System.Text.Encoding.ASCII.GetBytes(str.Substring(0, 2));
                conv_num.CopyTo(pek, pos);
            }
            return nPad;
        } // AddInt

        /// <summary>
        /// Writes the value as two uppercase hex characters and returns 2; a larger value keeps
        /// only its first two hex digits, so 0x123 gives 12.
        /// </summary>
        private int AddChar(int ch, ref byte[] pek, int pos)
        {
            byte[] conv_num = new byte[16];
            string str = ch.ToString("X2");
            conv_num = System.Text.Encoding.ASCII.GetBytes(str.Substring(0, 2));
            conv_num.CopyTo(pek, pos);
            return 2;
        } // AddChar

        /// <summary>
        /// Hex-encodes each character through AddChar, two output characters per input character;
        /// returns 2 * length, 0 for an empty string.
        /// </summary>
        private int AddString(string str, ref byte[] pek, int pos)
        {
            int nLen = 0;

            nLen = str.Length;

            if (nLen > 0)
            {
                for (int i = 0; i < nLen; i++)
                {
                    AddChar(str[i], ref pek, pos + (i * 2));
                }
            }
            return 2 * nLen;
        } // AddString

        /// <summary>
        /// Checksum over pek[offset] through pek[n - 1]: each byte is added to an 8-bit sum, which
        /// is then XORed with a counter that starts at 1 and rises by one per byte, both wrapping
        /// at 256. The result is appended at n as two hex characters. Example: STX (0x02) then '0'
        /// (0x30) gives 0x02 ^ 1 = 0x03, then 0x33 ^ 2 = 0x31, written as 31.
        /// </summary>
        private int AddCRC(ref byte[] pek, int n, int offset)
        {
            byte crc = 0;
            byte pres = 1;
            int i;
            for (i = offset; i < n; i++)
            {
                crc += pek[i];
                crc ^= pres;
                pres++;
            }
            return AddChar(crc, ref pek, n);
        } // AddCRC


        /// <summary>
        /// Normalises a received frame so it starts with SOH, decodes its character pairs into
        /// _rzRawBuffer and hands frames of at least 7 decoded bytes to ParseData, returning its
        /// result; 0 means no ACK. Decoded byte k comes from the pair at 2k + 2, so in DoSend's
        /// layout the header lands at 0 to 3, the command at 4 and 5 and the data from 7, matching
        /// PACKET_TYPE_OFFSET and PARSE_DATA_OFFSET.
        /// </summary>
        private int HandleIncomingData(ref byte[] pek, int len)
        {
            if (!_bRunning)
            {
                return 0;
            }

            int n;

            // A leftover handshake byte in front of SOH is removed, shifting the frame down one
            // place.
            if ((pek[0] == ACK || pek[0] == EOT) && pek[1] == SOH)
            {
                byte[] new_buffer = new byte[len];
                len--;
                Buffer.BlockCopy(pek, 1, new_buffer, 0, len);
                Buffer.BlockCopy(new_buffer, 0, pek, 0, len);
            }
            // A frame whose SOH was consumed earlier gets it back, so index 0 is SOH and the pairs
            // below stay aligned from index 2.
            if (pek[0] == STX)
            {
                byte[] new_buffer = new byte[len + 1];
                Buffer.BlockCopy(pek, 0, new_buffer, 1, len);
                new_buffer[0] = SOH;
                Buffer.BlockCopy(new_buffer, 0, pek, 0, len + 1);
                len++;
            }
            // Anything else is not a frame: both handshake waits are cleared so WriteTimer can
            // send again, and 0 means no ACK.
            if (pek[0] != SOH)
            {
                DoLog(string.Format("CommTax Error: {0} Len: {1}", pek[0], len));

                _bWaitAck = false;
                _bWaitEot = false;

                return 0;
            }

            // byteBufferOld is zeroed and refilled; the loop below uses it only to count positions
            // and reads the bytes from pek.
            for (n = 0; n < byteBufferOld.Length; n++)
            {
                byteBufferOld[n] = 0;
            }
            Buffer.BlockCopy(pek, 0, byteBufferOld, 0, len);

            int in_char = 0;
            n = 0;

            bool hex_to_byte_mode = false;
            bool skip_odd = false;
            bool first_true = false;

            // A fresh zero-filled buffer on every call, so fields ParseData reads past the decoded
            // length come out as 0.
            _rzRawBuffer = Enumerable.Repeat((byte)0x00, 131070).ToArray();
            int i = 0;
            foreach (byte ch in byteBufferOld)
            {
                if (i > len)
                {
                    break;
                }

                // Only even positions from 2 on start a pair; each odd position is the second half
                // of the pair before it.
                if (i > 0 && ((i % 2) == 0))
                { 
                    int front = pek[i];
                    int back = pek[i+1];

                    // After the first 140 characters, an ETX directly followed by STX marks
                    // another block inside the same data: the byte decoded just before it is
                    // dropped, and i moves 16 places (15 plus the loop's increment) past the 14
                    // header characters to the next block's first data pair.
                    if( (i > 140) && (front == ETX) && (back == STX) )
                    {
                        n--;
                        i += 15;
                    }
                    else
                    {
                        // Binary mode from position 16, decoded byte 7, on: each pair is two raw
                        // bytes rather than hex digits, and 0x10 escapes the byte after it, which
                        // is stored 32 lower. Example: pair 10 41 gives one byte 0x21; pair 35 10
                        // gives 0x35 and sets skip_odd, so the next pair 45 36 gives 0x25 and
                        // 0x36.
                        if (i > 15 && hex_to_byte_mode != false)
                        {
                            in_char = front;
                            if (in_char == 0x10)
                            {
                                in_char = back - 32;
                                _rzRawBuffer[n++] = (byte)in_char;
                                first_true = true;
                            }
                            else
                            {
                                if (skip_odd == true)
                                {
                                    in_char -= 32;
                                    skip_odd = false;
                                }
                                _rzRawBuffer[n++] = (byte)in_char;

                                in_char = back;
                                if (in_char == 0x10)
                                {
                                    skip_odd = true;
                                    first_true = true;
                                }
                                else
                                {
                                    _rzRawBuffer[n++] = (byte)in_char;
                                    first_true = true;
                                }
                            }
                        }
                        else
                        {
                            // Hex mode: each pair is two hex digits forming one byte, e.g. 3A
                            // gives 58; any other character is used unconverted.
                            if (front >= '0' && front <= '9') { front -= '0'; }
                            if (front >= 'A' && front <= 'F') { front = 10 + (front - 'A'); }
                            if (back >= '0' && back <= '9') { back -= '0'; }
                            if (back >= 'A' && back <= 'F') { back = 10 + (back - 'A'); }
                            in_char = front * 16 + back;
                            // In DoSend's layout, the pair at position 10 is the first command
                            // byte; a value above 128 switches the rest of the frame to binary
                            // mode and loses the flag bit, so D3 (211) becomes 83, the letter S.
                            if (i == 10 && in_char > 128)
                            {
                                in_char -= 128;
                                hex_to_byte_mode = true;
                            }
                        }
                        // The binary-mode branches store their own bytes and set first_true, which
                        // skips this common store once.
                        if (first_true == false)
                        {
                            _rzRawBuffer[n++] = (byte)in_char;
                        }
                        first_true = false;
                    }
                }
                i++;
            }

            int ret = 0;
            // Fewer than 7 decoded bytes cannot reach the data offset, so such a frame is not
            // parsed and 0 is returned.
            if (n >= 7)
            {
                ret = ParseData(ref _rzRawBuffer, n);
            }

            return ret;
        } // HandleIncomingData

        /// <summary>
        /// Dispatches on the two command letters at PACKET_TYPE_OFFSET and fills the matching
        /// fields; returns 1 for a handled SB, SG, SV or SQ frame, which EndReading answers with
        /// ACK, and 0 otherwise.
        /// </summary>
        private int ParseData(ref byte[] pek, int len)
        {
            int nReturn = 0;
            string strCommand = "";

            if (pek != null && _bRunning == true)
            {
                string str1 = ((char)pek[PACKET_TYPE_OFFSET]).ToString();
                string str2 = ((char)pek[PACKET_TYPE_OFFSET + 1]).ToString();

                strCommand = str1;
                strCommand += str2;

                int i = PARSE_DATA_OFFSET;

                // Values from 0x30 on are read as ASCII digits, so 0x35 gives 5, while a raw 5
                // stays 5.
                if (strCommand == "SB" && (len > 20))
                {
                    f1_rb.status = pek[i];
                    if (f1_rb.status >= 0x30) f1_rb.status -= 0x30;

                    f1_rb.counting_mode = pek[i + 1];
                    if (f1_rb.counting_mode >= 0x30) f1_rb.counting_mode -= 0x30;

                    f1_rb.seat_sensor = pek[i + 2];
                    if (f1_rb.seat_sensor >= 0x30) f1_rb.seat_sensor -= 0x30;

                    // Seat-sensor debounce: each reading of 1 that follows a 1 is counted, and
                    // when the run ends the reading is replaced by 80 for a count of 3 to 8 or by
                    // 81 for 10 to 19; other counts pass the plain reading. Example: readings 0,
                    // 1, 1, 1, 1, 0 count 3, so the final reading is reported as 80.
                    if (f1_rb.seat_sensor == 1 && _last_alarm == 1)
                    {
                        _NoAlarms++;
                    }
                    else
                    {
                        if (_NoAlarms > 2 && _NoAlarms < 9)
                        {
                            f1_rb.seat_sensor = 80;   // Passenger IN
                        }
                        if (_NoAlarms >= 10 && _NoAlarms < 20)
                        {
                            f1_rb.seat_sensor = 81;   // Passenger OUT
                        }
                        _NoAlarms = 0;
                    }
                    _last_alarm = f1_rb.seat_sensor;

                    f1_rb.tariff = pek[i + 3];

                    // 0x0f is reported as 99, and values above 100 lose 100, so 103 gives 3.
                    if (f1_rb.tariff == 0x0f)
                    {
                        f1_rb.tariff = 99;
                    }
                    else if (f1_rb.tariff > 100)
                    {
                        f1_rb.tariff -= 100;
                    }

                    // Fare and extra are 8 ASCII characters each; TryParse leaves 0 when the text
                    // does not parse.
                    String fare = ParseString(ref pek, i + 4, 8);
                    Int32.TryParse(fare, out f1_rb.fare);

                    String extra = ParseString(ref pek, i + 4 + 8, 8);
                    Int32.TryParse(extra, out f1_rb.extra);

                    string str = string.Format("CommTax Status: {0}, Price: {1}, Tariff: {2}, Extra: {3}", 
                        f1_rb.status, f1_rb.fare, f1_rb.tariff, f1_rb.extra);
                    

                    // _dateTAX records when a reply was last parsed.
                    _dateTAX = DateTime.Now;

                    nReturn = 1;
                }

                // Vehicle is 10 characters from offset 7, the driver a little-endian 32-bit number
                // at 17, status a digit at 21, and country version and date 5 and 17 characters at
                // 37 and 42. The check needs only 21 decoded bytes; a shorter frame reads zeros
                // from the cleared buffer for the later fields.
                if (strCommand == "SG" && (len > 20))
                {
                    f1_rg.vehicle = ParseString(ref pek, i, 10);

                    f1_rg.driver = ParseLong(ref pek, 17);

                    f1_rg.status = pek[21];
                    if (f1_rg.status >= 0x30) f1_rg.status -= 0x30;

                    f1_rg.country_version = ParseString(ref pek, 37, 5);
                    f1_rg.country_version_date = ParseString(ref pek, 42, 17);

                    _strTaximeterVersion = f1_rg.country_version;
                    // These two versions fix the sub-version to "3"; for any other version, each
                    // SG reply queues SV 14 while the sub-version is still empty, and qSV14 keeps
                    // that to one pending request.
                    if (_strTaximeterVersion == "ENG18" || _strTaximeterVersion == "ENG01")
                    {
                        _strTaximeterSubVersion = "3";
                    }

                    if (_strTaximeterSubVersion == "")
                    {
                        SendGetSubVersion();
                    }

                    string str = string.Format("CommTax Vehicle: {0}, Driver: {1}, Status: {2}, Country: {3}, Date: {4}", 
                        f1_rg.vehicle, f1_rg.driver, f1_rg.status, f1_rg.country_version, f1_rg.country_version_date);

                    _dateTAX = DateTime.Now;
                    nReturn = 1;
                }

                // SV event type
                if (strCommand == "SV" && (len > 7))
                {
                    // The byte after the command is taken as a plain number: 2 to 9 become that
                    // digit as text, and anything else becomes "3", including ASCII digits such as
                    // 0x35.
                    switch(pek[PARSE_DATA_OFFSET])
                    {
                        case 2: _strTaximeterSubVersion = "2"; break;
                        case 3: _strTaximeterSubVersion = "3"; break;
                        case 4: _strTaximeterSubVersion = "4"; break;
                        case 5: _strTaximeterSubVersion = "5"; break;
                        case 6: _strTaximeterSubVersion = "6"; break;
                        case 7: _strTaximeterSubVersion = "7"; break;
                        case 8: _strTaximeterSubVersion = "8"; break;
                        case 9: _strTaximeterSubVersion = "9"; break;
                        default: _strTaximeterSubVersion = "3"; break;
                    }

                    string str = string.Format("CommTax SV: {0}, {1}", 
                        _strTaximeterVersion, _strTaximeterSubVersion);
                    DoLog(str);

                    _dateTAX = DateTime.Now;
                    nReturn = 1;
                }


                // Each SQ packet adds its payload to f1_sq.data; the first of a transfer also
                // carries the shift header read by ParseShift.
                if (strCommand == "SQ" && (len > 7))
                {
                    string strlog = string.Format("CommTax SQ: len: {0}, packet: {1}",
                        f1_sq.data_len, _f1_sq_packet);
                    DoLog(strlog);

                    // first packet contains shift id;
                    if (_f1_sq_packet == 0)
                    {
                        ParseShift(ref pek, len);
                    }

                    // copy every data
                    int l = len - PARSE_DATA_OFFSET - 2;
                    if (l < 0)
                    {
                        l = 0;
                    }
                    // Copies the payload after the 7 header bytes, leaving out the last two
                    // decoded bytes, which in a hex-coded frame are the checksum and the pair
                    // starting at ETX; a negative length becomes 0. Array.Copy throws if the
                    // transfer outgrows the 32769-byte buffer, and EndReading's general catch then
                    // drops the frame without an ACK.
                    Array.Copy(pek, PARSE_DATA_OFFSET, f1_sq.data, f1_sq.data_len, l);

                    f1_sq.data_len = f1_sq.data_len + l;
                    _f1_sq_packet++;

                    _dateTAX = DateTime.Now;

                    nReturn = 1;
                }

                if (nReturn == 0)
                {
                    string str = string.Format("CommTax Command: {0} Len: {1}", 
                        strCommand, len);
                    DoLog(str);
                }
            }

            return nReturn;
        } // ParseData

        /// <summary>
        /// Builds a string of len characters, one per byte, starting at offset.
        /// </summary>
        private string ParseString(ref byte[] pek, int offset, int len)
        {
            string str = "";

            for (int i = offset; i < offset + len; i++)
            {
                str += System.Convert.ToChar(pek[i]).ToString();
            }
            
            return str;
        } // ParseString

        /// <summary>
        /// Little-endian 16-bit value: bytes 0x34, 0x12 give 0x1234.
        /// </summary>
        private int ParseUShort(ref byte[] pek, int offset)  // 16-bit
        {
            int ValueF = 0;

            ValueF = pek[offset];
            ValueF += pek[offset + 1] * 256;
            
            return ValueF;
        } // ParseUShort

        /// <summary>
        /// Little-endian 24-bit value, lowest byte first.
        /// </summary>
        private long ParseUTris(ref byte[] pek, int offset)  // 24-bit
        {
            long ValueF = 0;

            ValueF = ((long)(pek[offset + 0]));
            ValueF += ((long)(pek[offset + 1] * 256));
            ValueF += ((long)(pek[offset + 2] * 256 * 256));
            
            return ValueF;
        } // ParseUTris

        /// <summary>
        /// Little-endian 32-bit value, lowest byte first; ParseData and ParseShift read ids with
        /// it.
        /// </summary>
        private long ParseLong(ref byte[] pek, int offset)  // 32-bit
        {
            long ValueF = 0;

            ValueF = ((long)(pek[offset + 0]));
            ValueF += ((long)(pek[offset + 1] * 256));
            ValueF += ((long)(pek[offset + 2] * 256 * 256));
            ValueF += ((long)(pek[offset + 3] * 256 * 256 * 256));

            return ValueF;
        } // ParseLong

        /// <summary>
        /// Reads a 24-bit count of minutes since 1 January of start_year and formats that moment as
        /// yyyy-MM-dd HH:mm:ss. Example: 1440 with start_year 1988 gives 1988-01-02 00:00:00. The
        /// 24-bit range covers just under 32 years.
        /// </summary>
        private string ParseUTrisDate(ref byte[] pek, int offset, int start_year)  // 24-bit
        {
            long ValueF = 0;

            ValueF = ParseUTris(ref pek, offset);

            DateTime dt;
            dt = new DateTime(start_year, 1, 1, 0, 0, 0);

            TimeSpan span = new TimeSpan(ValueF * TimeSpan.TicksPerMinute);
            dt += span;

            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        } // ParseUTrisDate

        /// <summary>
        /// Reads the shift header at the start of the first SQ payload: three 24-bit minute stamps,
        /// a 16-bit zone and six 32-bit values, of which the shift id goes to _lShiftId and the
        /// last two go into the status text. Always returns 0.
        /// </summary>
        private int ParseShift(ref byte[] pek, int len)
        {
            int ret = 0;

            int start_year = 1988;
            int offset = PARSE_DATA_OFFSET;
            string strDate, strTS, strTaxPlate;
            int nZone;
            long lDriverID;

            long shift_id, lAz;
            long lFCheck, lInsd, lRnd;

            strDate = ParseUTrisDate(ref pek, offset, start_year);
            // If the first stamp, counted from 1988, falls in a year starting with 1, all three
            // stamps are counted from 2008 instead. Example: a count worth 5 years gives 1993, so
            // it is redone as 2013.
            if (strDate.Substring(0, 1) == "1")
            {
                start_year = 2008;
                strDate = ParseUTrisDate(ref pek, offset, start_year);
            }
            offset += 3;
            strTS = ParseUTrisDate(ref pek, offset, start_year);
            offset += 3;

            strTaxPlate = ParseUTrisDate(ref pek, offset, start_year);
            offset += 3;

            nZone = ParseUShort(ref pek, offset);
            offset += 2;
            lDriverID = ParseLong(ref pek, offset);
            offset += 4;

            shift_id = ParseLong(ref pek, offset);
            offset += 4;

            lFCheck = ParseLong(ref pek, offset);
            offset += 4;
            lInsd = ParseLong(ref pek, offset);
            offset += 4;

            lAz = ParseLong(ref pek, offset);
            offset += 4;
            lRnd = ParseLong(ref pek, offset);
            offset += 4;

            _lShiftId = shift_id;

            _strToast = string.Format("Tömmer körpass: {0}, Kvitto: {1} - {2}",
                shift_id, lAz, lRnd);
            DoLog(_strToast);

            return ret;
        } // ParseShift

        /// <summary>
        /// Copies the first len bytes, appends the two fixed bytes 0xF0 and 0x01, and returns the
        /// buffer compressed by Ionic.Zlib's ZlibStream.
        /// </summary>
        public static byte[] compress(byte[] data, int len)
        {
            byte[] chkBytes = new byte[len + 2];
            chkBytes[len + 0] = 0xF0;
            chkBytes[len + 1] = 0x01;
            System.Array.Copy(data, chkBytes, len);

            return Ionic.Zlib.ZlibStream.CompressBuffer(chkBytes);
        } // compress


        #region Data and methods to be used as a producer thread.
        /// <summary>
        /// Receive buffer filled by BeginRead from _byteBufferPointer; bytesNeeded is its size, so
        /// a full buffer makes the next read ask for 0 bytes and EndReading then drops the
        /// contents.
        /// </summary>
        private byte[] byteBuffer = new byte[8192];
        private int bytesNeeded = 8192;
        /// <summary>
        /// Number of bytes of an incomplete frame held at the start of byteBuffer; reset to 0
        /// whenever a frame is handled or dropped.
        /// </summary>
        private int _byteBufferPointer = 0;
        /// <summary>
        /// Scratch copy made by HandleIncomingData before decoding.
        /// </summary>
        private byte[] byteBufferOld = new byte[8192];

        /// <summary>
        /// Offsets into the decoded _rzRawBuffer: the command letters sit at 4 and 5, and data
        /// starts at 7.
        /// </summary>
        private const int PARSE_DATA_OFFSET = 7;
        private const int PACKET_TYPE_OFFSET = 4;


        private byte[] _rzRawBuffer = new byte[131072];

        /// <summary>
        /// Remembered by Connect so Send and DoSend can reconnect without an address.
        /// </summary>
        private String serialAdress = "";

        private bool _bConnected = false;
        private bool _bBusy = false;
        /// <summary>
        /// _bWaitAck is set by DoSend until a reply byte arrives, and _bWaitEot is set after we ACK
        /// a frame until the meter's next byte; while either is set, WriteTimer sends nothing.
        /// </summary>
        private bool _bWaitAck = false;
        private bool _bWaitEot = false;
        /// <summary>
        /// Set by a successful Connect; HandleIncomingData and ParseData ignore frames while it is
        /// false.
        /// </summary>
        private bool _bRunning = false;
        /// <summary>
        /// Gate for RG, RB and RP in Send; cleared by SendGetShift and set again when a shift
        /// transfer ends or through EnableRGRB.
        /// </summary>
        private bool _bEnableRGRB = true;

        /// <summary>
        /// Busy ticks counted by WriteTimer; on the 11th, the wait flags are forced clear.
        /// </summary>
        private int _nSendErrors = 0;


        /// <summary>
        /// Seat-sensor debounce state for the SB branch of ParseData: the previous reported reading
        /// and the count of 1s in the current run.
        /// </summary>
        private int _last_alarm = 0;
        private int _NoAlarms = 0;

        /// <summary>
        /// Meter version from SG and sub-version from SV; while the sub-version is empty, each SG
        /// reply requests SV 14.
        /// </summary>
        public String _strTaximeterVersion = "";
        public String _strTaximeterSubVersion = "";

        /// <summary>
        /// Time the last SB, SG, SV or SQ reply was parsed.
        /// </summary>
        public DateTime _dateTAX = DateTime.Now;

        private BluetoothAdapter bluetoothAdapter;
        private BluetoothSocket bluetoothSocket;
        private System.IO.Stream stream;
        #endregion
    }
}
