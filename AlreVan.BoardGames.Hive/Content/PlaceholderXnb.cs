// Build step (MSBuild inline task, used by Hive.csproj): writes blank placeholder .xnb files for the
// content mgcb cannot build here: the 8 models (a root bone, no meshes) and the effect Shaders/AlreVan
// (MGFX version 10, OpenGL profile: the parameters and techniques the code sets, no shader code).
using System.IO;
using System.Text;
using Microsoft.Build.Utilities;

/// <summary>
/// Execute sends every asset through WriteXnb, which writes a fixed type-reader header into a
/// memory buffer, runs the given callback to write that asset's own bytes, and then writes the
/// buffer out under OutputDir behind an XNB file header. The model callback writes one bone and no
/// meshes. The effect callback embeds the byte array that Mgfx builds, and Mgfx in turn calls
/// Parameter once for each parameter record. The only state the calls share is OutputDir, so the
/// assets can be written in any order.
/// </summary>
public class PlaceholderXnb : Task
{
    [Microsoft.Build.Framework.Required]
    public string OutputDir { get; set; }

    /// <summary>
    /// Each entry is a path under Models without an extension, so "Ant/ant" ends up as
    /// OutputDir/Models/Ant/ant.xnb.
    /// </summary>
    private static readonly string[] Models = { "Ant/ant", "Beetle/beetle", "Grasshopper/grasshopper", "Queen/queen",
                                                "Spider/spider", "Pillbug/pillbug", "Wand/Kunai", "Tile/tile" };

    public override bool Execute()
    {
        foreach (string model in Models)
            WriteXnb("Models/" + model, "Microsoft.Xna.Framework.Content.ModelReader", w =>
            {
                w.Write(1u);                                    // bone count
                w.Write((byte)0);                               // bone name: null
                foreach (float f in new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 })
                    w.Write(f);                                 // bone transform: identity
                w.Write((byte)0);                               // parent: none
                w.Write(0u);                                    // children
                w.Write(0);                                     // meshes
                w.Write((byte)1);                               // root bone: bone 0
                w.Write((byte)0);                               // tag: null
            });

        WriteXnb("Shaders/AlreVan", "Microsoft.Xna.Framework.Content.EffectReader", w =>
        {
            // The int length prefix comes before the raw bytes, so the reader knows where the
            // effect blob ends.
            byte[] mgfx = Mgfx();
            w.Write(mgfx.Length);
            w.Write(mgfx);
        });
        return true;
    }

    private static byte[] Mgfx()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter w = new BinaryWriter(stream);
        // The same signature is written again after the last technique, so it brackets the whole
        // effect.
        byte[] signature = Encoding.ASCII.GetBytes("MGFX");
        w.Write(signature);
        w.Write((byte)10);                                      // MGFX version
        w.Write((byte)0);                                       // profile: OpenGL
        w.Write(0x416c7265);                                    // effect key
        w.Write(0);                                             // constant buffers
        w.Write(0);                                             // shaders

        string[] vector3s = { "DirectionalLight0Diffuse", "DirectionalLight0Direction", "DirectionalLight0Specular",
                              "DirectionalLight1Diffuse", "DirectionalLight1Direction", "DirectionalLight1Specular",
                              "DirectionalLight2Diffuse", "DirectionalLight2Direction", "DirectionalLight2Specular",
                              "AmbientLight", "Color" };
        string[] matrices = { "World", "View", "ViewI", "Projection" };
        string[] floats = { "Saturation", "Opacity", "SpecularPower", "SpecularIntensity" };
        string[] bools = { "UseFlatShading", "IsHighlighted" };
        // This count includes the Texture parameter written after the loops, 11 + 4 + 4 + 2 + 1 =
        // 22. Resizing an array keeps it right, but each extra standalone Parameter call needs the
        // trailing 1 raised.
        w.Write(vector3s.Length + matrices.Length + floats.Length + bools.Length + 1);
        // class: 0 Scalar, 1 Vector, 2 Matrix, 3 Object; type: 1 Bool, 3 Single, 7 Texture2D
        foreach (string name in vector3s) Parameter(w, name, 1, 3, 1, 3);
        // A 4 by 4 matrix of singles makes Parameter write 16 zero floats as its default value.
        foreach (string name in matrices) Parameter(w, name, 2, 3, 4, 4);
        foreach (string name in floats) Parameter(w, name, 0, 3, 1, 1);
        foreach (string name in bools) Parameter(w, name, 0, 1, 1, 1);
        // No default values follow this record, because Parameter skips them for type 7.
        Parameter(w, "Texture", 3, 7, 0, 0);

        string[] techniques = { "TexturedObject", "ColoredObject", "CellShadedTexturedObject", "CellShadedColoredObject" };
        w.Write(techniques.Length);
        foreach (string technique in techniques)
        {
            // BinaryWriter writes strings with a 7-bit encoded length prefix, the form used for
            // every name here.
            w.Write(technique);
            w.Write(0);                                         // annotations
            w.Write(1);                                         // passes
            w.Write("P0");
            w.Write(0);                                         // annotations
            // -1 points at no shader, which matches the zero shader count written earlier.
            w.Write(-1);                                        // vertex shader: none
            w.Write(-1);                                        // pixel shader: none
            w.Write(false);                                     // blend state
            w.Write(false);                                     // depth-stencil state
            w.Write(false);                                     // rasterizer state
        }
        w.Write(signature);
        return stream.ToArray();
    }

    private static void Parameter(BinaryWriter w, string name, byte parameterClass, byte type, byte rows, byte columns)
    {
        w.Write(parameterClass);
        w.Write(type);
        w.Write(name);
        w.Write("");                                            // semantic
        w.Write(0);                                             // annotations
        w.Write(rows);
        w.Write(columns);
        w.Write(0);                                             // elements
        w.Write(0);                                             // struct members
        // The default value is rows times columns zeros, for example 3 floats for a Vector3 and 1
        // for a float or bool parameter.
        if (type != 7)
            for (int i = 0; i < rows * columns; ++i)
                w.Write(0f);
    }

    private void WriteXnb(string asset, string reader, System.Action<BinaryWriter> writeAsset)
    {
        // The body is built first so that its length is known when the file header is written.
        MemoryStream body = new MemoryStream();
        BinaryWriter w = new BinaryWriter(body);
        w.Write((byte)1);                                       // type readers
        w.Write(reader);
        w.Write(0);                                             // reader version
        w.Write((byte)0);                                       // shared resources
        // Index 1 selects the only type reader listed above, because reader indices here start at
        // 1.
        w.Write((byte)1);                                       // asset: type reader 1
        writeAsset(w);

        string path = Path.Combine(OutputDir, asset + ".xnb");
        // This creates nested folders such as Models/Ant first, because File.Create fails if the
        // directory is missing.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (BinaryWriter file = new BinaryWriter(File.Create(path)))
        {
            file.Write(Encoding.ASCII.GetBytes("XNBd"));        // d: DesktopGL
            file.Write((byte)5);                                // XNB version
            file.Write((byte)0);                                // flags: uncompressed
            // The stored size is the whole file: 10 header bytes (4 signature, 1 version, 1 flags,
            // 4 for this int) plus the body.
            file.Write((int)body.Length + 10);
            file.Write(body.ToArray());
        }
    }
}
