using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ImageViewer
{
    public partial class ImageViewerControl : UserControl
    {
        private string _currentImagePath;

        public ImageViewerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The full path of the picture shown. The host sets it by reflection.
        /// </summary>
        public string CurrentImagePath
        {
            get
            {
                return _currentImagePath;
            }
            set
            {
                _currentImagePath = value;
                imgView.Source = new BitmapImage(new Uri(value));
            }
        }
    }
}
