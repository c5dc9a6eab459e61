/*
 * Computes a 32-bit checksum for a proof-test result by adding its type, its date encoded as a
 * register value, the serial number and the result.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public abstract class PtResultPostman
    {
        public static uint CalculateChecksum(PtDeviceResult result, uint serialNo)
        {
            var data32 = new RegistersData32();

            data32.PutDate(result.Date);

            // Takes the 32-bit word at index 0 of the register data that PutDate filled.
            var dateValue = data32.GetUInt32(0);

            // In the default unchecked context, uint addition wraps modulo 2^32, so 0xFFFFFFFF + 2
            // gives 1.
            var checksum = (uint)result.Type + dateValue + serialNo + result.Result;
            
            return checksum & 0xffffffff;
        }
    }
}
