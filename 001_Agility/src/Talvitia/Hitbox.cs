/*
 * Extension methods that treat a Rectangle as a hitbox placed relative to a position, and test it
 * against colliders in the current room or against a tile layer. The single-instance check either
 * compares sprite pixels or intersects two boxes. The typed helpers loop over
 * Room.current.instances and call that check for every instance that is both the requested type
 * and an ICollider. Rectangle is a struct, so moving thisHitbox.Location only changes the method's
 * local copy.
 */
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Talvitia
{
    public static class Hitbox
    {
        /// <summary>
        /// Checks for collision with a certain object
        /// </summary>
        /// <param name="position">Position of the other object</param>
        /// <param name="instance">Instance to check collision with</param>
        /// <returns></returns>
        public static bool CollisionCheck(this Rectangle thisHitbox, Point position, ICollider instance)
        {
            // A collider that isn't tangible never collides, whatever its shape.
            if (instance.tangible)
            {
                // The pixel path needs both a sprite (IVisible) and a world position (GameObject);
                // any other collider falls back to box intersection.
                if (instance.collisionMode == GameObjectAttributes.COLLISIONMODE.pixelPerfect && instance is IVisible && instance is GameObject)
                {

                    Sprite sprite = ((IVisible)instance).sprite;

                    // Top-left corner of the sprite frame in world space: the object's position
                    // minus the sprite's origin, taking flipping into account.
                    Point origin = ((GameObject)instance).position - sprite.GetOrigin(((IVisible)instance).flipped);

                    thisHitbox.Location = thisHitbox.Location + position;

                    Rectangle frame = sprite.GetFrame(0, ((IVisible)instance).flipped);

                    // A cheap bounding-box test rejects most pairs before the collision map is
                    // built.
                    if (!(thisHitbox.Intersects(new Rectangle(origin, frame.Size))))
                    {
                        return false;
                    }

                    // The map is always filled from frame 0, whatever frame the sprite is showing.
                    bool[] colmap = new bool[sprite.width * sprite.height];
                    sprite.GetCollisionMap(0, ref colmap, ((IVisible)instance).flipped);


                    for (int x = 0; x < frame.Width; x++)
                    {
                        for (int y = 0; y < frame.Height; y++)
                        {
                            // Row-major indexing: with a frame 16 wide, pixel (3,2) is index 35.
                            int colmapIndex = y * frame.Width + x;

                            bool collided = colmap[colmapIndex] && thisHitbox.Contains(new Point(x, y) + origin);

                            if (collided)
                            {
                                return true;
                            }
                        }
                    }

                    return false;
                }
                else
                {
                    Rectangle instancehitbox = instance.hitbox;

                    // Only a GameObject's hitbox is offset by its position; any other collider's
                    // hitbox is taken as already in world coordinates.
                    if (instance is GameObject)
                    {
                        instancehitbox.Location = instancehitbox.Location + ((GameObject)instance).position;
                    }

                    thisHitbox.Location = thisHitbox.Location + position;

                    return thisHitbox.Intersects(instancehitbox);
                }
            }

            return false;
        }

        /// <summary>
        /// Checks for collision with the collision layer
        /// </summary>
        /// <param name="position">Position of the object</param>
        /// <returns></returns>
        public static bool CollisionCheck(this Rectangle thisHitbox, Point position, int collisionLayer = -1)
        {
            // Any negative value selects the room's default collision layer.
            if (collisionLayer < 0)
            {
                collisionLayer = Room.current.defaultCollisionLayer;
            }

            // A layer that isn't a tile layer never reports a collision.
            if (Room.current.layers[collisionLayer] is LayerTile)
            {
                LayerTile layer = (LayerTile)Room.current.layers[collisionLayer];

                thisHitbox.Location = thisHitbox.Location + position;

                // Converts the hitbox to a span of tiles. x2 is a float, so the last partly
                // covered column still passes x <= x2. With 16-pixel tiles, X=20 and Width=16 give
                // x1 = 1 and x2 = 35/16 = 2.19, so columns 1 and 2 are checked.
                int x1 = thisHitbox.X / layer.tileWidth;
                float x2 = (float)(thisHitbox.X + thisHitbox.Width - 1) / layer.tileWidth;
                int y1 = thisHitbox.Y / layer.tileHeight;
                float y2 = (float)(thisHitbox.Y + thisHitbox.Height - 1) / layer.tileHeight;
                // A hitbox lying entirely left of or above the map is rejected here. With X=-20
                // and Width=16, x2 = -5/16 < 0.
                if (x2 < 0)
                {
                    return false;
                }

                if (y2 < 0)
                {
                    return false;
                }

                //when things get offscreen, they won't check for collision due to array bounds
                for (int x = x1; x <= x2 && x < layer.columns; x++)
                {
                    for (int y = y1; y <= y2 && y < layer.rows; y++)
                    {
                        // Any nonzero tile counts as solid; negative indices are skipped, and the
                        // loop bounds stop at the map's edge.
                        if (x >= 0 && y >= 0 && layer[x, y] != 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks for collision with a specific object
        /// </summary>
        /// <typeparam name="T">Object type to check collision for</typeparam>
        /// <param name="position">Position of the object</param>
        /// <returns></returns>
        public static bool CollisionCheck<T>(this Rectangle thisHitbox, Point position)
            where T : GameObject
        {
            // Returns on the first hit, in the room's instance order.
            foreach (var item in Room.current.instances)
            {
                if (item is T && item is ICollider)
                {
                    if (CollisionCheck(thisHitbox, position, (ICollider)item))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool CollisionCheck<T>(this Rectangle thisHitbox, Point position, int collisionLayer)
        where T : GameObject
        {
            // The tile layer is tested first, and instances are only scanned when no tile
            // collides.
            return thisHitbox.CollisionCheck(position, collisionLayer) || thisHitbox.CollisionCheck<T>(position);
        }

        /// <summary>
        /// Get the first colliding instance of a certain type
        /// </summary>
        /// <typeparam name="T">Type to find</typeparam>
        /// <param name="position">Position of the other object</param>
        /// <returns></returns>
        public static T CollisionGet<T>(this Rectangle thisHitbox, Point position)
            where T : GameObject
        {
            // Returns the first colliding instance in list order, or null when none collides.
            foreach (var item in Room.current.instances)
            {
                if (item is T && item is ICollider)
                {
                    if (CollisionCheck(thisHitbox, position, (ICollider)item))
                    {
                        return (T)item;
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Same test as CollisionGet, but it collects every colliding instance; the list is empty
        /// when none collide.
        /// </summary>
        public static List<T> CollisionGetList<T>(this Rectangle thisHitbox, Point position)
    where T : GameObject
        {
            List<GameObject> instances = Room.current.instances;

            List<T> ret = new List<T>();

            foreach (var item in instances)
            {
                if (item is T && item is ICollider)
                {
                    if (CollisionCheck(thisHitbox, position, (ICollider)item))
                    {
                        ret.Add((T)item);
                    }
                }
            }

            return ret;
        }

        public static void Draw(this Rectangle thisHitbox, Point position, Sprite sprite, Color color)
        {
            // Subtracts the camera position to turn world coordinates into screen ones, then draws
            // on the GUI from the hitbox's top-left corner to its bottom-right corner.
            sprite.DrawRectangleGui(position + thisHitbox.Location - AGTalvitia.talvitia.gameCamera.position, position + thisHitbox.Location + thisHitbox.Size - AGTalvitia.talvitia.gameCamera.position, 0, -1, color);
        }

        
    }
}
