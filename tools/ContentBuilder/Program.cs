// Writes every asset that Game1 loads as a placeholder .xnb (XNB version 5, platform 'd',
// uncompressed) in the formats that MonoGame 3.8.3's content readers read: textures of one flat
// colour, silent sounds, songs naming one silent .ogg, 2-unit cubes for models, six inward faces
// for the skybox, a GLSL effect with technique "Textured", and SpriteFont1 rasterized from DejaVu
// Sans. MonoGame's own content builder cannot build models or effects on these machines.
// Usage: ContentBuilder <output Content folder> <folder holding silence.ogg>
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StbTrueTypeSharp;

static class Program
{
    /// <summary>
    /// Short reader names in Write get this prefix; names that already start with "Microsoft." are
    /// written unchanged.
    /// </summary>
    const string Readers = "Microsoft.Xna.Framework.Content.";

    /// <summary>
    /// Each of these becomes one flat-colour texture, 16 by 16 unless Sizes lists it, coloured from
    /// Colours or else from its name.
    /// </summary>
    static readonly string[] Textures =
    {
        "slow", "title", "black", "a_button", "graphic_unlock", "beam_texture", "stick1", "bloodred",
        "transparent_block", "arm_cannon", "hex", "rust", "green", "blue", "orange", "hot_pink", "yellow",
        "zebra", "flag", "dye", "boobs", "spots", "checker", "70s", "waves", "scales", "snake", "rainbow",
        "goldmesh", "sky", "blue_block", "red_block", "yellow_block", "green_block", "orange_block",
        "cracked_block", "bullet", "skybox_top", "skybox_right", "skybox_left", "skybox_front",
        "skybox_back", "skybox_bottom", "space_box_left", "space_box_right", "space_box_bottom",
        "space_box_front", "space_box_back", "space_box_top",
    };

    /// <summary>
    /// Each of these becomes the same tenth of a second of silent PCM.
    /// </summary>
    static readonly string[] Sounds =
    {
        "jump_sound", "shot_sound", "pop_sound", "lost_sound", "win_sound", "death_sound", "enemy_has",
        "xray", "camoflage", "blastoff", "multishot", "laser", "vision", "highjump", "slowfall", "restore",
        "double",
    };

    /// <summary>
    /// Each of these is written as the same 2-unit cube, in one mesh with outward faces.
    /// </summary>
    static readonly string[] Models =
    {
        "break", "mark", "beam", "basic_cube", "round_shot", "player3", "player4", "player5", "tripod",
        "player6", "player7", "player8", "player9", "player10", "snakey", "king", "blocky", "spider",
        "helmet", "square", "boot", "spaceship", "rocket",
    };

    // Colours (premultiplied RGBA) for the textures whose look the game relies on; the rest get one
    // from their name.
    static readonly Dictionary<string, uint[]> Colours = new Dictionary<string, uint[]>
    {
        ["black"] = new uint[] { 0, 0, 0, 255 },
        ["bloodred"] = new uint[] { 150, 0, 0, 255 },
        ["transparent_block"] = new uint[] { 60, 60, 70, 80 },
        ["slow"] = new uint[] { 40, 60, 160, 255 },
        ["blue_block"] = new uint[] { 40, 80, 220, 255 },
        ["red_block"] = new uint[] { 200, 40, 40, 255 },
        ["yellow_block"] = new uint[] { 230, 210, 40, 255 },
        ["green_block"] = new uint[] { 40, 170, 60, 255 },
        ["orange_block"] = new uint[] { 240, 140, 30, 255 },
        ["cracked_block"] = new uint[] { 120, 100, 80, 255 },
    };

    // Sizes for the textures that are drawn at their own size.
    static readonly Dictionary<string, (int, int)> Sizes = new Dictionary<string, (int, int)>
    {
        // Tuples are (width, height) in pixels.
        ["graphic_unlock"] = (320, 60),
        ["stick1"] = (300, 120),
        ["arm_cannon"] = (40, 40),
    };

