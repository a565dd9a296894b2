/*
 * Drives a pressure-and-temperature data logger over a packet link and turns its raw counts into
 * engineering units. setCommunication must come first. fastconnect then does the handshake, which
 * sets the model, version, unitCount, memory sizes and serial. It reads the E2ROM image, from
 * which the calibration coefficients are parsed, and then loads the current mission. download
 * fills FLASH with 4-byte records that getLoggedReading splits into raw temperature and pressure
 * counts. The counts go through the NTC or RTD formulas, chosen by whether parallelResistor is
 * zero, and through the pressure polynomial. The E2 accessors work on the in-memory E2ROM array
 * and need readE2ROM to have allocated it.
 */
namespace PeltaVia
{
    using System;
    using System.Text;
    using SolnoRel;

    /// <summary>
    /// PeltaVia
    /// </summary>
    public class PressureDiskDevice : PeltaVia
    {
        //OFFSET GLOBALI
        private const int OFS_SERIAL = 0;
        /// <summary>
        /// OFS_CALIBRATION equals OFS_PARALLELRESISTOR, so the calibration block starts at byte 4,
        /// just after the 4-byte serial field.
        /// </summary>
        private const int OFS_CALIBRATION = 4;
        /// <summary>
        /// The address is a 16-bit value in bytes 512 and 513. The description follows at 514 and
        /// runs for 16 bytes up to the note at 530. SetE2NoteByte and GetE2NoteByte use 490 note
        /// bytes, from 530 to 1019.
        /// </summary>
        private const int OFS_ADDRESS = 512;
        private const int OFS_DESCRIPTION = 514;
        private const int OFS_NOTE = 530;

        //E2ROM AND FLASH OFFSETS: SENSOR SPECIFIC
        private const int OFS_PARALLELRESISTOR = 4;
        /// <summary>
        /// Each coefficient is a 4-byte float, so the offsets step by 4. The 19 floats from 4 to 76
        /// end at byte 79, and coeffsFromE2ROM needs an E2ROM of at least 80 bytes to read them
        /// all.
        /// </summary>
        private const int OFS_COMPARISONRESISTOR = 8;
        private const int OFS_NTCA = 12;
        private const int OFS_NTCB = 16;
        private const int OFS_NTCC = 20;
        private const int OFS_NTCD = 24;
        private const int OFS_RC0 = 28;
        private const int OFS_RC1 = 32;
        private const int OFS_RC2 = 36;
        private const int OFS_RC3 = 40;
        private const int OFS_A0 = 44;
        private const int OFS_A1 = 48;
        private const int OFS_A2 = 52;
        private const int OFS_A3 = 56;
        private const int OFS_B0 = 60;
        private const int OFS_B1 = 64;
        private const int OFS_B2 = 68;
        private const int OFS_C0 = 72;
        private const int OFS_C1 = 76;
        /// <summary>
        /// E2Expiry stores its date at 84 as a 32-bit count of seconds from the base DateTime it
        /// builds.
        /// </summary>
        private const int OFS_DATE_CALIB = 80;
        private const int OFS_DATE_EXPIRY = 84;

        /// <summary>Unit count.</summary>
        private float unitCount = 32768;
        /// <summary>Version.</summary>
        private ushort version;
        /// <summary>Epoch.</summary>
        private DateTime epoch;
        /// <summary>Time.</summary>
        private uint time;
        /// <summary>Flash size.</summary>
        private uint flashSize;
        /// <summary>E2Rom size.</summary>
        private uint e2romSize;
        /// <summary>Total acquisition.</summary>
        private uint totalAcq;
        /// <summary>Description.</summary>
        private string description;
        /// <summary>E2Rom.</summary>
        public byte[] E2ROM;
        /// <summary>Flash.</summary>
        public byte[] FLASH;
        /// <summary>Parallel resistor.</summary>
        private float parallelResistor;
        /// <summary>Comparison resistor.</summary>
        private float comparisonResistor;
        /// <summary>NTC a.</summary>
        private float ntcA;
        /// <summary>NTC b.</summary>
        private float ntcB;
        /// <summary>NTC c.</summary>
        private float ntcC;
        /// <summary>NTC d.</summary>
        private float ntcD;
        /// <summary>RC 0.</summary>
        private float rc0;
        /// <summary>RC 1.</summary>
        private float rc1;
        /// <summary>RC 2.</summary>
        private float rc2;
        /// <summary>RC 3.</summary>
        private float rc3;
        /// <summary>a 0.</summary>
        public float A0;
        /// <summary>a 1.</summary>
        public float A1;
        /// <summary>a 2.</summary>
        public float A2;
        /// <summary>a 3.</summary>
        public float A3;
        /// <summary>b 0.</summary>
        public float B0;
        /// <summary>b 1.</summary>
        public float B1;
        /// <summary>b 2.</summary>
        public float B2;
        /// <summary>c 0.</summary>
        public float C0;
        /// <summary>c 1.</summary>
        public float C1;
        /// <summary>Communication.</summary>
        private communication communication;

        /// <summary>Initializes a new instance of the <see cref="PressureDiskDevice" /> class.</summary>
        public PressureDiskDevice()
        {         
            // The mission object is created here because startMission casts currentMission to
            // PressureDiskMission. defaultCalibration makes the conversions usable before any
            // E2ROM read. E2ROM stays unassigned until readE2ROM runs.
            this.currentMission = new PressureDiskMission();
            this.defaultCalibration();
            this.type = PeltaViaType.PRESSUREDISK;
        }

        /// <summary>Gets the total acq.</summary>
        /// <value>The total acq.</value>
        public override uint TotalAcq
        {
            get
            {
                // Set only by fastconnect, so it is 0 before the handshake. Both download paths
                // multiply it by 4 to get the byte count of recorded data.
                return this.totalAcq;
            }
        }

