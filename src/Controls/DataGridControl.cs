/*
 * A DataGrid subclass with its own default style key and a bindable string list, DynamicColumns,
 * which each instance gets fresh from its constructor.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace AzureStorageManager.Controls
{
    public class DataGridControl : DataGrid
    {
        /// <summary>
        /// The property is registered with the ObservableCollection&lt;string&gt; type, so SetValue
        /// or a binding that supplies another collection type fails the type check.
        /// </summary>
        public static readonly DependencyProperty DynamicColumnsProperty =
            DependencyProperty.Register("DynamicColumns", typeof(ObservableCollection<string>), typeof(DataGridControl),
                new PropertyMetadata(new ObservableCollection<string>()));

        /// <summary>
        /// Makes WPF look up this control's style by the DataGridControl type key rather than
        /// DataGrid's, so a style keyed to DataGridControl supplies its look.
        /// </summary>
        static DataGridControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridControl),
                new FrameworkPropertyMetadata(typeof(DataGridControl)));
        }

        /// <summary>
        /// Each grid gets a list of its own; the default value would be one list shared by all.
        /// </summary>
        public DataGridControl()
        {
            DynamicColumns = new ObservableCollection<string>();
        }

        public ObservableCollection<string> DynamicColumns
        {
            get
            {
                return (ObservableCollection<string>)GetValue(DynamicColumnsProperty);
            }
            set
            {
                SetValue(DynamicColumnsProperty, value);
            }
        }
    }
}
