// Stand-in for Il2CppInterop's Il2CppReferenceArray: a fixed-length array of references.
using System.Collections;
using System.Collections.Generic;

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    public partial class Il2CppReferenceArray<T>
    {
        /// <summary>
        /// A managed array here; Il2CppInterop's arrays wrap native IL2CPP memory.
        /// </summary>
        private readonly T[] _items;

        public Il2CppReferenceArray(int length) { _items = new T[length]; }

        public int Length => _items.Length;

        public T this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
