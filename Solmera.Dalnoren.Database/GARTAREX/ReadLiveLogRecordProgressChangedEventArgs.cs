/*
 * Event data that carries a progress value for reading live log records; the value is stored as
 * given, with no range check.
 */
using System;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class ReadLiveLogRecordProgressChangedEventArgs : EventArgs
    {
        private readonly double progress;

        public ReadLiveLogRecordProgressChangedEventArgs(double progress)
        {
            this.progress = progress;
        }

        public double Progress => this.progress;
    }
}
