/*
 * Holds the state of one particle that an emitter updates and queues for drawing; age counts
 * frames, and the emitter removes the particle once age passes maxAge.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Talvitia
{
    /// <summary>
    /// Particle class.
    /// </summary>
    public class Particle
    {
        public int age = 0, maxAge;

        /// <summary>
        /// position has no storage of its own; it reads and writes X and Y.
        /// </summary>
        public Point position
        {
            get
            {
                return new Point(X, Y);
            }
            set
            {
                X = value.X;
                Y = value.Y;
            }
        }

        public int X, Y;
        public Sprite sprite;
        public int imageIndex;
        public float rotation;
        public Vector2 sizes = Vector2.One;
        public Color color = Color.White;
        public bool flipped;
    }

    /// <summary>
    /// A Particle based on an Animation.
    /// </summary>
    public class ParticleAnimated : Particle
    {
        public AnimationManager animationManager;
    }
}
