/*
 * Plain data holder for one proof-test result: its type, date and numeric result.
 */
using System;

namespace Solmera.Dalnoren.UI.Pages
{
    public class PtDeviceResult
    {
        public PtType Type { get; set; }
        public DateTime Date { get; set; }
        public uint Result { get; set; }
    }
}
