/*
 * Drives one data-logging probe over a packet link and keeps two memory images of it: E2ROM holds
 * the serial, calibration coefficients, dates, description and notes at fixed offsets, and FLASH
 * holds logged readings as little-endian 16-bit counts. connect or fastconnect learn model and
 * version from a DISCONNECT exchange and open the session with CONNECT. They then read the whole
 * E2ROM, which loads the calibration, and fetch the mission, so sizes, type and version must be
 * set before those later calls. download fills FLASH, and getLoggedReading, countsToCelsius and F0
 * turn that image into temperatures and lethality sums, using an NTC curve or a platinum curve
 * chosen by isPT, which celsiusToCounts inverts. Save and Load write and read the header, both
 * images and post-mission notes as one binary file.
 */
using System;
using System.Text;
using System.IO;

using ZalnoTec;
using SolnoRel;

namespace PeltaVia {
  public class SterilDiskDevice: PeltaVia {
    /// <summary>
    /// Byte offsets into the E2ROM image. The calibration block starts at 4, so OFS_CALIBRATION and
    /// OFS_PARALLELRESISTOR share that offset, and the ten coefficient floats fill bytes 4 to 43.
    /// The description runs from 514 to 529 (16 bytes) and the note from 530 for 490 bytes, so the
    /// note accessors need an image of at least 1020 bytes.
    /// </summary>
    const int OFS_SERIAL = 0;
    const int OFS_CALIBRATION = 4;
    const int OFS_ADDRESS = 512;
    const int OFS_DESCRIPTION = 514;
    const int OFS_NOTE        = 530;
    const int OFS_PARALLELRESISTOR = 4;
    const int OFS_COMPARISONRESISTOR = 8;
    const int OFS_NTCA = 12;
    const int OFS_NTCB = 16;
    const int OFS_NTCC = 20;
    const int OFS_NTCD = 24;
    const int OFS_RC0 = 28;
    const int OFS_RC1 = 32;
    const int OFS_RC2 = 36;
    const int OFS_RC3 = 40;
    const int OFS_DATE_CALIB = 44;
    const int OFS_DATE_EXPIRY = 48;
    /// <summary>
    /// Recovery start, in seconds from 2000-01-01, and recovery rate, read by getMission when the
    /// unit shows no running mission.
    /// </summary>
    const int OFS_RECOVER_START = 236;
    const int OFS_RECOVER_RATE  = 240;
    /// <summary>
    /// Stored minimum and maximum raw counts, two bytes each; 0xffff means no value was stored.
    /// </summary>
    const int OFS_MIN_COUNT = 252;
    const int OFS_MAX_COUNT = 254;
    const int AVERAGES_COUNT = 5;

    /// <summary>
    /// Firmware version from the connect reply; it is compared against 0x0105, 0x0106 and 0x0201 to
    /// enable manual start, recovery and the fast download.
    /// </summary>
    ushort version;
    DateTime epoch;
    uint time;

    /// <summary>
    /// Sizes reported by CONNECT; they size E2ROM and FLASH and bound every transfer loop below.
    /// </summary>
    uint flashSize;
    uint e2romSize;
    /// <summary>
    /// Number of logged readings; connect caps it at flashSize/2 because each reading takes two
    /// bytes, and Load and FixFromReset recount it from FLASH.
    /// </summary>
    uint totalAcq;

    string description;
    string PostMissionNotes;
    /// <summary>
    /// Raw memory images: E2ROM is filled by readE2ROM or Load, FLASH by download or Load. The E2
    /// accessors below read and write E2ROM in place, and writeE2ROM sends it back to the unit.
    /// </summary>
    byte [] E2ROM;
    byte [] FLASH;

    // Coefficienti di calibrazione
    float parallelResistor;
    float comparisonResistor;
    float ntcA;
    float ntcB;
    float ntcC;
    float ntcD;
    float rc0;
    float rc1;
    float rc2;
    float rc3;
    /// <summary>
    /// Full-scale count divisor: 32768 for integer readings and 1 when isFloat reports floating
    /// readings, so counts/unitCount is a fraction of the comparison resistor. Example: 16384
    /// counts give 0.5.
    /// </summary>
    float unitCount = 32768;
    SolnoRel.communication communication;

    /// <summary>
    /// Starts with a SterilDiskMission as currentMission, which startMission and getMission cast
    /// to, and with default coefficients until a real E2ROM is read.
    /// </summary>
    public SterilDiskDevice(): base() {
      currentMission = new SterilDiskMission();
      defaultCalibration();
      type = PeltaViaType.STERILDISK;
    }

    /// <summary>
    /// Serial in the first four bytes of E2ROM, in the byte order BitConverter uses on this
    /// machine.
    /// </summary>
    uint E2serial {
      get { return BitConverter.ToUInt32(E2ROM, OFS_SERIAL); }
      set { 
      	byte [] b = BitConverter.GetBytes(value); 
      	for(int i=0;i<sizeof(uint);i++)
      		E2ROM[i] = b[i]; 
      }
    }
    /// <summary>
    /// Calibration date stored as whole seconds since 2000-01-01. Example: 2000-01-02 00:00 is kept
    /// as 86400, and any fraction of a second is dropped by the cast to uint.
    /// </summary>
    DateTime E2Calibration {
      get {
      	uint count = BitConverter.ToUInt32(E2ROM, OFS_DATE_CALIB);
      	DateTime dt = new DateTime(2000,1,1);
      	return dt.AddSeconds(count);
      	}
      set {
      	DateTime d = new DateTime(2000,1,1);
      	TimeSpan ts = value-d;
      	uint seconds = (uint)ts.TotalSeconds;
      	byte [] b = BitConverter.GetBytes(seconds);
      	for(int i=0;i<sizeof(uint);i++)
      		E2ROM[OFS_DATE_CALIB+i] = b[i];
      }
    }
    /// <summary>
    /// Expiry date in the same seconds-from-2000 form, at offset 48.
    /// </summary>
    public override DateTime E2Expiry {
      get {
      	uint count = BitConverter.ToUInt32(E2ROM, OFS_DATE_EXPIRY);
      	DateTime dt = new DateTime(2000,1,1);
      	return dt.AddSeconds(count);
      	}
      set {
      	DateTime d = new DateTime(2000,1,1);
      	TimeSpan ts = value-d;
      	uint seconds = (uint)ts.TotalSeconds;
      	byte [] b = BitConverter.GetBytes(seconds);
      	for(int i=0;i<sizeof(uint);i++)
      		E2ROM[OFS_DATE_EXPIRY+i] = b[i];
      }
    }
    /// <summary>
    /// Two-byte address at 512, just before the description field.
    /// </summary>
    public override ushort E2address {
      get {
      	return BitConverter.ToUInt16(E2ROM, OFS_ADDRESS);
      	}
      set {
      	byte [] b = BitConverter.GetBytes(value);
      	for(int i=0;i<b.Length;i++)
      		E2ROM[OFS_ADDRESS+i] = b[i];
      }
    }
    public ushort E2MinCount {
      get {
      	return BitConverter.ToUInt16(E2ROM, OFS_MIN_COUNT);
      	}
      set {
      	byte [] b = BitConverter.GetBytes(value);
      	for(int i=0;i<b.Length;i++)
      		E2ROM[OFS_MIN_COUNT+i] = b[i];
      }
    }
    public ushort E2MaxCount {
      get {
      	return BitConverter.ToUInt16(E2ROM, OFS_MAX_COUNT);
      	}
      set {
      	byte [] b = BitConverter.GetBytes(value);
      	for(int i=0;i<b.Length;i++)
      		E2ROM[OFS_MAX_COUNT+i] = b[i];
      }
    }
    /// <summary>
    /// For an NTC unit a higher count means a higher resistance and so a lower temperature, which
    /// is why the minimum temperature comes from E2MaxCount. A platinum unit maps counts the same
    /// way round as temperatures. A stored 0xffff yields NaN.
    /// </summary>
    public double E2MinCelsius()
    {
    	if(!isPT())
    	{
    		if(E2MaxCount == 0xffff)
    			return Double.NaN;
	    	return countsToCelsius(E2MaxCount);
	    }
	    else
	    {
    		if(E2MinCount == 0xffff)
    			return Double.NaN;
    		return countsToCelsius(E2MinCount);
    	}
    }
    /// <summary>
    /// Mirror of E2MinCelsius: the maximum temperature of an NTC unit comes from the minimum count.
    /// </summary>
    public double E2MaxCelsius()
    {
    	if(!isPT())
    	{
    		if(E2MinCount == 0xffff)
    			return Double.NaN;
	    	return countsToCelsius(E2MinCount);
	    }
	    else
	    {
    		if(E2MaxCount == 0xffff)
    			return Double.NaN;
    		return countsToCelsius(E2MaxCount);
    	}
    }
    /// <summary>
    /// A 16-byte field at offset 514, up to the note. Reading stops at the first zero byte.
    /// Writing pads with zeros, keeps one byte per char and cuts longer strings at 16.
    /// </summary>
    string E2description {
      get {
      	StringBuilder sb = new StringBuilder();
      	for(int i=0;i<OFS_NOTE-OFS_DESCRIPTION;i++) {
      		char c = (char)E2ROM[OFS_DESCRIPTION+i];
	      	if (c==0) break;
	      	sb.Append(c);
	      }
      	return sb.ToString();
      }
      set {
      	for(int i=0;i<OFS_NOTE-OFS_DESCRIPTION;i++) {
      		E2ROM[OFS_DESCRIPTION+i] = (i<value.Length) ? (byte)value[i] : (byte)0;
      	}       	
      }
    }
	
