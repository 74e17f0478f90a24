/*
 * Stores a music track with its base volume, which AGSound scales by the master and music volumes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Talvitia
{
	class BGM
	{
		public SoundEffect soundEffect;
        public float volume;
		public BGM(){ }
    }
}
