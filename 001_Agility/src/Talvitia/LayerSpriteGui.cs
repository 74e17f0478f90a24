/*
 * Renders a layer of queued draw requests in screen space. It runs the same pass as
 * LayerSprite.Draw, but positions are used as given instead of having the camera position
 * subtracted, so GUI elements stay put while the view scrolls. The camera only serves as the
 * source for UpdateTarget when the layer has no usable target. Requests are drawn in passes from
 * highest depth to lowest, then the layer-wide after effects rewrite the finished pixels, and
 * Clear empties the queue, so callers must add their requests again every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Talvitia
{
    /// <summary>
    /// Layers that register a list of drawing instructions.
    /// </summary>
    public class LayerSpriteGui : LayerSprite
    {
        /// <summary>
        /// Draws the requests to the renderTarget, from the highest depth to the lowest, in screen coordinates.<br/>
        /// Afterwards, it applies the afterEffects to the renderTarget and empties the layer.
        /// </summary>
        /// <param name="spriteBatch">The spritebatch to draw.</param>
        /// <param name="camera">The camera that provides the renderTarget.</param>
        public override void Draw(SpriteBatch spriteBatch, Camera camera)
        {
            // count tracks requests not yet drawn; the loop below runs until it reaches zero.
            int count = requests.Count;
            // depth ends as the lowest request depth, or 0 if none is lower. Drawn requests are
            // pushed down to it so later passes skip them when finding the next highest; for
            // depths 3, -2, 7 it becomes -2.
            int depth = 0;
            foreach (DrawRequest r in requests)
            {
                if (r.depth < depth)
                {
                    depth = r.depth;
                }
            }

            // The target is built from the camera's target the first time, or again when it has no
            // graphics device.
            if (renderTarget == null || renderTarget.GraphicsDevice == null)
            {
                UpdateTarget(camera.renderTarget);
            }

            //-----------------------------------------------STEP 1-----------------------------------------------
            renderTarget.GraphicsDevice.SetRenderTarget(renderTarget);
            // Clearing to fully transparent lets lower layers show through wherever nothing is
            // drawn.
            renderTarget.GraphicsDevice.Clear(new Color(0, 0, 0, 0));

            // Deferred mode submits sprites in call order, so the highest depths, drawn first, end
            // up underneath later lower-depth ones; point sampling keeps scaled pixels from being
            // smoothed.
            spriteBatch.Begin(
            SpriteSortMode.Deferred,
            BlendState.NonPremultiplied,
            SamplerState.PointClamp,
            null, null, null, null
            );

            while (count > 0)
            {
                // Each pass takes the highest depth among all requests. For example, depths 5, 2,
                // 5 with a floor of 0: pass one draws both 5s and resets them to 0, pass two finds
                // 2 and draws it, and count then reaches 0.
                int high = depth;
                foreach (DrawRequest r in requests)
                {
                    if (r.depth > high)
                    {
                        high = r.depth;
                    }
                }

                //Spritebatch draws everything with depth higher than calculated
                for (int i = 0; i < requests.Count; i++)
                {
                    // Both tests are needed: a drawn request gets the floor depth, which equals
                    // high on the final pass, so only active keeps it from being drawn twice.
                    if (requests[i].depth >= high && requests[i].active)
                    {
                        if (requests[i] is IDrawRequestSprite)
                        {
                            if (requests[i] is DrawRequestSprite0)
                            {
                                DrawRequestSprite0 req = requests[i] as DrawRequestSprite0;
                                Texture2D tex = req.sprite.texture;
                                if (req.flipped && req.sprite.flippable)
                                {
                                    tex = req.sprite.flipped;
                                }

                                // ApplyEffects may return a new texture for each draw; it is kept
                                // in trash and disposed only in Clear, after End has flushed the
                                // batch that still uses it.
                                spriteBatch.Draw(
                                ApplyEffects(tex),
                                (req.pos1 - req.sprite.GetOrigin(req.flipped)).ToVector2(),
                                req.sprite.GetFrame(req.frame, req.flipped),
                                req.color
                                );

                            }
                            else if (requests[i] is DrawRequestSprite1)
                            {
                                DrawRequestSprite1 req = requests[i] as DrawRequestSprite1;
                                Texture2D tex = req.sprite.texture;
                                if (req.flipped && req.sprite.flippable)
                                {
                                    tex = req.sprite.flipped;
                                }

                                // Rotation and scale pivot on the sprite's rotation origin, while
                                // GetOrigin is also subtracted from the position.
                                spriteBatch.Draw(
                                ApplyEffects(tex),
                                (req.pos1 - req.sprite.GetOrigin(req.flipped)).ToVector2(),
                                req.sprite.GetFrame(req.frame, req.flipped),
                                req.color,
                                req.angle,
                                req.sprite.GetRotationOrigin(req.flipped).ToVector2(),
                                req.scale,
                                SpriteEffects.None,
                                0
                                );

                            }
                            else if (requests[i] is DrawRequestSprite2)
                            {
                                DrawRequestSprite2 req = requests[i] as DrawRequestSprite2;
                                Texture2D tex = req.sprite.texture;
                                if (req.flipped && req.sprite.flippable)
                                {
                                    tex = req.sprite.flipped;
                                }

                                // The destination rectangle starts at the origin-adjusted position
                                // and takes pos2 as its width and height, stretching the frame to
                                // fit.
                                spriteBatch.Draw(
                                ApplyEffects(tex),
                                 new Rectangle(req.pos1 - req.sprite.GetOrigin(req.flipped), req.pos2),
                                req.sprite.GetFrame(req.frame, req.flipped),
                                req.color
                                );

                            }
                        }
                        else if (requests[i] is IDrawRequestString)
                        {
                            if (requests[i] is DrawRequestString0)
                            {
                                DrawRequestString0 req = requests[i] as DrawRequestString0;

                                // Text is placed at pos1 with no origin adjustment.
                                spriteBatch.DrawString(
                                    req.font,
                                    req.text,
                                    req.pos1.ToVector2(),
                                    req.color
                                );
                            }
                        }

                        requests[i].depth = depth; //Lower depth to the one already drawn to avoid drawing again.
                        requests[i].active = false; //Avoid drawing it again by the spritebatch
                        count--;
                    }
                }
            }

            spriteBatch.End();

            //-----------------------------------------------STEP 3-----------------------------------------------
            if (afterEffects.Count > 0)
            {
                // After effects run on the CPU: the whole target is read into a width-by-height
                // array, passed through each effect in list order with each output feeding the
                // next, then written back. This relies on End having already flushed the batch.
                Color[] data = new Color[renderTarget.Width * renderTarget.Height];
                renderTarget.GetData(data);
                foreach (AfterEffect e in afterEffects)
                {
                    data = e.Apply(renderTarget, data);
                }
                renderTarget.SetData(data);
            }

            // Clear empties the requests and both effect lists and disposes the temporary
            // textures, so each frame starts from an empty layer.
            Clear();
        }
    }
}