	/// <summary>
	/// Writes up to 490 bytes of note, padding with zeros and cutting longer input. A null array
	/// clears only the first byte, which is enough for E2note to read an empty string.
	/// </summary>
	public override void SetE2NoteByte(Byte [] B)
	{
		if(B == null)
		{
			E2ROM[OFS_NOTE] = 0;
			return;
		}
   		for(int i=0;i<490;i++)
      			E2ROM[OFS_NOTE+i] = (i<B.Length)?B[i]:(byte)0;       	
	}
	/// <summary>
	/// Returns a copy of all 490 note bytes, including any padding after the text.
	/// </summary>
	public override Byte [] GetE2NoteByte()
	{
		byte [] b = new byte[490];
		for(int i=0;i<490;i++)
			b[i] = E2ROM[OFS_NOTE+i];
		return b;
	}
    /// <summary>
    /// Text view of the note. Reading stops at a zero or a 0xFF byte, so an erased area also reads
    /// as empty. Writing keeps the low byte of each char and pads with zeros.
    /// </summary>
    string E2note {
      get {
		StringBuilder sb = new StringBuilder();
		for(int i=0;i<490;i++)
		{
			char c = (char)E2ROM[OFS_NOTE+i];
			if (c==0 || c==255) break;
			sb.Append(c);
		}
		return sb.ToString();
      }
      set {
      	for(int i=0;i<490;i++) {
      		E2ROM[OFS_NOTE+i] = (i<value.Length) ? (byte)value[i] : (byte)0;
      	}       	
      }
    }
    /// <summary>
    /// Recovery data counts as present when both the start and the rate are neither 0 nor
    /// 0xffffffff.
    /// </summary>
    public bool recover_available { get {
    	uint start = BitConverter.ToUInt32(E2ROM, OFS_RECOVER_START);
    	if(start == 0xffffffff || start == 0) return false;
    	uint rate = BitConverter.ToUInt32(E2ROM, OFS_RECOVER_RATE);
    	if(rate == 0xffffffff || rate == 0) return false;
    	return true;
    }}
    /// <summary>
    /// Recovery needs firmware 0x0106 or later; getMission checks both this and recover_available.
    /// </summary>
    public bool can_recover { get{ return (version >= 0x0106);} }
    public uint E2RecoverStart {
      get {
      	return BitConverter.ToUInt32(E2ROM, OFS_RECOVER_START);
      }
    }
    public uint E2RecoverRate {
      get {
      	return BitConverter.ToUInt32(E2ROM, OFS_RECOVER_RATE);
      }
    }

    // ****************** utilities

    void writef(float value, int offset) {
      // Copies the float's four bytes into E2ROM at the given offset; readf reads them back in the
      // same byte order.
      byte [] b = BitConverter.GetBytes(value); 
      for(int i=0;i<sizeof(float);i++)
      	E2ROM[offset+i] = b[i];
    }
    float readf(int offset) {
      return BitConverter.ToSingle(E2ROM, offset);
    }
    /// <summary>
    /// Packs the ten coefficients into the calibration block at bytes 4 to 43, so writeE2ROM sends
    /// the current calibration along with the rest of the image.
    /// </summary>
    void coeffsToE2ROM() {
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
    }
    /// <summary>
    /// Loads the coefficients from E2ROM. Any exception while reading, such as an image that is
    /// missing or too short, falls back to defaultCalibration for the current type.
    /// </summary>
    void coeffsFromE2ROM() {
      try {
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
       // A clock curve of exactly 0 + 1·t would make tickLength return the temperature itself, so
       // it is replaced by the constant 1. Example: rc0..rc3 = 0, 1, 0, 0 becomes 1, 0, 0, 0, and
       // tickLength(t) is then 1 for any t.
       if(rc0 == 0.0 && rc1 == 1.0 && rc2 == 0.0 && rc3 == 0.0) // quadlog gia aggiustato
       {
       	rc0 = 1.0f;
       	rc1 = 0.0f;
       }
      }
      catch(Exception ) {
      	defaultCalibration();
      }
    }
    public override uint TotalAcq {
      get {
        return totalAcq;
      }
    }
    // calibrazione di default in assenza di calibrazione valida in E2ROM
    void defaultCalibration() {
    	// Resets unitCount to 32768, then picks a coefficient set by type. The micro and float
    	// types also switch unitCount to 1. Types in the last group keep whatever coefficients
    	// they already hold.
    	unitCount = 32768.0f;
    	switch(type)
    	{
    		case PeltaViaType.IT:
    		case PeltaViaType.PASTEURCYLJUMBO:
    		case PeltaViaType.STERILCYLJUMBO:
    		case PeltaViaType.STERILDISKJUMBO:
    		case PeltaViaType.STERILDISK:
    		case PeltaViaType.STERILCYL:
    		case PeltaViaType.STERILCYLRADIO:
    		case PeltaViaType.PASTEURDISKJUMBO:
    		case PeltaViaType.PASTEURDISK:
    		case PeltaViaType.PASTEURCYL:
    		case PeltaViaType.PASTEURCYLRADIO:
			parallelResistor = 0.2f;
		       comparisonResistor = 0.2f;
		       ntcA = 0.0033539908f;
		       ntcB = 0.00025788773f;
		       ntcC = 0.000002536481f;
		       ntcD = 0.000000053216393f;
		       rc0 = 1.024f;
		       rc1 = 0.0f;
		       rc2 = 0.0f;
		       rc3 = 0.0f;
		       break;
    		case PeltaViaType.TEMPSTICKRADIO:
			parallelResistor = 1.0f;
		       comparisonResistor = 1.0f;
		       ntcA = 0.0033539908f;
		       ntcB = 0.00025788773f;
		       ntcC = 0.000002536481f;
		       ntcD = 0.000000053216393f;
		       rc0 = 1.024f;
		       rc1 = 0.0f;
		       rc2 = 0.0f;
		       rc3 = 0.0f;
		       break;
    		case PeltaViaType.S_MICRO:
    		case PeltaViaType.S_MICRO_L:
    		case PeltaViaType.P_MICRO:
    		case PeltaViaType.P_MICRO_L:
    		case PeltaViaType.S_MICRO_XL:
    		case PeltaViaType.P_MICRO_XL:
    		case PeltaViaType.STERILDISKJUMBOFLOAT:
    		       unitCount = 1.0f;
    		       parallelResistor = 6.6f;
		       comparisonResistor = 0.44f;
		       ntcA = 0.0033539908f;
		       ntcB = 0.00025788773f;
		       ntcC = 0.000002536481f;
		       ntcD = 0.000000053216393f;
		       rc0 = 1.024f;
		       rc1 = 0.0f;
		       rc2 = 0.0f;
		       rc3 = 0.0f;
    		       break;
    		case PeltaViaType.PT10000DISK:
    		case PeltaViaType.PT10000CYL:
    		case PeltaViaType.PT10000MICRO:
		       parallelResistor = 0f;
		       comparisonResistor = 4.7f;
		       ntcA = 0.0039083f;
		       ntcB = -0.0000005775f;
		       ntcC = -0.000000000004183f;
		       ntcD = 0f;
		       rc0 = 1.024f;
		       rc1 = 0.0f;
		       rc2 = 0.0f;
		       rc3 = 0.0f;
		      break;
    		case PeltaViaType.PRESSUREDISK:
    		case PeltaViaType.HUMIDISK:
    		case PeltaViaType.EXPRESS:
    		case PeltaViaType.QT610:
    		case PeltaViaType.QQ512:
    		case PeltaViaType.TEMPR7:
    		case PeltaViaType.GSM:
    		case PeltaViaType.MT210:
    		case PeltaViaType.CLICK:
    		case PeltaViaType.QTSTICK:
    		case PeltaViaType.QUADLOG:
    		case PeltaViaType.QPT10000DISK:
    		case PeltaViaType.QPT10000CYL:
    		case PeltaViaType.QPT10000MICRO:
    		case PeltaViaType.TEMPHUMIRADIO:
    		       break;
		}
      return;
    }

