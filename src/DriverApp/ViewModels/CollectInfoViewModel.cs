/*
 * Backs the collection-info page. TakePhotoCommand captures a medium-size photo through the
 * injected IMedia and publishes it as ImageSource, which the page's image is bound to.
 * CompletedCommand closes the modal page through DriverAppNavigation.MainNav.
 */
using System;
using System.Collections.ObjectModel;

using System.Windows.Input;
using Xamarin.Forms;

using Newtonsoft.Json;
using DriverApp.UI;

using DriverApp.Models;
using DriverApp.Providers;
using DriverApp.Data;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Plugin.Media;

namespace DriverApp.ViewModels
{
    public class CollectInfoViewModel : BaseViewModel
    {
        private readonly IMedia _media;

        private ImageSource _imageSource;
        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                NotifyPropertyChanged("ImageSource");
            }
        }

        public ICommand TakePhotoCommand { get; set; }
        public ICommand CompletedCommand { get; set; }

        public CollectInfoViewModel(IMedia media)
        {
            _media = media;
            this.Title = "Collection Info";

            TakePhotoCommand = new Command(async () =>
            {
                await TakePhoto();
            });

            CompletedCommand = new Command(() =>
            {
                CompleteAction();
            });
        }

        private async Task TakePhoto()
        {
            var pic = await _media.TakePhotoAsync(new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Medium
            });

            // Plugin.Media returns null when no photo was taken, for example when the user
            // cancels, so the previous image stays in place.
            if (pic == null)
                return;

            // The factory runs when the image loads. It opens the file's stream, disposes the
            // MediaFile and hands that stream to the image.
            ImageSource = ImageSource.FromStream(() =>
            {
                var stream = pic.GetStream();
                pic.Dispose();
                return stream;
            });


        }

        private void CompleteAction()
        {
            // PopModalAsync is not awaited, so this method returns before the page is removed.
            DriverAppNavigation.MainNav.Navigation.PopModalAsync();
        }
    }
}
