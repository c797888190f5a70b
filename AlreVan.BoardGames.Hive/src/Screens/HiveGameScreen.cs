/*
 * Builds the in-game screen from two layers: a board layer seen through a BoundingSphereCamera
 * aimed at the board view, and a HUD layer created without a camera. Resize keeps the camera's
 * aspect ratio matched to the display.
 */
using AlreVan.BoardGames.BoardGameCommon.Screens;
using AlreVan.BoardGames.Hive.Views;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AlreVan.BoardGames.Hive.Screens
{
    public class HiveGameScreen : BoardGameScreen<HiveGameData, HiveGameSettings, HivePlayerData>
    {
        ScreenLayer boardLayer;
        ScreenLayer hudLayer;

        BoundingSphereCamera camera;

        public override void Resize()
        {
            // Width over height, so 1280 by 720 gives about 1.78; the float casts avoid integer
            // division.
            camera.AspectRatio = (float)Game.DisplayWidth / (float)Game.DisplayHeight;
            camera.ViewAngle = 45;
            base.Resize();
        }

        public HiveGameScreen(Game<HiveGameData, HiveGameSettings, HivePlayerData> Game, string BackgroundImage)
            : base(Game, BackgroundImage)
        {
            HiveBoardView boardView = new HiveBoardView(Game.Data);
            camera = new BoundingSphereCamera() { BoundingSphereTarget = boardView };
            boardLayer = new ScreenLayer(this, camera);
            boardLayer.AddView(boardView);
            AddLayer(boardLayer);
            ((HiveController)Game.Controller).KonamiCode.CodeEnteredRight += boardView.Controller_KonamiCodeEnteredRight;

            HiveHUDView hud = new HiveHUDView(Game.Data);
            hudLayer = new ScreenLayer(this);
            hudLayer.AddView(hud);
            AddLayer(hudLayer);

            rulesDialog = new HiveRulesDialog(Game, this);
        }

        public override IScreenLayer GetPauseOverlayScreenLayer()
        {
            // A new overlay layer is built on each call.
            return new PauseOverlayScreenLayer(this, "Textures/pause_overlay_hive");
        }

    }
}
