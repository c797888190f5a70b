using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Screens
{
    /// <summary>
    /// A loading screen which, on a background thread, loads the content of every game component implementing ILoadDuringLoadingScreen and then runs an AllocateObjects delegate, showing the progress in a progress bar.
    /// <para />
    /// The allocation delegate receives this screen as its sole argument. It may update PercentAllocated, and it should finish by setting &quot;AllocationIsComplete=true&quot;, after which the game moves on to the next screen.
    /// </summary>
    public class PreAllocatorLoadingScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> : Screen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
        where TBackgroundLayer : IBackgroundLayer
    {
        #region Fields
        private const int DEFAULT_PROGRESS_BAR_HEIGHT = 50;
        private bool hasStartedThread;
        private Thread PreAllocatorThread;
        private bool _allocationIsComplete;
        private AllocateObjects _allocationDelegate;
        private ScreenIdentifier _nextScreenIdentifier;
        public ProgressBarScreenLayer ProgressBarScreenlayer;
        /// <summary>
        /// The two lockers are public so that the allocation delegate can share them.
        /// </summary>
        public readonly object AllocationIsComplete_Locker = new object();
        public readonly object Percent_Locker = new object();
        public bool AllocationIsComplete
        {
            get
            {
                Boolean data;
                lock (AllocationIsComplete_Locker)
                {
                    data = _allocationIsComplete;
                }
                return data;
            }
            set
            {
                lock (AllocationIsComplete_Locker)
                {
                    _allocationIsComplete = value;
                }
            }
        }

        /// <summary>
        /// Allows you to update the ProgressBarScreenlayer.Percent value from within the AllocateObjects(x) method.
        /// </summary>
        public int PercentAllocated
        {
            get
            {
                int data;
                lock (Percent_Locker)
                {
                    data = ProgressBarScreenlayer.Percent;
                }
                return data;
            }
            set
            {
                lock (Percent_Locker)
                {
                    ProgressBarScreenlayer.Percent = value;
                }
            }
        }
        #endregion

        #region Initalization
        public PreAllocatorLoadingScreen(
            Game<TGameData, TGameSettings, TPlayerData> game,
            String backgroundImage,
            String backgroundMusic,
            ScreenIdentifier nextScreenIdentifier,
            AllocateObjects allocationDelegate)
            : base(game, backgroundImage, backgroundMusic)
        {
            this._nextScreenIdentifier = nextScreenIdentifier;
            this._allocationDelegate = allocationDelegate;
            this.ProgressBarScreenlayer = new ProgressBarScreenLayer(this);
            this.ProgressBarScreenlayer.BackgroundColor = Color.DarkGray;
            // Centered within the title-safe area, half its width, having a constant height:
            Rectangle titleSafeArea = MotiveUtil.GetTitleSafeArea_WithWindowsScaling();
            // With a title-safe width of 1152 the bar is 576 wide, with 288 on each side, and sits
            // vertically centred at a height of 50.
            Int32 barWidth = (Int32)System.Math.Floor(titleSafeArea.Width / 2d);
            this.ProgressBarScreenlayer.Boundaries = new Rectangle(
                titleSafeArea.X + (Int32)System.Math.Floor((titleSafeArea.Width - barWidth) / 2d),
                titleSafeArea.Y + (Int32)System.Math.Floor((titleSafeArea.Height - DEFAULT_PROGRESS_BAR_HEIGHT) / 2d),
                barWidth,
                DEFAULT_PROGRESS_BAR_HEIGHT);
            this.AddLayer(ProgressBarScreenlayer);
        }
        #endregion

        #region Updates
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // This block kicks off the Pre-Allocation thread at the specifically-matched GameFlow stage/Screen.
            if (!hasStartedThread)
            {
                KickOffPreAllocationThread();
                return;
            }
            if (this.AllocationIsComplete)
            {
                // This is set on every frame once allocation is complete; the game flow handles
                // the actual switch.
                Game.Data.NextScreenIdentifier = this._nextScreenIdentifier;
            }
        }
        #endregion

        #region Allocation Methods
        /// <summary>
        /// This method is meant to be called during this screen's Update() method.<para />
        /// </summary>
        public void KickOffPreAllocationThread()
        {
            // Assigning the field only after Start() means two overlapping calls could both pass
            // this check.
            FakeNunit.Assert.False(hasStartedThread, "Do NOT call PreAllocatorLoadingScreen.KickOffPreAllocationThread() more than once per program execution. It's not written to handle race-conditions.");
            // The screen's own content loads on the calling thread before the thread starts; the
            // worker skips this screen for that reason.
            this.LoadContent_DuringLoadingScreen();
            this.PreAllocatorThread = new Thread(RunAllocationDelegate);
            this.PreAllocatorThread.Name = "PreAllocations";
            this.PreAllocatorThread.IsBackground = true;
            this.PreAllocatorThread.Start();
            this.hasStartedThread = true;
        }

        private void RunAllocationDelegate()
        {
            FakeNunit.Assert.NotNull(this._allocationDelegate,
                "Must pass in a valid delegate to PreAllocatorBeginScreen. This should be a method which pre-allocates a ton of objects for later use.");
            // The component list is read on this thread while the main thread may still modify it.
            int compCount = Game.Components.Count;
            int percent = 0;
            foreach (GameComponent comp in (Game.Components))
            {
                if (comp is ILoadDuringLoadingScreen && comp != this)
                {
                    (comp as ILoadDuringLoadingScreen).LoadContent_DuringLoadingScreen();
                }
                ++percent;
                // Component loading fills only the first half of the bar, for example 10
                // components end at 10*100/20 = 50%, and the delegate is expected to drive the
                // rest to 100; with zero components the loop body never runs.
                PercentAllocated = (percent*100)/(compCount * 2);
            }

            // The delegate must set AllocationIsComplete itself, otherwise the screen never
            // advances.
            _allocationDelegate(this); // called once per game, in a separate thread.
        }
        #endregion

        #region Nested types
        public delegate void AllocateObjects(PreAllocatorLoadingScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> loadingScreen);
        #endregion
    }
}
