/*
 * Carries the new data quality to DataQualityChanged handlers. ParameterValue creates it after its
 * stored quality changes.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class ParameterDataQualityChangedEventArgs : EventArgs
    {
        public ParameterDataQualityChangedEventArgs(ParameterDataQuality dataQuality)
        {
            DataQuality = dataQuality;
        }

        public ParameterDataQuality DataQuality { get; }
    }
}
