/*
 * Holds the in-memory form of a level shared by the parser, the binary processor, the writer and
 * the runtime reader: a PipeLevel with header values and an ordered list of tile or object layers.
 * Copy on the level calls Copy on each layer, which copies tile arrays and object lists, so the
 * result can be edited without changing the source. Strings are shared because they cannot change.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace LevelContentPipeline {
    public class PipeLevel {
        public string name;
        public int width, height;
        public bool persistent; //should this level be unloaded when moving to another level?

        /// <summary>
        /// Stored separately from layers.Count; the writer and reader rely on the two being equal.
        /// </summary>
        public int layerCount;
        public int defaultSpriteLayer, defaultCollisionLayer;
        public Color backgroundColor;

        public List<PipeLayer> layers;

        public PipeLevel(string name, int width, int height, bool persistent, int layerCount, int defaultSpriteLayer, int defaultCollisionLayer, Color backgroundColor, List<PipeLayer> layers) {
            this.name = name;
            this.width = width;
            this.height = height;
            this.persistent = persistent;
            this.layerCount = layerCount;
            this.defaultSpriteLayer = defaultSpriteLayer;
            this.defaultCollisionLayer = defaultCollisionLayer;
            this.backgroundColor = backgroundColor;
            this.layers = layers;
        }

        /// <summary>
        /// Each call builds a new default level. It starts with a 10 by 10 grid of 32-pixel tiles,
        /// so 32 * 10 = 320 pixels matches the level's width and height, followed by an empty
        /// object layer. The sprite and collision defaults, 1 and 0, are the positions of the
        /// object layer and the tile layer in that list.
        /// </summary>
        public static PipeLevel Empty {
            get {
                List<PipeLayer> layers = new List<PipeLayer>();
                layers.Add(new PipeTileLayer("New Tile Layer", "missing", 32, 32, 10, 10, new int[10 * 10]));
                layers.Add(new PipeObjectLayer("New Object Layer", new List<PipeObject>()));

                return new PipeLevel("unnamed", 32 * 10, 32 * 10, false, 2, 1, 0, Color.Black, layers);
            }
        }

        public PipeLevel Copy() {
            List<PipeLayer> copyLayers = new List<PipeLayer>();
            foreach(PipeLayer layer in layers) {
                copyLayers.Add(layer.Copy());
            }

            return new PipeLevel(name, width, height, persistent, layerCount, defaultSpriteLayer, defaultCollisionLayer, backgroundColor, copyLayers);
        }
    }

    public abstract class PipeLayer {
        public string name;
        /// <summary>
        /// Not written by LevelWriter or read by either reader, so every loaded layer starts
        /// visible; only Copy carries the value over.
        /// </summary>
        public bool visible = true;

        public abstract PipeLayer Copy();
    }

    public class PipeTileLayer : PipeLayer {
        public string texturePath;
        public int tileWidth, tileHeight;
        /// <summary>
        /// Grid size in tiles, not pixels, as the parser fills them; in the parser and in Empty,
        /// tileGrid holds width * height entries.
        /// </summary>
        public int width, height;
        public int[] tileGrid;

        public PipeTileLayer(string name, string texturePath, int tileWidth, int tileHeight, int width, int height, int[] tileGrid) {
            this.name = name;
            this.texturePath = texturePath;
            this.tileWidth = tileWidth;
            this.tileHeight = tileHeight;
            this.width = width;
            this.height = height;
            this.tileGrid = tileGrid;
        }

        public override PipeLayer Copy() {
            int[] copyGrid = new int[tileGrid.Length];
            tileGrid.CopyTo(copyGrid, 0);

            PipeLayer copy = new PipeTileLayer(name, texturePath, tileWidth, tileHeight, width, height, copyGrid);
            copy.visible = visible;
            return copy;
        }
    }

    public class PipeObjectLayer : PipeLayer {
        public List<PipeObject> objects;

        public PipeObjectLayer(string name, List<PipeObject> objects) {
            this.name = name;
            this.objects = objects;
        }

        public override PipeLayer Copy() {
            List<PipeObject> copyObjects = new List<PipeObject>();

            foreach (PipeObject obj in objects) {
                copyObjects.Add(obj.Copy());
            }

            PipeLayer copy = new PipeObjectLayer(name, copyObjects);
            copy.visible = visible;
            return copy;
        }
    }

    public class PipeObject {
        public string customString;
        public int index;
        public int X, Y;

        public PipeObject(int index, int X, int Y) {
            // Starts as an empty string, which LevelWriter then writes for objects given no custom
            // text.
            this.customString = "";
            this.index = index;
            this.X = X;
            this.Y = Y;
        }

        public PipeObject Copy() {
            PipeObject copy = new PipeObject(index, X, Y);
            copy.customString = customString;
            return copy;
        }
    }
}
