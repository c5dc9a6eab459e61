using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// The table of strapping (linearization) points of a volume or scaled variable page: one row per point of the page's
    /// <c>PointsView</c>, the input value (level) in the first column and the output value (volume or scaled value) in the
    /// second, both edited as the display values of the point's parameters.
    /// </summary>
    /// <remarks>
    /// The column headers are the page's <c>LevelHeader</c> and <c>VolumeHeader</c> (volume pages) or
    /// <c>VariableHeader</c> and <c>ScaledHeader</c> (scaled variable pages), followed when they change.
    /// </remarks>
    public class DataGridStrappingTable : DataGrid
    {
        /// <summary>
        /// Order matters: the first name that exists as a property on the page is used. Volume
        /// pages have LevelHeader and VolumeHeader, and scaled variable pages have VariableHeader
        /// and ScaledHeader.
        /// </summary>
        private static readonly string[] InputHeaderNames = { "LevelHeader", "VariableHeader" };
        private static readonly string[] OutputHeaderNames = { "VolumeHeader", "ScaledHeader" };

        private readonly DataGridTextColumn inputColumn;
        private readonly DataGridTextColumn outputColumn;
        private INotifyPropertyChanged observedPage;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridStrappingTable" /> class.
        /// </summary>
        public DataGridStrappingTable()
        {
            this.AutoGenerateColumns = false;
            this.CanUserAddRows = false;
            this.CanUserDeleteRows = false;
            this.CanUserReorderColumns = false;
            this.CanUserSortColumns = false;
            this.CanUserResizeRows = false;
            this.SelectionMode = DataGridSelectionMode.Single;
            this.HeadersVisibility = DataGridHeadersVisibility.Column;

            this.inputColumn = CreateColumn("InputValue.DisplayValue");
            this.outputColumn = CreateColumn("OutputValue.DisplayValue");
            this.Columns.Add(this.inputColumn);
            this.Columns.Add(this.outputColumn);

            // Rows come from the PointsView of the data context. The binding follows the data
            // context when the page changes.
            this.SetBinding(ItemsSourceProperty, new Binding("PointsView"));
            this.DataContextChanged += this.OnDataContextChanged;
        }

        /// <summary>
        /// TwoWay with LostFocus writes the edited text back to the point's parameter only when the
        /// cell loses focus, not on each keystroke. Star width makes the two columns share the grid
        /// width equally.
        /// </summary>
        private static DataGridTextColumn CreateColumn(string path)
        {
            return new DataGridTextColumn
            {
                Binding = new Binding(path)
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                },
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
            };
        }

        /// <summary>
        /// Returns the value of the first public, non-indexed instance property found in names,
        /// even if that value is null; later names are then not tried. Returns null for a null
        /// source or when no name matches.
        /// </summary>
        private static object ReadFirstProperty(object source, string[] names)
        {
            if (source == null)
            {
                return null;
            }

            foreach (var name in names)
            {
                var property = source.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property.GetValue(source, null);
                }
            }

            return null;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribe from the previous page first, otherwise it keeps a reference to this
            // grid and keeps raising refreshes into it.
            if (this.observedPage != null)
            {
                this.observedPage.PropertyChanged -= this.OnPagePropertyChanged;
            }

            // A data context that does not raise PropertyChanged gets its headers read once here
            // and never again.
            this.observedPage = e.NewValue as INotifyPropertyChanged;
            if (this.observedPage != null)
            {
                this.observedPage.PropertyChanged += this.OnPagePropertyChanged;
            }

            this.RefreshHeaders();
        }

        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null or empty property name means all properties changed, so the headers are read
            // again.
            if (string.IsNullOrEmpty(e.PropertyName)
                || System.Array.IndexOf(InputHeaderNames, e.PropertyName) >= 0
                || System.Array.IndexOf(OutputHeaderNames, e.PropertyName) >= 0)
            {
                // PropertyChanged may be raised off the UI thread, and column headers may only be
                // set on the dispatcher thread. Other threads queue the refresh asynchronously.
                if (this.Dispatcher.CheckAccess())
                {
                    this.RefreshHeaders();
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new System.Action(this.RefreshHeaders));
                }
            }
        }

        private void RefreshHeaders()
        {
            this.inputColumn.Header = ReadFirstProperty(this.DataContext, InputHeaderNames);
            this.outputColumn.Header = ReadFirstProperty(this.DataContext, OutputHeaderNames);
        }
    }
}
