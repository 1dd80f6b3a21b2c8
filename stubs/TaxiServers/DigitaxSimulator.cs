// Stands in for the Digitax F1 taximeter behind the app's Bluetooth link: CommTax's hex frames, ACK/EOT handshake, SB/SG/SV/SQ replies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace TaxiServers
{
    public class DigitaxSimulator : LoopbackServer
    {
        private const byte SOH = 0x01;
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte EOT = 0x04;
        private const byte ACK = 0x06;

        public const int StartFee = 4500;     // 1/100
        public const int FarePerSecond = 50;  // 1/100
        public const int SubVersion = 3;
        public const string Vehicle = "ABC123";
        public const string CountryVersion = "ENG18";

        public long Driver { get; private set; }
        public int Status { get; private set; } = 1;  // 1 free, 2 hired (counting), 3 stopped
        public int Tariff { get; private set; }

        private DateTime _started;
        private int _fare;
        private long _shiftId = 1;
        private long _nextReceipt = 1;
        private long _firstReceipt = 1;
        private readonly DateTime _shiftStart = DateTime.Now;
        // one record a trip from BT on: receipt (at the stop key), booking id, fare, tariff, payment
        private readonly List<long[]> _trips = new List<long[]>();

        public int Fare
        {
            // The fare here grows with time alone: 45.00 at the start, then 0.50 a second, so 10
            // seconds counting read 5000. A real taximeter also counts distance.
            get { return Status == 2 ? StartFee + (int)(DateTime.Now - _started).TotalSeconds * FarePerSecond : _fare; }
        }

        // a frame as CommTax.DoSend builds it: SOH STX, then in hex "0200" "0100", command, packet count 1, data; CRC over STX.., ETX
        public static byte[] Frame(string cmd, byte[] data)
        {
            StringBuilder hex = new StringBuilder("02000100");
            foreach (byte b in Encoding.ASCII.GetBytes(cmd).Concat(new byte[] { 1 }).Concat(data))
            {
                hex.Append(b.ToString("X2"));
            }
            List<byte> frame = new List<byte> { SOH, STX };
            frame.AddRange(Encoding.ASCII.GetBytes(hex.ToString()));
            frame.AddRange(Encoding.ASCII.GetBytes(Crc(frame, 1).ToString("X2")));
            frame.Add(ETX);
            return frame.ToArray();
        }

        private static byte Crc(List<byte> frame, int from)
        {
            byte crc = 0;
            byte pres = 1;
            for (int i = from; i < frame.Count; i++)
            {
                crc += frame[i];
                crc ^= pres;
                pres++;
            }
            return crc;
        }

        protected override void Serve(NetworkStream stream)
        {
            List<byte> frame = null;
            Queue<byte[]> replies = new Queue<byte[]>();
            bool waitAck = false;
            int c;
            while ((c = stream.ReadByte()) >= 0)
            {
                byte b = (byte)c;
                if (frame != null)
                {
                    frame.Add(b);
                    if (b == ETX)
                    {
                        replies = Handle(frame);
                        if (replies != null)
                        {
                            stream.WriteByte(ACK);
                        }
                        frame = null;
                    }
                }
                else if (b == SOH || b == STX)
                {
                    frame = new List<byte> { b };
                    waitAck = false;
                }
                else if (b == EOT && replies != null && replies.Count > 0)
                {
                    // the app has answered our ACK; now the reply
                    Write(stream, replies.Dequeue(), 0);
                    waitAck = true;
                }
                else if (b == ACK && waitAck)
                {
                    // the app took our frame: the next SQ packet (without SOH, as CommTax reads it while it waits for EOT), or EOT
                    if (replies.Count > 0)
                    {
                        Write(stream, replies.Dequeue(), 1);
                    }
                    else
                    {
                        stream.WriteByte(EOT);
                        waitAck = false;
                    }
                }
            }
        }

        private static void Write(NetworkStream stream, byte[] frame, int skip)
        {
            stream.Write(frame, skip, frame.Length - skip);
        }

        // checks a frame of the app and applies it; the replies to send after the app's EOT, or null when the frame is bad
        private Queue<byte[]> Handle(List<byte> frame)
        {
            int start = frame[0] == SOH ? 2 : 1;
            int hexLen = frame.Count - 1 - start;
            if (hexLen < 16 || hexLen % 2 != 0)
            {
                Received("bad frame");
                return null;
            }
            byte[] bytes = new byte[hexLen / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(Encoding.ASCII.GetString(frame.ToArray(), start + 2 * i, 2), 16);
            }
            if (Crc(frame.GetRange(0, frame.Count - 3), start - 1) != bytes[bytes.Length - 1])
            {
                Received("bad CRC");
                return null;
            }
            string cmd = Encoding.ASCII.GetString(bytes, 4, 2);
            byte[] data = bytes.Skip(7).Take(bytes.Length - 8).ToArray();
            Queue<byte[]> replies = new Queue<byte[]>();
            string text = cmd;

            if (cmd == "RG")
            {
                byte[] sg = new byte[52];
                Encoding.ASCII.GetBytes(Vehicle.PadRight(10)).CopyTo(sg, 0);
                BitConverter.GetBytes((uint)Driver).CopyTo(sg, 10);
                sg[14] = (byte)(Driver > 0 ? '1' : '0');
                Encoding.ASCII.GetBytes(new string('0', 15) + CountryVersion + DateTime.Now.ToString("yy-MM-dd HH:mm:ss")).CopyTo(sg, 15);
                replies.Enqueue(Frame("SG", sg));
            }
            else if (cmd == "RB")
            {
                string fare = Fare.ToString("D8") + "00000000";
                byte[] sb = new byte[] { (byte)('0' + Status), (byte)(Status == 2 ? '1' : '0'), 0, (byte)Tariff }
                    .Concat(Encoding.ASCII.GetBytes(fare)).ToArray();
                replies.Enqueue(Frame("SB", sb));
            }
            else if (cmd == "OT")
            {
                long driver;
                long.TryParse(Encoding.ASCII.GetString(data), out driver);
                Driver = driver;
                text += " driver " + driver;
            }
            else if (cmd == "CS")
            {
                Driver = 0;
            }
            else if (cmd == "BT" && data.Length > 0)
            {
                Tariff = data[0];
                Status = 2;
                _started = DateTime.Now;
                _trips.Add(new long[] { 0, 0, 0, Tariff, 0 });
                text += " tariff " + Tariff;
            }
            else if (cmd == "KP" && data.Length > 0)
            {
                int key = data[0] & 0x7f;
                text += " " + (key == 2 ? "stop" : key == 1 ? "return" : key == 16 ? "divider" : key == 8 ? "undo" : key == 4 ? "CR" : key.ToString())
                    + (data[0] >= 128 ? " press" : "");
                // the stop key ends the trip (the app also presses return while counting, when it opens its end dialog)
                if ((key == 2 || key == 1) && Status == 2)
                {
                    _fare = Fare;
                    Status = 3;
                    _trips[_trips.Count - 1][0] = _nextReceipt++;
                    _trips[_trips.Count - 1][2] = _fare;
                }
                if (key == 1)
                {
                    _fare = 0;
                    Tariff = 0;
                    Status = 1;
                }
            }
            else if (cmd == "SV" && data.Length > 0)
            {
                text += " " + data[0].ToString("x2");
                long[] trip = _trips.Count > 0 ? _trips[_trips.Count - 1] : new long[5];
                if (data[0] == 0x05 && data.Length >= 5)
                {
                    trip[1] = BitConverter.ToUInt32(data, 1);
                    text += " id " + trip[1];
                }
                else if (data[0] == 0x0c && data.Length >= 2)
                {
                    trip[4] = data[1];
                    text += " payment " + data[1];
                }
                else if (data[0] == 14)
                {
                    text += " sub-version " + SubVersion;
                    replies.Enqueue(Frame("SV", new byte[] { SubVersion }));
                }
                else if (data[0] == 9)
                {
                    byte[] shift = Shift();
                    for (int i = 0; i < shift.Length; i += 239)
                    {
                        replies.Enqueue(Frame("SQ", shift.Skip(i).Take(239).ToArray()));
                    }
                    text += " get shift " + _shiftId + ", " + _trips.Count + " trips";
                }
                else if (data[0] == 10)
                {
                    _trips.Clear();
                    text += " clear shift";
                    _shiftId++;
                    _firstReceipt = _nextReceipt;
                }
            }
            Received(text);
            return replies;
        }

        // the shift as ParseShift reads it: dates as 24-bit minutes from 2008, zone, driver, shift id, two checks, first and last
        // receipt; then one record a trip: receipt, booking id, fare (uint32), tariff, payment (byte)
        private byte[] Shift()
        {
            List<byte> d = new List<byte>();
            DateTime y2008 = new DateTime(2008, 1, 1);
            foreach (DateTime t in new DateTime[] { _shiftStart, DateTime.Now, DateTime.Now })
            {
                d.AddRange(BitConverter.GetBytes((uint)(t - y2008).TotalMinutes).Take(3));
            }
            d.AddRange(new byte[2]);
            foreach (long v in new long[] { Driver, _shiftId, 0, 0, _firstReceipt, _nextReceipt - 1 })
            {
                d.AddRange(BitConverter.GetBytes((uint)v));
            }
            foreach (long[] trip in _trips)
            {
                d.AddRange(BitConverter.GetBytes((uint)trip[0]).Concat(BitConverter.GetBytes((uint)trip[1])).Concat(BitConverter.GetBytes((uint)trip[2])));
                d.Add((byte)trip[3]);
                d.Add((byte)trip[4]);
            }
            return d.ToArray();
        }
    }
}
