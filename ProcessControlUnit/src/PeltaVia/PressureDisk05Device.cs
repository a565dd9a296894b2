/*
 * Talks to a pressure-and-temperature logger through a `communication` object and turns its raw
 * readings into temperature and pressure. `setCommunication` must come first. `fastconnect` then
 * does the handshake, records the sizes and serial, and fills the `E2ROM` byte image, which also
 * loads the calibration coefficients; after that it reads the current mission and the battery
 * level. The properties and note accessors read and write fixed offsets in `E2ROM`, and
 * `writeE2Rom2` sends the image back from byte 512 onward. `download` fills `FLASH` with 4-byte
 * records that `getLoggedReading` decodes, and the conversion methods apply the coefficients to
 * the counts.
 */
using System;
using System.Text;
using SolnoRel;
using ZalnoTec;

namespace PeltaVia
{
	public class PressureDisk05Device : PeltaVia
	{
		//Constants
		//===============================================
		private const int OFS_SERIAL = 0;
		/// <summary>
		/// Byte offsets into the E2ROM image. Calibration values are consecutive 4-byte floats
		/// starting at byte 4, so OFS_CALIBRATION and OFS_PARALLELRESISTOR name the same byte.
		/// </summary>
		private const int OFS_CALIBRATION = 4;
		/// <summary>
		/// The two-byte address sits at 512, which is also where writeE2Rom2 starts sending, so
		/// bytes below 512 are never sent by it.
		/// </summary>
		private const int OFS_ADDRESS = 512;
		private const int OFS_DESCRIPTION = 514;
		/// <summary>
		/// The note runs 490 bytes from 530, so the note accessors index up to byte 1019 of the
		/// image.
		/// </summary>
		private const int OFS_NOTE = 530;

		private const int OFS_PARALLELRESISTOR = 4;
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
		/// Both date fields hold seconds since 1 January 2000 as unsigned 32-bit values, as
		/// E2Expiry decodes them.
		/// </summary>
		private const int OFS_DATE_CALIB = 80;
		private const int OFS_DATE_EXPIRY = 84;

        private ushort version;

		private DateTime epoch;
		/// <summary>
		/// totalAcq counts acquisitions; the download paths multiply it by 4 to get a byte count.
		/// </summary>
		private UInt32 time, flashSize, e2romSize, totalAcq;
		string description;
        public Byte[] E2ROM = null;
        public byte[] FLASH = null;

		/// <summary>
		/// fastconnect sets unitCount to 1.0 for float models and to 32768 otherwise; resistances
		/// are counts / unitCount * comparisonResistor.
		/// </summary>
		float parallelResistor, comparisonResistor,
			ntcA, ntcB, ntcC,ntcD,
			rc0, rc1, rc2, rc3,unitCount = 1.0f;
		/// <summary>
		/// Coefficients of the pressure polynomial in countsToPascal: A terms in t alone, B terms
		/// times N, C terms times N squared.
		/// </summary>
		public float A0,A1,A2,A3,B0,B1,B2,C0,C1;
		
        private communication communication;

		#region INTERFACE
        /// <summary>
        /// Defaults are loaded here so the conversions work before any E2ROM image has been read.
        /// </summary>
        public PressureDisk05Device()
        {
            currentMission = new PressureDisk05Mission();
            defaultCalibration();
			type = PeltaViaType.PRESSUREDISK05;
        }

		public override UInt32 TotalAcq 
		{
			get
			{
				return totalAcq;
			}
		}

		public override DateTime E2Expiry
		{
			get
			{
                // For example, a stored value of 86400 decodes to 2 January 2000.
                uint s = BitConverter.ToUInt32(E2ROM, OFS_DATE_EXPIRY);

				DateTime Year2000 = new DateTime(2000, 1, 1);

				return Year2000.AddSeconds(s);
			}

			set
			{
				DateTime Year2000 = new DateTime(2000, 1, 1);
				TimeSpan span = value - Year2000;

				// Fractional seconds are dropped by the cast, and the four bytes are written in
				// BitConverter's byte order.
				UInt32 s = (UInt32)span.TotalSeconds;
				Byte[] B = BitConverter.GetBytes(s);
				for (int i = 0; i < 4; ++i)
                    E2ROM[OFS_DATE_EXPIRY + i] = B[i];
			}
		}

