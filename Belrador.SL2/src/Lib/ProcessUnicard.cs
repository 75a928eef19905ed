/*
 * Converts between a Unicard model and fixed-size frames: Process copies a 32-byte received frame,
 * always rebuilds a 16-byte output frame from the card's outputs, and, when told the frame holds
 * data, decodes GC-ready bits, temperature readings and analog channels back into the card. The
 * output array belongs to this instance and is reused, so GetOutput returns the same buffer that
 * the next Process call overwrites. Temperature readings pass through five-sample rolling averages
 * per zone, and readings at or below zero through an interpolated TC correction table built once
 * in the constructor. Heater power bytes come from each zone's setpoint and history, and are
 * forced to zero when LastProcess is null or every zone's average is zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belrador.Common.Enums;
using Belrador.Common.Functions.Formats.Numerics;
using Belrador.SL2.Enums;
using Belrador.SL2.Models;
using Belrador.SL2.Models.Base;

namespace Belrador.SL2.Lib
{
    internal class ProcessUnicard
    {
        /// <summary>
        /// Added to the board number in output byte 0 while the link is flagged active; with board
        /// 3 that byte becomes 67.
        /// </summary>
        private const byte SIXTYFOUR = 64;
        /// <summary>
        /// Written as the last output byte. Data bytes 1–13 have any 13 changed to 12, so inside
        /// them this value appears only where the code writes it.
        /// </summary>
        private const byte THIRTEEN = 13;
        private const int V_OFFSET = 1750;
        private const int V_OFFSET2 = 1543;
        private const int V_SCALE = 5000;

        /// <summary>
        /// Rolling windows of the last five converted readings for zones 1–4. They are dequeued and
        /// enqueued together, so all four hold the same count and checking one count stands for
        /// all.
        /// </summary>
        private readonly Queue<double> _H1Average;
        private readonly Queue<double> _H2Average;
        private readonly Queue<double> _H3Average;
        private readonly Queue<double> _H4Average;

        /// <summary>
        /// Private copy of the last 32 received bytes, overwritten on each Process call.
        /// </summary>
        private byte[] _Input;
        /// <summary>
        /// Write-byte table indexed by valve position 1–16 with index 0 left at 0; filled by
        /// InitializeMPOS and read by both byte-8 encoders.
        /// </summary>
        private byte[] _MPOS_WR;
        private byte[] _Output;

        /// <summary>
        /// TC correction table: entries 0–200 are filled by InitializeTCCorrection and searched
        /// downward from 200 by LookupCorrection.
        /// </summary>
        private readonly short[] _TC_Correction;
        private readonly Unicard _Unicard;

        /// <summary>
        /// Order matters: the tables and the four queues must exist before the closing Process
        /// call, which encodes an initial output frame from the card's current outputs. Passing
        /// false stops that call before any received bytes are decoded or LastProcess is set.
        /// </summary>
        public ProcessUnicard(Unicard unicard)
        {
            _Input = new byte[32];
            _Output = new byte[16];
            _TC_Correction = new short[221];

            _Unicard = unicard;

            InitializeTCCorrection();
            InitializeMPOS();

            _H1Average = new Queue<double>(5);
            _H2Average = new Queue<double>(5);
            _H3Average = new Queue<double>(5);
            _H4Average = new Queue<double>(5);

            Process(_Input, false);
        }

        /// <summary>
        /// Returns the live buffer, not a copy; a caller that keeps it across Process calls sees it
        /// change.
        /// </summary>
        internal byte[] GetOutput()
        {
            return _Output;
        }

        /// <summary>
        /// Needs at least 32 input elements, or indexing throws IndexOutOfRangeException; only the
        /// first 32 are used. The output frame is built on every call, and decoding runs afterwards
        /// only when processReceivedData is true.
        /// </summary>
        internal void Process(byte[] input, bool processReceivedData)
        {
            for (var i = 0; i < 32; i++)
            {
                _Input[i] = 0;
            }
            for (var i = 0; i < 32; i++)
            {
                _Input[i] = input[i];
            }
            //
            //add 64 to the start byte if the link is active
            if (_Unicard.LinkActive)
            {
                // Convert.ToByte throws OverflowException when the sum exceeds 255, that is for
                // board numbers above 191.
                _Output[0] = System.Convert.ToByte(_Unicard.BoardNumber + SIXTYFOUR);
            }
            else
            {
                _Output[0] = _Unicard.BoardNumber;
            }
            // Cleared after every frame, so the added 64 is sent once each time LinkActive is set
            // to true again.
            _Unicard.LinkActive = false;

            // Each analog out is limited to a byte, and a resulting 13 is sent as 12; the same
            // substitution guards bytes 7–13.
            _Output[1] = Bytes.Replace(Bytes.LimitToByte(_Unicard.AnalogOut1.Value), (byte) 13, (byte) 12);
            _Output[2] = Bytes.Replace(Bytes.LimitToByte(_Unicard.AnalogOut2.Value), (byte) 13, (byte) 12);
            _Output[3] = Bytes.Replace(Bytes.LimitToByte(_Unicard.AnalogOut3.Value), (byte) 13, (byte) 12);
            _Output[4] = Bytes.Replace(Bytes.LimitToByte(_Unicard.AnalogOut4.Value), (byte) 13, (byte) 12);
            _Output[5] = Bytes.Replace(Bytes.LimitToByte(_Unicard.AnalogOut5.Value), (byte) 13, (byte) 12);
            _Output[6] = Bytes.Replace(Bytes.LimitToByte(_Unicard.AnalogOut6.Value), (byte) 13, (byte) 12);
            _Output[7] = Bytes.Replace(Bytes.LimitToByte(GenerateSolenoids()), (byte) 13, (byte) 12);

            // Byte 8 has two encodings chosen per card: with MPOS bits enabled it is assembled bit
            // by bit, otherwise it is the table value minus a GC-out adjustment.
            if (_Unicard.IsMPOSBitsEnabled)
            {
                _Output[8] = Bytes.Replace(Bytes.LimitToByte(GenerateGCStartAndMPOSBits()), (byte) 13, (byte) 12);
            }
            else
            {
                _Output[8] = Bytes.Replace(Bytes.LimitToByte(GenerateGCStartAndMPOS()), (byte) 13, (byte) 12);
            }

            _Output[9] = Bytes.Replace(Bytes.LimitToByte(GenerateLEDsAndTwoPosValve()), (byte) 13, (byte) 12);

            // Fills bytes 10–13.
            GenerateHeaters();

            _Output[14] = 255;
            _Output[15] = THIRTEEN;

            if (!processReceivedData)
            {
                return;
            }
            // Stamped only for frames carrying data; GenerateHeaters tests this value on later
            // calls.
            _Unicard.LastProcess = DateTime.Now;

            // BitArray indexes a byte from its least significant bit, so b[6] and b[7] are the
            // bits worth 64 and 128 in input byte 1.
            var b = new BitArray(new[] {_Input[1]});

            _Unicard.GCIn1 = GetIsGCReady(b[6]);
            _Unicard.GCIn2 = GetIsGCReady(b[7]);

            b = null;

            // Queue capacity 5 is only an initial size; this check is what caps each window at
            // five samples by dropping the oldest before the new one is added.
            if (_H1Average.Count >= 5)
            {
                _H1Average.Dequeue();
                _H2Average.Dequeue();
                _H3Average.Dequeue();
                _H4Average.Dequeue();
            }

            // Zones are read in reverse byte order, from zone 1 in bytes 8–9 to zone 4 in bytes
            // 2–3, with the low byte first in each pair.
            _H1Average.Enqueue(ConvertTC(_Unicard.TemperatureZone1, _Input[8], _Input[9]));
            _H2Average.Enqueue(ConvertTC(_Unicard.TemperatureZone2, _Input[6], _Input[7]));
            _H3Average.Enqueue(ConvertTC(_Unicard.TemperatureZone3, _Input[4], _Input[5]));
            _H4Average.Enqueue(ConvertTC(_Unicard.TemperatureZone4, _Input[2], _Input[3]));

            // Each zone's value is the average of up to five readings rounded to a whole number;
            // for example readings 95.7, 96.1 and 96.3 average 96.03 and set 96.
            _Unicard.TemperatureZone1.SetValue(Math.Round(_H1Average.Average(), 0));
            _Unicard.TemperatureZone2.SetValue(Math.Round(_H2Average.Average(), 0));
            _Unicard.TemperatureZone3.SetValue(Math.Round(_H3Average.Average(), 0));
            _Unicard.TemperatureZone4.SetValue(Math.Round(_H4Average.Average(), 0));

            // Remaining byte pairs, low byte first: analog ins 1–6 from bytes 10–21, voltage
            // sensors 3, 1 and 2 from bytes 22–27, and pressure sensors 1–2 from bytes 28–31.
            _Unicard.AnalogIn1.SetValue(ConvertAnalog(_Unicard.AnalogIn1, _Input[10], _Input[11]));
            _Unicard.AnalogIn2.SetValue(ConvertAnalog(_Unicard.AnalogIn2, _Input[12], _Input[13]));
            _Unicard.AnalogIn3.SetValue(ConvertAnalog(_Unicard.AnalogIn3, _Input[14], _Input[15]));
            _Unicard.AnalogIn4.SetValue(ConvertAnalog(_Unicard.AnalogIn4, _Input[16], _Input[17]));
            _Unicard.AnalogIn5.SetValue(ConvertAnalog(_Unicard.AnalogIn5, _Input[18], _Input[19]));
            _Unicard.AnalogIn6.SetValue(ConvertAnalog(_Unicard.AnalogIn6, _Input[20], _Input[21]));
            _Unicard.VoltageSensor3.SetValue(ConvertAnalog(_Unicard.VoltageSensor3, _Input[22], _Input[23]));
            _Unicard.VoltageSensor1.SetValue(ConvertAnalog(_Unicard.VoltageSensor1, _Input[24], _Input[25]));
            _Unicard.VoltageSensor2.SetValue(ConvertAnalog(_Unicard.VoltageSensor2, _Input[26], _Input[27]));
            _Unicard.PressureSensors1.SetValue(ConvertAnalog(_Unicard.PressureSensors1, _Input[28], _Input[29]));
            _Unicard.PressureSensors2.SetValue(ConvertAnalog(_Unicard.PressureSensors2, _Input[30], _Input[31]));
        }

        /// <summary>
        /// Returns false while no samples exist, which also keeps Average from throwing on an empty
        /// queue. Returns true only when all four averages are exactly zero.
        /// </summary>
        private bool AreAllThermoCouplesReadingZero()
        {
            if (_H1Average.Count <= 0)
            {
                return false;
            }

            if (_H1Average.Average() != 0.0)
            {
                return false;
            }

            if (_H2Average.Average() != 0.0)
            {
                return false;
            }

            if (_H3Average.Average() != 0.0)
            {
                return false;
            }

            return _H4Average.Average() == 0.0;
        }

        /// <summary>
        /// Joins the bytes into a 16-bit value, drops its low four bits by integer division,
        /// applies gain per thousand and subtracts zero, all in integer arithmetic. Example: low 0
        /// and high 16 give 4096/16 = 256; gain 2000 gives 512000/1000 = 512; zero 12 leaves 500.
        /// The item must also implement ICalibrationItems, or the cast throws InvalidCastException.
        /// </summary>
        private int ConvertAnalog(ICalibrationSetValue<double> item, int lowByte, int HiByte)
        {
            var x = (ICalibrationItems) item;
            var input = (lowByte + (HiByte*256))/16;

            return ((x.Gain.Value*input)/1000) - x.Zero.Value;
        }

        /// <summary>
        /// Scales the raw 16-bit value onto 0–5000, subtracts V_OFFSET2, applies gain per thousand
        /// and zero, then divides by 10. Example: raw 32768 gives about 2500.04; with gain 1000 and
        /// zero 0 this becomes 957.04, returned as 95.7.
        /// </summary>
        private double ConvertTC(object temperatureZone, int lowByte, int HiByte)
        {
            var i = (TemperatureZone) temperatureZone;

            double myTemp = 0;
            double tempX = 0;
            double myTC = 0;

            myTemp = lowByte + (HiByte*256);
            tempX = (5000*myTemp)/65535;
            myTC = (i.Gain.Value*(tempX - V_OFFSET2))/1000 - i.Zero.Value;

            if (myTC <= 0)
            {
                // Convert.ToInt32 rounds to the nearest integer before the lookup. The lookup
                // yields a multiple of 10, so after the division below the result is a whole
                // number.
                myTC = LookupCorrection(System.Convert.ToInt32(myTC));
            }

            myTC = myTC/10;

            return myTC;
        }

        /// <summary>
        /// Looks up the table byte for the low five bits of MultiPositionValve, then subtracts 1
        /// for GCOut1 and 2 for GCOut2, or 3 when both are set. Example: position 1 gives 127, and
        /// with only GCOut2 set the result is 125.
        /// </summary>
        private int GenerateGCStartAndMPOS()
        {
            int myMPOS = _Unicard.MultiPositionValve & 31;

            int myGCSMPOS = _MPOS_WR[myMPOS];

            if (_Unicard.GCOut1 & _Unicard.GCOut2)
            {
                myGCSMPOS = myGCSMPOS - 3;
            }
            else if (!_Unicard.GCOut1 & _Unicard.GCOut2)
            {
                myGCSMPOS = myGCSMPOS - 2;
            }
            else if (_Unicard.GCOut1 & !_Unicard.GCOut2)
            {
                myGCSMPOS = myGCSMPOS - 1;
            }
            else
            {
                myGCSMPOS = myGCSMPOS - 0; //Keep compiler happy
            }


            return myGCSMPOS;
        }

        private byte GenerateGCStartAndMPOSBits()
        {
            //CurrentPosition   aesMPOS      UDLBPos  WR  Hardware UDLB Position
            //1                 1            2        127  Port 1
            //2                 2            1        191  Port 2
            //3                 3            6         63  Port 3
            //4                 4            5        223  Port 4
            //5                 5            4         95  Port 5
            //6                 6            3        159  Port 6
            //7                 7            8         31  Port 7
            //8                 8            7        239  Port 8
            //9                 9           10        111  Port 9
            //10               10            9        247  Port 10
            //11               11           12        119  Port 11
            //12               12           11        183  Port 12
            //13               13           14         55  Port 13
            //14               14           13        215  Port 14
            //15               15           16         87  Port 15
            //16               16           15        151  Port 16

            var vWR = _MPOS_WR[_Unicard.MultiPositionValve];

            // Starts from all bits set. Bits 0 and 1 are cleared when GCOut1 or GCOut2 is on, bits
            // 2–4 come from the table byte, and bits 5–7 take MPOSBit3, MPOSBit2 and MPOSBit1.
            // Example: position 1 (127) with only GCOut1 and no MPOS bits gives 00011110, which is
            // 30.
            var UDLB = new BitArray(new[] {vWR});
            var Output = new BitArray(new byte[] {255});

            Output.Set(0, !_Unicard.GCOut1);
            Output.Set(1, !_Unicard.GCOut2);

            Output.Set(2, UDLB[2]);
            Output.Set(3, UDLB[3]);
            Output.Set(4, UDLB[4]);
            Output.Set(5, _Unicard.MPOSBit3);
            Output.Set(6, _Unicard.MPOSBit2);
            Output.Set(7, _Unicard.MPOSBit1);

            var myRes = new byte[1];
            // BitArray.CopyTo packs bit 0 into the least significant bit of the byte.
            Output.CopyTo(myRes, 0);

            var myReturn = myRes[0];

            myRes = null;


            return myReturn;
        }

        private byte NewGenerateHeater(object obj)
        {
            var temperatureZone = obj as TemperatureZone;

            if (temperatureZone != null)
            {
                var t = temperatureZone;
                var bbRes = BitBdn.Generate(t.TemperatureZoneType, t);

                if (bbRes.IgnoreVT)
                {
                    return bbRes.HeaterPower;
                }

                t.HeaterVT1 = bbRes.VT1;
                t.HeaterVT2 = bbRes.VT2;

                var myHeater = Bytes.LimitToByte(bbRes.HeaterPower + t.HeaterPowerOffset);

                if (myHeater > t.HeaterMax)
                {
                    myHeater = t.HeaterMax;
                }

                t.SetHeaterPower(myHeater);

                return myHeater;
            }
            throw new ArgumentException("object must be of type TemperatureZone");
        }

        /// <summary>
        /// Cryo and Pid zones return HeaterMax limited to a byte. Valve zones return 255 only when
        /// the setpoint is double.MaxValue, otherwise 0. These early returns skip the history shift
        /// and SetHeaterPower; all other zones use the formula below.
        /// </summary>
        private byte GenerateHeater(object temperatureZone)
        {
            var t = (TemperatureZone) temperatureZone;
            
            if (t.TemperatureZoneType == TemperatureZoneTypes.Cryo)
            {
                return Bytes.LimitToByte(t.HeaterMax);
            }

            if (t.TemperatureZoneType == TemperatureZoneTypes.Pid)
            {
                return Bytes.LimitToByte(t.HeaterMax);
            }

            if (t.TemperatureZoneType == TemperatureZoneTypes.Valve)
            {
                if (t.Setpoint == double.MaxValue)
                {
                    return 255;
                }
                else
                {
                    return 0;
                }
            }

            // Values are scaled by d = 10 so the formula works in tenths. h is the setpoint error,
            // forced to 1 when zero so the division below never has a zero divisor.
            double h = 0;
            double d = 10;
            var VT2 = t.HeaterVT2*d;
            var VT1 = t.Value*d;
            var SP = t.Setpoint*d;

            h = SP - VT1;

            if (h == 0)
            {
                h = 1;
            }
            // Only the C3 term is divided by h. Example: setpoint 100, Value 90, HeaterVT2 88, C1
            // 0, C2 5 and C3 10 give SP 1000, VT1 900, VT2 880 and h 100, so (640 + 500 −
            // 200/100)/10 = 113.8 before offset and cap.
            var Heater = ((640 + t.HeaterConfig.C1 + ((SP - VT1)*t.HeaterConfig.C2) - ((VT1 - VT2)*t.HeaterConfig.C3)/h))/d;

            // History shifts after use, so on the next call HeaterVT2 holds the value this call
            // stored in HeaterVT1.
            t.HeaterVT2 = t.HeaterVT1;
            t.HeaterVT1 = t.Value;

            Heater = Heater + t.HeaterPowerOffset;

            // The cap applies before byte limiting; the same limited value is stored on the zone
            // and returned.
            if (Heater > t.HeaterMax)
            {
                Heater = t.HeaterMax;
            }

            t.SetHeaterPower(Bytes.LimitToByte(Heater));

            return Bytes.LimitToByte(Heater);
        }

        /// <summary>
        /// Zone bytes are written in reverse, from zone 4 in byte 10 to zone 1 in byte 13. In the
        /// all-zero branch no zone's heater history or stored power is touched.
        /// </summary>
        private void GenerateHeaters()
        {
            if (_Unicard.LastProcess == null || AreAllThermoCouplesReadingZero())
            {
                _Output[10] = 0;
                _Output[11] = 0;
                _Output[12] = 0;
                _Output[13] = 0;
            }
            else
            {
                _Output[10] = Bytes.Replace(GenerateHeater(_Unicard.TemperatureZone4), (byte) 13, (byte) 12);
                _Output[11] = Bytes.Replace(GenerateHeater(_Unicard.TemperatureZone3), (byte) 13, (byte) 12);
                _Output[12] = Bytes.Replace(GenerateHeater(_Unicard.TemperatureZone2), (byte) 13, (byte) 12);
                _Output[13] = Bytes.Replace(GenerateHeater(_Unicard.TemperatureZone1), (byte) 13, (byte) 12);
            }
        }

        /// <summary>
        /// Starts from 255, so unused bits 3, 5, 6 and 7 stay set. Valve bits 0–1 pass through the
        /// inversion gate, while LED bits are written negated, so an LED that is on clears its bit.
        /// Example: no inversion, valves off and LEDs off give 252.
        /// </summary>
        private byte GenerateLEDsAndTwoPosValve()
        {
            var LEDs = new BitArray(new byte[] {255});

            LEDs.Set(0, TwoPosValveInverseGate(_Unicard.TwoPosA));
            LEDs.Set(1, TwoPosValveInverseGate(_Unicard.TwoPosB));
            LEDs.Set(2, !_Unicard.LED2);
            LEDs.Set(4, !_Unicard.LED1);

            var myRes = new byte[1];
            LEDs.CopyTo(myRes, 0);

            var myReturn = myRes[0];

            myRes = null;

            return myReturn;
        }

        /// <summary>
        /// Bits 0–3 stay set, and bits 4–7 carry solenoids 4 down to 1 through the inversion gate.
        /// Example: no inversion with only Solenoid1 on gives 15 + 128 = 143.
        /// </summary>
        private byte GenerateSolenoids()
        {
            var Solenoids = new BitArray(new byte[] {255});

            Solenoids.Set(4, SolenoidInverseGate(_Unicard.Solenoid4));
            Solenoids.Set(5, SolenoidInverseGate(_Unicard.Solenoid3));
            Solenoids.Set(6, SolenoidInverseGate(_Unicard.Solenoid2));
            Solenoids.Set(7, SolenoidInverseGate(_Unicard.Solenoid1));

            var myRes = new byte[1];
            Solenoids.CopyTo(myRes, 0);

            var myReturn = myRes[0];

            myRes = null;

            return myReturn;
        }

        /// <summary>
        /// Index 0 stays 0, and positions 1–16 take the write bytes listed in the comment table in
        /// GenerateGCStartAndMPOSBits.
        /// </summary>
        private void InitializeMPOS()
        {
            _MPOS_WR = new byte[17];

            _MPOS_WR[1] = 127;
            _MPOS_WR[2] = 191;
            _MPOS_WR[3] = 63;
            _MPOS_WR[4] = 223;
            _MPOS_WR[5] = 95;
            _MPOS_WR[6] = 159;
            _MPOS_WR[7] = 31;
            _MPOS_WR[8] = 239;
            _MPOS_WR[9] = 111;
            _MPOS_WR[10] = 247;
            _MPOS_WR[11] = 119;
            _MPOS_WR[12] = 183;
            _MPOS_WR[13] = 55;
            _MPOS_WR[14] = 215;
            _MPOS_WR[15] = 87;
            _MPOS_WR[16] = 151;
        }

        /// <summary>
        /// Sets every tenth entry from 0 to 200 to a fixed value, then fills the nine entries
        /// between each pair linearly, using a step truncated by integer division.
        /// </summary>
        private void InitializeTCCorrection()
        {
            short delta = 0;
            var j = 0;
            var I = 0;

            _TC_Correction[200] = -1446;
            _TC_Correction[190] = -1404;
            _TC_Correction[180] = -1362;
            _TC_Correction[170] = -1312;
            _TC_Correction[160] = -1262;
            _TC_Correction[150] = -1204;
            _TC_Correction[140] = -1146;
            _TC_Correction[130] = -1081;
            _TC_Correction[120] = -1016;
            _TC_Correction[110] = -944;

            _TC_Correction[100] = -872;
            _TC_Correction[90] = -795;
            _TC_Correction[80] = -717;
            _TC_Correction[70] = -634;
            _TC_Correction[60] = -551;
            _TC_Correction[50] = -463;
            _TC_Correction[40] = -375;
            _TC_Correction[30] = -283;
            _TC_Correction[20] = -191;
            _TC_Correction[10] = -96;

            _TC_Correction[0] = 0;


            // Example: between entry 0 (0) and entry 10 (−96) the step is −96/10 = −9 after
            // truncation, so entries 1–9 become −9, −18 … −81, then jump to −96.
            for (j = 0; j <= 199; j += 10)
            {
                delta = _TC_Correction[j];
                delta = System.Convert.ToInt16((_TC_Correction[j + 10] - delta)/10);
                for (I = 1; I <= 9; I++)
                {
                    _TC_Correction[j + I] = System.Convert.ToInt16(_TC_Correction[j] + (I*delta));
                }
            }
        }

        /// <summary>
        /// Applies two separate inversions: Inverted contact type negates the raw bit, and
        /// InverseGCReady negates again, so setting both cancels out. Any other contact type throws
        /// NotImplementedException, which propagates out of Process.
        /// </summary>
        private bool GetIsGCReady(bool rawIsReady)
        {
            var isReady = false;

            if (_Unicard.GCReadyContactType == ContactType.Normal)
            {
                isReady = rawIsReady;
            }
            else if (_Unicard.GCReadyContactType == ContactType.Inverted)
            {
                isReady = !rawIsReady;
            }
            else
            {
                throw new NotImplementedException("Contact enumeration value has not been implemented");
            }

            if (_Unicard.InverseGCReady)
            {
                return !isReady;
            }

            return isReady;
        }

        /// <summary>
        /// Walks down from entry 200 and returns −10 times the first index whose entry is greater
        /// than or equal to the argument. Values below −1446 return −2000; index 0 is never tested,
        /// so no match returns 0. Example: −100 fails at 11 (−105) and matches at 10 (−96), giving
        /// −100.
        /// </summary>
        private int LookupCorrection(int lAdjustedVal)
        {
            var J = 200;

            if (lAdjustedVal < -1446)
            {
                return -2000;
            }

            double myTC = 0;

            do
            {
                if (lAdjustedVal <= _TC_Correction[J])
                {
                    myTC = -1*J*10;
                    break;
                }
                J--;
            } while (!(J <= 0));

            return System.Convert.ToInt32(myTC);
        }

        /// <summary>
        /// Works as an exclusive-or with IsSolenoidsInversed: without inversion it returns the
        /// value, with inversion its negation, as true returns false and false reaches the final
        /// return.
        /// </summary>
        private bool SolenoidInverseGate(bool value)
        {
            if (_Unicard.IsSolenoidsInversed)
            {
                if (value)
                {
                    return false;
                }
            }
            else
            {
                return value;
            }

            return true;
        }

        /// <summary>
        /// Same exclusive-or pattern as SolenoidInverseGate, controlled by IsTwoPosValvesInversed.
        /// </summary>
        private bool TwoPosValveInverseGate(bool value)
        {
            if (_Unicard.IsTwoPosValvesInversed)
            {
                if (value)
                {
                    return false;
                }
            }
            else
            {
                return value;
            }

            return true;
        }
    }
}
