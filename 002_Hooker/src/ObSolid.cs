/*
 * Base for solid level pieces. It is visible and tangible from construction and leaves collision
 * mode, hitbox and sprite to subclasses. The hook stops and fails on any ObSolid that is not also
 * IHookable.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hooker {
	class ObSolid : GameObject, ICollider,IVisible {
		
		public bool tangible { get; set; }

        public COLLISIONMODE collisionMode { get; set; }

        public Rectangle hitbox { get; set; }

        public bool visible { get; set; }

        public Sprite sprite { get; set; }

        public bool flipped { get; set; }

        public ObSolid() {
            visible = true;
            tangible = true;
        }
	}
}
