/*
 * Carries the record id that an alert log read starts from; only the constructor sets it.
 */
using System;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    internal class AlertLogReadRequestInfo
    {
        public AlertLogReadRequestInfo(Int64 startRecordId)
        {
            this.RecordId = startRecordId;
        }

        public Int64 RecordId { get; private set; }
    }
}
