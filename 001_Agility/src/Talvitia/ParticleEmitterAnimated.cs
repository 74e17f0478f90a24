/*
 * Emits particles that each play their own copy of a randomly chosen animation, placed at random
 * inside a width-by-height box centred on the emitter. Initialize must run first, since Emit reads
 * the sprite list and settings it stores. Each frame the base Update calls EmitterUpdate, which
 * drops particles whose animation has ended, then ParticleUpdate advances each survivor one step
 * and copies its frame and sprite into the base fields that Draw uses.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Talvitia
{
    public class ParticleEmitterAnimated : ParticleEmitter
    {
        public List<Sprite> sprites;
        public float speed;
        public bool repeat;
        public int width, height;
        Color color;
        bool doFade;

        protected override void Emit()
        {
            ParticleAnimated p = new ParticleAnimated();
            p.animationManager = new AnimationManager();
            // The list needs at least one sprite; with none, the modulo throws.
            int rand = AGTalvitia.masterRandom.Next() % sprites.Count;
            p.animationManager.AddAnimation("main", speed, sprites[rand], repeat);
            p.age = 0;
            p.maxAge = maxAge;
            p.sprite = p.animationManager.sprite;
            // The upper bound of Next is exclusive, so a width of 10 gives offsets from -5 to 4.
            p.X = this.X + AGTalvitia.masterRandom.Next(-width / 2, width / 2);
            p.Y = this.Y + AGTalvitia.masterRandom.Next(-height / 2, height / 2);
            p.color = color;
            particles.Add(p);
        }

        protected override void EmitterUpdate()
        {
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                if ((particles[i] as ParticleAnimated).animationManager.ended)
                {
                    particles.RemoveAt(i);
                }
            }
        }

        protected override void ParticleUpdate(Particle particle)
        {
            ParticleAnimated p = particle as ParticleAnimated;
            p.animationManager.Advance("main", 1);
            particle.imageIndex = p.animationManager.frame;
            particle.sprite = p.animationManager.sprite;
            if (doFade)
            {
                // The fade starts from the emitter's color, not the particle's current one, so it
                // does not compound: alpha 200 at progress 0.25 gives 150.
                particle.color.A = (byte)(color.A - color.A * p.animationManager.progress);
            }
        }

        public void Initialize(int maxParticles, int frequency, int maxAge, List<Sprite> sprites, int width, int height,
            float speed, bool repeat, Color color, bool doFade)
        {
            base.Initialize(maxParticles, frequency, maxAge);
            this.sprites = sprites;
            this.speed = speed;
            this.repeat = repeat;
            this.width = width;
            this.height = height;
            this.doFade = doFade;
            this.color = color;
        }
    }
}
