using Solmera.Dalnoren.Framework;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    /// <summary>
    /// Holds a fixed number of mappings, created once in the constructor, which derived classes
    /// fill in UpdateVariableData.
    /// </summary>
    public abstract class VariableMappingProvider 
    {
        public VariableMappingProvider() : this(4)
        {
        }

        public VariableMappingProvider(int count)
        {
            // A negative count falls back to the default 4 rather than 0, and counts above 10 are
            // capped at 10. A count of 0 is allowed and gives an empty list.
            if (count < 0)
            {
                Count = 4;
            }
            else if (count > 10)
            {
                Count = 10;
            }
            else
            {
                Count = count;
            }
            Variables = new List<VariableMapping>();
            for (int index = 0; index < Count; index++)
            {
                Variables.Add(new VariableMapping());
            }
        }

        public int Count { get; }
        public List<VariableMapping> Variables { get; }

        /// <summary>
        /// index must be below Count, or the list indexer throws. The mapping is reset in place,
        /// not replaced, so holders of a reference keep the same object.
        /// </summary>
        public void ClearVariableData(int index)
        {
            Variables[index].ValueParameter = null;
            Variables[index].StatusParameter = null;
            Variables[index].IsEnabled = false;
            Variables[index].MappingType = VariableMappingType.Bottom;
        }

        public void ClearVariableData()
        {
            for (int index = 0; index < Count; index++)
            {
                ClearVariableData(index);
            }
        }

        public abstract void UpdateVariableData(ParameterCache parameters);

        /// <summary>
        /// The Foundation Fieldbus block objects that are out of service (OOS), which the variables of a Fieldbus
        /// device's tank picture depend on.
        /// </summary>
        public enum BlockMode
        {
            /// <summary>
            /// No block object is out of service.
            /// </summary>
            NoFunctionBlockObjects = 0,

            /// <summary>
            /// The resource, measurement and transducer block objects are out of service.
            /// </summary>
            MeasurementTransducerFunctionBlockObjectsOutOfService = 1,
        }
    }
}
