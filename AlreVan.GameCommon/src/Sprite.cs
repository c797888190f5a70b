/*
 * Keeps a sprite's position, scale, origin, rotation, color and texture as animatable properties
 * that the animation code can look up by name, and draws the sprite through a RelativeSpriteBatch.
 * Two small event argument types carry the sprites or visuals added and removed in a change.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlreVan.GameCommon.Animations;

namespace AlreVan.GameCommon
{
public sealed class Sprite : IAnimatableObject
{
    AnimatableProperty<Vector2> position, scale, origin;
    AnimatableProperty<float> rotation;
    AnimatableProperty<Color> color;
    AnimatableProperty<Texture2D> texture;
    public bool Enabled { get; set; }
    public Vector2 Position
    {
        get { return position.Value; }
        set { position.Value = value; }
    }

    public Vector2 Scale
    {
        get { return scale.Value; }
        set { scale.Value = value; }
    }

    public Vector2 Origin
    {
        get { return origin.Value; }
        set { origin.Value = value; }
    }

    public float Rotation
    {
        get { return rotation.Value; }
        set { rotation.Value = value; }
    }

    public Color Color
    {
        get { return color.Value; }
        set { color.Value = value; }
    }

    public Texture2D Texture
    {
        get { return texture.Value; }
        set {
                texture.Value = value;
                // Bounds come from the texture only while they are still empty, so a later texture
                // keeps the first texture's source rectangle unless TextureBounds is set directly.
                if (textureBounds == Rectangle.Empty)
                    textureBounds = texture.Value.Bounds;
        }
    }

    public int ZIndex { get; set; }

    public Sprite() 
    {
        Enabled = true;
        ZIndex = 0;
        position = new AnimatableProperty<Vector2>(Vector2.Zero);
        scale = new AnimatableProperty<Vector2>(Vector2.One);
        rotation = new AnimatableProperty<float>(0f);
        color = new AnimatableProperty<Color>(Color.White);
        texture = new AnimatableProperty<Texture2D>(null);
        textureBounds = Rectangle.Empty;
        origin = new AnimatableProperty<Vector2>(Vector2.Zero);
    }

    /// <summary>
    /// Source rectangle that is drawn, and the size that Origin is a fraction of.
    /// </summary>
    private Rectangle textureBounds;
    public Rectangle TextureBounds
    {
        get { return textureBounds; }
        set { textureBounds = value; }
    }

    public void Draw(GameTime GameTime, RelativeSpriteBatch SpriteBatch)
    {
        // Handle negative scales as flips
        Vector2 actualScale = Scale;
        SpriteEffects flipEffects = SpriteEffects.None;
        // A negative scale becomes a flip: Scale (-2, 1) draws at scale (2, 1) with
        // FlipHorizontally.
        if (Scale.X < 0)
        {
            actualScale.X = Math.Abs(actualScale.X);
            flipEffects |= SpriteEffects.FlipHorizontally;
        }
        if (Scale.Y < 0)
        {
            actualScale.Y = Math.Abs(actualScale.Y);
            flipEffects |= SpriteEffects.FlipVertically;
        }
        // Origin is a fraction of the source size: 64x32 bounds with Origin (0.5, 0.5) give Center
        // (32, 16). Drawing at Position + Center around Center rotates and scales about that
        // point, while at scale 1 and no rotation the top-left corner still lands at Position.
        Vector2 Center = new Vector2(textureBounds.Width * Origin.X, textureBounds.Height * Origin.Y);
        // A fully transparent color skips the draw call, and ZIndex is passed as the layer depth.
        if (Color.A > 0)
            SpriteBatch.Draw(Texture, Position + Center, textureBounds, Color, Rotation, Center, actualScale, flipEffects, ZIndex);
    }

    /// <summary>
    /// Returns null for an unknown name, or when T does not match the property's type, since the as
    /// cast then fails; for example "Position" asked for with T = float gives null.
    /// </summary>
    IAnimatableProperty<T> IAnimatableObject.GetAnimatableProperty<T>(string Name)
    {
        IAnimatableProperty<T> prop = null;

        switch (Name)
        {
            case "Texture": prop = texture as IAnimatableProperty<T>; break;
            case "Color": prop = color as IAnimatableProperty<T>; break;
            case "Position": prop = position as IAnimatableProperty<T>; break;
            case "Scale": prop = scale as IAnimatableProperty<T>; break;
            case "Rotation": prop = rotation as IAnimatableProperty<T>; break;
            case "Origin": prop = origin as IAnimatableProperty<T>; break;
            default: break;
        }

        return prop;
    }
}

public class SpritesChangedEventArgs : EventArgs
{
    public IEnumerable<Sprite> AddedSprites { get; private set; }
    public IEnumerable<Sprite> RemovedSprites { get; private set; }

    public SpritesChangedEventArgs(IEnumerable<Sprite> Added, IEnumerable<Sprite> Removed)
    {
        AddedSprites = Added;
        RemovedSprites = Removed;
    }
}

public class VisualsChangedEventArgs : EventArgs
{
    public IEnumerable<Visual> AddedVisuals { get; private set; }
    public IEnumerable<Visual> RemovedVisuals { get; private set; }

    public VisualsChangedEventArgs(IEnumerable<Visual> Added, IEnumerable<Visual> Removed)
    {
        AddedVisuals = Added;
        RemovedVisuals = Removed;
    }
}
}
