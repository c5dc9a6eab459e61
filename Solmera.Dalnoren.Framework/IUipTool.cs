using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// A tool registered in the <see cref="UipTools.CustomTools"/>.
    /// </summary>
    public interface IUipTool : IDisposable
    {
        /// <summary>
        /// Receives the UipTools instance the tool works with. Dispose releases what the tool
        /// holds.
        /// </summary>
        void Init(UipTools uipTools);
    }
}