    /// <summary>
    /// Coefficient set with no parallel resistor, so isPT reports true and the platinum curve is
    /// used; rc0 is 1 instead of 1.024.
    /// </summary>
    void defaultCalibrationQPT10000()
    {
		       parallelResistor = 0f;
		       comparisonResistor = 1.62f;
		       ntcA = 0.0039083f;
		       ntcB = -0.0000005775f;
		       ntcC = -0.000000000004183f;
		       ntcD = 0f;
		       rc0 = 1f;
		       rc1 = 0.0f;
		       rc2 = 0.0f;
		       rc3 = 0.0f;
    }
    /// <summary>
    /// NTC set with 1 for both resistors and an rc0 of 1.
    /// </summary>
    void defaultCalibrationQ10k()
    {
    	unitCount = 32768.0f;
		       parallelResistor = 1f;
		       comparisonResistor = 1f;
		       ntcA = 0.0033539908f;
		       ntcB = 0.00025788773f;
		       ntcC = 0.000002536481f;
		       ntcD = 0.000000053216393f;
		       rc0 = 1f;
		       rc1 = 0.0f;
		       rc2 = 0.0f;
		       rc3 = 0.0f;
    }
    /// <summary>
    /// NTC set with 0.2 for both resistors, like the disk defaults, but with an rc0 of 1.
    /// </summary>
    void defaultCalibrationQ50k()
    {
    	unitCount = 32768.0f;
		       parallelResistor = 0.2f;
		       comparisonResistor = 0.2f;
		       ntcA = 0.0033539908f;
		       ntcB = 0.00025788773f;
		       ntcC = 0.000002536481f;
		       ntcD = 0.000000053216393f;
		       rc0 = 1f;
		       rc1 = 0.0f;
		       rc2 = 0.0f;
		       rc3 = 0.0f;
    }

    /// <summary>
    /// Evaluates A + B·x + C·x² + D·x³ by Horner's rule, x being the log of the resistance ratio;
    /// celsiusToCounts searches this for the x that gives 1/(T+273.15).
    /// </summary>
    double celsiusToCountsHelperNTC(double x) {
      double result  = ntcD;
      result = result * x + ntcC;
      result = result * x + ntcB;
      result = result * x + ntcA;
      return result;
    }

    /// <summary>
    /// Turns counts into a resistance ratio, removes the parallel resistor, then applies 1/(A +
    /// B·ln R + C·ln²R + D·ln³R) − 273.15. Example with the disk defaults (unitCount 32768, both
    /// resistors 0.2): 16384 counts give 0.1, then 0.2·0.1/(0.2−0.1) = 0.2, ln 0.2 ≈ −1.609, the
    /// polynomial ≈ 0.002945, and 1/0.002945 − 273.15 ≈ 66.4 °C.
    /// </summary>
    float countsToCelsiusNTC(float counts) {
      // Nelle calibrazioni il comparatore e commutato per usare sempre ntc
      // Che e' quindi il comportamento qui fornito

      // conversione dai conteggi al valore di t
      double t = counts / unitCount*comparisonResistor;
      // The measured value is the sensor in parallel with parallelResistor; p·t/(p−t) solves 1/t =
      // 1/R + 1/p for R.
      if (parallelResistor != 0) {
        t = parallelResistor*t/(parallelResistor-t);
      }
      // conversione dalla resistenza alla temperatura
      t = Math.Log(t);
      double result = ntcD;
      result = result * t + ntcC;
      result = result * t + ntcB;
      result = result * t + ntcA;
      result = 1/result-273.15;
      // The Pasteur types cap the result at 100 °C.
      if((type == PeltaViaType.PASTEURDISK || type == PeltaViaType.PASTEURCYL || type == PeltaViaType.PASTEURCYLRADIO || type == PeltaViaType.P_MICRO || type == PeltaViaType.P_MICRO_L || type == PeltaViaType.P_MICRO_XL)
      	 && result > 100.0)
      	 result = 100.0; // per test del 8/10/2015
      return (float)result;
    }

    /// <summary>
    /// Platinum curve as a resistance ratio: 1 + A·c + B·c² for c ≥ 0, with C·(c−100)·c³ added
    /// below zero. Example with the PT defaults: 100 °C gives 1 + 0.39083 − 0.005775 ≈ 1.3851.
    /// </summary>
    double celsiusToCountsHelperRTD(double celsius)
    {
        double result;
	if (celsius >= 0)
     		result = 0.0d;
        else
	        result = ntcC*celsius*(celsius-100);
        result += ntcB;
        result *= celsius;
        result += ntcA;
        result *= celsius;
        result += 1.0;
		return result;
 
    }
    /// <summary>
    /// Inverts the platinum curve by bisection, since it has no closed form below zero. Example:
    /// with comparisonResistor 4.7 and unitCount 32768, about 9657 counts give a ratio of ≈1.385,
    /// the bracket stays [0, 140], and halving it ends near 100 °C.
    /// </summary>
    float countsToCelsiusRTD(float counts)
    {
    	double cnt = (counts / unitCount) * comparisonResistor;
		double celsius;
		double clowest = 0.0d;
		// Widens the lower bound in 100 °C steps until the curve is at or below the target; once
		// the bound has passed −273.15 without reaching it, −273.15 is returned.
		while(celsiusToCountsHelperRTD(clowest) > cnt) 
		{
			if(clowest < (-273.15))
				return -273.15f;
			clowest -= 100.0d;
		}
		double chighest = 140.0d;
		// The upper bound grows from 140 in 100 °C steps and gives up once past 1000, returning
		// 1000.
		while(celsiusToCountsHelperRTD(chighest) < cnt)
		{
			if(chighest > 1000)
				return 1000.0f;
			chighest += 100.0;
		}
		
		// Halves the bracket until it is no wider than 0.001 °C; the midpoint is returned.
		while((chighest - clowest) > 0.001)
		{
			celsius = (chighest + clowest) / 2.0d;
			if(celsiusToCountsHelperRTD(celsius) > cnt)
				chighest = celsius;
			else
				clowest = celsius;
		}

		return (float)((chighest + clowest) / 2.0d);
	}
	
    /// <summary>
    /// Float counts are used as given; the ushort overload below decodes floating readings first.
    /// </summary>
    public override float countsToCelsius(float counts)
    {
    	if(isPT())
    		return countsToCelsiusRTD(counts);
    	else
    		return countsToCelsiusNTC(counts);
    }
    
    /// <summary>
    /// On float units the 16-bit word is decoded by TinyPositiveFloat before conversion, and
    /// unitCount is 1 for them, so the decoded value is the ratio itself.
    /// </summary>
    public override float countsToCelsius(ushort counts)
    {
      float value = counts;
      if(isFloat())
	  value = (float)new TinyPositiveFloat(counts);
      if(isPT())
      	return countsToCelsiusRTD(value);
      else
      		return countsToCelsiusNTC(value);
    }

    /// <summary>
    /// Forward curve, picked by isPT, used by the NTC search in celsiusToCounts.
    /// </summary>
    double celsiusToCountsHelper(double x) {
    	if(isPT())
    		return celsiusToCountsHelperRTD(x);
    	else
    		return celsiusToCountsHelperNTC(x);
    }

    public override double celsiusToCounts(double celsius)
    {
      // A platinum sensor gives R/R0 straight from the temperature, with no parallel resistor.
      if (isPT())
        return celsiusToCountsHelperRTD(celsius)/comparisonResistor*unitCount;
      // The NTC curve gives 1/T from ln R, so the search looks for the ln R whose polynomial
      // equals x.
      double x = 1/(celsius+273.15);
      // trova due limiti
      double xlowest = -10;
      // Moves the lower and upper bounds out in steps of 10 until x lies between the polynomial
      // values at them; the bisection that follows relies on the polynomial rising with ln R.
      while (celsiusToCountsHelper(xlowest) > x) {
        xlowest -= 10;
      }
      double xhighest = 10;
      while (celsiusToCountsHelper(xhighest) < x) {
        xhighest += 10;
      }
      double xtemp;
      // interpola per esattezza 0.000001
      int maxcount = 0;
      // Bisection stops once the bracket is narrower than 0.000001 or after 1000 rounds.
      while (maxcount<1000) {
        xtemp = (xlowest+xhighest)/2;
        if (celsiusToCountsHelper(xtemp) < x)
          xlowest = xtemp;
        else
          xhighest = xtemp;
        if((xhighest-xlowest) < 0.000001)
          break;
        maxcount++;
      }
      xtemp = (xlowest+xhighest)/2;
      // Converte logaritmo in uscita dall'interpolazione in fattore con cui moltiplicare res CTE 
      // y = ln(x); e^y = x; da cui x = e^(ln(x))
      xtemp = Math.Exp(xtemp);
      // Somma il valore di resistenza del rele
      xtemp = 1/(1/xtemp+1/parallelResistor);
      return xtemp/comparisonResistor*unitCount;
    }

