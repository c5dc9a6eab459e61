/*
 * Holds a tank's description as two kinds of state: numeric sizes and levels that animate over
 * time, and discrete shape, mounting, product and inversion settings. Each setter raises a shared
 * change flag only when its value actually differs. IsChanged reports true while that flag is set
 * or while any numeric parameter is still animating. Update advances every running animation to a
 * timestamp and clears the flag. A caller that wants to see setter changes must therefore read
 * IsChanged before calling Update.
 */
using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    internal class TankData
    {
        /// <summary>
        /// A SortedDictionary makes enumeration in IsChanged and Update follow TankDataKeys order.
        /// </summary>
        private SortedDictionary<TankDataKeys, AnimatedParameter> animatedParameters;

        private TankShapeType tankShape;
        private TankEndShapeType tankEndShape;
        private TankTopShapeType tankTopShape;
        /// <summary>
        /// Bottom shape starts as Flat, while the other enum fields start at their type's default
        /// value.
        /// </summary>
        private TankBottomShapeType tankBottomShape = TankBottomShapeType.Flat;
        private TankMountingTypeType tankMountingType;
        private TankProductTypeType tankProductType;

        private bool isRangeInverted;
        private bool isLevelInverted;

        /// <summary>
        /// Set by every setter that changes a value and cleared only by Update.
        /// </summary>
        private bool isChanged;

        private double percLevelRange;

        public TankData()
        {
            // Every parameter starts finished at its initial value, so a new instance reports
            // IsChanged false until something is set or animated. Range0 and Range100 both start
            // at 0.
            this.animatedParameters = new SortedDictionary<TankDataKeys, AnimatedParameter>()
            {
                { TankDataKeys.Width,  new AnimatedParameter(10.0) },
                { TankDataKeys.Height,  new AnimatedParameter(15.0) },
                { TankDataKeys.ReferenceHeight,  new AnimatedParameter(16.0) },
                { TankDataKeys.TopShapeHeight,  new AnimatedParameter(1.0) },
                { TankDataKeys.BottomShapeHeight, new AnimatedParameter(1.0) },
                { TankDataKeys.EndShapeWidth,  new AnimatedParameter(3.0) },
                { TankDataKeys.BottomOffset,  new AnimatedParameter(0.0) },
                { TankDataKeys.Level, new AnimatedParameter(0.0) },
                { TankDataKeys.AdjustedLevel, new AnimatedParameter(0.0) },
                { TankDataKeys.Range0, new AnimatedParameter(0.0) },
                { TankDataKeys.Range100, new AnimatedParameter(0.0) },
            };
        }


        /// <summary>
        /// Returns the live dictionary, so callers animate entries in place. Only these eleven keys
        /// exist after construction, and indexing any other key throws KeyNotFoundException.
        /// </summary>
        public SortedDictionary<TankDataKeys, AnimatedParameter> AnimatedParameters { get { return this.animatedParameters; } }

        public TankShapeType TankShape
        {
            get { return this.tankShape; }
            set
            {
                if (this.tankShape != value)
                {
                    this.tankShape = value;
                    this.isChanged = true;
                }
            }
        }
        public double PercRangeLevel
        {
            get { return this.percLevelRange; }
            set
            {
                // The values are compared with !=, so assigning NaN counts as a change every time,
                // because NaN never equals itself.
                if (this.percLevelRange != value)
                {
                    this.percLevelRange = value;
                    this.isChanged = true;
                }
            }
        }
        public TankEndShapeType TankEndShape
        {
            get { return this.tankEndShape; }
            set
            {
                if (this.tankEndShape != value)
                {
                    this.tankEndShape = value;
                    this.isChanged = true;
                }
            }
        }
        public TankTopShapeType TankTopShape
        {
            get { return this.tankTopShape; }
            set
            {
                if (this.tankTopShape != value)
                {
                    this.tankTopShape = value;
                    this.isChanged = true;
                }
            }
        }
        public TankBottomShapeType TankBottomShape
        {
            get { return this.tankBottomShape; }
            set
            {
                if (this.tankBottomShape != value)
                {
                    this.tankBottomShape = value;
                    this.isChanged = true;
                }
            }
        }
        public TankMountingTypeType TankMountingType
        {
            get { return this.tankMountingType; }
            set
            {
                if (this.tankMountingType != value)
                {
                    this.tankMountingType = value;
                    this.isChanged = true;
                }
            }
        }
        public TankProductTypeType TankProductType
        {
            get { return this.tankProductType; }
            set
            {
                if (this.tankProductType != value)
                {
                    this.tankProductType = value;
                    this.isChanged = true;
                }
            }
        }

        public bool IsRangeInverted
        {
            get { return this.isRangeInverted; }
            set
            {
                if (this.isRangeInverted != value)
                {
                    this.isRangeInverted = value;
                    this.isChanged = true;
                }
            }
        }
        public bool IsLevelInverted
        {
            get { return this.isLevelInverted; }
            set
            {
                if (this.isLevelInverted != value)
                {
                    this.isLevelInverted = value;
                    this.isChanged = true;
                }
            }
        }

        /// <summary>
        /// Animations started through AnimatedParameters never set isChanged and are detected here
        /// through IsFinished instead. A parameter given Set stays unfinished until the next
        /// Update, so it reports a change until then even with zero duration.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                if (this.isChanged)
                    return true;

                foreach (var animatedParameter in this.animatedParameters.Values)
                    if (!animatedParameter.IsFinished)
                        return true;

                return false;
            }
        }


        /// <summary>
        /// Each unfinished parameter is moved to its value at timestamp. Finished ones are skipped,
        /// since their Update would do nothing.
        /// </summary>
        public void Update(DateTime timestamp)
        {
            var time = timestamp;
            foreach (var animatedParameter in this.animatedParameters.Values)
                if (!animatedParameter.IsFinished)
                    animatedParameter.Update(time);

            // Cleared even when animations are still running; those keep IsChanged true on their
            // own until they finish.
            this.isChanged = false;
        }
    }
}
