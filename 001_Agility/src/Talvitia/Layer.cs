using Talvitia.GameObjectAttributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Talvitia
{
    /// <summary>
    /// Base for room layers; each one draws into its own render target, which the camera then
    /// composites.
    /// </summary>
    public abstract class Layer
    {
        public RenderTarget2D renderTarget;

        /// <summary>
        /// The type of layer
        /// </summary>
        public enum type
        {
            /// <summary>
            /// This layer will be made to display and draw sprites.
            /// </summary>
            Sprite,
            /// <summary>
            /// This layer will be made to display and draw tiles.
            /// </summary>
            Tile
        };

        public bool visible { get; set; }

        public string name = "New";

        public List<AfterEffect> afterEffects = new List<AfterEffect>();

        public Layer()
        {
            this.visible = true;
        }

        /// <summary>
        /// Disposes the old target and creates a new one matching rt's device and size; called
        /// whenever the camera target changes.
        /// </summary>
        public void UpdateTarget(RenderTarget2D rt)
        {
            if (renderTarget != null)
            {
                renderTarget.Dispose();
            }
            renderTarget = new RenderTarget2D(rt.GraphicsDevice, rt.Width, rt.Height);
        }


        /// <summary>
        /// Abstract draw function.
        /// </summary>
        /// <param name="spriteBatch">Sprite batch to draw with</param>
        /// <param name="camera">Camera to use</param>
        public abstract void Draw(SpriteBatch spriteBatch, Camera camera);

        /// <summary>
        /// Abstract destroy function
        /// </summary>
        public abstract void Destroy();
    }
}
