/*
 * Base for view models that raise INotifyPropertyChanged; with no subscribers, notifying does
 * nothing.
 */
using System.ComponentModel;

namespace DriverApp.ViewModels
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
