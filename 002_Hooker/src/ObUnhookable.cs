/*
 * Invisible 16x16 solid; as an ObSolid it blocks the player like any wall.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;

namespace Hooker
{
    class ObUnhookable : ObSolid
    {
        public ObUnhookable()
        {
            visible = false;
            hitbox = new Rectangle(0, 0, 16, 16);
        }
    }
}
