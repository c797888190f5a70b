/*
 * Keeps a per-type pool of reusable objects guarded by one static lock. Create takes an instance
 * from the pool and initializes it, Copy takes one and fills it from a source, and Release puts
 * one back. When the pool is empty, the total count, including checked-out objects, is doubled
 * before one is handed out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon
{
    public class Factory<T> where T : IFactoryCreatable<T>, new()
    {
        private static readonly Object factoryLock = new Object();

        private static Stack<T> _memoryPool = new Stack<T>();
        private static int _checkedOutCount = 0;

        public static void SetMinimumSize(int NewMinSize)
        {
            lock (factoryLock)
            {
                // Only the shortfall is created: NewMinSize 10 with 4 pooled and 3 checked out
                // pushes 3 new objects, and a smaller size removes nothing.
                int Required = NewMinSize - (_memoryPool.Count + _checkedOutCount);
                if (Required > 0)
                    for (int ind = 0; ind < Required; ind++)
                        _memoryPool.Push(new T());
            }
        }

        public static void SetMinimumSize(int NewMinSize, int MinCapacityOfUnallocatedObjects)
        {
            lock (factoryLock)
            {
                int Required = NewMinSize - (_memoryPool.Count + _checkedOutCount);
                if (Required > 0)
                    for (int ind = 0; ind < Required; ind++)
                    {
                        T NewObject = new T();
                        // Objects made by this overload are initialized with the given capacity
                        // before they enter the pool.
                        NewObject.Initialize(MinCapacityOfUnallocatedObjects);
                        _memoryPool.Push(NewObject);
                    }
            }
        }


        public static T Copy(T Source)
        {
            T NewObject = GetInstance();
            // No Initialize call is made here; the new object's state comes only from
            // Source.CopyTo.
            Source.CopyTo(NewObject);
            return NewObject;
        }

        private static T GetInstance()
        {
            T Result = default(T);
            lock (factoryLock)
            {
                if (_memoryPool.Count > 0)
                {
                    Result = _memoryPool.Pop();
                    _checkedOutCount++;
                }
                else
                {
                    int Current = _memoryPool.Count + _checkedOutCount;
                    // With 3 objects checked out and none pooled, Desired is 6, so SetMinimumSize
                    // pushes 3 and the recursive call pops one; the lock is re-entrant, so these
                    // nested locks on the same thread do not deadlock.
                    int Desired = Math.Max(1, Current * 2);
                    SetMinimumSize(Desired);
                    Result = GetInstance();
                }
            }
            return Result;
        }
        public static T Create()
        {
            T Result = GetInstance();
            Result.Initialize();
            return Result;
        }
        public static T Create(bool Setting)
        {
            T Result = GetInstance();
            Result.Initialize(Setting);
            return Result;
        }
        public static T Create(int Capacity)
        {
            T Result = GetInstance();
            Result.Initialize(Capacity);
            return Result;
        }
        public static T Create(Object A)
        {
            T Result = GetInstance();
            Result.Initialize(A);
            return Result;
        }
        public static T Create(Object A, Object B)
        {
            T Result = GetInstance();
            Result.Initialize(A, B);
            return Result;
        }
        public static void Release(T Released)
        {
            lock (factoryLock)
            {
                // The count drops and the object is available to the next GetInstance; it is not
                // reset here.
                _checkedOutCount--;
                _memoryPool.Push(Released);
            }
        }
    }
}
