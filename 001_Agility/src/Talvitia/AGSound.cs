using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Talvitia
{
    /// <summary>
    /// Static class containing methods for interacting with in-game sound. This includes a separation between the background music and other sounds.
    /// </summary>
    public static class AGSound
    {
		//dictionaries for music and sfx
		private static Dictionary<string, Sound> sounds = new Dictionary<string, Sound>();
		/// <summary>
		/// Background tracks by identifier. Adding the same identifier twice throws.
		/// </summary>
		private static Dictionary<string, BGM> tracks = new Dictionary<string, BGM>();
		/// <summary>
		/// Master volume, kept within 0..1 by the setter.
		/// </summary>
		private static float mstrvl = 1f;
		private static float bgmvl = 1f;
		public static string currentTrackName;
		public static SoundEffectInstance currentTrack;
		
		/// <summary>
		/// Gets or sets the master volume.
		/// </summary>
		/// <value>The master volume.</value>
        public static float masterVolume
        {
            get
            {
                return mstrvl;
            }
            set
            {
                value = MathHelper.Clamp(value, 0, 1);
                if (currentTrack != null && currentTrackName != null)
                    currentTrack.Volume = tracks[currentTrackName].volume * value * bgmvl;
				foreach (Sound sound in sounds.Values)
				{
					foreach (SoundEffectInstance effect in sound.instances)
					{
						// Each instance's own volume factor is recovered by dividing by the old
						// master and sound volumes, so this runs before mstrvl is updated. A silent
						// master keeps none, so the instance takes the full factor PlaySound defaults to.
						float instanceFactor = mstrvl > 0 ? effect.Volume/mstrvl/sound.volume : 1;
						effect.Volume = sound.volume*instanceFactor*value;
					}
				}
                mstrvl = value;
            }
        }
		
		/// <summary>
		/// Gets or sets the background music volume.
		/// </summary>
		/// <value>The bg music volume.</value>
		public static float bgmVolume
		{
			get
			{
				return bgmvl;
			}
			set
			{
				// This is clamped before it is applied to the current track.
				bgmvl = MathHelper.Clamp(value, 0, 1);
				if (currentTrack != null && currentTrackName != null)
					currentTrack.Volume = tracks[currentTrackName].volume * masterVolume * bgmvl;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether background music is playing.
		/// </summary>
		/// <value><c>true</c> if background music is playing; otherwise, <c>false</c>.</value>
		public static bool bgmPlaying
		{
			get
			{
				if (currentTrack == null)
					return false;
				return currentTrack.State == SoundState.Playing;
			}
		}
		
		/// <summary>
		/// Updates the sound
		/// </summary>
		public static void Update()
		{
		}
		
		/// <summary>
		/// Adds the background music to the current list.
		/// </summary>
		/// <param name="identifier">Identifier.</param>
		/// <param name="track">The actual sound effect to use</param>
		/// <param name="volume">Volume.</param>
		public static void AddBGM(string identifier, SoundEffect track, float volume)
		{
			BGM bgmClip = new BGM();
			bgmClip.soundEffect = track;
			bgmClip.volume = volume;
			tracks.Add(identifier, bgmClip);
		}
		
		/// <summary>
		/// Plays the background music with the given identifier
		/// </summary>
		/// <param name="identifier">Identifier for the background music</param>
		/// <param name="volume">Volume between 0 and 1, not taking master volume into account</param>
		/// <param name="doLoop">Whether the track is repeated when done.</param>
		public static void PlayBGM(string identifier=null, float volume = -1, bool doLoop = true)
		{
			// With no identifier, an unknown one, or the current one, this only resumes the
			// current track if it is not playing.
			if (identifier == null || identifier == currentTrackName || !tracks.ContainsKey(identifier))
            {
				if (currentTrackName != null && currentTrack != null && !(currentTrack.State == SoundState.Playing))
					currentTrack.Play();
                return;
            }
			if (currentTrack != null)
				currentTrack.Dispose();
            currentTrack = tracks[identifier].soundEffect.CreateInstance();
            currentTrackName = identifier;
            currentTrack.IsLooped = doLoop;
            currentTrack.Volume = tracks[currentTrackName].volume * masterVolume * bgmvl;
            currentTrack.Play();
			// A negative volume leaves bgmVolume unchanged. Otherwise the setter clamps it and
			// reapplies it to the track.
			if (volume >= 0)
				bgmVolume = volume;
		}
		
		/// <summary>
		/// Pauses the current background music
		/// </summary>
		public static void PauseBGM()
        {
            if (currentTrack != null && currentTrack.State == SoundState.Playing)
                currentTrack.Pause();
        }
		
		/// <summary>
		/// Stops the current background music
		/// </summary>
		public static void StopBGM()
        {
            if (currentTrack != null && currentTrack.State != SoundState.Stopped)
            {
                currentTrack.Stop();
            }
        }
		
		/// <summary>
		/// Adds a non background music sound to the sound dictionary with a given volume
		/// </summary>
		/// <param name="identifier">Identifier</param>
		/// <param name="soundEffect">Sound effect.</param>
		/// <param name="volume">Volume is between 0 and 1</param>
		public static void AddSound(string identifier, SoundEffect soundEffect, float volume)
		{
			Sound effect = new Sound();
			effect.soundEffect = soundEffect;
			effect.volume = volume;
			sounds.Add(identifier, effect);
		}
		
		/// <summary>
		/// Plays a sound with the given name and given properties, and returns the played instance, to allow advanced interactions with the sound beyond playing, pausing or stopping.
		/// </summary>
		/// <returns>The played instance of the sound for more control</returns>
		/// <param name="identifier">Identifier</param>
		/// <param name="volume">Volume between 0 and 1</param>
		/// <param name="pitch">Pitch between -1 and 1, where 0 is normal pitch</param>
		/// <param name="pan">Panning between -1 and 1, where 0 is centered sound</param>
		public static SoundEffectInstance PlaySound(string identifier, float volume = 1, float pitch = 0, float pan = 0)
        {
            if (!sounds.ContainsKey(identifier))
                return null;
			SoundEffectInstance returnInstance = sounds[identifier].soundEffect.CreateInstance();
			returnInstance.Volume = sounds[identifier].volume*volume*masterVolume;
			returnInstance.Pan = pan;
			returnInstance.Pitch = pitch;
            // The instance is tracked so that master volume changes, IsPlaying and StopAll reach
            // it. It stays listed until ClearStopped or Clear removes it.
            sounds[identifier].instances.Add(returnInstance);
            returnInstance.Play();
			return returnInstance;
        }
		
		/// <summary>
		/// Plays the sound in a simple way without returning an instance.
		/// </summary>
		/// <param name="identifier">Identifier.</param>
		/// <param name="volume">Volume.</param>
		/// <param name="pitch">Pitch.</param>
		/// <param name="pan">Pan.</param>
		public static void PlaySoundSimple(string identifier, float volume = 1, float pitch = 0, float pan = 0)
        {
            if (!sounds.ContainsKey(identifier))
                return;
			
			// This fire-and-forget sound is not tracked, so later master volume changes do not
			// affect it.
			sounds[identifier].soundEffect.Play(sounds[identifier].volume*volume*masterVolume,pitch,pan);
        }

		/// <summary>
		/// Checks whether the given sound is playing
		/// </summary>
		/// <returns><c>true</c>, if playing, <c>false</c> otherwise.</returns>
		/// <param name="identifier">Identifier</param>
		public static bool IsPlaying(string identifier)
		{
			if (!sounds.ContainsKey(identifier))
				return false;
			foreach(SoundEffectInstance effect in sounds[identifier].instances)
			{
				if (effect.State == SoundState.Playing)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Stops all playing instances of the given sound
		/// </summary>
		/// <param name="identifier">Identifier.</param>
		public static void StopAll(string identifier)
		{
			if (!sounds.ContainsKey(identifier))
					return;
				foreach (SoundEffectInstance instance in sounds[identifier].instances)
				{
					if (instance.State != SoundState.Stopped)
						instance.Stop();
				}
		}
		
		/// <summary>
		/// Plays a unique instance of the given sound, by stopping all other playing instances.
		/// </summary>
		/// <returns>The desired instance of the sound</returns>
		/// <param name="identifier">Identifier</param>
		/// <param name="volume">Volume between 0 and 1</param>
		/// <param name="pitch">Pitch between -1 and 1</param>
		/// <param name="pan">Pan between -1 and 1, doesn't affect background music</param>
		/// <param name="forceNew">Whether it will continue to play even if an instance is currently playing</param>
		public static SoundEffectInstance PlaySoundUnique(string identifier, float volume = 1, float pitch = 0, float pan = 0, bool forceNew = false)
        {
            // Unless forceNew is set, nothing is played while an instance of the sound is already
            // playing.
            if (!sounds.ContainsKey(identifier) || (!forceNew && IsPlaying(identifier)))
                return null;
			StopAll(identifier);
			SoundEffectInstance returnInstance = sounds[identifier].soundEffect.CreateInstance();
			returnInstance.Volume = sounds[identifier].volume*volume*masterVolume;
			returnInstance.Pan = pan;
			returnInstance.Pitch = pitch;
            sounds[identifier].instances.Add(returnInstance);
            returnInstance.Play();
			return returnInstance;
        }
		
		/// <summary>
		/// Clears all stopped instances. Must be called often to save memory or performance issues
		/// </summary>
        public static void ClearStopped()
        {
            foreach (Sound sound in sounds.Values)
            {
				// The list is walked backward so that RemoveAt does not shift indices that have
				// not been visited yet.
				for (int i = sound.instances.Count - 1; i >= 0; i--)
                {
                    if (sound.instances[i].State == SoundState.Stopped)
                    {
						sound.instances[i].Dispose();
						sound.instances.RemoveAt(i);
                    }
                }
            }
        }
		
		/// <summary>
		///Stops and clears the list of instances of all sounds
		/// </summary>
        public static void Clear()
        {
            foreach (Sound sound in sounds.Values)
            {
                for (int j = sound.instances.Count - 1; j >= 0; j--)
                {
					sound.instances[j].Stop();
					sound.instances[j].Dispose();
					sound.instances.RemoveAt(j);
                }
            }
        }
    }
}
