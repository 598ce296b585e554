/*
 * A Button with one extra bindable ImageSource, Source, that a style or template can bind to; the
 * class adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AzureStorageManager.Controls
{
    internal class ImageLabelButton : Button
    {
        /// <summary>
        /// Defaults to null, so the button carries no image until one is set.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
             DependencyProperty.Register("Source", typeof(ImageSource), typeof(ImageLabelButton), new PropertyMetadata(null));

        public ImageSource Source
        {
            get
            {
                return (ImageSource)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }
    }
}
