using System.ComponentModel;

namespace BigDataVerifier.ViewModels
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged so that the XAML bindings follow their values.
    /// </summary>
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Tells the bindings that the named property has a new value.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
