// Stand-in for the UnityScript runtime (UnityScript.Lang): the dynamic Array that the scripts
// converted from UnityScript still use.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
    // A growable list of objects that keeps the order of insertion.
    public class Array : IEnumerable
    {
        private readonly List<object> items = new List<object>();

        public Array() { }

        public Array(params object[] values) { items.AddRange(values); }

        // The items of a System.Array (e.g. Enum.GetValues), in order.
        public static implicit operator Array(System.Array values)
        {
            Array result = new Array();
            foreach (object v in values)
                result.items.Add(v);
            return result;
        }

        public int length { get { return items.Count; } }

        public object this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        // Appends at the end and gives the new length.
        public int push(object value)
        {
            items.Add(value);
            return items.Count;
        }

        // Removes the first item and gives it (null when empty).
        public object shift()
        {
            if (items.Count == 0)
                return null;
            object head = items[0];
            items.RemoveAt(0);
            return head;
        }

        // Removes the first item equal to the value.
        public void Remove(object value) { items.Remove(value); }

        public void RemoveAt(int index) { items.RemoveAt(index); }

        public void clear() { items.Clear(); }

        // The items as text between separators: [3, 1, 2] joined with "," is "3,1,2".
        public string join(string separator) { return string.Join(separator, items); }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }
}
