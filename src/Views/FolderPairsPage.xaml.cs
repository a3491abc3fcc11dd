/*
 * Shows or collapses five groups of controls (pictures, music, video, documents, other), each a
 * button, a text element and a panel. Bool messages sent through Catel's message mediator drive
 * them, under the tags PicturesButton, MusicButton, VideoButton, DocumentsButton and OtherButton.
 * The constructor registers one handler per tag, and each handler applies the same Visibility to
 * its three controls. The view model is chosen by type, while the data-context overloads return
 * null.
 */
using System;
using Catel.Windows.Controls;
using Catel.MVVM;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace RalleVan.Views 
{
	/// <summary>
	/// Interaction logic for FolderPairsPage.xaml
	/// </summary>
    public partial class FolderPairsPage : Catel.Windows.Controls.UserControl
    {
        public FolderPairsPage()
		{
			InitializeComponent();

            // This code handles onPicturesButton() in code because WPF has a bug making
            // Style Visibility=Hidden not work on a generated item.
            Catel.IoC.IServiceLocator _serviceLocator = Catel.IoC.ServiceLocator.Default;
            // Senders must use this same default mediator with a bool payload and the matching
            // tag.
            Catel.Messaging.IMessageMediator _messageMediator = _serviceLocator.ResolveType<Catel.Messaging.IMessageMediator>();
            // Unregistering first keeps a single registration per handler and tag for this page.
            _messageMediator.Unregister<bool>(this, onPicturesButton, "PicturesButton");
            _messageMediator.Register<bool>(this, onPicturesButton, "PicturesButton");
            _messageMediator.Unregister<bool>(this, onMusicButton, "MusicButton");
            _messageMediator.Register<bool>(this, onMusicButton, "MusicButton");
            _messageMediator.Unregister<bool>(this, onVideoButton, "VideoButton");
            _messageMediator.Register<bool>(this, onVideoButton, "VideoButton");
            _messageMediator.Unregister<bool>(this, onDocumentsButton, "DocumentsButton");
            _messageMediator.Register<bool>(this, onDocumentsButton, "DocumentsButton");
            _messageMediator.Unregister<bool>(this, onOtherButton, "OtherButton");
            _messageMediator.Register<bool>(this, onOtherButton, "OtherButton");
        }

        private void MyDeviceView_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        protected override Type GetViewModelType()
        {
            // The view model is created from this type rather than from the data context.
            return typeof(RalleVan.ViewModels.FolderPairsViewModel);
        }

        protected override Type GetViewModelType(object dataContext)
        {
            // Returning null here and below means no view model type or instance is derived from
            // the data context.
            return null;
        }

        protected override IViewModel GetViewModelInstance(object dataContext)
        {
            return null;
        }


        private void onPicturesButton(bool bOn)
        {
            // true gives Visible; false gives Collapsed, which also frees the layout space, unlike
            // Hidden.
            var visibility = bOn ? Visibility.Visible : Visibility.Collapsed;
            btnPictures.Visibility = visibility;
            txtPictures.Visibility = visibility;
            spPictures.Visibility = visibility;
        }

        private void onMusicButton(bool bOn)
        {
            var visibility = bOn ? Visibility.Visible : Visibility.Collapsed;
            btnMusic.Visibility = visibility;
            txtMusic.Visibility = visibility;
            spMusic.Visibility = visibility;
        }

        private void onVideoButton(bool bOn)
        {
            var visibility = bOn ? Visibility.Visible : Visibility.Collapsed;
            btnVideo.Visibility = visibility;
            txtVideo.Visibility = visibility;
            spVideo.Visibility = visibility;
        }
        private void onDocumentsButton(bool bOn)
        {
            var visibility = bOn ? Visibility.Visible : Visibility.Collapsed;
            btnDocuments.Visibility = visibility;
            txtDocuments.Visibility = visibility;
            spDocuments.Visibility = visibility;
        }

        private void onOtherButton(bool bOn)
        {
            var visibility = bOn ? Visibility.Visible : Visibility.Collapsed;
            btnOther.Visibility = visibility;
            txtOther.Visibility = visibility;
            spOther.Visibility = visibility;
        }
	}
}