    /// <summary>
    /// Length of one logged interval as a multiple of the period, a cubic in temperature from
    /// rc0..rc3; quartz-timed units use 1. With the default rc0 of 1.024 each interval counts as
    /// 1.024 periods.
    /// </summary>
    public override double tickLength(double t) {
      if (IsQuarzed)
        return 1;
      double result = rc3;
      result = result * t + rc2;
      result = result * t + rc1;
      result = result * t + rc0;
      return result;
    }

    // ********************** communication

    public override void setCommunication(communication communication) {
      this.communication = communication;
    }
    /// <summary>
    /// Stored as a static member of the packet type, not on this object, so it is shared rather
    /// than per device.
    /// </summary>
    byte communicationAddress {
      get { return SolnoRel.packet.defaultDest; }
      set { SolnoRel.packet.defaultDest = value; }
    }

    // Lettura della E2ROM con traferimento continuo fino alla lettura di tutta la E2
    bool          readE2ROM() {
      // Reads E2ROM in 256-byte blocks, sequence 0 upward, until e2romSize bytes are in; the last
      // block is cut at the end of the image. A block that times out is asked for again under the
      // same sequence, six tries in all before the timeout is rethrown, while other errors leave
      // at once. The coefficients are loaded only after the whole image arrives.
      bool result = false;
      packetNET_READ_E2ROM t = new packetNET_READ_E2ROM();
      packetNET_READ_E2ROM r = new packetNET_READ_E2ROM();

      // e2romSize must already come from CONNECT; any previous image is replaced.
      E2ROM = new byte[e2romSize];
      ushort sequence = 0;
      uint E2pointer = 0;
      int retry = 0;

      if (progress != null)
      	progress.showProgressStart((int)e2romSize);
      try {
        while (E2pointer < e2romSize) {

          t.sequence = sequence;
          try {
            communication.exchangePacket(t, r, 1000);
            for (int j = 0; j < 256; j++)
            {
		      if (E2pointer >= e2romSize) 
	      	      		break;
              E2ROM[E2pointer++] = r.content[j];
	    }
          if (progress != null)
	     progress.showProgress((int)E2pointer);
            sequence++;
            retry = 0;
          }
          catch (errorTIMEOUT e) {
            // Each block gets six tries.
            if (++retry > 5) throw e;
          }
        }

        coeffsFromE2ROM();
        result = true;
      }
      finally {
      	// The progress display is closed whether the read ends normally or throws.
      	if (progress != null)
      		progress.showProgressStop();
      }
      return result;
    }
    /// <summary>
    /// Second half of the write, from byte 0x200, in 64-byte packets. The sequence starts at
    /// 0x200/64 = 8 so that it matches the block address. Space past e2romSize is filled with 0xFF.
    /// A timeout resends the same block, six tries in all before it is rethrown.
    /// </summary>
    public override void writeE2Rom2()
    {
      packetNET_WRITE_E2ROM t = new packetNET_WRITE_E2ROM();
      packetNET_WRITE_E2ROM r = new packetNET_WRITE_E2ROM();
      ushort sequence = 0x200/64;
      uint E2pointer = 0x200;
      int retry = 0;

      while (E2pointer < e2romSize) {

          t.sequence = sequence;
          for (int j = 0; j < 64; j++)
	     if (E2pointer >= e2romSize) 
	     	t.content[j] = 0xff;
	     else
	           t.content[j] = E2ROM[E2pointer++];
          try {
            communication.exchangePacket(t, r, 2000);
            sequence++;
            retry = 0;
          }
          catch (errorTIMEOUT e) {
            // The block is filled again from its start, under the same sequence.
            E2pointer = (uint)sequence*64;
            if (++retry > 5) throw e;
          }
      }
    }
    /// <summary>
    /// Writes the image back: the coefficients are first packed into E2ROM, then the first half
    /// goes out in 64-byte blocks and writeE2Rom2 sends the rest from 0x200. Example: for a
    /// 1024-byte image the first loop sends sequences 0 to 7, bytes 0 to 511.
    /// </summary>
    bool writeE2ROM() {
      bool result = false;
      packetNET_WRITE_E2ROM t = new packetNET_WRITE_E2ROM();
      packetNET_WRITE_E2ROM r = new packetNET_WRITE_E2ROM();

      ushort sequence = 0;
      uint E2pointer = 0;
      int retry = 0;


      coeffsToE2ROM();
      if (progress != null)
      	progress.showProgressStart((int)e2romSize);
      try {
        while (E2pointer < e2romSize/2) {
          // compone un blocco da 64 char riempito da FF
          t.sequence = sequence;
          for (int j = 0; j < 64; j++) {
            t.content[j] = (E2pointer >= e2romSize) ? (byte)0xff: E2ROM[E2pointer++];
          }
          // Esegue il commando
          try {
            communication.exchangePacket(t, r, 2000);
            if (progress != null)
	     		progress.showProgress((int)E2pointer);
            sequence++;
            retry = 0;
          }
          catch (errorTIMEOUT e) {
            // A timeout rebuilds the same block from its start, because E2pointer had already
            // advanced through it; six tries in all before the timeout is rethrown.
            E2pointer = (uint)sequence*64;
            if (++retry > 5) throw e;
          }
        }
        writeE2Rom2();
        result = true;
      }
      finally {
      	if (progress != null)
      		progress.showProgressStop();
      }
      return result;
    }
    public override bool GetBatteryLevel()
    {
    	// Starts as NaN so a failed exchange leaves no old value behind. The return value reports
    	// only whether the model measures battery: a communication error is printed and the method
    	// still returns true.
    	BatteryLevel = Double.NaN;
      // The BATTERY_MEASURE bit of model marks units that report battery. The level is 1248.06
      // divided by the raw reading. For example, a raw reading of 416 gives 3.0. A zero reading
      // gives NaN.
      if ((model & BATTERY_MEASURE) == 0)
        return false;
      packet t = new packet();
      packet r = new packet();
      t.type = packetDirectory.NET_GET_BATTERY_LEVEL;
      t.size = 0;
      try {
	      communication.exchangePacketB(t, r, 10000);
	      BatteryLevel = r.contentReadUInt16(0);
	      if(BatteryLevel != 0)
	      	{
   	      BatteryLevel = 1248.06/BatteryLevel;
   	      }
   	      else
   			BatteryLevel = Double.NaN;
      }
      catch(SolnoRel.error)
      {
      	Console.WriteLine("CAN NOT GET BATTERY LEVEL");
      }
      return true;
    }
    public override VelvirexRead getReadObject() {
      return new VelvirexRead(1);
    }
    /// <summary>
    /// Sends CONNECT with a 100 ms timeout and rethrows any link error, so it returns false only
    /// when no communication is set.
    /// </summary>
    bool Reconnect() {
      if (communication == null) {
        return false;
      }
      packetNET_CONNECT t = new packetNET_CONNECT();
      packetNET_CONNECT r = new packetNET_CONNECT();
      t.command = packetNET_CONNECT.NET_CONNECT_CONNECT;
      try {
        communication.exchangePacket(t, r, 100);
        return true;
      }
      catch (error e) {
        throw e;
      }
    }
   /// <summary>
   /// A spot read with no target, used as a liveness check: it returns false with no communication
   /// and throws on a failed exchange.
   /// </summary>
   public override bool Check() {
      return getCurrentRead(null);
   }

    /// <summary>
    /// connect(false) sends only the DISCONNECT exchange, which also refreshes model, version and
    /// unitCount.
    /// </summary>
    public override void Disconnect() {
      connect( false );
    }

