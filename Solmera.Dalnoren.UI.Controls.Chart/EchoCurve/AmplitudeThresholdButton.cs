/*
 * Holds one drag handle of the threshold curve. The curve creates it with its edit type, the index
 * of the point it edits and its screen-space centre. Bounds is filled in during rendering and is
 * used for hit tests.
 */
using System;
using System.Windows;

namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Button for editing the ATC.
    /// </summary>
    public class AmplitudeThresholdButton
    {
        public AmplitudeThresholdButton(AmplitudeThresholdButtonType type, uint pointIndex, Point position)
        {
            Position = position;
            RelatedPointIndex = pointIndex;
            Type = type;
        }

        public Point Position { get; set; }

        public uint RelatedPointIndex { get; set; }

        public AmplitudeThresholdButtonType Type { get; set; }

        public Rect Bounds { get; set; }
    }
}
