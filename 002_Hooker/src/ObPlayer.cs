/*
 * Runs the player character. Each Update turns input, jumping and gravity into velocity, tests the
 * move against ObSolid collisions on the float subPosition, and copies the whole-pixel result into
 * position. A left click starts a hook state that hands movement to an ObHook instance; ending it
 * launches the player along the hook direction. Touching an ObSpike raises damage. Die then resets
 * state, records the death spot for GamemanHooker, starts the respawnt countdown and reloads the
 * room. Draw picks an animation from the ground and action states, and plays the death sequence
 * while that countdown runs.
 */
using System;
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;
using System.Linq;

namespace Hooker
{
    class ObPlayer : GameObject, ICollider, IVisible
    {
        public bool tangible { get; set; }
        public Rectangle hitbox { get; set; }
        public bool visible { get; set; }
        public Sprite sprite { get; set; }
        /// <summary>
        /// Always reports box collision, and any assignment is ignored.
        /// </summary>
        public COLLISIONMODE collisionMode { get { return COLLISIONMODE.box; } set { } }

        /// <summary>
        /// freeRoam allows walking, jumping and starting a hook. In hook, the hook instance sets
        /// the position, and jumping and input acceleration are blocked.
        /// </summary>
        public enum ACTIONSTATE { freeRoam, hook }
        /// <summary>
        /// stand means resting on a solid; rise is a jump ascent limited by airtime; fall adds
        /// gravity every update.
        /// </summary>
        private enum GROUNDSTATE { stand, rise, fall }
        private GROUNDSTATE groundState;

        /// <summary>
        /// Pixels per update, added to subPosition after collision checks.
        /// </summary>
        public Vector2 velocity = Vector2.Zero;
        /// <summary>
        /// Float position used for all physics; position is copied from it at the end of Update.
        /// </summary>
        public Vector2 subPosition = Vector2.Zero;
        /// <summary>
        /// subPosition from the previous update, used to measure distance.
        /// </summary>
        private Vector2 oldSub = Vector2.Zero;

        public ShadowEmitter shadowEmitter;
        public ParticleEmitterPathed stepEmitter;

        private bool grounded { get { return groundState == GROUNDSTATE.stand; } }

        private const float jumpSpeed = 3.5f;
        private float airtime = 0;
        /// <summary>
        /// Airtime budget for one jump, spent faster when Jump is released.
        /// </summary>
        private const float maxair = 6;
        private const float movspid = 2;
        private const float weight = 1.3f;

        public bool flipped { get; set; }
        /// <summary>
        /// While true, gravity, input acceleration and free movement on both axes are skipped.
        /// InitiateHook sets it so that only the hook moves the player.
        /// </summary>
        public bool gravityBlock = false;
        public ACTIONSTATE actionState;
        /// <summary>
        /// -1 means no hook is active. InitiateHook sets it to 0, and EndHook uses it to scale the
        /// launch speed.
        /// </summary>
        public int hooklength = -1;

        /// <summary>
        /// Raised on spike contact; any positive value makes Die run in the same update.
        /// </summary>
        public int damage;
        /// <summary>
        /// Hook cooldown: InitiateHook sets it to maxCd and each update lowers it by one, so a new
        /// hook needs about 20 updates.
        /// </summary>
        private int cd = 0;
        private const int maxCd = 20;

        /// <summary>
        /// Minimum pixel gap CameraControl keeps between the player and the top or bottom of the
        /// view.
        /// </summary>
        private int windowBorder = 80;
        /// <summary>
        /// Updates left in the death sequence; while it is positive, Update only counts it down.
        /// </summary>
        public int respawnt = 0;
        /// <summary>
        /// Updates of dash animation left. It is cleared on the ground, lowered each update and
        /// filled by MaximizeCharge.
        /// </summary>
        public int charge = 0;
        private const int maxcharge = 30;

        /// <summary>
        /// Pixels moved since the last update; it lengthens the shadow trail.
        /// </summary>
        public float distance;

        private Sprite[] sprites = new Sprite[7];
        private AnimationManager animationManager;

        /// <summary>
        /// Animation speed factor passed to AnimationManager.Advance, recomputed every Draw.
        /// </summary>
        private float drawDelay = 1;

        public ObPlayer()
        {
            DCreate = Create;
            DUpdate = Update;
            DDraw = Draw;
            DDestroy = Destroy;

            persist = true;
        }

