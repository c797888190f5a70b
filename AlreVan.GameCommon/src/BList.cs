using System;
using System.Collections.Generic;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// A List that can be pooled through Factory; Dispose hands it back to the pool.
    /// </summary>
    public class BList<T> : List<T>, IFactoryCreatable<BList<T>>, IDisposable
    {
        /// <summary>
        /// all blists should be created by Factory
        /// </summary>
        public BList()
        {
        }

        public static BList<T> Create(IEnumerable<T> items)
        {
            return Factory<BList<T>>.Create(items);
        }

        public void Initialize()
        {
            Clear();
        }

        public void Initialize(bool Setting)
        {
            throw new NotSupportedException();
        }

        public void Initialize(int Capacity)
        {
            Clear();
            if (this.Capacity < Capacity)
                this.Capacity = Capacity;
        }

        /// <summary>
        /// A is either a sequence of items or a single item.
        /// </summary>
        public void Initialize(Object A)
        {
            Clear();
            AddItemOrItems(A);
        }

        public void Initialize(Object A, Object B)
        {
            Clear();
            AddItemOrItems(A);
            AddItemOrItems(B);
        }

        private void AddItemOrItems(Object A)
        {
            if (A is IEnumerable<T>)
                AddRange((IEnumerable<T>)A);
            else
                Add((T)A);
        }

        /// <summary>
        /// Replaces the contents of Dest with this list's items.
        /// </summary>
        public void CopyTo(BList<T> Dest)
        {
            Dest.Clear();
            Dest.AddRange(this);
        }

        public T First()
        {
            return this[0];
        }

        public T Last()
        {
            return this[Count - 1];
        }

        public void Dispose()
        {
            Factory<BList<T>>.Release(this);
        }
    }
}
