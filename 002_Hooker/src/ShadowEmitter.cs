/*
 * Leaves a fading afterimage trail behind a visible object. The emitter follows the object's
 * position, and each particle copies its current sprite, frame and facing. Particles tint toward
 * the background and fade out over their lifetime.
 */
using Talvitia;
using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;

namespace Hooker
{
    class ShadowEmitter : ParticleEmitter
    {
        public int imageIndex = 0;
        IVisible visibleGameObject;

        int startAlpha = 150;

        /// <summary>
        /// Stores the followed object before base setup, since Emit reads it.
        /// </summary>
        public void Initialize(IVisible visibleGameObject, int maxParticles, int frequency, int maxAge)
        {
            this.visibleGameObject = visibleGameObject;
            this.Initialize(maxParticles, frequency, maxAge);
        }

        protected override void Emit()
        {
            Particle p = new Particle();

            p.age = 0;
            p.position = this.position;
            p.sprite = visibleGameObject.sprite;
            p.maxAge = maxAge;
            // imageIndex is set from outside; ObPlayer writes its animation frame each update.
            p.imageIndex = imageIndex;
            p.flipped = visibleGameObject.flipped;

            particles.Add(p);
        }

        protected override void EmitterUpdate()
        {
            // With no object to follow, the emitter removes itself.
            if (visibleGameObject == null)
            {
                Kill();
                return;
            }
            if (visibleGameObject is GameObject)
                this.position = ((GameObject)visibleGameObject).position;
        }

        protected override void ParticleUpdate(Particle particle)
        {
            // Each channel is half the background plus 127, so 0 gives 127 and 255 gives 254.
            // Alpha falls linearly from 150: at half age it is 75.
            particle.color = new Color(GamemanHooker.blendBackground.R / 2 + 127, GamemanHooker.blendBackground.G / 2 + 127, GamemanHooker.blendBackground.B / 2 + 127, startAlpha - (int)(startAlpha * ((float)particle.age / (float)particle.maxAge)));
        }
    }
}
