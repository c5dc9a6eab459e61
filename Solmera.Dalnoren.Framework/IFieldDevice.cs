using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// A field device: its parameters and the reading and writing of them.
    /// </summary>
    public interface IFieldDevice
    {
        FieldDeviceInfo DeviceInformation { get; }

        IFieldDeviceOptions Options { get; }

        IParameter GetParameter(string name);

        Dictionary<string, IParameter> GetAllParameters();

        /// <summary>
        /// This follows the IAsyncResult pattern: callback and asyncState come back with the result
        /// once the read completes.
        /// </summary>
        IAsyncResult BeginReadParameters(List<string> parameters, QueuePriority priority, AsyncCallback callback, object asyncState);

        IAsyncResult BeginWriteParameters(List<WriteSpecifier> parameters, QueuePriority priority, AsyncCallback callback, object asyncState);
    }
}
