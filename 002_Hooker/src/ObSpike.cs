/*
 * Static spike tile that ObPlayer counts as damage on overlap. The type argument picks both the
 * sprite frame and the hitbox, which is a 10-pixel-deep strip inside the 16x16 tile.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;

namespace Hooker
{
    class ObSpike : ObEnemy
    {
        /// <summary>
        /// Shared sprite, copied by each constructor, so it must be set before spikes are created.
        /// </summary>
        public static Sprite master;

        int frame;

        public ObSpike(int type)
        {
            tangible = true;
            collisionMode = COLLISIONMODE.box;

            visible = true;

            DDraw = Draw;
            // No per-frame logic; the spike only draws.
            DUpdate = null;

            frame = type;
            sprite = master;

            switch (type)
            {
                // Types other than 0 to 3 leave the hitbox unset here.
                default:
                    break;
                case 0: //Down
                    hitbox = new Rectangle(0, 6, 16, 10);
                    break;
                case 1: //Right
                    hitbox = new Rectangle(0, 0, 10, 16);
                    break;
                case 2: //Up
                    hitbox = new Rectangle(0, 0, 16, 10);
                    break;
                case 3: //Left
                    hitbox = new Rectangle(6, 0, 10, 16);
                    break;
            }
        }

        private void Draw()
        {
            sprite.Draw(position, frame, layer);
        }
    }
}
