/*
 * Hookable solid drawn with one of six shared sprites, with its hitbox sized to that sprite.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System;

namespace Hooker {
	class ObSlope : ObSolid, IHookable {
        public static Sprite[] sprites = new Sprite[6];

        public bool hooked { get; set; }

        public ObSlope() {
            collisionMode = COLLISIONMODE.box;
            // sprites[0] must already be loaded here, because its size sets the default hitbox.
            sprite = sprites[0];
            hitbox = new Rectangle(0, 0, sprite.width, sprite.height);
            
            DDraw = new Action(Draw);
        }
		
        /// <summary>
        /// type indexes the six-entry sprite table, so it must be 0 to 5. The hitbox is rebuilt for
        /// the chosen sprite.
        /// </summary>
        public ObSlope(int type) : this() {
            sprite = sprites[type];
            hitbox = new Rectangle(0, 0, sprite.width, sprite.height);
        }
		
		void Draw() {
            sprite.Draw(position, 0, layer, GamemanHooker.blendForeground, flipped);
		}
	}
}
