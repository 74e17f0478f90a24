/*
 * Provides a second import path for binary .lvl2 files, plus the build-to-runtime serialization
 * that both paths share. LevelImporter2 passes on only the path, so LevelProcessor2 opens and
 * reads the file itself and rebuilds a PipeLevel field by field. LevelWriter writes any PipeLevel
 * into the compiled content, and GetRuntimeReader names LevelReader, which reads those values back
 * in the same order. The .lvl2 file, the writer and the reader all follow one sequence: the header
 * values, then for each layer a type code (0 for objects, 1 for tiles) followed by that layer's
 * fields. Any change to the layout must therefore be made in all three.
 */
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace LevelContentPipeline
{
    /// <summary>
    /// This class passes the path of the file on to the processor.
    /// </summary>
    [ContentImporter(".lvl2", DisplayName = "Level Importer2", DefaultProcessor = "LevelProcessor2")]
    public class LevelImporter2 : ContentImporter<string>
    {
        public override string Import(string filename, ContentImporterContext context)
        {
            // The path itself is the content and nothing is read here, so a missing file only
            // fails later, in LevelProcessor2.
            return filename;
        }
    }

    [ContentProcessor(DisplayName = "Level Processor2")]
    public class LevelProcessor2 : ContentProcessor<string, PipeLevel>
    {
        public override PipeLevel Process(string fileName, ContentProcessorContext context)
        {
            // FileMode.Open throws if the file is missing. The reader closes the stream also when a
            // read throws.
            FileStream fs = new FileStream(fileName, FileMode.Open);
            using BinaryReader br = new BinaryReader(fs);

            // ReadString expects a length-prefixed string as written by
            // BinaryWriter.Write(string), not a line of text.
            string name = br.ReadString();
            int width = br.ReadInt32();
            int height = br.ReadInt32();
            bool persistent = br.ReadBoolean();
            int layerCount = br.ReadInt32();
            int defaultSpriteLayer = br.ReadInt32();
            int defaultCollisionLayer = br.ReadInt32();
            // The color is stored as one packed 32-bit value and unpacked by the Color(uint)
            // constructor.
            Color backgroundColor = new Color(br.ReadUInt32());
            List<PipeLayer> layers = new List<PipeLayer>();

            // The loop runs layerCount times, so the file must hold exactly that many layer
            // records. A type code other than 0 or 1 reads nothing further for that entry and adds
            // no layer, which leaves the list shorter than layerCount.
            for (int i = 0; i < layerCount; i++) {
                int layerType = br.ReadInt32();
                if(layerType == 0) {
                    List<PipeObject> objects = new List<PipeObject>();
                    string oLayerName = br.ReadString();

                    int cnt = br.ReadInt32();
                    // Each object record is index, X, Y and then the custom string. The
                    // constructor does not take the custom string, so it is set afterwards.
                    for(int o = 0; o < cnt; o++) {
                        int index = br.ReadInt32();
                        int X = br.ReadInt32();
                        int Y = br.ReadInt32();
                        PipeObject obj = new PipeObject(index, X, Y);
                        obj.customString = br.ReadString();
                        objects.Add(obj);
                    }
                    layers.Add(new PipeObjectLayer(oLayerName, objects));
                }
                if(layerType == 1) {
                    string tLayerName = br.ReadString();
                    string texPath = br.ReadString();
                    int tileWidth = br.ReadInt32();
                    int tileHeight = br.ReadInt32();
                    // The grid dimensions are stored as read and are not checked against
                    // tileCount; the array is sized from tileCount alone.
                    int tileGridWidth = br.ReadInt32();
                    int tileGridHeight = br.ReadInt32();
                    int tileCount = br.ReadInt32();
                    int[] tileGrid = new int[tileCount];
                    for(int t = 0; t < tileCount; t++) {
                        tileGrid[t] = br.ReadInt32();
                    }
                    layers.Add(new PipeTileLayer(tLayerName, texPath, tileWidth, tileHeight, tileGridWidth, tileGridHeight, tileGrid));
                }
            }
            // The using declaration closes the reader again at the end of the method, and that
            // second close has no further effect.
            br.Close();
            return new PipeLevel(name, width, height, persistent, layerCount, defaultSpriteLayer, defaultCollisionLayer, backgroundColor, layers);
        }
    }

    [ContentTypeWriter]
    public class LevelWriter : ContentTypeWriter<PipeLevel>
    {
        protected override void Write(ContentWriter output, PipeLevel value)
        {
            // Values are written in the order LevelReader reads them. Reordering them here without
            // changing LevelReader breaks loading of every compiled level.
            output.Write(value.name);
            output.Write(value.width);
            output.Write(value.height);
            output.Write(value.persistent);
            // This writes the stored layerCount, not layers.Count, and LevelReader loops that many
            // times, so the two must agree for the content to read back.
            output.Write(value.layerCount);
            output.Write(value.defaultSpriteLayer);
            output.Write(value.defaultCollisionLayer);
            output.Write(value.backgroundColor);

            // A layer of neither subclass writes nothing, not even a type code.
            foreach(PipeLayer layer in value.layers) {
                if (layer is PipeObjectLayer) {
                    PipeObjectLayer objectLayer = (PipeObjectLayer)layer;
                    output.Write(0); //0 for Objects
                        output.Write(objectLayer.name);
                        output.Write(objectLayer.objects.Count);
                        foreach(PipeObject obj in objectLayer.objects) {
                            output.Write(obj.index);
                            output.Write(obj.X);
                            output.Write(obj.Y);
                            output.Write(obj.customString);
                        }
                }
                if(layer is PipeTileLayer) {
                    PipeTileLayer tileLayer = (PipeTileLayer)layer;
                    output.Write(1); //1 for Tile
                        output.Write(tileLayer.name);
                        output.Write(tileLayer.texturePath);
                        output.Write(tileLayer.tileWidth);
                        output.Write(tileLayer.tileHeight);
                        // For tile layers, width and height are the grid size in tiles, written
                        // where LevelReader expects the grid width and height.
                        output.Write(tileLayer.width);
                        output.Write(tileLayer.height);
                        output.Write(tileLayer.tileGrid.Length);
                        foreach(int i in tileLayer.tileGrid) {
                            output.Write(i);
                        }
                }
            }
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            // Returns the assembly-qualified name of LevelReader in "Namespace.Type, Assembly"
            // form, which the runtime ContentManager uses to locate the reader for this type.
            return "LevelContentPipeline.LevelReader, LevelContentPipeline";
        }
    }

    public class LevelReader : ContentTypeReader<PipeLevel>
    {
        /// <summary>
        /// existingInstance is not used, and every call builds a new PipeLevel. The reads mirror
        /// LevelProcessor2 but go through ContentReader, and the color uses ReadColor to match
        /// ContentWriter.Write(Color) in LevelWriter.
        /// </summary>
        protected override PipeLevel Read(ContentReader input, PipeLevel existingInstance)
        {
            string name = input.ReadString();
            int width = input.ReadInt32();
            int height = input.ReadInt32();
            bool persistent = input.ReadBoolean();
            int layerCount = input.ReadInt32();
            int defaultSpriteLayer = input.ReadInt32();
            int defaultCollisionLayer = input.ReadInt32();
            Color backgroundColor = input.ReadColor();
            List<PipeLayer> layers = new List<PipeLayer>();

            for (int i = 0; i < layerCount; i++) {
                int layerType = input.ReadInt32();
                if(layerType == 0) {
                    List<PipeObject> objects = new List<PipeObject>();
                    string oLayerName = input.ReadString();

                    int cnt = input.ReadInt32();
                    for(int o = 0; o < cnt; o++) {
                        int index = input.ReadInt32();
                        int X = input.ReadInt32();
                        int Y = input.ReadInt32();
                        PipeObject obj = new PipeObject(index, X, Y);
                        obj.customString = input.ReadString();
                        objects.Add(obj);
                    }
                    layers.Add(new PipeObjectLayer(oLayerName, objects));
                }
                if(layerType == 1) {
                    string tLayerName = input.ReadString();
                    string texPath = input.ReadString();
                    int tileWidth = input.ReadInt32();
                    int tileHeight = input.ReadInt32();
                    int tileGridWidth = input.ReadInt32();
                    int tileGridHeight = input.ReadInt32();
                    int tileCount = input.ReadInt32();
                    int[] tileGrid = new int[tileCount];
                    for(int t = 0; t < tileCount; t++) {
                        tileGrid[t] = input.ReadInt32();
                    }
                    layers.Add(new PipeTileLayer(tLayerName, texPath, tileWidth, tileHeight, tileGridWidth, tileGridHeight, tileGrid));
                }
            }

            return new PipeLevel(name, width, height, persistent, layerCount, defaultSpriteLayer, defaultCollisionLayer, backgroundColor, layers);
        }
    }
}
