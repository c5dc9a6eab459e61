/*
 * Checks the parameter model. ParameterFactory picks a validation kind from the parameter type and
 * refuses an info paired with a validation of another kind. ParameterValue turns read and write
 * results into a value, time stamp, data quality and error status. A parameter's unit follows a
 * linked unit parameter or a constant text, and the validation classes check their limits and take
 * updates. Most tests build values through the two helpers, which feed a ReadResult into
 * SetDeviceValue the way a device read would.
 */
using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    public class ParameterTests
    {
        /// <summary>
        /// Builds a finished read of parameter "P" with a fixed time stamp; the completed-read test
        /// expects exactly this instant back as the value's Timestamp.
        /// </summary>
        private static ReadResult Read(object value, ReadStatus status)
        {
            var result = new ReadResult("P");
            result.SetResult(value, status, new DateTime(2024, 5, 17, 10, 0, 0));
            return result;
        }

        /// <summary>
        /// A value after one completed read, so it starts as Good with NoError and holds the given
        /// device value; the failure tests start from this state to show what a later failure
        /// keeps.
        /// </summary>
        private static ParameterValue GoodValue(object deviceValue)
        {
            var value = new ParameterValue();
            value.SetDeviceValue(Read(deviceValue, ReadStatus.Completed));
            return value;
        }

        [Theory]
        [InlineData(ParameterType.Undefined, typeof(ValueParameterValidation<object>))]
        [InlineData(ParameterType.Float, typeof(ValueParameterValidation<float>))]
        [InlineData(ParameterType.UnsignedInteger, typeof(ValueParameterValidation<uint>))]
        [InlineData(ParameterType.Ascii, typeof(StringParameterValidation))]
        [InlineData(ParameterType.Date, typeof(ValueParameterValidation<DateTime>))]
        [InlineData(ParameterType.Enumerated, typeof(ValueWithItemsParameterValidation<uint>))]
        public void CreateGivesEachTypeItsValidationKind(ParameterType type, Type validationType)
        {
            // Create by name and type builds the info itself; Ascii gets the string validation and
            // Enumerated the validation with items, while Undefined falls back to a value
            // validation over object.
            IParameter parameter = ParameterFactory.Create("PM_X", type);
            Assert.Equal(type, parameter.Info.ParameterType);
            Assert.IsType(validationType, parameter.Validation);
        }

        [Fact]
        public void MismatchedInfoAndValidationAreRefused()
        {
            var info = new ParameterInfo("PM_Mode", ParameterClass.Device, ParameterType.Enumerated, 4);
            // Enumerated expects a ValueWithItemsParameterValidation<uint>, so a plain value
            // validation over the same uint is still the wrong kind, and the factory throws
            // instead of building the parameter.
            Assert.Throws<ArgumentException>(() => ParameterFactory.Create(info, new ValueParameterValidation<uint>(0, 9, 0)));
        }

        [Fact]
        public void CompletedReadGivesGoodValueAndRaisesChange()
        {
            var value = new ParameterValue();
            var raised = new List<object>();
            value.DeviceValueChanged += (s, e) => raised.Add(e.NewValue);
            value.SetDeviceValue(Read(2.5f, ReadStatus.Completed));
            Assert.Equal(new object[] { 2.5f }, raised);
            Assert.Equal(new DateTime(2024, 5, 17, 10, 0, 0), value.Timestamp);
            Assert.Equal((ParameterDataQuality.Good, ParameterErrorStatus.NoError), (value.DataQuality, value.ErrorStatus));
        }

        [Theory]
        [InlineData(ReadStatus.Unknown, ParameterErrorStatus.CommunicationError)]
        [InlineData(ReadStatus.InvalidName, ParameterErrorStatus.InvalidName)]
        public void FailedReadKeepsValueAndReportsError(ReadStatus status, ParameterErrorStatus expected)
        {
            ParameterValue value = GoodValue(1u);
            int changes = 0;
            value.DeviceValueChanged += (s, e) => changes++;
            // A failed read carries no value. The test expects the earlier 1u to stay, no change
            // event, and the quality to drop to Uncertain. The read status is mapped to an error:
            // Unknown becomes CommunicationError and InvalidName stays InvalidName.
            value.SetDeviceValue(Read(null, status));
            Assert.Equal((1u, 0), (value.DeviceValue, changes));
            Assert.Equal((ParameterDataQuality.Uncertain, expected), (value.DataQuality, value.ErrorStatus));
        }

        [Theory]
        [InlineData(WriteStatus.NotSupported, ParameterErrorStatus.DeviceError)]
        [InlineData(WriteStatus.InvalidName, ParameterErrorStatus.InvalidName)]
        public void FailedWriteKeepsWrittenValueAndReportsError(WriteStatus status, ParameterErrorStatus expected)
        {
            var value = new ParameterValue();
            var written = new WriteResult("P", 7u);
            written.SetResult(7u, WriteStatus.Completed, DateTime.Now);
            // A completed WriteResult counts as a device value just like a read: the written 7u
            // becomes the value and the quality Good.
            value.SetDeviceValue(written);
            Assert.Equal(ParameterDataQuality.Good, value.DataQuality);
            var failed = new WriteResult("P", 8u);
            failed.SetResult(null, status, DateTime.Now);
            // The failed write asked for 8u, but the value stays at the last confirmed 7u;
            // NotSupported is reported as DeviceError.
            value.SetDeviceValue(failed);
            Assert.Equal(7u, value.DeviceValue);
            Assert.Equal((ParameterDataQuality.Uncertain, expected), (value.DataQuality, value.ErrorStatus));
        }

        [Fact]
        public void PlainValueSetKeepsInvalidNameAndRefusesNull()
        {
            var value = new ParameterValue();
            value.SetDeviceValue(Read(null, ReadStatus.InvalidName));
            // Setting a plain value replaces the number but leaves the quality and error of the
            // earlier failed read as they were.
            value.SetDeviceValue(3u);
            Assert.Equal(3u, value.DeviceValue);
            Assert.Equal((ParameterDataQuality.Uncertain, ParameterErrorStatus.InvalidName), (value.DataQuality, value.ErrorStatus));
            // The cast selects the object overload; null there throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => value.SetDeviceValue((object)null));
        }

        [Fact]
        public void InvalidateMakesGoodValueUncertain()
        {
            ParameterValue value = GoodValue(4u);
            var qualities = new List<ParameterDataQuality>();
            value.DataQualityChanged += (s, e) => qualities.Add(e.DataQuality);
            value.Invalidate();
            // Invalidate raises DataQualityChanged once, with Uncertain, and keeps the held value.
            Assert.Equal(ParameterDataQuality.Uncertain, Assert.Single(qualities));
            Assert.Equal(4u, value.DeviceValue);
        }

        [Fact]
        public void UnitFollowsTheUnitParameterOrFallsBackToConstantText()
        {
            IParameter unit = ParameterFactory.Create("PM_LengthUnit", ParameterType.Enumerated);
            IParameter level = ParameterFactory.Create("PM_Level", ParameterType.Float);
            int changes = 0;
            level.Unit.DeviceUnitChanged += (s, e) => changes++;
            level.Unit.ConstantUnit = "mA";
            Assert.Equal("mA", level.Unit.ToString());
            level.Unit.DeviceUnit = unit;
            Assert.Equal(ParameterUnitType.Enumerated, level.Unit.DeviceUnitType);
            unit.Value.SetDeviceValue(40u);
            // Setting the constant text, linking the enumerated unit parameter and changing that
            // parameter's value bring the count to 3.
            Assert.Equal(3, changes);
            level.Unit.DeviceUnit = ParameterFactory.Create("PM_Factor", ParameterType.Float);
            // A linked unit parameter of Float type gives the Value unit type, one of Enumerated
            // type gives Enumerated, and no linked parameter gives Constant.
            Assert.Equal(ParameterUnitType.Value, level.Unit.DeviceUnitType);
            level.Unit.DeviceUnit = null;
            unit.Value.SetDeviceValue(41u);
            Assert.Equal(ParameterUnitType.Constant, level.Unit.DeviceUnitType);
            // Relinking, unlinking and then changing the former unit parameter add only two more
            // events, for 5 in total.
            Assert.Equal(5, changes);
            // The constant text, which ToString shows when no unit parameter is linked, cannot be
            // null.
            Assert.Throws<ArgumentNullException>(() => level.Unit.ConstantUnit = null);
        }

        [Theory]
        [InlineData(0, 3, "abcd", "defaultValue")]
        [InlineData(2, 5, "a", "defaultValue")]
        [InlineData(5, 3, "abcd", "maxLength")]
        [InlineData(-1, 3, "", "minLength")]
        public void StringValidationRefusesBadLimits(int min, int max, string defaultValue, string paramName)
        {
            // The rows trace the checks. A default of 4 characters above a maximum of 3, or of 1
            // below a minimum of 2, is blamed on defaultValue. A minimum of 5 above a maximum of 3
            // is blamed on maxLength although its default "abcd" is too long as well, so the
            // limits are checked before the default. A minimum of -1 is blamed on minLength.
            var ex = Assert.Throws<ArgumentOutOfRangeException>(() => new StringParameterValidation(min, max, defaultValue));
            Assert.Equal(paramName, ex.ParamName);
        }

        [Fact]
        public void ValueValidationUpdateTakesOnlyTheSameKind()
        {
            var validation = new ValueParameterValidation<float>(0f, 10f, 1f);
            // An update from a validation of another element type is refused with false and
            // changes nothing, as the unchanged maximum of 10 shows.
            Assert.False(validation.Update(new ValueParameterValidation<uint>(5, 6, 5)));
            Assert.Equal(10f, validation.MaxValue);
            Assert.True(validation.Update(new ValueParameterValidation<float>(-5f, 5f, 2f)));
            Assert.Equal(new[] { -5f, 5f, 2f }, new[] { validation.MinValue, validation.MaxValue, validation.DefaultValue });
        }

        [Fact]
        public void ItemsValidationUpdateCopiesItemsAndNotifies()
        {
            var oldItems = new List<ParameterValidationEntry<uint>> { new ParameterValidationEntry<uint>(1, "Auto") };
            var validation = new ValueWithItemsParameterValidation<uint>(0, 5, 1, oldItems);
            var changed = new List<string>();
            validation.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // A plain value validation is accepted here, but the current item list instance is
            // kept and no PropertyChanged is raised at all.
            Assert.True(validation.Update(new ValueParameterValidation<uint>(0, 3, 0)));
            Assert.Same(oldItems, validation.Items);
            Assert.Empty(changed);
            var newItems = new List<ParameterValidationEntry<uint>> { new ParameterValidationEntry<uint>(2, "Manual") };
            Assert.True(validation.Update(new ValueWithItemsParameterValidation<uint>(0, 9, 2, newItems)));
            Assert.Equal("Items", Assert.Single(changed));
            // An update with items raises a single PropertyChanged for "Items" and stores a copy
            // of the new list, not the caller's instance.
            Assert.NotSame(newItems, validation.Items);
            Assert.Equal("Manual", Assert.Single(validation.Items).Name);
        }
    }
}
