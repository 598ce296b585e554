/*
 * A Label that, on a left-button release, hands a mailto: URI built from its Link property to the
 * shell, so the default mail program starts a message.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Input;

namespace AzureStorageManager.Controls
{
    public class HyperLinkLabel : Label
    {
        public static readonly DependencyProperty LinkProperty =
            DependencyProperty.Register("Link", typeof(string), typeof(HyperLinkLabel), 
            new PropertyMetadata(null));

        public string Link
        {
            get
            {
                return (string)GetValue(LinkProperty);
            }
            set
            {
                SetValue(LinkProperty, value);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // An empty, null or whitespace-only Link skips the launch; the base handler runs
            // either way.
            if (!string.IsNullOrWhiteSpace(this.Link))
            {
                Process.Start(string.Format("mailto:{0}", Link));
            }

            base.OnMouseLeftButtonUp(e);
        }
    }
}
