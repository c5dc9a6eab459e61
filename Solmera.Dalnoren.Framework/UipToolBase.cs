/*
 * Base for tools that receive a UipTools context through Init. UipTools stays null until Init is
 * called. Subclasses may override Init and Dispose(bool).
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class UipToolBase : IUipTool
    {
        protected UipTools UipTools { get; private set; }

        public virtual void Init(UipTools uipTools)
        {
            UipTools = uipTools;
        }

        /// <summary>
        /// Releases all resources used by this <see cref="UipToolBase"/>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose guard; the base class releases nothing else.
        /// </summary>
        private bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            disposed = true;
        }
    }
}
