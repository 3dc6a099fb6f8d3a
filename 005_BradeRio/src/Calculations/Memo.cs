using System.Collections.Generic;

namespace BradeRio.Calculations
{
    /// <summary>
    /// Simple key-value cache; Add throws on a duplicate key, so callers check Contains first.
    /// </summary>
    public class Memo<Key, Value>
    {
        /// <summary>
        /// Holds all the previous actions.
        /// </summary>
        private Dictionary<Key, Value> history;

        public Memo()
        {
            history = new Dictionary<Key, Value>();
        }

        /// <summary>
        /// Adds a value to the history.
        /// </summary>
        /// <param name="key">parameter key</param>
        /// <param name="value">value given</param>
        public void Add(Key key, Value value)
        {
            history.Add(key, value);
        }

        /// <summary>
        /// Gets a value from memo by the specified key.
        /// </summary>
        /// <param name="key">parameter key</param>
        /// <returns></returns>
        public Value Get(Key key)
        {
            // A missing key yields default(Value), for example null or 0, which cannot be told
            // apart from a stored default.
            Value val;
            history.TryGetValue(key, out val);

            return val;
        }

        /// <summary>
        /// Returns true if the key exists in the memo.
        /// </summary>
        /// <param name="key">parameter key</param>
        /// <returns></returns>
        public bool Contains(Key key)
        {
            return history.ContainsKey(key);
        }
    }
}