    /// <summary>
    /// args[0] is the output folder and args[1] the folder holding silence.ogg. Every asset is
    /// rewritten on each run, because File.Create and File.Copy overwrite.
    /// </summary>
    static void Main(string[] args)
    {
        string output = args[0];
        Directory.CreateDirectory(output);
        foreach (string name in Textures)
        {
            // For example, "arm_cannon" gives 40 by 40 and "hex" gives 16 by 16.
            var (width, height) = Sizes.TryGetValue(name, out var size) ? size : (16, 16);
            Write(output, name, new[] { "Texture2DReader" }, 0, w => WriteTexture(w, width, height, ColourOf(name)));
        }
        foreach (string name in Sounds)
            Write(output, name, new[] { "SoundEffectReader" }, 0, WriteSilence);
        foreach (string name in new[] { "lounge", "battle" })
            Write(output, name, new[] { "SongReader", "Int32Reader" }, 0, w =>
            {
                // The song reader reads this as a file name and opens it beside the .xnb, which is
                // why silence.ogg is copied into the same folder below.
                w.Write("silence.ogg");
                // The duration is read as an object, so this 1-based reader index picks the second
                // reader, Int32Reader, which then reads 1000 milliseconds.
                w.Write7BitEncodedInt(2);
                w.Write(1000);
            });
        File.Copy(Path.Combine(args[1], "silence.ogg"), Path.Combine(output, "silence.ogg"), true);
        foreach (string name in Models)
            WriteModel(output, name, CubeFaces(1), 1);
        // With -1 the faces look inward, and six meshes give facesPerMesh = 6 / 6 = 1, so each
        // skybox face is its own mesh.
        WriteModel(output, "skybox", CubeFaces(-1), 6);
        Write(output, "effects", new[] { "EffectReader" }, 0, w =>
        {
            byte[] effect = Effect();
            // The effect bytes are preceded by their length.
            w.Write(effect.Length);
            w.Write(effect);
        });
        WriteFont(output);
    }

    static uint[] ColourOf(string name)
    {
        if (Colours.TryGetValue(name, out uint[] colour))
            return colour;
        // Each character is XORed into the hash and then multiplied, so every name always gets the
        // same colour and different names usually get different ones.
        uint hash = 2166136261;
        foreach (char c in name)
            hash = (hash ^ c) * 16777619;
        // Each channel takes a different byte of the hash and falls in 60 to 229, and alpha is 255
        // (opaque).
        return new uint[] { 60 + hash % 170, 60 + (hash >> 8) % 170, 60 + (hash >> 16) % 170, 255 };
    }

    /// <summary>One .xnb: header, its type readers, the primary object, then shared resources.</summary>
    static void Write(string folder, string asset, string[] readers, int sharedCount, Action<BinaryWriter> body)
    {
        // The body is built in memory first because the header needs the total file size before
        // any content.
        var content = new MemoryStream();
        var w = new BinaryWriter(content);
        w.Write7BitEncodedInt(readers.Length);
        foreach (string reader in readers)
        {
            w.Write(reader.StartsWith("Microsoft.") ? reader : Readers + reader);
            // Reader version 0.
            w.Write(0);
        }
        // Shared resources come after the primary object, each preceded by its own reader index.
        w.Write7BitEncodedInt(sharedCount);
        // This 1-based reader index means the first reader in the list reads the primary object.
        w.Write7BitEncodedInt(1);
        body(w);
        w.Flush();
        using var file = new BinaryWriter(File.Create(Path.Combine(folder, asset + ".xnb")));
        file.Write(Encoding.ASCII.GetBytes("XNBd"));
        file.Write((byte)5);
        file.Write((byte)0);
        // The size counts the whole file: 3 magic bytes, a platform byte, a version byte, a flags
        // byte and this 4-byte int make 10. For a 16 by 16 texture the content is 55 bytes of
        // header plus 1044 of texture, giving 1109.
        file.Write((int)(10 + content.Length));
        file.Write(content.ToArray());
    }

    static void WriteTexture(BinaryWriter w, int width, int height, uint[] rgba)
    {
        w.Write(0); // SurfaceFormat.Color
        w.Write(width);
        w.Write(height);
        // One mip level.
        w.Write(1);
        w.Write(width * height * 4);
        // Every pixel repeats the same four bytes, so rgba must hold exactly four values to match
        // the byte count written above.
        for (int i = 0; i < width * height; i++)
            foreach (uint c in rgba)
                w.Write((byte)c);
    }