        /// <summary>Gets or sets the expiry of the e 2.</summary>
        /// <value>The expiry of the e 2.</value>
        public override DateTime E2Expiry
        {
            get
            {
                // Reads 4 bytes at 84..87 in BitConverter's machine byte order. For example, 86400
                // stored seconds gives one day after the base date.
                uint secs = BitConverter.ToUInt32(this.E2ROM, OFS_DATE_EXPIRY);
                DateTime datetime = new DateTime(2000, 1, 1);
                return datetime.AddSeconds(secs);
            }

            set
            {
                DateTime datetime = new DateTime(2000, 1, 1);
                TimeSpan ts = value - datetime;
                // The cast drops fractional seconds, so a span of 90.7 s is stored as 90. The loop
                // then copies exactly the 4 bytes of the count to 84..87.
                uint secs = (uint)ts.TotalSeconds;
                byte[] array = BitConverter.GetBytes(secs);
                for (int i = 0; i < 4; i++)
                {
                    this.E2ROM[OFS_DATE_EXPIRY + i] = array[i];
                }
            }
        }

        /// <summary>Gets or sets the address of the e 2.</summary>
        /// <value>The address of the e 2.</value>
        public override ushort E2address
        {
            get
            {
                // Decodes bytes 512..513. The setter below writes back the same 2 bytes, because
                // GetBytes of a ushort returns 2 bytes.
                return BitConverter.ToUInt16(this.E2ROM, OFS_ADDRESS);
            }

            set
            {
                byte[] array = BitConverter.GetBytes(value);
                for (int i = 0; i < array.Length; i++)
                {
                    this.E2ROM[OFS_ADDRESS + i] = array[i];
                }
            }
        }

        /// <summary>Defaults the calibration.</summary>
        private void defaultCalibration()
        {
            // RTD
            this.parallelResistor = 0;
            // A parallelResistor of 0 makes isPT true, so the defaults route every conversion
            // through the RTD functions. An rc0 of 1.024 with the other rc terms at zero makes
            // tickLength return 1.024 for any t on non-quartz devices.
            this.comparisonResistor = 1.62f;
            this.ntcA = 0.0039083f;
            this.ntcB = -0.0000005775f;
            this.ntcC = -0.000000000004183f;
            this.ntcD = 0;
            this.rc0 = 1.024f;
            this.rc1 = 0;
            this.rc2 = 0;
            this.rc3 = 0;
            // A0..C1 are the coefficients of the pressure polynomial in countsToPascal. They are
            // public, so callers can read or replace them directly.
            this.A0 = 6267.5586f;
            this.A1 = -92.14423f;
            this.A2 = 0.21374981f;
            this.A3 = -0.00019603845f;
            this.B0 = 51.965504f;
            this.B1 = 0.010620991f;
            this.B2 = 0.0000009175035f;
            this.C0 = -0.000025659350f;
            this.C1 = -0.00000006948844f;
        }

        /// <summary>Writes e2Rom.</summary>
        /// <param name="value">The <see cref="float" /> to process.</param>
        /// <param name="offset">The offset.</param>
        private void writef(float value, int offset)
        {
            // Copies the 4 bytes of the float into E2ROM at offset..offset+3. The array must
            // already exist and be long enough.
            byte[] array = BitConverter.GetBytes(value);
            for (int i = 0; i < 4; i++)
            {
                this.E2ROM[offset + i] = array[i];
            }
        }

        /// <summary>Reads E2m.</summary>
        /// <param name="offset">The offset.</param>
        /// <returns>Float value.</returns>
        private float readf(int offset)
        {
            // BitConverter throws if E2ROM is null or if offset+4 exceeds its length.
            // coeffsFromE2ROM relies on that exception to fall back on the defaults.
            return BitConverter.ToSingle(this.E2ROM, offset);
        }

        /// <summary>E2rom values to the device.</summary>
        private void coeffsToE2ROM()
        {
            // Each coefficient goes to its own non-overlapping 4-byte slot, so the order of these
            // calls does not matter. Only the in-memory array changes and no packet is sent.
            this.writef(this.parallelResistor, OFS_PARALLELRESISTOR);
            this.writef(this.comparisonResistor, OFS_COMPARISONRESISTOR);
            this.writef(this.ntcA, OFS_NTCA);
            this.writef(this.ntcB, OFS_NTCB);
            this.writef(this.ntcC, OFS_NTCC);
            this.writef(this.ntcD, OFS_NTCD);
            this.writef(this.rc0, OFS_RC0);
            this.writef(this.rc1, OFS_RC1);
            this.writef(this.rc2, OFS_RC2);
            this.writef(this.rc3, OFS_RC3);
            this.writef(this.A0, OFS_A0);
            this.writef(this.A1, OFS_A1);
            this.writef(this.A2, OFS_A2);
            this.writef(this.A3, OFS_A3);
            this.writef(this.B0, OFS_B0);
            this.writef(this.B1, OFS_B1);
            this.writef(this.B2, OFS_B2);
            this.writef(this.C0, OFS_C0);
            this.writef(this.C1, OFS_C1);
        }

        /// <summary>Extracts the E2rom values from the device.</summary>
        private void coeffsFromE2ROM()
        {
            try
            {
                this.parallelResistor = this.readf(OFS_PARALLELRESISTOR);
                this.comparisonResistor = this.readf(OFS_COMPARISONRESISTOR);
                this.ntcA = this.readf(OFS_NTCA);
                this.ntcB = this.readf(OFS_NTCB);
                this.ntcC = this.readf(OFS_NTCC);
                this.ntcD = this.readf(OFS_NTCD);
                this.rc0 = this.readf(OFS_RC0);
                this.rc1 = this.readf(OFS_RC1);
                this.rc2 = this.readf(OFS_RC2);
                this.rc3 = this.readf(OFS_RC3);

                // The pattern rc0=0, rc1=1, rc2=rc3=0 is replaced by rc0=1, rc1=0. For t=25,
                // tickLength would return 25 with the stored pattern and returns 1 after the
                // replacement.
                if (this.rc0 == 0 && this.rc1 == 1 && this.rc2 == 0 && this.rc3 == 0)
                {
                    this.rc0 = 1;
                    this.rc1 = 0;
                }

                this.A0 = this.readf(OFS_A0);
                this.A1 = this.readf(OFS_A1);
                this.A2 = this.readf(OFS_A2);
                this.A3 = this.readf(OFS_A3);
                this.B0 = this.readf(OFS_B0);
                this.B1 = this.readf(OFS_B1);
                this.B2 = this.readf(OFS_B2);
                this.C0 = this.readf(OFS_C0);
                this.C1 = this.readf(OFS_C1);
            }
            catch (System.Exception)
            {
                // Any exception, such as a null E2ROM or an E2ROM of fewer than 80 bytes, resets
                // all 19 coefficients. Values already read before the failure are overwritten too.
                this.defaultCalibration();
            }
        }

