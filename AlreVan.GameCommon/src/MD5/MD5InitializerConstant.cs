namespace MD5 {
    /// <summary>
    /// It would be nice if we allowed these to be overridden, but we can't
    /// since I don't check for out of bounds values when writing the output.
    /// </summary>
    public enum MD5InitializerConstant : uint {
        /// <summary>
        /// These are the standard MD5 starting words A to D; changing them gives hashes that no
        /// longer match MD5.
        /// </summary>
        A = 0x67452301,
        B = 0xEFCDAB89,
        C = 0x98BADCFE,
        D = 0x10325476,
    }
}
