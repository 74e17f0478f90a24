/*
 * Holds the render target that each frame is composed into, plus a position that drawing code
 * subtracts to turn world coordinates into screen ones. Assigning renderTarget makes every layer
 * of the current room rebuild its own target at the same size, so the layer targets always match
 * the camera. Draw applies the queued layer after-effects, clears the target, stacks the room,
 * particle and GUI layer targets, then runs the camera after-effects on the pixel data. It empties
 * both effect lists at the end, so an effect must be queued again for each frame it should affect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Talvitia
{
    public class Camera
    {
        public List<AfterEffect> cameraAfterEffects = new List<AfterEffect>();
        public List<AfterEffectLayers> layerAfterEffects = new List<AfterEffectLayers>();
        /// <summary>
        /// Backing field for renderTarget; assign through the property so the room layers follow.
        /// </summary>
        RenderTarget2D rt;

        public RenderTarget2D renderTarget
        {
            get
            {
                return rt;
            }
            set
            {
                rt = value;
                if (Room.current != null)
                {
                    foreach (var item in Room.current.layers)
                    {
                        item.UpdateTarget(value);
                    }
                }
            }
        }

        public Point position { get; private set; }

        public Point resolution
        {
            get => renderTarget.Bounds.Size;
        }

        public Camera(GraphicsDevice graphicsDevice, int viewWidth, int viewHeight)
        {
            position = Point.Zero;
            renderTarget = new RenderTarget2D(graphicsDevice, viewWidth, viewHeight);
        }


        public int X
        {
            get
            {
                return position.X;
            }
        }

        public int Y
        {
            get
            {
                return position.Y;
            }
        }

        public int Width
        {
            get
            {
                return renderTarget.Width;
            }
        }

        public int Height
        {
            get
            {
                return renderTarget.Height;
            }
        }

        public float Zoom
        {
            get
            {
                // The largest uniform scale that fits the whole target in the viewport. A
                // 1920x1200 viewport with a 1920x1080 target gives min(1.111, 1) = 1, which leaves
                // bars above and below.
                return Math.Min((float)AGTalvitia.talvitia.graphics.GraphicsDevice.Viewport.Height / Height, (float)AGTalvitia.talvitia.graphics.GraphicsDevice.Viewport.Width / Width);
            }
        }

        public void Draw(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch)
        {

            foreach (var layerAfterEffect in layerAfterEffects)
            {
                layerAfterEffect.Apply(Room.current.layers);
            }

            // Bound only after the layer effects run, so the clear and the compositing below go
            // into the camera target.
            graphicsDevice.SetRenderTarget(renderTarget);

            if (Room.current != null)
                graphicsDevice.Clear(Room.current.backgroundColor);
            else
                graphicsDevice.Clear(AGTalvitia.talvitiaOrange);

            // Layer targets are drawn full-size at the origin in index order, so later layers
            // cover earlier ones wherever they have pixels.
            spriteBatch.Begin(blendState: BlendState.NonPremultiplied,
                                  samplerState: SamplerState.PointClamp);

            if (Room.current != null)
                for (int i = 0; i < Room.current.layers.Length; i++)
                {
                    Layer layer = Room.current.layers[i];

                    if (layer != null && layer.visible && layer.renderTarget != null)
                    {
                        spriteBatch.Draw(layer.renderTarget, Vector2.Zero, Color.White);
                    }
                }

            if (AGTalvitia.talvitia.particleLayer.renderTarget != null)
            {
                spriteBatch.Draw(AGTalvitia.talvitia.particleLayer.renderTarget, Vector2.Zero, Color.White);
            }

            if (AGTalvitia.talvitia.guiLayer.renderTarget != null)
            {
                spriteBatch.Draw(AGTalvitia.talvitia.guiLayer.renderTarget, Vector2.Zero, Color.White);
            }

            spriteBatch.End();

            // The pixel round trip to the CPU only happens when camera effects are queued. Each
            // effect receives the array returned by the one before it.
            if (cameraAfterEffects.Count > 0)
            {
                Color[] data = new Color[renderTarget.Width * renderTarget.Height];
                renderTarget.GetData(data);

                foreach (var item in cameraAfterEffects)
                {
                    data = item.Apply(renderTarget, data);
                }

                renderTarget.SetData(data);
            }

            // Both lists are emptied every frame, whether or not they held effects.
            cameraAfterEffects.Clear();
            layerAfterEffects.Clear();
        }

        public void SetResolution(int viewWidth, int viewHeight)
        {
            GraphicsDevice gd = renderTarget.GraphicsDevice;
            // The old target is disposed first; the assignment below goes through the property
            // setter, which rebuilds the room layers at the new size.
            this.renderTarget.Dispose();
            renderTarget = new RenderTarget2D(gd, viewWidth, viewHeight);
        }

        public void SetPosition(Point newPosition)
        {
            position = newPosition;
        }

        public void MoveTowardPosition(Point newPosition, float speed)
        {
            // Steps speed pixels along the direction to the target, truncating each axis. From
            // (0,0) toward (3,4) at speed 2, hypo is 5 and the step is (1.2, 1.6), which becomes
            // (1, 1). The step is not limited to the remaining distance.
            Point diff = newPosition - position;
            double hypo = Math.Sqrt(Math.Pow(diff.X, 2) + Math.Pow(diff.Y, 2));
            if (hypo == 0)
                return;
            position = position + new Point((int)(diff.X / hypo * speed), (int)(diff.Y / hypo * speed));
        }

        public void MoveTowardPositionExp(Point newPosition, float intensity = 1)
        {
            Point diff = newPosition - position;
            // Moves intensity / (intensity + 1) of the remaining distance, truncated. A gap of 100
            // closes by 50 at intensity 1 and by 75 at intensity 3. A gap of 1 at intensity 1
            // gives 0.5, which truncates to 0, so the camera stops one pixel short.
            position = position + new Point((int)(diff.X / (1 + 1 / intensity)), (int)(diff.Y / (1 + 1 / intensity)));
        }

        public Sprite ToSprite(string identifier)
        {
            // The sprite takes a copy of the render target's pixels, so a later redraw or resize of
            // the camera does not change it.
            return new Sprite(renderTarget, identifier, Point.Zero, 1, 1);
        }
    }
}
