/*
 * Small 8 by 8 solid the hookshot can attach to, drawn as a rectangle in the foreground blend
 * colour.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System;

namespace Hooker {
	class ObSmol : ObSolid, IHookable {
        public bool hooked { get; set; }
		
		public ObSmol() {
            DDraw = new Action(Draw);

            sprite = GamemanHooker.pixel;
            hitbox = new Rectangle(0, 0, 8, 8);
        }
		
		void Draw() {
            sprite.DrawRectangle(position, position+new Point(8,8), 0, layer, GamemanHooker.blendForeground);
		}
	}
}
