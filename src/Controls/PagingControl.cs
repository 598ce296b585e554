/*
 * A lookless pager whose template, found through its style, must supply buttons named btnPrevious,
 * btnFirst and btnNext. It holds no paging logic: the item counts, page index and enable flags are
 * plain dependency properties set from outside, and nothing in the class reads or changes them.
 * Each button click becomes two direct routed events raised on the control, first the specific one
 * (previous, next or first) and then OnPageChanged. A handler for the general event therefore runs
 * after the handler for the specific one.
 */
using System.Windows;
using System.Windows.Controls;

namespace AzureStorageManager.Controls
{
    public class PagingControl : Control
    {
        public static readonly DependencyProperty ItemsSelectedProperty =
            DependencyProperty.Register("ItemsSelected", typeof(int), typeof(PagingControl), new PropertyMetadata(0));
        public static readonly DependencyProperty ItemsTotalProperty =
            DependencyProperty.Register("ItemsTotal", typeof(int), typeof(PagingControl), new PropertyMetadata(0));
        public static readonly DependencyProperty HasMoreItemsProperty =
            DependencyProperty.Register("HasMoreItems", typeof(bool), typeof(PagingControl), new PropertyMetadata(false));
        /// <summary>
        /// FromItemIndex and ToItemIndex mark the span of items on the current page; both start at
        /// 0 and are never checked against ItemsTotal here.
        /// </summary>
        public static readonly DependencyProperty FromItemIndexProperty =
            DependencyProperty.Register("FromItemIndex", typeof(int), typeof(PagingControl), new PropertyMetadata(0));
        public static readonly DependencyProperty ToItemIndexProperty =
            DependencyProperty.Register("ToItemIndex", typeof(int), typeof(PagingControl), new PropertyMetadata(0));
        /// <summary>
        /// PageIndex starts at 1, while the index fields above start at 0.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty =
            DependencyProperty.Register("PageIndex", typeof(int), typeof(PagingControl), new PropertyMetadata(1));
        /// <summary>
        /// All three Can* flags default to false, so a template that binds button enabling to them
        /// starts with paging turned off.
        /// </summary>
        public static readonly DependencyProperty CanChangePageProperty =
            DependencyProperty.Register("CanChangePage", typeof(bool), typeof(PagingControl), new PropertyMetadata(false));
        public static readonly DependencyProperty CanPreviousPageProperty =
            DependencyProperty.Register("CanPreviousPage", typeof(bool), typeof(PagingControl), new PropertyMetadata(false));
        public static readonly DependencyProperty CanNextPageProperty =
            DependencyProperty.Register("CanNextPage", typeof(bool), typeof(PagingControl), new PropertyMetadata(false));