    static void WriteSilence(BinaryWriter w)
    {
        // 22050 / 10 = 2205 samples, which is 0.1 seconds.
        const int rate = 22050, samples = rate / 10;
        w.Write(18); // WAVEFORMATEX: PCM, mono, 16-bit
        w.Write((short)1);
        w.Write((short)1);
        w.Write(rate);
        // Average bytes per second: one channel at 2 bytes per sample, so 44100.
        w.Write(rate * 2);
        w.Write((short)2);
        w.Write((short)16);
        w.Write((short)0);
        w.Write(samples * 2);
        // All-zero 16-bit samples are silence.
        w.Write(new byte[samples * 2]);
        // Loop start 0 and loop length of all the samples, then the duration of 2205 / 22050
        // seconds, which is 100 ms.
        w.Write(0);
        w.Write(samples);
        w.Write(100);
    }

    /// <summary>
    /// The six faces of the cube from -1 to 1, four vertices each (position, normal, texture
    /// coordinate), clockwise as seen from outside when outward is 1, from inside when it is -1.
    /// </summary>
    static float[][] CubeFaces(int outward)
    {
        var faces = new List<float[]>();
        // a[0] is the axis the face sits on, and a[1] and a[2] span the face.
        int[][] axes = { new[] { 0, 1, 2 }, new[] { 1, 2, 0 }, new[] { 2, 0, 1 } };
        foreach (int[] a in axes)
            foreach (int sign in new[] { 1, -1 })
            {
                var face = new List<float>();
                // The corners of a face, in winding order, in the face's two in-plane coordinates.
                float[][] corners = { new float[] { -1, 1 }, new float[] { 1, 1 }, new float[] { 1, -1 }, new float[] { -1, -1 } };
                foreach (float[] c in corners)
                {
                    var p = new float[3];
                    p[a[0]] = sign;
                    // Multiplying by sign and outward reverses the winding on the opposite face
                    // and for the inward cube. For example, axis X with sign 1 and outward 1 gives
                    // (1,-1,1), (1,1,1), (1,1,-1), (1,-1,-1).
                    p[a[1]] = c[0] * sign * outward;
                    p[a[2]] = c[1];
                    var n = new float[3];
                    // The normal points along the face's axis, and it is negated when the faces
                    // look inward.
                    n[a[0]] = sign * outward;
                    face.AddRange(p);
                    face.AddRange(n);
                    // U and V come from the unflipped corner, mapping -1..1 to 0..1 with V = 0 at
                    // the top corner. Each vertex is 8 floats, or 32 bytes, the vertex stride
                    // written in WriteModel.
                    face.Add((c[0] + 1) / 2);
                    face.Add((1 - c[1]) / 2);
                }
                faces.Add(face.ToArray());
            }
        return faces.ToArray();
    }

