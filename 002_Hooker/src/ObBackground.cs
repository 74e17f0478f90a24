/*
 * Draws a background sprite, by default GamemanHooker.square, rotated, scaled, optionally mirrored
 * and tinted with GamemanHooker.blendBackground. Create reads rotation, scaleX, scaleY and flipped
 * as space-separated fields from customString, for example "45 2 2 True".
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;
using System;

namespace Hooker
{
    class ObBackground : GameObject, IVisible
    {
        private float rotation;
        private float scaleX;
        private float scaleY;


        public bool visible { get; set; }

        public bool flipped { get; set; }

        public Sprite sprite { get; set; }

        public ObBackground()
        {
            visible = true;
            sprite = GamemanHooker.square;
            DCreate = Create;
            DDraw = Draw;
        }

        private void Create()
        {
            // Missing or empty fields keep their defaults, and scaleX and scaleY default to 0. A
            // field that fails to parse also becomes 0, because float.TryParse writes 0 on
            // failure.
            string[] datas = customString.Split(' ');
            if (datas.Length > 0 && datas[0] != "")
            {
                float.TryParse(datas[0], out rotation);
            }
            if (datas.Length > 1 && datas[1] != "")
            {
                float.TryParse(datas[1], out scaleX);
            }
            if (datas.Length > 2 && datas[2] != "")
            {
                float.TryParse(datas[2], out scaleY);
            }
            if(datas.Length > 3 && datas[3] != "")
            {
                // Only the exact text of bool.TrueString sets flipped; any other non-empty text
                // clears it.
                flipped = (datas[3] == bool.TrueString);
            }
        }
        private void Draw()
        {
            sprite.DrawRotatedScaled(position, new Vector2(scaleX, scaleY), rotation, 0, layer, GamemanHooker.blendBackground, flipped);
        }
    }
}
