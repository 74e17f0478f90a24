/*
 * Gives each particle its own path copy so it progresses independently, with coordinates scaled
 * and truncated to integers and point speeds raised by acceleration per index.
 */
using LevelContentPipeline;
using Microsoft.Xna.Framework;

namespace Talvitia
{
    public class ParticlePathed : Particle
    {
        public Vector2 subPosition;
        public float baseSize;
        public double baseRotation;
        public double direction;
        public Path path = new Path();
        public ParticlePathed(Path sourcePath, double scalerX, double scalerY, float speed, float acceleration)
        {
            path.repeatable = sourcePath.repeatable;
            for (var i = 0; i < sourcePath.Positions.Count; i++)
            {
                // Source speed 2, speed 1.5, acceleration 0.5 at index 3 gives 2×1.5 + 0.5×3 =
                // 4.5.
                path.AddPosition((int)(sourcePath.Positions[i].X * scalerX), (int)(sourcePath.Positions[i].Y * scalerY), sourcePath.Positions[i].speed * speed + acceleration * i);
            }
        }
    }
}
