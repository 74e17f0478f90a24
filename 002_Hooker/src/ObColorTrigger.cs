/*
 * A touch trigger that switches the global foreground and background blend colors to one of three
 * theme pairs, chosen by the number in customString. It stays tangible and clears activated after
 * each use, so any later touch that sets activated again reapplies the theme.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Hooker
{
    class ObColorTrigger : GameObject, ICollider, IInteractable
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

        public ObColorTrigger()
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
                // Cleared first so each activation is handled in one update only.
                activated = false;
                int theme = 0;
                // int.TryParse writes 0 on failure, so an empty or non-numeric customString
                // selects theme 0. Numbers other than 0, 1 and 2 match no case and leave the
                // colors unchanged.
                int.TryParse(customString, out theme);
                switch(theme)
                {
                    case 0:
                        GamemanHooker.blendForeground = GamemanHooker.blendIntroForeground;
                        GamemanHooker.blendBackground = GamemanHooker.blendIntroBackground;
                        break;
                    case 1:
                        GamemanHooker.blendForeground = GamemanHooker.blendCaveForeground;
                        GamemanHooker.blendBackground = GamemanHooker.blendCaveBackground;
                        break;
                    case 2:
                        GamemanHooker.blendForeground = GamemanHooker.blendSpeedForeground;
                        GamemanHooker.blendBackground = GamemanHooker.blendSpeedBackground;
                        break;
                }
            }
        }
    }
}
