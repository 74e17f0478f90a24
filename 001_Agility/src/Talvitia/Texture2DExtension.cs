/*
 * Sets to true each entry of the caller's array whose texel, in row-major order, has alpha above
 * zero, and leaves the other entries untouched.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Talvitia
{
    public static class Texture2DExtension
    {
        public static void GetCollisionMap(this Texture2D texture, ref bool[] array)
        {
            var data = new Color[texture.Width * texture.Height];
            texture.GetData(data);

            for (int i = 0; i < data.Length && i < array.Length; i++)
                if (data[i].A > 0)
                    array[i] = true;
        }
    }
}
