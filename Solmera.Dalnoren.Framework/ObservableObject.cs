using System.Collections.Generic;
using System.ComponentModel;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Base class of objects that notify their property changes.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the field and raises <see cref="PropertyChanged"/> when the value changes.
        /// </summary>
        /// <returns>'True' if the value changed.</returns>
        protected bool Set<T>(string propertyName, ref T field, T value)
        {
            // The default comparer uses IEquatable<T> or Equals. For a reference type without its
            // own equality, an equal-looking new object still counts as a change.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            // The field is set before the event is raised, so handlers read the new value.
            field = value;
            this.RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the property.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