        /// <summary>
        /// If another ObPlayer is already in the room, this one kills itself and returns, so only
        /// one player remains. Otherwise it builds sprites, animations and both emitters, then sets
        /// the hitbox and the starting camera height.
        /// </summary>
        private void Create()
        {
            foreach (GameObject o in Room.current.instances)
            {
                if (o is ObPlayer && o != this)
                {
                    Kill();
                    return;
                }
            }

            #region Sprite

            sprites[0] = new Sprite("Sprites/PlayerIdle", new Point(8, 8), 4, 4); //Idle
            sprites[1] = new Sprite("Sprites/PlayerMove", new Point(8, 8), 4, 4); //Move
            sprites[2] = new Sprite("Sprites/PlayerAscend", new Point(8, 8)); //Ascend
            sprites[3] = new Sprite("Sprites/PlayerDescend", new Point(8, 8)); //Descend
            sprites[4] = new Sprite("Sprites/PlayerHook", new Point(6, 8)); //Hook
            sprites[5] = new Sprite("Sprites/PlayerDash", new Point(11, 8), 2, 2); //Dash
            sprites[6] = new Sprite("Sprites/PlayerDeath", new Point(15, 13), 5, 5); //Death

            // A sprite must be set here because the hitbox below reads its origin.
            sprite = sprites[0];

            animationManager = new AnimationManager();
            animationManager.AddAnimation("Idle", 0.05f, sprites[0], true);
            animationManager.AddAnimation("Move", 1, sprites[1], true);
            animationManager.AddAnimation("Ascend", 1, sprites[2], true);
            animationManager.AddAnimation("Descend", 1, sprites[3], true);
            animationManager.AddAnimation("Hook", 1, sprites[4], false);
            animationManager.AddAnimation("Dash", 1, sprites[5], true);
            animationManager.AddAnimation("Death", 1, sprites[3], false);

            shadowEmitter = Room.current.InstanceCreate<ShadowEmitter>(X, Y, GamemanHooker.defaultEffectLayer);
            shadowEmitter.persist = true;
            // Follows this object with up to 200 particles, frequency 1 and a particle age of 3,
            // in the order of ShadowEmitter.Initialize.
            shadowEmitter.Initialize(this, 200, 1, 3);
            shadowEmitter.Start();

            Path path = new Path(false);
            path.repeatable = false;
            path.AddPosition(5, 0, 1);

            stepEmitter = Room.current.InstanceCreate<ParticleEmitterPathed>(X, Y, GamemanHooker.defaultEffectLayer);
            stepEmitter.persist = true;
            stepEmitter.Initialize(new Sprite("Sprites/Cloud", new Point(3, 3), 1, 1, false), 0, 0.75f, 0.5f, 1, 0, 360, 0, path, flipped, false, Color.White, true, 3, 1, 2, 2, 1, 0.5, 0.35f, 0.25f, 0, 0, -23, 45);
            stepEmitter.Start();
            // With automatic emission off, step particles appear only through EmitOnce: on landing
            // in EndFall and on Move frames in Draw.
            stepEmitter.autoEmit = false;

            #endregion

            visible = true;
            tangible = true;
            // Seeds the float position from where the room placed the player.
            subPosition = position.ToVector2();
            // An 8x13 box placed relative to the sprite origin, so collision tests line up with
            // the drawn sprite.
            hitbox = new Rectangle(4 - sprite.GetOrigin(false).X, (3) - sprite.GetOrigin(false).Y, 8, 13);

            // Starts the camera top so the player is vertically centred.
            cameraLastY = position.Y - AGTalvitia.talvitia.gameCamera.Height / 2;
        }

