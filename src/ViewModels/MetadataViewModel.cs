/*
 * A key/value pair with change notification whose equality and hash depend only on Key, so two
 * entries with the same key and different values count as equal.
 */
namespace AzureStorageManager.ViewModels {

    internal class MetadataViewModel : ViewModelBase {
        private string key;
        private string val;

        /// <summary>
        /// Two instances whose keys are both null are equal, which matches GetHashCode returning 0
        /// for a null key.
        /// </summary>
        public override bool Equals(object obj) {
            var param = obj as MetadataViewModel;

            if (param == null) {
                return false;
            }

            return param.Key == Key;
        }

        /// <summary>
        /// The hash follows Key, which can change, so an instance placed in a hash set or
        /// dictionary keeps its hash only while its Key stays the same.
        /// </summary>
        public override int GetHashCode() {
            if (Key == null) {
                return 0;
            }

            return Key.GetHashCode();
        }

        #region Properties
        public string Key {
            get {
                return key;
            }

            set {
                if (key == value) return;
                key = value;
                RaisePropertyChanged("Key");
            }
        }

        public string Value {
            get {
                return val;
            }

            set {
                if (val == value) return;
                val = value;
                RaisePropertyChanged("Value");
            }
        }
        #endregion
    }
}
