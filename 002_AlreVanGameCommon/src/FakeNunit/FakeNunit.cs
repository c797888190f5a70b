using MD5;

namespace AlreVan.GameCommon.FakeNunit {
    #region TestDelegate
    /// <summary>
    /// The delegate takes nothing and returns nothing, so a test can pass any action to run.
    /// </summary>
    public delegate void TestDelegate();
    #endregion TestDelegate
}