    /// <summary>
    /// Same steps as connect(true), with a single DISCONNECT attempt whose error is ignored, no
    /// progress display for the connect steps, and a refused CONNECT reported as −1 instead of an
    /// exception. Returns r.source, or −1 with no communication.
    /// </summary>
    public override int fastconnect() {
      int result = -1;
      if (communication == null)
        return result;
      packetNET_CONNECT t, r;
      t = new packetNET_CONNECT();
      r = new packetNET_CONNECT();
      t.command = packetNET_CONNECT.NET_CONNECT_DISCONNECT;
      try {
        communication.exchangePacket(t, r, 1000);
      }
      catch (error) {  }
      // The DISCONNECT reply supplies model and version, and unitCount is chosen right after they
      // are known.
      model = r.model;

      version = r.version;
      if( isFloat() ) 
	      unitCount = 1.0f;
      else
	      unitCount = 32768.0f;

      t.command = packetNET_CONNECT.NET_CONNECT_CONNECT;
      t.model = model;
      t.version = version;
      communication.exchangePacket(t, r, 500);
      if (r.command != packetNET_CONNECT.NET_CONNECT_CONNECT)
        return result;
      epoch = r.epoch;
      time = r.time;
      flashSize = r.flashSize;
      e2romSize = r.e2romSize;
      totalAcq = r.totalAcq;
      serial = r.serial;
      // type comes from the serial and drives the calibration, mission packet and manual-start
      // choices that follow.
      type = TypeFromSerial(serial);
      can_start_manually = false;
      // The micro and float types can start manually; every other type needs firmware 0x0105 or
      // later.
      switch(type)
      {
    		case PeltaViaType.S_MICRO:
    		case PeltaViaType.S_MICRO_L: 
    		case PeltaViaType.P_MICRO:
    		case PeltaViaType.P_MICRO_L:
    		case PeltaViaType.S_MICRO_XL:
    		case PeltaViaType.P_MICRO_XL:
    		case PeltaViaType.PT10000MICRO:
    		case PeltaViaType.STERILDISKJUMBOFLOAT:
    			can_start_manually = true;
    			break;
    		default:
    			if(version >= 0x0105) can_start_manually = true;
    			break;
      }
      description = r.description;
      result = r.source;
      // Order matters: readE2ROM needs e2romSize, and getMission needs type, version and the E2ROM
      // recovery fields. Battery errors are swallowed so they cannot fail the connect.
      readE2ROM();
      currentMission = getMission();
      try {
      	GetBatteryLevel();
      }
      catch(Exception)
      {}
      return result;
    }

    // Se on e' vero esegue connect, se falso disconnect
    int connect(bool on) {
      // Sends DISCONNECT until one succeeds, with the progress bar showing 16 steps. With on set
      // it then opens the session as fastconnect does, but a refused CONNECT throws "CONNECT
      // FAIL". Returns r.source after a connect, otherwise −1.
      int result = -1;
      if (communication == null)
        return result;
      packetNET_CONNECT t, r;
      t = new packetNET_CONNECT();
      r = new packetNET_CONNECT();
      if (progress != null) {
        progress.showProgressStart(16);
      }
      // i runs from 0 and the error is rethrown once i reaches 16, so 17 attempts in all.
      for (int i = 0; ; i++) {
        t.command = packetNET_CONNECT.NET_CONNECT_DISCONNECT;
        try {
          communication.exchangePacket(t, r, 1000);
          break;
        }
        catch (error e) {
          if (i >= 16)
            throw e;
        }
        if (progress != null)
          progress.showProgress(i);
      }
      if (progress != null)
        progress.showProgress(16);
      model = r.model;
      version = r.version;
      if( isFloat() ) 
	      unitCount = 1.0f;
      else
	      unitCount = 32768.0f;

      if (on) {
        t.command = packetNET_CONNECT.NET_CONNECT_CONNECT;
        t.model = model;
        t.version = version;        communication.exchangePacket(t, r, 500);
        if (r.command != packetNET_CONNECT.NET_CONNECT_CONNECT)
          throw new error("CONNECT FAIL");
        epoch = r.epoch;
        time = r.time;
        flashSize = r.flashSize;
        e2romSize = r.e2romSize;
        totalAcq = r.totalAcq;
        serial = r.serial;

        // Each reading takes two bytes, so more than flashSize/2 readings cannot fit. Example:
        // flashSize 65536 caps totalAcq at 32768.
        if (totalAcq > flashSize/2) totalAcq = flashSize/2;
        type = TypeFromSerial(serial);
        can_start_manually = false;
        switch(type)
        {
    		case PeltaViaType.S_MICRO:
    		case PeltaViaType.S_MICRO_L: 
    		case PeltaViaType.P_MICRO:
    		case PeltaViaType.P_MICRO_L:
    		case PeltaViaType.S_MICRO_XL:
    		case PeltaViaType.P_MICRO_XL:
    		case PeltaViaType.PT10000MICRO:
    		case PeltaViaType.STERILDISKJUMBOFLOAT:
    			can_start_manually = true;
    			break;
    		default:
    			if(version >= 0x0105) can_start_manually = true;
    			break;
	}	
        description = r.description;

        result = r.source;
        // Battery is queried here only when the model flag is set, and any error from it is
        // ignored.
        readE2ROM();
        currentMission = getMission();
      if( (model&BATTERY_MEASURE) != 0)
      {
      try {
      	GetBatteryLevel();
      }
      catch(Exception)
      {}
      }
	}
      if (progress != null)
      	progress.showProgressStop();
      return result;
    }
    /// <summary>
    /// For a unit with no mission flags, recounts the readings in FLASH up to the first empty word
    /// 0xffff and sets the period to 5; with any flag set it returns false and changes nothing.
    /// FLASH must be filled first.
    /// </summary>
    bool FixFromReset() {
      if (currentMission.flags != 0)
        return false;
      uint i;
      for (i = 0; i < FLASH.Length/2; i++)
        if (getLoggedReading((ushort)i).value[0] == 0xffff)
          break;
      totalAcq = i;
      currentMission.period = 5;
      return true;
    }

    /// <summary>
    /// Reads FLASH in 2040-byte packets at 100000 baud on a deviceRS232HD port. The whole image is
    /// first set to 0xFF so any part not read looks like empty readings. Example: 3000 readings are
    /// 6000 bytes, and (6000 + 2039)/2040 = 3 packets.
    /// </summary>
    bool fastDownload(bool all) {
      uint totalByte = all ? flashSize : totalAcq*2;
      if (totalByte > flashSize)
        totalByte = flashSize;
      uint FLASHpointer = 0;
      FLASH = new byte[flashSize];
      for(int i=0;i<flashSize;i++)
       	FLASH[i] = 0xff;
      // With nothing to read, FLASH stays all 0xFF and the call succeeds without touching the
      // port.
      if (totalByte == 0) return true;
      packetNET_READ_FLASH_BIG t = new packetNET_READ_FLASH_BIG();
      packetNET_READ_FLASH_BIG r = new packetNET_READ_FLASH_BIG();
      int numpack = (int)((totalByte+2039)/2040);
      int sequence = 0;

      if (progress != null)
	      progress.showProgressStart(numpack);
      device port = communication.getReaderPort();
      // The fast path needs the high-speed serial device; any other port throws errorNOPORT before
      // the speed is changed.
      if(! (port is SolnoRel.deviceRS232HD) )
      	throw new errorNOPORT();
      ((SolnoRel.deviceRS232HD)port).reopen(100000);
      ((SolnoRel.deviceRS232HD)port).signal(false);
      try {
      
      while (FLASHpointer < totalByte) {
        t.sequence = (ushort)sequence;
        // Each packet gets six tries on timeout; other errors leave at once, and the finally block
        // still puts the port back to 9600.
        for (int i = 0; ; i++) 
        {
	        try
	        {
	            communication.exchangePacket(t, r, 1500);
	            break;
	        }
	        catch(errorTIMEOUT e)
	        {
	        	if(i>= 5) throw e;
	        }
      	}
        for (int j = 0; j < 2040; j++) {
          FLASH[FLASHpointer++] = r.contentReadByte(j);
	  if(FLASHpointer >= totalByte)
	  	break;
        }
        sequence++;
        if (progress != null)  {
          // An abort drops FLASH and returns false; the finally block still restores the port
          // speed.
          if (progress.abortRequested()) {
            progress.showProgressStop();
            FLASH = null;
            return false;
          }
          progress.showProgress(sequence);
        }
      }
      }
      finally{ 
      	((SolnoRel.deviceRS232HD)port).reopen(9600);
        ((SolnoRel.deviceRS232HD)port).signal(false);
      }
      if (progress != null)
        progress.showProgressStop();
      return true;
    }