        /// <summary>Writes E2Rom.</summary>
        public override void writeE2Rom2()
        {
            // wr_reply only receives the device's answer, and its content is not inspected.
            packetNET_WRITE_E2ROM wr = new packetNET_WRITE_E2ROM();
            packetNET_WRITE_E2ROM wr_reply = new packetNET_WRITE_E2ROM();

            // WRITE THE GENERAL PARAMETERS PACKETS
            ushort sequence = 8;
            // Each packet carries 64 bytes, so sequence 8 addresses byte 8 * 64 = 512.
            // Writing therefore starts at OFS_ADDRESS and leaves the serial and calibration block
            // below 512 untouched.
            uint ofs = 512;
            int retry = 0;
            while (ofs < this.e2romSize)
            {
                // sequence and ofs advance together: sequence n covers bytes n*64 to n*64+63. For
                // example, with e2romSize 600, sequence 8 sends bytes 512..575. Sequence 9 sends
                // bytes 576..599 followed by 40 bytes of 0xff. If e2romSize is 512 or less,
                // nothing is sent.
                wr.sequence = sequence;
                for (int i = 0; i < 64; i++)
                {
                    if (ofs >= this.e2romSize)
                    {
                        wr.content[i] = 0xff;
                    }
                    else
                    {
                        wr.content[i] = this.E2ROM[ofs++];
                    }
                }

                try
                {
                    // On success, sequence advances and retry resets, so the retry limit counts
                    // timeouts per packet rather than per call. Exceptions other than errorTIMEOUT
                    // leave the method at once.
                    this.communication.exchangePacket(wr, wr_reply, 2000);
                    sequence++;
                    retry = 0;
                }
                catch (errorTIMEOUT e)
                {
                    // The block is filled again from its start, under the same sequence; six
                    // tries in all.
                    ofs = (uint)sequence * 64;
                    if (++retry > 5)
                    {
                        // After the sixth timeout the exception reaches the caller. Blocks already
                        // acknowledged are not resent or undone here.
                        throw e;
                    }
                }
            }
 
        }

        /// <summary>Reads E2Rom.</summary>
        /// <returns>True if success false otherwise.</returns>
        public bool readE2ROM()
        {
            bool ret = false;
            packetNET_READ_E2ROM rd = new packetNET_READ_E2ROM();
            packetNET_READ_E2ROM rd_reply = new packetNET_READ_E2ROM();
            // A new array is allocated on each call. Before fastconnect, e2romSize is 0, so the
            // array is empty, no packet is sent, and coeffsFromE2ROM falls back on the defaults.
            this.E2ROM = new byte[this.e2romSize];

            ushort sequence = 0;
            uint ofs = 0;
            int i;
            int retry = 0;
            if (this.progress != null)
            {
                // The progress range is the byte count, and showProgress below receives the number
                // of bytes stored so far.
                this.progress.showProgressStart((int)this.e2romSize);
            }

            try
            {
                while (ofs < this.e2romSize)
                {
                    rd.sequence = sequence;
                    try
                    {
                        // A timed-out packet leaves sequence and ofs unchanged, so the same
                        // 256-byte block is requested again on the next pass, six tries in all.
                        this.communication.exchangePacket(rd, rd_reply, 1000);

                        // Each reply holds up to 256 bytes and the last block is cut at e2romSize.
                        // For example, e2romSize 600 takes sequences 0, 1 and 2, storing 256, 256
                        // and 88 bytes. Read sequences count 256-byte blocks, while writeE2Rom2
                        // counts 64-byte blocks.
                        for (i = 0; i < 256; i++)
                        {
                            if (ofs >= this.e2romSize)
                            {
                                break;
                            }

                            this.E2ROM[ofs++] = rd_reply.content[i];
                        }

                        if (this.progress != null)
                        {
                            this.progress.showProgress((int)ofs);
                        }

                        sequence++;
                        retry = 0;
                    }
                    catch (errorTIMEOUT e)
                    {
                        if (++retry > 5)
                        {
                            throw e;
                        }
                    }
                }

                // Coefficients are parsed only after the whole image has arrived. A rethrown
                // timeout skips this and the return, but the finally block still stops the
                // progress display.
                this.coeffsFromE2ROM();
                ret = true;
            }
            finally
            {
                if (this.progress != null)
                {
                    this.progress.showProgressStop();
                }
            }

            return ret;
        }

        /// <summary>Sets E2Note.</summary>
        /// <param name="B">The array of bytes to process.</param>
        public override void SetE2NoteByte(byte[] B)
        {
            // A null B clears only the first note byte at 530, leaving the other 489 note bytes as
            // they were.
            if (B == null)
            {
                this.E2ROM[OFS_NOTE] = 0;
                return;
            }

            // Copies up to 490 bytes, padding a short B with zeros and truncating a long one. For
            // example, a 5-byte B fills 530..534 and zeroes 535..1019.
            for (int i = 0; i < 490; i++)
            {
                this.E2ROM[OFS_NOTE + i] = (byte)(i < B.Length ? B[i] : 0);
            }
        }
        
        /// <summary>Gets E2Note.</summary>
        /// <returns>The note.</returns>
        public override byte[] GetE2NoteByte()
        {
            // Always returns all 490 bytes, padding included. E2ROM must hold at least 1020 bytes,
            // or the index throws.
            byte[] text = new byte[490];
            for (int i = 0; i < 490; i++)
            {
                text[i] = this.E2ROM[OFS_NOTE + i];
            }

            return text;
        }