    /// <summary>
    /// A model of one bone whose faces are split over meshCount meshes, each with one part and a
    /// BasicEffect; all parts share one vertex and one index buffer.
    /// </summary>
    static void WriteModel(string folder, string asset, float[][] faces, int meshCount)
    {
        // Their order fixes the 1-based reader indices used below: 2 is the vertex buffer, 3 the
        // index buffer and 4 BasicEffect.
        string[] readers = { "ModelReader", "VertexBufferReader", "IndexBufferReader", "BasicEffectReader", "VertexDeclarationReader" };
        // The shared resources are the vertex buffer, the index buffer and one effect per mesh.
        Write(folder, asset, readers, 2 + meshCount, w =>
        {
            w.Write(1u); // bones
            // A reader index of 0 stands for a null object; here it is the bone's name.
            w.Write7BitEncodedInt(0);
            foreach (float f in new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 })
                w.Write(f);
            // Bone references are written as one byte because there is a single bone, and they are
            // 1-based, so 0 means none.
            w.Write((byte)0); // no parent
            w.Write(0u); // no children
            w.Write(meshCount);
            // This is 6 for the cube models and 1 for the skybox. A meshCount that does not divide
            // the face count would leave the remaining faces in no part.
            int facesPerMesh = faces.Length / meshCount;
            for (int m = 0; m < meshCount; m++)
            {
                w.Write7BitEncodedInt(0);
                w.Write((byte)1); // parent bone
                // The bounding sphere is centred at the origin with radius √3, the distance from
                // the centre to a corner of the -1..1 cube.
                foreach (float f in new[] { 0, 0, 0, MathF.Sqrt(3) })
                    w.Write(f);
                w.Write7BitEncodedInt(0);
                w.Write(1); // parts
                w.Write(0);
                // Every part spans all 24 vertices because they share one vertex buffer.
                w.Write(faces.Length * 4);
                // The part's first index is its first face times 6 indices per face; for example,
                // skybox mesh 2 starts at index 12.
                w.Write(m * facesPerMesh * 6);
                // Two triangles per face: 12 for a cube model and 2 for a skybox face.
                w.Write(facesPerMesh * 2);
                w.Write7BitEncodedInt(0);
                // These shared-resource references are 1-based into the shared list written after
                // the model: 1 is the vertex buffer, 2 the index buffer, and 3 + m this mesh's
                // effect.
                w.Write7BitEncodedInt(1);
                w.Write7BitEncodedInt(2);
                w.Write7BitEncodedInt(3 + m);
            }
            w.Write((byte)1); // root bone
            w.Write7BitEncodedInt(0);

            w.Write7BitEncodedInt(2); // vertex buffer
            w.Write(32);
            w.Write(3);
            // Elements at offsets 0, 12 and 24 match a vertex of 3 + 3 + 2 floats.
            foreach (int[] e in new[] { new[] { 0, 2, 0 }, new[] { 12, 2, 3 }, new[] { 24, 1, 2 } })
            {
                w.Write(e[0]);
                w.Write(e[1]);
                w.Write(e[2]);
                w.Write(0);
            }
            w.Write((uint)(faces.Length * 4));
            foreach (float[] face in faces)
                foreach (float f in face)
                    w.Write(f);

            w.Write7BitEncodedInt(3); // index buffer
            // True selects 16-bit indices.
            w.Write(true);
            // Size in bytes: 6 faces × 6 indices × 2 bytes = 72.
            w.Write(faces.Length * 6 * 2);
            // Each quad becomes triangles (0,1,2) and (0,2,3), offset by the face's first vertex;
            // face 2 gives 8, 9, 10, 8, 10, 11.
            for (int f = 0; f < faces.Length; f++)
                foreach (int i in new[] { 0, 1, 2, 0, 2, 3 })
                    w.Write((ushort)(f * 4 + i));

            for (int m = 0; m < meshCount; m++)
            {
                w.Write7BitEncodedInt(4); // BasicEffect
                // An empty external reference means the effect has no texture.
                w.Write("");
                // Diffuse colour 1,1,1, emissive colour 0,0,0, specular colour 0,0,0, specular
                // power 16, and alpha 1.
                foreach (float f in new float[] { 1, 1, 1, 0, 0, 0, 0, 0, 0, 16, 1 })
                    w.Write(f);
                // Vertex colours are off.
                w.Write(false);
            }
        });
    }

    /// <summary>
    /// The twelve rows hold three matrices at rows 0, 4 and 8, matching the constant buffer offsets
    /// 0, 64 and 128; a position passes through the first, then the second, then the third. The
    /// last lines scale y by posFixup.y, shift xy by posFixup.zw times w, and remap z from 0..w to
    /// -w..w.
    /// </summary>
    const string VertexShader = @"
