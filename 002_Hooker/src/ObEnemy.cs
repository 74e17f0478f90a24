/*
 * Base enemy that handles player contact, hooking and death. Each update rebuilds the hitbox from
 * the sprite and clears hooked when no ObHook exists. On player contact the enemy either takes a
 * hit, if the player's charge is positive, or sets the player's damage. After maxHit hits it
 * follows a fixed arc while fading, then spawns a cloud burst and kills itself. Subclasses add
 * their own update with += and must set sprite before the first update, since Update reads it
 * every frame.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;

namespace Hooker
{
    class ObEnemy : GameObject, IVisible, ICollider, IHookable
    {
        public Rectangle hitbox { get; set; }
        public COLLISIONMODE collisionMode { get; set; }
        public bool tangible { get; set; }
        public bool hooked { get; set; }
        public bool flipped { get; set; }
        public bool visible { get; set; }
        public Sprite sprite { get; set; }


        /// <summary>
        /// Ten fixed offsets for the death arc; the path is started again when death begins.
        /// </summary>
        protected Path deathPath = new Path(false);
        protected bool pathFlip;
        protected int alpha = 255;
        protected int deathSpeed = 5;
        protected bool dead = false;
        protected int hit = 0;
        protected int maxHit = 1;


        /// <summary>
        /// Invulnerability frames after a hit, during which contact neither hits the enemy nor
        /// damages the player.
        /// </summary>
        protected int inv = 0;
        protected int max_inv = 30;

        /// <summary>
        /// Multiplier applied to the player's velocity on each hit; ObBat sets 0.7.
        /// </summary>
        protected float block = 0.5f;
        
        public ObEnemy()
        {
            DUpdate = Update;
            tangible = true;
            collisionMode = COLLISIONMODE.box;
            visible = true;
            deathPath.AddPosition(11, -9, 1.0f);
            deathPath.AddPosition(25, -20, 1.0f);
            deathPath.AddPosition(31, -24, 1.0f);
            deathPath.AddPosition(35, -26, 1.0f);
            deathPath.AddPosition(44, -28, 1.0f);
            deathPath.AddPosition(50, -28, 1.0f);
            deathPath.AddPosition(54, -27, 1.0f);
            deathPath.AddPosition(57, -25, 1.0f);
            deathPath.AddPosition(60, -22, 1.0f);
            deathPath.AddPosition(64, -16, 1.0f);
            deathPath.Start();
        }
        protected void Update()
        {
            if (!active) { return; }
            // The hitbox is offset by the sprite origin for the current facing, so it follows
            // flipping.
            hitbox = new Rectangle(Point.Zero - sprite.GetOrigin(flipped), new Point(sprite.width, sprite.height));
            if (hooked)
            {
                // While hooked, invulnerability is cleared so the next charged contact lands at
                // once.
                inv = 0;
                if(!Room.current.InstanceExists<ObHook>())
                {
                    hooked = false;
                }
            }
            if(inv > 0)
            {
                inv--;
            }
            if (!dead)
            {
                ObPlayer p = Hitbox.CollisionGet<ObPlayer>(hitbox, position);
                if (p != null)
                {
                    if(inv <= 0)
                    {
                        if (p.charge > 0)
                        {
                            hit++;
                            p.velocity *= block;
                            hooked = false;
                            inv = max_inv;
                        }
                        else
                        {
                            p.damage = 1;
                        }
                    }
                    // This check sits inside the contact test, so death can only start on a frame
                    // with player contact. With maxHit 1, the first charged hit kills.
                    if (hit >= maxHit)
                    {
                        pathFlip = p.flipped;
                        dead = true;
                        deathPath.Start();
                        AGSound.PlaySoundSimple("Enemy Hit", 1.0f, 0, 0);
                    }
                }
            }
            if(dead)
            {
                // Speed eases from deathSpeed down to deathSpeed - (deathSpeed - deathSpeed / 5),
                // where deathSpeed / 5 is integer division. With deathSpeed 5 and a progress ratio
                // of 0.5, speed is 5 - 0.5 * 4 = 3 and alpha is 255 * (1 - 0.25), truncated to
                // 191.
                float advanceSpeed = deathSpeed - ((deathPath.currentLength/deathPath.length) * (deathSpeed - (deathSpeed / 5)));
                alpha = (int)(255 * (1 - (deathPath.currentLength / deathPath.length) / 2));
                position += deathPath.Advance(advanceSpeed, false, pathFlip).ToPoint();

                // When the arc is done, a single cloud burst is emitted at the enemy's position
                // before it removes itself.
                if (!deathPath.running)
                {
                    Path path = new Path(false);
                    path.repeatable = false;
                    path.AddPosition(5, 0, 1.0f);
                    ParticleEmitterPathed emi = Room.current.InstanceCreate<ParticleEmitterPathed>(X, Y, GamemanHooker.defaultEffectLayer, "");
                    emi.Initialize(new Sprite("Sprites/Cloud", new Point(3, 3), 1, 1, false), 0, 1, 2.0f, 0.5f, 0, 360, 0, path, false, false, Color.White, true, 10, 0, 3.0, 4.0, 1.0, 0, 0.5f, 0, -0.1f, 0, 0, 360);
                    emi.EmitOnce(true);
                    Kill();
                }
            }
        }
    }
}
