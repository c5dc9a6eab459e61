/*
 * Holds the block parameter entries the data service looks up by name or index.
 */
using System.Collections.Generic;

namespace Solmera.Dalnoren.Fieldbus
{
    public class FieldbusFieldDeviceModel
    {
        public List<BlockParameterInfo> BlockParametersInfo { get; } = new List<BlockParameterInfo>();
    }
}
