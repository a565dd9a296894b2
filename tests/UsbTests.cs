/*
 * Checks the USB HID layer against the test devices. One test lists HID devices, picks the
 * receiver by vendor and product ID and checks its description. It then points PCU_DEVICES at the
 * folder Devices.Without returns and reopens the device, which must report no serial number. The
 * other test exchanges one connect packet over Devices.Link and checks the reply fields.
 */
using System.Linq;
using SolnoRel;
using USBHID;
using Xunit;

namespace Tests
{
    public class UsbTests
    {
        [Fact]
        public void HidDevicesAreListedAndMatchedByVendorAndProduct()
        {
            System.Environment.SetEnvironmentVariable("PCU_DEVICES", null);
            USB_HID receiver = USB_HID.getHidDevices().Select(USB_HID.getDeviceFile)
                .First(h => h.getHidAttributes().VendorID == 0x04D8 && h.getHidAttributes().ProductID == 0xFDFB);
            Assert.Equal("Radio receiver (Stand-in/Radio Receiver: RR0001)", receiver.ToString());

            System.Environment.SetEnvironmentVariable("PCU_DEVICES", Devices.Without("receiver.txt"));
            receiver.reopen();
            // PCU_DEVICES is cleared again so later tests see the default devices.
            Assert.Null(receiver.GetSerialNumberString());
            System.Environment.SetEnvironmentVariable("PCU_DEVICES", null);
        }

        [Fact]
        public void PacketRoundTripThroughTheUsbInterface()
        {
            communication link = Devices.Link();
            packetNET_CONNECT tx = new packetNET_CONNECT();
            packetNET_CONNECT rx = new packetNET_CONNECT();
            tx.command = packetNET_CONNECT.NET_CONNECT_DISCONNECT;
            link.exchangePacket(tx, rx, 1000);
            Assert.Equal(0x0101, rx.model);
            Assert.Equal(1212345678u, rx.serial);
            Assert.Equal(1, rx.source);
            link.getReaderPort().close();
        }
    }
}
