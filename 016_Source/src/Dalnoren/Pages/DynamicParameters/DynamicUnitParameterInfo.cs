using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class DynamicUnitParameterInfo
    {
        public DynamicUnitParameterInfo(ParameterUnitType deviceUnitType, UnitType unitType, IParameter deviceUnit,
            IParameter presentationUnit, string constantUnit)
        {
            DeviceUnitType = deviceUnitType;
            UnitType = unitType;
            DeviceUnit = deviceUnit;
            PresentationUnit = presentationUnit;
            ConstantUnit = constantUnit;
        }

        public ParameterUnitType DeviceUnitType { get; }
        public UnitType UnitType { get; }
        public IParameter DeviceUnit { get; }
        public IParameter PresentationUnit { get; }
        public string ConstantUnit { get; }
    }
}
