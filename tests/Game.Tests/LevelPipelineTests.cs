/*
 * Checks the level content pipeline at three points: LevelParser reading the bracketed text
 * format, LevelProcessor2 reading the binary format from a file, and ContentCompiler output loaded
 * back through a ContentManager. The text level is parsed again for the compiler, and the loaded
 * level is compared with that parse rather than with constants.
 */
using System.IO;
using LevelContentPipeline;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Game.Tests
{
    public class LevelPipelineTests
    {
        /// <summary>
        /// Each key is written as [Key{value}]. A tile layer gives its name, tile size, texture and
        /// comma-separated grid. A sprite layer gives its name and then one group per object:
        /// index, X, Y and an optional custom string.
        /// </summary>
        const string Level =
            "[Name{Test Room}]\n[Width{40}]\n[Height{20}]\n[Persistent{True}]\n[LayerCount{2}]\n" +
            "[DefaultSpriteLayer{1}]\n[DefaultCollisionLayer{0}]\n[BackgroundColor{10,20,30}]\n" +
            "[TileLayer{(Collision)(16,8)(Tiles/test)(1,2,3,\n4,5,6,\n7,8,9)}]\n" +
            "[SpriteLayer{(Instances)(0,8,16)(104,32,48,1 100 200 True)}]\n";

        [Fact]
        public void ParseLevel_ReadsEveryKeyAndBothLayerKinds()
        {
            PipeLevel level = LevelParser.ParseLevel(Level);

            Assert.Equal(("Test Room", 40, 20, true, 2, 1, 0), (level.name, level.width, level.height, level.persistent, level.layerCount, level.defaultSpriteLayer, level.defaultCollisionLayer));
            Assert.Equal(new Color(10, 20, 30), level.backgroundColor);
            PipeTileLayer tiles = Assert.IsType<PipeTileLayer>(level.layers[0]);
            // 40x20 pixels in 16x8 tiles: a grid of 3 x 3.
            Assert.Equal(("Collision", "Tiles/test", 16, 8, 3, 3), (tiles.name, tiles.texturePath, tiles.tileWidth, tiles.tileHeight, tiles.width, tiles.height));
            // Nine values, read row by row across the line breaks inside the grid.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, tiles.tileGrid);
            PipeObjectLayer objects = Assert.IsType<PipeObjectLayer>(level.layers[1]);
            Assert.Equal("Instances", objects.name);
            Assert.Equal(2, objects.objects.Count);
            // The first object has no custom field, which reads back as an empty string.
            Assert.Equal((0, 8, 16, ""), (objects.objects[0].index, objects.objects[0].X, objects.objects[0].Y, objects.objects[0].customString));
            Assert.Equal((104, 32, 48, "1 100 200 True"), (objects.objects[1].index, objects.objects[1].X, objects.objects[1].Y, objects.objects[1].customString));
        }

        [Fact]
        public void ParseLevel_AbsentKeysKeepDefaults()
        {
            PipeLevel level = LevelParser.ParseLevel("[Width{32}]");

            // Keys that are left out keep their defaults: an empty name, zeros, false, -1 for the
            // collision layer, a white background and no layers.
            Assert.Equal(("", 32, 0, false, 0, 0, -1), (level.name, level.width, level.height, level.persistent, level.layerCount, level.defaultSpriteLayer, level.defaultCollisionLayer));
            Assert.Equal(Color.White, level.backgroundColor);
            Assert.Empty(level.layers);
        }

        [Fact]
        public void Processor2_ReadsBinaryLevelFieldByField()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".lvl2");
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // The binary level is written field by field: name, width, height, persistent,
                // layer count, default sprite and collision layers and the packed colour. Each
                // layer then gives a kind (0 for objects, 1 for tiles) and its name. An object
                // layer follows with a count and each object's index, X, Y and custom string. A
                // tile layer follows with texture, tile size, grid size and a count-prefixed grid.
                w.Write("Bin"); w.Write(32); w.Write(16); w.Write(true);
                w.Write(2); w.Write(0); w.Write(1); w.Write(new Color(1, 2, 3, 4).PackedValue);
                w.Write(0); w.Write("Objects"); w.Write(1);
                w.Write(201); w.Write(5); w.Write(6); w.Write("custom");
                w.Write(1); w.Write("Tiles"); w.Write("Tex"); w.Write(16); w.Write(16); w.Write(2); w.Write(1);
                w.Write(2); w.Write(7); w.Write(9);
            }

            PipeLevel level = new LevelProcessor2().Process(path, null);
            // The file is deleted before the asserts, so a failing assert does not leave it
            // behind.
            File.Delete(path);

            Assert.Equal(("Bin", 32, 16, true, 2, 0, 1), (level.name, level.width, level.height, level.persistent, level.layerCount, level.defaultSpriteLayer, level.defaultCollisionLayer));
            Assert.Equal(new Color(1, 2, 3, 4), level.backgroundColor);
            PipeObject obj = Assert.Single(Assert.IsType<PipeObjectLayer>(level.layers[0]).objects);
            Assert.Equal((201, 5, 6, "custom"), (obj.index, obj.X, obj.Y, obj.customString));
            PipeTileLayer tiles = Assert.IsType<PipeTileLayer>(level.layers[1]);
            Assert.Equal(("Tiles", "Tex", 16, 16, 2, 1), (tiles.name, tiles.texturePath, tiles.tileWidth, tiles.tileHeight, tiles.width, tiles.height));
            Assert.Equal(new[] { 7, 9 }, tiles.tileGrid);
        }

        /// <summary>
        /// Returns the one stream for any asset name, so Load reads the compiled bytes from memory
        /// without a content folder.
        /// </summary>
        class StreamContent : ContentManager
        {
            readonly Stream stream;
            public StreamContent(Stream stream) : base(new GameServiceContainer()) { this.stream = stream; }
            protected override Stream OpenStream(string assetName) { return stream; }
        }

        [Fact]
        public void Writer_OutputIsReadBackByReader()
        {
            PipeLevel level = LevelParser.ParseLevel(Level);
            MemoryStream xnb = new MemoryStream();
            // Compiled uncompressed for DesktopGL and HiDef, with the temp folder as both path
            // arguments.
            new ContentCompiler().Compile(xnb, level, TargetPlatform.DesktopGL, GraphicsProfile.HiDef, false, Path.GetTempPath(), Path.GetTempPath());

            // StreamContent ignores the asset name.
            PipeLevel read = new StreamContent(new MemoryStream(xnb.ToArray())).Load<PipeLevel>("level");

            // Compared with the parsed level, so any field that the writer and reader drop or mix
            // up shows here.
            Assert.Equal((level.name, level.width, level.height, level.persistent, level.layerCount, level.defaultSpriteLayer, level.defaultCollisionLayer, level.backgroundColor),
                (read.name, read.width, read.height, read.persistent, read.layerCount, read.defaultSpriteLayer, read.defaultCollisionLayer, read.backgroundColor));
            PipeTileLayer tiles = Assert.IsType<PipeTileLayer>(read.layers[0]);
            Assert.Equal(("Collision", "Tiles/test", 16, 8, 3, 3), (tiles.name, tiles.texturePath, tiles.tileWidth, tiles.tileHeight, tiles.width, tiles.height));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, tiles.tileGrid);
            PipeObjectLayer objects = Assert.IsType<PipeObjectLayer>(read.layers[1]);
            Assert.Equal((104, 32, 48, "1 100 200 True"), (objects.objects[1].index, objects.objects[1].X, objects.objects[1].Y, objects.objects[1].customString));
        }
    }
}
