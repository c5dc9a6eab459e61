/*
 * Event data that carries the Trend that was added; the reference is stored as given, without a
 * null check.
 */
using System;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class TrendItemAddedEventArgs : EventArgs
    {
        private readonly Trend trend;

        public TrendItemAddedEventArgs(Trend trend)
        {
            this.trend = trend;
        }

        public Trend Trend => this.trend;
    }
}
