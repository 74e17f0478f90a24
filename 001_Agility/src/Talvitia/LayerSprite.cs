using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Talvitia
{
    /// <summary>
    /// Layers that register a list of drawing instructions.
    /// </summary>
    public class LayerSprite : Layer
    {
        /// <summary>
        /// Pending draw requests for this frame; Draw consumes them all and Clear empties the list,
        /// so every request must be re-added each frame.
        /// </summary>
        private protected List<DrawRequest> requests = new List<DrawRequest>();
        public List<AfterEffect> afterEffectsSprites = new List<AfterEffect>();
        /// <summary>
        /// Textures created by ApplyEffects during a frame; they are disposed in Clear, after the
        /// sprite batch has ended.
        /// </summary>
        public List<Texture2D> trash = new List<Texture2D>();

        /// <summary>
        /// Add an sprite to the drawing process, crops the image of the sprite using pos2 and pos1 to obtain the final image.
        /// </summary>
        /// <param name="sprite">The sprite to draw.</param>
        /// <param name="frame">The frame to draw.</param>
        /// <param name="pos1">Where to draw the upper left corner of the image.</param>
        /// <param name="color">The color of the drawing process.</param>
        /// <param name="flipped">Flip the image horizontally.</param>
        /// <param name="depth">The depth of drawing.</param>
        /// <param name="pos2">How large to draw the image.</param>
        public void AddSprite(Sprite sprite, int frame, Point pos1, Color color, bool flipped, int depth, Point pos2)
        {
            // Draws into a destination rectangle at pos1 minus the sprite origin, with size pos2,
            // so the frame is stretched to pos2.
            requests.Add(new DrawRequestSprite2(sprite, frame, pos1, color, flipped, depth, pos2));
        }

        /// <summary>
        /// Add an sprite to the draw request.
        /// </summary>
        /// <param name="sprite">The sprite to draw.</param>
        /// <param name="frame">The frame to draw.</param>
        /// <param name="pos1">Where to draw the image.</param>
        /// <param name="color">The color of the drawing process.</param>
        /// <param name="flipped">Flip the image horizontally.</param>
        /// <param name="depth">The depth of drawing.</param>
        /// <param name="angle">Angle of how the sprite should be rotated.</param>
        /// <param name="scales">Scale the sprite horizontally and vertically.</param>
        public void AddSprite(Sprite sprite, int frame, Point pos1, Color color, bool flipped, int depth, float angle, Vector2 scales)
        {
            // Angle is in degrees here; Draw converts it to radians before passing it to the
            // sprite batch.
            requests.Add(new DrawRequestSprite1(sprite, frame, pos1, color, flipped, depth, angle, scales));
        }

        /// <summary>
        /// Add an sprite to the draw request.
        /// </summary>
        /// <param name="sprite">The sprite to draw.</param>
        /// <param name="frame">The frame to draw.</param>
        /// <param name="pos1">Where to draw the image.</param>
        /// <param name="color">The color of the drawing process.</param>
        /// <param name="flipped">Flip the image horizontally.</param>
        /// <param name="depth">The depth of drawing.</param>
        public void AddSprite(Sprite sprite, int frame, Point pos1, Color color, bool flipped, int depth)
        {
            requests.Add(new DrawRequestSprite0(sprite, frame, pos1, color, flipped, depth));
        }

        /// <summary>
        /// Draws a bit of text to the screen.
        /// </summary>
        /// <param name="text">The text to print.</param>
        /// <param name="font">The font used to print the text.</param>
        /// <param name="pos1">Where to draw it.</param>
        /// <param name="color">The color to draw it.</param>
        /// <param name="depth">The depth of the drawing process.</param>
        public void AddText(string text, SpriteFont font, Point pos1, Color color, int depth)
        {
            requests.Add(new DrawRequestString0(text, font, pos1, color, depth));
        }

        /// <summary>
        /// Draws the requests to the renderTarget, from the highest depth to the lowest, using the camera to translate the image.<br/>
        /// Afterwards, it applies the afterEffects to the renderTarget and empties the layer.
        /// </summary>
        /// <param name="spriteBatch">The spritebatch to draw.</param>
        /// <param name="camera">The camera to use to translate the image.</param>
        public override void Draw(SpriteBatch spriteBatch, Camera camera)
        {
            // Remaining-to-draw counter; the loop below ends when it reaches zero, so every
            // request must be matched once by the depth test.
            int count = requests.Count;
            // Lowest depth among the requests, never above zero. Drawn requests are moved down to
            // it so they stop winning the "highest depth" search.
            int depth = 0;
            Point offset = camera.position;
            foreach (DrawRequest r in requests)
            {
                if (r.depth < depth)
                {
                    depth = r.depth;
                }
            }

            // Lazily binds the render target on the first draw, or again after its graphics device
            // is gone.
            if (renderTarget == null || renderTarget.GraphicsDevice == null)
            {
                UpdateTarget(camera.renderTarget);
            }

            //-----------------------------------------------STEP 1-----------------------------------------------
            renderTarget.GraphicsDevice.SetRenderTarget(renderTarget);
            // Transparent clear, so areas this layer does not draw leave lower layers visible when
            // the targets are combined.
            renderTarget.GraphicsDevice.Clear(Color.Transparent);

            // Deferred mode keeps submission order, so the depth loop alone decides overlap:
            // higher depths are drawn first and lower ones end up on top.
            spriteBatch.Begin(
            SpriteSortMode.Deferred,
            BlendState.NonPremultiplied,
            SamplerState.PointClamp,
            null, null, null, null
            );

            // Each pass draws every active request at the current highest depth. For example,
            // depths 5, 2, 5 give one pass for both 5s and then one for the 2, so count falls 3 to
            // 1 to 0.
            while (count > 0)
            {
                // Starting at the minimum means a pass where only drawn requests remain still
                // picks the minimum depth, which also reaches requests sitting at that depth.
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

                                spriteBatch.Draw(
                                ApplyEffects(tex),
                                (req.pos1 - offset - req.sprite.GetOrigin(req.flipped)).ToVector2(),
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

                                spriteBatch.Draw(
                                ApplyEffects(tex),
                                (req.pos1 - offset).ToVector2(),
                                req.sprite.GetFrame(req.frame, req.flipped),
                                req.color,
                                (float)AGMath.DegreeToRadian(req.angle),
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

                                spriteBatch.Draw(
                                ApplyEffects(tex),
                                 new Rectangle(req.pos1 - offset - req.sprite.GetOrigin(req.flipped), req.pos2),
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

                                spriteBatch.DrawString(
                                    req.font,
                                    req.text,
                                    (req.pos1 - offset).ToVector2(),
                                    req.color
                                );
                            }
                        }

                        // After this a drawn request can still equal "high" on a later pass, so
                        // the active flag is what actually stops a redraw.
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
                // GPU read-back of the whole target; this only happens when after-effects are
                // queued, since it is costly per frame.
                Color[] data = new Color[renderTarget.Width * renderTarget.Height];
                renderTarget.GetData(data);
                foreach (AfterEffect e in afterEffects)
                {
                    // Effects are chained: each one receives the previous effect's output array.
                    data = e.Apply(renderTarget, data);
                }
                renderTarget.SetData(data);
            }

            // Empties the requests and after-effects and disposes the per-frame textures, so
            // effects must be queued again every frame.
            Clear();
        }

        /// <summary>
        /// Applys the effects of the afterEffectsSprites list to the given texture. (Only given it's an spriteEffect)
        /// </summary>
        /// <param name="texture">The texture to process.</param>
        protected Texture2D ApplyEffects(Texture2D texture)
        {
            // With sprite effects queued, each draw call makes a new texture copy, which is
            // disposed only in Clear at the end of the frame.
            if (afterEffectsSprites.Count > 0)
            {
                Texture2D tex = new Texture2D(AGTalvitia.talvitia.GraphicsDevice, texture.Width, texture.Height);
                Color[] data = new Color[texture.Width * texture.Height];
                texture.GetData(data);
                foreach (AfterEffect e in afterEffectsSprites)
                {
                    data = e.Apply(texture, data);
                }
                tex.SetData(data);
                trash.Add(tex);
                return tex;
            }
            return texture;
        }

        /// <summary>
        /// Empties the layer to make way for new frames.
        /// </summary>
        public void Clear()
        {
            requests.Clear();
            afterEffects.Clear();
            afterEffectsSprites.Clear();
            // Runs after spriteBatch.End in Draw, so the textures have already been submitted
            // before they are disposed.
            foreach (Texture2D tex in trash)
            {
                tex.Dispose();
            }
            trash.Clear();
        }

        /// <summary>
        /// Frees the memory used by the layer.
        /// </summary>
        public override void Destroy()
        {
            Clear();
            renderTarget?.Dispose();
            renderTarget = null;
        }
    }
}