        /// <summary>
        /// The order matters. Ground detection and gravity come first, then vertical collision,
        /// jump, horizontal input and collision, hook, contacts and damage. Position sync and the
        /// camera come last, so every test uses subPosition.
        /// </summary>
        private void Update()
        {
            // Inactive or frozen means nothing moves, and respawnt does not count down either.
            if (!active || GamemanHooker.freezeTime) return;
            // During the death countdown, physics, input and the camera are all skipped.
            if (respawnt > 0)
            {
                respawnt--;
                return;
            }
            shadowEmitter.layer = GamemanHooker.defaultEffectLayer;
            stepEmitter.layer = GamemanHooker.defaultEffectLayer;

            // Walking off a ledge: no solid one pixel below while standing switches to fall.
            if (CollideWithSolidAt(subPosition + new Vector2(0, 1)) == false && groundState == GROUNDSTATE.stand)
            {
                groundState = GROUNDSTATE.fall;
            }

            // Moving down with a solid one pixel below lands through EndFall, which zeroes
            // velocity.Y and sets stand.
            if (CollideWithSolidAt(subPosition + new Vector2(0, 1)) == true && velocity.Y > 0)
            {
                EndFall();
            }

            if (grounded) charge = 0;

            if (!gravityBlock)
            {
                if (groundState == GROUNDSTATE.rise)
                {
                    // Rising with Jump held spends 0.6 airtime and divides speed by 1.0375 each
                    // update. Released, it spends 1.5 and divides by 1.2. For example, a 3.5 jump
                    // held lasts about 10 updates and ends near 2.4; released, it lasts 4 updates
                    // and ends near 1.7, then switches to fall.
                    if (airtime > 0 && velocity.Y < 0)
                    {
                        if (AGInput.ButtonDown("Jump"))
                        {
                            airtime -= 0.6f;
                            velocity.Y /= 1.037500f;
                        }
                        else
                        {
                            airtime -= 1.5f;
                            velocity.Y /= 1.1999999f;
                        }
                    }
                    else
                    {
                        groundState = GROUNDSTATE.fall;
                    }
                }
                else if (groundState == GROUNDSTATE.fall && velocity.Y < 10)
                {
                    if (velocity.Y < 4)
                    {
                        velocity.Y += 0.21666665f;
                    }
                    else
                    {
                        velocity.Y += 0.4333333f;
                    }
                }
            }

            if (!grounded)
            {
                // If the vertical move would hit a solid, speed shrinks by 1 per test until the
                // spot is free. At a magnitude of 1 or less it becomes 0 instead. The player then
                // moves by what remains. Hitting a ceiling turns a rise into a fall; hitting the
                // floor sets stand.
                if (CollideWithSolidAt(subPosition + new Vector2(0, velocity.Y)))
                {
                    // The original speed is kept because the loop changes velocity.Y. Only
                    // downward hits play the landing effects.
                    float yvel = velocity.Y;
                    while (CollideWithSolidAt(subPosition + new Vector2(0, velocity.Y)))
                    {
                        if (velocity.Y < 0)
                        {
                            groundState = GROUNDSTATE.fall;
                            if (velocity.Y >= -1)
                            {
                                velocity.Y = 0;
                                break;
                            }
                            velocity.Y += 1;
                        }
                        else if (velocity.Y > 0)
                        {
                            groundState = GROUNDSTATE.stand;
                            if (velocity.Y <= 1)
                            {
                                velocity.Y = 0;
                                break;
                            }
                            velocity.Y -= 1;
                        }
                        else
                        {
                            if (CollideWithSolidAt(subPosition)) subPosition.Y -= Math.Sign(velocity.Y);
                        }
                    }
                    if (yvel > 0)
                        EndFall(false);
                    subPosition.Y += velocity.Y;
                    velocity.Y = 0;
                }
                else if (!gravityBlock)
                {
                    // Free vertical movement is skipped under gravityBlock, so the hook alone sets
                    // the height.
                    subPosition.Y += velocity.Y;
                }
            }

            // A jump starts only from stand and only in freeRoam.
            if (grounded && AGInput.ButtonPressed("Jump") && actionState == ACTIONSTATE.freeRoam)
            {
                InitiateJump();
            }

            if (!gravityBlock)
            {
                // Facing changes even during a hook. Acceleration applies only in freeRoam and
                // below 2 pixels per update: 0.267 on the ground, 0.2 in the air. From rest on the
                // ground, 8 updates give about 2.13, just over the limit.
                if (AGInput.ButtonDown("Left") && !AGInput.ButtonDown("Right"))
                {
                    if (velocity.X > -2 && actionState == ACTIONSTATE.freeRoam)
                    {
                        if (grounded)
                        {
                            velocity.X -= 0.26666668f;
                        }
                        else
                        {
                            velocity.X -= 0.2f;
                        }
                    }
                    flipped = true;
                }
                if (AGInput.ButtonDown("Right") && !AGInput.ButtonDown("Left"))
                {
                    if (velocity.X < 2 && actionState == ACTIONSTATE.freeRoam)
                    {
                        if (grounded)
                        {
                            velocity.X += 0.26666668f;
                        }
                        else
                        {
                            velocity.X += 0.2f;
                        }
                    }
                    flipped = false;
                }
                // Friction applies when neither or both directions are held, or outside freeRoam.
                // Speed snaps to 0 once it is within one step, so it never changes sign. In the
                // air, 2 pixels per update takes 30 updates to stop.
                if (!(AGInput.ButtonDown("Left") ^ AGInput.ButtonDown("Right")) || actionState != ACTIONSTATE.freeRoam)
                {
                    if (velocity.X != 0)
                    {
                        if (grounded)
                        {
                            if (Math.Abs(velocity.X) <= 0.26666668f)
                            {
                                velocity.X = 0;
                            }
                            else
                            {
                                velocity.X -= 0.26666668f * Math.Sign(velocity.X);
                            }
                        }
                        else
                        {
                            if (Math.Abs(velocity.X) <= 0.0666666666f)
                            {
                                velocity.X = 0;
                            }
                            else
                            {
                                velocity.X -= 0.0666666666f * Math.Sign(velocity.X);
                            }
                        }
                    }
                }
            }

            if (CollideWithSolidAt(subPosition + new Vector2(velocity.X, 0)))
            {
                // Highest step the player can climb this update: the speed rounded up, for example
                // 1.5 gives 2.
                float autorise = (float)Math.Ceiling(Math.Abs(velocity.X));
                if (Math.Abs(velocity.X) < 0)
                {
                    autorise = 1;
                }
                // If the spot autorise pixels up is free and the player is not falling, it climbs.
                // The loop finds the smallest lift that clears the wall, capped at autorise, then
                // moves up and across.
                if (!CollideWithSolidAt(subPosition + new Vector2(velocity.X, -autorise)) && groundState != GROUNDSTATE.fall)
                {
                    float upStepOffset = 1;

                    while (CollideWithSolidAt(subPosition + new Vector2(velocity.X, -upStepOffset)) && upStepOffset <= autorise)
                    {
                        upStepOffset += 1;
                    }
                    if (upStepOffset > autorise) upStepOffset = autorise;

                    subPosition.Y -= upStepOffset;
                    subPosition.X += velocity.X;
                }
                else
                {
                    // Otherwise horizontal speed shrinks by 0.267 per test until the spot is free,
                    // or becomes 0 once under one step.
                    while (CollideWithSolidAt(subPosition + new Vector2(velocity.X, 0)))
                    {
                        if (velocity.X < 0)
                        {
                            if (velocity.X > -0.26666668f)
                            {
                                velocity.X = 0;
                                break;
                            }
                            velocity.X += 0.26666668f;
                        }
                        else if (velocity.X > 0)
                        {
                            if (velocity.X < 0.26666668f)
                            {
                                velocity.X = 0;
                                break;
                            }
                            velocity.X -= 0.26666668f;
                        }
                        else
                        {
                            if (CollideWithSolidAt(subPosition)) subPosition.X -= Math.Sign(velocity.X);
                        }
                    }
                    // After the reduced move, velocity is cleared so the next update starts from
                    // rest against the wall.
                    subPosition.X += velocity.X;
                    velocity.X = 0;
                }
            }
            else
            {
                // No wall ahead: slope handling for walking downhill.
                float autorise = (float)Math.Ceiling(Math.Abs(velocity.X));
                if (Math.Abs(velocity.X) < 0)
                {
                    autorise = 1;
                }
                // Grounded with nothing directly below the next spot: the loop drops by the
                // largest free offset up to autorise, at least 1. For example, at 1.2 speed
                // autorise is 2; if 2 pixels down is solid, the player drops 1. Leaving the ground
                // is only noticed by the ledge check on the next update.
                if (!CollideWithSolidAt(subPosition + new Vector2(velocity.X, 1)) && grounded)
                {
                    float downStepOffset = autorise;

                    while (CollideWithSolidAt(subPosition + new Vector2(velocity.X, downStepOffset)) && downStepOffset >= 1)
                    {
                        downStepOffset -= 1;
                    }
                    if (downStepOffset < 1) downStepOffset = 1;

                    subPosition.Y += downStepOffset;
                    subPosition.X += velocity.X;
                }
                else if (!gravityBlock)
                {
                    // Under gravityBlock the hook owns position, so free horizontal movement is
                    // skipped.
                    subPosition.X += velocity.X;
                }
            }

            // A hook needs a click in freeRoam, the hook unlock flag in GamemanHooker.triggers and
            // an expired cooldown.
            if (AGInput.MouseButtonPressed(AGInput.MouseButton.Left) && actionState == ACTIONSTATE.freeRoam && GamemanHooker.triggers.hook && cd <= 0)
            {
                InitiateHook();
            }
            if (cd > 0)
            {
                cd--;
            }

            // While hooked, the player sits at the hook position minus the hand offset. If that
            // spot is inside a solid, or the hook is gone, EndHook launches the player.
            if (actionState == ACTIONSTATE.hook)
            {
                if (Room.current.InstanceExists(hook))
                {
                    if (!CollideWithSolidAt((hook.position - hookPos).ToVector2()))
                    {
                        subPosition = (hook.position - hookPos).ToVector2();
                    }
                    else
                    {
                        EndHook();
                    }
                }
                else
                {
                    EndHook();
                }
            }

            if (charge > 0) charge--;

            // touch interactables activate on overlap; pressUp ones need Up pressed in the same
            // update.
            foreach (GameObject o in Hitbox.CollisionGetList<GameObject>(hitbox, subPosition.ToPoint()))
            {
                if (o is IInteractable)
                {
                    IInteractable interactable = (IInteractable)o;
                    if (interactable.type == INTERACTTYPE.touch) interactable.activated = true;
                    if (interactable.type == INTERACTTYPE.pressUp && AGInput.ButtonPressed("Up")) interactable.activated = true;
                }
            }
            if (Hitbox.CollisionCheck<ObSpike>(hitbox, subPosition.ToPoint()))
            {
                damage++;
            }
            if (damage > 0)
            {
                Die();
            }

            // The trail grows with speed: maxAge is 3 times the distance clamped to 1–4. For
            // example, moving 2 pixels gives 6.
            distance = (subPosition - oldSub).Length();
            shadowEmitter.maxAge = (int)(3 * MathHelper.Clamp(Math.Abs(distance), 1, 4));
            shadowEmitter.imageIndex = animationManager.frame;
            oldSub = subPosition;
            // position is set only here, after all collision work on subPosition.
            position = subPosition.ToPoint();

            stepEmitter.doFlip = !flipped;
            // Step particles spawn 8 pixels below the player origin.
            stepEmitter.position = new Point(position.X, position.Y + 8);

            // On the update Die runs, respawnt is already set, so the camera does not jump to the
            // respawn point.
            if (respawnt <= 0)
            {
                CameraControl();
            }
        }

