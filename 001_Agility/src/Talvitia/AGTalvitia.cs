/*
 * Base game class that runs a fixed-rate tick loop over the current Room and draws each frame
 * through an off-screen camera target. Update recomputes the letterboxed screen rectangle and
 * polls the mouse. It then runs as many ticks as the elapsed time has built up. Each tick polls
 * input and sound, then calls MasterTick and each room instance's DUpdate. Draw rebuilds the
 * picture only when Update ran at least one tick. Otherwise it shows the last camera target again,
 * scaled into screenRectangle. Subclasses supply the Master* hooks, and the constructor stores the
 * instance in talvitia so other classes can reach the running game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace Talvitia
{
    public abstract class AGTalvitia : Game
    {
        public GraphicsDeviceManager graphics;
        protected SpriteBatch spriteBatch;
        /// <summary>
        /// Set by the constructor and read by Camera.Zoom, DrawGui and Hitbox.Draw, so the most
        /// recently constructed game is the one all of them use.
        /// </summary>
        public static AGTalvitia talvitia;
        public Camera gameCamera;
        protected Sprite cursor;
        public SpriteFont defaultFont;
        /// <summary>
        /// Where the camera target lands in the window; rebuilt at the start of every Update from
        /// the current viewport and zoom.
        /// </summary>
        public Rectangle screenRectangle;
        int tickCount;
        /// <summary>
        /// Seconds of elapsed time not yet used up by ticks; it carries any remainder over to the
        /// next Update.
        /// </summary>
        double accumulator;
        /// <summary>
        /// Set when this Update ran at least one tick; Draw only rebuilds the frame when it is
        /// true.
        /// </summary>
        bool doTick;
        public bool playOnWindowChange;
        /// <summary>
        /// oldSecond holds the seconds component of the total game time at the last rollover.
        /// framecounter counts Draw calls since that rollover, and fps keeps the count for the last
        /// whole second.
        /// </summary>
        int oldSecond;
        int framecounter;
        int fps;
        public static bool drawControllerPorts;

        public LayerSpriteGui guiLayer = new LayerSpriteGui();
        public LayerSprite particleLayer = new LayerSprite();
        /// <summary>
        /// The accumulator only meters ticks when this is true, IsFixedTimeStep is false and vsync
        /// is off. In every other case, each Update runs exactly one tick.
        /// </summary>
        public bool lockTickRate = true;
        /// <summary>
        /// One tick lasts 1 / ticksPerSec seconds, which is about 0.016667 s at 60.
        /// </summary>
        public double ticksPerSec = 60;

        /// <summary>
        /// Size of the camera render target, and also the requested back buffer size.
        /// </summary>
        protected static int screenWidth = 1920;
        protected static int screenHeight = 1080;
        public static readonly Color talvitiaOrange = new Color(255, 180, 42);
        public static Random masterRandom = new Random();
        public static bool drawFps = false;

        public abstract GameObject GameObjectFromIndex(int index);
        protected abstract bool MasterTick(GameTime gameTime);
        protected abstract void MasterUpdate(GameTime gameTime);
        protected abstract bool MasterDraw(GameTime gameTime);
        protected abstract void MasterInitialize();
        protected abstract void MasterLoadContent();
        protected abstract void MasterUnloadContent();

        public AGTalvitia()
        {
            talvitia = this;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected sealed override void Initialize()
        {
            Window.AllowUserResizing = true;
            IsMouseVisible = true;
            // A variable timestep and no vsync let Update run as often as it can while the
            // accumulator sets the tick rate. These two settings also meet the lockTickRate
            // condition in Update.
            IsFixedTimeStep = false;
            // The camera is built with the sizes as they stand before MasterInitialize. The back
            // buffer size is read after it, so values the hook sets reach only the window.
            gameCamera = new Camera(GraphicsDevice, screenWidth, screenHeight);
            graphics.SynchronizeWithVerticalRetrace = false;
            MasterInitialize();
            graphics.PreferredBackBufferWidth = screenWidth;
            graphics.PreferredBackBufferHeight = screenHeight;
            graphics.ApplyChanges();
            base.Initialize();
        }

        protected sealed override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            MasterLoadContent();
            LoadRooms();
        }

        protected sealed override void UnloadContent()
        {
            MasterUnloadContent();
        }

        protected sealed override void Update(GameTime gameTime)
        {
            float zoom = gameCamera.Zoom;
            // Centres the scaled target. With a 2000x1080 viewport and a 1920x1080 camera, zoom is
            // min(1, 1.0417) = 1, so the width is 1920 and X = (2000 - 1920) / 2 = 40.
            screenRectangle.X = (int)(graphics.GraphicsDevice.Viewport.Width - gameCamera.Width * zoom) / 2;
            screenRectangle.Y = (int)(graphics.GraphicsDevice.Viewport.Height - gameCamera.Height * zoom) / 2;
            screenRectangle.Width = (int)(gameCamera.Width * zoom);
            screenRectangle.Height = (int)(gameCamera.Height * zoom);

            Room.Initialize();
            // Cleared before any tick can run, so a frame with no tick leaves Draw showing the
            // previous image.
            doTick = false;
            AGInput.VirtualMouse();
            MasterUpdate(gameTime);

            // When the window is inactive, MasterUpdate has still run, but ticks and base.Update
            // are skipped.
            if (!IsActive && !playOnWindowChange)
            {
                return;
            }

            double elapsed = gameTime.ElapsedGameTime.TotalSeconds;

            // An elapsed time within 0.2 ms of half, one or two tick lengths is snapped to that
            // exact value, so small timer jitter doesn't build up in the accumulator. At 60 ticks
            // per second, 0.01660 s becomes 0.016667 s and yields exactly one tick.
            if (Math.Abs(elapsed - 1 / (ticksPerSec * 2)) < 0.0002)
            {
                elapsed = 1 / (ticksPerSec * 2);
            }

            if (Math.Abs(elapsed - 1 / ticksPerSec) < 0.0002)
            {
                elapsed = 1 / ticksPerSec;
            }

            if (Math.Abs(elapsed - 1 / (ticksPerSec / 2)) < 0.0002)
            {
                elapsed = 1 / (ticksPerSec / 2);
            }

            accumulator += elapsed;

            // When the condition fails, the accumulator is forced to exactly one tick, whatever
            // the elapsed time.
            if (!(lockTickRate && !IsFixedTimeStep && !graphics.SynchronizeWithVerticalRetrace))
            {
                accumulator = 1 / ticksPerSec;
            }

            // Runs zero, one or several ticks. For example, 0.010 s left over plus 0.020 s elapsed
            // gives one tick and leaves 0.01333 s.
            while (accumulator >= 1 / ticksPerSec)
            {
                AGInput.KeyboardUpdate();
                AGInput.GamepadUpdate();
                AGInput.MouseUpdate();
                AGSound.Update();

                // If MasterTick returns false, input, sound and the tick count still advance, but
                // the room and its instances do not.
                if (MasterTick(gameTime) && Room.current != null)
                {
                    Room.current.OnTick();

                    // Count is read again on each pass, so instances added during a DUpdate are
                    // updated in the same tick; null entries are skipped.
                    for (int i = 0; i < Room.current.instances.Count; i++)
                    {
                        Room.current.instances[i]?.DUpdate?.Invoke();
                    }

                    Room.current.AdvanceTick();
                }

                doTick = true;
                tickCount++;
                accumulator -= 1 / ticksPerSec;
            }

            base.Update(gameTime);
        }

        protected sealed override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            if (doTick)
            {
                // A false MasterDraw skips only the room's OnDraw and the instances' DDraw; the
                // cursor, the text overlays and the layers still draw.
                if (MasterDraw(gameTime) && Room.current != null)
                {
                    Room.current.OnDraw();

                    for (int i = 0; i < Room.current.instances.Count; i++)
                    {
                        GameObject instance = Room.current.instances[i];
                        if (instance != null)
                        {
                            instance.DDraw?.Invoke();
                        }
                    }
                }

                if (AGInput.mouseEmulation && cursor != null)
                {
                    cursor.DrawGui(AGInput.MouseGetPosition(), 0, -1, null, false, 0);
                }

                // Seconds is the 0–59 component, so any change marks a new whole second. fps then
                // takes the number of Draw calls counted since the last change.
                if (oldSecond != gameTime.TotalGameTime.Seconds)
                {
                    oldSecond = gameTime.TotalGameTime.Seconds;
                    fps = framecounter;
                    framecounter = 0;
                }

                if (drawFps && defaultFont != null)
                {
                    fps.ToString().DrawGui(Point.Zero, defaultFont);
                }

                if (drawControllerPorts && defaultFont != null)
                {
                    string ports = "";
                    for (int i = 0; i < GamePad.MaximumGamePadCount; i++)
                    {
                        ports = ports + GamePad.GetState(i).IsConnected.ToString() + "\n";
                    }
                    ports.DrawGui(Point.Zero, defaultFont);
                }

                // Each visible room layer draws with the camera, followed by the particle and GUI
                // layers. camera.Draw then stacks their targets into the camera target in that
                // order.
                if (Room.current != null)
                {
                    for (int i = 0; i < Room.current.layers.Length; i++)
                    {
                        Layer layer = Room.current.layers[i];
                        if (layer != null && layer.visible)
                        {
                            layer.Draw(spriteBatch, gameCamera);
                        }
                    }
                }

                particleLayer.Draw(spriteBatch, gameCamera);
                guiLayer.Draw(spriteBatch, gameCamera);
                gameCamera.Draw(GraphicsDevice, spriteBatch);
                // camera.Draw leaves its own target bound; this restores the back buffer so the
                // blit below reaches the window.
                GraphicsDevice.SetRenderTarget(null);
            }

            // Point sampling keeps pixel edges sharp when the target is scaled by a non-integer
            // zoom.
            spriteBatch.Begin(samplerState: SamplerState.PointClamp);
            spriteBatch.Draw(gameCamera.renderTarget, screenRectangle, Color.White);
            spriteBatch.End();

            // Counted outside the doTick branch, so frames that only re-show the old image count
            // toward fps as well.
            framecounter++;
            base.Draw(gameTime);
        }

        protected virtual void LoadRooms()
        {
            // Subclasses override this to register their rooms; the default adds one room with a
            // tile layer and a sprite layer.
            Room.rooms.Add(new Room("stromboli", false, Room.basicColor, new Layer.type[] { Layer.type.Tile, Layer.type.Sprite }, 1, -1));
        }
    }
}
