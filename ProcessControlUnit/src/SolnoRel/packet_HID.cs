/*
 * Declares a device's byte-level transport contract, which opens a device by index at a baud rate
 * and sends and receives single bytes with bool success results. Two structs are laid out for
 * passing to native code.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Security.Cryptography;
using System.Management;
using USBHID;



namespace SolnoRel
{
    public interface device
    {
        string[] listDevices();

        bool open(int device, uint baud);
        bool close();

        bool putByte(byte b);
        bool getByte(ref byte b);
        bool flush();
        bool synchronize();
        bool signal(bool on);

        bool GetSerialNumber(out string s);
    }

}


namespace USBHID
{
    /// <summary>
    /// Sequential layout keeps the fields in their declared order when marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SP_DEVICE_INTERFACE_DETAIL_DATA
    {
        public int cbSize;
        public short DevicePath;
    }

    public struct PeekMsg
    {
        public IntPtr hWnd;
        public uint msg;
        public IntPtr wParam;
        public IntPtr lParam;
        public uint time;
        public Point p;
    }

}
