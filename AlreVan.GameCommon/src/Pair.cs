namespace AlreVan.GameCommon
{
    /// <summary>
    /// Two values kept together, such as a tab's name and its content.
    /// </summary>
    public class Pair<T1, T2>
    {
        public T1 First { get; private set; }
        public T2 Second { get; private set; }

        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }
    }
}