uniform vec4 vs_uniforms_vec4[12];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec4 vs_v1;
varying vec4 vTexCoord0;
vec4 transform(vec4 v, int m)
{
    return vec4(dot(v, vs_uniforms_vec4[m]), dot(v, vs_uniforms_vec4[m + 1]), dot(v, vs_uniforms_vec4[m + 2]), dot(v, vs_uniforms_vec4[m + 3]));
}
void main()
{
    gl_Position = transform(transform(transform(vec4(vs_v0.xyz, 1.0), 0), 4), 8);
    vTexCoord0 = vs_v1;
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
";

    /// <summary>
    /// The pixel shader only samples the texture at the interpolated coordinate; the precision line
    /// applies under GL ES.
    /// </summary>
    const string PixelShader = @"
#ifdef GL_ES
precision mediump float;
#endif
uniform sampler2D ps_s0;
varying vec4 vTexCoord0;
void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy);
}
";

    /// <summary>
    /// MGFX version 10 for the OpenGL profile: parameters xWorld, xView, xProjection (in one
    /// constant buffer) and xTexture, technique "Textured" with one pass.
    /// </summary>
    static byte[] Effect()
    {
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(Encoding.ASCII.GetBytes("MGFX"));
        w.Write((byte)10);
        w.Write((byte)0);
        w.Write(0x5EFEC7); // effect key
        w.Write(1); // constant buffers
        w.Write("vs_uniforms_vec4");
        // 192 bytes are 3 matrices of 64 bytes, the 12 vec4 rows the vertex shader reads.
        w.Write((short)192);
        w.Write(3);
        for (int p = 0; p < 3; p++)
        {
            // Parameter p sits at byte offset p × 64 in the buffer, so 0, 64 and 128.
            w.Write(p);
            w.Write((ushort)(p * 64));
        }
        w.Write(2); // shaders
        // True marks the vertex shader. The length is the string's character count, which equals
        // its byte count for ASCII text.
        w.Write(true);
        w.Write(VertexShader.Length);
        w.Write(Encoding.ASCII.GetBytes(VertexShader));
        w.Write((byte)0); // samplers
        w.Write((byte)1); // constant buffers
        // The vertex shader's one constant buffer is buffer 0.
        w.Write((byte)0);
        w.Write((byte)2); // attributes: name, usage, index, location
        w.Write("vs_v0");
        // The usage numbers 0 and 2 are the same ones the model's vertex buffer gives to position
        // and texture coordinate; the normal has no attribute.
        w.Write((byte)0);
        w.Write((byte)0);
        w.Write((short)0);
        w.Write("vs_v1");
        w.Write((byte)2);
        w.Write((byte)0);
        w.Write((short)1);
        w.Write(false);
        w.Write(PixelShader.Length);
        w.Write(Encoding.ASCII.GetBytes(PixelShader));
        w.Write((byte)1); // sampler: 2D, texture slot 0, sampler slot 0, no state, name, parameter
        w.Write((byte)0);
        w.Write((byte)0);
        w.Write((byte)0);
        w.Write(false);
        w.Write("ps_s0");
        // Parameter index 3 is xTexture, the fourth parameter written below.
        w.Write((byte)3);
        // The pixel shader has no constant buffers and no attributes.
        w.Write((byte)0);
        w.Write((byte)0);
        // Their order gives xWorld, xView and xProjection indices 0 to 2 to match the constant
        // buffer, and xTexture index 3 to match the sampler.
        w.Write(4); // parameters
        foreach (string name in new[] { "xWorld", "xView", "xProjection" })
        {
            WriteParameter(w, 2, 3, name, 4); // Matrix of Single, identity to start
            // i % 5 == 0 holds for 0, 5, 10 and 15, the diagonal.
            for (int i = 0; i < 16; i++)
                w.Write(i % 5 == 0 ? 1f : 0f);
        }
        WriteParameter(w, 3, 5, "xTexture", 0); // Object of Texture
        w.Write(1); // techniques
        w.Write("Textured");
        // No annotations.
        w.Write(0);
        w.Write(1); // passes
        w.Write("Pass1");
        w.Write(0);
        // The pass uses shader 0 (vertex) and shader 1 (pixel), followed by no blend, depth or
        // rasterizer state.
        w.Write(0);
        w.Write(1);
        w.Write(false);
        w.Write(false);
        w.Write(false);
        w.Write(Encoding.ASCII.GetBytes("MGFX"));
        return stream.ToArray();
    }

    /// <summary>
    /// An effect parameter's head: class, type, name, no semantic or annotations, its size, and
    /// no elements or struct members.
    /// </summary>
    static void WriteParameter(BinaryWriter w, byte parameterClass, byte type, string name, byte size)
    {
        w.Write(parameterClass);
        w.Write(type);
        w.Write(name);
        // The semantic is empty and the annotation count is 0.
        w.Write("");
        w.Write(0);
        // Size is written as both the row and the column count, so 4 gives a 4 by 4 matrix and 0
        // gives the texture no rows or columns.
        w.Write(size);
        w.Write(size);
        w.Write(0);
        w.Write(0);
    }

    /// <summary>SpriteFont1: ASCII 32-126 from DejaVu Sans, glyphs under 25 pixels, LineSpacing 36.</summary>
    static unsafe void WriteFont(string output)
    {
        // count 95 covers characters 32 to 126.
        const int width = 256, height = 256, first = 32, count = 95;
        const float pixelHeight = 22;
        // A missing font file throws here, after every other asset has already been written.
        byte[] ttf = File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
        var pixels = new byte[width * height];
        var chars = new StbTrueType.stbtt_bakedchar[count];
        float baseline;
        // The arrays are pinned so that StbTrueType can work through raw pointers.
        fixed (byte* data = ttf)
        fixed (byte* bitmap = pixels)
        fixed (StbTrueType.stbtt_bakedchar* baked = chars)
        {
            // A result of zero or below means not every glyph fit into the 256 by 256 atlas.
            if (StbTrueType.stbtt_BakeFontBitmap(data, 0, pixelHeight, bitmap, width, height, first, count, baked) <= 0)
                throw new InvalidOperationException("The glyphs do not fit the font texture.");
            var info = new StbTrueType.stbtt_fontinfo();
            StbTrueType.stbtt_InitFont(info, data, 0);
            int ascent, descent, lineGap;
            StbTrueType.stbtt_GetFontVMetrics(info, &ascent, &descent, &lineGap);
            // The ascent in font units is scaled to pixels and rounded; adding a glyph's yoff,
            // which is negative above the baseline, gives its top within the line.
            baseline = MathF.Round(ascent * StbTrueType.stbtt_ScaleForPixelHeight(info, pixelHeight));
        }
        // In 1-based order, index 2 reads the texture, 3 the rectangle lists, 5 the character list
        // and 7 the kerning list.
        string[] readers =
        {
            "SpriteFontReader", "Texture2DReader",
            "ListReader`1[[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]]", "RectangleReader",
            "ListReader`1[[System.Char, mscorlib]]", "CharReader",
            "ListReader`1[[Microsoft.Xna.Framework.Vector3, MonoGame.Framework]]", "Vector3Reader",
        };
        Write(output, "SpriteFont1", readers, 0, w =>
        {
            // The Texture2D body follows the same layout as WriteTexture.
            w.Write7BitEncodedInt(2);
            w.Write(0);
            w.Write(width);
            w.Write(height);
            w.Write(1);
            w.Write(width * height * 4);
            // Each coverage byte fills R, G, B and A, giving premultiplied white whose opacity is
            // the glyph's coverage.
            foreach (byte a in pixels)
            {
                w.Write(a);
                w.Write(a);
                w.Write(a);
                w.Write(a);
            }
            w.Write7BitEncodedInt(3); // glyphs
            w.Write(count);
            foreach (var c in chars)
                WriteRectangle(w, c.x0, c.y0, c.x1 - c.x0, c.y1 - c.y0);
            w.Write7BitEncodedInt(3); // cropping
            w.Write(count);
            foreach (var c in chars)
                WriteRectangle(w, (int)MathF.Round(c.xoff), (int)(baseline + c.yoff), c.x1 - c.x0, c.y1 - c.y0);
            w.Write7BitEncodedInt(5); // characters
            w.Write(count);
            for (int i = 0; i < count; i++)
                w.Write((byte)(first + i));
            w.Write(36); // line spacing
            w.Write(0f);
            w.Write7BitEncodedInt(7); // kerning: left bearing, width, right bearing
            w.Write(count);
            foreach (var c in chars)
            {
                w.Write(0f);
                // With both bearings 0, each character advances by exactly xadvance pixels.
                w.Write(c.xadvance);
                w.Write(0f);
            }
            // True means a default character follows, and it is '?'.
            w.Write(true);
            w.Write((byte)'?');
        });
    }

    static void WriteRectangle(BinaryWriter w, int x, int y, int width, int height)
    {
        // Four ints in the order x, y, width, height.
        w.Write(x);
        w.Write(y);
        w.Write(width);
        w.Write(height);
    }
}