		public override UInt16 E2address
		{
			get
			{
                return BitConverter.ToUInt16(E2ROM, OFS_ADDRESS);
			}

			set
			{
                // A UInt16 gives two bytes, so bytes 512 and 513 are written.
                Byte[] B = BitConverter.GetBytes(value);
                for (int i = 0; i<B.Length; ++i)
                    E2ROM[OFS_ADDRESS + i] = B[i];
			}
		}
		#endregion

        /// <summary>
        /// parallelResistor is set to 0, so isPT is true by default and ntcA, ntcB and ntcC act as
        /// the platinum curve coefficients.
        /// </summary>
        private void defaultCalibration()
        {
            parallelResistor = 0.0f;
            comparisonResistor = 1.62f;
            ntcA = 0.0039083f;
            ntcB = -0.000000577500f;
            ntcC = -0.0000000000041830f;
            ntcD = 0.0f;

            rc0 = 1.024f;
            rc1 = 0.0f;
            rc2 = 0.0f;
            rc3 = 0.0f;

            A0 = 6267.558594f;
            A1 = -92.14423370f;
            A2 = 0.213749811f;
            A3 = -0.000196038456f;

            B0 = 51.9655037f;
            B1 = 0.0106209907f;
            B2 = 0.000000917503454f;

            C0 = -0.0000256593500f;
            C1 = -0.0000000694884444f;
        }

        /// <summary>
        /// Writes the float's four bytes in BitConverter's byte order; readf reads them back the
        /// same way.
        /// </summary>
        private void writef(float value, int offset)
        {
            Byte[] B = BitConverter.GetBytes(value);
            for (int i = 0; i < 4; ++i)
                E2ROM[offset + i] = B[i];
        }

        private float readf(int offset)
        {
            return BitConverter.ToSingle(E2ROM,offset);
        }

        /// <summary>
        /// Uses the same offsets that coeffsFromE2ROM reads, so a write followed by a read gives
        /// back the same values.
        /// </summary>
        private void coeffsToE2ROM()
        {
            writef(parallelResistor, OFS_PARALLELRESISTOR);
            writef(comparisonResistor, OFS_COMPARISONRESISTOR);
            writef(ntcA, OFS_NTCA);
            writef(ntcB, OFS_NTCB);
            writef(ntcC, OFS_NTCC);
            writef(ntcD, OFS_NTCD);
            writef(rc0, OFS_RC0);
            writef(rc1, OFS_RC1);
            writef(rc2, OFS_RC2);
            writef(rc3, OFS_RC3);
            writef(A0, OFS_A0);
            writef(A1, OFS_A1);
            writef(A2, OFS_A2);
            writef(A3, OFS_A3);
            writef(B0, OFS_B0);
            writef(B1, OFS_B1);
            writef(B2, OFS_B2);
            writef(C0, OFS_C0);
            writef(C1, OFS_C1);
        }

        private void coeffsFromE2ROM()
        {
            try
            {
                parallelResistor = readf(OFS_PARALLELRESISTOR);
                comparisonResistor = readf(OFS_COMPARISONRESISTOR);
                ntcA = readf(OFS_NTCA);
                ntcB = readf(OFS_NTCB);
                ntcC = readf(OFS_NTCC);
                ntcD = readf(OFS_NTCD);
                rc0 = readf(OFS_RC0);
                rc1 = readf(OFS_RC1);
                rc2 = readf(OFS_RC2);
                rc3 = readf(OFS_RC3);

                // A stored tick polynomial of (0, 1, 0, 0) would make tickLength return t itself;
                // it is replaced with a constant 1.
                if (rc0 == 0.0f && rc1 == 1.0f && rc2 == 0.0f && rc3 == 0.0f)
                {
                    rc0 = 1.0f;
                    rc1 = 0.0f;
                }

                A0 = readf(OFS_A0);
                A1 = readf(OFS_A1);
                A2 = readf(OFS_A2);
                A3 = readf(OFS_A3);

                B0 = readf(OFS_B0);
                B1 = readf(OFS_B1);
                B2 = readf(OFS_B2);
                
                C0 = readf(OFS_C0);
                C1 = readf(OFS_C1);
            }
            catch (Exception e)
            {
                // Any exception, such as an image too short for the offsets, resets every
                // coefficient to the defaults, including those already read.
                defaultCalibration();
            }
        }

