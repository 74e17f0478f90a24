/*
 * A second gate guarded by a hooded figure; it ends the game with doGoodEnd true once 12 coins are
 * held and the figure has been met. The figure counts as met the first time the player stands in a
 * fixed rectangle, which sets GamemanHooker.triggers.discovered and starts a talking sound. Draw
 * animates the figure only while that sound plays, and shows its offer until the gate opens. Once
 * discovery has happened and the coins reach 12, state becomes 1 and a message is posted. An
 * activation in state 1 then starts a white fade, stops the music and plays a sound.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System;
using System.Linq;

namespace Hooker
{
    class ObGateTrue : GameObject, IVisible, ICollider, IInteractable
    {
        private int coinage = 0;
        private Sprite hoodboy;
        private SoundEffectInstance talk;
        int talks = 0;
        private int state = 0;
        public bool tangible { get; set; }
        public COLLISIONMODE collisionMode { get; set; }
        public Rectangle hitbox { get; set; }

        public bool activated { get; set; }
        public INTERACTTYPE type
        {
            get
            {
                return INTERACTTYPE.pressUp;
            }
        }

        public bool visible { get; set; }
        public Sprite sprite { get; set; }
        public bool flipped
        {
            get
            {
                return false;
            }
            set
            {
                return;
            }
        }

        public ObGateTrue()
        {
            DUpdate = Update;
            DDraw = Draw;
            DDestroy = Destroy;
            tangible = true;
            visible = true;
            hitbox = new Rectangle(0, 0, 56, 48);
            sprite = GamemanHooker.pixel;
            hoodboy = new Sprite("Sprites/hoodboy", Point.Zero, 2, 2, false);
        }

        private void Update()
        {
            coinage = GamemanHooker.tempCoins.Sum();
            // p is read in the discovery check, so a player instance must exist while state is 0
            // and discovered is unset.
            ObPlayer p = Room.current.InstanceGetFirst<ObPlayer>();
            if(state == 0 && !GamemanHooker.triggers.discovered)
            {
                Rectangle discoveryArea = new Rectangle(1248, 3200, 152, 63);
                if(discoveryArea.Contains(p.position))
                {
                    GamemanHooker.triggers.discovered = true;
                    talk = AGSound.PlaySound("Creeptalk", 1.0f);
                }
            }

            // This check follows discovery, so state can reach 1 in the same update the figure is
            // found.
            if (coinage >= 12 && state == 0 && GamemanHooker.triggers.discovered)
            {
                state = 1;
                Message.Add("these are all coins...\nshould I trust the\nhooded figure?", 270);
            }

            if (activated)
            {
                if (state == 1)
                {
                    GamemanHooker.doGoodEnd = true;
                    GamemanHooker.hasEnded = true;
                    GamemanHooker.DoFade(180, 120, 240, Color.White);
                    AGSound.StopBGM();
                    AGSound.PlaySoundSimple("Pfff", 1.0f, 0f, 0);
                }
                // Cleared in every state, so an early activation is not remembered.
                activated = false;
            }
        }
        private void Draw()
        {
            if (state == 1)
            {
                sprite.DrawRectangle(position, position + hitbox.Size, 0, layer, Color.White);
                GamemanHooker.DrawText("go on in", new Point(1341, 3239), layer);
                ObPlayer p = Hitbox.CollisionGet<ObPlayer>(hitbox, position);
                if (p != null)
                {
                    GamemanHooker.DrawText("w", p.position + new Point(-5, -15), layer);
                }
            }
            // talks counts draws while the talking sound plays and drops to 0 otherwise, so the
            // figure rests on frame 0 when silent.
            if(talk != null && talk.State == SoundState.Playing)
            {
                talks++;
            }
            else
            {
                talks = 0;
            }
            // The frame is talks / 6.6 truncated, so draws 0–6 show frame 0, draws 7–13 frame 1,
            // and so on.
            hoodboy.Draw(new Point(1348, 3248), (int)(talks/6.6), -1, Color.White, false, 1);

            if (GamemanHooker.triggers.discovered && state == 0)
            {
                GamemanHooker.DrawText("if you can bring me\nall 12 coins\nI will open the gate\nforward for you", new Point(1271, 3169), layer);
            }
        }
        private void Destroy()
        {

        }
    }
}
