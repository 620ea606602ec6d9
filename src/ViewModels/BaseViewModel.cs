using System.ComponentModel;

namespace WellaZo.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged for the property name a view model passes in, so bound views
    /// redraw.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
