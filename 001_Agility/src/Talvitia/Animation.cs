using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Talvitia
{
	/// <summary>
	/// Class used as backend for Animation Managers. Stores speed, sprite, whether the animation is supposed to repeat, in addition to a list of transitions.
	/// </summary>
	public class Animation
	{
		public float speed;
		public Sprite sprite;
		public bool repeat;
		/// <summary>
		/// True only for animations built by the private constructor through AddTransition.
		/// AnimationManager then swaps them for their goal once they end.
		/// </summary>
		public bool transition;
		private Dictionary<string,Animation> transitions = new Dictionary<string,Animation>();
		
		internal Animation(float speed,Sprite sprite,bool repeat)
		{
			this.speed = speed;
			this.sprite = sprite;
			this.repeat = repeat;
			this.transition = false;
		}
		
		/// <summary>
		/// Transitions never repeat, so they always end and hand over to their goal animation.
		/// </summary>
		private Animation(float speed, Sprite sprite)
		{
			this.speed = speed;
			this.sprite = sprite;
			this.repeat = false;
			this.transition = true;
		}
		
		internal void AddTransition(string goal, float speed, Sprite sprite)
		{
			// Only one transition is allowed per goal; adding a duplicate throws.
			transitions.Add(goal,new Animation(speed,sprite));
		}
		
		internal Animation GetTransition(string goal)
		{
			if (transitions.ContainsKey(goal))
				return transitions[goal];
			return null;
		}
	}
}
