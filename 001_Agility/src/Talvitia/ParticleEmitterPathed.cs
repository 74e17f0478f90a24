/*
 * Spawns batches of particles that each follow their own scaled copy of a template path, with
 * speed, size, rotation, direction and flip drawn at random around configured base values.
 * Initialize stores the template and all settings, and Emit builds particles from them and starts
 * each copy. ParticleUpdate moves a particle by one unit of path progress per call and derives
 * fade, size and rotation from how far along its path it is. EmitterUpdate drops particles whose
 * path has ended. Initialize has to run before Emit, which reads the stored path and sprite.
 */
using LevelContentPipeline;
using Microsoft.Xna.Framework;

namespace Talvitia
{
    public class ParticleEmitterPathed : ParticleEmitter
    {
        protected Sprite sprite;
        protected Path path;
        protected bool doFade;
        /// <summary>
        /// Each range is the full width of a uniform spread centred on its base value: a base of 1
        /// with range 0.4 yields values from 0.8 up to just under 1.2.
        /// </summary>
        protected double scaleXRange;
        protected double scaleYRange;
        protected float speedRange;
        protected float accelerationRange;
        protected double direction;
        protected double directionRange;
        protected float imageScaleRange;
        protected float imageScaleGrowth;
        protected double imageRotation;
        protected double imageRotationRange;
        protected double imageRotationGrowth;

        public Color color = Color.White;
        public int imageIndex;

        //modifiables
        protected bool randomFlip = true;
        /// <summary>
        /// Picks the flip only when randomFlip is false, but in Emit it always decides the sign of
        /// the base direction.
        /// </summary>
        public bool doFlip = false;
        protected double scaleX = 1;
        protected double scaleY = 1;
        protected float speed = 1;
        protected float acceleration = 1;
        protected float imageScale = 1;

        protected override void Emit()
        {
            for (var i = 0; i < maxParticles; i++)
            {
                var p = new ParticlePathed(path,
                    AGTalvitia.masterRandom.NextDouble() * scaleXRange - (scaleXRange / 2) + scaleX,
                    AGTalvitia.masterRandom.NextDouble() * scaleYRange - (scaleYRange / 2) + scaleY,
                    (float)AGTalvitia.masterRandom.NextDouble() * speedRange - (speedRange / 2) + speed,
                    (float)AGTalvitia.masterRandom.NextDouble() * accelerationRange - (accelerationRange / 2) + acceleration)
                {
                    age = 0,
                    position = position,
                    subPosition = position.ToVector2(),
                    baseSize = (float)(AGTalvitia.masterRandom.NextDouble() * imageScaleRange - (imageScaleRange / 2) + imageScale),
                    baseRotation = (float)(AGTalvitia.masterRandom.NextDouble() * imageRotationRange - (imageRotationRange / 2) + imageRotation),
                    sprite = sprite,
                    maxAge = maxAge,
                    imageIndex = imageIndex,
                    color = color,
                    flipped = randomFlip ? AGTalvitia.masterRandom.NextDouble() > 0.5 : doFlip
                };

                // The copied path starts inactive, so without Start its Advance returns zero and
                // the particle never moves.
                p.path.Start();
                // With doFlip the base direction is negated so a mirrored emitter aims the other
                // way; C# % keeps the sign of the left operand, so the result lies between -360
                // and 360.
                p.direction = !doFlip ? (AGTalvitia.masterRandom.NextDouble() * directionRange - (directionRange / 2) + direction) % 360 : (AGTalvitia.masterRandom.NextDouble() * directionRange - (directionRange / 2) - direction) % 360;
                particles.Add(p);
            }
        }

        protected override void EmitterUpdate()
        {
            // Iterates backwards so RemoveAt does not shift entries not yet visited; particles of
            // other types are kept.
            for (var i = particles.Count - 1; i >= 0; i--) if (particles[i] is ParticlePathed && !((ParticlePathed)particles[i]).path.running) particles.RemoveAt(i);
        }

        protected override void ParticleUpdate(Particle particle)
        {
            var localParticle = particle as ParticlePathed;
            // One unit of path progress per update, with the particle's flip mirroring and its
            // direction rotating the returned step.
            localParticle.subPosition += localParticle.path.Advance(1f, false, particle.flipped, localParticle.direction);
            particle.position = localParticle.subPosition.ToPoint(); //the continuous sub-position drives movement, this sets the visual/integer-based position

            // Alpha falls linearly with progress from the emitter's colour: alpha 255 with half
            // the path covered gives 127.
            if (doFade) particle.color = new Color(color.R, color.G, color.B, (int)(color.A * (1 - localParticle.path.currentLength / localParticle.path.length)));

            // Size and rotation grow linearly from the per-particle base, reaching base plus
            // growth when the path ends.
            particle.sizes = new Vector2(localParticle.baseSize + imageScaleGrowth * (localParticle.path.currentLength / localParticle.path.length));
            particle.rotation = (float)(localParticle.baseRotation + imageRotationGrowth * (localParticle.path.currentLength / localParticle.path.length)) % 360;
        }

        public void Initialize(Sprite sprite, int frame, float imageScale, float imageScaleRange, float imageScaleGrowth, double imageRotation, double imageRotationRange, double imageRotationGrowth, Path path, bool doFlip, bool randomFlip, Color color, bool doFade, int maxParticles, int frequency, double scaleX, double scaleXRange, double scaleY, double scaleYRange, float speed, float speedRange, float acceleration, float accelerationRange, double direction, double directionRange)
        {
            this.imageRotation = imageRotation;
            this.imageRotationRange = imageRotationRange;
            this.imageRotationGrowth = imageRotationGrowth;
            this.imageScale = imageScale;
            this.imageScaleRange = imageScaleRange;
            this.imageScaleGrowth = imageScaleGrowth;
            this.doFade = doFade;
            imageIndex = frame;

            this.randomFlip = randomFlip;
            this.doFlip = doFlip;

            this.path = path;

            this.acceleration = acceleration;
            this.accelerationRange = accelerationRange;

            this.speed = speed;
            this.speedRange = speedRange;

            this.sprite = sprite;
            this.scaleX = scaleX;
            this.scaleXRange = scaleXRange;
            this.scaleY = scaleY;
            this.scaleYRange = scaleYRange;

            this.direction = direction;
            this.directionRange = directionRange;

            this.color = color;

            // A frequency of zero turns automatic emission off after the base setup.
            Initialize(maxParticles, frequency, 10000);
            if (frequency == 0) autoEmit = false;
        }
    }
}
