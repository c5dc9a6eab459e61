/*
 * Checks HartUnitConverter's mapping of HART unit codes to UIP units and values, and that a Bind
 * resolves a parameter name against a FieldDeviceModel. Each test builds its own converter or
 * model, so no state is shared.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Hart;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    public class HartUnitAndBindTests
    {
        [Fact]
        public void HartUnitCodesConvertThroughTheUipUnits()
        {
            var converter = new HartUnitConverter(new CommonTemperatureConverter());

            Assert.Equal(UnitCode.CubicMeter, converter.ConvertProtocolUnitToUipUnit(43));
            // One unit of code 43, a cubic meter per the line above, gives 1000 liters; 6 is the
            // decimal precision of the comparison.
            Assert.Equal(1000.0, converter.ConvertValueToPresentationUnit(1.0, 43, UnitCode.Liter), 6);
            Assert.Equal(UnitType.Velocity, converter.GetProtocolUnitType(20));
            // Code 250 maps to no UIP unit.
            Assert.Equal(UnitCode.Unknown, converter.ConvertProtocolUnitToUipUnit(250));
        }

        [Fact]
        public void HartUnitCode32IsCelsiusAnd33Fahrenheit()
        {
            var converter = new HartUnitConverter(new CommonTemperatureConverter());

            Assert.Equal(UnitCode.Celsius, converter.ConvertProtocolUnitToUipUnit(32));
            Assert.Equal(UnitCode.Fahrenheit, converter.ConvertProtocolUnitToUipUnit(33));
            // 100 in code 32 (Celsius) gives 212 Fahrenheit: 100 * 9 / 5 + 32.
            Assert.Equal(212.0, converter.ConvertValueToPresentationUnit(100.0, 32, UnitCode.Fahrenheit), 6);
        }

        [Fact]
        public void BindExpressionNamesTheParameterAndTakesItsSize()
        {
            // A model with no device behind it, holding only the parameter the bind needs.
            var model = new FieldDeviceModel(null, null, null);
            model.AddParameter(new ParameterInfo("PM_Level", ParameterClass.Device, ParameterType.Float, 4),
                new ValueParameterValidation<float>(0, 100, 0));

            var bind = new Bind(0, "PM_Level");
            // CalculateVariable looks the name up in the model; Variable is then the model's own
            // parameter and Size its byte size, 4 for a float.
            bind.CalculateVariable(model);

            Assert.Same(model.GetParameter("PM_Level"), bind.Variable);
            Assert.Equal(4, bind.Size);
        }
    }
}