        /// <summary>
        /// Offset from the player to the hook's start point, chosen by facing in InitiateHook.
        /// </summary>
        private Point hookPos;
        private ObHook hook;
        /// <summary>
        /// Clears movement, hook state and hook sounds, then records the death position and camera
        /// position in GamemanHooker. It moves subPosition to the respawn point and sets respawnt
        /// to 67 for the death sequence in Draw, then reloads the current room.
        /// </summary>
        private void Die()
        {
            damage = 0;
            velocity = Vector2.Zero;
            hooklength = -1;
            actionState = ACTIONSTATE.freeRoam;
            gravityBlock = false;
            groundState = GROUNDSTATE.stand;
            if (Room.current.InstanceExists(hook))
            {
                hook.Kill();
                hook = null;
            }
            AGSound.StopAll("Extend");
            AGSound.StopAll("Retract");

            GamemanHooker.death[0] = 1;
            GamemanHooker.death[1] = 67;
            GamemanHooker.deathPositions[0] = position;
            GamemanHooker.deathPositions[1] = AGTalvitia.talvitia.gameCamera.position;
            subPosition = GamemanHooker.respawn;

            shadowEmitter.Clear();

            Message.Clear();
            Message.Add("I died...", 67);

            respawnt = 67;

            // Overwrites tempCoins with coins, so the HUD count in Draw goes back to the coins
            // values.
            for (int i = 0; i < GamemanHooker.coins.Length; i++)
            {
                GamemanHooker.tempCoins[i] = GamemanHooker.coins[i];
            }

            AGTalvitia.talvitia.gameCamera.cameraAfterEffects.Add(new AfterEffectInvert());

            Talvitia.Room.Goto(Room.GetCurrentIndex());
        }

