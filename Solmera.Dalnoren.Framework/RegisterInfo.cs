/*
 * Describes a register by type, address and access as fixed values; the copy constructor reads
 * them from any IRegisterInfo and throws on null, and ToString gives "address, type, access".
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class RegisterInfo : IRegisterInfo
    {
        public RegisterInfo(RegisterType registerType, ushort address, ushort access)
        {
            RegisterType = registerType;
            Address = address;
            Access = access;
        }

        public RegisterInfo(IRegisterInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            RegisterType = info.RegisterType;
            Address = info.Address;
            Access = info.Access;
        }

        public RegisterType RegisterType { get; }

        public ushort Address { get; }

        public ushort Access { get; }

        public override string ToString()
        {
            return (Address + ", " + RegisterType + ", " + Access);
        }
    }
}