        /// <summary>
        /// Sends the image from byte 512 to e2romSize in 64-byte packets. Sequence numbers start at
        /// 8 because 8 * 64 = 512, so sequence * 64 is always the start of the current block; for
        /// example, sequence 10 carries bytes 640 to 703.
        /// </summary>
        public override void writeE2Rom2()
        {
            packetNET_WRITE_E2ROM p = new packetNET_WRITE_E2ROM();
            packetNET_WRITE_E2ROM a = new packetNET_WRITE_E2ROM();

            UInt32 ofs;
            ushort sequence = 8;
            int retry = 0;
            //Head
            for (ofs = 512; ofs < e2romSize;)
            {
                {
                    p.sequence = sequence;
                    // Each packet carries 64 bytes, and the last one is padded with 0xFF.
                    for(int k=0;k<64;k++)
                        p.content[k] = (ofs < e2romSize)
                            ? E2ROM[ofs++] : (byte)0xFF;
                }
                try
                {
                    // Only errorTIMEOUT is retried; any other error leaves the method at once.
                    communication.exchangePacket(p, a, 2000);
                    sequence++;
                    retry = 0;
                }
                catch (errorTIMEOUT e)
                {
                    // The block is filled again from its start, under the same sequence; six
                    // tries in all.
                    ofs = (UInt32)sequence * 64;
                    if (++retry > 5) throw e;
                }
            }
        }

		#region PRIVATE
		/// <summary>
		/// Reads the whole image in 256-byte replies with sequences 0, 1, 2, and so on; a 1024-byte
		/// image takes four replies. It then loads the coefficients. It returns true whenever it
		/// returns at all, because failures propagate as exceptions after the finally block.
		/// </summary>
		public bool readE2ROM()
		{
			bool success = false;

            packetNET_READ_E2ROM p1 = new packetNET_READ_E2ROM();
			packetNET_READ_E2ROM p2 = new packetNET_READ_E2ROM();

            // e2romSize must already be set by fastconnect; the new array replaces the old image
            // even if the read later fails.
            E2ROM = new Byte[e2romSize];
			ushort sequence = 0;
			uint j=0;
			int retry = 0;

			if (progress != null)
				progress.showProgressStart((int)e2romSize);

			try
			{
				while (j < e2romSize)
				{
					p1.sequence = sequence;

					try
					{
						communication.exchangePacket(p1, p2, 1000);

						// Each read reply supplies 256 bytes; a timeout repeats the same sequence
						// number, six tries in all.
						for(int i = 0;i < 256 && j < e2romSize;i++)
							E2ROM[j++] = p2.content[i];
						
						if(progress !=null)
							progress.showProgress((int)j);
						sequence++;
						retry = 0;
					}
					catch (errorTIMEOUT e)
                    {
                        if (++retry > 5) throw e;
                    }
				}

				coeffsFromE2ROM();				
				success = true;
			}
			finally
			{
				if(progress !=null)
					progress.showProgressStop();	
			}

			return success;
		}
		#endregion
		
		/// <summary>
		/// Copies up to 490 bytes and zero-fills the rest; longer input is cut at 490, and null
		/// gives a note of all zeros.
		/// </summary>
		public override void SetE2NoteByte(byte[] B)
		{
			if (B == null)
                E2ROM[OFS_NOTE] = 0;

			for (int i = 0; i < 490; ++i)
                E2ROM[OFS_NOTE + i] = (B != null && i < B.Length) ? B[i] : (byte)0;
		}

		public override byte[] GetE2NoteByte()
		{
			Byte[] B = new Byte[490];
			for (int i = 0; i < 490; ++i)
                B[i] = E2ROM[OFS_NOTE + i];
			return B;
		}

		/// <summary>
		/// Battery Level
		/// </summary>
		/// <returns></returns>
		public override bool GetBatteryLevel()
		{
			// NaN stays the result whenever no valid reading is obtained.
			BatteryLevel = Double.NaN;

			// It returns false only when the model lacks the BATTERY bit; a failed exchange still
			// returns true, with NaN.
			if ((model & (ushort)VelvirexModel.BATTERY) == 0)
				return false;

			packet p = new packet();
			packet r = new packet();
			p.type = (ushort)VelvirexPacket.GET_BATTERY_LEVEL;
			p.size = 0;

			try
			{
				communication.exchangePacketB(p, r, 10000);
				BatteryLevel = r.contentReadUInt16(0);
				if (BatteryLevel != 0)
				{
					// The raw value is inverted; for example, a raw 416 gives 1248.06 / 416, about
					// 3.0.
					BatteryLevel = 1248.06 / BatteryLevel;
				}
				else
					BatteryLevel = Double.NaN;
			}
			catch (error exc)
			{
				Console.WriteLine("CAN NOT GET BATTERY LEVEL");
			}

			return true;
		}

