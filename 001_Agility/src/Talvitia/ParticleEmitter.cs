using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Talvitia
{
    public abstract class ParticleEmitter : GameObject
    {
        private bool deathFlag = false;
        protected bool initialized = false;
        /// <summary>
        /// frequency is the number of updates between automatic emits. maxParticles limits
        /// automatic emission only.
        /// </summary>
        public int maxParticles, frequency, maxAge;
        protected int counter = 0;
        protected List<Particle> particles = new List<Particle>();
        public bool useParticleLayer = false, autoEmit = true;

        protected abstract void ParticleUpdate(Particle particle);
        protected abstract void EmitterUpdate();
        protected abstract void Emit();

        /// <summary>
        /// A particle emitter.
        /// </summary>
        public ParticleEmitter()
        {
            // Hooks the private handlers into the GameObject update, draw and destroy delegates.
            DUpdate = Update;
            DDraw = Draw;
            DDestroy = Destroy;
        }

        /// <summary>
        /// Initializes the particle emitter.
        /// </summary>
        /// <param name="maxParticles">The max number of particles allowed.</param>
        /// <param name="frequency">Frequency of how many frames have to pass before emitting a new particle.</param>
        /// <param name="maxAge">The max age allowed for the particles.</param>
        public virtual void Initialize(int maxParticles, int frequency, int maxAge)
        {
            // Reinitializing drops all existing particles.
            Clear();
            this.maxParticles = maxParticles;
            this.frequency = frequency;
            this.maxAge = maxAge;
            initialized = true;
        }

        /// <summary>
        /// Starts the emitter (if it has been initialized).
        /// </summary>
        public void Start()
        {
            if (initialized)
            {
                active = true;
            }
        }

        /// <summary>
        /// Stops the emitter.
        /// </summary>
        public void Stop()
        {
            active = false;
        }

        /// <summary>
        /// Emits particles using the current emit rules and deletes the emitter afterwards.
        /// </summary>
        /// <param name="killAfterwards">Deletes the emitter afterwards.</param>
        public void EmitOnce(bool killAfterwards)
        {
            if (initialized)
            {
                Emit();
            }
            // This is set even when Emit was skipped. With killAfterwards set, Update runs even
            // while inactive and removes the emitter once all particles are gone.
            deathFlag = killAfterwards;
        }

        /// <summary>
        /// Removes all the particles.
        /// </summary>
        public void Clear()
        {
            particles.Clear();
        }

        private void Update()
        {
            // Keeps updating after a kill request so the remaining particles can finish.
            if (!active && !deathFlag)
            {
                return;
            }

            EmitterUpdate();

            for (int i = particles.Count - 1; i >= 0; i--)
            {
                if (particles[i].age > particles[i].maxAge)
                {
                    particles.RemoveAt(i);
                }
            }

            // Emitting before the update loop means a new particle is updated once in the same
            // frame.
            if (counter >= frequency && particles.Count < maxParticles && !deathFlag && autoEmit)
            {
                Emit();
                counter = 0;
            }

            // Only the particles present at this point are advanced, which keeps the loop bound
            // fixed.
            int c = particles.Count;
            for (int i = 0; i < c; i++)
            {
                Particle p = particles[i];
                ParticleUpdate(p);
                p.age++;
            }

            if (!deathFlag)
            {
                counter++;
            }
            else
            {
                if (particles.Count == 0)
                {
                    Kill();
                }
            }
        }

        private void Draw()
        {
            foreach (Particle p in particles)
            {
                // Wraps the image index into the sprite's frame count.
                int frame = p.imageIndex % p.sprite.frames;
                Color newColor = p.color;

                LayerSprite l = null;
                // An out-of-range layer index falls back to the room's default sprite layer.
                // Either layer must be a LayerSprite.
                if (layer < 0 || layer >= Room.current.layers.Length)
                {
                    l = (LayerSprite)(Room.current.layers[Room.current.defaultSpriteLayer]);
                }
                else
                {
                    l = (LayerSprite)(Room.current.layers[layer]);
                }
                if (useParticleLayer)
                {
                    l = AGTalvitia.talvitia.particleLayer;
                }
                // Age is passed as the depth, so older particles have higher depth, are drawn
                // first, and so appear behind newer ones.
                l.AddSprite(p.sprite, frame, p.position, newColor, p.flipped, p.age, p.rotation, p.sizes);
            }
        }

        private void Destroy()
        {
            particles.Clear();
        }
    }
}
