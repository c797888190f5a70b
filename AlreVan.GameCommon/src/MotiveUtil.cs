using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.Reflection;
using AlreVan.GameCommon.FakeNunit;

namespace AlreVan.GameCommon
{
	public class MotiveUtil
	{
		public static bool IsUnitTest = false;


		#region Direction utils

		/// <summary>
		/// Checks whether x and y are valid given the maximum possible values
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="errorMessage"> if not null, this will be appended to the logged error message </param>
		/// <returns></returns>
		public static bool inBounds(int x, int y, int width, int height, string errorMessage)
		{
			bool retVal = true;

			// A negative x or y fails even when width or height is also negative, so no wrapped
			// index gets through.
			retVal &= x >= 0 && y >= 0;
			// Upper bounds are exclusive: for width 10, the valid x values are 0 to 9.
			retVal &= x < width && y < height;

			// The message is built on every call, even when nothing is logged.
			string errorMsg = "Index out of bounds: (x,y)=(" + x + ", " + y + ") - (width,height)=(" + width + ", " + height + ")";
			if (!retVal && errorMessage != null)
				errorMsg += " - " + errorMessage;

			if (!retVal)
			{
				Logger.log( LogLevel.ERROR, errorMsg );
			}

			return retVal;
		}

		public static bool inBounds(int x, int y, int maxX, int maxY)
		{
			return inBounds(x, y, maxX, maxY, null);
		}
		#endregion

		/// <summary>
		/// Given an "Enum" type, this will parse all of the Enum values into an array, which is then saved off for future use, and returned.
		/// </summary>
		/// <param name="enumType"></param>
		/// <returns></returns>
		private static Dictionary<Type, Enum[]> _enumValuesLookup = new Dictionary<Type, Enum[]>();
		/// <summary>
		/// Results are cached per type, so reflection runs only once for each enum. The order of
		/// the array follows the order GetFields returns.
		/// </summary>
		public static Enum[] GetEnumValues(Type enumType)
		{
			Enum[] retVal = null;
			if (!_enumValuesLookup.TryGetValue(enumType, out retVal))
			{
				// Only direct enum types pass this check; any other type throws before the cache
				// is touched.
				if (enumType.BaseType == typeof(Enum))
				{
					// Enum members are exactly the public static fields; the hidden instance field
					// that holds the value is left out.
					FieldInfo[] fieldInfo = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
					retVal = new Enum[fieldInfo.Length];
					for (int i = 0; i < retVal.Length; i++)
						retVal[i] = (Enum)fieldInfo[i].GetValue(null);

					_enumValuesLookup[enumType] = retVal;
				}
				else
					throw new Exception("Given type is not an Enum type");
			}

			return retVal;
		}


		/// <summary>
		/// Our friend, the main() function. 
		/// </summary>
		/// <param name="args"></param>
		/// <param name="Controller"></param>
		public static void Run<TGameData, TGameSettings, TPlayerData>(string[] args, GameController<TGameData, TGameSettings, TPlayerData> Controller) 
			where TGameData : IGameData<TGameSettings, TPlayerData>, new()
			where TGameSettings : IGameSettings, new()
			where TPlayerData : IPlayerData, new()
		{
			if (System.Diagnostics.Debugger.IsAttached)
			{
				// With a debugger attached, exceptions are left uncaught so the debugger stops
				// where they are thrown.
				using (Game<TGameData, TGameSettings, TPlayerData> game = new Game<TGameData, TGameSettings, TPlayerData>(Controller))
				{
					game.Run();
				}
			}
			else
			{
				try
				{
					// Without a debugger, any exception from construction, running or disposal
					// goes to the crash screen below.
					using (Game<TGameData, TGameSettings, TPlayerData> game = new Game<TGameData, TGameSettings, TPlayerData>(Controller))
					{
						game.Run();
					}
				}
				catch (Exception ex) // game crashed!
				{
					// we'll go to a special "exception game" to deal with the... exception.
					using (ExceptionGame exceptionGame = new ExceptionGame(ex))
					{
						// If this second game throws as well, nothing catches it.
						exceptionGame.Run();
					}
				}
			}
		}


