/*
 * Provides a base window for property dialogs whose look comes from a themed control template. The
 * template is expected to contain buttons named btnOK, btnCancel and btnApply. Once it is applied,
 * their clicks go to the overridable OnOK, OnCancel and OnApply hooks, and OK and Apply start out
 * disabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
namespace AzureStorageManager.Controls
{
    /// <summary>
    ///  각종 속성 Dialog 둘이를 위한 Base Dialog Class
    /// </summary>
    public class PropertyDialog : Window
    {
        static PropertyDialog()
        {
            // Makes WPF use the default style keyed by this type, which supplies the template
            // holding the three buttons.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyDialog), new FrameworkPropertyMetadata(typeof(PropertyDialog)));
        }
        protected override void OnInitialized(System.EventArgs e)
        {
            //
            // Window가 시작 위치는 소유자 창 가운데
            // (Startup Location을 지정하지 않으면 Owner의 default Startup Location(윈도우의 설정에 의해 결정)에 의해 결정됨.
            //
            base.OnInitialized(e);
            // Set after base initialization, when markup values are already in place, so the
            // dialog opens centered on its owner.
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Button _btnOK = Template.FindName("btnOK", this) as Button;
            Button _btnCancel = Template.FindName("btnCancel", this) as Button;
            Button _btnApply = Template.FindName("btnApply", this) as Button;
            _btnOK.Click += new RoutedEventHandler(BtnOK_Click);
            _btnCancel.Click += new RoutedEventHandler(BtnCancel_Click);
            _btnApply.Click += new RoutedEventHandler(BtnApply_Click);
            // Subclasses must enable OK and Apply themselves.
            _btnOK.IsEnabled = _btnApply.IsEnabled = false;
        }
        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            OnApply(e);
        }
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // On a window shown with ShowDialog, setting DialogResult also closes it, before
            // OnCancel runs.
            DialogResult = false;
            OnCancel(e);
        }
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The result is set first, so OnOK runs after the result has been recorded.
            DialogResult = true;
            OnOK(e);
        }
        protected virtual void OnOK(RoutedEventArgs e) {}
        protected virtual void OnCancel(RoutedEventArgs e) { Close(); }
        protected virtual void OnApply(RoutedEventArgs e) { }
    }
}
