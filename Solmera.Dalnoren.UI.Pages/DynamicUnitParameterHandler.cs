/*
 * Holds a page's dynamic-unit parameters keyed by dynamic parameter name and applies their unit
 * mappings against a ParameterCache. A parameter added without its own unit-type mapping receives
 * the one given to the constructor. Both UpdateUnitMapping overloads can first save the display
 * values that the cache marks as updated and write them back after remapping. This keeps edited
 * values from being lost when the units change underneath them.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class DynamicUnitParameterHandler
    {
        private readonly Dictionary<UnitType, UnitParameterPair> unitTypeMapping;

        public DynamicUnitParameterHandler(Dictionary<UnitType, UnitParameterPair> unitTypeMapping)
        {
            this.unitTypeMapping = unitTypeMapping;
            Parameters = new Dictionary<string, DynamicUnitParameter>();
        }

        public Dictionary<string, DynamicUnitParameter> Parameters { get; }

        /// <summary>
        /// A parameter whose dynamic name is already registered is ignored, and the first one keeps
        /// its mapping.
        /// </summary>
        public void AddParameter(DynamicUnitParameter parameter)
        {
            var key = parameter.DynamicParameter;
            if (!Parameters.ContainsKey(key))
            {
                Parameters.Add(key, parameter);
                if (Parameters[key].UnitTypeMapping == null)
                {
                    Parameters[key].UnitTypeMapping = unitTypeMapping;
                }
            }
        }

        public void UpdateUnitMapping(ParameterCache parameterCache, bool keepDisplayValue = false)
        {
            var updatedValuesMapping = new Dictionary<string, string>();

            // Values are saved only when the caller asks and the cache reports updates; otherwise
            // the dictionary stays empty and nothing is restored.
            if (parameterCache.HasValuesUpdated && keepDisplayValue)
            {
                GetUpdatedValues(parameterCache, ref updatedValuesMapping);
            }

            foreach (var parameter in Parameters.Values)
            {
                // Parameters whose dynamic or index name is absent from this cache are skipped.
                if (parameterCache.Parameters.ContainsKey(parameter.DynamicParameter) &&
                    parameterCache.Parameters.ContainsKey(parameter.IndexParameter))
                {
                    parameter.UpdateUnitMapping(parameterCache);
                }
            }

            if (updatedValuesMapping.Count > 0)
            {
                RestoreValues(parameterCache, updatedValuesMapping);
            }
        }

        /// <summary>
        /// Updates only the parameter whose dynamic name matches; unlike the other overload, it
        /// does not check that the names exist in the cache.
        /// </summary>
        public void UpdateUnitMapping(ParameterCache parameterCache, string parameterName, bool keepDisplayValue = false)
        {
            var updatedValuesMapping = new Dictionary<string, string>();

            if (parameterCache.HasValuesUpdated && keepDisplayValue)
            {
                GetUpdatedValues(parameterCache, ref updatedValuesMapping);
            }

            foreach (var parameter in Parameters.Values)
            {
                if (parameter.DynamicParameter == parameterName)
                {
                    parameter.UpdateUnitMapping(parameterCache);
                }
            }

            if (updatedValuesMapping.Count > 0)
            {
                RestoreValues(parameterCache, updatedValuesMapping);
            }
        }

        /// <summary>
        /// Records name and display text for each cache entry flagged DisplayValueUpdated; both
        /// callers pass a new empty dictionary, so Add never meets a duplicate key.
        /// </summary>
        private static void GetUpdatedValues(ParameterCache parameterCache,
            ref Dictionary<string, string> updatedValuesMapping)
        {
            foreach (var parameterPair in parameterCache.Parameters)
            {
                if (parameterPair.Value.DisplayValueUpdated)
                {
                    updatedValuesMapping.Add(parameterPair.Key, parameterPair.Value.DisplayValue);
                }
            }
        }

        /// <summary>
        /// Writes each saved text back through the cache indexer once the remapping has changed the
        /// units.
        /// </summary>
        private static void RestoreValues(ParameterCache parameterCache,
            IDictionary<string, string> updatedValuesMapping)
        {
            foreach (var keyValuePair in updatedValuesMapping)
            {
                parameterCache[keyValuePair.Key].DisplayValue = keyValuePair.Value;
            }
        }
    }
}
