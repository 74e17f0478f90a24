/*
 * Swaps colors like an exact replace table, but matching ignores alpha on both sides and the
 * replacement keeps the original pixel's alpha. For example, pixel (10, 20, 30, 128) with the row
 * (10, 20, 30, 255)→(200, 0, 0, 255) becomes (200, 0, 0, 128).
 */
using Talvitia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hooker
{
    class AfterEffectReplaceAdjustAlpha : AfterEffect
    {
        Color[,] replaceColors;
        public AfterEffectReplaceAdjustAlpha(Color[,] replaceColors)
        {
            this.replaceColors = replaceColors;
        }
        public override Color[] Apply(Texture2D texture, Color[] colors)
        {
            for (int c = 0; c < colors.Length; c++)
            {
                Color pixel = colors[c];
                // pixel and match are struct copies, so forcing their alpha to 255 affects only
                // the comparison, not the array or the table.
                pixel.A = 255;
                for (int i = 0; i < replaceColors.GetLength(0); i++)
                {
                    Color match = replaceColors[i, 0];
                    match.A = 255;
                    if (pixel == match)
                    {
                        Color col = replaceColors[i, 1];
                        // The alpha is taken from colors[c], not from pixel, because pixel's alpha
                        // was overwritten for matching.
                        col.A = colors[c].A;
                        colors[c] = col;
                        break;
                    }
                }
            }
            return colors;
        }
    }
}
