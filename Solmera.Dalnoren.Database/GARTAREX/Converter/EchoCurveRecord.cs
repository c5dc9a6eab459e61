using System;
using System.Collections.Generic;
using System.Linq;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
    /// <summary>
    /// Echo curve record
    /// </summary>
    public class EchoCurveRecord : TrendRecord
    {
        // Internal
        private int signalID = 0;
        private int signalLen = 0;
        private bool locked = false;
        private double binToDist = 0;
        private double zeroDist = 0;
        private double minDistance = 0;
        private double maxDistance = 0;
        private double scalingFactor = 0;
        private double scalingOffset = 0;
        /// <summary>
        /// The amplitude and distance arrays are parallel: each distance entry is the distance for
        /// the amplitude at the same index.
        /// </summary>
        private double[] ampl = null;       // Amplitudes array
        private double[] dist = null;       // Distances array

        /// <summary>
        /// Constructor
        /// </summary>
        public EchoCurveRecord(double trendValue, DateTime trendTime, DataLogRecord record)
            : base(trendValue, trendTime, record)
        {
        }

        /// <summary>
        /// Gets or sets signal id.
        /// </summary>
        public int SignalID
        {
            get { return signalID; }
            set { signalID = value; }
        }

        /// <summary>
        /// Gets or sets signal length.
        /// </summary>
        public int SignalLength
        {
            get { return signalLen; }
            set { signalLen = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating lock is locked.
        /// </summary>
        public bool IsLocked
        {
            get { return locked; }
            set { locked = value; }
        }

        /// <summary>
        /// Gets or sets time bin to distance ratio.
        /// </summary>
        public double BinToDist
        {
            get { return binToDist; }
            set { binToDist = value; }
        }

        /// <summary>
        /// Gets or sets basic zero distance value.
        /// </summary>
        public double ZeroDist
        {
            get { return zeroDist; }
            set { zeroDist = value; }
        }

        /// <summary>
        /// Gets or sets minimum distance reported from radar.
        /// </summary>
        public double MinDistance
        {
            get { return minDistance; }
            set { minDistance = value; }
        }

        /// <summary>
        /// Gets or sets maximum distance reported from radar.
        /// </summary>
        public double MaxDistance
        {
            get { return maxDistance; }
            set { maxDistance = value; }
        }

        /// <summary>
        /// Gets or sets scaling factor multiplier
        /// </summary>
        public double ScalingFactor
        {
            get { return scalingFactor; }
            set { scalingFactor = value; }
        }

        /// <summary>
        /// Gets or sets scaling offset(y-intercept)
        /// </summary>
        public double ScalingOffset
        {
            get { return scalingOffset; }
            set { scalingOffset = value; }
        }

        /// <summary>
        /// Trend record amplitudes array
        /// </summary>
        public double[] Amplitudes
        {
            get { return ampl; }
            set { ampl = value; }
        }

        /// <summary>
        /// Trend record distances array
        /// </summary>
        public double[] Distances
        {
            get { return dist; }
            set { dist = value; }
        }

        /// <summary>
        /// Get detailed description of record if log
        /// </summary>
        public String ToString()
        {
            return String.Format("EchoCurveRecord: {0}", base.ToString());
        }

        /// <summary>
        /// Builds a synthetic curve: noise in [0, ampl), evenly spaced distances, and then peaksNum
        /// + 1 peaks, because the loop uses &lt;=. Random.Next throws unless peakAmpl &gt;= ampl
        /// and length &gt;= peakWidth.
        /// </summary>
        public void Simulate(double level,
            uint length = 1000, uint peaksNum = 2u,
            uint ampl = 20u, uint peakAmpl = 1000u, uint peakWidth = 16u,
            double step = 0.025, double startDist = 0)
        {
            // Array.Resize allocates the array when it is null. Every kept value is overwritten
            // below.
            Array.Resize<double>(ref this.ampl, (int)length);
            Array.Resize<double>(ref this.dist, (int)length);

            Random rnd = new Random();

            // Scalings
            this.Level = level;

            // Generate noise signal
            for (int i = 0; i < length; i++)
            {
                this.ampl[i] = rnd.Next(0, (int)ampl);
                this.dist[i] = i * step + startDist;

            }

            Peaks = new List<TrackedEchoInfo>() { };

            // Generate random peaks
            int cls = 0;
            for (uint nPeak = 0; nPeak <= peaksNum; ++nPeak)
            {
                double hgh;
                int idx;
                if (nPeak == 0)
                {
                    hgh = (int)peakAmpl;
                    idx = 0;
                    // The surface peak goes at the first distance >= length * step - level. For
                    // example, 1000 * 0.025 - 5 gives 20, which is index 800 when startDist is 0.
                    // If no distance qualifies, idx ends at length and no peak is added.
                    for (; idx < length; idx++)
                    {
                        if (this.dist[idx] >= (length * step - level))
                        {
                            cls = (int)PeakClassification.Surface;
                            break;
                        }
                    }
                }
                else
                {
                    hgh = rnd.Next((int)ampl, (int)peakAmpl);
                    idx = rnd.Next(0, (int)(length - peakWidth));
                    // Draws a class from 0 to 8 and turns Surface into DoubleBounce, so only the
                    // first peak is ever Surface.
                    cls = new Random(DateTime.Now.Millisecond + (int)nPeak).Next(0, 9);
                    if (cls == (int)PeakClassification.Surface)
                    {
                        cls = (int)PeakClassification.DoubleBounce;
                    }
                }

                for (int i = idx; (i < idx + peakWidth) && (i < length); i++)
                {
                    // Peaks are added on top of the noise, so overlapping peaks stack.
                    this.ampl[i] += hgh;
                }

                // The reported peak sits at the centre of its window and is skipped when that
                // centre falls past the end.
                if (idx + (peakWidth / 2) < length)
                {
                    var peak = new TrackedEchoInfo()
                    {
                        Amplitude = this.ampl[idx + (int)(peakWidth / 2)],
                                    Distance = this.dist[idx + (int)(peakWidth / 2)],
                                    Class = (uint)cls
                    };
                    Peaks.Add(peak);
                }
            }

            // An identity scaling, so the amplitudes are used as generated.
            scalingFactor = 1;
            scalingOffset = 0;
        }
    }
}
