/*
 * Save point that, when touched, stores the player's respawn spot and commits the coins held so
 * far. A countdown timer gates saving. It starts at 60, is set to 120 after each save, is raised
 * to at least 70 while the player is respawning, and only ticks while the player is not
 * respawning. A sparkle emitter runs at its centre. Draw lingers on the first animation frame,
 * then plays the rest quickly.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System;
using System.Collections.Generic;

namespace Hooker {
	class ObSave : GameObject, IVisible, ICollider, IInteractable {
        /// <summary>
        /// Shared sprites read in Create, so they must be assigned before any save point is
        /// created.
        /// </summary>
        public static Sprite staticSprite;
        public static Sprite staticAnimation;

        public bool visible { get; set; }

        public bool flipped { get; set; }

        public Sprite sprite { get; set; }

        public bool tangible { get; set; }

        public COLLISIONMODE collisionMode { get; set; }

        public Rectangle hitbox { get; set; }

        public bool activated { get; set; }
        public INTERACTTYPE type { get { return INTERACTTYPE.touch; } }

        int timer;
        AnimationManager animationManager;
        
        ParticleEmitterAnimated emitter;

        public ObSave() {
            DCreate = new Action(Create);
            DUpdate = new Action(Update);
            DDraw = new Action(Draw);
            DDestroy = new Action(Destroy);
            // The hitbox is a 16 by 16 square from position, which matches the +8 offsets used for
            // the emitter.
            tangible = true;

            hitbox = new Rectangle(0,0,16,16);
        }
		
		void Create() {
            sprite = staticAnimation;
            animationManager = new AnimationManager();
            animationManager.AddAnimation("Idle", 1, staticSprite, true);
            animationManager.AddAnimation("Animation", 1, staticAnimation, true);

            emitter = Room.current.InstanceCreate<ParticleEmitterAnimated>(X + 8, Y + 8, -1, "");
            emitter.useParticleLayer = true;
            List<Sprite> sparkles = new List<Sprite>();
            sparkles.Add(GamemanHooker.sparkleStraight);
            sparkles.Add(GamemanHooker.sparkleCross);
            emitter.Initialize(6, 25, 90, sparkles, 16, 16, 0.2f, false, Color.White, false);

            emitter.Start();

            // Starting at 60 blocks a save until the player has spent 60 frames not respawning.
            this.timer = 60;
        }
		
		void Update() {
            if (activated) {
                if (Room.current.InstanceGetFirst<ObPlayer>().respawnt > 0) {
                    if (timer < 70) {
                        // A touch during a respawn only raises the timer to 70, so the save waits
                        // until the player has been back for a while.
                        timer = 70;
                    }
                } else if (timer <= 0) {
                    timer = 120;
                    
                    // The respawn point is the hitbox centre, position plus (8, 8).
                    GamemanHooker.respawn = position.ToVector2()+ hitbox.Size.ToVector2()/2f;
                    // Copies each tempCoins entry into coins, committing the coins held at this
                    // point.
                    for (int i = 0; i < GamemanHooker.coins.Length; i++) {
                        GamemanHooker.coins[i] = GamemanHooker.tempCoins[i];
                    }
                    Message.Add("progress saved!");
                    AGSound.PlaySoundSimple("Save", 1.0f, 0.0f, 0.0f);
                }
                // Cleared every frame, so another save needs the flag to be set again by a later
                // touch.
                activated = false;
            }
            if (this.timer > 0 && Room.current.InstanceGetFirst<ObPlayer>().respawnt <= 0) {
                this.timer-=1;
            }
		}
		
		void Draw() {
            float adv=0.5f;
            // Frame 0 advances by 0.01, lingering about 100 frames, while the other frames advance
            // by 0.5.
            if (animationManager.frame == 0) {
                adv = 0.01f;
            }
            animationManager.Advance("Animation", adv);
            animationManager.sprite.Draw(position, animationManager.frame, layer);
		}
		
		void Destroy() {
            
		}
	}
}
