using System;
using System.Collections.Generic;
using System.IO;
using SolnoRel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The stand-in devices live for the whole test run; a test that needs other input points
    /// PCU_DEVICES at a folder of its own.
    /// </summary>
    public static class Devices
    {
        public static readonly string Default = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices");

        /// <summary>
        /// A folder holding the default input files but those named.
        /// </summary>
        public static string Without(params string[] files)
        {
            string folder = Path.Combine(Path.GetTempPath(), "pcu-devices-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Default))
                if (Array.IndexOf(files, Path.GetFileName(file)) < 0)
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return folder;
        }

        /// <summary>
        /// The docked logger through the USB disk interface, as Start's timer finds it.
        /// </summary>
        public static communication Link()
        {
            Environment.SetEnvironmentVariable("PCU_DEVICES", null);
            deviceUSB2 reader = new deviceUSB2();
            string[] found = reader.listDevices();
            Assert.Single(found);
            Assert.True(reader.open(found[0], 9600));
            communication link = new communication();
            link.setReaderPort(reader);
            return link;
        }
    }
}
