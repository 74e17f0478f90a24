/*
 * Teleports the player when touched, optionally into another room. customString holds
 * space-separated fields: 0 target room index, 1 and 2 position, 3 reset velocity, 4 force a room
 * reload, 5 and 6 added velocity, 7 and 8 size in 16-pixel tiles. ObPlayer sets activated on
 * contact, and Update then carries out the move.
 */
using System;
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;

namespace Hooker
{
    class ObTeleportTrigger : GameObject, ICollider, IInteractable
    {
        public bool tangible { get; set; }
        public COLLISIONMODE collisionMode { get; set; }
        public Rectangle hitbox { get; set; }
        public bool activated { get; set; }
        public INTERACTTYPE type { get { return INTERACTTYPE.touch; } }

        public ObTeleportTrigger()
        {
            DCreate = Create;
            DUpdate = Update;
        }

        private void Create()
        {
            // Missing fields keep one tile; a field that fails to parse sets the size to 0.
            int ws = 1;
            int hs = 1;

            string[] pars = customString.Split(' ');

            if (pars.Length > 7 && pars[7] != "")
                int.TryParse(pars[7], out ws);
            if (pars.Length > 8 && pars[8] != "")
                int.TryParse(pars[8], out hs);

            hitbox = new Rectangle(0, 0, 16 * ws, 16 * hs);
            tangible = true;
        }

        private void Update()
        {
            // activated is cleared first, so one contact gives one teleport.
            if (activated)
            {
                activated = false;
                ObPlayer player = Room.current.InstanceGetFirst<ObPlayer>();
                if (player == null)
                    return;

                int target = -1;
                int posX = 0;
                int posY = 0;
                int velX = 0;
                int velY = 0;
                bool refreshRoom = false;
                bool resetVel = false;

                string[] pars = customString.Split(' ');

                // target stays -1 unless given, which means staying in this room.
                if (pars.Length > 0 && pars[0] != "")
                    int.TryParse(pars[0], out target);
                if (pars.Length > 1 && pars[1] != "")
                    int.TryParse(pars[1], out posX);
                if (pars.Length > 2 && pars[2] != "")
                    int.TryParse(pars[2], out posY);
                // Only "true" in any letter case counts as true; anything else is false.
                if (pars.Length > 3 && pars[3] != "")
                    resetVel = (pars[3].ToLower() == bool.TrueString.ToLower());
                if (pars.Length > 4 && pars[4] != "")
                    refreshRoom = (pars[4].ToLower() == bool.TrueString.ToLower());
                if (pars.Length > 5 && pars[5] != "")
                    int.TryParse(pars[5], out velX);
                if (pars.Length > 6 && pars[6] != "")
                    int.TryParse(pars[6], out velY);

                // The room changes only if it differs from the current one or a reload is
                // requested; the new position is applied either way.
                if (target >= 0)
                    if (refreshRoom || target != Talvitia.Room.GetCurrentIndex())
                        Talvitia.Room.Goto(target);

                player.subPosition = new Vector2(posX, posY);
                if (resetVel)
                    player.velocity = Vector2.Zero;
                // Added after the optional reset: "… true false 0 -3" gives a fresh upward speed
                // of 3.
                player.velocity.X += velX;
                player.velocity.Y += velY;
                // Cancels any hook so the hook no longer sets the player's position.
                player.actionState = ObPlayer.ACTIONSTATE.freeRoam;
                player.gravityBlock = false;
                // Centres the camera on the new spot immediately.
                AGTalvitia.talvitia.gameCamera.SetPosition(player.subPosition.ToPoint() - new Point(AGTalvitia.talvitia.gameCamera.Width / 2, AGTalvitia.talvitia.gameCamera.Height / 2));

                GamemanHooker.DoFade(10, 0, 10, Color.Black);
            }
        }
    }
}