        /// <summary>Gets the battery level.</summary>
        /// <returns>.</returns>
        public override bool GetBatteryLevel()
        {
            // Starting at NaN means any failed exchange leaves BatteryLevel as NaN.
            this.BatteryLevel = Double.NaN;
            packet request = new packet();
            packet reply = new packet();
            // The BATTERY_MEASURE bit of the model marks loggers that answer the battery request.
            // Other models return false without any exchange.
            if ((this.model & BATTERY_MEASURE) == BATTERY_MEASURE)
            {
                request.type = packetDirectory.NET_GET_BATTERY_LEVEL;
                request.size = 0;
                try
                {
                    // The reply's first 16-bit word is the raw reading. A nonzero raw value is
                    // turned into 1248.06 divided by that value, so a raw value of 400 gives
                    // 3.12015. A raw zero maps to NaN, which avoids an infinite result.
                    this.communication.exchangePacketB(request, reply, 10000);
                    this.BatteryLevel = reply.contentReadUInt16(0);
                    if (this.BatteryLevel != 0)
                    {
                        this.BatteryLevel = 1248.06 / this.BatteryLevel;
                    }
                    else
                    {
                        this.BatteryLevel = Double.NaN;
                    }
                }
                catch (error)
                {
                    // Errors of type error are only printed. The method still returns true,
                    // meaning the model supports the request, not that a value was obtained.
                    Console.WriteLine("CAN NOT GET BATTERY LEVEL");
                }

                return true;
            }

            return false;
        }

        /// <summary>Helpers the celsius to counts.</summary>
        /// <param name="x">The x coordinate.</param>
        /// <returns>.</returns>
        private double celsiusToCountsHelperNTC(double x)
        {
            // Horner evaluation of ntcA + ntcB·x + ntcC·x² + ntcD·x³. celsiusToCounts feeds it x =
            // ln(R) and compares the result with 1/T in kelvin, mirroring countsToCelsiusNTC.
            double y = this.ntcD;
            y = (y * x) + this.ntcC;
            y = (y * x) + this.ntcB;
            y = (y * x) + this.ntcA;
            return y;
        }

        /// <summary>CountsToCelsiuses the NTC.</summary>
        /// <param name="counts">The counts.</param>
        /// <returns>.</returns>
        private float countsToCelsiusNTC(float counts)
        {
            // unitCount is 32768 or 1, as set by fastconnect, so counts become a fraction scaled
            // by comparisonResistor. For example, counts 16384 with comparisonResistor 10 give 5.
            // A nonzero parallelResistor is then removed from the reading: a reading of 5 with a
            // parallelResistor of 20 becomes 1/(0.2−0.05) ≈ 6.667.
            double resistenceRatio = (counts / this.unitCount) * this.comparisonResistor;
            if (this.parallelResistor != 0)
            {
                resistenceRatio = 1 / resistenceRatio - 1 / this.parallelResistor;
                resistenceRatio = 1 / resistenceRatio;
            }

            // Counts of 0 make the value to be logged 0, so the log is −infinity and the result is
            // not a finite temperature.
            resistenceRatio = Math.Log(resistenceRatio);
            double Tinv = this.ntcD;
            Tinv = (Tinv * resistenceRatio) + this.ntcC;
            Tinv = (Tinv * resistenceRatio) + this.ntcB;
            Tinv = (Tinv * resistenceRatio) + this.ntcA;
            // Tinv is 1/T in kelvin, so its reciprocal minus 273.15 gives Celsius.
            resistenceRatio = (1 / Tinv) - 273.15;
            return (float)resistenceRatio;
        }

        /// <summary>Helpers the celsius to counts.</summary>
        /// <param name="celsius">The celsius.</param>
        /// <returns>.</returns>
        private double celsiusToCountsHelperRTD(double celsius)
        {
            // resistenceRatio = RT/RC
            double ratio = celsius >= 0 ? 0 : this.ntcC * celsius * (celsius - 100);
            // Expanding the steps gives 1 + ntcA·t + ntcB·t² + ntcC·t³·(t−100), where the last
            // term applies only below 0 °C. With the defaults at 100 °C, this is 1 + 0.39083 −
            // 0.005775 = 1.385055.
            ratio += this.ntcB;
            ratio *= celsius;
            ratio += this.ntcA;
            ratio *= celsius;
            ratio += 1;
            return ratio;
        }

        /// <summary>CountsToCelsiuses the RTD.</summary>
        /// <param name="counts">The counts.</param>
        /// <returns>.</returns>
        private float countsToCelsiusRTD(float counts)
        {
            // No parallel-resistor correction is applied, since this path is taken only when
            // parallelResistor is 0.
            double resistenceRatio = (counts / this.unitCount) * this.comparisonResistor;
            double upperBound;
            double lowerBound = 0;
            // The lower bracket steps down 100 °C at a time until the ratio at that temperature
            // falls below the target. Below -273.15 the result is clamped.
            while (this.celsiusToCountsHelperRTD(lowerBound) > resistenceRatio)
            {
                // Example with the defaults and a target of 0.5: the helper gives 1 at 0 °C and
                // about 0.6025 at −100 °C, both above the target. At −200 °C it gives about 0.185,
                // so the bracket stops at −200. The check runs before each step, so −300 is the
                // first bound past the clamp.
                if (lowerBound < -273.15)
                {
                    return (float)-273.15;
                }

                lowerBound -= 100;
            }

            upperBound = 140;
            // The upper bracket starts at 140 °C and steps up until the ratio exceeds the target.
            // Above 1000 °C the result is clamped to 1000.
            while (this.celsiusToCountsHelperRTD(upperBound) < resistenceRatio)
            {
                // The bound tries 140, 240 and so on up to 1040. At 1040 the check runs before
                // another step and returns 1000.
                if (upperBound > 1000)
                {
                    return 1000;
                }

                upperBound += 100;
            }

            // Each pass halves the bracket until it is no wider than 0.001. For example, a bracket
            // from −200 to 140 takes 19 halvings. The search assumes the helper rises with
            // temperature across the bracket.
            while (upperBound - lowerBound > 0.001)
            {
                double mid = (upperBound + lowerBound) / 2;
                if (this.celsiusToCountsHelperRTD(mid) > resistenceRatio)
                {
                    upperBound = mid;
                }
                else
                {
                    lowerBound = mid;
                }
            }

            return (float)((upperBound + lowerBound) / 2);
        }

        /// <summary>Celsiuses the counts.</summary>
        /// <param name="counts">The counts.</param>
        /// <returns>.</returns>
        public override float countsToCelsius(ushort counts)
        {
            // For float devices, the 16-bit count is decoded through TinyPositiveFloat.
            // fastconnect sets unitCount to 1 for them, so the decoded value is used directly as
            // the resistance scale.
            float value = counts;
            if (this.isFloat())
            {
                value = (float)new ZalnoTec.TinyPositiveFloat(counts);
            }

            if (this.isPT())
            {
                return this.countsToCelsiusRTD(value);
            }
            else
            {
                return this.countsToCelsiusNTC(value);
            }
        }

