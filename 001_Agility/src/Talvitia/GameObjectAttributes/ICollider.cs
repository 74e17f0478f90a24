/*
 * Defines how a game object collides: a mode of box, pixel-perfect or radius, a tangible flag and
 * a hitbox, plus visibility, flip and sprite properties that pixel checks read.
 */
using System;
using Microsoft.Xna.Framework;


namespace Talvitia.GameObjectAttributes
{
	public enum COLLISIONMODE
    {
		box, pixelPerfect, radius
    }

	public interface ICollider
	{
		Boolean tangible { get; set; }
		COLLISIONMODE collisionMode { get; set; }
		Rectangle hitbox { get; set; }
	}

	public interface IVisible
    {
		Boolean visible { get; set; }
		Boolean flipped { get; set; }
		Sprite sprite { get; set; }
	}
}