    /// <summary>
    /// Same as fastDownload at the normal speed, in 255-byte packets and with no port switch.
    /// Example: 6000 bytes need (6000 + 254)/255 = 24 packets. After the read it recounts readings
    /// through FixFromReset and clears PostMissionNotes.
    /// </summary>
    bool slowDownload(bool all) {
      uint totalByte = all ? flashSize : totalAcq*2;
      if (totalByte > flashSize)
        totalByte = flashSize;

      uint FLASHpointer = 0;
      FLASH = new byte[flashSize];
      for(int i=0;i<flashSize;i++)
       	FLASH[i] = 0xff;

      if (totalByte == 0) return true;
      packetNET_READ_FLASH t = new packetNET_READ_FLASH();
      packetNET_READ_FLASH r = new packetNET_READ_FLASH();

      int numpack = (int)((totalByte+254)/255);

      int sequence = 0;
      if (progress != null)
        progress.showProgressStart(numpack);

      while (FLASHpointer < totalByte) {
        t.sequence = (ushort)sequence;
        for (int i = 0; ; i++) 
        {
	        try
	        {
	            communication.exchangePacket(t, r, 1000);
	            break;
	        }
	        catch(errorTIMEOUT e)
	        {
	        	if(i>= 5) throw e;
	        }
      	}
        for (int j = 0; j < 255; j++) {
          FLASH[FLASHpointer++] = r.contentReadByte(j);
	        if(FLASHpointer >= totalByte)
	        	break;
        }
        sequence++;
        if (progress != null) {
          if (progress.abortRequested()) {
            progress.showProgressStop();
            FLASH = null;
            return false;
          }
          progress.showProgress(sequence);
        }
      }
      if (progress != null)
        progress.showProgressStop();
      FixFromReset();
      PostMissionNotes = "";
      return true;
    }
    /// <summary>
    /// Allows the fast path only on a deviceRS232HD port with the HI_SPEED model bit. A serial with
    /// 8 or 9 in the hundred-millions digit also needs firmware 0x0201 or later. Example: serial
    /// 812345678 gives (812345678/100000000)%10 = 8.
    /// </summary>
    bool HiSpeed()
    {
    	if(!(communication.getReaderPort() is deviceRS232HD))
    		return false;
    	if((model & HI_SPEED) == 0) return false;
    	uint rev = (serial/100000000)%10;
	if((rev == 8 || rev == 9) && version < 0x0201) return false;
      	return true;
    }
    /// <summary>
    /// Picks fastDownload or slowDownload by HiSpeed; all reads the whole flash instead of only
    /// totalAcq readings.
    /// </summary>
    public override bool download(bool all) {
    	if( HiSpeed() )
	      return fastDownload(all);
	   return slowDownload(all);
    }
    /// <summary>
    /// Returns false only with no communication; exchange errors are rethrown. A successful read
    /// fills the first element of read's error and value from the reply.
    /// </summary>
    public override bool getCurrentRead(VelvirexRead read) {
      if (communication == null) {
        return false;
      }
      packetNET_SPOT_READ t = new packetNET_SPOT_READ();
      packetNET_SPOT_READ r = new packetNET_SPOT_READ();
      if (read != null) {
        // Preset to error INVALID and value 0 so the caller sees a failed read if the exchange
        // throws.
        read.error[0] = TSC_error.INVALID;
        read.value[0] = 0;
      }
      try {
        communication.exchangePacket (t, r, 2000);
      }
      catch (Exception e) {
        throw e;
      }
      if (read != null) {
        read.error[0] = r.error1;
        read.value[0] = r.value1;
      }
      return true;
    }

    public override VelvirexMission getMissionObject() {
        return new SterilDiskMission();
    }

    /// <summary>
    /// JUMBO types send the whole mission in one exchange. Other types first send an empty packet
    /// to learn the packet size the unit uses, then send the mission with that size. Each exchange
    /// gets five tries, any exception counting as a failure, and errorTIMEOUT follows the fifth.
    /// The unit's echo, not the request, is stored in currentMission.
    /// </summary>
    public override void startMission(VelvirexMission mission) {
      // Sets ACQ_FLAG_RADIO on the caller's mission object before sending.
      mission.flags |= VelvirexMission.ACQ_FLAG_RADIO;
      switch (type) {
      case PeltaViaType.PASTEURCYLJUMBO:
      case PeltaViaType.STERILCYLJUMBO:
      case PeltaViaType.STERILDISKJUMBO:
      case PeltaViaType.PASTEURDISKJUMBO:
      case PeltaViaType.STERILDISKJUMBOFLOAT:
	{
	        packetNET_JUMBO_START_MISSION t = new packetNET_JUMBO_START_MISSION();
	        packetNET_JUMBO_START_MISSION r = new packetNET_JUMBO_START_MISSION();
		// Inizializza i campi specifici per JUMBO
	        t.start = mission.start;
	        t.period = mission.period;
	        t.flags = mission.flags;
	        t.epoch = mission.epoch;
	        t.time = mission.time;
	        t.next = mission.next;
	        t.averages1 = mission.averages1;
	        // JUMBO devices take stop as an absolute value: the mission's stop counts from start.
	        t.stop = mission.start + mission.stop;
	        // The casts need mission to be a SterilDiskMission, which getMissionObject returns.
	        t.checkPeriod = ((SterilDiskMission)mission).checkPeriod;
	        t.checkTrigger = ((SterilDiskMission)mission).checkTrigger;
	        int i;
	        for(i=0; i < 5; i++)
	        {
	        	try
	        	{
	            		communication.exchangePacket(t, r, 1500);
	            		break;
		}
	        	catch(Exception)
	        	{ 
	        	}
	        }
	        if(i == 5) throw new errorTIMEOUT();
	        currentMission.start      = r.start;
	        currentMission.period     = r.period;
	        currentMission.flags      = r.flags;
	        currentMission.epoch      = r.epoch;
	        currentMission.time       = r.time;
	        currentMission.next       = r.next;
	        currentMission.averages1  = r.averages1;
	        // Converted back to a duration. Example: start 100 and stop 3600 go out as 3700, and a
	        // reply of 100 and 3700 is stored as 3600.
	        currentMission.stop       = r.stop-r.start;
	}
	break;
      case PeltaViaType.STERILDISK:
      case PeltaViaType.STERILCYLRADIO:
      default:
      	{
	        packetNET_STERILDISK_START_MISSION t = new packetNET_STERILDISK_START_MISSION();
	        packetNET_STERILDISK_START_MISSION r = new packetNET_STERILDISK_START_MISSION();
	        t.size = 0;
	        int i;
	        for(i=0; i < 5; i++)
	        {
	        	try
	        	{
	            		communication.exchangePacket(t, r, 1500);
	            		break;
		}
	        	catch(Exception)
	        	{ 
	        	}
	        }
	        if(i == 5) throw new errorTIMEOUT();
	        // The size from the unit's reply is kept so the mission packet matches the unit's
	        // layout.
	        t.size = r.size;
	        // Inizializza i campi specifici per STERIL
	        t.start = mission.start;
	        t.period = mission.period;
	        t.flags = mission.flags;
	        t.epoch = mission.epoch;
	        t.time = mission.time;
	        t.next = mission.next;
	        t.stop = mission.stop;
	        t.averages1 = mission.averages1;
	        t.checkPeriod = ((SterilDiskMission)mission).checkPeriod;
	        t.checkTrigger = ((SterilDiskMission)mission).checkTrigger;
	        for(i=0; i < 5; i++)
	        {
	        	try
	        	{
	            		communication.exchangePacket(t, r, 1500);
	            		break;
		}
	        	catch(Exception)
	        	{ 
	        	}
	        }
	        if(i == 5) throw new errorTIMEOUT();
	        currentMission.start      = r.start;
	        currentMission.period     = r.period;
	        currentMission.flags      = r.flags;
	        currentMission.epoch      = r.epoch;
	        currentMission.time       = r.time;
	        currentMission.next       = r.next;
	        currentMission.stop       = r.stop;
	        currentMission.averages1  = r.averages1;
	        ((SterilDiskMission)currentMission).checkPeriod = r.checkPeriod;
	        ((SterilDiskMission)currentMission).checkTrigger = r.checkTrigger;
	}
break;
      }
    }

