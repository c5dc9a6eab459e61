/*
 * Describes a field device model: its information, options, state and two unit converters, plus
 * string-keyed tables of unit, presentation-unit, refresh and forced-refresh relations and
 * commands. Input and holding register parameters are held in SortedDictionary maps, so
 * enumeration runs in ascending ushort key order.
 */
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    public interface IFieldDeviceModel
    {
        FieldDeviceInfo DeviceInformation { get; }
        IFieldDeviceOptions Options { get; }
        FieldDeviceState DeviceState { get; }
        IUnitConverter UnitConverter { get; }
        IUnitConverter RangeUnitConverter { get; }
        List<string> RangeUnitParameters { get; }
        Dictionary<string, UnitRelation> UnitRelations { get; }
        Dictionary<string, PresentationUnitRelation> PresentationUnitRelations { get; }
        Dictionary<string, RefreshRelation> RefreshRelations { get; }
        Dictionary<string, RefreshRelation> ForceRefreshRelations { get; }
        Dictionary<string, Solmera65kCommand> Solmera65kCommands { get; }
        SortedDictionary<ushort,IParameter> InputRegisters { get; }
        SortedDictionary<ushort,IParameter> HoldingRegisters { get; }
    }
}
