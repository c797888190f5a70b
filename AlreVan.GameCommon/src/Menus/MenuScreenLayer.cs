/*
 * Keeps a list of menu options, tracks which one is hovered and draws them stacked from top to
 * bottom inside a viewing area. Moving the selection steps one option at a time with wrap-around,
 * skips disabled options and plays a navigation sound. Choosing an option plays a click and marks
 * it selected. Option heights come from the render strategy and must be recomputed after the list
 * changes, because Draw indexes them in step with the options. Derived classes supply DrawOption
 * to render each option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using AlreVan.GameCommon.Animations;

namespace AlreVan.GameCommon.Menus
{
    public abstract class MenuScreenLayer : ScreenLayer, IMenuScreenLayer
    {
        /// <summary>
        /// The order here is both the draw order, top to bottom, and the index order used by
        /// SelectedOptionIndex.
        /// </summary>
        protected List<MenuOption> menuOptions;

        /// <summary>
        /// Moves the hovered menu option one step towards the given index, wrapping around 
        /// and skipping disabled options.
        /// </summary>
        public int SelectedOptionIndex 
        {
            get { return selectedMenuIndex; }

            set 
            {
                // With no options the index becomes -1, and nothing is hovered or played.
                if (menuOptions.Count == 0)
                {
                    selectedMenuIndex = -1;
                    return;
                }
                
                // Wrapping increase
                if (value > selectedMenuIndex)
                {
                    int newSelectedMenuIndex = (selectedMenuIndex + 1) % menuOptions.Count;
                    ChangeSelectedOption(newSelectedMenuIndex, 1);
                }

                // Wrapping descrease
                else if (value < selectedMenuIndex)
                {
                    // Adds Count before the modulo so it stays non-negative. From -1 (nothing
                    // hovered) it moves to the last option.
                    int newSelectedMenuIndex = (selectedMenuIndex < 0) ? menuOptions.Count - 1 : (selectedMenuIndex + menuOptions.Count - 1) % menuOptions.Count;
                    ChangeSelectedOption(newSelectedMenuIndex, -1);
                }
            }
        }

        public void ClearSelectedOptionIndex()
        {
            selectedMenuIndex = -1;
        }
        #region Private instance data fields
        /// <summary>
        /// -1 means nothing is hovered; the option flags are kept in step through SetHovered and
        /// SetNotHovered.
        /// </summary>
        int selectedMenuIndex;

        /// <summary>
        /// Holds one height per option, in the same order as menuOptions, filled in by
        /// RenderStrategy.
        /// </summary>
        protected List<int> optionHeights = new List<int>();
        protected Rectangle optionViewingArea;
        #endregion
        #region Properties

        #region Font options
        protected Color textColor = Color.White;
        protected SpriteFont menuNavigationFont;
        protected SpriteFont menuHoverFont;   // For the currently highlighted item the mouse is pointed at
        #endregion

        /// <summary>
        /// This is how we are determining how to choose which between scaling or adding new lines when
        /// one of the menu options renders deceedingly large, and needs additional space in which to 
        /// render.
        /// </summary>
        public IMenuOptionRenderStrategy RenderStrategy { get; set; }

        public int OptionsCount {get {return menuOptions.Count;}}
        /// <summary>
        /// Counted by walking the list on each call.
        /// </summary>
        public int EnabledOptionsCount
        {
            get
            {
                int result = 0;
                foreach (MenuOption option in menuOptions)
                {
                    if (option.IsEnabled)
                    {
                        result++;
                    }
                }
                return result;
            }
        }

        public bool PlaySoundOnSelection {get;set;}
        public bool DrawBorder { get; set; }
        public int BorderThickness { get; set; }
        public Color BorderColor { get; set; }
        
        #endregion
        #region Constructors
        public MenuScreenLayer(IScreen Screen) : base(Screen)
        {
            // Default to the ScaledToFit strategy
            RenderStrategy = new MenuOptionRenderStrategy_ScaledToFit();

            PlaySoundOnSelection = true;
            DrawBorder = false;
            BorderThickness = 1;
            BorderColor = Color.Gray;
            menuOptions = new List<MenuOption>(0);
            selectedMenuIndex = -1;

            // The default area until SetOptionViewingArea replaces it.
            optionViewingArea = new Rectangle(0, 0, 800, 600);   // 4:3 screen resolution for now.
        }
        #endregion
        #region Public methods
        public void Clear()
        {
            menuOptions.Clear();
        }

        public MenuOption GetSelectedOption()
        {
            MenuOption retVal = null;
            if ((this.SelectedOptionIndex >= 0) && (this.SelectedOptionIndex < this.OptionsCount))
            {
                retVal = this.menuOptions[this.SelectedOptionIndex];
            }
            return retVal;
        }
        #endregion


        #region IScreenLayer Members
        #region ILoadDuringLoadingScreen Members
        /// <summary>
        /// Creates the fonts and the batch that Resize and Draw use, then lets the render strategy
        /// load its own content.
        /// </summary>
        public override void LoadContent_DuringLoadingScreen()
        {
            base.LoadContent_DuringLoadingScreen();

            #region Menu fonts
            menuNavigationFont = MotiveUtil.LoadContent<SpriteFont>(GameBase.Settings.MENUFONT);
            menuHoverFont = MotiveUtil.LoadContent<SpriteFont>(GameBase.Settings.MENUFONTSELECTED);
            // A negative spacing draws the hover font's characters closer together.
            menuHoverFont.Spacing = -10;
            #endregion
            
            IGraphicsDeviceService graphicsService = (IGraphicsDeviceService)Screen.Game.Services.GetService(typeof(IGraphicsDeviceService));
            batch = new RelativeSpriteBatch(graphicsService.GraphicsDevice);

            RenderStrategy.LoadContent();
        }
        public override void Resize()
        {
            base.Resize();
            batch.Resize();
        }
        public override void Shutdown()
        {
            base.Shutdown();
            // The null check lets Shutdown run before loading or more than once.
            if (batch != null)
            {
                batch.Dispose();
                batch = null;
            }
        }
        #endregion

        /// <summary>
        /// This method is called when an option in this menu gets selected.
        /// </summary>
        /// <param name="OptionIndex">The selected menu-option's index.</param>
        /// <returns>True if successful, False otherwise</returns>
        public bool ChooseOption(int OptionIndex)
        {
            bool retVal = false;
            // An out-of-range index logs an error and returns false, with no sound and no
            // selection change.
            if(OptionIndex >= 0 && this.menuOptions.Count > OptionIndex)
            {
                if (this.PlaySoundOnSelection)
                {
                    Sound.PlayDirect(HiveSound.Menu_Click);
                }
                MenuOption option = this.menuOptions[OptionIndex];
                option.SetSelected();   // Set the proper flags in this MenuOption object.
                retVal = true;
            }
            else
            {
                String warning = "Tried to select a menu-option at index " + OptionIndex.ToString() +
                    " but there are only " + this.menuOptions.Count.ToString() + " menu options.";
                Logger.log(LogLevel.ERROR, warning);
            }
            return retVal;
        }

        /// <summary>
        /// The list is stored by reference, so later changes made through the caller's list show up
        /// here.
        /// </summary>
        public void SetMenuOptions(List<MenuOption> options)
        {
            menuOptions = options;
            RecalculateOptionHeights();
        }
        /// <summary>
        /// Unlike SetMenuOptions, this does not recompute heights; call RecalculateOptionHeights
        /// before the next Draw so optionHeights has an entry for the new option.
        /// </summary>
        public void AddMenuOption(MenuOption option)
        {
            menuOptions.Add(option);
        }
        public void InsertMenuOption(Int32 indexToAddAt, MenuOption option)
        {
            menuOptions.Insert(indexToAddAt, option);
        }
        public void SetOptionViewingArea(Rectangle boundingRectangle)
        {
            optionViewingArea = boundingRectangle;
            RecalculateOptionHeights();
        }

        public virtual void RecalculateOptionHeights()
        {
            RenderStrategy.RecalculateOptionHeights(menuOptions, optionHeights, optionViewingArea);
        }

        protected abstract void DrawOption(MenuOption option, RelativeSpriteBatch spriteBatch, Rectangle boundingRectangle);
        private void ChangeSelectedOption(int indexToSelect, int direction)
        {
            ChangeSelectedOption(indexToSelect, direction, true);
        }
        /// <summary>
        /// Unhovers the current option first, then hovers indexToSelect if it is enabled.
        /// </summary>
        private void ChangeSelectedOption(int indexToSelect, int direction, bool useSound)
        {
            bool found = false;

            if (useSound)
            {
                Sound.PlayDirect(HiveSound.Navigate);
            }

            if ((selectedMenuIndex >= 0) && (this.selectedMenuIndex < this.menuOptions.Count))
            {
                MenuOption unhoverOption = this.menuOptions[selectedMenuIndex];
                unhoverOption.SetNotHovered();
            }


            if ((indexToSelect >= 0) && (indexToSelect < menuOptions.Count))
            {
                MenuOption newHoverOption = menuOptions[indexToSelect];
                if (newHoverOption.IsEnabled)
                {
                    newHoverOption.SetHovered();
                    found = true;
                }
                // move in the direction until either you find an enabled one, or you wrap back to the one that you started at
                else
                {
                    // A disabled target starts a walk in the given direction until an enabled
                    // option is found or the start is reached. The enabled option is taken by a
                    // silent recursive call, which sets selectedMenuIndex itself, so this call
                    // leaves it alone. If every option is disabled, the old index stays even
                    // though its option is now unhovered.
                    int currentIndex = indexToSelect;
                    do
                    {
                        if (direction == 1)
                        {
                            // Example with 4 options: walking forward from 3 gives 0, and walking
                            // back from 0 gives (0 + 4 - 1) % 4 = 3.
                            currentIndex = (currentIndex + 1) % menuOptions.Count;
                        }
                        else if (direction == -1)
                        {
                            currentIndex = (currentIndex + menuOptions.Count - 1) % menuOptions.Count;
                        }
                    } while (currentIndex != indexToSelect && !menuOptions[currentIndex].IsEnabled);

                    if (currentIndex != indexToSelect)
                    {
                        // Change to this one instead (move slightly recursive)
                        this.ChangeSelectedOption(currentIndex, direction, false);
                    }
                }
            }

            // found is true only when this call hovered indexToSelect itself.
            if (found)
            {
                selectedMenuIndex = indexToSelect;
            }
        }

        public void UnhoverCurrentOption()
        {
            // An index left past the end by Clear has no option to unhover.
            if (selectedMenuIndex >= 0 && selectedMenuIndex < this.menuOptions.Count)
            {
                this.menuOptions[selectedMenuIndex].SetNotHovered();
            }
        }

        /// <summary>
        /// Pulls an index left past the end back to the last option: with 5 options, 7 becomes 4.
        /// With no options it becomes -1 and nothing is hovered.
        /// </summary>
        public void HoverCurrentOption()
        {
            if (selectedMenuIndex >= this.menuOptions.Count)
            {
                selectedMenuIndex = this.menuOptions.Count - 1;
            }

            if (selectedMenuIndex >= 0)
            {
                this.menuOptions[selectedMenuIndex].SetHovered();
            }
        }

        #region Drawing
        public override void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
        { 
            base.Draw(gameTime, spriteBatch);
            if (DrawBorder)
            {
                MotiveUtil.DrawBorder(batch, optionViewingArea, BorderThickness, BorderColor);
            }

            #region Streamlined Code
            //No need to worry about switch-statements for now because we only have the one type of menu
            int currentYLocation = 0;
            // optionHeights needs at least as many entries as menuOptions. Each option gets a
            // rectangle as wide as the viewing area and as tall as its own height, directly below
            // the previous one. For example, heights 40 and 60 at Y 100 place the options at 100
            // and 140.
            for (int i = 0; i < menuOptions.Count; i++)
            {
                MenuOption option = menuOptions[i];
                int currHeight = optionHeights[i];
                DrawOption(option, batch, new Rectangle(optionViewingArea.X, optionViewingArea.Y + currentYLocation, optionViewingArea.Width, currHeight));
                currentYLocation += currHeight;
            }
            #endregion

        }
        #endregion
        #endregion
    }
}