        /// <summary>
        /// Camera top from the last update, kept so the view moves vertically only when the player
        /// nears an edge.
        /// </summary>
        private int cameraLastY;
        /// <summary>
        /// Horizontally the view centres on the player. Vertically it keeps the last top unless the
        /// player is within windowBorder of the top or bottom edge. For example, with a 180-pixel
        /// view, top 0 and the player at y 50, 50 ≤ 80, so the top becomes -30.
        /// </summary>
        private void CameraControl()
        {
            Camera c = AGTalvitia.talvitia.gameCamera;

            Point tpos = new Point(position.X - c.Width / 2, cameraLastY);

            if (position.Y - tpos.Y <= windowBorder)
            {
                tpos.Y = position.Y - windowBorder;
            }
            else if (tpos.Y + c.Height - position.Y <= windowBorder)
            {
                tpos.Y = position.Y - c.Height + windowBorder;
            }

            cameraLastY = tpos.Y;

            // The view then shifts toward the mouse by a quarter of the mouse's offset from its
            // centre. A mouse 40 pixels right of centre moves the camera 10 pixels right.
            int camspeed = 4;

            if (AGInput.mouseEmulation)
            {
                c.SetPosition(new Point(tpos.X + (AGInput.MouseGetRoomPosition().X - tpos.X - c.Width / 2) / camspeed, tpos.Y + (AGInput.MouseGetRoomPosition().Y - tpos.Y - c.Height / 2) / camspeed));
            }
            else
            {
                // Adds the camera position to MouseGetPosition to get room coordinates; the branch
                // above uses the room position directly.
                c.SetPosition(new Point(tpos.X + (AGInput.MouseGetPosition().X + c.position.X - tpos.X - c.Width / 2) / camspeed, tpos.Y + (AGInput.MouseGetPosition().Y + c.position.Y - tpos.Y - c.Height / 2) / camspeed));
            }
        }

