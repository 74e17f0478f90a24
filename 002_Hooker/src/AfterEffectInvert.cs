/*
 * Turns every pixel of the given color array into its RGB negative in place, keeping alpha
 * unchanged, and returns that same array.
 */
using Talvitia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hooker
{
    class AfterEffectInvert : AfterEffect
    {
        public override Color[] Apply(Texture2D texture, Color[] colors)
        {
            for(int t = 0; t < colors.Length; t++)
            {
                Color c = colors[t];
                // For example, (10, 200, 255, 128) becomes (245, 55, 0, 128).
                colors[t] = new Color(255-c.R, 255-c.G, 255-c.B, c.A);
            }
            return colors;
        }
    }
}