		/// <summary>
		/// Horner evaluation of ntcA + ntcB x + ntcC x² + ntcD x³; on the NTC path x is ln R and
		/// the result is 1/T in kelvin.
		/// </summary>
		private double celsiusToCountsHelperNTC(double x)
		{
			double y = ntcD;
			y = y * x + ntcC;
			y = y * x + ntcB;
			y = y * x + ntcA;
			return y;
		}

		/// <summary>
		/// Turns counts into a resistance, removes any parallel resistor, takes ln R, evaluates the
		/// polynomial to get 1/T, and converts the result to Celsius.
		/// </summary>
		private float countsToCelsiusNTC(float counts)
		{
			double temp = counts / unitCount * comparisonResistor;
			if (parallelResistor != 0)
			{
				// Undoes a parallel pair: from the measured R and the parallel Rp, the sensor
				// alone is 1/(1/R − 1/Rp).
				temp = 1 / temp - 1 / parallelResistor;
				temp = 1 / temp;
			}

			temp = Math.Log(temp);
			double y = ntcD;
			y = y * temp + ntcC;
			y = y * temp + ntcB;
			y = y * temp + ntcA;
			temp = 1 / y - 273.15;
			return (float)temp;
		}

		/// <summary>
		/// Gives R/R0 in the Callendar–Van Dusen form, with the C term only below 0 °C. At 0 it
		/// returns 1; at 100 with the defaults it gives 1 + 0.39083 − 0.005775 = 1.385055.
		/// </summary>
		private double celsiusToCountsHelperRTD(double celsius)
		{
			double temp;

			if (celsius < 0)
				temp = ntcC * celsius * (celsius - 100);
			else
				temp = 0.0;

			temp += ntcB;
			temp *= celsius;
			temp += ntcA;
			temp *= celsius;
			temp += 1;
			return temp;
		}

		/// <summary>
		/// Brackets the target ratio and then bisects. The lower bound steps down from 0 by 100 and
		/// stops at −273.15. The upper bound steps up from 140 by 100 and stops with 1000 once it
		/// passes 1000.
		/// </summary>
		private float countsToCelsiusRTD(float counts)
		{
			float temp = counts / unitCount * comparisonResistor;
			double x;
			double low;

			for (low = 0.0; celsiusToCountsHelperRTD(low) > temp; low -= 100.0)
			{
				if (low < -273.15)
					return -273.15f;
			}

			double high;

			for (high = 140; celsiusToCountsHelperRTD(high) < temp; high += 100.0)
			{
				if (high > 1000)
					return 1000;
			}

			// Halving until the bracket is under 0.001 takes about 17 steps from a 100-wide
			// bracket.
			while (high - low > 0.001)
			{
				x = (low + high) / 2;
				// The ratio rises with temperature, so a midpoint above the target becomes the new
				// upper bound.
				if (celsiusToCountsHelperRTD(x) > temp)
					high = x;
				else
					low = x;
			}

			return (float)((low + high) / 2.0);
		}

		public override float countsToCelsius(UInt16 counts)
		{
			float _counts = counts;
			// For float models the 16-bit raw value is first decoded by TinyPositiveFloat; integer
			// models use it as it is.
			if (isFloat()) _counts = (float)new TinyPositiveFloat(counts);

			if (isPT())
				return countsToCelsiusRTD(_counts);
			else
				return countsToCelsiusNTC(_counts);
		}

		/// <summary>
		/// The count is taken as already decoded, so no TinyPositiveFloat step is applied here.
		/// </summary>
		public override float countsToCelsius(float counts)
		{
			if (isPT())
				return countsToCelsiusRTD(counts);
			else
				return countsToCelsiusNTC(counts);
		}

		/// <summary>
		/// Same path as countsToCelsius, offset by 273.15.
		/// </summary>
		public float countsToKelvin(UInt16 counts)
		{
			float _counts = counts;
			if (isFloat()) _counts = (float)new TinyPositiveFloat(counts);

			if (isPT())
				return countsToCelsiusRTD(_counts) + 273.15f;
			else
				return countsToCelsiusNTC(_counts) + 273.15f;
		}

		public float countsToKelvin(float counts)
		{
			if (isPT())
				return countsToCelsiusRTD(counts) + 273.15f;
			else
				return countsToCelsiusNTC(counts) + 273.15f;			
		}

