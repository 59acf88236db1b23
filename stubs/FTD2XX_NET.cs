// Stand-in for FTDI's FTD2XX_NET wrapper (the D2XX driver), which no registry here serves. Only the
// members the form calls are here. Behind them sits an in-process stand-in of one attached PH-Bp
// board, PHBpBoard, which answers every command the form sends.
//
// Command frame (form to board), 16 bytes:
//   0-1  sync 0x55 0xAA        2  command letter      3  frame length
//   4    sum of bytes 5-15     5-15  parameters
// Status reply (board to form), 32 bytes, sent for every valid frame:
//   0-1  sync 0xAA 0x55        2  command letter echoed
//   3    board type (0 PH, 1 PH-Bp)       4  mode byte       5  current-limit byte (A)
//   6    Vin in 0.1 V
//   7-9  channel 1 settings: Ipick, Ihold in 0.1 A, Tpick in 2 ms      10-12  channel 2 settings
//   13-19 channel 1 measurements of its last pulse: T-rise in 0.1 ms (2 bytes, high first),
//         Ipick in 0.1 A, pick duty %, Ihold in 0.1 A, hold duty %, OK (1) or fail (0)
//   20-26 channel 2 measurements (channel code 2: the negative direction in bipolar mode)
//   27   flags: bit 0 camera timer wired, bit 1 camera timer error since the last reply
//   31   sum of bytes 0-30
// After the status reply to 'G' come 32768 capture bytes: 16384 samples 65 us apart, the current
// in 25 mA units in 10 bits, top 8 bits in the first byte, low 2 bits in the top of the second;
// bit 0 of the second byte flags the sample where the output switched to hold.
using System;
using System.Collections.Generic;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS { FT_OK, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR }

        public bool IsOpen { get; private set; }

        public FT_STATUS OpenByIndex(uint index)
        {
            if (index != 0)
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            PHBpBoard.Attached.tx.Clear();
            IsOpen = true;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            IsOpen = false;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout)
        {
            return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            if (!IsOpen)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            PHBpBoard.Attached.receive(dataBuffer, numBytesToWrite);
            numBytesWritten = (uint)numBytesToWrite;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetRxBytesAvailable(ref uint RxQueue)
        {
            RxQueue = IsOpen ? (uint)PHBpBoard.Attached.tx.Count : 0;
            return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            if (!IsOpen)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            Queue<byte> tx = PHBpBoard.Attached.tx;
            while (numBytesRead < numBytesToRead && tx.Count > 0)
                dataBuffer[numBytesRead++] = tx.Dequeue();
            return FT_STATUS.FT_OK;
        }
    }

    // The board: a coil of resistance R and inductance L on a fixed supply, driven by the stored
    // settings. The output chops to hold Ipick until Tpick, then to hold Ihold.
    public class PHBpBoard
    {
        public static readonly PHBpBoard Attached = new PHBpBoard();
        public const double Vin = 24.0, R = 2.0, L = 0.02;
        public const byte BipolarMode = 0x10, DualMode = 0x12;

        // bytes 5-12 of the last 'W': Ipick1, Ihold1, Tpick1, mode, Ipick2, Ihold2, Tpick2, limit
        public byte[] settings = { 40, 10, 30, BipolarMode, 40, 10, 30, 21 };
        public bool[] output = new bool[3];              // by channel code 1 and 2
        public byte[][] meas = { new byte[7], new byte[7] };
        public byte test, test_channel, test_duty;       // last 't' output test and its duty
        public bool cam_running, cam_error;
        public char cam_last;                            // last 'T' camera-timer command
        public byte brightness;
        internal Queue<byte> tx = new Queue<byte>();

        internal void receive(byte[] f, int n)
        {
            byte sum = 0;
            for (int i = 5; i < n; i++)
                sum += f[i];
            if (n < 16 || f[0] != 0x55 || f[1] != 0xAA || f[3] != n || f[4] != sum)
                return;                                  // a broken frame gets no reply
            byte[] capture = null;
            int ch = f[5] == 2 ? 2 : 1;
            switch ((char)f[2])
            {
                case 'W':
                    Array.Copy(f, 5, settings, 0, 8);
                    break;
                case 'S':
                    output[ch] = true;
                    pulse(ch);
                    break;
                case 'P':
                    // outside dual mode both channel codes drive the one output
                    output[ch] = false;
                    output[3 - ch] &= settings[3] == DualMode;
                    break;
                case 'G':
                    capture = pulse(ch);
                    break;
                case 't':
                    if (f[5] == 3)
                        test_duty = f[7];
                    else
                        test = f[5];
                    if (f[5] == 2 || f[5] == 3)
                        test_channel = f[6];
                    break;
                case 'T':
                    // starting the timer while it runs is an error the camera timer reports
                    if (f[5] == 's' || f[5] == 'm')
                        cam_error |= cam_running;
                    if (f[5] != 'r')
                        cam_last = (char)f[5];
                    if (f[5] == 's' || f[5] == 'm' || f[5] == 'p')
                        cam_running = f[5] != 'p';
                    if (f[5] == 'b')
                        brightness = f[6];
                    break;
                case 'R':
                    break;
                default:
                    return;
            }
            reply(f[2]);
            if (capture != null)
                foreach (byte b in capture)
                    tx.Enqueue(b);
        }

        void reply(byte cmd)
        {
            byte[] s = new byte[32];
            s[0] = 0xAA;
            s[1] = 0x55;
            s[2] = cmd;
            s[3] = 1;
            s[4] = settings[3];
            s[5] = settings[7];
            s[6] = (byte)(Vin * 10);
            Array.Copy(settings, 0, s, 7, 3);
            Array.Copy(settings, 4, s, 10, 3);
            Array.Copy(meas[0], 0, s, 13, 7);
            Array.Copy(meas[1], 0, s, 20, 7);
            s[27] = (byte)(1 | (cam_error ? 2 : 0));
            cam_error = false;
            for (int i = 0; i < 31; i++)
                s[31] += s[i];
            foreach (byte b in s)
                tx.Enqueue(b);
        }

        // Drives channel code ch once, stores its measurements and returns the capture bytes.
        // Channel 2 has settings of its own only in dual mode.
        byte[] pulse(int ch)
        {
            int o = (ch == 2 && settings[3] == DualMode) ? 4 : 0;
            double ipick = settings[o] / 10.0, ihold = settings[o + 1] / 10.0, tpick = settings[o + 2] * 2.0;
            double imax = Vin / R, tau = L / R * 1000;   // ms
            double ireached = Math.Min(ipick, imax * (1 - Math.Exp(-tpick / tau)));
            double trise = ipick < imax ? Math.Min(-tau * Math.Log(1 - ipick / imax), tpick) : tpick;
            double ihold_out = Math.Min(ihold, imax);
            bool ok = trise < tpick && ihold <= imax;
            int tr = (int)(trise * 10);
            meas[ch - 1] = new byte[] { (byte)(tr >> 8), (byte)tr,
                (byte)Math.Round(ireached * 10), (byte)Math.Round(ireached * R / Vin * 100),
                (byte)Math.Round(ihold_out * 10), (byte)Math.Round(ihold_out * R / Vin * 100), (byte)(ok ? 1 : 0) };

            byte[] c = new byte[32768];
            bool hold = false;
            for (int j = 0; j < 16384; j++)
            {
                double t = j * 0.065, i;
                if (t < tpick)
                    i = Math.Min(ipick, imax * (1 - Math.Exp(-t / tau)));
                else
                    i = ihold_out + (ireached - ihold_out) * Math.Exp(-(t - tpick) / tau);
                int v = Math.Min(1023, (int)Math.Round(i / 0.025));
                c[j * 2] = (byte)(v >> 2);
                c[j * 2 + 1] = (byte)(((v & 3) << 6) | (t >= tpick && !hold ? 1 : 0));
                hold |= t >= tpick;
            }
            return c;
        }
    }
}
