/*
 * Groups a SoundEffect, a list of its instances and a volume value, with no behaviour of its own.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Audio;

namespace Talvitia
{
    class Sound
    {
        public SoundEffect soundEffect;
        public List<SoundEffectInstance> instances = new List<SoundEffectInstance>();
        public float volume;
    }
}
