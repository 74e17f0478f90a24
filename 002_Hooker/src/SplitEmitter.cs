/*
 * Emits a ring of pathed particles around a full circle, and each update leaves a plain copy of
 * every pathed particle behind as a fading trail. Initialize builds a one-step, non-repeating
 * path, passes the settings to the base emitter and stores the trail lifetime in shadowLength.
 */
using System;
using System.Linq;
using Talvitia;

namespace Hooker{
class SplitEmitter : ParticleEmitterPathed{
	int shadowLength;
	protected override void Emit(){
		for(int i=0;i<maxParticles;i++){
			// Each value is its base plus an offset centred on zero: scaleX 2 with scaleXRange 1
			// gives a value in [1.5, 2.5).
			ParticlePathed newParticle = 
			new ParticlePathed(path, 
				AGTalvitia.masterRandom.NextDouble()*scaleXRange-scaleXRange/2 + scaleX, 
				AGTalvitia.masterRandom.NextDouble()*scaleYRange-scaleYRange/2 + scaleY, 
				((float)AGTalvitia.masterRandom.NextDouble())*speedRange-speedRange/2 + speed, 
				((float)AGTalvitia.masterRandom.NextDouble())*accelerationRange-accelerationRange/2 + acceleration);
			newParticle.age=0;
			newParticle.position=position;
			newParticle.subPosition=position.ToVector2();
			newParticle.baseSize = (float)(AGTalvitia.masterRandom.NextDouble() * imageScaleRange - imageScaleRange/2f + imageScale);
			newParticle.baseRotation = (float)(AGTalvitia.masterRandom.NextDouble() * imageRotationRange - imageRotationRange/2 + imageRotation);
			newParticle.sprite=sprite;
			newParticle.maxAge=maxAge;
			newParticle.imageIndex=imageIndex;
            newParticle.color = color;
            // With randomFlip set, each particle is flipped on a coin toss; otherwise all follow
            // doFlip, which also reverses the directions below.
            if (randomFlip)
            {
                newParticle.flipped = AGTalvitia.masterRandom.NextDouble() > 0.5;

            }
            else
            {
                newParticle.flipped = doFlip;

            }
			newParticle.path.Start();
			if (!doFlip)
            {
                // With 8 particles the directions run 0, 45, 90 up to 315, or 0, -45 down to -315
                // with doFlip.
                newParticle.direction = i * (360/maxParticles);

            }
            else
            {
                newParticle.direction = -i * (360/maxParticles);

            }
			particles.Add(newParticle);
		}
	}
	protected override void ParticleUpdate(Particle particle){
		if(particle is ParticlePathed){
			ParticlePathed pathedParticle = (ParticlePathed)particle;
			base.ParticleUpdate(pathedParticle);
			// The copy is a plain Particle, so later updates send it to the fading branch instead
			// of spawning further copies.
			Particle p = new Particle();
			p.age = 0;
			p.color = pathedParticle.color;
			p.position = pathedParticle.position;
			p.sprite = pathedParticle.sprite;
			p.maxAge = shadowLength;
			p.sizes = pathedParticle.sizes;
			p.imageIndex = pathedParticle.imageIndex;
			p.flipped = pathedParticle.flipped;
			p.rotation = pathedParticle.rotation;
			particles.Add(p);
        }else if(particle.age > 0){
            // Trail copies fade linearly: at age 5 of maxAge 10, an alpha of 200 drops to 100. The
            // last alpha is (maxAge - age + 1) parts of the start alpha, and this scales it to (maxAge - age).
            particle.color = new Microsoft.Xna.Framework.Color((int)particle.color.R,(int)particle.color.G,(int)particle.color.B,
                (int)Math.Round(particle.color.A * (particle.maxAge - particle.age) / (float)(particle.maxAge - particle.age + 1)));

		}
	}
	public void Initialize(Sprite sprite, Microsoft.Xna.Framework.Color color, float scale, float scaleRange, float speed, int shadowLength, int count, bool doFade){
		Path path = new Path(false);
		path.repeatable=false;
		path.AddPosition(5,0,1f);
		// Acceleration is -0.1 times scale, so scale 2 gives -0.2; the speed, acceleration and
		// scaleY ranges are zero, so those values are equal for every particle.
		base.Initialize(sprite, 0,1f,0f,scale,0, 0 ,0,path,false,false, color,doFade, count,scaleX:scale,scaleXRange:scaleRange, scaleYRange: 0, speed: speed, acceleration: -0.1f*scale,frequency: 0, scaleY: 1, speedRange: 0, accelerationRange: 0, direction: 0, directionRange: 360);
		this.shadowLength=shadowLength;
	}
}
}
