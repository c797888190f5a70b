/*
 * Minimal assertion helpers. Each failing check calls Fail, which throws InvalidOperationException
 * with the given message. A failed check therefore ends the calling code unless it is caught.
 * TestDelegate is a void delegate that takes no arguments.
 */
using MD5;

namespace AlreVan.GameCommon.FakeNunit {
    #region TestDelegate
    public delegate void TestDelegate();
    #endregion TestDelegate

    /// <summary>
    /// Stands in for NUnit's Assert: a failed check throws, as under NUnit.
    /// </summary>
    public static class Assert {
        public static void Fail(string message) {
            throw new System.InvalidOperationException(message);
        }

        public static void NotNull(object value, string message) {
            if (value == null) Fail(message);
        }

        public static void True(bool condition, string message) {
            if (!condition) Fail(message);
        }

        public static void False(bool condition, string message) {
            if (condition) Fail(message);
        }
    }
}
