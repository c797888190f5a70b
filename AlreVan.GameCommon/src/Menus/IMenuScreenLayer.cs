using System;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Menus {
    /// <summary>
    /// Generic menu stuff that can be supported without the Data Model
    /// </summary>
    public interface IMenuScreenLayer : IScreenLayer, ILoadDuringLoadingScreen {
        /// <summary>
        /// This should lie between zero and OptionsCount minus one.
        /// </summary>
        int SelectedOptionIndex { get; set; }
        bool DrawBorder { get; set; }
        int BorderThickness { get; set; }
        Color BorderColor { get; set; }
        int OptionsCount { get; }
        void SetOptionViewingArea(Rectangle boundingRectangle);
        /// <summary>
        /// The result tells whether the option at Index was chosen.
        /// </summary>
        bool ChooseOption(int Index);
    }

}