        /// <summary>
        /// Truncates the float position toward zero, so -0.5 tests at 0. Any ObSolid counts,
        /// including ObUnhookable.
        /// </summary>
        private bool CollideWithSolidAt(Vector2 subpixelPosition)
        {
            return Hitbox.CollisionCheck<ObSolid>(hitbox, new Point((int)subpixelPosition.X, (int)subpixelPosition.Y));
        }

        /// <summary>
        /// Fills charge to 30, which Draw shows as the Dash animation while airborne.
        /// </summary>
        public void MaximizeCharge()
        {
            charge = maxcharge;
        }

        private void InitiateJump()
        {
            groundState = GROUNDSTATE.rise;
            velocity.Y = -jumpSpeed;
            airtime = maxair;

            AGSound.PlaySoundSimple("Jump", 1, 0);
        }

        /// <summary>
        /// Emits one step puff facing each way. When stopFall is true it also ends the fall; the
        /// footstep sound plays either way.
        /// </summary>
        private void EndFall(bool stopFall = true)
        {
            stepEmitter.doFlip = false;
            stepEmitter.EmitOnce(false);
            stepEmitter.doFlip = true;
            stepEmitter.EmitOnce(false);
            if (stopFall)
            {
                velocity.Y = 0;
                groundState = GROUNDSTATE.stand;
            }
            AGSound.PlaySoundSimple("Footstep", 0.8f, -0.5f);
        }

        /// <summary>
        /// Angle in degrees from AGMath.PointDirection; above 270 or below 90 counts as aiming
        /// right.
        /// </summary>
        private double hookDirection;
        private void InitiateHook()
        {
            cd = maxCd;
            actionState = ACTIONSTATE.hook;

            hookDirection = AGMath.PointDirection(subPosition.ToPoint(), AGInput.MouseGetRoomPosition());
            if (hookDirection > 270 || hookDirection < 90)
            {
                flipped = false;
                hookPos = new Point(6, -2);
            }
            else
            {
                flipped = true;
                hookPos = new Point(-7, -2);
            }
            // Recomputed from the hand offset so the hook aims from its start point at the mouse.
            hookDirection = AGMath.PointDirection(subPosition.ToPoint() + hookPos, AGInput.MouseGetRoomPosition());

            hook = Room.current.InstanceCreate<ObHook>((int)subPosition.X + hookPos.X, (int)subPosition.Y + hookPos.Y, GamemanHooker.defaultEffectLayer);
            hook.direction = hookDirection;
            hook.player = this;

            // gravityBlock freezes the player's own movement, and hooklength 0 marks a hook as
            // active.
            gravityBlock = true;
            hooklength = 0;
            charge = 0;
            shadowEmitter.Stop();
        }
        /// <summary>
        /// Launch velocity is the hook direction times 3 plus hooklength divided by the strength,
        /// using integer division. For example, hooklength 120 gives 6 if the hook still exists
        /// (divided by 40) and 5 if it is gone (divided by 45). The rise state falls on the next
        /// update unless airtime remains and the launch points up.
        /// </summary>
        private void EndHook()
        {
            actionState = ACTIONSTATE.freeRoam;
            gravityBlock = false;
            if (hooklength != -1)
            {
                groundState = GROUNDSTATE.rise;

                int hookSpeedStrength = 45;

                if (Room.current.InstanceExists(hook))
                {
                    hookSpeedStrength = 40;
                }

                velocity = AGMath.DirectionVector(hookDirection) * (3 + hooklength / hookSpeedStrength);
                hooklength = -1;
            }
            shadowEmitter.Start();
        }

