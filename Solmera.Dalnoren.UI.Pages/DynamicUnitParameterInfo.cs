using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Groups what is needed to resolve a value's unit: how the unit is given, the unit type, the
    /// device and presentation unit parameters, and an optional fixed unit text. All values are set
    /// once here and never change.
    /// </summary>
    public class DynamicUnitParameterInfo
    {
        /// <summary>
        /// Stores the arguments as given; none is checked for null.
        /// </summary>
        public DynamicUnitParameterInfo(ParameterUnitType deviceUnitType, UnitType unitType, IParameter deviceUnit,
            IParameter presentationUnit, string constantUnit)
        {
            DeviceUnitType = deviceUnitType;
            UnitType = unitType;
            DeviceUnit = deviceUnit;
            PresentationUnit = presentationUnit;
            ConstantUnit = constantUnit;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicUnitParameterInfo"/> class without a constant unit.
        /// </summary>
        /// <param name="deviceUnitType">How the unit is given.</param>
        /// <param name="unitType">The unit type of the value.</param>
        /// <param name="deviceUnit">The device unit parameter, or null.</param>
        /// <param name="presentationUnit">The presentation unit parameter, or null.</param>
        public DynamicUnitParameterInfo(ParameterUnitType deviceUnitType, UnitType unitType, IParameter deviceUnit,
            IParameter presentationUnit)
            : this(deviceUnitType, unitType, deviceUnit, presentationUnit, null)
        {
        }

        public ParameterUnitType DeviceUnitType { get; }
        public UnitType UnitType { get; }
        public IParameter DeviceUnit { get; }
        public IParameter PresentationUnit { get; }
        public string ConstantUnit { get; }
    }
}
