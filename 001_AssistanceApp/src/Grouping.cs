using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace AssistanceApp
{
    /// <summary>
    /// Custom grouping for a list view
    /// <para></para>
    /// <paramref name="key"/> is the key, required in the cell to display as the group name
    /// </summary>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        /// <summary>
        /// Read by the list cell as the group heading. It is set only in the constructor.
        /// </summary>
        public K Key { get; private set; }
        
        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            // Adds through Items, so no CollectionChanged events fire while the group is filled. A
            // null items argument throws.
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
