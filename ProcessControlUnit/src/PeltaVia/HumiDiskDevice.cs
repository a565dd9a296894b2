/*
 * Drives a data logger over a SolnoRel packet link and turns its raw counts into physical values.
 * A connect handshake fills in the model, version and memory sizes. readE2ROM then copies the
 * device E2ROM into a byte image whose fixed offsets hold the serial, calibration coefficients,
 * dates, counts, description and note; coeffsFromE2ROM loads the coefficients into fields, and
 * coeffsToE2ROM writes them back before writeE2ROM sends the image. download copies the logging
 * flash into FLASH, which getLoggedReading decodes as 4-byte records of two 16-bit counts.
 * Temperature uses the RTD formulas when parallelResistor is 0 and the NTC formulas otherwise, and
 * startMission and getMission mirror the device's reply into currentMission.
 */
using System;
using System.Text;
using SolnoRel;

namespace PeltaVia
{
public class HumiDiskDevice : PeltaVia
{
	private const int OFS_SERIAL = 0;

	/// <summary>
	/// Byte offsets into the E2ROM image. The calibration block starts at 0x4 with ten 4-byte
	/// floats, followed by the nine humidity coefficients up to 0x4c. The description takes 16
	/// bytes, from 0x202 up to the note at 0x212.
	/// </summary>
	private const int OFS_CALIBRATION = 0x4;
	private const int OFS_ADDRESS = 0x200;
	private const int OFS_DESCRIPTION = 0x202;
	private const int OFS_NOTE = 0x212;

	private const int OFS_PARALLELRESISTOR = 0x4;
	private const int OFS_COMPARISONRESISTOR = 0x8;
	private const int OFS_NTCA = 0xc;
	private const int OFS_NTCB = 0x10;
	private const int OFS_NTCC = 0x14;
	private const int OFS_NTCD = 0x18;
	private const int OFS_RC0 = 0x1c;
	private const int OFS_RC1 = 0x20;
	private const int OFS_RC2 = 0x24;
	private const int OFS_RC3 = 0x28;

	private const int OFS_A0 = 0x2c;
	private const int OFS_A1 = 0x30;
	private const int OFS_A2 = 0x34;
	private const int OFS_A3 = 0x38;
	private const int OFS_B0 = 0x3c;
	private const int OFS_B1 = 0x40;
	private const int OFS_B2 = 0x44;
	private const int OFS_C0 = 0x48;
	private const int OFS_C1 = 0x4c;

	private const int OFS_DATE_CALIB = 0x50;
	private const int OFS_DATE_EXPIRY = 0x54;

	private const int OFS_RECOVER_START = 0xec;
	private const int OFS_RECOVER_RATE = 0xf0;

	private const int OFS_MIN_COUNT = 0xfc;
	private const int OFS_MAX_COUNT = 0xfe;

	/// <summary>
	/// Full-scale count: a raw count is divided by this and multiplied by comparisonResistor, so
	/// 16384 counts give half of comparisonResistor.
	/// </summary>
	private float unitCount = 32768f;

	/// <summary>
	/// Firmware version from the handshake. can_recover needs 0x106 or more, and types not listed
	/// by name get can_start_manually from 0x105.
	/// </summary>
	private ushort version;
	private DateTime epoch;
	private uint time;
	private uint flashSize;
	private uint e2romSize;
	private uint totalAcq;
	private string description;
	private string PostMissionNotes;

	/// <summary>
	/// Image of the device E2ROM, e2romSize bytes long, filled by readE2ROM. Every E2 property
	/// indexes into it, so it must be read before any of them is used.
	/// </summary>
	private byte[] E2ROM;
	/// <summary>
	/// Logging flash image of flashSize bytes. It is null until download runs, and again after an
	/// aborted download.
	/// </summary>
	private byte[] FLASH;

	private float parallelResistor;
	private float comparisonResistor;
	private float ntcA;
	private float ntcB;
	private float ntcC;
	private float ntcD;
	private float rc0;
	private float rc1;
	private float rc2;
	private float rc3;

	public float A0;
	public float A1;
	public float A2;
	public float A3;
	public float B0;
	public float B1;
	public float B2;
	public float C0;
	public float C1;

