// Replacement for the outside MD5 class the game used: hands the work on to
// System.Security.Cryptography.MD5. Each char of Value is narrowed to a byte, as MD5ChangingEventArgs does.
namespace MD5
{
    public class MD5
    {
        private string _value = "";

        public string Value
        {
            set { _value = value ?? ""; }
        }

        /// <summary>
        /// The digest of Value as hexadecimal digits.
        /// </summary>
        public string FingerPrint
        {
            get
            {
                byte[] data = new byte[_value.Length];
                for (int i = 0; i < _value.Length; i++)
                    data[i] = (byte)_value[i];
                return System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(data));
            }
        }
    }
}
