/*
 * Avatar description with no data: IsValid always returns true, and CreateRandom returns a new
 * empty instance.
 */
namespace AlreVan.GameCommon
{
    public class WindowsAvatarDescription
    {
        public bool IsValid
        {
            get { return true; }
        }

        public static WindowsAvatarDescription CreateRandom()
        {
            return new WindowsAvatarDescription();
        }
    }
}