	private SolnoRel.communication communication;

/// <summary>
/// Default calibration is loaded so conversions work before any E2ROM is read. connect later
/// replaces type with the one derived from the serial.
/// </summary>
public HumiDiskDevice() : base() {
	currentMission = new HumiDiskMission();
	defaultCalibration();
	type = PeltaViaType.HUMIDISK;
}


private uint E2serial
{
	get { return BitConverter.ToUInt32(E2ROM, OFS_SERIAL); }
	set { byte[] b;  b = BitConverter.GetBytes(value);
		for(int i = 0; i < 4; i++) E2ROM[i] = b[i]; }
}

private DateTime E2Calibration
{
	// Dates are stored as whole seconds since 2000-01-01 in a uint, and the setter drops fractions
	// of a second.
	get { uint date = BitConverter.ToUInt32(E2ROM, OFS_DATE_CALIB);
			DateTime d = new DateTime(2000, 1, 1);
			return d.AddSeconds(date); }
	set { DateTime d = new DateTime(2000, 1, 1);
			TimeSpan ts = value - d;
			uint date = (uint) ts.TotalSeconds;
			byte[] b = BitConverter.GetBytes(date);
			for(int i = 0; i < 4; i++) E2ROM[OFS_DATE_CALIB + i] = b[i]; }
}

public override DateTime E2Expiry
{
	get { uint date = BitConverter.ToUInt32(E2ROM, OFS_DATE_EXPIRY);
			DateTime d = new DateTime(2000, 1, 1);
			return d.AddSeconds(date); }
	set { DateTime d = new DateTime(2000, 1, 1);
			TimeSpan ts = value - d;
			uint date = (uint) ts.TotalSeconds;
			byte[] b = BitConverter.GetBytes(date);
			for(int i = 0; i < 4; i++) E2ROM[OFS_DATE_EXPIRY + i] = b[i]; }
}

public override ushort E2address
{
	get { return BitConverter.ToUInt16(E2ROM, OFS_ADDRESS); }
	set { byte[] b;  b = BitConverter.GetBytes(value);
		for(int i = 0; i < b.Length; i++)
			E2ROM[OFS_ADDRESS + i] = b[i]; }
}

public ushort E2MinCount
{
	get { return BitConverter.ToUInt16(E2ROM, OFS_MIN_COUNT); }
	set { byte[] b;  b = BitConverter.GetBytes(value);
		for(int i = 0; i < b.Length; i++)
			E2ROM[OFS_MIN_COUNT + i] = b[i]; }
}

public ushort E2MaxCount
{
	get { return BitConverter.ToUInt16(E2ROM, OFS_MAX_COUNT); }
	set { byte[] b;  b = BitConverter.GetBytes(value);
		for(int i = 0; i < b.Length; i++)
			E2ROM[OFS_MAX_COUNT + i] = b[i]; }
}


/// <summary>
/// 0xffff marks an unset count and gives NaN. For an NTC the minimum temperature comes from the
/// maximum count, because NTC resistance falls as temperature rises.
/// </summary>
public double E2MinCelsius()
{
	if( isPT() ) {
		if( E2MinCount != 0xffff ) return countsToCelsiusRTD(E2MinCount);
		else return double.NaN;
	}
	else {
		if( E2MaxCount != 0xffff ) return countsToCelsiusNTC(E2MaxCount);
		else return double.NaN;
	}
}

/// <summary>
/// Mirror of E2MinCelsius: here the NTC branch reads E2MinCount.
/// </summary>
public double E2MaxCelsius()
{
	if( isPT() ) {
		if( E2MaxCount != 0xffff ) return countsToCelsiusRTD(E2MaxCount);
		else return double.NaN;
	}
	else {
		if( E2MinCount != 0xffff ) return countsToCelsiusNTC(E2MinCount);
		else return double.NaN;
	}
}

private string E2description
{
	// Reads at most 16 bytes, one char per byte, and stops at the first zero.
	get { StringBuilder s = new StringBuilder();
		for(int i = 0; i < OFS_NOTE - OFS_DESCRIPTION; i++) {
			char c = (char) E2ROM[OFS_DESCRIPTION + i];
			if( c == 0 ) break;
			else s.Append(c);
		}
		return s.ToString(); }
	// Writes all 16 bytes: longer strings are cut, shorter ones are zero-padded, and each char
	// keeps only its low byte.
	set {
		for(int i = 0; i < OFS_NOTE - OFS_DESCRIPTION; i++) 
			E2ROM[OFS_DESCRIPTION + i] = (byte)(i < value.Length ? value[i] : 0);
	}
}

public override void SetE2NoteByte(byte [] B)
{
	// A null array writes only a zero in the first note byte. Otherwise all 490 bytes are written,
	// truncated or zero-padded.
	if( B == null) { E2ROM[OFS_NOTE] = 0; return; }
	
	for(int i = 0; i < 490; i++)
		E2ROM[OFS_NOTE + i] = (byte) (i < B.Length ? B[i] : 0);
}


public override byte [] GetE2NoteByte()
{
	byte [] B = new byte[490];
	for(int i = 0; i < 490; i++) B[i] = E2ROM[OFS_NOTE + i];
	return B;
}

private string E2note
{
	// Stops at a zero or at 0xff, so an erased note reads as empty.
	get { StringBuilder s = new StringBuilder();
		for(int i = 0; i < 490; i++) {
			char c = (char) E2ROM[OFS_NOTE + i];
			if( (c == 0) || (c == (char)0xff) ) break;
			else s.Append(c);
		}
		return s.ToString(); }
	set {
		for(int i = 0; i < 490; i++) 
			E2ROM[OFS_NOTE + i] = (byte)(i < value.Length ? value[i] : 0);
	}
}

public bool recover_available
{
	get {
		// A recover mission counts as stored only when both start and rate are neither 0 nor
		// 0xffffffff.
		uint start = BitConverter.ToUInt32(E2ROM, OFS_RECOVER_START);
		if( (start == 0xffffffff) || (start == 0) ) return false;
		else {
			uint rate = BitConverter.ToUInt32(E2ROM, OFS_RECOVER_RATE);
			if( (rate == 0xffffffff) || (rate == 0) ) return false;
			else return true;
		}
	}
}

public bool can_recover
{
	get { if( version >= 0x106 ) return true;
		else return false;
	}
}

public uint E2RecoverStart
{
	get { return BitConverter.ToUInt32(E2ROM, OFS_RECOVER_START); }
}

public uint E2RecoverRate
{
	get { return BitConverter.ToUInt32(E2ROM, OFS_RECOVER_RATE); }
}


///// cálculo de parámetros de conversión de datos leídos /////

