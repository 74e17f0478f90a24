using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Talvitia
{
	/// <summary>
	/// Class used as a helper to manage animations
	/// </summary>
	public class AnimationManager
	{
		/// <summary>
		/// Fractional frame position. It advances by animation speed times the speed argument each
		/// call.
		/// </summary>
		private float counter;
		private Dictionary<string,Animation> animations = new Dictionary<string,Animation>();
		private Animation currentAnimation;
		/// <summary>
		/// The name of the current animation. Is also a read-only property.
		/// </summary>
		public string currentAnimationName { get; private set;}
		/// <summary>
		/// True if the animation has ended
		/// </summary>
		public bool ended;

		/// <summary>
		/// The actual frame in the sprite (rounded counter)
		/// </summary>
		public int frame
		{
			get
			{
				return (int)counter;
			}
		}
		/// <summary>
		/// The current sprite
		/// </summary>
		/// <value>The actual sprite object used in an animation.</value>
		public Sprite sprite
		{
			get
			{
				Sprite returnSprite = null;
				if(currentAnimation!=null)
					returnSprite = currentAnimation.sprite;
				return returnSprite;
			}
		}
		/// <summary>
		/// Constructor for the animation manager
		/// </summary>
		public AnimationManager()
		{
			currentAnimationName = "";
		}
		/// <summary>
		/// Gets the progress percentage of the current animation
		/// </summary>
		/// <value>The progress.</value>
		public float progress
		{
			get
			{
				float returnValue = 0;
				if(currentAnimation!=null)
					returnValue = counter/sprite.frames;
				return returnValue;
			}
		}
		/// <summary>
		/// Advances the given animation state, where the speed is relative to the game speed. 
		/// You should call this method in the update function of the object, and must be done that way to process animations
		/// </summary>
		/// <returns><c>true</c>, if animation changed or did the last animation Advancement, <c>false</c> otherwise.</returns>
		/// <param name="animationName">animation name</param>
		/// <param name="speed">speed of the animation</param> 1 is normal speed
		public bool Advance(string animationName, float speed=1)
		{
			bool changed = false;
			// A finished transition re-enters this branch with the same name, so the real
			// animation replaces the transition.
			if(animationName!=currentAnimationName || (ended && currentAnimation!=null && currentAnimation.transition))
            {
				if(animations.ContainsKey(animationName))
                {
					currentAnimationName = animationName;
					ended = false;
					counter = 0;
					changed = true;
					// A transition is looked up on the animation being left, under the target's
					// name, and only when some animation was already active.
					if(currentAnimation!=null)
						currentAnimation = currentAnimation.GetTransition(animationName);
					if(currentAnimation==null)
						currentAnimation = animations[animationName];
					// A change consumes the call; the counter starts advancing on the next call.
					return changed;
                }
			}
			if(!ended && currentAnimation!=null)
            {
				int frameCheck = frame;
				counter+= currentAnimation.speed * speed;
				changed = frameCheck!=frame;
				if(frame>=currentAnimation.sprite.frames)
				{
					if(currentAnimation.repeat)
                    {
						// Looping keeps the overshoot. For example, with 4 frames, a counter of
						// 4.5 becomes 0.5.
						while(frame>=currentAnimation.sprite.frames)
							counter-= currentAnimation.sprite.frames;
                    }else
                    {
						ended = true;
						// A non-looping animation holds at the last frame. For example, with 4
						// frames, a counter of 4.2 becomes 3.2.
						counter--;    
                    }
				}
            }
			return changed;
		}
		
		/// <summary>
		/// Add a new animation to the dictionary
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="speed">Speed.</param>
		/// <param name="sprite">Sprite.</param>
		/// <param name="repeat">If set to <c>true</c> repeat.</param>
		public void AddAnimation(string name, float speed, Sprite sprite, bool repeat)
		{
			// Adding a duplicate name throws.
			animations.Add(name,new Animation(speed,sprite,repeat));
		}
		
		/// <summary>
		/// Adds a transition between animations. A transition is any animation that plays after the given source animation, and it's used to concatenate animations that
		/// cannot loop seamlessly.
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="goal">Goal.</param>
		/// <param name="speed">Speed.</param>
		/// <param name="sprite">Sprite.</param>
		public void AddTransition(string source, string goal, float speed, Sprite sprite)
		{
			if (animations.ContainsKey(source))
				animations[source].AddTransition(goal, speed, sprite);
		}
	}
}
