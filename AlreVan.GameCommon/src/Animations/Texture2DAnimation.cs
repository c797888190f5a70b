/*
 * Plays a frame-per-file texture animation: a folder's files are the frames, and the current time
 * picks one frame at 60 frames per second, which is then loaded by name through MotiveUtil.
 * SetTextureDirectory must run before any value is asked for, because it sets both the content
 * path used to load frames and the file list that gives the frame count. Snapshot and combine do
 * nothing, so this animation never blends with another one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace AlreVan.GameCommon.Animations
{
    /// <summary>Represents an animation on a Texture2D</summary>
    /// <QualityBand>Mature</QualityBand>
    public class Texture2DAnimation : Animation<Texture2D, Texture2DAnimation>
    {
        /// <summary>Creates a new Texture2DAnimation object</summary>
        /// <remarks>This is deprecated. Don't use this constructor directly</remarks>
        [Obsolete]
        public Texture2DAnimation()
        {
            // With IterationLimit null, GetTotalDuration returns TimeSpan.MaxValue, so the
            // animation runs without end until a limit is set.
            LoopType = LoopType.Forward;
            IterationLimit = null;
        }

        /// <inheritdoc/>
        protected override void SnapshotAndReplace(IAnimation<Texture2D> Animation, Texture2D CurrentValue)
        {
            // Intentionally left blank
        }

        /// <inheritdoc/>
        protected override void Combine(IAnimation<Texture2D> Animation)
        {
            // Intentionally left blank
        }

        /// <summary>
        /// Both the loading path and the file listing come from one argument, so frame names always
        /// resolve under the same folder they were listed from.
        /// </summary>
        public void SetTextureDirectory(string TextureDirectory)
        {
            baseDirectory = TextureDirectory;
            // Setting the property rather than the field is what fills the frame list; for example
            // "Frames/Run" is listed from ContentDirectory + "/Frames/Run".
            this.TextureDirectory = new DirectoryInfo(MotiveUtil.ContentDirectory + "/" + TextureDirectory);
        }

        /// <inheritdoc/>
        public override TimeSpan GetTotalDuration(Texture2D DefaultSource, Texture2D DefaultTarget)
        {
            TimeSpan result = TimeSpan.MaxValue;
            if (IterationLimit != null)
            {
                // One frame per 1/60 s for each pass, e.g. 30 files over 2 passes give 1 s.
                result = TimeSpan.FromSeconds(1 / 60.0 * files.Count * IterationLimit.Value);
            }
            return result;
        }

        /// <summary>
        /// Frames are kept in the order GetFiles returns them, and the count of this list is the
        /// frame count.
        /// </summary>
        List<FileInfo> files = new List<FileInfo>();
        string baseDirectory;

        DirectoryInfo textureDirectory;
        public DirectoryInfo TextureDirectory
        {
            get
            {
                return textureDirectory;
            }
            set
            {
                textureDirectory = value;
                // Each assignment replaces the frame list, and a null value throws here when
                // GetFiles is called.
                files = new List<FileInfo>(textureDirectory.GetFiles());
            }
        }

        public LoopType LoopType { get; set; }

        /// <summary>
        /// Null means no limit on passes.
        /// </summary>
        public int? IterationLimit { get; set; }

        /// <inheritdoc/>
        protected override Texture2D GetValueCore(TimeSpan CurrentTime, Texture2D DefaultSource, Texture2D DefaultTarget)
        {
            // The frame index at 60 frames per second, e.g. 250 ms rounds to frame 15.
            int frame = (int)Math.Round(CurrentTime.TotalMilliseconds/(TimeSpan.FromSeconds(1.0/60)).TotalMilliseconds);

            // Wraps the index so the frames loop; with 30 files, frame 45 becomes 15. An empty
            // list makes this throw DivideByZeroException, so the directory must be set and hold
            // files first.
            frame %= files.Count;

            // The extension is dropped because content is loaded by asset name; a file "run01.xnb"
            // in "Frames/Run" loads as "Frames/Run/run01".
            return MotiveUtil.LoadContent<Texture2D>(baseDirectory + "/" + Path.GetFileNameWithoutExtension(files[frame].Name));
        }

        public override IAnimationValueTraits<Texture2D> Traits
        {
            get
            {
                // Each read returns a new traits object.
                return new Texture2DAnimationValueTraits();
            }
        }
    }
}
