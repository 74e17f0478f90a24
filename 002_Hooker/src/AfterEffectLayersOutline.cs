/*
 * Draws a one-pixel outline in a single color around the combined opaque area of a chosen set of
 * layers, and writes it onto a result layer. It first merges the alpha of every layer listed in
 * applyLayers into one mask. It then marks each transparent pixel that touches a masked pixel
 * horizontally or vertically. Finally it paints the marked pixels into the result layer's render
 * target. Every buffer is sized from the game camera's width and height, and pixel index y * width
 * + x is used for all layers alike.
 */
using Talvitia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Hooker
{
    class AfterEffectLayersOutline : AfterEffectLayers
    {
        Layer[] applyLayers;
        Color color;
        Layer resultLayer;
        public AfterEffectLayersOutline(Layer[] applyLayers, Color color, Layer resultLayer)
        {
            this.applyLayers = applyLayers;
            this.color = color;
            this.resultLayer = resultLayer;
        }
        public override void Apply(Layer[] layers)
        {

            int width = AGTalvitia.talvitia.gameCamera.Width;
            int height = AGTalvitia.talvitia.gameCamera.Height;
            // foundCol is the merged mask (any applied layer has nonzero alpha at that pixel);
            // doCol holds the outline pixels to paint.
            bool[] foundCol = new bool[width*height];
            bool[] doCol = new bool[width*height];
            for (int i = 0; i < layers.Length; i++)
            {
                if (applyLayers.Contains(layers[i]))
                {
                    Color[] cols = new Color[width * height];
                    layers[i].renderTarget.GetData(cols);
                    for(int t = 0; t < cols.Length; t++)
                    {
                        if(cols[t].A != 0)
                        {
                            foundCol[t] = true;
                        }
                    }
                }
            }
            // An outline pixel is empty in the mask but has a masked 4-neighbour. The bounds
            // checks stop index ± 1 from wrapping onto the next or previous row and index ± width
            // from leaving the array. With width 320, pixel (0, 5) at index 1600 never looks at
            // index 1599, the end of row 4.
            for(int x = 0; x < width; x++)
            {
                for(int y = 0; y < height; y++)
                {
                    int index = y * width + x;
                    if (!foundCol[index])
                    {
                        if ((x + 1 < width && foundCol[index + 1]) ||
                            (x - 1 >= 0 && foundCol[index - 1]) ||
                            (y + 1 < height && foundCol[index + width]) ||
                            (y - 1 >= 0 && foundCol[index - width]))
                        {
                            doCol[index] = true;
                        }
                    }
                }
            }
            Color[] colors = new Color[width * height];
            // The result layer's current pixels are read first, so only outline pixels change and
            // everything else is written back as it was.
            resultLayer.renderTarget.GetData(colors);
            for (int t = 0; t < doCol.Length; t++)
            {
                if (doCol[t])
                {
                    colors[t] = color;
                }
            }
            resultLayer.renderTarget.SetData(colors);
        }
    }
}