		/// <summary>
		/// Pressure is A(t) + B(t)·N + C(t)·N², with N read as a signed 16-bit count. With the
		/// defaults, N = 0 and t = 0 give A0 = 6267.56.
		/// </summary>
		public float countsToPascal(float N,float t)
		{
			UInt16 unsignedN = (UInt16)N;
			// Reinterprets the 16 bits as signed, so 65535 becomes −1 and 40000 becomes −25536.
			Int16 signedN = BitConverter.ToInt16(BitConverter.GetBytes(unsignedN), 0);

			N = signedN;

			float Y = A0 + A1 * t + A2 * t * t + A3 * t * t * t + 
				( B0 + B1 * t + B2 * t * t ) * N +
				( C0 + C1 * t )  * N * N;

			// A NaN result falls back to the signed count itself.
			if (float.IsNaN(Y)) return N;

			return Y;
		}

		/// <summary>
		/// Pascal divided by 100000.
		/// </summary>
		public float countsToBAR(float N, float t)
		{
			return countsToPascal(N,t) / 100000.0f;
		}

		private double celsiusToCountsHelper(double x)
		{
			if (isPT())
				return celsiusToCountsHelperRTD(x);
			else return celsiusToCountsHelperNTC(x);
		}

		/// <summary>
		/// For NTC sensors, finds ln R whose polynomial equals 1/T by bisection, treating the
		/// polynomial as rising with ln R. It then adds back the parallel resistor and scales to
		/// counts.
		/// </summary>
		public override double celsiusToCounts(double celsius)
		{
			// A platinum sensor gives R/R0 straight from the temperature, with no parallel
			// resistor.
			if (isPT())
				return celsiusToCountsHelperRTD(celsius) / comparisonResistor * unitCount;
			double val = 1 / (celsius + 273.15);

			double low = -10;

			// Both bounds widen in steps of 10 until they bracket the target.
			while (celsiusToCountsHelper(low) > val)
				low -= 10;

			double high = 10;

			while (celsiusToCountsHelper(high) < val)
				high += 10;

			// Stops after 1000 halvings or once the bracket is narrower than 1e-6.
			for(int i=0;i<1000;++i)
			{
				double x = (high + low) / 2;

				if (celsiusToCountsHelper(x) < val)
					low = x;
				else
					high = x;

				if ((high - low) < 0.000001)
					break;
			}

			double res = (high + low) / 2;
			res = Math.Exp(res);

			// The inverse of the parallel-resistor removal in countsToCelsiusNTC.
			res = 1 / (1 / res + 1 / parallelResistor);
			return res / comparisonResistor * unitCount;
		}

		/// <summary>
		/// Quartz-timed devices return 1. Otherwise it evaluates the cubic rc0 + rc1·t + rc2·t² +
		/// rc3·t³, which with the defaults is 1.024 at any t.
		/// </summary>
		public override double tickLength(double t)
		{
			if (IsQuarzed)
				return 1.0;

			double x = rc3;
			x = x * t + rc2;
			x = x * t + rc1;
			x = x * t + rc0;
			return x;
		}

        #region INTERFACE

		/// <summary>
		/// Must be called before any method that exchanges packets; fastconnect returns −1 while it
		/// is null.
		/// </summary>
		public override void setCommunication(communication communication)
		{
			this.communication = communication;
		}

		/// <summary>
		/// Any exception returns false; a null read only tests whether the device answers, which is
		/// how Check uses it.
		/// </summary>
		public override bool getCurrentRead(VelvirexRead read)
		{
			packetNET_SPOT_READ p = new packetNET_SPOT_READ();
			packetNET_SPOT_READ r = new packetNET_SPOT_READ();

			try
			{
				communication.exchangePacket(p, r, 2000);
			}
			catch (Exception exc)
			{
				return false;
			}

			try
			{
				if (read != null)
				{
					read.error[0] = r.error1;
					read.value[0] = r.value1;
					read.error[1] = r.error2;
					read.value[1] = r.value2;
				}
			}
			catch (Exception e)
            {
                return false;
            }

			return true;
		}

