/*
 * Touch trigger that shows a message once, chosen by the number in customString. A static flag
 * array records which messages have shown, across instances and room reloads.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;

namespace Hooker
{
    class ObTextTrigger : GameObject, ICollider, IInteractable
    {
        /// <summary>
        /// One flag per message; thisone must be 0 to 4 to index it.
        /// </summary>
        public static bool[] triggers = new bool[5];
        int thisone;

        public bool tangible { get; set; }
        public COLLISIONMODE collisionMode { get; set; }
        public Rectangle hitbox { get; set; }
        public bool activated { get; set; }

        public INTERACTTYPE type { get { return INTERACTTYPE.touch; } }

        public ObTextTrigger()
        {
            DCreate = Create;
            DUpdate = Update;
        }

        private void Create()
        {
            hitbox = new Rectangle(0, 0, 16, 16);
            tangible = true;
            // Text that fails to parse gives 0.
            int.TryParse(customString, out thisone);
        }

        private void Update()
        {
            if (activated)
            {
                activated = false;
                if (triggers[thisone])
                    return;
                switch (thisone)
                {
                    // Numbers without a case show nothing and are never marked.
                    default:
                        break;
                    case 0:
                        Message.Add("...time to head home...");
                        triggers[thisone] = true;
                        break;
                    case 1:
                        // Marked as shown even when the hook is unlocked, so "dead end..." never
                        // appears later.
                        if (!GamemanHooker.triggers.hook)
                            Message.Add("dead end...");
                        triggers[thisone] = true;
                        break;
                    case 2:
                        Message.Add("GEH! Bats!!!");
                        triggers[thisone] = true;
                        break;
                }
            }
        }
    }
}
