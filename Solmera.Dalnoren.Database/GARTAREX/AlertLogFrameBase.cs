/*
 * Gives the alert log readers a common shape: callers test EndOfFrame, inspect NextRecordId, then
 * call ReadNextRecord or SkipNextRecord.
 */
using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    internal abstract class AlertLogFrameBase
    {
        public virtual Boolean EndOfFrame
        {
            get;
        }

        public virtual UInt32 NextRecordId
        {
            get;
        }

        public abstract Trend ReadNextRecord(UipTools uipTools);

        public abstract void SkipNextRecord();
    }
}