        /// <summary>Celsiuses the counts.</summary>
        /// <param name="counts">The counts.</param>
        /// <returns>.</returns>
        public override float countsToCelsius(float counts)
        {
            // This overload does not decode, so callers pass a value that is already decoded.
            if (this.isPT())
            {
                return this.countsToCelsiusRTD(counts);
            }
            else
            {
                return this.countsToCelsiusNTC(counts);
            }
        }

        /// <summary>Kelvins the counts.</summary>
        /// <param name="counts">The counts.</param>
        /// <returns>.</returns>
        public float countsToKelvin(ushort counts)
        {
            // Same selection as countsToCelsius(ushort), with 273.15 added to the Celsius result.
            float value = counts;
            if (this.isFloat())
            {
                value = (float)new ZalnoTec.TinyPositiveFloat(counts);
            }

            if (this.isPT())
            {
                return this.countsToCelsiusRTD(value) + 273.15f;
            }
            else
            {
                return this.countsToCelsiusNTC(value) + 273.15f;
            }
        }

        /// <summary>Kelvins the counts.</summary>
        /// <param name="counts">The counts.</param>
        /// <returns>.</returns>
        public float countsToKelvin(float counts)
        {
            // Same as countsToCelsius(float), with 273.15 added.
            if (this.isPT())
            {
                return this.countsToCelsiusRTD(counts) + 273.15f;
            }
            else
            {
                return this.countsToCelsiusNTC(counts) + 273.15f;
            }
        }

        /// <summary>Pascaleses the counts.</summary>
        /// <param name="N">.</param>
        /// <param name="t">.</param>
        /// <returns>.</returns>
        public float countsToPascal(float N, float t)
        {
            // The count's 16 bits are reinterpreted as a signed short. For example, N = 65535
            // becomes −1 and 40000 becomes −25536, while 0..32767 are unchanged.
            ushort unsignedN = (ushort)N;
            short signedN = BitConverter.ToInt16(BitConverter.GetBytes(unsignedN), 0);
            N = signedN;
            // pressure = A(t) + B(t)·N + C(t)·N², where A is cubic, B quadratic and C linear in t.
            // With the defaults, t = 0 and N = 0 give A0 = 6267.5586.
            float pressure = this.A0 + (this.A1 * t) + (this.A2 * t * t) + (this.A3 * t * t * t) + (this.B0 + (this.B1 * t) + (this.B2 * t * t)) * N + (this.C0 + (this.C1 * t)) * N * N;
            if (Single.IsNaN(pressure))
            {
                // A NaN result, for example from a NaN t, returns the signed count instead of a
                // pressure.
                return N;
            }

            return pressure;
        }

        /// <summary>Bars the counts.</summary>
        /// <param name="N">.</param>
        /// <param name="t">.</param>
        /// <returns>.</returns>
        public float countsToBAR(float N, float t)
        {
            // Converts pascals to bar, so 250000 gives 2.5.
            return this.countsToPascal(N, t) / 100000;
        }

        /// <summary>Helpers the celsius to counts.</summary>
        /// <param name="x">The x coordinate.</param>
        /// <returns>.</returns>
        private double celsiusToCountsHelper(double x)
        {
            // Uses the same isPT choice as the conversions, so celsiusToCounts searches the
            // polynomial that matches the current calibration.
            if (this.isPT())
            {
                return this.celsiusToCountsHelperRTD(x);
            }
            else
            {
                return this.celsiusToCountsHelperNTC(x);
            }
        }

        /// <summary>Celsiuses the counts.</summary>
        /// <param name="celsius">The celsius.</param>
        /// <returns>.</returns>
        public override double celsiusToCounts(double celsius)
        {
            // The inverse: this finds y = ln(R) whose helper polynomial equals 1/T in kelvin. lb
            // and rb widen by 10 until they bracket the target, then at most 1000 bisection steps
            // narrow the bracket to 1e-6. An RTD gives R/R0 straight from the temperature, with no
            // parallel resistor.
            if (this.isPT())
            {
                // This inverts countsToCelsiusRTD's scaling. With the defaults at 100 °C, 1.385055
                // / 1.62 × 32768 ≈ 28016 counts.
                return (this.celsiusToCountsHelperRTD(celsius) / this.comparisonResistor) * this.unitCount;
            }

            // x is the reciprocal kelvin temperature that the NTC polynomial must reach.
            double x = 1 / (celsius + 273.15);
            double lb = -10;
            double rb = 10;
            while (this.celsiusToCountsHelper(lb) > x)
            {
                lb -= 10;
            }

            while (this.celsiusToCountsHelper(rb) < x)
            {
                rb += 10;
            }

            int i;
            for (i = 0; i < 1000; i++)
            {
                double mid = (lb + rb) / 2;
                if (this.celsiusToCountsHelper(mid) < x)
                {
                    lb = mid;
                }
                else
                {
                    rb = mid;
                }

                if (rb - lb < 0.000001)
                {
                    break;
                }
            }

            // The bracket midpoint is ln(R), and Exp turns it back into a resistance.
            double resistance = (lb + rb) / 2;
            resistance = Math.Exp(resistance);
            // Adding the parallel resistor back inverts the correction in countsToCelsiusNTC. For
            // example, R ≈ 6.667 with parallelResistor 20 gives 1/(0.15+0.05) = 5. This division
            // is reached only when isPT is false, so parallelResistor is nonzero here.
            resistance = 1 / ((1 / resistance) + (1 / this.parallelResistor));
            return (resistance / this.comparisonResistor) * this.unitCount;
        }

        /// <summary>Tick the lengths.</summary>
        /// <param name="t">The int to process.</param>
        /// <returns>.</returns>
        public override double tickLength(double t)
        {
            // Quartz devices use a fixed tick length of 1. Others evaluate rc0 + rc1·t + rc2·t² +
            // rc3·t³ by Horner's rule.
            if (this.IsQuarzed)
            {
                return 1;
            }
            else
            {
                double x = this.rc3;
                x = (x * t) + this.rc2;
                x = (x * t) + this.rc1;
                x = (x * t) + this.rc0;
                return x;
            }
        }

