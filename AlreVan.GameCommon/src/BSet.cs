using System;
using System.Collections.Generic;
using System.Linq;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// A set that keeps its items sorted whenever they are IComparable,
    /// and ignores duplicates and null items.
    /// </summary>
    public class BSet<T> : IFactoryCreatable<BSet<T>>, IDisposable
    {
        /// <summary>
        /// Reset to true by Clear and never set false, so Homogenous always reports true.
        /// </summary>
        private Boolean sametype;

        /// <summary>
        /// this is the core of the class:
        /// the underlying list, kept sorted when its items are IComparable
        /// </summary>

        private BList<T> myset;

        /// <summary>
        /// all bsets should be created by Factory
        /// </summary>
        [Obsolete]
        public BSet()
        {
            myset = new BList<T>();
        }

        public delegate Object Map(Object o);
        /// <summary>
        /// Initializes a new instance of the BSet class using the default value.
        /// </summary>
        public void Initialize()
        {
            // Refills from a factory-made list, then hands that list back to the factory with
            // Dispose.
            Clear();
            BList<T> tmp = Factory<BList<T>>.Create();
            DoAdd(tmp);
            tmp.Dispose();
        }

        /// <summary>
        /// Not supported for a BSet.
        /// </summary>
        /// <throws>
        /// Not supported!
        /// </throws>
        public void Initialize(bool Setting)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Initializes a new instance of the BSet class using the given Capacity.
        /// </summary>
        public void Initialize(int Capacity)
        {
            Clear();
            // Clears before setting Capacity so the capacity is never set below the current count.
            myset.Capacity = Capacity;
        }

        public void Initialize(Object A)
        {
            Clear();
            BList<T> tmp = Factory<BList<T>>.Create(A);
            DoAdd(tmp);
            tmp.Dispose();
        }

        public void Initialize(Object A, Object B)
        {
            Clear();
            BList<T> tmp = Factory<BList<T>>.Create(A, B);
            DoAdd(tmp);
            tmp.Dispose();
        }

        /// <summary>
        /// Goes through Add, so items already in Dest and null items are skipped.
        /// </summary>
        public void CopyTo(BSet<T> Dest)
        {
            for (Int32 i = 0; i < this.Count; i++)
            {
                T obj = this[i];
                Dest.Add(obj);
            }
        }

        public void Dispose()
        {
            Factory<BSet<T>>.Release(this);
        }

        #region Boolean getter and add/subtract operators

        /// <summary>
        /// Removes all items from the BSet
        /// </summary>
        public void Clear()
        {
            myset.Clear();
            this.sametype = true;
        }

        /// <summary>
        /// Adds an item to the BSet
        /// </summary>
        /// <param name="obj">
        /// Item to be added
        /// </param>
        public Boolean Add(T obj)
        {
            // Nulls and duplicates are rejected and report false; the list is resorted after each
            // successful add.
            if (obj != null && !this.Contains(obj))
            {
                myset.Add(obj);
                HomogenityTest();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds an array of items to the BSet 
        /// </summary>
        /// <param name="values">
        /// Array of items to be added
        /// </param>
        public void AddRange(T[] values)
        {
            DoAdd(values);
        }

        /// <summary>
        /// number of items stored inside the Set
        /// </summary>
        public Int32 Count
        {
            get { return myset.Count; }
        }

        /// <summary>
        /// Finds a single item in the BSet
        /// </summary>
        /// <param name="obj">
        /// The item we are looking for
        /// </param>
        /// <returns>
        /// True if the item is in the set
        /// </returns>
        public Boolean Contains(T obj)
        {
            // The set holds no null items, so a null probe is never in it.
            if (myset.Count == 0 || obj == null)
                return false;

            // Binary search is used only when the first item and the probe share a runtime type
            // and are IComparable, which relies on the list being sorted; otherwise a linear
            // search.
            if (this.Homogenous && this.myset[0].GetType() == obj.GetType() && obj is IComparable)
                return (this.myset.BinarySearch(0, myset.Count, obj, null) >= 0);

            return myset.Contains(obj);
        }

        /// <summary>
        /// is this set contains only one type of thing?
        /// </summary>
        public Boolean Homogenous
        {
            get { return this.sametype; }
        }

        /// <summary>
        /// Removes an item from the BSet
        /// </summary>
        /// <param name="obj">
        /// Item to be removed
        /// </param>
        public Boolean Remove(T obj)
        {
            if (!Contains(obj))
                return false;
            myset.Remove(obj);
            HomogenityTest();
            return true;
        }

        /// <summary>
        /// removes an array of values from the BSet
        /// </summary>
        public void Remove(params T[] values)
        {
            // Removes without checking membership, then resorts once for the whole batch.
            foreach (T item in values)
                myset.Remove(item);
            HomogenityTest();
        }

        /// <summary>
        /// Returns the first item in the set, or throws an exception
        /// if the set is empty
        /// </summary>
        public T First()
        {
            return this.myset.First();
        }

        /// <summary>
        /// Returns the first item in the set, or the default value if the
        /// set is empty
        /// </summary>
        public T FirstOrDefault()
        {
            return this.myset.FirstOrDefault();
        }

        #endregion

        #region Comparison Operators
        /// <inheritdoc />
        public override Boolean Equals(Object obj)
        {
            if (!(obj is BSet<T>))
                return false;
            return this.Equals((BSet<T>)obj);
        }
        /// <inheritdoc />
        public Boolean Equals(BSet<T> obj)
        {
            // quick check: null objects aren't equal
            if ((object)obj == null)
                return false;
            if (this.Homogenous != obj.Homogenous)
                return false;
            if (this.Count != obj.Count)
                return false;
            // After the count check, sets of the same size are equal when one holds every item
            // of the other.
            return this <= obj;
        }
        /// <inheritdoc />
        public T this[Int32 i]
        {
            get
            {
                return myset[i];
            }
        }

        public void CopyTo(List<T> list)
        {
            list.Clear();
            list.AddRange(this.myset);
        }
        #endregion

        #region Set-Set Comparison Operators
        /// <summary>
        /// this is the subset operator
        /// </summary>
        public static Boolean operator <=(BSet<T> lhs, BSet<T> rhs)
        {
            // A larger left side can never be a subset, so the per-item search is skipped.
            if (lhs.Count > rhs.Count)
                return false;

            Boolean containsall = true;
            for (Int32 i = 0; (containsall) && (i < lhs.Count); i++)
                if (!rhs.Contains(lhs[i]))
                    containsall = false;
            return containsall;
        }
        /// <inheritdoc />
        public static Boolean operator >=(BSet<T> lhs, BSet<T> rhs)
        {
            return (rhs <= lhs);
        }
        /// <inheritdoc />
        public static Boolean operator <(BSet<T> lhs, BSet<T> rhs)
        {
            // count of left side needs to be less
            if (lhs.Count >= rhs.Count)
                return false;
            // if they are equal
            if (lhs == rhs)
                return false;
            // finally, subset test
            return (lhs <= rhs);
        }
        /// <inheritdoc />
        public static Boolean operator >(BSet<T> lhs, BSet<T> rhs)
        {
            return (rhs < lhs);
        }
        /// <inheritdoc />
        public static Boolean operator ==(BSet<T> lhs, BSet<T> rhs)
        {
            // Calls the static object.Equals, which handles null on either side before reaching
            // the instance Equals.
            return Equals(lhs, rhs);
        }
        /// <inheritdoc />
        public static Boolean operator !=(BSet<T> lhs, BSet<T> rhs)
        {
            return !Equals(lhs, rhs);
        }
        #endregion

        /// <summary>
        /// Mapped values that turn out null or repeated are dropped by AddRange, so the result can
        /// be smaller than s.
        /// </summary>
        public BSet<T> MapToSet(BSet<T> s, Map m)
        {
            BSet<T> r = new BSet<T>();
            T[] objs = new T[s.Count];
            for (Int32 i = 0; i < s.Count; i++)
            {
                T obj = s[i];
                objs[i] = (T)m(obj);
            }
            r.AddRange(objs);
            return r;
        }

        /// <summary>
        /// returns a semi unique code for the set:
        /// it is the sum of the hashcodes of its elements
        /// </summary>
        public override Int32 GetHashCode()
        {
            // Addition may overflow and wrap; that is acceptable for a hash. An order-independent
            // sum keeps equal sets equal whatever their order.
            Int32 rtn = 0;
            foreach (T Item in myset)
                rtn += Item.GetHashCode();
            return rtn;
        }

        /// <summary>
        /// returns any one item from the set
        /// </summary>
        public T GrabOneItem()
        {
            if (myset.Count > 0)
                return myset[0];
            else
                return default(T);
        }

        #region internals
        /// <summary>
        /// Sorts whenever the first item is IComparable, which keeps the binary search in Contains
        /// valid; the return value is always true.
        /// </summary>
        private Boolean HomogenityTest()
        {
            if (myset.Count > 0)
                if (myset[0] is IComparable)
                    myset.Sort();
            return true;
        }

        private void DoAdd(IList<T> Values)
        {
            for (Int32 i = 0; i < Values.Count; i++)
            {
                T v = Values[i];
                // Add skips nulls and repeats and keeps the list sorted, which the binary search
                // in Contains needs for the next value.
                Add(v);
            }
            HomogenityTest();
        }
        #endregion
    }
}
