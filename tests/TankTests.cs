/*
 * Checks AnimatedParameter, which moves its Value in a straight line from where it is to a target
 * over a duration, advanced only by the times passed to Update. It also checks TankData, which
 * counts as changed after a property change or a started animation until an Update finds all its
 * animations finished.
 */
using System;
using Solmera.Dalnoren.UI.Controls.Tank;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    public class TankTests
    {
        [Fact]
        public void AnimationMovesLinearlyToTheFinalValueAndEnds()
        {
            var parameter = new AnimatedParameter(2.0);
            parameter.Animate(12.0, 10.0);
            DateTime start = parameter.AnimationStartTime;

            parameter.Update(start.AddSeconds(2.5));
            // 2.5 of 10 seconds is a quarter of the way from 2 to 12: 2 + 10 × 0.25 = 4.5.
            Assert.Equal(4.5, parameter.Value, 9);
            Assert.False(parameter.IsFinished);

            parameter.Update(start.AddSeconds(10));
            Assert.Equal(12.0, parameter.Value);
            Assert.True(parameter.IsFinished);
        }

        [Fact]
        public void NewTargetStartsFromTheCurrentValue()
        {
            var parameter = new AnimatedParameter();
            parameter.Animate(10.0, 10.0);
            parameter.Update(parameter.AnimationStartTime.AddSeconds(5));

            // Halfway from the default 0 to 10 the value is 5, and the new animation starts there,
            // so halfway back to 0 gives 5 − 5 × 0.5 = 2.5.
            parameter.Animate(0.0, 10.0);
            parameter.Update(parameter.AnimationStartTime.AddSeconds(5));

            Assert.Equal(2.5, parameter.Value, 9);
        }

        [Fact]
        public void DelayedAnimationWaitsAndSetTakesEffectAtOnce()
        {
            var parameter = new AnimatedParameter(1.0);
            parameter.Animate(5.0, 1.0, 60.0);
            parameter.Update(DateTime.Now);
            // The third argument delays the start beyond this update, so the value has not moved
            // yet.
            Assert.Equal(1.0, parameter.Value);

            // Set replaces the pending animation; the value is 7 and the animation is finished at
            // once.
            parameter.Set(7.0);
            parameter.Update(parameter.AnimationStartTime);
            Assert.Equal(7.0, parameter.Value);
            Assert.True(parameter.IsFinished);

            // The same target or no number leaves it as it is.
            parameter.Animate(7.0, 10.0);
            parameter.Animate(double.NaN, 10.0);
            Assert.True(parameter.IsFinished);
        }

        [Fact]
        public void TankDataIsChangedUntilUpdatedAtTheEndOfItsAnimations()
        {
            var data = new TankData();
            Assert.False(data.IsChanged);

            data.TankShape = TankShapeType.HorizontalCylinder;
            Assert.True(data.IsChanged);
            data.Update(DateTime.Now);
            Assert.False(data.IsChanged);

            data.TankShape = TankShapeType.HorizontalCylinder;
            // Assigning the shape it already has does not mark the data changed.
            Assert.False(data.IsChanged);

            AnimatedParameter level = data.AnimatedParameters[TankDataKeys.Level];
            level.Animate(10.0, 100.0);
            Assert.True(data.IsChanged);

            // The update moves the animations to the time it is given.
            data.Update(level.AnimationStartTime.AddSeconds(50));
            // The level starts at 0, so half of 100 seconds gives 5, and the animation, still
            // running, keeps the data changed.
            Assert.Equal(5.0, level.Value, 9);
            Assert.True(data.IsChanged);

            data.Update(level.AnimationStartTime.AddSeconds(100));
            Assert.Equal(10.0, level.Value);
            Assert.False(data.IsChanged);
        }
    }
}
