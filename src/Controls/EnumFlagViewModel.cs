using System;

namespace AzureStorageManager.Controls
{
    /// <summary>
    /// One check box of an EnumCheckBoxesControl: a flag of the enum, its name and whether it is
    /// set. A change made by the user raises IsCheckedChanged; SetChecked does not.
    /// </summary>
    public class EnumFlagViewModel : ViewModelBase
    {
        private bool isChecked;

        public string Text { get; set; }

        public int EnumValue { get; set; }

        public event Action IsCheckedChanged;

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;

                SetChecked(value);
                IsCheckedChanged?.Invoke();
            }
        }

        public void SetChecked(bool value)
        {
            isChecked = value;
            RaisePropertyChanged(nameof(IsChecked));
        }
    }
}
