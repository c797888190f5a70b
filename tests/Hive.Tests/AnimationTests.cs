/*
 * Checks the engine's animations, vector and number helpers, a frame-rate counter and the
 * bounding-sphere camera. Pure calculations run straight on the test thread. Scripts that need the
 * graphics device or the animation manager are handed to the shared GameFixture, which steps them
 * between frames. The camera script waits on game.Frames while the animation manager drives its
 * Pitch animations.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Animations;
using Microsoft.Xna.Framework;
using Xunit;

namespace AlreVan.BoardGames.Hive.Tests
{
    /// <summary>
    /// The engine's animations, vector maths, number formatting and camera, used directly; what
    /// needs the graphics device or the animation manager runs inside the game.
    /// </summary>
    [Collection("Game")]
    public class AnimationTests
    {
        readonly GameFixture game;

        public AnimationTests(GameFixture fixture)
        {
            game = fixture;
        }

        [Fact]
        public void ColorTraitsAddInByteUnitsAndBlendPremultipliedColors()
        {
            var traits = new ColorAnimationValueTraits();
            // Add adds the float to all four channels, alpha included: (10, 20, 30, 40) plus 5
            // gives (15, 25, 35, 45).
            Assert.Equal(new Color(15, 25, 35, 45), traits.Add(new Color(10, 20, 30, 40), 5f));
            // Half-transparent grey stays itself between equal endpoints.
            Color grey = new Color(64, 64, 64, 128);
            Assert.Equal(grey, traits.Interpolate(grey, grey, 0.5f));
            // Halfway from Transparent (0, 0, 0, 0) to (64, 64, 64, 128) halves every channel,
            // giving (32, 32, 32, 64).
            Assert.Equal(new Color(32, 32, 32, 64), traits.Interpolate(Color.Transparent, grey, 0.5f));
        }

        [Fact]
        public void TotalDurationsCountEveryLoopAndStayUnboundedAfterADelay()
        {
            // Three empty frame files in a folder named per process; the test reads nothing but
            // their number.
            string folder = Path.Combine(Path.GetTempPath(), "hive-frames-" + Environment.ProcessId);
            Directory.CreateDirectory(folder);
            for (int i = 0; i < 3; i++)
                File.WriteAllText(Path.Combine(folder, "frame" + i + ".xnb"), "");
            try
            {
                Texture2DAnimation frames = Factory<Texture2DAnimation>.Create();
                frames.TextureDirectory = new DirectoryInfo(folder);
                frames.IterationLimit = 3;
                // Expected 9/60 s, about 0.15: three frames at a sixtieth of a second each, over
                // an IterationLimit of three loops.
                Assert.Equal(9 / 60.0, frames.GetTotalDuration(null, null).TotalSeconds, 3);
            }
            finally
            {
                // The folder is deleted even when the assertion fails.
                Directory.Delete(folder, true);
            }

            // Neither Duration nor Speed: unbounded, with or without a start delay.
            SingleFromToByAnimation fade = Factory<SingleFromToByAnimation>.Create();
            fade.To = 1f;
            fade.StartDelay = TimeSpan.FromSeconds(1);
            // A start delay does not make the total finite: with no end time the total stays
            // TimeSpan.MaxValue and is not delay plus anything.
            Assert.Equal(TimeSpan.MaxValue, fade.GetTotalDuration(0f, 0f));
        }

        /// <summary>Straight-line steps between the start and end values.</summary>
        class LinearTransformAnimation : TransformAnimation
        {
            /// <summary>
            /// Starts at the origin with no rotation and unit scale, and runs for one second.
            /// </summary>
            public LinearTransformAnimation(Vector3 endPosition, Quaternion endRotation, Vector3 endScale)
                : base(Vector3.Zero, endPosition, Quaternion.Identity, endRotation, Vector3.One, endScale, TimeSpan.FromSeconds(1))
            {
            }

            protected override void UpdatePosition(float Percent) { Position = Vector3.Lerp(StartPosition, EndPosition, Percent); }
            protected override void UpdateRotation(float Percent) { Rotation = Quaternion.Slerp(StartRotation, EndRotation, Percent); }
            protected override void UpdateScale(float Percent) { Scale = Vector3.Lerp(StartScale, EndScale, Percent); }
        }

        [Fact]
        public void ATransformAnimationEndsOnItsEndValues()
        {
            Quaternion turn = Quaternion.CreateFromAxisAngle(Vector3.UnitY, 1f);
            var animation = new LinearTransformAnimation(new Vector3(1, 2, 3), turn, new Vector3(2, 2, 2));
            bool completed = false;
            animation.AnimationComplete += (sender, e) => completed = true;
            // Each Update passes 0.5 s of elapsed time. The first puts Percent at one half, so
            // Position is half of (1, 2, 3). The second reaches the full second, raises
            // AnimationComplete and leaves exactly the end values.
            animation.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5)));
            Assert.Equal(new Vector3(0.5f, 1f, 1.5f), animation.Position);
            animation.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5)));
            Assert.True(completed);
            Assert.Equal(new Vector3(1, 2, 3), animation.Position);
            Assert.Equal(turn, animation.Rotation);
            Assert.Equal(new Vector3(2, 2, 2), animation.Scale);
        }

        [Fact]
        public void GetRotationToTurnsOppositeVectorsAHalfTurn()
        {
            // Opposite vectors have a zero cross product, so no turning axis follows from them.
            // Three directions, one of them off every axis, must each turn onto their own negation
            // within 1e-3.
            foreach (Vector3 from in new[] { Vector3.UnitZ, Vector3.UnitX, new Vector3(1, 2, 3) })
            {
                Quaternion rotation = from.GetRotationTo(-from);
                Vector3 turned = Vector3.Transform(Vector3.Normalize(from), rotation);
                Assert.True(Vector3.Distance(-Vector3.Normalize(from), turned) < 1e-3f, from + " turned to " + turned);
            }
        }

        [Fact]
        public void NumbersFormatWithARoundingCarryAndTheFrameRateCounterShowsItsText()
        {
            // 0.9996 to three places rounds up and carries into the units, giving "1.000". −2.999
            // keeps its sign as "-3.00", and 2.349 rounds to "2.35".
            Assert.Equal("1.000", new StringBuilder().Concat(0.9996f, 3).ToString());
            Assert.Equal("-3.00", new StringBuilder().Concat(-2.999f, 2).ToString());
            Assert.Equal("2.35", new StringBuilder().Concat(2.349f, 2).ToString());
            game.Run(FrameRateCounterScript());
        }

        IEnumerable FrameRateCounterScript()
        {
            // Content is loaded before the counter joins Components. It is removed again
            // afterwards so the shared game goes on without it.
            var counter = new FrameRateCounter(game.Game);
            counter.LoadContent_DuringLoadingScreen();
            game.Game.Components.Add(counter);
            // Drawn for a few frames (below 60 fps it shows "fps: 0" in the first second).
            yield return game.Frames(3);
            game.Game.Components.Remove(counter);
        }

        /// <summary>A fixed sphere for the camera to frame.</summary>
        class Sphere : IHasBoundingSphere
        {
            public event EventHandler<EventArgs> BoundingSphereChanged { add { } remove { } }
            public BoundingSphere BoundingSphere { get; set; }
        }

        [Fact]
        public void TheCameraFramesANewTargetAndFollowsAPitchAnimation()
        {
            game.Run(CameraScript());
        }

        IEnumerable CameraScript()
        {
            // Sphere of radius 5 centred at x = 10. The camera should end on the +Z side of it at
            // 5 / tan(ViewAngle / 2), where the radius fills half the view angle.
            var camera = new BoundingSphereCamera();
            camera.BoundingSphereTarget = new Sphere { BoundingSphere = new BoundingSphere(new Vector3(10, 0, 0), 5) };
            // The framing glides there in half a second (60 updates make a second).
            yield return game.Frames(60);
            // One Update with a zero GameTime applies the camera's current state before Position
            // is read.
            camera.Update(new GameTime());
            float distance = 5 / (float)Math.Tan(camera.ViewAngle / 2);
            Assert.True(Vector3.Distance(new Vector3(10, 0, distance), camera.Position) < 0.01f, "camera at " + camera.Position);

            yield return Pitch(camera, -0.5f);
            // If the orbit keeps its radius d, pitching to −0.5 puts the camera at a height of
            // about d × sin 0.5 ≈ 0.48d, which clears d/3.
            Assert.True(camera.Position.Y > distance / 3, "camera at " + camera.Position);
            // Pitch stays between level and straight down, as PitchBy keeps it.
            yield return Pitch(camera, 0.5f);
            // +0.5 lies outside the allowed range and is held at level, so the camera comes back
            // to its first position.
            Assert.True(Vector3.Distance(new Vector3(10, 0, distance), camera.Position) < 0.01f, "camera at " + camera.Position);
        }

        IEnumerable Pitch(BoundingSphereCamera camera, float to)
        {
            // Animates the camera's Pitch property to the target over 0.1 s through the animation
            // manager. It then waits 20 frames, a third of a second at 60 updates, for the
            // animation to finish, and updates the camera once so Position reflects it.
            SingleFromToByAnimation pitch = Factory<SingleFromToByAnimation>.Create();
            pitch.To = to;
            pitch.TargetProperty = "Pitch";
            pitch.Duration = TimeSpan.FromSeconds(0.1);
            GameBase.AnimationManager.StartAnimation(pitch, camera);
            yield return game.Frames(20);
            camera.Update(new GameTime());
        }
    }
}
