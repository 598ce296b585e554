/*
 * Base for property panels that show an item's system properties and editable metadata. Derived
 * classes fill the plain lists lstProperties and lstMetadata when loading, and UIRefresh copies
 * them into the observable collections the view binds to. Metadata rows are edited in the bound
 * collection. GetEditedMetadata turns those rows into the dictionary that derived classes send
 * with their UpdateMetadata jobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using AzureStorageManager.Common;

namespace AzureStorageManager.ViewModels
{
    abstract class PropertiesViewModel : AsyncLoadViewModel
    {
        public abstract Task UpdateMetadata();

        /// <summary>
        /// The edited rows as the metadata to write: rows with a blank key or a blank value are
        /// skipped, keys are trimmed and the first of two equal keys, letter case aside, wins.
        /// </summary>
        protected Dictionary<string, string> GetEditedMetadata()
        {
            // With case-insensitive keys, rows keyed " Color " and "color" give a single entry
            // Color, taken from the first row.
            Dictionary<string, string> metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var mvm in this.Metadata)
            {
                if (string.IsNullOrWhiteSpace(mvm.Key) || string.IsNullOrWhiteSpace(mvm.Value))
                    continue;

                var key = mvm.Key.Trim();
                if (!metadata.ContainsKey(key))
                    metadata.Add(key, mvm.Value);
            }

            return metadata;
        }

        /// <summary>
        /// Lists filled during loading, and the collections the view binds to; UIRefresh moves rows
        /// from the first kind into the second.
        /// </summary>
        protected List<PropertyViewModel> lstProperties = new List<PropertyViewModel>();
        protected ObservableCollection<PropertyViewModel> collectionProperties = new ObservableCollection<PropertyViewModel>();
        protected List<MetadataViewModel> lstMetadata = new List<MetadataViewModel>();
        protected ObservableCollection<MetadataViewModel> collectionMetadata = new ObservableCollection<MetadataViewModel>();

        public PropertiesViewModel()
        {
        }

        public ObservableCollection<PropertyViewModel> Properties
        {
            get { return this.collectionProperties; }
        }

        public ObservableCollection<MetadataViewModel> Metadata
        {
            get { return this.collectionMetadata; }
        }

        private MetadataViewModel selectedMetadata;

        public MetadataViewModel SelectedMetadata
        {
            get { return this.selectedMetadata; }
            set
            {
                if (this.selectedMetadata == value)
                    return;
                this.selectedMetadata = value;
                RaisePropertyChanged(@"SelectedMetadata");
            }
        }

        public void RemoveSelectedMetadata()
        {
            // Does nothing when no row is selected or the selected row is no longer in the list.
            if (selectedMetadata != null && this.collectionMetadata.Contains(selectedMetadata))
            {
                this.collectionMetadata.Remove(selectedMetadata);
            }
        }

        public void AddMetadata()
        {
            // The default key comes from the row count: with three rows the new key is "Key4", or
            // the next number that no row has. The row has no value, so it is skipped on save
            // until a value is filled in.
            var index = this.collectionMetadata.Count + 1;
            while (this.collectionMetadata.ContainsKey(string.Format(@"Key{0}", index))) index++;
            var key = string.Format(@"Key{0}", index);
            this.collectionMetadata.Add(new MetadataViewModel()
                {
                    Key = key
                });
        }

        protected void ListMetadata(System.Collections.Generic.IDictionary<string, string> dicMetadata)
        {
            // Replaces the loaded metadata; a null or empty dictionary leaves the list empty.
            this.lstMetadata.Clear();

            if (dicMetadata != null && dicMetadata.Count > 0)
            {
                foreach (var m in dicMetadata)
                {
                    this.lstMetadata.Add(new MetadataViewModel
                        {
                            Key = m.Key,
                            Value = m.Value
                        });
                }
            }
        }

        protected void ListProperties(object properties)
        {
            // Appends one row per public property without clearing lstProperties. Values are read
            // by reflection at call time, and a property with no setter is marked read-only.
            foreach (var p in properties.GetType().GetProperties())
            {
                var name = p.Name;
                var value = p.GetValue(properties);
                this.lstProperties.Add(new PropertyViewModel
                {
                    Name = name,
                    Value = value,
                    IsReadOnly = !p.CanWrite
                });
            }
        }

        public override void UIRefresh()
        {
            // Both collections are rebuilt from the loaded lists, so rows added or removed since
            // the last load are undone. Edits to loaded rows remain, because the same row objects
            // are added back.
            this.collectionProperties.Clear();
            this.collectionMetadata.Clear();

            this.lstProperties.ForEach(p => this.collectionProperties.Add(p));
            this.lstMetadata.ForEach(m => this.collectionMetadata.Add(m));
        }
    }
}
