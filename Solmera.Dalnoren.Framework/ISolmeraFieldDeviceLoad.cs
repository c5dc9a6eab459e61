using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// What the Solmera INI device file loader fills besides <see cref="IFieldDeviceLoad"/>: registers and 65k commands.
    /// </summary>
    public interface ISolmeraFieldDeviceLoad : IFieldDeviceLoad
    {
        IUnitConverter UnitConverter { get; }

        /// <summary>
        /// Each kind of register is keyed by its address in its own sorted map. This lets an input
        /// and a holding register have the same address.
        /// </summary>
        SortedDictionary<ushort, IParameter> InputRegisters { get; }

        SortedDictionary<ushort, IParameter> HoldingRegisters { get; }

        Dictionary<string, Solmera65kCommand> Solmera65kCommands { get; }

        IParameter GetParameter(string name);
    }
}
