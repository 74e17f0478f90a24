/*
 * A collectible coin that bobs, sparkles and is picked up on touch. A coin whose entry in
 * GamemanHooker.coins is 1 removes itself at creation and on every update. Picking a coin up only
 * sets its entry in GamemanHooker.tempCoins, which the gates sum. Coin number 7 starts hidden and
 * intangible and appears once no ObBat is left in the room. The sparkle emitter is a separate room
 * instance, and Destroy kills it along with the coin.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;

namespace Hooker
{
    class ObCoin : GameObject, ICollider, IInteractable, IVisible
    {
        public static int ct;
        AnimationManager man = new AnimationManager();
        ParticleEmitterAnimated emitter;

        Vector2 subPosition;
        int floatTiming;
        float floatV = 0;
        int coinNumber = 0;

        /// <summary>
        /// Shared by every coin and by ObGate's coin markers, so it must be loaded before any
        /// coin's Create or any gate's Draw.
        /// </summary>
        public static Sprite masterSprite;


        public ObCoin()
        {
            DCreate = Create;
            DUpdate = Update;
            DDraw = Draw;
            DDestroy = Destroy;
        }
        /// <summary>
        /// coinNumber indexes both GamemanHooker.coins and tempCoins, so it must be in range for
        /// both.
        /// </summary>
        public ObCoin(int number = 0)
            : this()
        {
            coinNumber = number;
        }

        public Rectangle hitbox { get; set; }

        public bool activated { get; set; }
        public INTERACTTYPE type
        {
            get
            {
                return INTERACTTYPE.touch;
            }
        }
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
        public Sprite sprite { get; set; }
        public bool visible { get; set; }

        public bool tangible { get; set; }

        public COLLISIONMODE collisionMode
        {
            get
            {
                return COLLISIONMODE.box;
            }
            set
            {
            }
        }

        private void Create()
        {
            // Returning right after Kill skips all setup, which leaves emitter null; Destroy's
            // null check covers that case.
            if (GamemanHooker.coins[coinNumber] == 1)
            {
                Kill();
                return;
            }
            sprite = masterSprite;
            man.AddAnimation("def", 0.15f, sprite, true);
            tangible = true;
            visible = true;
            subPosition = position.ToVector2();
            hitbox = new Rectangle(0, 0, 16, 16);
            emitter = Room.current.InstanceCreate<ParticleEmitterAnimated>(X+8, Y+8, -1, "");
            emitter.useParticleLayer = true;
            List<Sprite> sprites = new List<Sprite>();
            sprites.Add(GamemanHooker.sparkleStraight);
            sprites.Add(GamemanHooker.sparkleCross);
            emitter.Initialize(6, 25, 90, sprites, 16, 16, 0.2f, false, Color.White, false);
            if (coinNumber == 7)
            {
                tangible = false;
                visible = false;
                emitter.Stop();
            }
            else
            {
                emitter.Start();
            }
        }

        private void Update()
        {
            if (GamemanHooker.coins[coinNumber] == 1)
            {
                Kill();
                return;
            }
            // This runs only once, because visible is true afterwards.
            if (coinNumber == 7 && !visible && !Room.current.InstanceExists<ObBat>())
            {
                visible = true;
                tangible = true;
                emitter.Start();
                Message.Add("that was the last one...", 0);
            }
            // floatV falls by 0.01 per tick for timings 0–24, rises for 25–74 and falls again from
            // 75. Both values reset after timing 100, so the coin drifts one way and then back
            // around its starting height.
            if (floatTiming < 25 || floatTiming >= 75)
            {
                floatV -= 0.01f;
            }
            else
            {
                floatV += 0.01f;
            }
            if (floatTiming >= 100)
            {
                floatTiming = 0;
                floatV = 0;
            }
            else
            {
                floatTiming++;
            }
            subPosition.Y = subPosition.Y + floatV;
            position = subPosition.ToPoint();
            // When activated is set on touch, the coin is recorded in tempCoins, plays a sound,
            // bursts into particles and removes itself.
            if (activated)
            {
                GamemanHooker.tempCoins[coinNumber] = 1;

                AGSound.PlaySoundSimple("Coin", 1.0f, 0f, 0);
                SplitEmitter emi = Room.current.InstanceCreate<SplitEmitter>(position.X+8, position.Y+8, GamemanHooker.defaultEffectLayer, "");
                emi.Initialize(GamemanHooker.pixel, Color.White, 3.0f, 4.0f, 1.0f, 20, 10, true);
                emi.EmitOnce(true);
                Kill();
            }
        }
        private void Draw()
        {
            // The animation advances even while the coin is hidden.
            man.Advance("def", 1.0f);
            if (visible)
            {
                man.sprite.Draw(position, man.frame, -1);
            }
        }
        private void Destroy()
        {
            if(emitter != null)
            {
                emitter.Kill();
            }
        }
    }
}
