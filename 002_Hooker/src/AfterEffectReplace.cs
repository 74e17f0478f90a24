/*
 * Swaps exact colors using a two-column table. For each pixel, the first row whose column 0 equals
 * the pixel, alpha included, supplies the replacement from column 1. Pixels matching no row stay
 * as they are.
 */
using Talvitia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hooker
{
    class AfterEffectReplace : AfterEffect
    {
        Color[,] replaceColors;
        public AfterEffectReplace(Color[,] replaceColors)
        {
            this.replaceColors = replaceColors;
        }
        public override Color[] Apply(Texture2D texture, Color[] colors)
        {
            for (int c = 0; c < colors.Length; c++)
            {
                for (int i = 0; i < replaceColors.GetLength(0); i++)
                {
                    if (colors[c] == replaceColors[i, 0])
                    {
                        colors[c] = replaceColors[i, 1];
                        // Stopping at the first match means a replaced pixel is not looked up
                        // again, so rows A→B and B→C do not turn A into C.
                        break;
                    }
                }
            }
            return colors;
        }
    }
}
