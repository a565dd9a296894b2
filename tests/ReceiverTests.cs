/*
 * Tests the radio Receiver against the simulated receiver device and supplies two helpers for
 * other test classes: Find, which picks that device, and Hearing, which sets which loggers it
 * hears. The receiver test decodes packets, then switches to paired mode and checks that only the
 * paired logger's packets get through.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ProcessControlUnit;
using USBHID;
using Xunit;

namespace Tests
{
    public class ReceiverTests
    {
        public const string Name = "Radio receiver (Stand-in/Radio Receiver: RR0001)";

        public static USB_HID Find()
        {
            // Takes the first HID device whose name matches Name and whose product ID is 0xFDFB;
            // First throws if there is none.
            return USB_HID.getHidDevices().Select(USB_HID.getDeviceFile).First(h => h.ToString() == Name && h.getHidAttributes().ProductID == 0xFDFB);
        }

        /// <summary>
        /// A devices folder whose receiver hears the loggers given as receiver.txt lines.
        /// </summary>
        public static string Hearing(params string[] loggers)
        {
            // Gets a device folder without receiver.txt and writes the given lines as a new
            // receiver.txt. PCU_DEVICES then points at that folder and stays set until something
            // clears it.
            string folder = Devices.Without("receiver.txt");
            File.WriteAllLines(Path.Combine(folder, "receiver.txt"), loggers);
            Environment.SetEnvironmentVariable("PCU_DEVICES", folder);
            return folder;
        }

        [Fact]
        public void PacketsSplitOverReportsAreRebuiltAndUnpairedOnesDropped()
        {
            // Two packets of 36 bytes: the second spans two 63-byte reports.
            Hearing("1212345678 4660 2030-06-30 121.5", "1212345679 4661 2030-06-30 E7");
            Receiver radio = new Receiver(Find());
            // Pumps messages for up to 3 s until Handle reports at least the two packets heard.
            Assert.True(UI.Pump(() => radio.Handle() >= 2, 3000));
            Receiver.ReceiveRebuild first = (Receiver.ReceiveRebuild)radio.Inbox.Dequeue();
            Receiver.ReceiveRebuild second = (Receiver.ReceiveRebuild)radio.Inbox.Dequeue();
            Assert.Equal(4660, first.id);
            // The float at offset 19 is the heard 121.5 °C plus 273.15, that is, in kelvin.
            Assert.Equal(121.5 + 273.15, BitConverter.ToSingle(first.data, 19), 2);
            Assert.Equal(1212345679u, second.serial);
            Assert.Equal(7u, BitConverter.ToUInt32(second.data, 14));
            Assert.Equal(new DateTime(2030, 6, 30), second.expiry);

            // In paired mode, with only 4661 paired, a fresh 1.5 s of packets after the inbox is
            // cleared must all come from 4661; packets from 4660 are dropped.
            radio.Mode = Receiver.MODE.PAIRED;
            radio.Paired.Add(4661);
            radio.Inbox.Clear();
            UI.Pump(1500);
            radio.Handle();
            Assert.True(radio.Inbox.Count > 0);
            Assert.All(radio.Inbox.Cast<Receiver.ReceiveRebuild>(), rb => Assert.Equal(4661, rb.id));
            radio.Close();
            // Clears the variable so later tests use the default device set.
            Environment.SetEnvironmentVariable("PCU_DEVICES", null);
        }
    }
}
