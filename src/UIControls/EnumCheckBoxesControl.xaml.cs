using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using AzureStorageManager.Controls;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for EnumCheckBoxesControl.xaml
    /// </summary>
    public partial class EnumCheckBoxesControl : UserControl
    {
        private Type _enumType;
        private ObservableCollection<EnumFlagViewModel> _enumFlags = new ObservableCollection<EnumFlagViewModel>();

        /// <summary>
        /// Identifies the EnumValue dependency property.
        /// </summary>
        public static readonly DependencyProperty EnumValueProperty = DependencyProperty.Register("EnumValue", typeof(object), typeof(EnumCheckBoxesControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(EnumValueChanged)));

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumCheckBoxesControl" /> class.
        /// </summary>
        public EnumCheckBoxesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the Enum value.
        /// </summary>
        /// <value>The enum value.</value>
        public object EnumValue { get { return GetValue(EnumValueProperty); } set { SetValue(EnumValueProperty, value); } }

        /// <summary>
        /// Called when [enum value changed].
        /// </summary>
        private static void EnumValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = e.NewValue;
            var oldValue = e.OldValue;
            // This compares boxed references, so an equal value boxed separately still passes and
            // re-syncs the boxes; a null value leaves the boxes as they are.
            if (null == newValue || newValue == oldValue) return;
            var ctrEnumFlag = d as EnumCheckBoxesControl;

            var enumType = newValue.GetType();

            // The first value of a new enum type rebuilds the boxes in place of the old type's;
            // later values of the same type only update their checked state.
            if (null != ctrEnumFlag && !enumType.IsEquivalentTo(ctrEnumFlag.EnumType))
            {
                ctrEnumFlag.EnumType = enumType;
                ctrEnumFlag.EnumFlags.Clear();
                // Unboxing to int throws InvalidCastException unless the enum's underlying type is
                // int.
                int intValue = (int)newValue;
                foreach (string enumName in Enum.GetNames(enumType))
                {
                    int currValue = (int)Enum.Parse(enumType, enumName);

                    // A zero-valued member is skipped because (0 & x) == 0 holds for every x, so
                    // its box would always be ticked.
                    if (currValue != 0)
                    {
                        var flagItem = new EnumFlagViewModel
                        {
                            Text = enumName, 
                            IsChecked = (currValue & intValue) == currValue, 
                            EnumValue = currValue
                        };

                        // Ticking a box ORs every checked flag and writes the result back, which
                        // re-enters this callback and syncs the other boxes. For example, with
                        // flags 1, 2 and 4 and boxes 1 and 4 checked, the value becomes 5.
                        flagItem.IsCheckedChanged += () =>
                        {
                            int newEnumValue = 0;
                            foreach (var f in ctrEnumFlag.EnumFlags)
                            {
                                if (f.IsChecked) newEnumValue |= f.EnumValue;
                            }
                            //Set the Enum value
                            ctrEnumFlag.EnumValue = Enum.ToObject(enumType, newEnumValue);
                        };
                        ctrEnumFlag.EnumFlags.Add(flagItem);
                    }
                }
                // The boxes were just built from this value, so no further sync is needed.
                return;
            }

            if (null != ctrEnumFlag)
            {
                int intValue = (int)newValue;
                foreach (var ef in ctrEnumFlag.EnumFlags)
                {
                    // A combined member such as 3 is checked only when all its bits, here 1 and 2,
                    // are set.
                    ef.SetChecked((ef.EnumValue & intValue) == ef.EnumValue);
                }
            }
        }

        /// <summary>
        /// Gets the enum flags.
        /// </summary>
        /// <value>The enum flags.</value>
        public ObservableCollection<EnumFlagViewModel> EnumFlags
        {
            get
            {
                return _enumFlags;
            }

        }


        /// <summary>
        /// Gets or sets the type of the enum.
        /// </summary>
        /// <value>The type of the enum.</value>
        public Type EnumType { get { return _enumType; } set { _enumType = value; } }
    }
}
