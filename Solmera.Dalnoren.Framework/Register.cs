/*
 * A Parameter that also carries register info, which must be non-null. ParameterFactory builds it
 * through the internal constructor, and it disposes like a Parameter.
 */
namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Ties a parameter to a register
    /// </summary>
    public class Register : Parameter, IRegister
    {
        internal Register(IParameterInfo info, IParameterValidation validation, IRegisterInfo registerInfo,
            IParameterValue value, IParameterUnit unit, IParameterAccess access)
            : base(info, validation, value, unit, access)
        {
            // The base constructor runs first, so a null among the other parts is reported before
            // a null registerInfo.
            this.RegisterInfo = registerInfo ?? throw new System.ArgumentNullException("registerInfo");
        }

        /// <seealso cref="IRegister.RegisterInfo"/>
        public IRegisterInfo RegisterInfo { get; }
    }
}
