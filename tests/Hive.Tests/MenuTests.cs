using System.Collections;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AlreVan.BoardGames.Hive.Tests
{
    /// <summary>
    /// The program from its start to the main menu and its items, driven by the virtual pad.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture game;

        public MenuTests(GameFixture fixture)
        {
            game = fixture;
        }

        [Fact]
        public void BootsToTheMainMenuWhoseItemsOpenAndComeBack()
        {
            game.Run(BootsToTheMainMenuWhoseItemsOpenAndComeBackScript());
        }

        IEnumerable BootsToTheMainMenuWhoseItemsOpenAndComeBackScript()
        {
            yield return game.On(ScreenIdentifier.MainMenu);
            // Six down from the top is "High Scores".
            for (int i = 0; i < 6; i++)
                yield return game.Press(Buttons.DPadDown);
            yield return game.Press(Buttons.A);
            yield return game.On(ScreenIdentifier.HighScoreScreen);
            yield return game.Press(Buttons.B);
            yield return game.On(ScreenIdentifier.MainMenu);
            // The menu keeps its selection: three more (of nine) bring it back to the top for the
            // other tests.
            for (int i = 0; i < 3; i++)
                yield return game.Press(Buttons.DPadDown);
        }
    }
}
