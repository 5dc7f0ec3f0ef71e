using System.Collections.Generic;

namespace Core.Collections
{
    /// <summary>
    /// A dictionary that hands out its own int keys. Keys only grow: a key is never handed out
    /// again once used, even after its entry is removed or the dictionary cleared, and keys added
    /// from outside (e.g. ids restored from a save) are skipped as well.
    /// </summary>
    public class AutoKeyIntDictionary<T> : Dictionary<int, T>
    {
        public AutoKeyIntDictionary(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// The key that Add(T) will use next, unless another key is added first.
        /// </summary>
        public int ProposeKey()
        {
            while (ContainsKey(nextKey))
            {
                nextKey++;
            }
            return nextKey;
        }

        /// <summary>
        /// Adds the value under the proposed key and returns that key.
        /// </summary>
        public int Add(T value)
        {
            int key = ProposeKey();
            Add(key, value);
            return key;
        }

        public new void Add(int key, T value)
        {
            base.Add(key, value);
            if (key >= nextKey)
            {
                nextKey = key + 1;
            }
        }

        // Keys start at 1, so a default 0 id never names an entry.
        int nextKey = 1;
    }
}
