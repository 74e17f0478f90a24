/*
 * Moves a point along a list of waypoints measured from an origin at (0,0), reporting each move as
 * a change in position that callers add to a world position. Start resets to the origin and
 * activates the path. Advance then steps toward the current waypoint at that waypoint's speed,
 * snapping to it and moving on once within 0.1. length and currentLength give the total and
 * covered distance for progress ratios. Pause and Unpause only toggle whether Advance moves at
 * all.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace Talvitia
{
    public class PathPosition
    {
        public int X;
        public int Y;
        /// <summary>
        /// Largest distance moved toward this point in one whole step of Advance.
        /// </summary>
        public float speed;

        internal PathPosition(int X, int Y, float speed)
        {
            this.X = X;
            this.Y = Y;
            this.speed = speed;
        }
    }

    public class Path
    {
        private List<PathPosition> positions = new List<PathPosition>();

        public List<PathPosition> Positions { get { return positions; } }

        /// <summary>
        /// Starts false, so Advance returns zero until Start or Unpause.
        /// </summary>
        public bool active;
        public bool repeatable;
        public Path(bool repeatable = false)
        {
            this.repeatable = repeatable;
        }
        private Vector2 currentPosition { get; set; }
        public int currentIndex { get; private set; }
        public bool running
        {
            get
            {
                // An empty path is never running; a path also stops running once its last point is
                // reached.
                return currentIndex < positions.Count;
            }
        }

        /// <summary>
        /// Advance through the length of a path, given some speed and return the change in position.
        /// </summary>
        /// <param name="speed">How much speed to travel at along a path</param>
        /// <param name="repeat">(Optional) Restarts the path once its end is reached</param>
        /// <param name="flipped">(Optional) Flips the path horizontally relative a given point (0,0)</param>
        /// <param name="angle">(Optional) Rotates the path about the point (0,0)</param>
        /// <returns>Change in position along a path</returns>
        public Vector2 Advance(float speed, bool repeat = false, bool flipped = false, double angle = 0)
        {
            if (!active)
            {
                return Vector2.Zero;
            }

            Vector2 returnVector = currentPosition;
            if (currentIndex < positions.Count)
            {
                // Speed is spent in whole steps plus a fractional last one: 2.5 gives steps at
                // 2.5, 1.5 and 0.5, the last clamped to half the point speed.
                for (float s = speed; s > 0; s--)
                {
                    if (currentIndex < positions.Count)
                    {
                        Vector2 targetPosition = new Vector2(positions[currentIndex].X, positions[currentIndex].Y);
                        float speedToDest = Vector2.Distance(currentPosition, targetPosition);

                        //Speed clamp for last step
                        float speedClamp = 1;
                        if (s < 1)
                            speedClamp = s;

                        //Speed needs to be clamped to the next point!
                        if (speedToDest > positions[currentIndex].speed * speedClamp)
                            speedToDest = positions[currentIndex].speed * speedClamp;

                        //Advance position
                        Vector2 direction = targetPosition - currentPosition;
                        if (direction != Vector2.Zero)
                            direction.Normalize();

                        direction *= speedToDest;
                        currentPosition += direction;

                        //Repeat logic
                        if (Vector2.Distance(currentPosition, targetPosition) < 0.1)
                        {
                            // Snapping to the target on arrival keeps later segments free of
                            // accumulated drift.
                            currentIndex++;
                            currentPosition = targetPosition;
                            if (repeat && currentIndex >= positions.Count)
                            {
                                Start();
                                // After restarting at the origin the start reference is shifted
                                // back by the end point, so the returned change stays continuous
                                // across the loop instead of jumping back by the whole path.
                                returnVector -= targetPosition;
                            }
                        }
                    }
                }

                returnVector = currentPosition - returnVector;
                // Flip and angle apply only to the returned change, not to the stored position.
                if (flipped)
                    returnVector = new Vector2(-returnVector.X, returnVector.Y);

                if (angle != 0)
                    returnVector = AGMath.Rotate(returnVector, angle);

                return returnVector;
            }

            // Reached only when already finished; with repeat the path restarts and moves again
            // from the next call.
            if (repeat)
                Start();

            return Vector2.Zero;
        }

        public void Start()
        {
            currentPosition = Vector2.Zero;
            currentIndex = 0;

            Unpause();
        }

        public void Pause()
        {
            active = false;
        }

        public void Unpause()
        {
            active = true;
        }

        public Vector2 GetCurrentPosition(bool flipped = false, double angle = 0)
        {
            Vector2 returnVector = currentPosition;
            if (flipped)
                returnVector = new Vector2(-returnVector.X, returnVector.Y);

            if (angle != 0)
                returnVector = AGMath.Rotate(returnVector, angle);
            return returnVector;
        }

        public float length
        {
            get
            {
                // Measured from the origin, so the first segment runs from (0,0) to the first
                // point: points (3,4) and (3,10) give 5 + 6 = 11.
                Vector2 oldChangeVector = Vector2.Zero;
                float returnVal = 0;
                for (int i = 0; i < positions.Count; i++)
                {
                    Vector2 changeVector = new Vector2(positions[i].X, positions[i].Y);
                    returnVal += (changeVector - oldChangeVector).Length();
                    oldChangeVector = changeVector;
                }
                return returnVal;
            }
        }

        public float currentLength
        {
            get
            {
                Vector2 oldChangeVector = Vector2.Zero;
                float returnVal = 0;
                for (int i = 0; i < currentIndex; i++)
                {
                    Vector2 changeVector = new Vector2(positions[i].X, positions[i].Y);
                    returnVal += (changeVector - oldChangeVector).Length();
                    oldChangeVector = changeVector;
                }
                // Adds the partial segment from the last reached point; at the end this equals
                // length, so currentLength / length runs from 0 to 1.
                returnVal += (currentPosition - oldChangeVector).Length();
                return returnVal;
            }
        }

        public void AddPosition(int X, int Y, float speed)
        {
            positions.Add(new PathPosition(X, Y, speed));
        }

        public void AddPositionAt(int X, int Y, float speed, int index)
        {
            // List.Insert throws if index is negative or past the end.
            positions.Insert(index, new PathPosition(X, Y, speed));
        }

        public void RevomeAt(int index)
        {
            positions.RemoveAt(index);
        }
    }
}
