/*
 * Unit tests for PROCESS and F0Helper with no devices involved. They cover how lethality (F0)
 * accumulates as readings arrive, including readings that come out of order. They check that Save
 * and Load keep the fields, readings and extremes, and how F0Helper shows minutes and seconds.
 */
using System;
using System.IO;
using ProcessControlUnit;
using Xunit;

namespace Tests
{
    public class ProcessTests
    {
        [Fact]
        public void LethalitySumsAboveCutoffAndRefusesBelowMinimum()
        {
            PROCESS p = new PROCESS();
            p.Start();
            DateTime t0 = new DateTime(2026, 1, 1, 10, 0, 0);
            // The first reading has no interval before it, and 100 °C is below the cutoff, so its
            // F0 is 0.
            Assert.Equal(0, p.AddTemperature(t0, 100f, 7, t0, 3).F0);
            // Above the 110 °C cutoff: one minute at N = 121.11 adds 1, at N + Z adds 10.
            Assert.Equal(1, p.AddTemperature(t0.AddMinutes(1), 121.11f, 7, t0, 3).F0, 3);
            // The F0 kept on each reading is the running total: 1 from the first minute plus 10
            // from the second gives 11.
            Assert.Equal(11, p.AddTemperature(t0.AddMinutes(2), 131.11f, 7, t0, 3).F0, 3);
            // Below Minimum (40 °C): refused, nothing changes.
            Assert.Null(p.AddTemperature(t0.AddMinutes(3), 30f, 7, t0, 3));
            // Only the three accepted readings remain after the refused one.
            Assert.Equal(3, p.Temperatures.Count);
            Assert.Equal(11, p.F0, 3);
            Assert.Equal(131.11, p.TMax.Temperature, 2);
            // The 100 °C reading still counts for TMin: the cutoff only limits lethality, while
            // Minimum decides whether a reading is taken at all.
            Assert.Equal(100, p.TMin.Temperature, 2);
            // A reading that arrives late takes its place in time and the sum follows it.
            p.AddTemperature(t0.AddSeconds(90), 121.11f, 7, t0, 3);
            // The late reading is inserted at index 2, between the 1-minute and 2-minute readings.
            Assert.Equal(t0.AddSeconds(90), p.Temperatures[2].When);
            // Each interval is weighted by the reading at its end: 0 to 60 s at 121.11 gives 1, 60
            // to 90 s at 121.11 gives 0.5, and 90 to 120 s at 131.11 gives 0.5 × 10 = 5, for a
            // total of 6.5.
            Assert.Equal(1.5 + 0.5 * 10, p.F0, 3);
        }

        [Fact]
        public void SaveAndLoadKeepEveryField()
        {
            // Every field is given a value other than its default, so a field dropped by Save or
            // Load would fail the comparison below.
            PROCESS p = new PROCESS
            {
                Name = "Retort 1", Operator = "Ann", BatchNumber = "B7", NominalTemperature = 121, ValidationProgram = "VP",
                ReportNumber = "R9", ProductCode = "PC", Notes = "n", Rate = TimeSpan.FromSeconds(10), MaximumDuration = TimeSpan.FromHours(2),
                N = 120, Z = 9, Cutoff = 100, Minimum = 30, Target = 12, PreTarget = 2, ExportPath = "/tmp"
            };
            p.Start();
            p.AddTemperature(DateTime.Now, 110f, 1212345678, new DateTime(2030, 6, 30), 4660);
            p.AddTemperature(DateTime.Now.AddSeconds(10), 121f, 1212345678, new DateTime(2030, 6, 30), 4660);
            p.AddPressure(new PREAD(DateTime.Now, 2.5));
            p.Stop();
            string folder = Path.Combine(Path.GetTempPath(), "process-" + Guid.NewGuid().ToString("N"), "Data");
            // The Data folder sits inside a new GUID folder that does not exist yet, so success
            // here means Save created it.
            Assert.True(p.Save(folder));
            // Save writes a copy named after the process name and its start time in
            // yyyyMMddHHmmss, next to LastProcess.xml, which is loaded below.
            Assert.True(File.Exists(Path.Combine(folder, "Retort 1-" + p.Started.ToString("yyyyMMddHHmmss") + ".xml")));
            PROCESS q = PROCESS.Load(Path.Combine(folder, "LastProcess.xml"));
            // Only public value-type and string fields are compared by Equals; the reading lists
            // and extremes are reference types, so they are checked one by one after the loop.
            foreach (System.Reflection.FieldInfo f in typeof(PROCESS).GetFields())
                if (f.FieldType.IsValueType || f.FieldType == typeof(string))
                    Assert.True(Equals(f.GetValue(p), f.GetValue(q)), f.Name);
            Assert.Equal(p.Temperatures[1].F0, q.Temperatures[1].F0);
            Assert.Equal(p.TMax.Temperature, q.TMax.Temperature);
            Assert.Equal(2.5, q.Pressures[0].pressure);
            Assert.Equal(2.5, q.PMax.pressure);
            // Loading a file that does not exist yields null rather than an exception.
            Assert.Null(PROCESS.Load(Path.Combine(folder, "missing.xml")));
        }

        [Fact]
        public void F0HelperShowsMinutesAndSecondsAndCarriesRounding()
        {
            Assert.Equal("15:30", new F0Helper(15.5).ToString());
            // 59.9999 minutes leaves about 0.006 s short of 60, which rounds up to 60 seconds and
            // carries into the minutes, giving 60:00 and not 59:60.
            Assert.Equal("60:00", new F0Helper(59.9999).ToString());
            // Minutes are not folded into hours, so 125 minutes and 5 seconds shows as 125:05.
            Assert.Equal("125:05", new F0Helper(125 + 5 / 60.0).ToString());
            // Built from minutes and seconds, 2 min 30 s gives an F0 of 2.5, and turning 2.5 back
            // gives 30 seconds.
            F0Helper h = new F0Helper(2, 30);
            Assert.Equal(2.5, h.F0);
            Assert.Equal(30, new F0Helper(h.F0).Seconds);
        }
    }
}
