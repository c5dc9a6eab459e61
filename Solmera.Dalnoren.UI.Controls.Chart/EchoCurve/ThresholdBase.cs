using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Holds only the enabled flag shared by all thresholds.
    /// </summary>
    public abstract class ThresholdBase : ObservableObject
    {
        /// <summary>
        /// Возвращает или устанавливает значение, указывающее, является ли порог активным.
        /// </summary>
        private bool isEnabled;
        public bool IsEnabled
        {
            get => this.isEnabled;
            set => base.Set(nameof(this.IsEnabled), ref this.isEnabled, value);
        }
    }
}
