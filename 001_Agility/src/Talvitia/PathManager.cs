/*
 * Holds named paths and advances all of them together, summing their changes under the same speed,
 * repeat, flip and angle into one movement.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Talvitia
{
    public class PathManager
    {
        private Dictionary<string, Path> paths = new Dictionary<string, Path>();

        public Path this[string str]
        {
            get
            {
                // Unknown names give null rather than throwing.
                Path returnVal = null;
                if (paths.ContainsKey(str))
                    returnVal = paths[str];
                return returnVal;
            }
        }

        public Vector2 Advance(float speed, bool repeat = false, bool flipped = false, double angle = 0)
        {
            Vector2 returnVector = Vector2.Zero;
            foreach (Path p in paths.Values)
            {
                returnVector += p.Advance(speed, repeat, flipped, angle);
            }
            return returnVector;
        }

        public void AddPath(string name)
        {
            // Dictionary.Add throws on a duplicate name; the new path is empty and inactive until
            // Start.
            paths.Add(name, new Path());
        }

        public void AddPath(string name, Path path)
        {
            paths.Add(name, path);
        }
    }
}