		/// <summary>
		/// Each record is 4 bytes: a little-endian unsigned temperature, then the pressure at +2.
		/// It returns null for a record beyond FLASH, when FLASH is null, or when both halves are
		/// 0xFFFF.
		/// </summary>
		public override VelvirexRead getLoggedReading(UInt16 N)
            {

                if (FLASH == null || N * 4 + 4 > FLASH.Length)
			return null;

            uint counter = N;
            uint Ncounter = counter * 4;
            UInt16 temperature = (UInt16)(FLASH[Ncounter + 1] << 8);
            temperature |= FLASH[Ncounter];
            UInt16 pressure = (UInt16)(FLASH[2 + Ncounter + 1] << 8);
            pressure |= FLASH[2 + Ncounter];

            if (temperature == 0xffff && pressure == 0xffff)
                return null;

            // With a period of 5 or less, the record is averaged with up to four earlier ones. For
            // N = 2 it averages records 2, 1 and 0 (b ends at 3); for N = 10 it averages records
            // 10 to 6.
            if ((currentMission.period <= 5) && (counter != 0))
            {
                int ch = temperature;
                // Pressure is summed as signed, temperature as unsigned, and each sum is divided
                // by the count b.
                int tot = BitConverter.ToInt16(FLASH, 2 + (int)Ncounter);
                uint b;
                for (b = 1; (counter > 0) && (b < 5); ++b)
                {
                    counter--;
                    Ncounter = counter * 4;

                    ch += BitConverter.ToUInt16(FLASH, (int)Ncounter);
                    tot += BitConverter.ToInt16(FLASH, 2 + (int)Ncounter);
                }
                temperature = (UInt16)(ch / b);
                short t = (short)(tot / b);
                pressure = BitConverter.ToUInt16(BitConverter.GetBytes(t), 0);
            }

            VelvirexRead result = new VelvirexRead(2);
            result.value[0] = temperature;
            result.value[1] = pressure;
            return result;
        }

		public override VelvirexRead getReadObject()
		{
			return new VelvirexRead(2);
		}

		public override VelvirexMission getMissionObject()
		{
			return new PressureDisk05Mission();
		}

		/// <summary>
		/// Each exchange is tried up to five times, and a fifth failure throws errorTIMEOUT. The
		/// mission must be a PressureDisk05Mission, or the cast throws.
		/// </summary>
		public override void startMission(VelvirexMission mission)
		{
			packetNET_PRESSURE_START_MISSION p = new packetNET_PRESSURE_START_MISSION();
			packetNET_PRESSURE_START_MISSION r = new packetNET_PRESSURE_START_MISSION();

			// E' necessario mandare 2 comandi in sequenza.
			// Il primo serve a leggere i dati del device.
			// Il secondo serve a far partire la missione veramente.
			p.size = 0;
			int i = 0;
			for (; i < 5; ++i)
			{
				try
				{
					communication.exchangePacket(p, r, 1000);
					break;
				}
				catch (Exception exc)
				{
					continue;
				}
			}
			if (i == 5) throw new errorTIMEOUT();

			// The size from the first reply is echoed so the device gets the layout it reported.
			p.size = r.size;
			p.start = mission.start;
			p.period = mission.period;
			p.flags = mission.flags;
			p.epoch = mission.epoch;
			p.time = mission.time;
			p.next = mission.next;
			p.averages1 = mission.averages1;
			p.averages2 = ((PressureDisk05Mission)mission).averages2;
            // The stop time is sent as an absolute value and made relative to start again when the
            // reply is stored.
            p.stop = mission.start + mission.stop;
            p.checkPeriod = mission.checkPeriod;
            p.checkTrigger = mission.checkTrigger;
			for (i = 0; i < 5; ++i)
			{
				try
				{
					communication.exchangePacket(p, r, 1000);
					break;
				}
				catch (Exception exc)
				{
					continue;
				}
			}
			if (i == 5) throw new errorTIMEOUT();

			currentMission.start = r.start;
			currentMission.period = r.period;
			currentMission.flags = r.flags;
			currentMission.epoch = r.epoch;
			currentMission.time = r.time;
			currentMission.next = r.next;
			currentMission.averages1 = r.averages1;
			((PressureDisk05Mission)currentMission).averages2 = r.averages2;
			// The reply size decides the features: above 26 bytes allows a stop time, above 30 a
			// check period, and above 32 a manual start.
			if (r.size > 26)
			{
				currentMission.can_stop = true;
                currentMission.stop = r.stop - currentMission.start;
			}
            if (r.size > 30)
            {
                currentMission.can_trigger = true;
                currentMission.checkPeriod = r.checkPeriod;
            }
            if(r.size > 32)
            {
                currentMission.can_start_manually = true;
                currentMission.checkTrigger = r.checkTrigger;
            }
		}

