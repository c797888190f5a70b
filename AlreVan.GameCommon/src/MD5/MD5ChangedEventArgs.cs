/*
 * Event-argument types that carry a private copy of the data about to be hashed and, after
 * hashing, that data together with its hash string. Each constructor copies element by element, so
 * later changes to the caller's array do not reach NewData; null data throws at data.Length. The
 * string constructors store one byte per char by casting, which keeps only the low 8 bits of each
 * UTF-16 char.
 */
using System;

namespace MD5
{
    //Declare the MD5ChangingEventArgs & MD5ChangedEventArgs classes
    public class MD5ChangingEventArgs : EventArgs
    {
        public readonly byte[] NewData;
        public MD5ChangingEventArgs(byte[] data)
        {
            NewData = new byte[data.Length];
            for (int i= 0; i < data.Length; i++)
            {
                NewData[i] = data[i];
            }
        
        }
        public MD5ChangingEventArgs(string data)
        {
            NewData = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                NewData[i] = (byte)data[i];
            }
        }
    }

    public class MD5ChangedEventArgs: EventArgs
    {
        public readonly byte[] NewData;
        public readonly string FingerPrint;
        public MD5ChangedEventArgs(byte[] data, string HashedValue)
        {
            NewData = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                NewData[i] = data[i];
            }
            // Stored as given; no hashing happens in these types.
            FingerPrint = HashedValue;

        }
        public MD5ChangedEventArgs(string data, string HashedValue)
        {
            NewData = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                NewData[i] = (byte)data[i];
            }
            FingerPrint = HashedValue;
        }



    }
}
