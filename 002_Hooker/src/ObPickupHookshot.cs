/*
 * Floating pickup that grants the hookshot. It removes itself whenever the global hook trigger is
 * already set, so it does not come back once collected. While waiting it bobs on a 101-frame
 * velocity cycle. Once its activated flag is set by touch, it sets the trigger, plays a sound and
 * fade, queues two messages and spawns a burst, then kills itself.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System;

namespace Hooker {
	class ObPickupHookshot : GameObject, ICollider, IInteractable, IVisible {
        public Rectangle hitbox { get; set; }
        public bool activated { get; set; }
        public INTERACTTYPE type { get { return INTERACTTYPE.touch; } }

        public bool flipped { get { return false; } set { } }

        private AnimationManager man = new AnimationManager();
        
        public Sprite sprite { get; set; }
        public bool visible { get; set; }
        public bool tangible { get; set; }
        public COLLISIONMODE collisionMode { get { return COLLISIONMODE.box; } set { } }

        private Vector2 subPosition;
        private int floatTiming;
        private float floatV;

		public ObPickupHookshot()  {
            DCreate = new Action(Create);
            DUpdate = new Action(Update);
            DDraw = new Action(Draw);
            DDestroy = new Action(Destroy);
        }
		
		void Create() {
            // Checked in Create as well as Update, so a pickup that was already collected is
            // dropped as soon as it is created.
            if (GamemanHooker.triggers.hook) {
                Kill();
                return;
            }
            sprite = new Sprite("Sprites/hookshot", new Point(8, 8), 8, 8);
            man.AddAnimation("def", 0.2f, sprite, true);
            tangible = true;
            subPosition = position.ToVector2();
            // The hitbox is 16 by 16, centred on position.
            hitbox = new Rectangle(-8,-8,16,16);
        }
		
		void Update() {
            if (GamemanHooker.triggers.hook) {
                Kill();
                return;
            }
            // Velocity falls by 0.01 for timings 0–24 and 75–99 and rises for 25–74. It reaches
            // about -0.25, swings to about +0.25 and returns near 0, which makes the pickup move
            // one way and then back.
            if (floatTiming < 25 || floatTiming >= 75) {
                floatV -= 0.01f;
            } else {
                floatV += 0.01f;
            }
            // At 100 the cycle restarts with the velocity reset to 0, so rounding drift in the
            // velocity does not carry into the next cycle.
            if (floatTiming >= 100) {
                floatTiming = 0;
                floatV = 0;
            } else {
                floatTiming++;
            }
            subPosition.Y += floatV;
            position = subPosition.ToPoint();

            if (activated) {
                GamemanHooker.triggers.hook = true;
                AGSound.PlaySoundSimple("HookPickup", 1.0f, 0.0f, 0.0f);
                GamemanHooker.DoFade(0,0,20,Color.Black);
                // The short "Void" entry runs for 10 frames ahead of the real text.
                Message.Add("Void", 10);
                Message.Add("I can use this\nas a Hookshot",175);
                // The burst is spawned 8 pixels along each axis from the pickup's position.
                SplitEmitter se = Room.current.InstanceCreate<SplitEmitter>(position.X + 8, position.Y + 8, GamemanHooker.defaultEffectLayer, "");
                se.Initialize(GamemanHooker.pixel, Color.White, 3, 4, 1, 20, 10, true);
                se.EmitOnce(true);

                Kill();
            }
		}
		
		void Draw() {
            man.Advance("def", 1.0f);
            man.sprite.DrawRotated(position, 0, man.frame, -1);
		}
		
		void Destroy() {
            
		}
	}
}