	private void writef(float value, int offset)
	{
		// Stores the float's four BitConverter bytes at offset, and readf reads them back in the
		// same byte order.
		byte[] b = BitConverter.GetBytes(value);
		for(int i = 0; i < 4; i++) E2ROM[offset + i] = b[i];
	}

	private float readf(int offset)
	{
		return  BitConverter.ToSingle(E2ROM, offset);
	}

	private void coeffsToE2ROM()
	{
		// Copies the coefficient fields into the image. writeE2ROM calls this first, so field
		// changes reach the device only through it.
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
		// If the image is too short for an offset, BitConverter throws. Every coefficient then
		// falls back to defaultCalibration, including those already read.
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
			// The set rc0=0, rc1=1, rc2=rc3=0 is replaced by rc0=1, rc1=0, so tickLength yields 1
			// instead of t.
			if( (rc0 == 0) && (rc1 == 1) && (rc2 == 0) && (rc3 == 0) ) {
				rc0 = 1;
				rc1 = 0;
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
		catch(Exception) { defaultCalibration(); }
	}

public override uint TotalAcq { get { return totalAcq; } }


	private void defaultCalibration()
	{
		// parallelResistor 0 makes isPT true, so the defaults use the RTD formulas. With A1 to C1
		// at 0, humidity reduces to A0 + B0*N; for example, N=32768 gives -1458.684 + 1497.623 ≈
		// 38.94.
		parallelResistor = 0;
		comparisonResistor = 1.62f;
		ntcA = 0.0039083f;
		ntcB = -0.0000005775f;
		ntcC = -0.0000000000041830f;
		ntcD = 0;
		rc0 = 1;
		rc1 = 0;
		rc2 = 0;
		rc3 = 0;
		A0 = -1458.684f;
		A1 = 0;
		A2 = 0;
		A3 = 0;
		B0 = 0.04570384f;
		B1 = 0;
		B2 = 0;
		C0 = 0;
		C1 = 0;
	}

	public float countsToKelvin(float counts)
	{
		if( isPT() ) return countsToCelsiusRTD(counts) + 273.15f;
		else return countsToCelsiusNTC(counts) + 273.15f;
	}

	public float countsToHumidity(float N, float t)
	{
		// H is cubic in t, plus N times a quadratic in t and N² times a linear term in t. A NaN
		// result returns N unchanged.
		float H = A0 + A1 * t + A2 * t * t + A3 * t * t * t
			+ (B0 + B1 * t + B2 * t * t) * N + (C0 + C1 * t) * N * N;

		if( float.IsNaN(H) ) return N;
		else return H;
	}
	

	private double celsiusToCountsHelperNTC(double x)
	{
		// Horner form of ntcA + ntcB·x + ntcC·x² + ntcD·x³. countsToCelsiusNTC evaluates the same
		// polynomial on ln R to get 1/T in kelvin.
		double result = ntcD; result = result * x + ntcC;
		result = result * x + ntcB; result = result * x + ntcA;

		return result;
	}

	private float countsToCelsiusNTC(float counts)
	{
		// calcular la resistencia a partir de las cuentas
		double x = (counts / unitCount) * comparisonResistor;
		// calcular combinación en paralelo con la resistencia adicional
		if( parallelResistor != 0 ) {
			// The measured value is the thermistor in parallel with parallelResistor, so
			// subtracting conductances recovers the thermistor alone.
			x = (1.0/x) - (1.0/parallelResistor); x = 1.0/x;
		}
		// aplicar la fórmula de conversión
		x = Math.Log(x);
		double result = ntcD; result = result * x + ntcC;
		result = result * x + ntcB; result = result * x + ntcA;
		// The polynomial yields 1/T in kelvin, so the result is inverted and shifted to Celsius.
		result = (1.0/result) - 273.15;
		return (float) result;
	}


	private double celsiusToCountsHelperRTD(double celsius)
	{
		double A;
		// Computes R/R0 = 1 + a·t + b·t² + c·(t−100)·t³, with a, b and c taken from ntcA, ntcB and
		// ntcC. The c term applies only below 0 °C, so at 0 °C the result is exactly 1.
		if( celsius >= 0 ) A = 0;
		else A = ntcC * celsius * (celsius - 100.0f);
		A += ntcB; A *= celsius; A += ntcA; A *= celsius; A += 1;
		return A;
	}

	private float countsToCelsiusRTD(float counts)
	{
		// escalar las cuentas
		double y = (counts / unitCount) * comparisonResistor;
		// dividir la temperatura en tramos de 100ºC
		// buscar el tramo que incluye el valor de las cuentas
		double A; double B = 0;
		// R/R0 grows with temperature, so B steps down from 0 in 100 °C steps until helper(B) is
		// at or below y. At -300 the test trips and -273.15 is returned.
		while( celsiusToCountsHelperRTD(B) > y ) {
			if( B < -273.15 ) return -273.15F;
			B -= 100;
		}
		// A steps up from 140 by 100. At 1040 the result is clamped to 1000.
		A = 140;
		while( celsiusToCountsHelperRTD(A) < y ) {
			if( A > 1000 ) return 1000f;
			A += 100;
		}
		// restringir el intervalo mediante bipartición
		while( (A - B) > 0.001 ) {
			// Halves the interval until it is 0.001 °C wide. For example, y = 1 leaves B at 0 and
			// converges to 0 °C.
			double C = (A + B) / 2;
			if( celsiusToCountsHelperRTD(C) > y ) A = C; else B = C;
		}
		// localizar el punto intermedio
		return (float) ((A + B) / 2);
	}

	
	public override float countsToCelsius(float counts)
	{
		if( isPT() ) return countsToCelsiusRTD(counts);
		else return countsToCelsiusNTC(counts);
	}

	public override float countsToCelsius(ushort counts)
	{
		return countsToCelsius((float) counts);
	}


	private double celsiusToCountsHelper(double x)
	{
		if( isPT() ) return celsiusToCountsHelperRTD(x);
		else return celsiusToCountsHelperNTC(x);
	}

	public override double celsiusToCounts(double celsius)
	{
		// An RTD gives R/R0 straight from the temperature, and has no parallel resistor.
		if( isPT() ) return (celsiusToCountsHelperRTD(celsius) / comparisonResistor) * unitCount;
		// For an NTC the target is 1/T, and x = ln R is bisected. B moves down and C moves up in
		// steps of 10 until they bracket the target, then at most 1000 halvings stop once the
		// interval is under 1e-6.
		double targetReading = 1.0 / (celsius + 273.15);
		double A; double B = -10;
		while( celsiusToCountsHelper(B) > targetReading ) B -= 10;
		double C = 10;
		while( celsiusToCountsHelper(C) < targetReading ) C += 10;

		int attempts;
		for(attempts = 0; attempts < 1000; attempts++) {
			A = (B + C) / 2;
			if( celsiusToCountsHelper(A) < targetReading ) B = A;
			else C = A;
			if( (C - B) < 0.000001 ) break;
		}

		// exp gives the thermistor resistance, and adding back the parallel conductance gives the
		// value countsToCelsiusNTC takes apart. parallelResistor cannot be 0 here, because 0 takes
		// the RTD return above.
		A = (B + C) / 2; A = Math.Exp(A);
		A = 1 / ((1/A) + (1/parallelResistor));
		return (A / comparisonResistor) * unitCount;
	}
	

public override double tickLength(double t)
{
	// A quartz clock has unit tick length. Otherwise rc0 to rc3 form a cubic in t.
	if( IsQuarzed ) return 1;

	// 3rd degree polynome for RC oscillator characteristics
	double l;
	l = rc3;
	l = l * t + rc2;
	l = l * t + rc1;
	l = l * t + rc0;
	return l;
}


/////* funciones que abstraen el enlace de comunicación *//////

public override void setCommunication(SolnoRel.communication communication)
{
	this.communication = communication;
}

private byte communicationAddress
{
	get { return SolnoRel.packet.defaultDest; }
	set { SolnoRel.packet.defaultDest = value; }
}

/// <summary>
/// Reads the whole E2ROM in 256-byte packets, one sequence number per packet. A timeout repeats the
/// same sequence, 6 tries in all before it is rethrown, and other errors propagate. The buffer is
/// sized from e2romSize, which must be set by a connect beforehand.
/// </summary>
private bool readE2ROM()
{
	bool retval = false;
	SolnoRel.packetNET_READ_E2ROM tx = new SolnoRel.packetNET_READ_E2ROM();
	SolnoRel.packetNET_READ_E2ROM rx = new SolnoRel.packetNET_READ_E2ROM();
	// The image is reallocated, so the previous one is dropped even if this read fails partway.
	E2ROM = new byte[e2romSize];

	ushort seqN = 0;
	uint E2i = 0;
	int retry = 0;
	if( progress != null ) progress.showProgressStart((int) e2romSize);
	try { while( E2i < e2romSize ) {
			tx.sequence = seqN;
			try {
				communication.exchangePacket(tx, rx, 1000);
				// Each reply carries 256 bytes, and the last packet is cut off at e2romSize.
				for(int i = 0; i < 256; i++) {
					if( E2i< e2romSize ) E2ROM[E2i++] = rx.content[i];
					else break;
				}
				if( progress != null) progress.showProgress((int) E2i);
				seqN++;
				retry = 0;
			}
			catch(SolnoRel.errorTIMEOUT e) { if( ++retry > 5 ) throw e; }
		}
		// Coefficients are parsed only after the whole image has arrived.
		coeffsFromE2ROM();
		retval = true;
	}
	finally {
		if( progress != null ) progress.showProgressStop();
	}

	return retval;
}


/// <summary>
/// Writes the second part of the E2ROM, starting at byte 512 with sequence 8. Eight 64-byte packets
/// cover bytes 0 to 511, so the byte offset always equals sequence * 64. Bytes past e2romSize are
/// padded with 0xff. A timeout resends the same bytes under the same sequence, 6 tries in all
/// before it is rethrown.
/// </summary>
public override void writeE2Rom2()
{
	SolnoRel.packetNET_WRITE_E2ROM tx = new SolnoRel.packetNET_WRITE_E2ROM();
	SolnoRel.packetNET_WRITE_E2ROM rx = new SolnoRel.packetNET_WRITE_E2ROM();

	ushort seqN = 8;
	uint E2i = 512;
	int retry = 0;
	while( E2i < e2romSize ) {
		tx.sequence = seqN;
		for(int i = 0; i < 64; i++) {
			if( E2i >= e2romSize ) tx.content[i] = 0xff;
			else tx.content[i] = E2ROM[E2i++];
		}
		try {
			communication.exchangePacket(tx, rx, 2000);
			seqN++;
			retry = 0;
		}
		catch(SolnoRel.errorTIMEOUT e) { E2i = (uint) seqN * 64; if( ++retry > 5 ) throw e; }
	}
}


private bool writeE2ROM()
{
	bool retval = false;
	SolnoRel.packetNET_WRITE_E2ROM tx = new SolnoRel.packetNET_WRITE_E2ROM();
	SolnoRel.packetNET_WRITE_E2ROM rx = new SolnoRel.packetNET_WRITE_E2ROM();

	ushort seqN = 0;
	uint E2i = 0;
	int retry = 0;
	// Writing the fields into the image first means the device receives the current calibration.
	coeffsToE2ROM();
	if( progress != null ) progress.showProgressStart((int) e2romSize);
	// The first pass sends e2romSize/2 bytes in 64-byte blocks from sequence 0, and writeE2Rom2
	// continues at byte 512. With e2romSize 1024 that is sequences 0–7, then 8–15.
	try { while( E2i < e2romSize/2 ) {
			tx.sequence = seqN;
			for(int i = 0; i < 64; i++) {
				if( E2i < e2romSize ) tx.content[i] = E2ROM[E2i++];
				else tx.content[i] = 0xff;
			}
			try {
				communication.exchangePacket(tx, rx, 2000);
				if( progress != null ) progress.showProgress((int) E2i);
				seqN++;
				retry = 0;
			}
			// The block is sent again from its start, under the same sequence.
			catch(SolnoRel.errorTIMEOUT e) { E2i = (uint) seqN * 64; if( ++retry > 5 ) throw e; }
		}
		writeE2Rom2();
		retval = true;
	}
	finally {
		if( progress != null ) progress.showProgressStop();
	}

	return retval;
}


/// <summary>
/// Only models with the BATTERY_MEASURE bit report a battery level. The raw value is converted as
/// 1248.06 / raw, and 0 yields NaN. It returns true even when the exchange fails, leaving NaN.
/// </summary>
public override bool GetBatteryLevel()
{
	BatteryLevel = double.NaN;
	
	if( ( model & BATTERY_MEASURE ) == 0 ) return false;

	SolnoRel.packet tx = new SolnoRel.packet();
	SolnoRel.packet rx = new SolnoRel.packet();
	tx.type = packetDirectory.NET_GET_BATTERY_LEVEL; tx.size = 0;
	try {
		communication.exchangePacketB(tx, rx, 10000);
		BatteryLevel = rx.contentReadUInt16(0);
		if( BatteryLevel != 0 ) {
			// For example, a raw value of 416 gives 1248.06/416 ≈ 3.0.
			BatteryLevel = 1248.06 / BatteryLevel;
		}
		else BatteryLevel = double.NaN;
	}
	catch(SolnoRel.error) {
		Console.WriteLine("CAN NOT GET BATTERY LEVEL");
	}
	return true;
}


////// medidas y lecturas sobre el dispositivo //////


public override VelvirexRead getReadObject()
{
	// Two channels, matching value[0] and value[1] as filled by getCurrentRead and
	// getLoggedReading.
	return new VelvirexRead(2);
}


private bool Reconnect()
{
	if( communication == null ) return false;

	SolnoRel.packetNET_CONNECT txpack = new SolnoRel.packetNET_CONNECT();
	SolnoRel.packetNET_CONNECT rxpack = new SolnoRel.packetNET_CONNECT();

	// Command CONNECT is the same one that opens a session in connect. Only a 100 ms reply is
	// awaited.
	txpack.command = packetNET_CONNECT.NET_CONNECT_CONNECT;
	try {
		communication.exchangePacket(txpack, rxpack, 100);
		return true;
	}
	catch(error e) { throw e; }
}


public override bool Check()
{
	// Passes null, so only the spot-read exchange is tested.
	return getCurrentRead(null);
}


public override void Disconnect()
{
	// connect(false) runs only the DISCONNECT handshake, with its retries, and refreshes model and
	// version.
	connect(false);
}


/// <summary>
/// Follows the steps of connect(true) with shorter waits: one DISCONNECT whose errors are ignored,
/// a 500 ms CONNECT, and -1 rather than an exception when CONNECT is not echoed. It does not clamp
/// totalAcq.
/// </summary>
public override int fastconnect()
{
	int retval = -1;
	if( communication == null ) return retval;
	SolnoRel.packetNET_CONNECT txpack = new SolnoRel.packetNET_CONNECT();
	SolnoRel.packetNET_CONNECT rxpack = new SolnoRel.packetNET_CONNECT();

	txpack.command = packetNET_CONNECT.NET_CONNECT_DISCONNECT;
	try { communication.exchangePacket(txpack, rxpack, 1000); }
	catch(SolnoRel.error) {  }

	model = rxpack.model;
	version = rxpack.version;

	txpack.command = packetNET_CONNECT.NET_CONNECT_CONNECT;
	txpack.model = model;
	txpack.version = version;
	communication.exchangePacket(txpack, rxpack, 500);

	if (rxpack.command != packetNET_CONNECT.NET_CONNECT_CONNECT) return retval;

	epoch = rxpack.epoch;
	time = rxpack.time;
	flashSize = rxpack.flashSize;
	e2romSize = rxpack.e2romSize;
	totalAcq = rxpack.totalAcq;
	serial = rxpack.serial;
	type = TypeFromSerial(serial);

	can_start_manually = false;
	switch (type)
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
			if (version >= 0x0105) can_start_manually = true;
			break;
	}

	description = rxpack.description;

	retval = rxpack.source;

	readE2ROM();

	currentMission = getMission();
	
	// attempt to read battery level
	try { GetBatteryLevel(); } catch(Exception) { }

	return retval;
}


private int connect(bool on)
{
	int retval = -1;
	if( communication == null ) return retval;
	SolnoRel.packetNET_CONNECT txpack = new SolnoRel.packetNET_CONNECT();
	SolnoRel.packetNET_CONNECT rxpack = new SolnoRel.packetNET_CONNECT();
	
	if( progress != null ) progress.showProgressStart(8);
	// Makes up to nine DISCONNECT attempts (i = 0 to 8). The ninth failure is rethrown, and each
	// earlier one advances the progress bar.
	for (int i = 0; true; i++)
	{
		txpack.command = packetNET_CONNECT.NET_CONNECT_DISCONNECT;
		try { communication.exchangePacket(txpack, rxpack, 1500); }
		catch (SolnoRel.error e) {
			if (i >= 8) throw e;
			if( progress != null ) progress.showProgress(i);
			continue;
		}
		break;
	}
	if( progress != null ) progress.showProgress(8);

	// model and version come from the DISCONNECT reply and are echoed back in the CONNECT request.
	model = rxpack.model;
	version = rxpack.version;

	if( on )
	{
		txpack.command = packetNET_CONNECT.NET_CONNECT_CONNECT;
		txpack.model = model;
		txpack.version = version;
		communication.exchangePacket(txpack, rxpack, 1500);

		// The device must echo CONNECT for the session to count as open.
		if (rxpack.command != packetNET_CONNECT.NET_CONNECT_CONNECT) throw new error("CONNECT FAIL");

		epoch = rxpack.epoch;
		time = rxpack.time;
		flashSize = rxpack.flashSize;
		e2romSize = rxpack.e2romSize;
		totalAcq = rxpack.totalAcq;
		serial = rxpack.serial;
		// totalAcq is capped at flashSize/2, and download caps its byte count at flashSize again.
		if (totalAcq > flashSize / 2) totalAcq = flashSize / 2;
		
		type = TypeFromSerial(serial);

		can_start_manually = false;
		switch (type)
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
				if (version >= 0x0105) can_start_manually = true;
				break;
		}

		description = rxpack.description;

		retval = rxpack.source;

		// e2romSize must be set before readE2ROM, which must precede getMission because getMission
		// reads the recover fields from the image.
		readE2ROM();

		currentMission = getMission();

		if ((model & BATTERY_MEASURE) != 0)
		{
			// attempt to read battery level
			try { GetBatteryLevel(); } catch(Exception) { }
		}
	}

