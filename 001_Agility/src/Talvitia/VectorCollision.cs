/*
 * Casts a ray from a point along a vector, testing one sample per whole unit of its length. The
 * ray can be tested against one collider (by pixel map or by offset hitbox), against a tile layer,
 * or against the room's instances of a type. The generic overloads walk Room.current.instances and
 * call the single-collider check for each one.
 */
using System;
using System.Collections.Generic;

using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;


namespace Talvitia
{
	public static class VectorCollision
	{
		/// <summary>
		/// Samples position + direction*i for i from 0 up to the truncated length, so a 5.9-long
		/// vector gives 5 samples. Colliders that are not tangible never report a hit.
		/// </summary>
		public static Boolean CollisionCheck(this Vector2 thisVector, Point position, ICollider instance)
		{
			if (instance.tangible)
			{
				if (instance.collisionMode == COLLISIONMODE.pixelPerfect && instance is IVisible && instance is GameObject)
				{
					var thatSprite = ((IVisible)instance).sprite;

					// The sprite's top-left corner in world space: the object position minus the
					// origin, flipped if needed.
					var toOffset = (((GameObject)instance).position - thatSprite.GetOrigin(((IVisible)instance).flipped));
					var cheapCheck = (toOffset - position).ToVector2().Length();

					var length = (int)thisVector.Length();
					thisVector.Normalize();

					// Quick rejection: for a 16x16 sprite and a ray of length 10, a start more
					// than about 32.6 units from the corner cannot hit.
					float maximum = (float)System.Math.Sqrt(System.Math.Pow(thatSprite.height, 2) + System.Math.Pow(thatSprite.width, 2)) + length;
					if (cheapCheck > maximum)
						return false;

					var thatRect = thatSprite.GetFrame(0, ((IVisible)instance).flipped);
					var thatBounds = new Rectangle(toOffset, thatRect.Size);

					// A new array starts all false, which the flipped branch of GetCollisionMap
					// relies on. Only frame 0 is tested.
					var thatCollisionMap = new bool[thatSprite.width * thatSprite.height];
					thatSprite.GetCollisionMap(0, ref thatCollisionMap, ((IVisible)instance).flipped);

					for (int i = 0; i < length; i++)
					{

						var checkPos = new Point(
							(int)(position.X + thisVector.X * i),
							(int)(position.Y + thisVector.Y * i)
						);

						if (thatBounds.Contains(checkPos))
						{
							var calibratedCheckPos = checkPos - toOffset;
							// The sample's offset inside the sprite, turned into a row-major index
							// of the frame map.
							var index = calibratedCheckPos.Y * thatSprite.width + calibratedCheckPos.X;
							if (thatCollisionMap[index])
								return true;
						}
					}
				}
				else
				{
					Rectangle hitbox = instance.hitbox;
					// For game objects the hitbox is taken relative to the object's position.
					if (instance is GameObject)
						hitbox.Location += ((GameObject)instance).position;

					var length = (int)thisVector.Length();
					thisVector.Normalize();

					for (int i = 0; i < length; i++)
						if (hitbox.Contains(
								new Point(
									(int)(position.X + thisVector.X * i),
									(int)(position.Y + thisVector.Y * i)
								)
							)
						)
							return true;
				}
				
			}

			return false;
		}

		/// <summary>
		/// Checks the ray against a tile layer, where any nonzero tile counts as a hit. A negative
		/// layer number means the room's default collision layer, and a layer that is not a tile
		/// layer never collides.
		/// </summary>
		public static Boolean CollisionCheck(this Vector2 thisVector, Point position, int collisionLayer = -1)
		{
			if (collisionLayer < 0)
				collisionLayer = Room.current.defaultCollisionLayer;

			if (Room.current.layers[collisionLayer] is LayerTile)
			{
				LayerTile layer = (LayerTile)Room.current.layers[collisionLayer];

				var length = (int)thisVector.Length();
				thisVector.Normalize();

				for (int i = 0; i < length; i++)
				{

					// With 16-pixel tiles, sample (40,20) gives column 2.5 and row 1.25, so it
					// tests tile (2,1).
					float columnPosition = (thisVector.X * i + position.X) / layer.tileWidth;
					float rowPosition = (thisVector.Y * i + position.Y) / layer.tileHeight;

					if (
						columnPosition >= 0 && rowPosition >= 0 &&
						columnPosition < layer.columns && rowPosition < layer.rows &&
						layer[(int)columnPosition, (int)rowPosition] != 0
					)
						return true;
				}
			}

			return false;
		}

		public static Boolean CollisionCheck<T>(this Vector2 thisVector, Point position) where T : GameObject
		{

			foreach (GameObject instance in Room.current.instances)
				if (instance is T && instance is ICollider && thisVector.CollisionCheck(position, (ICollider)instance))
					return true;

			return false;
		}

		public static Boolean CollisionCheck<T>(this Vector2 thisVector, Point position, int collisionLayer) where T : GameObject
        {
			// Tiles are checked first, then instances of T.
			if (thisVector.CollisionCheck(position, collisionLayer))
				return true;

			if (thisVector.CollisionCheck<T>(position))
				return true;

			return false;
		}

		/// <summary>
		/// Returns the first instance of T, in room order, that the ray hits, or null if none does.
		/// </summary>
		public static T CollisionGet<T>(this Vector2 thisVector, Point position) where T : GameObject
		{

			foreach (GameObject instance in Room.current.instances)
				if (instance is T && instance is ICollider && thisVector.CollisionCheck(position, (ICollider)instance))
					return (T)instance;

			return null;
		}

		public static List<T> CollisionGetList<T>(this Vector2 thisVector, Point position) where T : GameObject
		{
			var instances = Room.current.instances;

			List<T> toReturn = new List<T>();

			// Gathers every instance of T that is hit, in room order, and returns an empty list
			// when none are hit.
			foreach (GameObject instance in instances)
				if (instance is T && instance is ICollider && thisVector.CollisionCheck(position, (ICollider)instance))
					toReturn.Add((T)instance);

			return toReturn;
		}
	}
}
