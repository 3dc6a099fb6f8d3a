using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// A dictionary that reports its changes: CollectionChanged for added, removed and replaced
    /// entries (Reset on Clear), PropertyChanged for Count and the indexer. Enumeration follows
    /// insertion order.
    /// </summary>
    [Serializable]
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<TKey, TValue> items;
        private readonly List<TKey> order;

        [field: NonSerialized]
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableDictionary()
        {
            items = new Dictionary<TKey, TValue>();
            order = new List<TKey>();
        }

        public ObservableDictionary(IDictionary<TKey, TValue> dictionary) : this()
        {
            foreach (KeyValuePair<TKey, TValue> kv in dictionary)
            {
                items.Add(kv.Key, kv.Value);
                order.Add(kv.Key);
            }
        }

        public TValue this[TKey key]
        {
            get => items[key];
            set
            {
                if (items.TryGetValue(key, out TValue old))
                {
                    items[key] = value;
                    OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, old)), false);
                }
                else
                    Add(key, value);
            }
        }

        public ICollection<TKey> Keys => order.ToList();
        public ICollection<TValue> Values => order.Select(k => items[k]).ToList();
        public int Count => items.Count;
        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            items.Add(key, value);
            order.Add(key);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value), order.Count - 1), true);
        }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public bool Remove(TKey key)
        {
            if (!items.TryGetValue(key, out TValue value))
                return false;
            int index = order.IndexOf(key);
            items.Remove(key);
            order.RemoveAt(index);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, value), index), true);
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

        public void Clear()
        {
            items.Clear();
            order.Clear();
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), true);
        }

        public bool ContainsKey(TKey key) => items.ContainsKey(key);
        public bool Contains(KeyValuePair<TKey, TValue> item) => items.TryGetValue(item.Key, out TValue v) && EqualityComparer<TValue>.Default.Equals(v, item.Value);
        public bool TryGetValue(TKey key, out TValue value) => items.TryGetValue(key, out value);

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            foreach (KeyValuePair<TKey, TValue> kv in this)
                array[arrayIndex++] = kv;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => order.Select(k => new KeyValuePair<TKey, TValue>(k, items[k])).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void OnChanged(NotifyCollectionChangedEventArgs args, bool countChanged)
        {
            CollectionChanged?.Invoke(this, args);
            if (countChanged)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}
