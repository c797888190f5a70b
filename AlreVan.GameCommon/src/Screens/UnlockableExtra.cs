/*
 * Describes one unlockable extra: its game, its name, how to unlock it, whether it is unlocked,
 * and an image that LoadTexture loads on demand. Boundary and DescriptionScreenLayer hold its
 * layout for the UI.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlreVan.GameCommon.Animations;
using AlreVan.GameCommon.Screens;
using AlreVan.GameCommon.Screens.ScreenLayers;

namespace AlreVan.GameCommon.Screens
{
    public class UnlockableExtra
    {
        public const int TEXTURE_WIDTH = 128;
        public const int TEXTURE_HEIGHT = 128;

        public string GameName { get; set; }
        public string ExtraName { get; set; }
        public string HowToUnlock { get; set; }
        public bool IsUnlocked { get; set; }
        public string ImageFileName
        {
            get
            {
                return _imageFileName;
            }
            set
            {
                _imageFileName = value;
                // The image is reloaded only if one was already loaded; otherwise the new name
                // waits for LoadTexture.
                if (ImageTexture != null)
                {
                    ImageTexture = null;
                    LoadTexture();
                }
            }
        }
        public Texture2D ImageTexture;

        // for UI stuff
        public Rectangle Boundary { get; set; }
        public TextBlobScreenLayer DescriptionScreenLayer;

        private string _imageFileName;

        public UnlockableExtra(string gameName, string extraName, string imageFileName, string howToUnlock, bool isUnlocked)
        {
            GameName = gameName;
            ExtraName = extraName;
            HowToUnlock = howToUnlock;
            IsUnlocked = isUnlocked;
            // ImageTexture is still null at this point, so setting the name here loads nothing.
            ImageFileName = imageFileName;
            // The boundary starts as the whole title-safe area until the UI assigns one.
            Boundary = GameBase.GraphicsDevice.Viewport.TitleSafeArea;
        }

        public void LoadTexture()
        {
            // Loads the texture once; an empty name leaves ImageTexture null.
            if (ImageTexture == null && !string.IsNullOrEmpty(ImageFileName))
            {
                ImageTexture = MotiveUtil.LoadContent<Texture2D>(ImageFileName);
            }
        }
    }
}
