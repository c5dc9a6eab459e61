namespace Solmera.Dalnoren.UI.Pages.ServiceTools
{
    /// <summary>
    /// Extension methods for the ParameterCache class
    /// </summary>
    public static class ParameterCacheHelper
    {
        /// <summary>
        /// Gets parameter value with unit if included.
        /// </summary>
        /// <param name="parameters">parameter cache</param>
        /// <param name="parameterName">parameter name</param>
        /// <returns>Value with units</returns>
        public static string GetParameterValueWithUnits(this ParameterCache parameters, string parameterName)
        {
            // DisplayUnit is dereferenced directly, so the cached entry must have a non-null unit.
            // The check is case-insensitive only for "NA"; "#" must match exactly.
            string displayUnit = parameters[parameterName].DisplayUnit;
            var allowDisplayUnit = (displayUnit.ToUpper().CompareTo("NA") == 0 || displayUnit.CompareTo("#") == 0);
            // For value text "12.5": unit "NA", "na" or "#" gives "12.5"; unit "m" gives "12.5 m",
            // joined by one space.
            return allowDisplayUnit ? parameters[parameterName].DisplayValueText : parameters[parameterName].DisplayValueText + " " + displayUnit;
        }
    }
}
