using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Talvitia
{
	/// <summary>
	/// Static class containing all the drawing (and related) methods. Persistent objects must overwrite their Draw method, and call this function from within
	/// </summary>
    public static class AGDraw
    {

		/// <summary>
		/// Blends two Color arrays together (the source one being the first)
		/// </summary>
		/// <returns>The tile.</returns>
		/// <param name="colors">Colors.</param>
		/// <param name="texture">Texture.</param>
		/// <param name="position">Position.</param>
		/// <param name="sourceRectangle">Source rectangle.</param>
		/// <param name="color">Color.</param>
		public static Color[] ApplyTile(this Color[] colors, Texture2D texture, Point position, Rectangle sourceRectangle, Color color)
		{
			// The whole texture is read back each call, so this cost grows with the atlas size and
			// not with the tile size.
			Color[] tilemapColors = new Color[texture.Width * texture.Height];
			texture.GetData(tilemapColors);
			Camera camera = AGTalvitia.talvitia.gameCamera;
			for (int i = 0; i < sourceRectangle.Width; i++)
				for (int j = 0; j < sourceRectangle.Height; j++)
				{
					// Row-major index into the texture. For example, texture width 64, source at
					// (16,32), i=2, j=1 gives 33*64+18 = 2130.
					int tilePos = (j + sourceRectangle.Y) * texture.Width + i + sourceRectangle.X;
					// The destination buffer is indexed as a camera-sized image, so colors must
					// hold at least camera.Width * camera.Height entries.
					int screenPos = (j + position.Y) * camera.Width + i + position.X;
					// Tile pixels falling outside the camera area are skipped, so a tile may be
					// partly or wholly off screen.
					if (j + position.Y >= 0 && j + position.Y < camera.Height && i + position.X >= 0 && i + position.X < camera.Width)
						colors[screenPos] = alphaBlend(tilemapColors[tilePos], colors[screenPos]);
				}
			// The same array that was passed in is modified in place and returned.
			return colors;
		}

		/// <summary>
		/// Blends two colors with alpha blending (default is premultiplied)
		/// </summary>
		/// <returns>The blend.</returns>
		/// <param name="color1">Color1.</param>
		/// <param name="color2">Color2.</param>
		public static Color alphaBlend(this Color color1, Color color2)
		{
			// Only the RGB channels go into the lerp; alpha is handled separately below.
			Color s  = new Color(color1.R,color1.G,color1.B);
			Color d  = new Color(color2.R,color2.G,color2.B);
			// The source's alpha weights toward the source color. With color1.A = 255 the result
			// is entirely color1's RGB, and with 0 it is entirely color2's.
			Color final = Color.Lerp(d, s, color1.A/255f);
			// Alphas are summed and clamped. For example, 200 + 100 gives 255.
			final.A = (byte)MathHelper.Clamp(color1.A + color2.A,0,255);
			return final;
		}
    }
}
