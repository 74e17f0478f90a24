/*
 * A touch trigger that starts the background music named by customString whenever it is activated.
 * Create gives it a 16x16 hitbox and makes it tangible.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Hooker
{
    class ObMusicTrigger : GameObject, ICollider, IInteractable
    {
        public bool tangible { get; set; }
        public COLLISIONMODE collisionMode { get; set; }
        public Rectangle hitbox { get; set; }

        public bool activated { get; set; }
        public INTERACTTYPE type
        {
            get
            {
                return INTERACTTYPE.touch;
            }
        }

        public ObMusicTrigger()
        {
            DCreate = Create;
            DUpdate = Update;
        }

        private void Create()
        {
            hitbox = new Rectangle(0, 0, 16, 16);
            tangible = true;
        }
        private void Update()
        {
            if (activated)
            {
                // Cleared before playing so each activation calls PlayBGM once; any later touch
                // that sets activated again plays the track again.
                activated = false;
                AGSound.PlayBGM(customString, -1, true);
            }
        }
    }
}
