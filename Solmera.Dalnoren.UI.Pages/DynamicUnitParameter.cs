/*
 * Describes one parameter whose unit depends on the value of another, index, parameter, and
 * applies that dependency. UpdateUnitMapping reads the index parameter's display value from a
 * ParameterCache and looks it up in IndexMapping. It then copies the entry's device unit,
 * presentation unit and resolved constant-unit text onto the dynamic parameter.
 * GetRemappedIndexMapping builds a copy of the mapping that refers to other unit parameters.
 * UnitTypeMapping can be filled in after construction by the owning handler.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class DynamicUnitParameter
    {
        public DynamicUnitParameter(string dynamicParameter, string indexParameter,
            Dictionary<uint, DynamicUnitParameterInfo> indexMapping,
            Dictionary<UnitType, UnitParameterPair> unitTypeMapping = null)
        {
            DynamicParameter = dynamicParameter;
            IndexParameter = indexParameter;
            IndexMapping = indexMapping;
            UnitTypeMapping = unitTypeMapping;
        }

        public string DynamicParameter { get; }
        public string IndexParameter { get; }
        public Dictionary<uint, DynamicUnitParameterInfo> IndexMapping { get; }
        public Dictionary<UnitType, UnitParameterPair> UnitTypeMapping { get; internal set; }

        /// <summary>
        /// Returns with the current units unchanged when the index display value is not an unsigned
        /// integer, such as "3.5" or empty, or has no IndexMapping entry; a display value of "2"
        /// selects IndexMapping[2].
        /// </summary>
        public void UpdateUnitMapping(ParameterCache parameterCache)
        {
            var parseSuccess = uint.TryParse(parameterCache[IndexParameter].DisplayValue, out var value);
            if (!parseSuccess)
                return;

            var unitIndexParameter = parameterCache[DynamicParameter];
            if (!IndexMapping.ContainsKey(value))
                return;

            var unitInfo = IndexMapping[value];
            unitIndexParameter.DeviceParameter.Unit.DeviceUnit = unitInfo.DeviceUnit;
            unitIndexParameter.PresentationUnit = unitInfo.PresentationUnit;
            // A null or empty constant unit clears the text; any other value is treated as a
            // resource key and looked up through ResourceManager.
            unitIndexParameter.DeviceParameter.Unit.ConstantUnit = string.IsNullOrEmpty(unitInfo.ConstantUnit)
                ? string.Empty
                : ResourceManager.FindString(unitInfo.ConstantUnit);

            // The second test runs only for UnitPair entries, and UnitTypeMapping must not be null
            // for them. For a matching type, the device values of the shared unit parameters are
            // copied into the entry's own unit parameters.
            if (unitInfo.DeviceUnitType == ParameterUnitType.UnitPair && UnitTypeMapping.ContainsKey(unitInfo.UnitType))
            {
                var unitPair = UnitTypeMapping[unitInfo.UnitType];

                unitInfo.DeviceUnit.Value.SetDeviceValue(unitPair.DeviceUnit.Value.DeviceValue);
                unitInfo.PresentationUnit.Value.SetDeviceValue(unitPair.PresentationUnit.Value.DeviceValue);
            }
        }

        /// <summary>
        /// Keeps every key, unit type, device unit type and constant unit. A non-null unit
        /// reference is replaced by the given parameter, and an entry that had no device or
        /// presentation unit still has none.
        /// </summary>
        public Dictionary<uint, DynamicUnitParameterInfo> GetRemappedIndexMapping(IParameter deviceUnit,
            IParameter presentationUnit)
        {
            var remappedIndexMapping = new Dictionary<uint, DynamicUnitParameterInfo>();
            foreach (var keyValuePair in IndexMapping)
            {
                var unitInfo = keyValuePair.Value;

                var remappedDeviceUnit = unitInfo.DeviceUnit != null ? deviceUnit : null;
                var remappedPresentationUnit = unitInfo.PresentationUnit != null ? presentationUnit : null;

                remappedIndexMapping.Add(keyValuePair.Key,
                    new DynamicUnitParameterInfo(unitInfo.DeviceUnitType, unitInfo.UnitType, remappedDeviceUnit,
                        remappedPresentationUnit, unitInfo.ConstantUnit));
            }

            return remappedIndexMapping;
        }
    }
}
