/*
 * Declares two property contracts: one carries a sprite, frame index and flip flag, the other a
 * text string and its font.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Talvitia
{
	interface IDrawRequestSprite
    {
		Sprite sprite { get; set; }
		int frame { get; set; }
		bool flipped { get; set; }
	}

	interface IDrawRequestString
    {
		String text { get; set; }
		SpriteFont font { get; set; }
	}
}
