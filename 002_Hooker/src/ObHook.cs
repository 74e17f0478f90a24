/*
 * Runs a hookshot line cast from a base point in a fixed direction. While extending, each frame it
 * tests the tip one pixel further out, up to twelve times, until it touches an enemy, a hookable
 * solid or any collider. It then retracts, shortening the line while moving its base toward the
 * hit point, and dies when the length reaches zero. It reports to the player through hooklength,
 * where -1 means the hook failed. It also ends early if the player is gone or a non-hookable solid
 * lies along the line.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System;
using System.Collections.Generic;

namespace Hooker {
	class ObHook : GameObject, IVisible {
        /// <summary>
        /// Pixels per frame: extension tests up to twice this many one-pixel steps, and retraction
        /// removes this many.
        /// </summary>
        private int hookSpeed = 6;
        /// <summary>
        /// Longest line, in pixels, before the hook gives up.
        /// </summary>
        private int maxLength = 150;
        public ObPlayer player;
        public double direction;

        Color color = Color.White;
		
        public Sprite sprite { get; set; }
        public bool visible { get; set; }
        public bool flipped { get { return false; } set { } }

        /// <summary>
        /// Float copy of the base position, which keeps sub-pixel movement along the direction
        /// between frames.
        /// </summary>
        public Vector2 subPosition = Vector2.Zero;

        private int length = 0;

        private ACTIONSTATE actionState = ACTIONSTATE.extend;
        enum ACTIONSTATE {
            extend,
            retract,
        }

		public ObHook() {
            sprite = GamemanHooker.pixel;
            
            DCreate = new Action(Create);
            DUpdate = new Action(Update);
            DDraw = new Action(Draw);
            DDestroy = new Action(Destroy);
        }

        /// <summary>
        /// Stores the owning player, without which the first Update kills the hook.
        /// </summary>
        public ObHook(ObPlayer player) : this() {
            this.player = player;
        }

        void Create() {
            subPosition = position.ToVector2();
            AGSound.PlaySound("Extend", 1.0f, 0.0f, 0.0f);
        }

		void Update() {
            if (player == null || !player.active) {
                Kill();
                return;
            }

            // Segment from the base to the tip, used to check that nothing non-hookable has come
            // between them.
            Vector2 checkVector = AGMath.DirectionVector(direction) * length;

            // Base moved one hookSpeed step toward the tip, used only while retracting.
            Vector2 moveTest = subPosition +  AGMath.DirectionVector(direction)* hookSpeed;

            List<ObSolid> solids = VectorCollision.CollisionGetList<ObSolid>(checkVector, position);

            foreach (ObSolid s in solids) {
                if (!(s is IHookable)) {
                    Room.current.InstanceDestroy(this);
                    player.hooklength = -1;
                    return;
                }
            }

            if (actionState == ACTIONSTATE.extend) {
                // At most twelve one-pixel steps. Breaking on a hit means the retract block below
                // runs in this same frame.
                for (int i = 0; i < hookSpeed*2; i++) {
                    bool hitsomething = false;

                    Vector2 test = AGMath.DirectionVector(direction) * length;
                    ObEnemy enemy = VectorCollision.CollisionGet<ObEnemy>(test, position);
                    if (enemy is ObEnemy && enemy != null) {
                        IHookable h = enemy as IHookable;
                        h.hooked = true;
                        hitsomething = true;
                    }

                    ObSolid solid = VectorCollision.CollisionGet<ObSolid>(test, position);
                    if (solid is ObSolid && solid is IHookable) {
                        IHookable h = solid as IHookable;
                        h.hooked = true;
                        hitsomething = true;
                    }

                    // Any collider at the tip, checked with -1 as passed, also stops the
                    // extension.
                    if (VectorCollision.CollisionCheck(test, position, -1)) {
                        hitsomething = true;
                    }

                    if (hitsomething) {
                        AGSound.StopAll("Extend");
                        AGSound.PlaySound("Retract", 1.0f, 0.0f, 0.0f);
                        color = GamemanHooker.blendForeground;
                        actionState = ACTIONSTATE.retract;
                        player.shadowEmitter.Start();

                        break;
                    } else {
                        length++;
                    }
                    
                    // Past 150 pixels the hook is dropped rather than retracted, and the player is
                    // told with -1.
                    if (length > maxLength) {
                        player.hooklength = -1;
                        player.shadowEmitter.Start();
                        Kill();
                        return;
                    } else {
                        player.hooklength = length;
                    }
                }
            }

            if (actionState == ACTIONSTATE.retract) {
                if (length <= 0) {
                    Kill();
                    return;
                } else {
                    if (player.actionState == ObPlayer.ACTIONSTATE.hook) {
                        player.MaximizeCharge();
                    }
                }

                // Length falls and the base moves forward by the same 6 pixels, so the tip stays
                // on the hit point while the base closes in. From 40 the length goes 34, 28 … 4,
                // -2, and the next frame kills the hook.
                length -= hookSpeed;
                subPosition = moveTest;
            }

            position = subPosition.ToPoint();
        }
		
		void Draw() {
            // Stretches the one-pixel sprite to length by 1 and rotates it by direction, drawing
            // the line out from the base.
            sprite.DrawRotatedScaled(position,new Vector2(length,1),(float)direction,1,layer,color);
		}
		
		/// <summary>
		/// Stops both hook sounds so neither outlives the object.
		/// </summary>
		void Destroy() {
            AGSound.StopAll("Extend");
            AGSound.StopAll("Retract");
		}
	}
}
