using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Talvitia
{
    /// <summary>
    /// A tile-based Layer to make levels.
    /// </summary>
    public class LayerTile : Layer
    {
        #region VARIABLES

        private int[] tileGrid;
        private string texturePath { get; }
        public int tileWidth { get; }
        public int tileHeight { get; }
        public int columns { get; }
        public int rows { get; }
        public Color tint { get; set; }

        /// <summary>
        /// Row-major indexing: the tile at (X, Y) is stored at columns * Y + X. With columns = 10,
        /// (3, 2) maps to 23. There is no bounds check on X.
        /// </summary>
        public int this[int X, int Y]
        {
            get
            {
                return tileGrid[columns * Y + X];
            }
            set
            {
                tileGrid[columns * Y + X] = value;
            }
        }
        #endregion

        /// <summary>
        /// A tilemap layer.
        /// </summary>
        /// <param name="texturePath">The texture to use when drawing.</param>
        /// <param name="tileWidth">The max width of the tiles.</param>
        /// <param name="tileHeight">The max height of the tiles.</param>
        /// <param name="columns">The number of columns in the texture.</param>
        /// <param name="rows">The number of rows in the texture.</param>
        /// <param name="tileGrid">The actual tilemap of the layer.</param>
        /// <param name="tint">The color to use when drawing.</param>
        /// <param name="visible">The visibility of the layer.</param>
        public LayerTile(string texturePath, int tileWidth, int tileHeight, int columns, int rows, int[] tileGrid, Color? tint = null, bool visible = true)
        {
            // A null tint falls back to White, which draws tiles with their texture colors
            // unchanged.
            this.tint = (tint == null) ? Color.White : tint.Value;
            this.visible = visible;
            this.texturePath = texturePath;
            this.tileWidth = tileWidth;
            this.tileHeight = tileHeight;
            this.columns = columns;
            this.rows = rows;
            this.tileGrid = tileGrid;
        }

        /// <summary>
        /// Draws the tilemap to the screen, using the camera to calculate how much to draw and where.
        /// </summary>
        /// <param name="spriteBatch">The spritebatch to use.</param>
        /// <param name="camera">The camera for it to follow</param>
        public override void Draw(SpriteBatch spriteBatch, Camera camera)
        {
            // Index of the first tile under the camera. Integer division truncates toward zero, so
            // for a negative camera position this is rounded up, not down.
            Point offset = new Point(camera.position.X / tileWidth, camera.position.Y / tileHeight);
            // Two extra tiles per axis cover partial tiles at both edges. For example, a 320-wide
            // camera with 16-wide tiles draws 22 columns.
            Point size = new Point((camera.Width / tileWidth) + 2, (camera.Height / tileHeight) + 2);
            
            // The texture is loaded once and cached by path in the shared Sprite.textures
            // dictionary.
            if (!Sprite.textures.ContainsKey(texturePath))
            {
                Sprite.textures.Add(texturePath, AGTalvitia.talvitia.Content.Load<Texture2D>(texturePath));
            }
            Texture2D texture = Sprite.textures[texturePath];

            if (renderTarget == null || renderTarget.GraphicsDevice == null)
            {
                UpdateTarget(camera.renderTarget);
            }

            //-----------------------------------------------STEP 1-----------------------------------------------
            renderTarget.GraphicsDevice.SetRenderTarget(renderTarget);
            renderTarget.GraphicsDevice.Clear(new Color(0, 0, 0, 0));

            spriteBatch.Begin(
            SpriteSortMode.Deferred,
            null,//blendState,
            SamplerState.PointClamp,
            null, null, null, null
            );

            if (visible)
                for (int i = 0; (i < size.X && i + offset.X < columns); i++)
                {
                    for (int j = 0; (j < size.Y && j + offset.Y < rows); j++)
                    {
                        // Skips tiles left of or above the map; tile value 0 means empty and is
                        // never drawn.
                        if (i + offset.X >= 0 && j + offset.Y >= 0 && this[offset.X + i, offset.Y + j] != 0)
                        {
                            // Tile world position minus camera position gives the screen position.
                            spriteBatch.Draw(texture,
                                new Vector2((offset.X + i) * tileWidth, (offset.Y + j) * tileHeight) - camera.position.ToVector2(),
                                GetTile(this[offset.X + i, offset.Y + j], texture), tint);
                        }
                    }
                }

            spriteBatch.End();

            //-----------------------------------------------STEP 3-----------------------------------------------
            if (afterEffects.Count > 0)
            {
                Color[] data = new Color[renderTarget.Width * renderTarget.Height];
                renderTarget.GetData(data);
                foreach (AfterEffect e in afterEffects)
                {
                    data = e.Apply(renderTarget, data);
                }
                renderTarget.SetData(data);
            }

            // Only the effects are cleared; the tile grid persists across frames.
            afterEffects.Clear();
        }

        /// <summary>
        /// Returns the rectangle that represents the actual tile being draw, by using the number given.
        /// </summary>
        /// <param name="tile">The code for the tile.</param>
        /// <param name="texture">The texture it should find it in.</param>
        private Rectangle GetTile(int tile, Texture2D texture)
        {
            // Tiles are numbered row by row across the texture. With a 128-wide texture and
            // 16-wide tiles there are 8 per row, so tile 10 is the source rectangle at (32, 16).
            int textureCols = texture.Width / tileWidth;
            return new Rectangle(tileWidth * (tile % textureCols), tileHeight * (tile / textureCols), tileWidth, tileHeight);
        }

        /// <summary>
        /// Since this is used on Levels and those aren't destroyed between rooms and stuff, this can be ignored.
        /// </summary>
        public override void Destroy()
        {
        }
    }
}