		/// <summary>
		/// returns true if the given keyboard state has the given key pressed AND "Alt" is pressed.
		/// </summary>
		/// <param name="state"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public static bool AltComboPressed(KeyboardState state, Keys key)
		{
			return state.IsKeyDown(key) &&
				(state.IsKeyDown(Keys.LeftAlt) || state.IsKeyDown(Keys.RightAlt));
		}


		private static bool storageDeviceHasBeenSelected = false;
		private static AsyncCallback pendingSelectorCallback = null;
		/// <summary>
		/// The callback is invoked with null when a connected device already exists, or when the
		/// Guide is up so no selector can open; it must accept a null result.
		/// </summary>
		public static void BeginShowStorageDeviceSelectorWithPossibleAlert(AsyncCallback callback)
		{
			// if we already have a valid storage device, don't bring up the storage device selector!
			if (GameBase.StorageDevice != null && GameBase.StorageDevice.IsConnected)
			{
				callback(null);
				return;
			}

			// if we've already selected a storage device at least once, it means that we've "lost" it somehow.
			// - most likely, the user pulled out the memory unit they were using.
			if (storageDeviceHasBeenSelected)
			{
				// The callback is held in a static field until the warning box closes, so only one
				// pending request is kept at a time.
				pendingSelectorCallback = callback;
				string message = "The Storage Device you were using appears to be gone. If you have removed a Memory Unit and wish to save to that unit, please put it back in before pressing \"OK\".";
				
				// If the Guide is already up, only a notification is queued and the caller hears
				// of no device.
				if ( GuideUtil.IsVisible )
				{
					MessageBoxUtil.Notify(message);
					callback(null);
				}
				else
				{
					GuideUtil.BeginShowMessageBox(
						LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One),
						"Storage Device Missing",
						message,
						new string[] { "OK" }, 0, MessageBoxIcon.Alert,
						new AsyncCallback(ShowStorageRemovedWarningCallback),
						null);
				}
			}
			else if (!GuideUtil.IsVisible)// just bring up the storage device selector
			{
				StorageDevice.BeginShowSelector(new AsyncCallback(callback), null);
			}
			else
			{
				// No selector can open while the Guide is up: the caller hears of no device, and
				// the flag below stays unset because none was selected.
				callback(null);
				return;
			}

			// From here on, a later missing device shows the warning before the selector.
			storageDeviceHasBeenSelected = true;
		}

		/// <summary>
		/// Called when the Players are notified that their Storage
		/// Device has been removed (and they're trying to save anyway!).
		/// </summary>
		/// <param name="result"></param>
		private static void ShowStorageRemovedWarningCallback(IAsyncResult result)
		{
			if (result != null &&
				result.IsCompleted)
			{
				// The flag is set again here so that any later loss of the device shows the
				// warning as well.
				storageDeviceHasBeenSelected = true;	// required because we might get here without storageDeviceHasBeenSelected being set to true!
				GuideUtil.EndShowMessageBox(result);
				// The selector cannot open while the message box Guide is still closing, so this
				// waits first.
				GuideUtil.WaitUntilGuideIsNotVisible();

				// If the Guide is still visible after the wait, no selector opens and the stored
				// callback hears of no device.
				if (!GuideUtil.IsVisible)
					StorageDevice.BeginShowSelector(
						new AsyncCallback(pendingSelectorCallback),
						null);
				else
					pendingSelectorCallback(null);

				// clean up variables
				pendingSelectorCallback = null;
			}
		}


		/// <summary>
		/// Checks to see if a player is allowed to purchase games.
		/// This corresponds to the Parental Controls setting for the Arcade 1 browse/search range.
		/// </summary>
		/// <param name="player"></param>
		/// <returns></returns>
		public static bool CanPlayerBuyGame(PlayerIndex player)
		{
			// Returns false for a player who is not signed in, so no privilege lookup is
			// attempted.
			SignedInGamer gamer = Gamer.SignedInGamers[player];
			if (gamer == null)
				return false;

			return gamer.Privileges.AllowPurchaseContent;
		}


