/*
 * A bat enemy that wanders randomly and, when nothing solid lies between it and the player, dashes
 * at the player's position. Update2 runs after the base ObEnemy update, which handles hits,
 * hooking and death. While the bat is alive, Update2 moves a fractional subPosition and copies it
 * into position. A bat of type 1 does nothing in Update2 until ObTextTrigger.triggers[2] is set;
 * the early return also freezes its cooldown and flapping. Update2 advances the attack cooldown,
 * the flap counter and the facing, and Draw reads them.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;
using System;

namespace Hooker
{
    class ObBat : ObEnemy
    {
        private float movspid = 0.07f;
        private Random rand = new Random();
        private int dirChange = 5;

        private double direction;
        private Vector2 subPosition;
        private Point goalPoint = Point.Zero;
        private int attackCD;
        private double goalDir;
        private bool dash;

        private float flutter;
        private int frame;

        private float acc = 2.0f;

        int type = 0;
        public ObBat(int boi = 0)
        {
            DCreate = Create;
            // Uses += rather than = so the ObEnemy.Update assigned in the base constructor stays
            // in the delegate and runs first.
            DUpdate += Update2;
            DDraw = Draw;
            DDestroy = Destroy;
            type = boi;
        }

        private void Create()
        {
            block = 0.7f;
            // The starting direction is only in [0, 1); the random turning spreads it from there.
            direction = rand.NextDouble();
            subPosition = position.ToVector2();
            sprite = new Sprite("Sprites/bat2", new Point(7, 8), 2, 2, true);
        }
        private void Update2()
        {
            if(type == 1 && !ObTextTrigger.triggers[2])
            {
                return;
            }
            if(!dead && !hooked && !dash)
            {
                flutter += 1;
                // Random.Next excludes its upper bound, so with dirChange 5 each frame turns by -5
                // to 4. The wrap keeps negatives in range, for example -3 becomes (-3 % 360 + 360)
                // % 360 = 357.
                direction += rand.Next(-dirChange, dirChange);
                direction = (direction % 360 + 360) % 360;
                Vector2 subMove = subPosition + AGMath.DirectionVector(direction+rand.Next(-dirChange, dirChange)) * movspid;

                // The move is skipped when it would enter an ObSolid, so the bat stays put that
                // frame.
                if (!Hitbox.CollisionCheck<ObSolid>(hitbox, subMove.ToPoint(), Room.current.defaultCollisionLayer))
                {
                    subPosition = subMove;
                }
                // At zero cooldown the bat tests line of sight to the player. On success it locks
                // onto the player's current position and waits 300 frames before the next attack.
                // On failure it retries after 20 frames.
                if(attackCD == 0)
                {
                    ObPlayer p = Room.current.InstanceGetFirst<ObPlayer>();
                    if (p != null && !VectorCollision.CollisionCheck<ObSolid>(p.position.ToVector2() - subPosition, subPosition.ToPoint(), Room.current.defaultCollisionLayer))
                    {
                        attackCD = 300;
                        goalPoint = p.position;
                        goalDir = AGMath.PointDirection(subPosition.ToPoint(), goalPoint);
                        dash = true;
                        // acc restarts at 1 and grows by 0.2 each dash frame, so frame n of a dash
                        // moves 0.07 * (1 + 0.2n).
                        acc = 1.0f;
                    }
                    else
                    {
                        attackCD += 20; //failed
                    }
                }

                //the flipping segment
                if (direction > 270 || direction < 90)
                {
                    flipped = false;
                }
                else
                {
                    flipped = true;
                }
            }
            if(!dead && !hooked && dash)
            {
                Vector2 subMove = subPosition + AGMath.DirectionVector(goalDir) * (movspid * acc);
                if (!Hitbox.CollisionCheck<ObSolid>(hitbox, subMove.ToPoint(), Room.current.defaultCollisionLayer))
                {
                    subPosition = subMove;
                }
                else
                {
                    // No cooldown change here: the 300 set at dash start keeps counting down.
                    dash = false;
                    // Hitting a wall ends the dash and turns the wander direction to the negated
                    // dash angle, kept within 0..360.
                    direction = ((-goalDir) % 360 + 360) % 360;
                }

                acc += 0.2f;

                if (goalDir > 270 || goalDir < 90)
                {
                    flipped = false;
                }
                else
                {
                    flipped = true;
                }
                // Flapping speeds up with acc, so the wings beat faster as the dash accelerates.
                flutter += 0.25f * acc;
            }
            if (attackCD > 0)
            {
                attackCD--;
            }

            // flutter cycles through 0 to 10; the first half shows frame 0 and the second half
            // frame 1.
            if(flutter > 10)
            {
                flutter = 0;
            }
            if(flutter < 5)
            {
                frame = 0;
            }
            else
            {
                frame = 1;
            }

            // Once dead, position is moved by the base class's death path, so subPosition must
            // stop overwriting it.
            if (!dead)
            {
                position = subPosition.ToPoint();
            }
        }

        private void Draw()
        {
            sprite.Draw(position, frame, layer, new Color(255, 255, 255, alpha), flipped);
        }

        private void Destroy()
        {

        }
    }
}
