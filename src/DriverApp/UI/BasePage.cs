using Xamarin.Forms;
using CommonServiceLocator;
using DriverApp.ViewModels;

namespace DriverApp.UI
{
    // A page on its view model from the container, its views stacked in _pageStack
    public class BasePage<T> : ContentPage where T : BaseViewModel
    {
        protected readonly StackLayout _pageStack = new StackLayout();
        protected readonly T _viewModel;

        public BasePage()
        {
            // T must be registered with the service locator before any page of this kind is built.
            _viewModel = ServiceLocator.Current.GetInstance<T>();
            BindingContext = _viewModel;
            Title = _viewModel.Title;
            // Subclasses add their views to _pageStack, or replace Content with their own layout.
            Content = _pageStack;
        }
    }
}
