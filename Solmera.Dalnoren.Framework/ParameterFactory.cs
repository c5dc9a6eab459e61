/*
 * Builds parameters and registers either from a name and type or from parts supplied by the
 * caller. The shorter overloads chain into the fuller ones. A name becomes a Local ParameterInfo
 * plus a default validation for its type, and then new ParameterValue, ParameterUnit and
 * ParameterAccess objects are added. The full overloads check that every part is non-null and that
 * the validation class fits the parameter type. They then construct a Parameter, or a Register
 * when register info is given. A type with no default validation ends in an ArgumentNullException
 * for validation at the end of the chain.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public static class ParameterFactory
    {
        public static IParameter Create(string parameterName)
        {
            // An Undefined type pairs with a ValueParameterValidation<object> whose bounds and
            // default are all null.
            return Create(parameterName, ParameterType.Undefined);
        }

        public static IParameter Create(string parameterName, ParameterType parameterType)
        {
            IParameterInfo info = CreateInfo(parameterName, parameterType);
            // CheckInfoValidationMatch later accepts this validation because both switches map
            // each type to the same validation class.
            IParameterValidation validation = CreateValidation(parameterType);

            return Create(info, validation);
        }

        public static IParameter Create(IParameterInfo info, IParameterValidation validation)
        {
            // Checked here because info.ParameterType is read just below. Validation is checked
            // later, in ValidateParameterArguments.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The three create helpers ignore the type and each returns a new default object.
            IParameterValue value = CreateValue(info.ParameterType);
            IParameterUnit unit = CreateUnit(info.ParameterType);
            IParameterAccess access = CreateAccess(info.ParameterType);

            return Create(info, validation, value, unit, access);
        }

        public static IParameter Create(IParameterInfo info, IParameterValidation validation, IRegisterInfo registerInfo)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            IParameterValue value = CreateValue(info.ParameterType);
            IParameterUnit unit = CreateUnit(info.ParameterType);
            IParameterAccess access = CreateAccess(info.ParameterType);

            return Create(info, validation, registerInfo, value, unit, access);
        }

        public static IParameter Create(IParameterInfo info, IParameterValidation validation, IParameterValue value, 
            IParameterUnit unit, IParameterAccess access)
        {
            ValidateParameterArguments(info, validation, value, unit, access);

            return new Parameter(info, validation, value, unit, access);
        }

        public static IParameter Create(IParameterInfo info, IParameterValidation validation, IRegisterInfo registerInfo,
            IParameterValue value, IParameterUnit unit, IParameterAccess access)
        {
            // registerInfo is checked before the shared checks, so its null is reported even when
            // other arguments are also null.
            if (registerInfo == null)
            {
                throw new ArgumentNullException("registerInfo");
            }

            ValidateParameterArguments(info, validation, value, unit, access);

            return new Register(info, validation, registerInfo, value, unit, access);
        }

        private static void ValidateParameterArguments(IParameterInfo info, IParameterValidation validation,
            IParameterValue value, IParameterUnit unit, IParameterAccess access)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            if (validation == null)
            {
                throw new ArgumentNullException("validation");
            }

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (unit == null)
            {
                throw new ArgumentNullException("unit");
            }

            if (access == null)
            {
                throw new ArgumentNullException("access");
            }

            // The validation class must fit the type. For example, a Float info paired with a
            // ValueParameterValidation<double> throws ArgumentException.
            if (!CheckInfoValidationMatch(info, validation))
            {
                throw new ArgumentException("info should match validation.");
            }
        }

        private static bool CheckInfoValidationMatch(IParameterInfo info, IParameterValidation validation)
        {
            bool isCompatible = false;

            switch (info.ParameterType)
            {
                case ParameterType.Undefined:
                    // The is test accepts subclasses too. A
                    // ValueWithItemsParameterValidation<uint> therefore passes the UnsignedInteger
                    // check, because it derives from ValueParameterValidation<uint>.
                    isCompatible = validation is ValueParameterValidation<object>;
                    break;

                case ParameterType.Float:
                    isCompatible = validation is ValueParameterValidation<float>;
                    break;

                case ParameterType.UnsignedInteger:
                    isCompatible = validation is ValueParameterValidation<uint>;
                    break;

                case ParameterType.Ascii:
                case ParameterType.PackedAscii:
                case ParameterType.ReverseAscii:
                    isCompatible = validation is StringParameterValidation;
                    break;

                case ParameterType.Date:
                    isCompatible = validation is ValueParameterValidation<DateTime>;
                    break;

                case ParameterType.Enumerated:
                case ParameterType.Bitfield:
                    isCompatible = validation is ValueWithItemsParameterValidation<uint>;
                    break;
            }

            // Any type not named in the switch leaves isCompatible false, which leads to the
            // ArgumentException.
            return isCompatible;
        }

        private static IParameterInfo CreateInfo(string parameterName, ParameterType parameterType)
        {
            // Name-based parameters are always Local, with the fixed value 4 as the last argument.
            return new ParameterInfo(parameterName, ParameterClass.Local, parameterType, 4);
        }

        private static IParameterValidation CreateValidation(ParameterType parameterType)
        {
            IParameterValidation validation;

            switch (parameterType)
            {
                case ParameterType.Undefined:
                    // With all three values null, GetDefaultValue on this validation returns null.
                    validation = new ValueParameterValidation<object>(null, null, null);
                    break;

                case ParameterType.Float:
                    // The full float range is allowed, with a default of 0.
                    validation = new ValueParameterValidation<float>(float.MinValue, float.MaxValue, 0);
                    break;

                case ParameterType.UnsignedInteger:
                    validation = new ValueParameterValidation<uint>(uint.MinValue, uint.MaxValue, 0);
                    break;

                case ParameterType.Ascii:
                case ParameterType.PackedAscii:
                case ParameterType.ReverseAscii:
                    // Any length from 0 to int.MaxValue is allowed. The empty default is accepted
                    // by the StringParameterValidation constructor because length 0 lies within
                    // that range.
                    validation = new StringParameterValidation(0, int.MaxValue, string.Empty);
                    break;

                case ParameterType.Date:
                    validation = new ValueParameterValidation<DateTime>(DateTime.MinValue, DateTime.MaxValue,
                        new DateTime());
                    break;

                case ParameterType.Enumerated:
                case ParameterType.Bitfield:
                    // Enumerated and bitfield validations start with an empty item list.
                    validation = new ValueWithItemsParameterValidation<uint>(uint.MinValue, uint.MaxValue, 0,
                        new System.Collections.Generic.List<ParameterValidationEntry<uint>>());
                    break;

                default:
                    // Returning null makes the later argument check throw ArgumentNullException
                    // for validation.
                    validation = null;
                    break;
            }

            return validation;
        }

        private static IParameterValue CreateValue(ParameterType parameterType)
        {
            // Every call returns a new object, so no two parameters share value state.
            return new ParameterValue();
        }

        private static IParameterUnit CreateUnit(ParameterType parameterType)
        {
            return new ParameterUnit();
        }

        private static IParameterAccess CreateAccess(ParameterType parameterType)
        {
            return new ParameterAccess();
        }
    }
}
