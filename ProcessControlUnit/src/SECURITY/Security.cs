/*
 * Checks that a hardware key is present with a challenge and reply. The base class limits how
 * often the check runs and picks which stored challenge to send. The subclass sends that challenge
 * through native SDX.dll calls and compares the device's transformed reply with the table given to
 * the constructor. Callers use Check for repeated verification and Read to fetch up to 2560 bytes
 * from the device's memory blocks after a fresh test. The Label passed in must parse as an integer
 * device id.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Management;

namespace SECURITY
{
    /// <summary>
    /// Each row of Scrambled should hold the 8-byte reply for the Original entry with the same
    /// index. The table therefore needs at least 10 rows of 8 columns, or the indexing in Test
    /// throws and the test fails.
    /// </summary>
    public abstract class Security
    {
        public enum PROGRAMMODE
        {
            PRO,
            LITE
        }

        public Security.PROGRAMMODE ProgramMode;
        protected string Label;
        DateTime LastCheck;
        double Delay;
        bool Checking; 
        int seed;
        protected string[] Original;
        protected byte[,] Scrambled;

        protected abstract bool Test();
        public abstract byte[] Read(int Size);

        public Security(string Label, byte[,] Scrambled)
        {
            this.Label = Label;
            this.Scrambled = Scrambled;

            ProgramMode = PROGRAMMODE.LITE;
            LastCheck = DateTime.MinValue;
            Delay = 3;
            Checking = false;
            seed = 0;

            Original = new string[10];
            Original[0] = "SAMPLECO";
            Original[1] = "PERSONAA";
            Original[2] = "PERSONAB";
            Original[3] = "SAMPLESW";
            Original[4] = "PERSONAC";
            Original[5] = "FRIDGELO";
            Original[6] = "TEMPSTIC";
            Original[7] = "FLI";
            Original[8] = "ISO9000";
            Original[9] = "VISION20";
        }

        /// <summary>
        /// Cycles through the 10 challenges as seed counts up, so the eleventh call gives 10 % 10 =
        /// 0. During hours divisible by 4, index 0 becomes 1, so challenge 0 is never sent then.
        /// </summary>
        protected int GetScrabledDataIndex()
        {
            int Index = seed++ % Original.Length;

            DateTime Now = DateTime.Now;
            if (Now.Hour % 4 == 0)
                if (Index == 0)
                    return 1;
                else
                    return Index;

            return Index;
        }
        /// <summary>
        /// Returns true without testing while fewer than Delay seconds have passed since the last
        /// test, or while a test is running. The first call always tests, because LastCheck starts
        /// at MinValue.
        /// </summary>
        public bool Check()
        {
            if ((DateTime.Now - LastCheck).TotalSeconds < Delay)
                return true;

            if (Checking)
                return true;

            Checking = true;

            bool Ret = Test();

            LastCheck = DateTime.Now;

            // Each completed test adds 3 seconds to the wait: 3, 6, and so on up to 60, where it
            // stays.
            if (Delay < 60)
                Delay += 3;

            Checking = false;

            return Ret;
        }
    }

    //* Secure Metric
    public class SecureMetric : Security
    {
        public int uid;
        [DllImport("SDX.dll")]
        private static extern int SDX_Find();

        [DllImport("SDX.dll")]
        private static extern int SDX_Open(int mode, int uid, ref int hid);

        [DllImport("SDX.dll")]
        private static extern void SDX_Close(int handle);

        [DllImport("SDX.dll")]
        private static extern int SDX_Read(int handle, int block_index, byte[] buffer512);

        [DllImport("SDX.dll")]
        private static extern int SDX_Transform(int handle, int len, byte[] bufferData);

        public SecureMetric(string Label, byte[,] Scrambled)
            : base(Label, Scrambled)
        { 
        }
        /// <summary>
        /// Any failure ends in false through the catch, including a Label that is not an integer or
        /// a Scrambled table that is too small.
        /// </summary>
        protected override bool Test()
        {
            try
            {
                if (SDX_Find() <= 0)
                    return false;

                int h = 0;
                uid = int.Parse(Label);
                int result = SDX_Open(1, uid, ref h);
                if (result < 0)
                    return false;

                int Index = GetScrabledDataIndex();

                // Characters are cast to bytes and the rest of the buffer is zero, so "FLI"
                // becomes three bytes followed by five zeros.
                byte[] buffer = new byte[8];
                for (int i = 0; i < Math.Min(Original[Index].Length, 8); i++)
                    buffer[i] = (byte)Original[Index][i];

                for (int i = Original[Index].Length; i < 8; i++)
                    buffer[i] = 0;

                // The device transforms the buffer in place, and the result is then compared byte
                // by byte with the expected row.
                if (SDX_Transform(result, 8, buffer) < 0)
                {
                    SDX_Close(result);
                    return false;
                }

                for (int i = 0; i < 8; i++)
                    if (buffer[i] != Scrambled[Index, i])
                    {
                        SDX_Close(result);
                        return false;
                    }

                SDX_Close(result);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns null on a failed test, a device error, or a Size above 2560. A Size of 0 gives
        /// an empty array.
        /// </summary>
        public override byte[] Read(int Size)
        {
            if (!Test())
                return null;

            try
            {
                if (Size > 256 * 10 || SDX_Find() <= 0)
                    return null;

                int h = 0;
                uid = int.Parse(Label);
                int result = SDX_Open(1, uid, ref h);
                if (result < 0)
                    return null;

                byte[] Output = new byte[Size];
                byte[] Temp = new byte[512];

                int x=0;
                // Reads at most 5 blocks of 512 bytes, which matches the 2560 limit. For example,
                // Size 700 takes all 512 bytes of block 0 and 188 bytes of block 1.
                for (int i = 0; i < 5 && x < Size; i++)
                {
                    if (SDX_Read(result, i, Temp) < 0)
                    {
                        SDX_Close(result);
                        return null;
                    }

                    for (int z = 0; x < Size && z < Temp.Length; z++)
                        Output[x++] = Temp[z];

                    if (x >= Size)
                        break;
                }

                SDX_Close(result);

                return Output;
            }
            catch (Exception)
            { 
            }

            return null;
        }
    }
}