        /// <summary>
        /// Direct routing means these events are raised and handled on this control only and never
        /// bubble to ancestors, so listeners must attach to the PagingControl itself.
        /// </summary>
        public static readonly RoutedEvent OnPreviousClickEvent = EventManager.RegisterRoutedEvent(
             "OnPreviousClick", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(PagingControl));
        public static readonly RoutedEvent OnNextClickEvent = EventManager.RegisterRoutedEvent(
            "OnNextClick", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(PagingControl));
        public static readonly RoutedEvent OnFirstClickEvent = EventManager.RegisterRoutedEvent(
            "OnFirstClick", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(PagingControl));
        /// <summary>
        /// Raised after each of the three specific events, giving one hook for any page move.
        /// </summary>
        public static readonly RoutedEvent OnPageChangedEvent = EventManager.RegisterRoutedEvent(
            "OnPageChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(PagingControl));

        /// <summary>
        /// Points WPF at the style keyed by PagingControl, which has to provide the template
        /// containing the three named buttons.
        /// </summary>
        static PagingControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PagingControl),
                                                     new FrameworkPropertyMetadata(typeof(PagingControl)));
        }

        public int ItemsSelected
        {
            get
            {
                return (int)GetValue(ItemsSelectedProperty);
            }
            set
            {
                SetValue(ItemsSelectedProperty, value);
            }
        }

        public int ItemsTotal
        {
            get
            {
                return (int)GetValue(ItemsTotalProperty);
            }
            set
            {
                SetValue(ItemsTotalProperty, value);
            }
        }

        public bool HasMoreItems
        {
            get
            {
                return (bool)GetValue(HasMoreItemsProperty);
            }
            set
            {
                SetValue(HasMoreItemsProperty, value);
            }
        }

        public int FromItemIndex
        {
            get
            {
                return (int)GetValue(FromItemIndexProperty);
            }
            set
            {
                SetValue(FromItemIndexProperty, value);
            }
        }

        public int ToItemIndex
        {
            get
            {
                return (int)GetValue(ToItemIndexProperty);
            }
            set
            {
                SetValue(ToItemIndexProperty, value);
            }
        }

        public int PageIndex
        {
            get
            {
                return (int)GetValue(PageIndexProperty);
            }
            set
            {
                SetValue(PageIndexProperty, value);
            }
        }

        public bool CanChangePage
        {
            get
            {
                return (bool)GetValue(CanChangePageProperty);
            }
            set
            {
                SetValue(CanChangePageProperty, value);
            }
        }

        public bool CanPreviousPage
        {
            get
            {
                return (bool)GetValue(CanPreviousPageProperty);
            }
            set
            {
                SetValue(CanPreviousPageProperty, value);
            }
        }

        public bool CanNextPage
        {
            get
            {
                return (bool)GetValue(CanNextPageProperty);
            }
            set
            {
                SetValue(CanNextPageProperty, value);
            }
        }

        /// <summary>
        /// Routed-event wrappers that let XAML and code subscribe with += directly on the control.
        /// </summary>
        public event RoutedEventHandler OnPreviousClick
        {
            add { AddHandler(OnPreviousClickEvent, value); }
            remove { RemoveHandler(OnPreviousClickEvent, value); }
        }

        public event RoutedEventHandler OnNextClick
        {
            add { AddHandler(OnNextClickEvent, value); }
            remove { RemoveHandler(OnNextClickEvent, value); }
        }

        public event RoutedEventHandler OnFirstClick
        {
            add { AddHandler(OnFirstClickEvent, value); }
            remove { RemoveHandler(OnFirstClickEvent, value); }
        }

        public event RoutedEventHandler OnPageChanged
        {
            add { AddHandler(OnPageChangedEvent, value); }
            remove { RemoveHandler(OnPageChangedEvent, value); }
        }

        /// <summary>
        /// Template parts, looked up again each time a template is applied.
        /// </summary>
        private Button btnPrevious;
        private Button btnFirst;
        private Button btnNext;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing part, or one that is not a Button, comes back null here, and the matching
            // handler line below then throws NullReferenceException.
            btnPrevious = GetTemplateChild("btnPrevious") as Button;
            btnFirst = GetTemplateChild("btnFirst") as Button;
            btnNext = GetTemplateChild("btnNext") as Button;

            // adding handlers
            btnPrevious.Click += new RoutedEventHandler(BtnPrevious_Click);
            btnFirst.Click += new RoutedEventHandler(BtnFirst_Click);
            btnNext.Click += new RoutedEventHandler(BtnNext_Click);
        }

        /// <summary>
        /// Raises OnNextClick and then OnPageChanged synchronously, so the first event's handlers
        /// finish before the second is raised; neither changes PageIndex.
        /// </summary>
        private void BtnNext_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(OnNextClickEvent));
            this.RaiseEvent(new RoutedEventArgs(OnPageChangedEvent));
        }

        /// <summary>
        /// The same two-step raise for the first-page button; the control itself does not reset
        /// PageIndex to 1.
        /// </summary>
        private void BtnFirst_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(OnFirstClickEvent));
            this.RaiseEvent(new RoutedEventArgs(OnPageChangedEvent));
        }

        /// <summary>
        /// The same pattern for the previous button; the OnPageChanged arguments carry no
        /// direction, so a listener that needs it must also handle OnPreviousClick.
        /// </summary>
        private void BtnPrevious_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(OnPreviousClickEvent));
            this.RaiseEvent(new RoutedEventArgs(OnPageChangedEvent));
        }
    }
}