		/// <summary>
		/// Sends the read-only step of startMission. currentMission is replaced before the failure
		/// check, so after five failures it is empty and null is returned.
		/// </summary>
		public override VelvirexMission getMission()
		{
			packetNET_PRESSURE_START_MISSION p = new packetNET_PRESSURE_START_MISSION();
			packetNET_PRESSURE_START_MISSION r = new packetNET_PRESSURE_START_MISSION();
			
			p.size = 0;
			int i = 0;
			for(;i < 5;++i)
			{
				try
				{
					communication.exchangePacket(p,r,1000);
					break;
				}
				catch (Exception exc)
				{
					continue;
				}
			}
			
			currentMission = new PressureDisk05Mission();
			
			if( i == 5 )
				return null;

			currentMission.start = r.start;
			currentMission.period = r.period;
			currentMission.flags = r.flags;
			currentMission.epoch = r.epoch;
			currentMission.time = r.time;
			currentMission.next = r.next;
			currentMission.averages1 = r.averages1;
			((PressureDisk05Mission)currentMission).averages2 = r.averages2;
			if (r.size > 26)
			{
				currentMission.can_stop = true;
                currentMission.stop = r.stop - currentMission.start;
			}
            if (r.size > 30)
            {
                currentMission.can_trigger = true;
                currentMission.checkPeriod = r.checkPeriod;
            }
            if(r.size > 32)
            {
                currentMission.can_start_manually = true;
                currentMission.checkTrigger = r.checkTrigger;
            }
            return currentMission;
        }

		public override UInt16 stopMission()
		{
			packetNET_STOP_MISSION p = new packetNET_STOP_MISSION();
			packetNET_STOP_MISSION r = new packetNET_STOP_MISSION();
			try
			{
				communication.exchangePacket(p, r, 1000);
			}
			catch (Exception exc)
			{
				throw exc;
			}
			// Returns the flags word from the device's reply.
			return r.flags;
		}

		public override bool Check()
		{
			return getCurrentRead(null);
		}

		public override void Disconnect()
		{
		}

		/// <summary>
		/// Serve a verificare se il device risponde al protocollo sulla porta 
		/// attiva senza fare nessuna modifica di stato
		/// In caso affermativo viene restituito il RIFERIMENTO
		/// in caso negativo viene restituito -1
		/// </summary>
		/// <returns></returns>
		public override int fastconnect()
		{
			int source = -1;

			if (communication == null)
				return source;

			packetNET_CONNECT p = new packetNET_CONNECT();
			packetNET_CONNECT s = new packetNET_CONNECT();
			p.command = packetNET_CONNECT.NET_CONNECT_DISCONNECT;

			try
			{
				communication.exchangePacket(p, s, 1000);
			}
			catch (error e)
			{
			}

			model = s.model;
            version = s.version;

            if (isFloat()) unitCount = 1.0f;
			else unitCount = 32768.0f;

            // Manual start is offered from version 0x0200 on.
            can_start_manually = version >= 0x0200;

            // The second CONNECT with command CONNECT must echo it for the logger to be
            // accepted; only then are its sizes, serial and source read.
            p.command = packetNET_CONNECT.NET_CONNECT_CONNECT;
            p.model = model;
            p.version = version;
            // This exchange is not caught, so its errors reach the caller.
            communication.exchangePacket(p, s, 500);
			if( s.command != packetNET_CONNECT.NET_CONNECT_CONNECT) 
				return source;		

			epoch = s.epoch;
			time = s.time;
			flashSize = s.flashSize;
			e2romSize = s.e2romSize;
			totalAcq = s.totalAcq;
			serial = s.serial;
            // The type derived from the serial replaces the one set in the constructor.
            type = TypeFromSerial(serial);
			description = s.description;
			source = s.source;

            // readE2ROM needs the e2romSize just stored, so it must follow these assignments.
            readE2ROM();

			//Read Current Mission; a failed read leaves the empty mission that getMission sets
			getMission();

			/* Perform first Battery Level Reading */
			try
			{
				// Battery errors are ignored so a connection still succeeds without a battery
				// reading.
				GetBatteryLevel();
			}
			catch (Exception e)
			{
			}

			return source;
		}

