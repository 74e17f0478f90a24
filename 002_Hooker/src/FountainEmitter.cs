/*
 * Emits bursts of particles, each of which follows a short four-point arc built from random
 * values. Initialize stores the sprite, scale and speed range, then calls the base Initialize.
 * Each Emit call creates maxParticles FountainParticles at the emitter's position, each with its
 * own randomly scaled path and a random mirror flag. Every particle update adds the path's step to
 * a fractional position and snaps it to whole pixels. EmitterUpdate drops particles whose path has
 * stopped running.
 */
using Talvitia;
using Microsoft.Xna.Framework;
using System;

namespace Hooker
{
    class FountainEmitter : ParticleEmitter
    {
        private Random rand = new Random();
        private Sprite sprite;
        private double scale = 1.0;

        private float minSpeed = 1.0f;
        private float maxSpeed = 1.0f;
        private float acceleration = 1.0f;

        protected override void Emit()
        {
            for (int t = 0; t < maxParticles; t++)
            {
                // Horizontal and vertical scale factors are drawn independently in [0, scale), and
                // the speed in [minSpeed, maxSpeed).
                FountainParticle p = new FountainParticle(rand.NextDouble() * scale, rand.NextDouble() * scale, (float)rand.NextDouble() * (maxSpeed - minSpeed) + minSpeed, acceleration);
                p.age = 0;
                p.position = position;
                // subPosition keeps the fractional position, so small path steps add up instead of
                // being lost when rounded into position.
                p.subPosition = position.ToVector2();
                p.sprite = sprite;
                p.maxAge = maxAge;
                p.flipped = rand.NextDouble() > 0.5;
                p.path.Start();
                particles.Add(p);
            }
        }
        protected override void EmitterUpdate()
        {
            // Iterates backwards so that RemoveAt does not shift entries not yet visited.
            for (int t = particles.Count - 1; t >= 0; t--)
            {
                if (!((FountainParticle)particles[t]).path.running)
                {
                    particles.RemoveAt(t);
                }
            }
        }

        protected override void ParticleUpdate(Particle particle)
        {
            ((FountainParticle)particle).subPosition = ((FountainParticle)particle).subPosition + ((FountainParticle)particle).path.Advance(1, false, particle.flipped, 0);
            particle.position = ((FountainParticle)particle).subPosition.ToPoint();
        }

        public void Initialize(Sprite sprite, int maxParticles, int frequency, double scale, float minSpeed, float maxSpeed, float acceleration)
        {
            this.acceleration = acceleration;
            this.minSpeed = minSpeed;
            this.maxSpeed = maxSpeed;
            this.sprite = sprite;
            this.scale = scale;
            Initialize(maxParticles, frequency, 10000);
        }
    }

    class FountainParticle : Particle
    {
        public Microsoft.Xna.Framework.Vector2 subPosition;
        public Path path = new Path(true);
        /// <summary>
        /// Offsets are scaled and truncated to ints, and the value given with each point rises from
        /// speed by one more acceleration per point. With scalerX 0.5, scalerY 1, speed 2 and
        /// acceleration 1, the points are (2,-2) at 2, (4,-5) at 3, (5,-10) at 4 and (5,-15) at 5.
        /// </summary>
        public FountainParticle(double scalerX, double scalerY, float speed, float acceleration)
        {
            path.AddPosition((int)(5 * scalerX), (int)(-2 * scalerY), 1.0f * speed);
            path.AddPosition((int)(8 * scalerX), (int)(-5 * scalerY), 1.0f * speed + acceleration);
            path.AddPosition((int)(10 * scalerX), (int)(-10 * scalerY), 1.0f * speed + acceleration * 2);
            path.AddPosition((int)(10 * scalerX), (int)(-15 * scalerY), 1.0f * speed + acceleration * 3);
        }
    }
}
