using System.Collections.Generic;
using System.Management;

namespace SolnoRel
{
    /// <summary>
    /// A serial port as Windows lists it: Name is the port ("COM5"), Description its caption.
    /// </summary>
    public class COMPortInfo
    {
        public string Name;
        public string Description;

        public static List<COMPortInfo> GetCOMPortsInfo()
        {
            List<COMPortInfo> ports = new List<COMPortInfo>();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_PnPEntity WHERE Caption LIKE '%(COM%'"))
                foreach (ManagementObject mo in searcher.Get())
                {
                    string caption = mo["Caption"].ToString();
                    // LastIndexOf takes the last "(COM" in the caption, so earlier brackets in a
                    // device name are skipped. Example: "USB Serial Port (COM5)" gives Name
                    // "COM5".
                    int open = caption.LastIndexOf("(COM");
                    int close = caption.IndexOf(')', open);
                    // IndexOf returns -1 when no ')' follows the port, and such a caption is left
                    // out of the list.
                    if (close > open)
                        ports.Add(new COMPortInfo { Name = caption.Substring(open + 1, close - open - 1), Description = caption });
                }
            return ports;
        }
    }
}