        /// <summary>Sets communication.</summary>
        /// <param name="communication">The communication.</param>
        public override void setCommunication(communication communication)
        {
            // Must be called before fastconnect. fastconnect checks for null, but the other
            // exchanging methods use the field directly.
            this.communication = communication;
        }

        /// <summary>Gets the current read.</summary>
        /// <returns>.</returns>
        public override bool getCurrentRead(VelvirexRead read)
        {
            // Any exception in the exchange, timeout or otherwise, yields false.
            packetNET_SPOT_READ request = new packetNET_SPOT_READ();
            packetNET_SPOT_READ reply = new packetNET_SPOT_READ();
            try
            {
                this.communication.exchangePacket(request, reply, 2000);
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                // A null read lets Check test the link without storing values. An exception while
                // filling read also yields false.
                if (read != null)
                {
                    read.error[0] = reply.error1;
                    read.value[0] = reply.value1;
                    read.error[1] = reply.error2;
                    read.value[1] = reply.value2;
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>Gets the logged reading.</summary>
        /// <param name="N">The int to process.</param>
        /// <returns>.</returns>
        public override VelvirexRead getLoggedReading(ushort N)
        {
            // FLASH is null until a download completes, and an aborted download sets it back to
            // null.
            if (this.FLASH == null)
            {
                return null;
            }

            // Each record is 4 bytes: the 16-bit temperature count, then the 16-bit pressure
            // count, both little-endian. Record N starts at N * 4. For example, N = 3 reads bytes
            // 12 to 15.
            if ((N * 4) + 4 > this.FLASH.Length)
            {
                return null;
            }

            uint index = N;
            uint addr = index * 4;
            ushort temperature = this.FLASH[addr + 1];
            temperature <<= 8;
            temperature |= this.FLASH[addr];
            ushort pressure = this.FLASH[2 + addr + 1];
            pressure <<= 8;
            pressure |= this.FLASH[2 + addr];
            // Both downloads prefill FLASH with 0xff, so a record past the downloaded data reads
            // as two 0xffff values and returns null. For example, bytes 34 12 78 56 give
            // temperature 0x1234 and pressure 0x5678.
            if (temperature == 0xffff && pressure == 0xffff)
            {
                return null;
            }

            // The values are raw counts. Callers convert them with countsToCelsius and
            // countsToPascal.
            VelvirexRead read = new VelvirexRead(2);
            read.value[0] = temperature;
            read.value[1] = pressure;
            return read;
        }

        /// <summary>Gets the reading guide.</summary>
        /// <returns>.</returns>
        public override VelvirexRead getReadObject()
        {
            return new VelvirexRead(2);
        }

        /// <summary>Gets the mission guide.</summary>
        /// <returns>.</returns>
        public override VelvirexMission getMissionObject()
        {
            // Callers should pass this object to startMission, which casts the mission it receives
            // to PressureDiskMission.
            return new PressureDiskMission();
        }

        /// <summary>Starts the mission.</summary>
        /// <param name="mission">The mission.</param>
        public override void startMission(VelvirexMission mission)
        {
            // Two phases: a size-0 exchange asks the device for its mission layout, and the
            // reply's size is then used for the real write. Each phase allows five tries, and any
            // exception counts as a failed try. A count of 5 means every try failed, which raises
            // errorTIMEOUT.
            packetNET_PRESSURE_START_MISSION request = new packetNET_PRESSURE_START_MISSION();
            packetNET_PRESSURE_START_MISSION reply = new packetNET_PRESSURE_START_MISSION();

            request.size = 0;
            int a;
            for (a = 0; a < 5; a++)
            {
                try
                {
                    this.communication.exchangePacket(request, reply, 1000);
                }
                catch (Exception)
                {
                    continue;
                }

                break;
            }

            if (a == 5)
            {
                throw new errorTIMEOUT();
            }

            // The stop time is sent as an absolute value, start + stop, and read back relative to
            // start below. For example, start 1000 with stop 3600 sends 4600, which returns to
            // 3600.
            request.size = reply.size;
            request.start = mission.start;
            request.period = mission.period;
            request.flags = mission.flags;
            request.epoch = mission.epoch;
            request.time = mission.time;
            request.next = mission.next;
            request.averages1 = mission.averages1;
            // A mission that is not a PressureDiskMission throws InvalidCastException here, after
            // the first exchange has already been made.
            request.averages2 = ((PressureDiskMission)mission).averages2;
            request.stop = mission.start + mission.stop;
            request.checkPeriod = mission.checkPeriod;
            request.checkTrigger = mission.checkTrigger;
            for (a = 0; a < 5; a++)
            {
                try
                {
                    this.communication.exchangePacket(request, reply, 1000);
                }
                catch (Exception)
                {
                    continue;
                }

                break;
            }

            if (a == 5)
            {
                throw new errorTIMEOUT();
            }

            // The existing currentMission is updated in place, so capability flags set by an
            // earlier reply stay set when a later reply is shorter.
            this.currentMission.start = reply.start;
            this.currentMission.period = reply.period;
            this.currentMission.flags = reply.flags;
            this.currentMission.epoch = reply.epoch;
            this.currentMission.time = reply.time;
            this.currentMission.next = reply.next;
            this.currentMission.averages1 = reply.averages1;
            ((PressureDiskMission)this.currentMission).averages2 = reply.averages2;
            // reply.size decides which optional fields exist: above 26 adds stop, above 30 adds
            // checkPeriod and above 32 adds checkTrigger. For example, a size of 30 enables only
            // stop.
            if (reply.size > 26)
            {
                this.currentMission.can_stop = true;
                this.currentMission.stop = reply.stop - this.currentMission.start;
            }

            if (reply.size > 30)
            {
                this.currentMission.can_trigger = true;
                this.currentMission.checkPeriod = reply.checkPeriod;
            }

            if (reply.size > 32)
            {
                this.currentMission.can_start_manually = true;
                this.currentMission.checkTrigger = reply.checkTrigger;
            }
        }

        /// <summary>Gets the mission.</summary>
        /// <returns>.</returns>
        public override VelvirexMission getMission()
        {
            packetNET_PRESSURE_START_MISSION request = new packetNET_PRESSURE_START_MISSION();
            packetNET_PRESSURE_START_MISSION reply = new packetNET_PRESSURE_START_MISSION();

            request.size = 0;
            int a;
            for (a = 0; a < 5; a++)
            {
                try
                {
                    this.communication.exchangePacket(request, reply, 1000);
                }
                catch (Exception)
                {
                    continue;
                }

                break;
            }

            // currentMission is replaced before the failure check, so a failed read returns null
            // and leaves an empty PressureDiskMission behind.
            this.currentMission = new PressureDiskMission();

            if (a == 5)
            {
                return null;
            }

            this.currentMission.start = reply.start;
            this.currentMission.period = reply.period;
            this.currentMission.flags = reply.flags;
            this.currentMission.epoch = reply.epoch;
            this.currentMission.time = reply.time;
            this.currentMission.next = reply.next;
            this.currentMission.averages1 = reply.averages1;
            ((PressureDiskMission)this.currentMission).averages2 = reply.averages2;
            // The same size thresholds as in startMission apply. Because the object is new, flags
            // absent from this reply stay false.
            if (reply.size > 26)
            {
                this.currentMission.can_stop = true;
                this.currentMission.stop = reply.stop - this.currentMission.start;
            }

            if (reply.size > 30)
            {
                this.currentMission.can_trigger = true;
                this.currentMission.checkPeriod = reply.checkPeriod;
            }

            if (reply.size > 32)
            {
                this.currentMission.can_start_manually = true;
                this.currentMission.checkTrigger = reply.checkTrigger;
            }

            return this.currentMission;
        }

        /// <summary>Stops the mission.</summary>
        /// <returns>.</returns>
        public override ushort stopMission()
        {
            packetNET_STOP_MISSION request = new packetNET_STOP_MISSION();
            packetNET_STOP_MISSION reply = new packetNET_STOP_MISSION();

            try
            {
                this.communication.exchangePacket(request, reply, 1000);
            }
            catch (Exception)
            {
                // A failed stop is passed on, so the caller does not take the mission as stopped.
                throw;
            }

            // The device's flags word is returned to the caller unchanged.
            return reply.flags;
        }

        /// <summary>Determines whether check this instance.</summary>
        /// <returns>True if it succeeds, false if it fails.</returns>
        public override bool Check()
        {
            // A successful spot-read exchange counts as a live connection, and no values are
            // stored.
            return this.getCurrentRead(null);
        }

        /// <summary>Disconnects this instance.</summary>
        public override void Disconnect()
        {
        }

        /// <summary>Fastconnects this instance.</summary>
        /// <returns>.</returns>
        public override int fastconnect()
        {
            // -1 is returned when no communication is set or when the handshake fails. Otherwise
            // the reply's source value is returned.
            int ret = -1;

            if (this.communication == null)
            {
                return ret;
            }

            packetNET_CONNECT request = new packetNET_CONNECT();
            packetNET_CONNECT reply = new packetNET_CONNECT();

            // GET MODEL
            request.command = packetNET_CONNECT.NET_CONNECT_DISCONNECT;
            try
            {
                // Errors of type error are swallowed here, so model and version are taken from
                // whatever the reply object holds.
                this.communication.exchangePacket(request, reply, 1000);
            }
            catch (error)
            {
            }

            this.model = reply.model;
            this.version = reply.version;
            // Every counts conversion divides by unitCount, so this choice sets the scale of all
            // converted values.
            if (this.isFloat())
            {
                this.unitCount = 1f;
            }
            else
            {
                this.unitCount = 32768;
            }

            // Manual start is allowed only when the version is at least 0x200.
            this.can_start_manually = (this.version >= 0x200);

            // FAST CONNECT
            request.command = packetNET_CONNECT.NET_CONNECT_CONNECT;
            request.model = this.model;
            request.version = this.version;

            // This exchange is not wrapped, so a timeout propagates to the caller. A reply whose
            // command is not CONNECT means the handshake failed and -1 is returned.
            this.communication.exchangePacket(request, reply, 500);
            if (reply.command != packetNET_CONNECT.NET_CONNECT_CONNECT)
            {
                return ret;
            }

            // These fields feed the steps that follow. readE2ROM below sizes its array from
            // e2romSize, and download uses flashSize and totalAcq.
            this.epoch = reply.epoch;
            this.time = reply.time;
            this.flashSize = reply.flashSize;
            this.e2romSize = reply.e2romSize;
            this.totalAcq = reply.totalAcq;
            this.serial = reply.serial;
            // The type is recomputed from the serial, replacing the PRESSUREDISK value set in the
            // constructor.
            this.type = TypeFromSerial(this.serial);
           
            this.description = reply.description;
            ret = reply.source;
            // An exception from readE2ROM, such as a sixth timeout, leaves fastconnect without
            // returning ret. The calibration is parsed before getMission runs.
            this.readE2ROM();
            // A failed read leaves the empty mission that getMission sets.
            this.getMission();
            try
            {
                // Any failure while reading the battery is ignored, so it cannot fail the
                // connection.
                this.GetBatteryLevel();
            }
            catch (Exception)
            {
            }

            return ret;
        }    

        /// <summary>Fasts the download.</summary>
        /// <param name="all">True to all.</param>
        /// <returns>True if it succeeds, false if it fails.</returns>
        private bool fastDownload(bool all)
        {
            // The recorded size is capped at flashSize. For example, totalAcq 1000 gives 4000
            // bytes.
            uint sz = this.totalAcq * 4;
            if (sz > this.flashSize)
            {
                sz = this.flashSize;
            }

            uint ofs = 0;
            this.FLASH = new byte[this.flashSize];
            // Filling with 0xff makes bytes that are never read look erased to getLoggedReading.
            for (int i = 0; i < this.flashSize; i++)
            {
                this.FLASH[i] = 0xff;
            }

            // With no recorded data the method returns before the port is touched, leaving an
            // all-0xff FLASH.
            if (sz == 0)
            {
                return true;
            }

            packetNET_READ_FLASH_BIG request = new packetNET_READ_FLASH_BIG();
            packetNET_READ_FLASH_BIG reply = new packetNET_READ_FLASH_BIG();
            int b, s;

            int expireds = 0;
            if (this.progress != null)
            {
                this.progress.showProgressStart(100);
            }

            // Only a deviceRS232HD port can be switched to the fast rate, and any other port
            // raises errorNOPORT. The finally block restores 9600, even on a timeout or an abort
            // return.
            device dev = this.communication.getReaderPort();
            if (!(dev is deviceRS232HD))
            {
                throw new errorNOPORT();
            }

            ((deviceRS232HD)dev).reopen(100000);
            ((deviceRS232HD)dev).signal(false);
            try
            {
                while (ofs < sz)
                {
                    // The sequence is read before expireds grows by 255, so sequences run 0, 1, 2
                    // and so on. Each reply holds up to 2040 bytes. For example, 4000 bytes take
                    // two packets of 2040 and 1960 bytes.
                    request.sequence = (ushort)(expireds / 255);
                    expireds += 255;
                    s = 0;
                    while (true)
                    {
                        try
                        {
                            // s counts failures from 0, so a packet gets six tries before the
                            // timeout is rethrown. Other exceptions propagate at once.
                            this.communication.exchangePacket(request, reply, 1500);
                            break;
                        }
                        catch (errorTIMEOUT e)
                        {
                            if (s >= 5)
                            {
                                throw e;
                            }
                        }

                        s++;
                    }

                    for (b = 0; b < 2040; b++)
                    {
                        this.FLASH[ofs++] = reply.contentReadByte(b);
                        if (ofs >= sz)
                        {
                            break;
                        }
                    }

                    if (this.progress != null)
                    {
                        // An abort discards FLASH and returns false. The return runs the finally
                        // block, which restores the port speed.
                        if (this.progress.abortRequested())
                        {
                            this.progress.showProgressStop();
                            this.FLASH = null;
                            return false;
                        }

                        // Progress is a percentage of sz, computed in unsigned integer arithmetic.
                        this.progress.showProgress((int)((ofs * 100) / sz));
                    }
                }
            }
            finally
            {
                ((deviceRS232HD)dev).reopen(9600);
                ((deviceRS232HD)dev).signal(false);
            }

            if (this.progress != null)
            {
                this.progress.showProgressStop();
            }

            return true;
        }

        /// <summary>Slows the download.</summary>
        /// <param name="all">True to all.</param>
        /// <returns>True if it succeeds, false if it fails.</returns>
        private bool slowDownload(bool all)
        {
            // all chooses the whole flash. Otherwise only the bytes holding recorded readings are
            // read, at 4 per acquisition.
            uint sz;
            if (all)
            {
                sz = this.flashSize;
            }
            else
            {
                sz = this.totalAcq * 4;
            }

            if (sz > this.flashSize)
            {
                sz = this.flashSize;
            }

            uint ofs = 0;
            this.FLASH = new byte[this.flashSize];
            for (int i = 0; i < this.flashSize; i++)
            {
                this.FLASH[i] = 0xff;
            }

            if (sz == 0)
            {
                return true;
            }

            packetNET_READ_FLASH request = new packetNET_READ_FLASH();
            packetNET_READ_FLASH reply = new packetNET_READ_FLASH();
            // This is a ceiling division by the 255-byte packet size. For example, sz 4000 gives
            // 16 steps, which matches the showProgress(j) calls.
            int steps = (int)((sz + 254) / 255);
            int j = 0;
            int b, s;

            if (this.progress != null)
            {
                this.progress.showProgressStart(steps);
            }

            while (ofs < sz)
            {
                request.sequence = (ushort)j;
                s = 0;
                while (true)
                {
                    try
                    {
                        this.communication.exchangePacket(request, reply, 1000);
                    }
                    catch (errorTIMEOUT e)
                    {
                        // A packet is tried up to 6 times before the timeout is rethrown.
                        if (s >= 5)
                        {
                            throw e;
                        }

                        s++;
                        continue;
                    }

                    break;
                }

                // The last packet is cut at sz. The remaining FLASH bytes keep their 0xff fill.
                for (b = 0; b < 255; b++)
                {
                    this.FLASH[ofs++] = reply.contentReadByte(b);
                    if (ofs >= sz)
                    {
                        break;
                    }
                }

                j++;
                if (this.progress != null)
                {
                    if (this.progress.abortRequested())
                    {
                        this.progress.showProgressStop();
                        this.FLASH = null;
                        return false;
                    }

                    // j counts finished packets, so the value climbs toward steps.
                    this.progress.showProgress(j);
                }
            }

            if (this.progress != null)
            {
                this.progress.showProgressStop();
            }

            return true;
        }

        /// <summary>Try to start download a high speed.</summary>
        /// <returns>True if it succeeds, false if it fails.</returns>
        private bool HiSpeed()
        {
            // The fast read needs an HD serial port, and fastDownload would refuse any other port
            // anyway.
            if (!(this.communication.getReaderPort() is deviceRS232HD))
            {
                return false;
            }

            // The HI_SPEED bit of the model marks loggers that support the fast read.
            if ((this.model & HI_SPEED) != HI_SPEED)
            {
                return false;
            }

            // series is the hundred-millions digit of the serial, so serial 812345678 gives 8.
            // Series 8 and 9 need a version of at least (2<<8)+1, which is 0x201.
            uint series = (this.serial / 100000000) % 10;
            if ((series == 8 || series == 9) && this.version < ((2 << 8) + 1))
            {
                return false;
            }

            return true;
        }

        /// <summary>Downloads the given all.</summary>
        /// <param name="all">True to all.</param>
        /// <returns>True if it succeeds, false if it fails.</returns>
        public override bool download(bool all)
        {
            // Falls back to the 255-byte packet path at the current port speed when any condition
            // of HiSpeed is not met.
            if (this.HiSpeed())
            {
                return this.fastDownload(all);
            }
            else
            {
                return this.slowDownload(all);
            }
        }

        /// <summary>Determines whether this instance is pt.</summary>
        /// <returns>True if it succeeds, false if it fails.</returns>
        public override bool isPT()
        {
            // The branch depends only on parallelResistor. After readE2ROM the stored calibration
            // decides it, and the defaults give true.
            return this.parallelResistor == 0;
        }
    }
}