		/// <summary>
		/// Reads totalAcq·4 bytes, capped at flashSize, into a FLASH prefilled with 0xFF; unread
		/// bytes then look erased. A port other than deviceRS232HD throws errorNOPORT. The port
		/// runs at 100000 during the read and returns to 9600 in finally.
		/// </summary>
		private bool fastDownload(bool all)
        {
			UInt32 acq = totalAcq * 4;
			
			if (acq > flashSize)
				acq = flashSize;
			
			UInt32 total = 0;

			FLASH = new byte[flashSize];

            for (int n = 0; n < flashSize; ++n)
                FLASH[n] = 0xFF;

			if (acq == 0)
				return true; // non c'e' nulla da leggere

			packetNET_READ_FLASH_BIG p1 = new packetNET_READ_FLASH_BIG();
			packetNET_READ_FLASH_BIG p2 = new packetNET_READ_FLASH_BIG();
			int i;
			int offset = 0;

			if (progress != null)
				progress.showProgressStart(100);

			device dev = communication.getReaderPort();
			if( !(dev is deviceRS232HD) )
				throw new errorNOPORT();

			((deviceRS232HD) dev).reopen(100000);
			((deviceRS232HD) dev).signal(false);

			try
			{
				while (total < acq)
				{
					// The sequence counts packets, while each reply supplies up to 2040 bytes. For
					// example, 1000 acquisitions, which is 4000 bytes, take two packets: 2040
					// bytes and then 1960.
					p1.sequence = (UInt16)(offset / 256);
				
					for (int j=0;;j++)
					{
						try
						{
							communication.exchangePacket(p1, p2, 1500);
							break;
						}
						catch(errorTIMEOUT e)
						{
							// Six tries in all before the timeout propagates.
							if(j >= 5)
								throw e;
						}
					}

					for (i = 0; i < 2040; ++i)
					{
						FLASH[total++] = p2.contentReadByte(i);

						if (total >= acq)
							break;
					}

					offset += 256;

					if (progress != null)
					{
						// On abort FLASH is cleared and false is returned; the finally block still
						// restores the port speed.
						if (progress.abortRequested())
						{
							progress.showProgressStop();
							FLASH = null;
							return false;
						}

						progress.showProgress((int)(total * 100 / acq));
					}
				}
			}
			finally
			{
				((deviceRS232HD) dev).reopen(9600);
				((deviceRS232HD) dev).signal(false);
			}

			if (progress != null)
				progress.showProgressStop();

			return true;
        }

		/// <summary>
		/// Reads 255 bytes per packet, covering the whole flash when all is true. Progress counts
		/// packets: m = ceil(acq/255), so 4000 bytes give 16.
		/// </summary>
		private bool slowDownload(bool all)
        {
			UInt32 acq = all ? flashSize :  totalAcq * 4;
			if (acq > flashSize) acq = flashSize;
			UInt32 total = 0;

			FLASH = new byte[flashSize];

			for (int n = 0; n < flashSize; ++n)
				FLASH[n] = 0xFF;

			if (acq == 0)
				return true; // non c'e' nulla da leggere

			packetNET_READ_FLASH p1 = new packetNET_READ_FLASH();
			packetNET_READ_FLASH p2 = new packetNET_READ_FLASH();
			int i, j, m;
			m = (int)((acq + 254) / 255);
			j = 0;

			if (progress != null)
				progress.showProgressStart(m);
			while (total < acq)
			{
				p1.sequence = (UInt16)j;
				for (i = 0; ; ++i)
				{
					try
					{
						communication.exchangePacket(p1, p2, 1000);

						break;
					}
					catch (errorTIMEOUT exc)
					{
						if (i >= 5)
							throw exc;

						continue;
					}
				}
				for (i = 0; i < 255; ++i)
				{
					FLASH[total++] = p2.contentReadByte(i);

					if (total >= acq)
						break;
				}

				++j;

				if (progress != null)
				{
					if (progress.abortRequested())
					{
						progress.showProgressStop();
						FLASH = null;
						return false;
					}

					progress.showProgress(j);
				}
			}

			if (progress != null)
				progress.showProgressStop();

			return true;
        }

        /// <summary>
        /// Needs a deviceRS232HD port and the SPEED model bit. Serials whose 10^8 digit is 8 or 9,
        /// such as 812345678, also need version 0x201 or higher.
        /// </summary>
        private bool HiSpeed()
        {
            device dev = communication.getReaderPort();
            if (!(dev is deviceRS232HD))
                return false;

            if ((model & (ushort)VelvirexModel.SPEED) == 0)
                return false;
            UInt32 v = (serial / 100000000) % 10;
            if ((v == 8 || v == 9) &&
                version < 0x201)
                return false;

            return true;
        }

		public override bool download(bool all)
        {
            if (HiSpeed())
                return fastDownload(all);
            else
			    return slowDownload(all);
        }

		/// <summary>
		/// A zero parallel resistor selects the platinum curve for every conversion.
		/// </summary>
		public override bool isPT()
		{
			return parallelResistor == 0.0;
		}

        #endregion
    }
}
