/*
 * Base view model that provides a Title raising change notification and a Reset hook that does
 * nothing by default. The file also defines an ObservableCollection subclass that can raise
 * PropertyChanged for any named property.
 */
using System.ComponentModel;

using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace DriverApp.ViewModels
{
    public class BaseViewModel : PropertyChangedBase
    {
        private string _title;

        public BaseViewModel()
        {
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Empty here; a subclass overrides it to clear its own state.
        /// </summary>
        public virtual void Reset()
        {

        }
    }

    public class ObservableCollectionPropertyChangedBase<T> : ObservableCollection<T>
    {
        public ObservableCollectionPropertyChangedBase() { }
        /// <summary>
        /// When no name is passed, CallerMemberName supplies the calling member's name.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        { OnPropertyChanged(new PropertyChangedEventArgs(propertyName)); }
    }
}