    /// <summary>
    /// Queries the mission by sending an empty packet of the start-mission type and copies the
    /// reply into currentMission. JUMBO types report every capability; other types derive them from
    /// the reply size.
    /// </summary>
    public override VelvirexMission getMission() {
      switch (type) {
      case PeltaViaType.PASTEURCYLJUMBO:
      case PeltaViaType.STERILCYLJUMBO:
      case PeltaViaType.STERILDISKJUMBO:
      case PeltaViaType.PASTEURDISKJUMBO:
      case PeltaViaType.STERILDISKJUMBOFLOAT:
      	{
	        packetNET_JUMBO_START_MISSION t = new packetNET_JUMBO_START_MISSION();
	        packetNET_JUMBO_START_MISSION r = new packetNET_JUMBO_START_MISSION();
	        t.size = 0;
	        int i;
	        for(i=0; i < 5; i++)
	        {
	        	try
	        	{
	            		communication.exchangePacket(t, r, 1500);
	            		break;
		}
	        	catch(Exception)
	        	{ 
	        	}
	        }
	        if(i == 5) throw new errorTIMEOUT();

	        currentMission.start      = r.start;
	        currentMission.period     = r.period;
	        currentMission.flags      = r.flags;
	        currentMission.epoch      = r.epoch;
	        currentMission.time       = r.time;
	        currentMission.next       = r.next;
	        currentMission.averages1  = r.averages1;
	        // JUMBO units store an absolute stop, so the start is subtracted to give a duration.
	        currentMission.stop       = r.stop-currentMission.start;
	        ((SterilDiskMission)currentMission).checkPeriod = r.checkPeriod;
	        ((SterilDiskMission)currentMission).checkTrigger = r.checkTrigger;
	        ((SterilDiskMission)currentMission).can_averages = true;
	        ((SterilDiskMission)currentMission).can_stop = true;
	        ((SterilDiskMission)currentMission).can_trigger = true;
	}
	break;
      case PeltaViaType.STERILDISK:
      case PeltaViaType.STERILCYLRADIO:
      default:
      	{
	        packetNET_STERILDISK_START_MISSION t = new packetNET_STERILDISK_START_MISSION();
	        packetNET_STERILDISK_START_MISSION r = new packetNET_STERILDISK_START_MISSION();
	        t.size = 0;
	        int i;
	        for(i=0; i < 5; i++)
	        {
	        	try
	        	{
	            		communication.exchangePacket(t, r, 1500);
	            		break;
		}
	        	catch(Exception)
	        	{ 
	        	}
	        }
	        if(i == 5) throw new errorTIMEOUT();

	        currentMission.start      = r.start;
	        currentMission.period     = r.period;
	        currentMission.flags      = r.flags;
	        currentMission.epoch      = r.epoch;
	        currentMission.time       = r.time;
	        currentMission.next       = r.next;
	        currentMission.stop       = r.stop;
	        currentMission.averages1  = r.averages1;
	        ((SterilDiskMission)currentMission).checkPeriod = r.checkPeriod;
	        ((SterilDiskMission)currentMission).checkTrigger = r.checkTrigger;
	        ((SterilDiskMission)currentMission).can_averages = false;
	        ((SterilDiskMission)currentMission).can_stop = false;
	        ((SterilDiskMission)currentMission).can_trigger = false;
	        // The reply length tells which fields the unit supports: 26 bytes adds averages, 28
	        // adds stop, and 32 adds trigger as well. Any other size leaves all three off.
	        if(r.size == 26) ((SterilDiskMission)currentMission).can_averages = true;
	        if(r.size == 28) 
	        {
	        	((SterilDiskMission)currentMission).can_averages = true;
	            	((SterilDiskMission)currentMission).can_stop = true;
	        }
	        if(r.size == 32)
	        {
	        	((SterilDiskMission)currentMission).can_averages = true;
	            	((SterilDiskMission)currentMission).can_stop = true;
	            	((SterilDiskMission)currentMission).can_trigger = true;
	        }
	        
	        // An idle or just-armed unit that holds recovery data is shown as a recovered mission.
	        // The start time is the E2 seconds from 2000-01-01, the period is the stored rate, and
	        // the flags are ACQ_FLAG_STOPPED.
	        if( (currentMission.flags == 0 || currentMission.flags == VelvirexMission.ACQ_FLAG_RADIO) && can_recover && recover_available )
		{
		        // Example: a stored recovery start of 86400 gives an epoch of 2000-01-02 00:00.
		        currentMission.epoch = new DateTime(2000,1,1).AddSeconds(E2RecoverStart);
	        	currentMission.start      = 0;
		        currentMission.period = E2RecoverRate;
		        currentMission.flags      = VelvirexMission.ACQ_FLAG_STOPPED;
		}
	}
	break;
      }
      return currentMission;
    }

    /// <summary>
    /// Returns the flags the unit reports after the stop; a timeout is rethrown.
    /// </summary>
    public override ushort stopMission() {
      packetNET_STOP_MISSION t = new packetNET_STOP_MISSION();
      packetNET_STOP_MISSION r = new packetNET_STOP_MISSION();
      try {
        communication.exchangePacket(t, r, 1000);
      }
      catch (errorTIMEOUT e) { throw e; }
      return r.flags;
    }
    /// <summary>
    /// A word whose high byte is 0xFF, short of 0xffff, is replaced by the nearest earlier reading
    /// without that mark; if none exists, the marked word is kept. An empty 0xffff is returned as
    /// is. For periods up to 3 on non-float units the value is then averaged with up to four
    /// earlier raw readings.
    /// </summary>
    public override VelvirexRead getLoggedReading(ushort n) {
      ushort lowsignal = getLoggedReadingR(n);
      VelvirexRead result = new VelvirexRead(1);
      result.value[0] = lowsignal;
      if(lowsignal == 0xffff)
	      return result;
      if((lowsignal&0xff00) == 0xff00) 
      {
      while(n > 0)
      	{
		n--;
		lowsignal = getLoggedReadingR(n);
		if((lowsignal & 0xff00) != 0xff00)
		{
	      		result.value[0] = lowsignal;
	      		break;
		}
      	}
      }
      if(currentMission.period >3)
      	return result;
      if(isFloat())
      	return result;

      uint sum = lowsignal;
      ushort k;
      uint count = 1;
      // n is widened to int before subtracting, so n−4 cannot wrap. Example: n = 10 sums readings
      // 6 to 9 with the current one and divides by 5; n = 2 sums readings 0 and 1 and divides by
      // 3. Five words fit in the uint sum.
      for(k=(ushort)Math.Max(0,n-4);k<n;k++)
      {
      	sum += getLoggedReadingR(k);
      	count++;
      }
      result.value[0] = (ushort)(sum /count);
      return result;
    }
    /// <summary>
    /// Reads reading N as a little-endian word at bytes 2N and 2N+1. Example: N = 3 reads bytes 6
    /// and 7, so 0x34 and 0x12 give 0x1234. A reading past the end of FLASH reads as empty
    /// (0xffff). FLASH must be downloaded or loaded first.
    /// </summary>
    public ushort getLoggedReadingR(ushort N) {
      ushort result;
      uint index = N*2u;
      if ((index + 1) >= FLASH.Length) return 0xffff;
      result = FLASH[index+1];
      result <<= 8; result |= FLASH[index + 0];
      return result;
    }
    /// <summary>
    /// Fetches a single reading from the unit instead of FLASH, using the 255-byte packets of
    /// slowDownload. Example: N = 200 is byte 400, so packet 1 at offset 145. Returns 0 when N
    /// exceeds TotalAcq.
    /// </summary>
    private ushort getLoggedReadingFromUnit(ushort N) {
      uint index = N;
      if(index > TotalAcq) return 0;
      int numpack = (int)((index*2)/255);
      int offset = (int)((index*2)%255);
      packetNET_READ_FLASH t = new packetNET_READ_FLASH();
      packetNET_READ_FLASH r = new packetNET_READ_FLASH();
      t.sequence = (ushort)numpack;
      // Six tries on timeout, as in slowDownload.
      for (int i = 0; ; i++) 
      {
    	        try
        	{
            		communication.exchangePacket(t, r, 1000);
            		break;
		}
        	catch(errorTIMEOUT e)
        	{
        		if(i>= 5) throw e;
        	}
      }
      ushort result = r.content[offset+1];
      result <<= 8; 
      result += r.content[offset+0];
      return result;
    }
    //------------------------------------------------
    //
    // Salvataggio in file
    //
    //------------------------------------------------

    bool Save(string dir, bool OnlySerialName ){
      // The file name is the serial in hex. Without OnlySerialName, the mission epoch is added as
      // well, with a 24-hour clock hour (HH).
      string sn = Convert.ToString((int)serial, 16);
      // File layout in order: model, version, epoch ticks, time, flashSize, e2romSize and serial,
      // then mission start, period, flags, epoch ticks, time and next, each in its BitConverter
      // width. The E2ROM and FLASH images follow, then the notes as a 4-byte length and UTF-8
      // bytes. LoadHeader and Load read the same order.
      Stream os;
      if(OnlySerialName)
	      os = File.OpenWrite(dir+"\\"+ sn + ".DAT");
      else
	      os = File.OpenWrite(dir+"\\"+ sn + "-" + currentMission.epoch.ToString("yyyyMMddHHmmss") + ".DAT");
      try {
        byte [] B;

        B = BitConverter.GetBytes(model); 
        os.Write(B, 0, B.Length);
        B = BitConverter.GetBytes(version); 
        os.Write(B, 0, B.Length);
        B = BitConverter.GetBytes(epoch.Ticks); 
        os.Write(B, 0, B.Length);
        B = BitConverter.GetBytes(time); 
        os.Write(B, 0, B.Length);
        B = BitConverter.GetBytes(flashSize); 
        os.Write(B, 0, B.Length);
        B = BitConverter.GetBytes(e2romSize); 
        os.Write(B, 0, B.Length);
        B = BitConverter.GetBytes(serial); 
        os.Write(B, 0, B.Length);

        B = BitConverter.GetBytes(currentMission.start); 
        os.Write(B, 0, B.Length);
        B = BitConverter.GetBytes(currentMission.period); 
        os.Write(B, 0, B.Length);
        B = BitConverter.GetBytes(currentMission.flags); 
        os.Write(B, 0, B.Length);
        B = BitConverter.GetBytes(currentMission.epoch.Ticks); 
        os.Write(B, 0, B.Length);
        B = BitConverter.GetBytes(currentMission.time); 
        os.Write(B, 0, B.Length);
        B = BitConverter.GetBytes(currentMission.next); 
        os.Write(B, 0, B.Length);

        os.Write(E2ROM, 0, E2ROM.Length);
        // With no download yet, FLASH is written as flashSize zero bytes so the layout keeps its
        // length.
        if(FLASH == null) FLASH = new byte[flashSize];
        os.Write(FLASH, 0, FLASH.Length);
        if(PostMissionNotes == null) PostMissionNotes = "";
        byte [] enc = Encoding.UTF8.GetBytes(PostMissionNotes);
        B = BitConverter.GetBytes(enc.Length);
        os.Write(B, 0, B.Length);
        os.Write(enc, 0, enc.Length);
      }
      finally {
        // The stream is closed even if a write throws; the exception still reaches the caller.
        os.Close();
      }
      return true;
    }