	if( progress != null ) progress.showProgressStop();

	return retval;
}


private bool FixFromReset()
{
	// Runs only when the mission has no flags. It counts records from 0 until a null or a first
	// value of 0xffff, stores the count in totalAcq, and sets period 5 so getLoggedReading
	// averages.
	if( currentMission.flags != 0 ) return false;
	uint acqs = 0;
	for(; acqs < FLASH.Length / 4; acqs++) {
		VelvirexRead reading = getLoggedReading((ushort) acqs);
		if( (reading == null) || (reading.value[0] == 0xffff) ) break;
	}
	totalAcq = acqs;
	currentMission.period = 5;
	return true;
}


public override bool download(bool all)
{
	// Each acquisition is 4 bytes. For example, totalAcq 100 gives n = 400, fetched as two packets
	// of 255 and 145 bytes.
	uint n = all ? flashSize : totalAcq * 4;
	if( n > flashSize ) n = flashSize;

	uint i = 0;	// number of bytes downloaded so far

	FLASH = new byte[(int) flashSize];
	// Pre-filled with 0xff so bytes that are not downloaded read as empty records.
	for(int x = 0; x < (int) flashSize; x++) FLASH[x] = 0xff;
	if (n == 0) return true;

	SolnoRel.packetNET_READ_FLASH tx = new SolnoRel.packetNET_READ_FLASH();
	SolnoRel.packetNET_READ_FLASH rx = new SolnoRel.packetNET_READ_FLASH();

	int iterations = (int) ((n + 254) / 255);
	int packetno = 0;
	if( progress != null ) progress.showProgressStart(iterations);
	while( i < n ) {

		tx.sequence = (ushort) packetno;
		// Six tries per packet on timeout; other errors propagate.
		for(int retry = 0; true; retry++) {
			try { communication.exchangePacket(tx, rx, 1000); }
			catch(SolnoRel.errorTIMEOUT e) { if(retry >= 5) throw e; else continue; }
			break;
		}

		for(int ofs = 0; ofs < 255; ofs++) {
			FLASH[i++] = rx.contentReadByte(ofs);
			if( i >= n ) break;
		}
		
		packetno++;
		if( progress != null ) {
			// An abort drops FLASH and returns false, after which getLoggedReading returns null.
			if( progress.abortRequested() ) {
				progress.showProgressStop();
				FLASH = null;
				return false;
			}
			progress.showProgress(packetno);
		}
	}
	if( progress != null ) progress.showProgressStop();

	FixFromReset();
	PostMissionNotes = ""; // reset
	
	return true;
}


public override bool getCurrentRead(VelvirexRead read)
{
	if( communication == null ) return false;

	SolnoRel.packetNET_SPOT_READ poll = new SolnoRel.packetNET_SPOT_READ();
	SolnoRel.packetNET_SPOT_READ rcvpack = new SolnoRel.packetNET_SPOT_READ();

	if( read != null ) {
		// Both channels are marked INVALID first, so a failed exchange leaves them that way.
		read.error[0] = TSC_error.INVALID; read.value[0] = 0;
		read.error[1] = TSC_error.INVALID; read.value[1] = 0;
	}

	try { communication.exchangePacket(poll, rcvpack, 2000); }
	catch(Exception) { return false; }
	
	try {
		if( read != null ) {
			read.error[0] = rcvpack.error1;
			read.value[0] = rcvpack.value1;
			read.error[1] = rcvpack.error2;
			read.value[1] = rcvpack.value2;
		}
		return true;
	}
	catch(Exception) { return false; }
}


public override VelvirexMission getMissionObject()
{
	return new HumiDiskMission();
}


/// <summary>
/// ACQ_FLAG_RADIO is always set. A first exchange with size 0 asks the device for its payload size,
/// and the second exchange sends the mission with that size. Each exchange gets 5 tries before a
/// timeout is thrown.
/// </summary>
public override void startMission(VelvirexMission mission)
{
	mission.flags |= VelvirexMission.ACQ_FLAG_RADIO;
	
	SolnoRel.packetNET_STERILDISK_START_MISSION tx = new SolnoRel.packetNET_STERILDISK_START_MISSION();
	SolnoRel.packetNET_STERILDISK_START_MISSION rx = new SolnoRel.packetNET_STERILDISK_START_MISSION();

	tx.size = 0;
	int retry;
	for(retry = 0; retry < 5; retry++) {
		try { communication.exchangePacket(tx, rx, 1500); }
		catch(Exception) {
			continue;
		}
		break;
	}
	if( retry == 5 ) throw new SolnoRel.errorTIMEOUT();

	tx.size = rx.size;
	tx.start = mission.start;
	tx.period = mission.period;
	tx.flags = mission.flags;
	tx.epoch = mission.epoch;
	tx.time = mission.time;
	tx.next = mission.next;
	tx.stop = mission.stop;
	tx.averages1 = mission.averages1;
	// mission must be a SterilDiskMission, otherwise this cast throws InvalidCastException.
	tx.checkPeriod = ((SterilDiskMission)mission).checkPeriod;
	tx.checkTrigger = ((SterilDiskMission)mission).checkTrigger;
	
	for(retry = 0; retry < 5; retry++) {
		try { communication.exchangePacket(tx, rx, 1500); }
		catch(Exception) {
			continue;
		}
		break;
	}
	if( retry == 5 ) throw new SolnoRel.errorTIMEOUT();

	// currentMission takes the device's reply, not the caller's values.
	currentMission.start = rx.start;
	currentMission.period = rx.period;
	currentMission.flags = rx.flags;
	currentMission.epoch = rx.epoch;
	currentMission.time = rx.time;
	currentMission.next = rx.next;
	currentMission.stop = rx.stop;
	currentMission.averages1 = rx.averages1;
	((SterilDiskMission)currentMission).checkPeriod = rx.checkPeriod;
	((SterilDiskMission)currentMission).checkTrigger = rx.checkTrigger;
}


public override VelvirexMission getMission()
{
	SolnoRel.packetNET_STERILDISK_START_MISSION tx = new SolnoRel.packetNET_STERILDISK_START_MISSION();
	SolnoRel.packetNET_STERILDISK_START_MISSION rx = new SolnoRel.packetNET_STERILDISK_START_MISSION();

	tx.size = 0;
	int retry;
	for(retry = 0; retry < 5; retry++) {
		try { communication.exchangePacket(tx, rx, 1500); }
		catch(Exception) {
			continue;
		}
		break;
	}
	if( retry == 5 ) throw new SolnoRel.errorTIMEOUT();

	currentMission.start = rx.start;
	currentMission.period = rx.period;
	currentMission.flags = rx.flags;
	currentMission.epoch = rx.epoch;
	currentMission.time = rx.time;
	currentMission.next = rx.next;
	currentMission.stop = rx.stop;
	currentMission.averages1 = rx.averages1;
	((SterilDiskMission)currentMission).checkPeriod = rx.checkPeriod;
	((SterilDiskMission)currentMission).checkTrigger = rx.checkTrigger;
	
	((SterilDiskMission)currentMission).can_averages = false;
	((SterilDiskMission)currentMission).can_stop = false;
	((SterilDiskMission)currentMission).can_trigger = false;
	// The payload size shows which fields the firmware supports: 26 adds averages, 28 adds stop as
	// well, and 32 adds trigger too. Any other size leaves all three false.
	if( rx.size == 26 ) ((SterilDiskMission)currentMission).can_averages = true;
	if( rx.size == 28 ) {
		((SterilDiskMission)currentMission).can_averages = true;
		((SterilDiskMission)currentMission).can_stop = true;
	}
	if( rx.size == 32 ) {
		((SterilDiskMission)currentMission).can_averages = true;
		((SterilDiskMission)currentMission).can_stop = true;
		((SterilDiskMission)currentMission).can_trigger = true;
	}

	// if uncommitted
	// if capable of recover mode and
	// if there is a recover mission in EEPROM
	if( ((currentMission.flags == 0) || (currentMission.flags == VelvirexMission.ACQ_FLAG_RADIO))
					&& can_recover && recover_available ) {
		// The stored recover mission replaces the reply. Its epoch is the recover start in seconds
		// from 2000-01-01, start is 0, period is the recover rate, and the flags mark it stopped.
		currentMission.epoch = new DateTime(2000, 1, 1).
				AddSeconds(E2RecoverStart);
		currentMission.start = 0;
		currentMission.period = E2RecoverRate;
		currentMission.flags = VelvirexMission.ACQ_FLAG_STOPPED;
	}

	return currentMission;
}

public override ushort stopMission()
{
	SolnoRel.packetNET_STOP_MISSION tx = new SolnoRel.packetNET_STOP_MISSION();
	SolnoRel.packetNET_STOP_MISSION rx = new SolnoRel.packetNET_STOP_MISSION();
	
	// A timeout is passed on, so the caller does not take the mission as stopped.
	try { communication.exchangePacket(tx, rx, 1000); }
	catch(SolnoRel.errorTIMEOUT e) { throw e; }

	// Returns the flags the device reports after stopping.
	return rx.flags;
}


public override VelvirexRead getLoggedReading(ushort N)
{
	if( FLASH == null ) return null;

	uint ofs = N;
	ofs *= 4;
	// Each record is 4 bytes: two 16-bit counts, each stored low byte first. N*4+3 must lie inside
	// FLASH.
	ushort value1 = FLASH[1 + ofs]; value1 <<= 8; value1 |= FLASH[0 + ofs];
	ushort value2 = FLASH[3 + ofs]; value2 <<= 8; value2 |= FLASH[2 + ofs];
	if( (value1 == 0xffff) && (value2 == 0xffff) ) return null;

	// At periods of 5 or less, a reading is averaged with up to four earlier records, five in all,
	// using truncating division. For example, N = 2 averages records 2, 1 and 0 with acc = 3.
	if( (currentMission.period <= 5) && (N > 0) ) {
		uint sum1 = value1;
		uint sum2 = value2;
		uint acc = 1;
		do {
			N--;
			ofs = (uint) N * 4;
			value1 = FLASH[1 + ofs]; value1 <<= 8; value1 |= FLASH[0 + ofs];
			value2 = FLASH[3 + ofs]; value2 <<= 8; value2 |= FLASH[2 + ofs];
			acc++;
			sum1 += value1; sum2 += value2;
		} while( N > 0 && acc < 5 );
		value1 = (ushort) (sum1 / acc);
		value2 = (ushort) (sum2 / acc);
	}

	VelvirexRead retval = new VelvirexRead(2);
	retval.value[0] = value1;
	retval.value[1] = value2;
	return retval;
}

public override bool isPT()
{
	// The comparison is exact, so only a stored 0 selects the RTD formulas.
	return parallelResistor == 0.0f;
}

} // class HumiDiskDevice
}