		public static void MessageBox_MemoryUnitYanked()
		{
			MessageBox_MemoryUnitYanked(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
		}
		/// <summary>
		/// Appears when the Memory unit we were saving to gets removed!
		/// </summary>
		public static void MessageBox_MemoryUnitYanked(PlayerIndex playerIndex)
		{
			// This pauses the calling thread for up to 750 ms, giving a closing Guide time to go
			// away before the box is tried again.
			if (GuideUtil.IsVisible)
				System.Threading.Thread.Sleep(750);

			// If the Guide is still visible after the pause, no message is shown at all.
			if ( !GuideUtil.IsVisible )
				GuideUtil.BeginShowMessageBox(
					playerIndex,
					"Ouch! Huh? What!?",
					"You pulled the memory unit out while this game was using it.\n\n" +
					"This is very confusing. Whatever shall we do? Hmm...\n" +
					"\n" +
					"\n" +
					"We'll be okay. Don't panic.",
					new string[] { "Ok..." },
					0, MessageBoxIcon.Error,
					result =>
					{
						GuideUtil.EndShowMessageBox(result);
					},
					null);
		}

		/// <summary>
		/// Opens a storage container. <br />
		/// WARNING:<br />
		/// This is <b>dirty</b> - we should really be calling StorageDevice.OpenContainer 
		/// asynchronously, then polling a flag to see when we are ready to continue, rather 
		/// than just wasting CPU cycles in our thread just waiting for the container to show up! 
		/// So make sure you only ever call this as part of some tiny level doing absolutely 
		/// nothing at all, and there is no way this could ever cause stuttering or hitches.
		/// </summary>
		/// <param name="storageDevice"></param>
		/// <param name="saveGameName"></param>
		/// <returns></returns>
		public static StorageContainer OpenContainer(StorageDevice storageDevice, string saveGameName)
		{
			// This blocks the calling thread until the container is open.
			IAsyncResult result = storageDevice.BeginOpenContainer(saveGameName, null, null);
			result.AsyncWaitHandle.WaitOne();

			StorageContainer container = storageDevice.EndOpenContainer(result);
			// The wait handle is closed only after EndOpenContainer has read the result.
			result.AsyncWaitHandle.Close();

			return container;
		}


		private static ContentManager contentManager = null;

		/// <summary>
		/// call this to set the content manager (usually done in Game.cs).
		/// </summary>
		/// <param name="ContentManager"></param>
		public static void SetContentManager(ContentManager ContentManager)
		{
			contentManager = ContentManager;
		}


		/// <summary>
		/// returns the root content directory (this should be all that's needed to refer to any other content, since it will usually either be ".", or "Content").
		/// </summary>
		public static string ContentDirectory
		{
			// This throws if SetContentManager has not been called yet.
			get { return contentManager.RootDirectory; }
		}


		private static List<Model> _processedModels = new List<Model>();
		private static Effect _modelEffect = null;


		/// <summary>
		/// The vectors are negated so each one points from the light toward the scene, the way the
		/// shader expects.
		/// </summary>
		private static Vector3 light0Direction = -new Vector3(0.5f, -1.0f, -0.5f);
		private static Vector3 light0Diffuse = new Vector3(0.25f, 0.25f, 0.25f);
		private static Vector3 light0Specular = new Vector3(0.5f, 0.5f, 0.5f);
		private static Vector3 light1Direction = -new Vector3(0.5f, -1.0f, 0.5f);
		private static Vector3 light1Diffuse = new Vector3(0.25f, 0.25f, 0.25f);
		private static Vector3 light1Specular = new Vector3(0.5f, 0.5f, 0.5f);
		private static Vector3 light2Direction = -new Vector3(-0.5f, -1.0f, 0.5f);
		private static Vector3 light2Diffuse = new Vector3(0.25f, 0.25f, 0.25f);
		private static Vector3 light2Specular = new Vector3(0.5f, 0.5f, 0.5f);
		private static Vector3 ambientColor = new Vector3(0.35f, 0.35f, 0.35f);
		private static Dictionary<Effect, Dictionary<string, EffectParameter>> paramLookup = new Dictionary<Effect, Dictionary<string, EffectParameter>>();

		/// <summary>
		/// The static constructor runs before any member is used, so the lights are already unit
		/// length when the shader is first set up.
		/// </summary>
		static MotiveUtil()
		{
			// the light directions must be unit vectors for the shader
			light0Direction.Normalize();
			light1Direction.Normalize();
			light2Direction.Normalize();
		}

		public static EffectParameter GetEffectParameter(Effect effect, string paramName)
		{
			// Throws KeyNotFoundException for an effect that did not come from a preloaded model,
			// or for a name that is not cached.
			return paramLookup[effect][paramName];
		}


		/// <summary>
		/// This is where we can load and gather information from a model right when we load it, so that we don't have to keep going back to it every frame (it's been shown to save a SIGNIFICANT amount of CPU time).
		/// </summary>
		/// <param name="Model"></param>
		private static void PreloadModel(Model Model)
		{
			// if it's null or we've already processed it, just return out!
			if (Model == null ||
				_processedModels.Contains(Model))
				return;

			// cache our shader so that we don't have to reload it every time!
			if (_modelEffect == null)
			{
				// The shader is loaded through LoadContent; if it fails to load, the Parameters
				// calls below throw.
				_modelEffect = MotiveUtil.LoadContent<Effect>("Shaders/AlreVan");

				_modelEffect.Parameters["DirectionalLight0Diffuse"].SetValue(light0Diffuse);
				_modelEffect.Parameters["DirectionalLight0Direction"].SetValue(light0Direction);
				_modelEffect.Parameters["DirectionalLight0Specular"].SetValue(light0Specular);

				_modelEffect.Parameters["DirectionalLight1Diffuse"].SetValue(light1Diffuse);
				_modelEffect.Parameters["DirectionalLight1Direction"].SetValue(light1Direction);
				// Light 1 gets light2Specular here; the two values are currently equal.
				_modelEffect.Parameters["DirectionalLight1Specular"].SetValue(light2Specular);

				_modelEffect.Parameters["DirectionalLight2Diffuse"].SetValue(light2Diffuse);
				_modelEffect.Parameters["DirectionalLight2Direction"].SetValue(light2Direction);
				_modelEffect.Parameters["DirectionalLight2Specular"].SetValue(light2Specular);

				_modelEffect.Parameters["AmbientLight"].SetValue(ambientColor);
			}

			for (int i = 0; i < Model.Meshes.Count; ++i)
			{
				for (int j = 0; j < Model.Meshes[i].MeshParts.Count; ++j)
				{
					// Each mesh part gets its own clone, so per-part values such as Texture and
					// Color do not leak into other parts.
					Effect meshEffect = _modelEffect.Clone();
					// The texture is read from the effect the model was loaded with, before that
					// effect is replaced below.
					EffectParameter param = Model.Meshes[i].MeshParts[j].Effect.Parameters["Texture"];
					if (param != null)
						meshEffect.Parameters["Texture"].SetValue(param.GetValueTexture2D());

					Model.Meshes[i].MeshParts[j].Effect = meshEffect;
				}

				// Meshes[i].Effects now holds the clones assigned above. An effect shared by two
				// meshes would make paramLookup.Add throw on a duplicate key.
				foreach (Effect effect in Model.Meshes[i].Effects)
				{
					Dictionary<string, EffectParameter> dict = new Dictionary<string, EffectParameter>();

					// Parameters missing from the shader are stored as null, so callers of
					// GetEffectParameter must handle a null result.
					EffectParameter param = effect.Parameters["World"];	// no use for it as of the time this was written, but keep it in case it comes in handy in the future.
					dict.Add("World", param);

					param = effect.Parameters["View"];
					dict.Add("View", param);

					param = effect.Parameters["ViewI"];
					dict.Add("ViewI", param);

					param = effect.Parameters["Projection"];
					dict.Add("Projection", param);

					param = effect.Parameters["Saturation"];
					dict.Add("Saturation", param);

					param = effect.Parameters["Opacity"];
					dict.Add("Opacity", param);

					param = effect.Parameters["Color"];
					dict.Add("Color", param);

					param = effect.Parameters["UseFlatShading"];
					dict.Add("UseFlatShading", param);

					param = effect.Parameters["IsHighlighted"];
					dict.Add("IsHighlighted", param);

					param = effect.Parameters["SpecularPower"];
					dict.Add("SpecularPower", param);

					param = effect.Parameters["SpecularIntensity"];
					dict.Add("SpecularIntensity", param);

					paramLookup.Add(effect, dict);
				}
			}

			// add this model to the processed list so we don't keep processing it every time!
			_processedModels.Add(Model);

			return;
		}


		/// <summary>
		/// loads the asset. 
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="assetName"></param>
		/// <returns></returns>
		public static T LoadContent<T>(string assetName)
		{
			T retVal = default(T);

			if (contentManager != null)
			{
				try
				{
					// For Models, this runs the preload step, so loaded models already carry the
					// cloned shaders.
					retVal = contentManager.Load<T>(assetName);

					// if it's a Model, preprocess it.
					if (retVal is Model)
						PreloadModel(retVal as Model);
				}
					// it's probably because we didn't find the file! log it!
				catch (Microsoft.Xna.Framework.Content.ContentLoadException ex)
				{
					// Outside tests, a missing asset is fatal through Assert.Fail; in tests it
					// only logs, and default(T) is returned.
					if (!IsUnitTest)
					{
						string errorMsg = "COULD NOT FIND MODEL FILE FOR TILE IN \"" + contentManager.RootDirectory + "\". Details: " + ex.GetBaseException();
						Logger.log(LogLevel.ERROR, errorMsg);
						Assert.Fail(errorMsg);
					}
					else
						Logger.log(LogLevel.DEBUG, "COULD NOT FIND MODEL FILE! \"" + assetName + "\" in \"" + contentManager.RootDirectory + "\". Details: " + ex.GetBaseException());
				}
			}
			else
				Logger.log( IsUnitTest ? LogLevel.DEBUG : LogLevel.ERROR, "COULD NOT FIND CONTENT MANAGER!" );

			// default(T) is returned on any failure, which is null for reference types such as
			// Model and Texture2D.
			return retVal;
		}


		#region Drawing utils

		private static Texture2D pixel = null;

		/// <summary>
		/// One white pixel, made once and shared by DrawBorder and DrawRectangle.
		/// </summary>
		private static Texture2D Pixel
		{
			get
			{
				if (pixel == null || pixel.IsDisposed)
				{
					pixel = new Texture2D(GameBase.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
					pixel.SetData(new[] { Color.White });
				}
				return pixel;
			}
		}

		/// <summary>
		/// This draws a bordered box, with the given rectangle size.<br></br>
		/// Borders will be drawn within the rectangle's boundaries.
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="rectangleToDraw"></param>
		/// <param name="thicknessOfBorder"></param>
		/// <param name="borderColor"></param>
		public static void DrawBorder(RelativeSpriteBatch spriteBatch, Rectangle rectangleToDraw, int thicknessOfBorder, Color borderColor)
		{
			Texture2D pixel = Pixel;
			spriteBatch.Draw(pixel, new Rectangle(rectangleToDraw.X, rectangleToDraw.Y, rectangleToDraw.Width, thicknessOfBorder), borderColor);
			spriteBatch.Draw(pixel, new Rectangle(rectangleToDraw.X, rectangleToDraw.Y, thicknessOfBorder, rectangleToDraw.Height), borderColor);
			// The right and bottom strips sit inside the rectangle; for X=10, Width=100 and
			// thickness 2, the right edge covers x 108 to 109.
			spriteBatch.Draw(pixel, new Rectangle(((rectangleToDraw.X + rectangleToDraw.Width) - thicknessOfBorder), rectangleToDraw.Y, thicknessOfBorder, rectangleToDraw.Height), borderColor);
			spriteBatch.Draw(pixel, new Rectangle(rectangleToDraw.X, ((rectangleToDraw.Y + rectangleToDraw.Height) - thicknessOfBorder), rectangleToDraw.Width, thicknessOfBorder), borderColor);
		}


		/// <summary>
		/// This draws a simple rectangle with the given color and size.
		/// </summary>
		/// <param name="batch"></param>
		/// <param name="rectangleToDraw"></param>
		/// <param name="rectangleColor"></param>
		public static void DrawRectangle(RelativeSpriteBatch batch, Rectangle rectangleToDraw, Color rectangleColor)
		{
			batch.Draw(Pixel, rectangleToDraw, rectangleColor);
		}


		/// <summary>
		/// This will write a string centered within the given boundaries. 
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="font"></param>
		/// <param name="strToDraw"></param>
		/// <param name="boundaries"></param>
		public static void DrawString(RelativeSpriteBatch spriteBatch, SpriteFont font, string strToDraw, Rectangle boundaries)
		{
			Vector2 originalFontSize = font.MeasureString(strToDraw);

			Vector2 topLeftPosition = new Vector2(boundaries.Left, boundaries.Top);
			// The offset is rounded to whole pixels to keep the text sharp. It goes negative if
			// the text is wider than the bounds.
			topLeftPosition.X += (int)Math.Round((boundaries.Width - originalFontSize.X) / 2f);
			topLeftPosition.Y += (int)Math.Round((boundaries.Height - originalFontSize.Y) / 2f);

			spriteBatch.DrawString(font, strToDraw, topLeftPosition, Color.White);
		}


		/// <summary>
		/// This will draw a string so that it scales to fit into the rectangle the user passes in.
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="font"></param>
		/// <param name="strToDraw"></param>
		/// <param name="boundaries"></param>
		public static void DrawStringToFillArea(RelativeSpriteBatch spriteBatch, SpriteFont font, string strToDraw, Rectangle boundaries)
		{
			Vector2 originalFontSize = font.MeasureString(strToDraw);

			float widthMultiplier = boundaries.Width / originalFontSize.X;
			float heightMultiplier = boundaries.Height / originalFontSize.Y;

			// The smaller ratio keeps the aspect ratio. A 200x40 string in a 100x100 box scales by
			// 0.5, giving 100x20.
			float minMultiplier = Math.Min(widthMultiplier, heightMultiplier);
			int finalFontWidth = (int)Math.Round(originalFontSize.X * minMultiplier);
			int finalFontHeight = (int)Math.Round(originalFontSize.Y * minMultiplier);

			Vector2 topLeftPosition = new Vector2();
			// Integer division here can leave the text up to one pixel off center.
			topLeftPosition.X = ((boundaries.Width - finalFontWidth) / 2) + boundaries.X;
			topLeftPosition.Y = ((boundaries.Height - finalFontHeight) / 2) + boundaries.Y;

			float rotation = 0f;
			Vector2 origin = new Vector2(0f, 0f);
			float layerDepth = 0f;

			SpriteEffects effects = SpriteEffects.None;

			spriteBatch.DrawString(
				font,                   // font
				strToDraw,              // string
				topLeftPosition,        // position
				Color.White,            // color
				rotation,
				origin,
				minMultiplier,          // scale
				effects,                // flip
				layerDepth);            // layer depth
		}


		/// <summary>
		/// Useful when attempting to draw full screens - returns the "safe" screen area of the current viewport.
		/// </summary>
		/// <returns></returns>
		public static Rectangle GetTitleSafeArea_WithWindowsScaling()
		{
			return GameBase.GraphicsDevice.Viewport.TitleSafeArea;
		}
		#endregion


		/// <summary>
		/// returns the MD5 hash of the input string.
		/// </summary>
		/// <param name="inputString"></param>
		/// <returns></returns>
		public static string MD5(string inputString)
		{
			MD5.MD5 md5 = new MD5.MD5();
			md5.Value = inputString;

			// The fingerprint is lowercased so the result can be compared with lowercase hex
			// hashes.
			return md5.FingerPrint.ToLower();
		}
	}
}