    /// <summary>
    /// Reads the header that Save writes, in the same order and widths, using the current fields
    /// only to size each buffer. Any exception, including ticks out of DateTime range, returns
    /// false.
    /// </summary>
    bool LoadHeader(Stream ins) {
      // Both epochs are reset to the default DateTime, tick 0, so adding the stored ticks restores
      // the saved value exactly.
      epoch = new DateTime();
      currentMission.epoch = new DateTime();
      try {
        byte [] B;

        B = BitConverter.GetBytes(model);
        ins.Read(B, 0, B.Length);
        model = BitConverter.ToUInt16(B, 0);

        B = BitConverter.GetBytes(version);
        ins.Read(B, 0, B.Length);
        version = BitConverter.ToUInt16(B, 0);

        B = BitConverter.GetBytes(epoch.Ticks);
        ins.Read(B, 0, B.Length);
        epoch = epoch.AddTicks(BitConverter.ToInt64(B, 0));

        B = BitConverter.GetBytes(time);
        ins.Read(B, 0, B.Length);
        time = BitConverter.ToUInt32(B, 0);

        B = BitConverter.GetBytes(flashSize);
        ins.Read(B, 0, B.Length);
        flashSize = BitConverter.ToUInt32(B, 0);

        B = BitConverter.GetBytes(e2romSize);
        ins.Read(B, 0, B.Length);
        e2romSize = BitConverter.ToUInt32(B, 0);

        B = BitConverter.GetBytes(serial);
        ins.Read(B, 0, B.Length);
        serial = BitConverter.ToUInt32(B, 0);
        // type is derived again from the loaded serial, so the calibration and mission code match
        // the file.
        type = TypeFromSerial(serial);

        B = BitConverter.GetBytes(currentMission.start);
        ins.Read(B, 0, B.Length);
        currentMission.start = BitConverter.ToUInt32(B, 0);

        B = BitConverter.GetBytes(currentMission.period);
        ins.Read(B, 0, B.Length);
        currentMission.period = BitConverter.ToUInt32(B, 0);

        B = BitConverter.GetBytes(currentMission.flags);
        ins.Read(B, 0, B.Length);
        currentMission.flags = BitConverter.ToUInt16(B, 0);

        B = BitConverter.GetBytes(currentMission.epoch.Ticks);
        ins.Read(B, 0, B.Length);
        try
	{
        	long newTime = BitConverter.ToInt64(B, 0);
	        currentMission.epoch = currentMission.epoch.AddTicks(newTime);
      	}
      	catch(Exception)
      	{
      		return false;
      	}
      	
        B = BitConverter.GetBytes(currentMission.time);
        ins.Read(B, 0, B.Length);
        currentMission.time = BitConverter.ToUInt32(B, 0);

        B = BitConverter.GetBytes(currentMission.next);
        ins.Read(B, 0, B.Length);
        currentMission.next = BitConverter.ToUInt32(B, 0);
      }
      catch(Exception e)
      {
      	Console.WriteLine(e.Message);
      	return false;
        }
      return true;
    }
    bool Load(string fn)
    {
      Stream ins = File.OpenRead(fn);
      if (!LoadHeader(ins))
      {
        ins.Close();
        return false;
      }
      // Rejects a file too short for both images before allocating them.
      if ((long)e2romSize + (long)flashSize > ins.Length - ins.Position)
      {
        ins.Close();
        return false;
      }
      E2ROM = new byte[e2romSize];
      FLASH = new byte[flashSize];
      ins.Read(E2ROM, 0, E2ROM.Length);
      ins.Read(FLASH, 0, FLASH.Length);
      PostMissionNotes = "";
      // The notes trailer is optional: a file that ends after FLASH, or a length outside the
      // remaining bytes, leaves the notes empty.
      try {
      byte [] B = BitConverter.GetBytes(PostMissionNotes.Length);
      if(ins.Read(B, 0, B.Length) > 0) {
      	int notesLength = BitConverter.ToInt32(B,0);
      	if(notesLength >= 0 && notesLength <= ins.Length - ins.Position) {
      		byte [] enc = new byte[notesLength];
      		ins.Read(enc, 0, enc.Length);
      		PostMissionNotes = Encoding.UTF8.GetString(enc);
      	}
      }
      } catch(Exception) {}
      ins.Close();
      // Once the images are in, the coefficients and unitCount are rebuilt as on connect, and
      // totalAcq is recounted as the readings before the first empty word 0xffff.
      coeffsFromE2ROM();
      if( isFloat() ) 
	      unitCount = 1.0f;
      else
	      unitCount = 32768.0f;

      totalAcq = 0;
      while (totalAcq < flashSize/2) {
        if (getLoggedReading((ushort)totalAcq).value[0] == 0xffff)
          break;
        totalAcq++;
      }

      return true;
    }
    /// <summary>
    /// Sums lethality over the readings: each reading lasts tickLength·period, and the part inside
    /// [start, stop] is divided by 60 and weighted by 10^((T − tr)/z). Time counts from the first
    /// reading; the sum ends at the first empty word, at totalAcq or once stop is passed. Example:
    /// z = 10 and tr = 121.1, a reading at 121.1 lasting 60 adds 1.0, one at 111.1 adds 0.1.
    /// </summary>
    double F0(float start, float stop, double z, double tr) {
      double result = 0;
      double t1 = 0;
      int i = 0;
      while (i < totalAcq && t1 < stop) {
        ushort c = getLoggedReading((ushort)i).value[0];
        if (c == 0xffff)
          break;
        float t = countsToCelsius(c);
        double ticklength = tickLength(t)*currentMission.period;
        double t2 = t1 + ticklength;
        if (t2 > start) {
          // A reading that straddles start or stop counts only its part inside the window.
          // Example: t1 = 50, t2 = 80 and start = 60 leave 20.
          if (t1 < start)
            ticklength -= start - t1;
          if (t2 > stop)
            ticklength -= t2 - stop;
          result += ticklength/60.0 * Math.Pow(10, (t - tr)/z);
        }
        t1 = t2;
        i++;
      }
      return result;
    }
    /// <summary>
    /// Lethality of the single reading i, timed as if it began at 0, so start and stop clip it from
    /// the start of that reading, not of the mission. An empty reading or a stop at or below 0
    /// gives 0.
    /// </summary>
    double F0_item(float start, float stop, double z, double tr, double i) {
      double result = 0;
      double t1 = 0;
      if (t1 >= stop) 
      	return 0;
      ushort c = getLoggedReading((ushort)i).value[0];
      if (c == 0xffff)
        return 0;
      float t = countsToCelsius(c);
      double ticklength = tickLength(t)*currentMission.period;
      double t2 = t1 + ticklength;
      if (t2 > start) {
        if (t1 < start)
          ticklength -= start - t1;
        if (t2 > stop)
          ticklength -= t2 - stop;
        result += ticklength/60.0 * Math.Pow(10, (t - tr)/z);
      }
      return result;
    }
    /// <summary>
    /// Lethality of one interval of length ts, or 0 when t is below min. Example: ts = 30, z = 10,
    /// tr = 121.1 and t = 111.1 give 0.5·0.1 = 0.05.
    /// </summary>
    public static double F0PU(double ts, double z, double tr, double t, double min) {
      double result = 0;
      if (t < min)
        return 0;
      result = ts/60.0 * Math.Pow(10, (t - tr)/z);
      return result;
    }
	/// <summary>
	/// True for the three PT10000 types and for any type whose parallelResistor is 0, so
	/// coefficients with no parallel resistor switch every count conversion in this class to the
	/// platinum curve.
	/// </summary>
	override public bool isPT()
	{
        	return ((type == PeltaViaType.PT10000DISK || type == PeltaViaType.PT10000CYL || type == PeltaViaType.PT10000MICRO) 
        	|| parallelResistor == 0);
	}
  }
}
