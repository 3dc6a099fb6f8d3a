using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuareTro
{
    /// <summary>
    /// Can be used as class that implements <see cref="INotifyPropertyChanged"/> interface.
    /// Implements additional methods to automatically invoke "PropertyChanged" event.
    /// </summary>
    [Serializable]
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged implementation
        /// <summary>
        /// The backing delegate is excluded from serialization, so a deserialized object starts
        /// with no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// The caller's member name is filled in by the compiler when no name is passed; a null
        /// name is passed through as is.
        /// </summary>
        protected void Notify([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected void Notify(params string[] propertyNames)
        {
            // Raises one event per name in array order; an empty array raises nothing.
            foreach (var propertyName in propertyNames)
                Notify(propertyName);
        }

        /// <summary>Compares field with new value and sets it if not equaled.</summary>
        /// <returns>Boolean value indicating assign state.</returns>
        protected virtual bool SetField<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            // The field is assigned even when equal, so only the notification depends on the
            // comparison.
            var hasChanged = !EqualityComparer<T>.Default.Equals(field, newValue);
            field = newValue;

            if (hasChanged)
                Notify(propertyName);

            return hasChanged;
        }

        /// <summary>Compares property value with new value and sets it if not equaled.</summary>
        /// <returns>Boolean value indicating assign state.</returns>
        protected virtual bool SetProperty<T>(T propertyValue, Action<T> setter, T newValue, [CallerMemberName] string propertyName = null)
        {
            // The setter always runs; the event is raised only if the old and new values differ by
            // the default comparer.
            var hasChanged = !EqualityComparer<T>.Default.Equals(propertyValue, newValue);
            setter(newValue);

            if (hasChanged)
                Notify(propertyName);

            return hasChanged;
        }
    }
}
