using Microsoft.Xna.Framework.Graphics;
/// <summary>
/// General screen layers that need to interface with the Data Model
/// </summary>
namespace AlreVan.GameCommon {

	/// <summary>
	/// This interface is very static--it exists solely to manage a cyclic
	/// type dependency between the Screen and the ScreenLayer (which must be
	/// types since the Screen Layer needs to be constructible).  Since C# does
	/// not support type templates, I manage these cyclic dependencies by using
	/// interfaces, which allows the method arguments to be interfaces rather
	/// than reference types.  Ideally, this would be a generic method constraint
	/// derived from the abstract class `Screen', but we can't have nice things?
	/// </summary>
    public interface IScreenLayer<TGameData, TGameSettings, TPlayerData> : IScreenLayer
            where TGameData : IGameData<TGameSettings, TPlayerData>, new()
            where TGameSettings : IGameSettings, new()
            where TPlayerData : IPlayerData, new() {
        /// <summary>
        /// The background layer type is fixed to BackgroundLayer here, so every data-aware layer is
        /// tied to screens that use it.
        /// </summary>
        IScreen<TGameData, TGameSettings, TPlayerData, BackgroundLayer> Screen { get; }

	}
}
