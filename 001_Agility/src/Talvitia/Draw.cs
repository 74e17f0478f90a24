using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Talvitia
{
    /// <summary>
    /// Shared data of one queued draw; higher depth draws over lower depth.
    /// </summary>
    abstract class DrawRequest
    {
        public Point pos1 { get; set; }
        public Color color { get; set; }
        public int depth { get; set; }

        public bool active = true;
    }

    /// <summary>
    /// Sprite request carrying a second point as well as the first position.
    /// </summary>
    class DrawRequestSprite2 : DrawRequest, IDrawRequestSprite
    {
        public DrawRequestSprite2(Sprite sprite, int frame, Point pos1, Color color, bool flipped, int depth, Point pos2)
        {
            this.sprite = sprite;
            this.frame = frame;
            this.pos1 = pos1;
            this.color = color;
            this.depth = depth;
            this.pos2 = pos2;
            this.flipped = flipped;
            this.active = true;
        }

        public Sprite sprite { get; set; }
        public int frame { get; set; }
        public Point pos2 { get; set; }
        public bool flipped { get; set; }
    }

    /// <summary>
    /// Sprite request carrying rotation angle and scale.
    /// </summary>
    class DrawRequestSprite1 : DrawRequest, IDrawRequestSprite
    {
        public DrawRequestSprite1(Sprite sprite, int frame, Point pos1, Color color, bool flipped, int depth, float angle, Vector2 scale)
        {
            this.sprite = sprite;
            this.frame = frame;
            this.pos1 = pos1;
            this.color = color;
            this.depth = depth;
            this.angle = angle;
            this.scale = scale;
            this.flipped = flipped;
            this.active = true;
        }

        public Sprite sprite { get; set; }
        public int frame { get; set; }
        public float angle { get; set; }
        public Vector2 scale { get; set; }
        public bool flipped { get; set; }
    }

    /// <summary>
    /// Plain sprite request with position, color and flip only.
    /// </summary>
    class DrawRequestSprite0 : DrawRequest, IDrawRequestSprite
    {
        public DrawRequestSprite0(Sprite sprite, int frame, Point pos1, Color color, bool flipped, int depth)
        {
            this.sprite = sprite;
            this.frame = frame;
            this.pos1 = pos1;
            this.color = color;
            this.depth = depth;
            this.flipped = flipped;
            this.active = true;
        }

        public Sprite sprite { get; set; }
        public int frame { get; set; }
        public bool flipped { get; set; }
    }

    /// <summary>
    /// Queued text request, drawn with the given font.
    /// </summary>
    class DrawRequestString0 : DrawRequest, IDrawRequestString
    {
        public DrawRequestString0(string text, SpriteFont font, Point pos1, Color color, int depth)
        {
            this.text = text;
            this.font = font;
            this.pos1 = pos1;
            this.color = color;
            this.depth = depth;
            this.active = true;
        }

        public string text { get; set; }

        public SpriteFont font { get; set; }
    }

    public static class DrawString
    {
        /// <summary>
        /// Draw this string to a layer
        /// </summary>
        /// <param name="position">Position to draw the string at</param>
        /// <param name="font">Font to draw with</param>
        /// <param name="layer">Layer to draw on. If none is specified, it will draw on the default sprite layer.</param>
        /// <param name="color">Color of the string. The default color is white, meaning the string will display unchanged.</param>
        /// <param name="depth">Depth to draw the sprite at. Sprites with a higher depth will be drawn over those with a lower depth. If two sprites have the same depth value, it is not guaranteed that one will be drawn over the other.</param>
        public static void Draw(this string text, Point position, SpriteFont font, int layer = -1, Color? color = default, int depth = 0)
        {
            // A missing color means white, which leaves the string's colors unchanged.
            if (color == default)
            {
                color = Color.White;
            }

            LayerSprite layerSprite = null;

            // Any failure to get the layer as a LayerSprite (negative or too large index, wrong
            // layer type) falls back to the room's default sprite layer.
            try
            {
                layerSprite = (LayerSprite)Room.current.layers[layer];
            }
            catch
            {
                layer = Room.current.defaultSpriteLayer;
                layerSprite = (LayerSprite)Room.current.layers[layer];
            }
            finally
            {
                // Runs in finally, so the text is queued on whichever layer was resolved.
                layerSprite.AddText(text, font, position, color.Value, depth);
            }
        }

        /// <summary>
        /// Draw this string to the gui.
        /// </summary>
        /// <param name="position">Position to draw the string at</param>
        /// <param name="font">Font to draw with</param>
        /// <param name="color">Color of the string. The default color is white, meaning the string will display unchanged.</param>
        public static void DrawGui(this string text, Point position, SpriteFont font, int layer = -1, Color? color = default, int depth = 0)
        {
            if (color == default)
            {
                color = Color.White;
            }

            // The layer argument is ignored; gui text always goes to the game's gui layer.
            AGTalvitia.talvitia.guiLayer.AddText(text, font, position, color.Value, depth);
        }

        
    }
}
