using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    internal class LiveLogFrame
    {
        public const Int64 RecordInterval = 300;

        public LiveLogFrame()
        {
        }
    }
}
