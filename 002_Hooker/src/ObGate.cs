/*
 * A 48x88 door that starts an ending once ten coins are held in tempCoins. Each update sums
 * GamemanHooker.tempCoins, and reaching 10 moves state from 0 to 1 and posts a message. Activation
 * in state 1 sets hasEnded with doGoodEnd false, starts a black fade, stops the music and plays a
 * sound. Draw shows one coin marker per held coin, up to ten, at fixed points. In state 1 it also
 * fills the door area with the background blend and shows a "w" prompt above a touching player.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.Linq;

namespace Hooker
{
    class ObGate : GameObject, IVisible, ICollider, IInteractable
    {
        private int coinage = 0;
        private int state = 0;
        private Point[] coinpositions;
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

        public ObGate()
        {
            DUpdate = Update;
            DDraw = Draw;
            DDestroy = Destroy;
            tangible = true;
            visible = true;
            hitbox = new Rectangle(0, 0, 48, 88);
            sprite = GamemanHooker.pixel;
            // The ten marker positions, indexed in the order Draw fills them as coins are counted.
            coinpositions = new Point[10] {
                new Point(2904, 2136),
                new Point(2904, 2104),
                new Point(2904, 2072),
                new Point(2920, 2040),
                new Point(2952, 2024),
                new Point(3000, 2024),
                new Point(3032, 2040),
                new Point(3048, 2072),
                new Point(3048, 2104),
                new Point(3048, 2136)
            };
        }

        private void Update()
        {
            coinage = GamemanHooker.tempCoins.Sum();
            // Nothing here resets state, so the message is posted once per gate instance.
            if(coinage >= 10 && state == 0)
            {
                state = 1;
                Message.Add("this is enough to\nopen the big door...", 202);
            }
            if (activated)
            {
                if(state == 1)
                {
                    GamemanHooker.doGoodEnd = false;
                    GamemanHooker.hasEnded = true;
                    GamemanHooker.DoFade(180, 120, 240, Color.Black);
                    AGSound.StopBGM();
                    AGSound.PlaySoundSimple("Pfff", 1.0f, 0f, 0);
                }
                // Cleared in every state, so an activation in state 0 does nothing and is not
                // remembered.
                activated = false;
            }
        }
        private void Draw()
        {
            //8,8 offset
            for(int i = 0; i < 10; i++)
            {
                // With coinage 3, markers 0, 1 and 2 are drawn; a count above 10 still shows only
                // ten.
                if(coinage > i)
                {
                    ObCoin.masterSprite.Draw(coinpositions[i] - new Point(8, 8), 0, layer);
                }
            }
            if(state == 1)
            {
                sprite.DrawRectangle(position, position + hitbox.Size, 0, layer, GamemanHooker.blendBackground);
                ObPlayer p = Hitbox.CollisionGet<ObPlayer>(hitbox, position);
                if(p != null)
                {
                    GamemanHooker.DrawText("w", p.position + new Point(-5, -15), layer);
                }
            }
        }
        private void Destroy()
        {

        }
    }
}
