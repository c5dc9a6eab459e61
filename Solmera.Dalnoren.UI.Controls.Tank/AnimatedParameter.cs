/*
 * Moves a double value linearly from where it currently is toward a target over a set duration,
 * after an optional delay. Animate records the target and the time window, and Update then
 * recomputes Value from a timestamp. Value changes only inside Update, so a caller must keep
 * calling Update until IsFinished is true. The window starts from DateTime.Now, so the timestamps
 * given to Update are compared against local wall-clock time.
 */
using System;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    internal class AnimatedParameter
    {
        private double startValue;
        private double finalValue;
        private double currentValue;

        private DateTime animationStartTime;
        private DateTime animationEndTime;

        private double animationDurationInSeconds;
        private double animationDelayInSeconds;

        private bool isFinished = true;


        public AnimatedParameter(double value = 0.0)
        {
            this.startValue = value;
            this.finalValue = value;
            this.currentValue = value;
        }


        public double Value { get { return this.currentValue; } }
        public double FinalValue { get { return this.finalValue; } }

        public DateTime AnimationStartTime { get { return this.animationStartTime; } }
        public double AnimationDurationInSeconds { get { return this.animationDurationInSeconds; } }
        public double AnimationDelayInSeconds { get { return this.animationDelayInSeconds; } }

        public bool IsFinished { get { return this.isFinished; } }


        public void Set(double value)
        {
            this.Animate(value, -1.0, -1.0);
        }
        public void Animate(double value, double duration = Double.NaN, double delay = Double.NaN)
        {
            // A duration or delay that is NaN, zero or negative becomes zero; Set passes -1 for
            // both, so it always gets zeros here.
            this.animationDurationInSeconds = (!Double.IsNaN(duration) && duration > 0.0) ? duration : 0.0;
            this.animationDelayInSeconds = (!Double.IsNaN(delay) && delay > 0.0) ? delay : 0.0;

            // A NaN target, or the same target as before, leaves a running animation alone,
            // although the duration and delay fields above have already been overwritten.
            if (!Double.IsNaN(value) && value != this.finalValue)
            {
                // Starting from currentValue rather than the old startValue lets a new target set
                // mid-animation continue smoothly from the value already reached.
                this.startValue = this.currentValue;
                this.finalValue = value;
                this.isFinished = false;

                this.animationStartTime = DateTime.Now + TimeSpan.FromSeconds(this.animationDelayInSeconds);
                this.animationEndTime = this.animationStartTime + TimeSpan.FromSeconds(this.animationDurationInSeconds);
            }
        }

        public void Update(DateTime timestamp)
        {
            if (timestamp >= this.animationStartTime && !this.isFinished)
            {
                // With zero duration the end time equals the start time, so this branch is skipped
                // and the value snaps to its target, which also keeps the division below from
                // dividing by zero.
                if (timestamp < this.animationEndTime)
                {
                    // Example: start 0, target 10, duration 2 s, timestamp 0.5 s after start gives
                    // rate 0.25 and value 2.5.
                    var rate = (timestamp - this.animationStartTime).TotalSeconds / (this.animationEndTime - this.animationStartTime).TotalSeconds;
                    this.currentValue = this.startValue + rate * (this.FinalValue - this.startValue);
                }
                else
                {
                    this.currentValue = this.finalValue;
                    this.isFinished = true;
                }
            }
        }
    }
}
