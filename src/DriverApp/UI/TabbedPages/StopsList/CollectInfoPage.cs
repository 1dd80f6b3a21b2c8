/*
 * Builds the collection-info screen in code by stacking controls into the base page's _pageStack:
 * a label and signature pad, a photo button, an image preview, a spacer and a Completed button.
 * The buttons and the image bind by name to TakePhotoCommand, ImageSource and CompletedCommand,
 * which CollectInfoViewModel defines.
 */
using Xamarin.Forms;

using DriverApp.ViewModels;
using Acr.XamForms.SignaturePad;

namespace DriverApp.UI
{
    public class CollectInfoPage : BasePage<CollectInfoViewModel>
    {
        public CollectInfoPage()
        {
            AddSignature();
        }

        private void AddSignature()
        {
            _pageStack.Margin = 20;
            _pageStack.Children.Add(new Label { Text = "Add signature" });
            _pageStack.Children.Add(new SignaturePadView
            {
                BackgroundColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 100,
            });

            var photoButton = new Button { Text = "Take Photo" };
            photoButton.SetBinding(Button.CommandProperty, new Binding("TakePhotoCommand"));
            _pageStack.Children.Add(photoButton);

            var photoImage = new Image
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 200,
                Aspect = Aspect.AspectFit,
            };
            // Stays empty until the view model sets ImageSource after a photo is taken.
            photoImage.SetBinding(Image.SourceProperty, new Binding("ImageSource"));
            _pageStack.Children.Add(photoImage);

            // Empty 20-unit BoxView that separates the photo from the Completed button.
            _pageStack.Children.Add(new BoxView { HeightRequest = 20 });
            var completedButton = new ActionButton("Completed");
            completedButton.SetBinding(Button.CommandProperty, new Binding("CompletedCommand"));
            _pageStack.Children.Add(completedButton);
        }
    }
}