        /// <summary>
        /// Animation priority: Idle or Move on the ground, Ascend or Descend in the air, Hook over
        /// those, and Dash over all while charge is positive and the player is airborne.
        /// </summary>
        private void Draw()
        {
            drawDelay = 1;
            string anim = "Idle";

            if (actionState == ACTIONSTATE.freeRoam)
            {
                if (grounded)
                {
                    if (velocity.X == 0)
                    {
                        anim = "Idle";
                    }
                    else
                    {
                        anim = "Move";
                        // Walk speed sets the animation rate: 2 pixels per update gives 0.1.
                        drawDelay = 1f / (20f / Math.Abs(velocity.X));
                    }
                }
                if (groundState == GROUNDSTATE.rise)
                {
                    anim = "Ascend";
                }
                if (groundState == GROUNDSTATE.fall)
                {
                    anim = "Descend";
                }
            }

            if (actionState == ACTIONSTATE.hook)
            {
                anim = "Hook";
            }

            if (charge > 0 && !grounded)
            {
                anim = "Dash";
                drawDelay = 0.2f;
            }

            if (animationManager.Advance(anim, drawDelay))
            {
                // When Advance returns true during Move, a step puff is emitted, with a footstep
                // sound on frames 0 and 2.
                if (anim == "Move")
                {
                    stepEmitter.EmitOnce(false);
                    if (animationManager.frame == 0 || animationManager.frame == 2)
                    {
                        AGSound.PlaySoundSimple("Footstep");
                    }
                }
            }
            sprite = animationManager.sprite;
            // During the death countdown the player sprite is not drawn. respawnt picks the death
            // frame and sounds: 66 plays once, then frames change below 37, 20, at 13 (with Pop)
            // and below 10. The sprite drifts up from the death spot by -33 + respawnt/2, from 0
            // at 66 to -28 at 10, and disappears below 6.
            if (respawnt > 0)
            {
                int frame = 0;

                if (respawnt == 66)
                {
                    AGSound.PlaySoundSimple("Ouch");
                    AGSound.PlaySound("Pfff");
                }
                if (respawnt < 37) frame = 1;
                if (respawnt < 20) frame = 2;
                if (respawnt == 13)
                {
                    frame = 3;
                    AGSound.StopAll("Pfff");
                    AGSound.PlaySoundSimple("Pop");
                }
                if (respawnt < 13) frame = 3;
                if (respawnt < 10) frame = 4;

                if (respawnt >= 6)
                {
                    sprites[6].Draw(GamemanHooker.deathPositions[0] + new Point(0, -33 + respawnt / 2), frame, Room.current.GetLayerIndexByName("TopObjectLayer"), Color.White, flipped);
                }
            }
            else
            {
                if (visible && active)
                {
                    sprite.Draw(position, animationManager.frame, layer, Color.White, flipped);
                }
            }

            // The coin HUD shows only when tempCoins sum above zero, in two digits: 7 becomes
            // "07".
            if (GamemanHooker.tempCoins.Sum() > 0)
            {
                GamemanHooker.coinAnimation.Advance("def");
                GamemanHooker.coinAnimation.sprite.DrawGui(Point.Zero, GamemanHooker.coinAnimation.frame);
                GamemanHooker.DrawTextGui(string.Format("{0:00}", GamemanHooker.tempCoins.Sum()), new Point(16, 4));
            }
        }

        /// <summary>
        /// Kills the hook and both emitters this player created.
        /// </summary>
        private void Destroy()
        {
            if (hook != null) hook.Kill();
            if (shadowEmitter != null) shadowEmitter.Kill();
            if (stepEmitter != null) stepEmitter.Kill();
        }
    }
}
