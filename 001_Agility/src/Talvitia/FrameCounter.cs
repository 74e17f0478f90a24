/*
 * Keeps a rolling average of frames per second over the last MAXIMUM_SAMPLES frame times and draws
 * it as text on the GUI layer. Draw takes the elapsed time, passes it to Update and draws the
 * result, so calling Draw once per frame is what feeds the samples.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace Talvitia
{
    public class FrameCounter
    {
        public FrameCounter()
        {
        
        }

        public const int MAXIMUM_SAMPLES = 100;

        private Queue<float> _sampleBuffer = new Queue<float>();

        public long TotalFrames { get; private set; }
        public float TotalSeconds { get; private set; }
        public float AverageFramesPerSecond { get; private set; }
        public float CurrentFramesPerSecond { get; private set; }

        public bool Update(float deltaTime)
        {
            // A deltaTime of 0.02 gives 50. A zero deltaTime gives float infinity.
            CurrentFramesPerSecond = 1.0f / deltaTime;

            _sampleBuffer.Enqueue(CurrentFramesPerSecond);

            // Until more than 100 samples have queued, the average is just the latest value; after
            // that, it is the mean of the newest 100.
            if (_sampleBuffer.Count > MAXIMUM_SAMPLES)
            {
                _sampleBuffer.Dequeue();
                AverageFramesPerSecond = _sampleBuffer.Average(i => i);
            }
            else
            {
                AverageFramesPerSecond = CurrentFramesPerSecond;
            }

            TotalFrames++;
            TotalSeconds += deltaTime;
            return true;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {

            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Update(deltaTime);
            string fps = string.Format("fps: {0}", AverageFramesPerSecond);

                // Nothing is drawn while defaultFont is null, though the sample has already been
                // recorded.
                if (AGTalvitia.talvitia.defaultFont != null)
                    fps.DrawGui(Point.Zero, AGTalvitia.talvitia.defaultFont);

        }
        }
}
