/*
 * Hosts a small 256 by 192 platform game on the AGTalvitia base. It binds input, builds a title
 * menu and a two-page pause menu, and loads the font, sprites and sounds into static fields read
 * by game objects and drawing helpers. It also maps level object indices to object types. Each
 * tick, MasterTick runs a mode machine over gameMode (title, play, pause, transitioning) plus an
 * ending sequence. MasterTick returns true, and MasterDraw shows the room layers, only in play
 * before the game has ended. DoFade starts a frame counter that MasterTick advances and MasterDraw
 * turns into a full-screen colour overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LevelContentPipeline;
using Talvitia;

namespace Hooker
{
    /// <summary>
    /// Most state is static and public, so any code can read or change it through the class name
    /// without holding the instance.
    /// </summary>
    class GamemanHooker : AGTalvitia
    {
        #region Fields
        /// <summary>
        /// button and buttonLit are nine-slice sheets: DrawButton draws frames 0, 2, 6 and 8 as
        /// corners, 1 and 7 as top and bottom edges, 3 and 5 as side edges and 4 as the centre. The
        /// item draw handlers switch to buttonLit while an item is selected.
        /// </summary>
        public static Sprite button;
        public static Sprite buttonLit;
        /// <summary>
        /// plus and minus are passed as Sprite identifiers for pause items 3 and 2, so DrawButton
        /// centres the sprite where other buttons centre text.
        /// </summary>
        public static Sprite plus;
        public static Sprite minus;
        /// <summary>
        /// Frame 0 draws a filled volume segment and frame 1 an empty one; MainMenuOnDraw draws ten
        /// segments.
        /// </summary>
        public static Sprite volumeBar;
        public static Sprite sparkleStraight;
        public static Sprite sparkleCross;
        /// <summary>
        /// pixel is stretched over the whole camera resolution to draw the fade overlay in
        /// MasterDraw.
        /// </summary>
        public static Sprite pixel;
        public static Sprite square;
        /// <summary>
        /// The active palette. MasterInitialize starts it at the intro pair, and MasterTick tints
        /// the Background and Collision tile layers with it every tick. The pause colour swap maps
        /// onto it, DrawText fills glyphs with the foreground, and the item draw handlers shadow
        /// labels with the background.
        /// </summary>
        public static Color blendForeground;
        public static Color blendBackground;
        public static SpriteFont font;
        /// <summary>
        /// titleMenuManager is started in MasterInitialize; pauseMenuManager only when Pause is
        /// pressed in play. MasterTick updates and MasterDraw draws each one only while it is
        /// active, and a manager going inactive is what returns gameMode to play.
        /// </summary>
        public static MenuManager pauseMenuManager;
        public static MenuManager titleMenuManager;
        /// <summary>
        /// Full-screen images drawn at the origin: goodEndBackground or badEndBackground while
        /// endingValue is 0, thank once it is 1, and the menu backgrounds faded by their menu's
        /// Value.
        /// </summary>
        public static Sprite titleBackground;
        public static Sprite logo;
        public static Sprite menuBackground;
        public static Sprite exitBackground;
        public static Sprite goodEndBackground;
        public static Sprite badEndBackground;
        public static Sprite thank;

        /// <summary>
        /// Palette presets. The intro pair is the starting palette and also the source colours in
        /// the pause colour-replacement table, so GUI pixels in the intro colours are swapped for
        /// whatever palette is current while paused.
        /// </summary>
        public static Microsoft.Xna.Framework.Color blendIntroForeground = new Microsoft.Xna.Framework.Color(139,26,34);
        public static Microsoft.Xna.Framework.Color blendIntroBackground = new Microsoft.Xna.Framework.Color(63, 23, 25);
        public static Microsoft.Xna.Framework.Color blendCaveForeground = new Microsoft.Xna.Framework.Color(0,87,132);
        public static Microsoft.Xna.Framework.Color blendCaveBackground = new Microsoft.Xna.Framework.Color(27,38,50);
        public static Microsoft.Xna.Framework.Color blendSpeedForeground = new Microsoft.Xna.Framework.Color(164,134,34);
        public static Microsoft.Xna.Framework.Color blendSpeedBackground = new Microsoft.Xna.Framework.Color(111,87,54);
        public static int defaultEffectLayer = 4;
        public static TriggerCollection triggers = new TriggerCollection();
        /// <summary>
        /// Matches screenWidth and screenHeight from the constructor; menu item rectangles are laid
        /// out from it, e.g. X/2 - 80/2 = 88 centres an 80-wide title button.
        /// </summary>
        static Point viewDimensions = new Point(256,192);
        public static Vector2 respawn = new Vector2(2200,2336);
        /// <summary>
        /// Built by DoFade from the camera's render target and drawn under the fade overlay while
        /// gameMode is transitioning.
        /// </summary>
        static Sprite screen = null;

        /// <summary>
        /// Twelve slots each, the same count as the ObCoin variants 0 to 11 that
        /// GameObjectFromIndex creates for indices 201 to 212.
        /// </summary>
        public static int[] coins = new int[12];
        public static int[] tempCoins = new int[12];

        public static bool freezeTime = false;

        public static int[] death = new int[2];

        public static Point[] deathPositions = new Point[2];
        /// <summary>
        /// Display mode cycled 0, 1, 2, 0 by the F key and pause item 4: 0 windowed, 1 borderless
        /// at desktop size, 2 exclusive fullscreen. DoFullscreenChanges applies it and
        /// MainMenuOnItemDraw labels item 4 from it.
        /// </summary>
        private static int fullscreen = 0;

        /// <summary>
        /// Fade timing in ticks, set by DoFade: transitionStart ticks covering, transitionMid ticks
        /// fully covered, transitionEnd ticks uncovering, all in transitionColor. MasterDraw
        /// divides by transitionStart and transitionEnd, so a running fade needs both above zero.
        /// </summary>
        public static int transitionStart = 1;
        public static int transitionMid = 1;
        public static int transitionEnd = 1;
        public static Color transitionColor = Color.White;
        public static AnimationManager coinAnimation = new AnimationManager();
        
        /// <summary>
        /// Tick counter of the running fade; -1 means no fade. DoFade sets it to 0 and MasterTick
        /// returns it to -1 after start + mid + end ticks.
        /// </summary>
        public static int transition = -1;

        /// <summary>
        /// Once hasEnded is set, MasterTick no longer returns true, the room layers are hidden and
        /// MasterDraw shows the ending image chosen by doGoodEnd. endingValue is the ending step: 0
        /// shows that image, 1 shows thank, and a key press outside a fade advances it.
        /// </summary>
        public static bool hasEnded = false;
        public static bool doGoodEnd = false;
        static int endingValue = 0;

        /// <summary>
        /// Only this class sets the mode, in MasterInitialize, MasterTick and DoFade; other code
        /// can only read it.
        /// </summary>
        public static GAMEMODE gameMode
        {
            get;
            private set;
        }
        #endregion
        #region Inits
        /// <summary>
        /// Five logo layers that bob out of phase. Timers start 5 apart, and each starting velocity
        /// is -0.02 times its starting timer (20 gives -0.4). That is the velocity the
        /// TitleMenuOnDraw loop reaches by that timer from a cycle start, so every layer is already
        /// mid-cycle on the first frame.
        /// </summary>
        int[] titleMenuLogoFloatTimer = new int[] {20,15,10,5,0};
        float[] titleMenuLogoFloatV = new float[] { -0.4f, -0.3f, -0.2f, -0.1f, -0f };
        float[] titleMenuLogoFloatPos = new float[5];
        /// <summary>
        /// Sets the static base-class screen size to 256 by 192, which DoFullscreenChanges uses for
        /// the windowed back buffer and for centring the window.
        /// </summary>
        public GamemanHooker()
        {
            AGTalvitia.screenWidth = 256;
            AGTalvitia.screenHeight = 192;
        }
        /// <summary>
        /// Sets the camera resolution, intro palette, 60 ticks per second and title mode, binds
        /// named buttons, then builds the menus. The order of AddItem calls fixes each item's
        /// index, which the click and draw handlers switch on, so adding or reordering items means
        /// updating those switches too.
        /// </summary>
        protected override void MasterInitialize()
        {
            gameCamera.SetResolution(viewDimensions.X,viewDimensions.Y);
            blendForeground = blendIntroForeground;
            blendBackground = blendIntroBackground;

            ticksPerSec = 60;
            gameMode = GAMEMODE.title;

            // Buttons are bound by name; of these names, only "Pause" is read in this class (in
            // MasterTick).
            AGInput.DefineButton("Up", Keys.W);
            AGInput.DefineButton("Left", Keys.A);
            AGInput.DefineButton("Right", Keys.D);
            AGInput.DefineButton("Jump", Keys.Space);
            AGInput.DefineButton("Hook", AGInput.MouseButton.Left);
            AGInput.DefineButton("Pause", Keys.Escape);

            titleMenuManager = new MenuManager("Title");
            pauseMenuManager = new MenuManager("Main");
            // Layout in pixels: width and height size the wide buttons, smol the square volume
            // buttons. Title items sit at x = 128 - 40 = 88, y = 100 and y = 100 + 10 + 17 = 127.
            int width = 80;
            int height = 17;
            int smol = 22;
            // Each menu rectangle covers the whole camera resolution; item rectangles are relative
            // to it, since the item draw handlers add the menu's Bounds.Location.
            Menu menuT = new Menu("Title", new Rectangle(Point.Zero, gameCamera.resolution), true, false, this.TitleMenuOnDraw, null);
            menuT.enterSpeed = 0.1f;
            // exitSpeed is a fifth of enterSpeed here, while both pause pages use 0.1 for both.
            menuT.exitSpeed = 0.02f;
            menuT.AddItem(new MenuItem(
                new Rectangle(viewDimensions.X/2-width/2, 100, width, height),
                this.TitleMenuOnClick, this.TitleMenuOnItemDraw, this.MainMenuOnUpdate));
            menuT.AddItem(new MenuItem(
                new Rectangle(viewDimensions.X/2-width/2, 100+10+height, width, height),
                this.TitleMenuOnClick, this.TitleMenuOnItemDraw, this.MainMenuOnUpdate));
            titleMenuManager.Add(menuT);
            // Started at once, so title mode has an active manager on the first tick.
            titleMenuManager.Start();

            // Pause page items by index: 0 return at (24,100), 1 exit at (24,127), 2 minus at
            // (117,62), 3 plus at (210,62), and 4 to 6 are 115-wide toggles at x 117, y 99, 126
            // and 153.
            Menu menuM = new Menu("Main", new Rectangle(Point.Zero, gameCamera.resolution), true, false, this.MainMenuOnDraw, null);
            menuM.enterSpeed = 0.1f;
            menuM.exitSpeed = 0.1f;
            menuM.AddItem(new MenuItem(
                new Rectangle(viewDimensions.X/4-width/2, 100, width, height),
                this.MainMenuOnClick, this.MainMenuOnItemDraw, this.MainMenuOnUpdate));
            menuM.AddItem(new MenuItem(
                new Rectangle(viewDimensions.X/4-width/2, 100+10+height, width, height),
                this.MainMenuOnClick, this.MainMenuOnItemDraw, this.MainMenuOnUpdate));
            menuM.AddItem(new MenuItem(
                new Rectangle(viewDimensions.X/2 - smol/2, 50+12, smol, smol),
                this.MainMenuOnClick, this.MainMenuOnItemDraw, this.MainMenuOnUpdate));
            menuM.AddItem(new MenuItem(
                new Rectangle(viewDimensions.X-smol/2-35, 50+12, smol, smol),
                this.MainMenuOnClick, this.MainMenuOnItemDraw, this.MainMenuOnUpdate));
            menuM.AddItem(new MenuItem(
                new Rectangle(viewDimensions.X/2 - smol/2, 60+12+smol*2-height, viewDimensions.X/2 - smol/2 - 2, height),
                this.MainMenuOnClick, this.MainMenuOnItemDraw, this.MainMenuOnUpdate));
            menuM.AddItem(new MenuItem(
                new Rectangle(viewDimensions.X/2 - smol/2, 70+12+smol*2, viewDimensions.X/2 - smol/2 - 2, height),
                this.MainMenuOnClick, this.MainMenuOnItemDraw, this.MainMenuOnUpdate));
            menuM.AddItem(new MenuItem(
                new Rectangle(viewDimensions.X/2 - smol/2, 80+12+smol*2+height, viewDimensions.X/2 - smol/2 - 2, height),
                this.MainMenuOnClick, this.MainMenuOnItemDraw, this.MainMenuOnUpdate));

            // Confirmation page: item 0 quits the game, item 1 goes back to ParentMenu, which
            // MainMenuOnClick sets just before switching here.
            Menu menuE = new Menu("Exit", new Rectangle(Point.Zero, gameCamera.resolution), true, false, this.ExitMenuOnDraw, null);
            menuE.enterSpeed = 0.1f;
            menuE.exitSpeed = 0.1f;
            menuE.AddItem(new MenuItem(
                new Rectangle(viewDimensions.X/2-width/2, 100, width, height),
                this.ExitMenuOnClick, this.ExitMenuOnItemDraw, this.MainMenuOnUpdate));
            menuE.AddItem(new MenuItem(
                new Rectangle(viewDimensions.X/2-width/2, 100+10+height, width, height),
                this.ExitMenuOnClick, this.ExitMenuOnItemDraw, this.MainMenuOnUpdate));
            // Both pages are added but the manager is not started; MasterTick starts it when Pause
            // is pressed in play.
            pauseMenuManager.Add(menuM);
            pauseMenuManager.Add(menuE);
        }
        #endregion
        #region Actions
        /// <summary>
        /// Title page background handler. It advances the logo float animation by one step per
        /// call, so the bobbing speed follows how often the menu is drawn, then draws everything
        /// with alpha taken from the menu's Value.
        /// </summary>
        void TitleMenuOnDraw(object sender, EventArgs e)
        {
            if (!(sender is Menu))
                return;

            for (int a = 0; a < 5; a++)
            {
                // Each layer runs a 100-step cycle: velocity falls by 0.02 for timers 0-24, rises
                // for 25-74 and falls again for 75-99. It goes 0, -0.5, +0.5, 0, so the layer
                // rises and sinks back near where it started.
                if (titleMenuLogoFloatTimer[a] < 25 || titleMenuLogoFloatTimer[a] >= 75)
                {
                    titleMenuLogoFloatV[a] -= 0.02f;
                }
                else
                {
                    titleMenuLogoFloatV[a] += 0.02f;
                }

                // Zeroing the velocity at each reset keeps float drift in the velocity from
                // building up across cycles.
                if (titleMenuLogoFloatTimer[a] >= 100)
                {
                    titleMenuLogoFloatTimer[a] = 0;
                    titleMenuLogoFloatV[a] = 0;
                }
                else
                {
                    titleMenuLogoFloatTimer[a]++;
                }
                titleMenuLogoFloatPos[a] += titleMenuLogoFloatV[a];
            }

            
            
            // Alpha is 255 times the menu's Value, e.g. Value 0.5 gives 127.
            titleBackground.DrawGui(Point.Zero, color: new Color(255,255,255,(int)(255*((Menu)sender).Value)));
            // Frame 0 is drawn fixed at the origin; frames 1 to 5 float below.
            logo.DrawGui(Point.Zero, color: new Color(255,255,255,(int)(255*((Menu)sender).Value)));
            // Layer a uses frame a + 1, drawn 10 pixels down and shifted by its own offset plus
            // layer a - 1's offset, so neighbouring layers partly move together. Drawing from 4
            // down to 0 puts frame 1 on top.
            for (int a = 4; a >= 0; a--)
            {
                int plus = 0;
                if (a > 0)
                {
                    plus = (int)titleMenuLogoFloatPos[a - 1];
                }
                logo.DrawGui(new Point(0, (int)titleMenuLogoFloatPos[a]+10+plus), a + 1, color: new Color(255,255,255,(int)(255*((Menu)sender).Value)));
            }
        }
        /// <summary>
        /// Item 0 exits the title manager, and once it is inactive MasterTick switches gameMode to
        /// play. Item 1 closes the game. The click sound plays for any index.
        /// </summary>
        void TitleMenuOnClick(object sender, MenuItemEventArgs e)
        {
            switch(e.Index)
            {
                case 0:
                    e.menu.Manager.Exit();
                    break;
                case 1:
                    Exit();
                    break;
            }
            AGSound.PlaySoundSimple("Click");
        }
        /// <summary>
        /// Draws a title button. The item rectangle is offset by the menu location and grown by 2
        /// times the item's Value on each side, so a selected button swells as MainMenuOnUpdate
        /// raises Value. Button and label share the menu's fade alpha, and the label shadow uses
        /// the background palette colour.
        /// </summary>
        void TitleMenuOnItemDraw(object sender, MenuItemEventArgs e)
        {
            int diameter = 2;
            if (!(sender is MenuItem))
                return;

            MenuItem mItem = (MenuItem)sender;
            Color color = Color.White;
            Color identifierBlend = Color.White;
            Color blend = blendBackground;
            Sprite icon = button;
            if (mItem.status == MENUITEMSTATUS.Selected)
            {
                icon = buttonLit;
            }
            color.A = (byte)(255 * e.menu.Value);
            identifierBlend.A = (byte)(255 * e.menu.Value);
            blend.A = (byte)(255 * e.menu.Value);
            Rectangle totalArea = new Rectangle(e.menu.Bounds.Location + mItem.Bounds.Location, mItem.Bounds.Size);
            // With Value clamped to 0..1 and stepped by 0.5, the int cast gives 0, 1 or 2 pixels
            // of growth per edge.
            totalArea.Inflate((int)(diameter * mItem.Value), (int)(diameter * mItem.Value));
            object id = null;
            switch(e.Index)
            {
                case 0:
                    id = "Start";
                    break;
                case 1:
                    id = "Exit";
                    break;
            }
            DrawButton(icon, totalArea, color, id, identifierBlend,true, blend);
        }
        /// <summary>
        /// Index 0 quits; index 1 returns to the page that opened this one, which depends on
        /// ParentMenu having been set by MainMenuOnClick.
        /// </summary>
        void ExitMenuOnClick(object sender, MenuItemEventArgs e)
        {
            switch(e.Index)
            {
                case 0:
                    Exit();
                    break;
                case 1:
                    e.menu.Manager.SetCurrent(e.menu.ParentMenu.Name);
                    break;
            }
            AGSound.PlaySoundSimple("Click");
        }
        /// <summary>
        /// Same drawing as TitleMenuOnItemDraw, with "Yes" and "No" labels.
        /// </summary>
        void ExitMenuOnItemDraw(object sender, MenuItemEventArgs e)
        {
            int diameter = 2;
            if (!(sender is MenuItem))
                return;

            MenuItem mItem = (MenuItem)sender;
            Color color = Color.White;
            Color identifierBlend = Color.White;
            Color blend = blendBackground;
            Sprite icon = button;
            if (mItem.status == MENUITEMSTATUS.Selected)
            {
                icon = buttonLit;
            }
            color.A = (byte)(255 * e.menu.Value);
            identifierBlend.A = (byte)(255 * e.menu.Value);
            blend.A = (byte)(255 * e.menu.Value);
            Rectangle totalArea = new Rectangle(e.menu.Bounds.Location + mItem.Bounds.Location, mItem.Bounds.Size);
            totalArea.Inflate((int)(diameter * mItem.Value), (int)(diameter * mItem.Value));
            object id = null;
            switch(e.Index)
            {
                case 0:
                    id = "Yes";
                    break;
                case 1:
                    id = "No";
                    break;
            }
            DrawButton(icon, totalArea, color, id, identifierBlend,true, blend);
        }
        /// <summary>
        /// Draws the exit page background faded by the menu's Value.
        /// </summary>
        void ExitMenuOnDraw(object sender, EventArgs e)
        {
            if (!(sender is Menu))
                return;
            exitBackground.DrawGui(Point.Zero, color: new Color(255,255,255,(int)(255*((Menu)sender).Value)));
        }
        /// <summary>
        /// Shared update for every item on all three pages. Value steps by 0.5 toward 1 while
        /// selected and toward 0 otherwise, so growing or shrinking takes two updates. The select
        /// sound plays when an item is selected while its Value is still 0, which is the first
        /// update after it becomes selected from rest.
        /// </summary>
        void MainMenuOnUpdate(object sender, MenuItemEventArgs e)
        {
            float speed = 0.5f;
            if (!(sender is MenuItem))
                return;

            MenuItem mItem = (MenuItem)sender;
            if (mItem.status == MENUITEMSTATUS.Selected && mItem.Value == 0)
            {
                AGSound.PlaySoundSimple("Select");
            }

            if (mItem.status == MENUITEMSTATUS.Selected)
            {
                mItem.Value += speed;
            }
            else
            {
                mItem.Value -= speed;
            }
            mItem.Value = MathHelper.Clamp(mItem.Value, 0, 1);
        }
        /// <summary>
        /// Pause page actions by item index, matching the layout built in MasterInitialize.
        /// </summary>
        void MainMenuOnClick(object sender, MenuItemEventArgs e)
        {
            switch(e.Index)
            {
                case 0:
                    // Exiting the manager closes the pause menu; MasterTick then sees it inactive
                    // and sets gameMode back to play.
                    e.menu.Manager.Exit();
                    break;
                case 1:
                    // Records this page as the exit page's parent so its item 1 can come back
                    // here.
                    e.menu.Manager.menus["Exit"].ParentMenu = e.menu;
                    e.menu.Manager.SetCurrent("Exit");
                    break;
                case 2:
                    // Steps of 0.1, not clamped in this method; MainMenuOnDraw rounds volume times
                    // 10 to count filled bar segments.
                    AGSound.masterVolume -= 0.1f;
                    break;
                case 3:
                    AGSound.masterVolume += 0.1f;
                    break;
                case 4:
                    // Same cycle as the F key in MasterTick.
                    fullscreen++;
                    if (fullscreen > 2)
                        fullscreen = 0;
                    DoFullscreenChanges();
                    break;
                case 5:
                    AGInput.mouseEmulation = !AGInput.mouseEmulation;
                    break;
                case 6:
                    // Any volume above 0.5 mutes the music and anything at or below 0.5 sets it to
                    // full, so repeated clicks toggle on and off.
                    if (AGSound.bgmVolume > 0.5f)
                        AGSound.bgmVolume = 0f;
                    else
                        AGSound.bgmVolume = 1f;
                    break;
            }
            AGSound.PlaySoundSimple("Click");
        }
        /// <summary>
        /// Draws the page background, then the ten-segment volume bar between the minus and plus
        /// buttons.
        /// </summary>
        void MainMenuOnDraw(object sender, EventArgs e)
        {
            if (!(sender is Menu))
                return;
            menuBackground.DrawGui(Point.Zero, color: new Color(255,255,255,(int)(255*((Menu)sender).Value)));

            int smol = 22;
            int amount = 7;
            // Segment a sits at x = 128 + 11 + 1 + 7a, y = 64, so the bar spans x 140 to 203,
            // right of minus (x 117-138) and left of plus (x 210). Segment a is empty once a >=
            // round(volume * 10): at 0.7, segments 0-6 are full and 7-9 empty. Rounding stops
            // float drift from 0.1 steps, such as 0.6999999, from changing the count.
            for (int a = 0; a < 10; a++)
            {
                int id = 0;
                if (a >= Math.Round(AGSound.masterVolume * 10))
                    id = 1;
                volumeBar.DrawGui(new Point(viewDimensions.X/2+smol/2, 50+12) + new Point(a * amount + 1, 2), id);
            }

        }
        /// <summary>
        /// Same sizing and fading as the title buttons. Labels are taken from current settings at
        /// draw time: items 2 and 3 pass the minus and plus sprites, and item 4 names the current
        /// fullscreen mode.
        /// </summary>
        void MainMenuOnItemDraw(object sender, MenuItemEventArgs e)
        {
            int diameter = 2;
            if (!(sender is MenuItem))
                return;

            MenuItem mItem = (MenuItem)sender;
            Color color = Color.White;
            Color identifierBlend = Color.White;
            Color blend = blendBackground;
            Sprite icon = button;
            if (mItem.status == MENUITEMSTATUS.Selected)
            {
                icon = buttonLit;
            }
            color.A = (byte)(255 * e.menu.Value);
            identifierBlend.A = (byte)(255 * e.menu.Value);
            blend.A = (byte)(255 * e.menu.Value);
            Rectangle totalArea = new Rectangle(e.menu.Bounds.Location + mItem.Bounds.Location, mItem.Bounds.Size);
            totalArea.Inflate((int)(diameter * mItem.Value), (int)(diameter * mItem.Value));
            object id = null;
            switch(e.Index)
            {
                case 0:
                    id = "return";
                    break;
                case 1:
                    id = "exit";
                    break;
                case 2:
                    id = minus;
                    break;
                case 3:
                    id = plus;
                    break;
                case 4:
                    // Read on every draw, so the label changes as soon as F or a click changes the
                    // mode.
                    switch(fullscreen)
                    {
                        case 0:
                            id = "windowed";
                            break;
                        case 1:
                            id = "borderless";
                            break;
                        case 2:
                            id = "fullscreen";
                            break;
                    }
                    break;
                case 5:
                    if (AGInput.mouseEmulation)
                        id = "switch mouse";
                    else
                        id = "switch mouse";
                    break;
                case 6:
                    id = "toggle bgm";
                    break;
            }
            DrawButton(icon, totalArea, color, id, identifierBlend,true, blend);
        }
        /// <summary>
        /// Loads all content. Mouse emulation starts on and a crosshair cursor is set. The font is
        /// assembled by hand from an 8 by 8 glyph strip rather than loaded as a compiled font.
        /// </summary>
        protected override void MasterLoadContent()
        {
            AGInput.mouseEmulation = true;
            cursor = new Sprite("Sprites/Crosshair", new Point(4),1,1,false);

            int width = 8;
            int height = 8;
            Texture2D fontSheet = Content.Load<Texture2D>("Sprites/FontSpriteNew");
            // fontCharacters is the glyph order in the sheet, with glyph b at x = 8b;
            // fontCharactersText lists the characters the font accepts, in upper and lower case.
            string fontCharacters = "abcdefghijklmnopqrstuvwxyz0123456789.!?:/";
            string fontCharactersText = "!./0123456789:?ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            string fCT = "";
            // A selection sort: each pass removes the smallest remaining character and appends it
            // to fCT, so fCT is in ascending code order however the string above is written. With
            // space (code 32) added first below, the list given to SpriteFont stays ascending.
            while (fontCharactersText.Length > 0)
            {
                char lowestChar = fontCharactersText.Min();
                for (int a = 0; a <  fontCharactersText.Length; a++)
                {
                    if (fontCharactersText[a] == lowestChar)
                    {
                        fontCharactersText = fontCharactersText.Remove(a,1);
                        fCT += lowestChar;
                        break;
                    }
                }
            }
            List<char> text = new List<char>();
            List<Rectangle> source = new List<Rectangle>();
            List<Rectangle> bounding = new List<Rectangle>();
            List<Vector3> offset = new List<Vector3>();
            // Space gets an empty source rectangle but an 8-pixel box and advance, so it draws as
            // a blank gap.
            text.Add(' ');
            source.Add(new Rectangle(0, 0, 0, 0));
            bounding.Add(new Rectangle(0, 0, width, height));
            offset.Add(new Vector3(0, width, 0));
            for (int a = 0; a < fCT.Length; a++)
            {
                char c = fCT[a];
                text.Add(c);
                // Each character is matched, after lowering, to its index in fontCharacters, so
                // 'C' and 'c' both use b = 2 and source (16, 0, 8, 8). Every character in
                // fontCharactersText needs its lowercase form in fontCharacters exactly once, or
                // source falls out of step with text.
                for (int b = 0; b < fontCharacters.Length; b++)
                {
                    if (c.ToString().ToLower()[0] == fontCharacters[b])
                    {
                        source.Add(new Rectangle(width * b, 0, width, height));
                    }
                }
                bounding.Add(new Rectangle(0, 0, width, height));
                // Kerning (0, 8, 0): no left or right bearing and an 8-pixel glyph width.
                offset.Add(new Vector3(0, width, 0));
            }
            // Line spacing 11, 1 pixel between glyphs, and '.' is drawn for any character not in
            // the list.
            font = new SpriteFont(fontSheet, source, bounding, text, 11, 1, offset, '.');
            defaultFont = font;
            // Slots 0-5 line up with the ObSlope(0) to ObSlope(5) variants that
            // GameObjectFromIndex creates for indices 10-15.
            ObSlope.sprites[0] = new Sprite("Sprites/SlopeBottom", Point.Zero, 1, 1, false);
            ObSlope.sprites[1] = new Sprite("Sprites/SlopeBottomReverse", Point.Zero, 1, 1, false);
            ObSlope.sprites[2] = new Sprite("Sprites/SlopeTop", Point.Zero, 1, 1, false);
            ObSlope.sprites[3] = new Sprite("Sprites/SlopeTopReverse", Point.Zero, 1, 1, false);
            ObSlope.sprites[4] = new Sprite("Sprites/Slant", Point.Zero, 1, 1, false);
            ObSlope.sprites[5] = new Sprite("Sprites/SlantReverse", Point.Zero, 1, 1, false);

            ObCoin.masterSprite = new Sprite("Sprites/Coin", Point.Zero,8,8,false);

            coinAnimation.AddAnimation("def", 0.15f, new Sprite("Sprites/Coin2", Point.Zero, 8,8, false), true);
            ObSave.staticSprite = new Sprite("Sprites/save", Point.Zero, 1,1,false);
            ObSave.staticAnimation = new Sprite("Sprites/save-sheet", Point.Zero, 9, 9,false);
            ObSpike.master = new Sprite("Sprites/spikes", Point.Zero,4,4,false);

            menuBackground = new Sprite("Sprites/PauseScreenEmpty", Point.Zero);
            exitBackground = new Sprite("Sprites/PauseScreenDiana", Point.Zero);
            titleBackground = new Sprite("Sprites/Title", Point.Zero);
            logo = new Sprite("Sprites/Logo", Point.Zero, 6, 1,false);
            badEndBackground = new Sprite("Sprites/BadEnd", Point.Zero);
            goodEndBackground = new Sprite("Sprites/GoodEnd", Point.Zero);
            thank = new Sprite("Sprites/tfp", Point.Zero);

            pixel = new Sprite("Sprites/Pixel", Point.Zero);
            square = new Sprite("Sprites/square", Point.Zero,1,1,true);

            button = new Sprite("Sprites/Button", Point.Zero,9,3,false);
            buttonLit = new Sprite("Sprites/ButtonLit", Point.Zero,9,3,false);

            plus = new Sprite("Sprites/plus", Point.Zero);
            minus = new Sprite("Sprites/minus", Point.Zero);

            volumeBar = new Sprite("Sprites/VolumeBar", Point.Zero,2,2,false);

            sparkleCross = new Sprite("Sprites/sparkleCross", new Point(2,2), 5,5,false);
            sparkleStraight = new Sprite("Sprites/sparkleStraight", new Point(2, 2), 5, 5, false);

            // Each sound is registered under a name with its own base volume; the name is the key
            // that PlaySoundSimple looks up, as the menus do with "Select" and "Click".
            AGSound.AddSound("Coin", Content.Load<SoundEffect>("Sound/coin"), 0.36f);
            AGSound.AddSound("Extend", Content.Load<SoundEffect>("Sound/hook2"), 0.3f);
            AGSound.AddSound("Retract", Content.Load<SoundEffect>("Sound/hook1"), 0.3f);
            AGSound.AddSound("Footstep", Content.Load<SoundEffect>("Sound/footstep 2"), 0.3f);
            AGSound.AddSound("Jump", Content.Load<SoundEffect>("Sound/Jump"), 0.3f);
            AGSound.AddSound("Enemy Hit", Content.Load<SoundEffect>("Sound/hit_enemy"), 0.3f);
            AGSound.AddSound("Save", Content.Load<SoundEffect>("Sound/save"), 0.3f);
            AGSound.AddSound("Select", Content.Load<SoundEffect>("Sound/select"), 0.2f);
            AGSound.AddSound("Click", Content.Load<SoundEffect>("Sound/click"), 0.25f);
            AGSound.AddSound("Pfff", Content.Load<SoundEffect>("Sound/pfff 2"), 0.5f);
            AGSound.AddSound("Pop", Content.Load<SoundEffect>("Sound/pop"), 0.6f);
            AGSound.AddSound("Ouch", Content.Load<SoundEffect>("Sound/ouch"), 0.8f);
            AGSound.AddSound("Creeptalk", Content.Load<SoundEffect>("Sound/speech"), 0.3f);
            AGSound.AddSound("Diaspeak", Content.Load<SoundEffect>("Sound/diaspeak"), 0.3f);
            AGSound.AddSound("HookPickup", Content.Load<SoundEffect>("Sound/pickupHook"), 0.3f);
            // Music is registered on its own; pause item 6 toggles bgmVolume.
            AGSound.AddBGM("bgm", Content.Load<SoundEffect>("Sound/bgmN"), 0.75f);
        }
        #endregion
        #region Misc
        /// <summary>
        /// Draws outlined text in world space, in this order: six white copies around the text, a
        /// black copy one pixel right, then the fill in the foreground palette colour. The result
        /// is a white outline around a black-shadowed fill. alpha scales every colour's alpha, e.g.
        /// 0.5 gives 127.
        /// </summary>
        public static void DrawText(string text, Point position, int layer = -1, float alpha = 1f)
        {
            Color c = Color.White;
            Color c2 = Color.Black;
            Color c3 = blendForeground;

            c.A = (byte)(c.A * alpha);
            c2.A = (byte)(c2.A * alpha);
            c3.A = (byte)(c3.A * alpha);

            DrawString.Draw(text, position + new Point(1, -1), font, layer, c);
            DrawString.Draw(text, position + new Point(1, 1), font, layer, c);
            DrawString.Draw(text, position + new Point(0, -1), font, layer, c);
            DrawString.Draw(text, position + new Point(0, 1), font, layer, c);
            DrawString.Draw(text, position + new Point(2, 0), font, layer, c);
            DrawString.Draw(text, position + new Point(-1, 0), font, layer, c);
            DrawString.Draw(text, position + new Point(1, 0), font, layer, c2);
            DrawString.Draw(text, position, font, layer, c3);
        }
        /// <summary>
        /// GUI-space version of DrawText, always on layer -1.
        /// </summary>
        public static void DrawTextGui(string text, Point position, float alpha = 1f)
        {
            Color c = Color.White;
            Color c2 = Color.Black;
            Color c3 = blendForeground;

            c.A = (byte)(c.A * alpha);
            c2.A = (byte)(c2.A * alpha);
            c3.A = (byte)(c3.A * alpha);

            DrawString.DrawGui(text, position + new Point(1, -1), font, -1, c);
            DrawString.DrawGui(text, position + new Point(1, 1), font, -1, c);
            DrawString.DrawGui(text, position + new Point(0, -1), font, -1, c);
            DrawString.DrawGui(text, position + new Point(0, 1), font, -1, c);
            DrawString.DrawGui(text, position + new Point(2, 0), font, -1, c);
            DrawString.DrawGui(text, position + new Point(-1, 0), font, -1, c);
            DrawString.DrawGui(text, position + new Point(1, 0), font, -1, c2);
            DrawString.DrawGui(text, position, font, -1, c3);
        }
        #endregion
        #region Buttons
        /// <summary>
        /// Builds a button rectangle around a centre point and passes it to the rectangle overload.
        /// It starts at twice the sprite frame, the smallest size that overload will draw. A string
        /// or sprite identifier grows it by half its size per side so the whole label fits;
        /// inflation adds more. A 40 by 8 label on a w by h frame gives (2w+40) by (2h+8).
        /// </summary>
        public static void DrawButton(Sprite buttonSprite, Point center, int inflation = 0, Color? blend = null, object identifier = null, Color? identifierBlend = null, bool doShadow = false, Color? shadowBlend = null)
        {
            Rectangle total = new Rectangle(center - new Point(buttonSprite.width, buttonSprite.height), new Point(buttonSprite.width * 2, buttonSprite.height * 2));
            if (identifier is string)
            {
                Vector2 idsize = font.MeasureString((string)identifier);
                total.Inflate(idsize.X / 2, idsize.Y / 2);
            }
            if (identifier is Sprite)
            {
                total.Inflate(((Sprite)identifier).width / 2, ((Sprite)identifier).height / 2);
            }
            total.Inflate(inflation, inflation);
            DrawButton(buttonSprite, total, blend,identifier,identifierBlend,doShadow,shadowBlend);
        }
        /// <summary>
        /// Draws a nine-slice button on the GUI layer with an optional centred label; colours left
        /// null fall back to white.
        /// </summary>
        public static void DrawButton(Sprite buttonSprite, Rectangle area, Color? blend = null, object identifier = null, Color? identifierBlend = null, bool doShadow = false, Color? shadowBlend = null)
        {
            Color blend2 = Color.White;
            if (blend.HasValue)
            {
                blend2 = blend.Value;
            }

            Color identifierBlend2 = Color.White;
            if (identifierBlend.HasValue)
            {
                identifierBlend2 = identifierBlend.Value;
            }

            Color shadowBlend2 = Color.White;
            if(shadowBlend.HasValue)
            {
                shadowBlend2 = shadowBlend.Value;
            }

            // Below twice the frame size the corners would overlap, so nothing is drawn, label
            // included.
            if (area.Width < buttonSprite.width * 2 || area.Height < buttonSprite.height * 2)
                return;

            //draw mid horizontal
            buttonSprite.DrawRectangleGui(area.Location + new Point(buttonSprite.width, 0), area.Location + new Point(area.Width - buttonSprite.width, buttonSprite.height), 1, -1, blend2);
            // Frames 1 and 7 span the gap between the corners, area width minus two frame widths;
            // frames 3 and 5 below span the height the same way.
            buttonSprite.DrawRectangleGui(area.Location + new Point(buttonSprite.width, area.Height - buttonSprite.height), area.Location + new Point(area.Width - buttonSprite.width, area.Height), 7, -1, blend2);

            //draw mid vertical
            buttonSprite.DrawRectangleGui(area.Location + new Point(0, buttonSprite.height), area.Location + new Point(buttonSprite.width, area.Height - buttonSprite.height), 3, -1, blend2);
            buttonSprite.DrawRectangleGui(area.Location + new Point(area.Width - buttonSprite.width, buttonSprite.height), area.Location + new Point(area.Width, area.Height - buttonSprite.height), 5, -1, blend2);


            //draw mid
            buttonSprite.DrawRectangleGui(area.Location + new Point(buttonSprite.width, buttonSprite.height), area.Location + new Point(area.Width - buttonSprite.width, area.Height - buttonSprite.height), 4, -1, blend2);

            //draw corners
            buttonSprite.DrawGui(area.Location, 0, -1, blend2);
            buttonSprite.DrawGui(area.Location + new Point(area.Width - buttonSprite.width, 0), 2, -1, blend2);
            buttonSprite.DrawGui(area.Location + new Point(0, area.Height - buttonSprite.height), 6, -1, blend2);
            buttonSprite.DrawGui(area.Location + new Point(area.Width - buttonSprite.width, area.Height - buttonSprite.height), 8, -1, blend2);

            //draw identifier

            if (identifier is string)
            {
                string id = (string)identifier;
                Vector2 idsize = font.MeasureString(id);
                // The label is centred using integer halves; the shadow is one pixel to the right,
                // and both are lowered by one pixel.
                if(doShadow)
                    DrawString.DrawGui(id, new Point(area.X + area.Width / 2 - (int)idsize.X / 2 + 1, area.Y + area.Height / 2 - (int)idsize.Y / 2 + 1), font, -1, shadowBlend2);
                DrawString.DrawGui(id, new Point(area.X + area.Width / 2 - (int)idsize.X / 2, area.Y + area.Height / 2 - (int)idsize.Y / 2 + 1), font, -1, identifierBlend2);
            }

            if (identifier is Sprite)
            {
                Sprite id = (Sprite)identifier;
                Point idSizeS = new Point(id.width, id.height);
                // Sprite labels add GetOrigin to the centred point to allow for the sprite's
                // origin; the shadow is one pixel to the right.
                if(doShadow)
                    id.DrawGui(new Point(area.X + area.Width / 2 - idSizeS.X / 2 + 1, area.Y + area.Height / 2 - idSizeS.Y / 2) + id.GetOrigin(), color: shadowBlend2);
                id.DrawGui(new Point(area.X + area.Width / 2 - idSizeS.X / 2, area.Y + area.Height / 2 - idSizeS.Y / 2) + id.GetOrigin(), color: identifierBlend2);
            }
        }
        #endregion
        #region Update
        protected override void MasterUnloadContent()
        {
            
        }
        /// <summary>
        /// Holding V turns vertical sync on; DoFullscreenChanges turns it off again in modes 0 and
        /// 1.
        /// </summary>
        protected override void MasterUpdate(GameTime gameTime)
        {
            if (AGInput.KeyDown(Keys.V))
            {
                graphics.SynchronizeWithVerticalRetrace = true;
                graphics.ApplyChanges();
            }
        }
        /// <summary>
        /// One logic tick. It returns true only in play before the ending; every other path returns
        /// false.
        /// </summary>
        protected override bool MasterTick(GameTime gameTime)
        {
            // Shared coin counter cycling through 0 to 120, 121 values.
            ObCoin.ct++;
            if (ObCoin.ct > 120)
                ObCoin.ct = 0;

            // F and M work in every mode, including title and pause.
            if (AGInput.KeyPressed(Keys.F))
            {
                fullscreen++;
                if (fullscreen > 2)
                    fullscreen = 0;
                DoFullscreenChanges();
            }
            if (AGInput.KeyPressed(Keys.M))
            {
                AGInput.mouseEmulation = !AGInput.mouseEmulation;
            }
            if(gameMode == GAMEMODE.play && !hasEnded)
            {
                // In play, each tick adds a new outline after-effect to the camera over the
                // Instances and TopObjectLayer layers, with InstanceParticles as a further
                // argument, then updates messages.
                gameCamera.layerAfterEffects.Add(new AfterEffectLayersOutline(new Layer[]{
                    Room.current.GetLayerByName("Instances"),
                    Room.current.GetLayerByName("TopObjectLayer")
                }, Color.White, Room.current.GetLayerByName("InstanceParticles")));
                Message.Update();
            }
            // Pause is checked before the pause block below, so the pause manager gets its first
            // Update on the same tick it starts.
            if (AGInput.ButtonPressed("Pause") && gameMode == GAMEMODE.play && !hasEnded)
            {
                pauseMenuManager.Start();
                gameMode = GAMEMODE.pause;
            }
            if (gameMode == GAMEMODE.title)
            {
                // The title manager going inactive, after item 0 is clicked, is the only way this
                // method leaves title mode.
                if (titleMenuManager.active)
                    titleMenuManager.Update();
                else
                    gameMode = GAMEMODE.play;
            }

            // While paused, the GUI gets a colour swap each tick: column 0 holds source colours
            // and column 1 their replacements. The intro pair maps to the current palette pair,
            // and the fixed third colour maps to the current foreground lightened 30% toward
            // white.
            if (gameMode == GAMEMODE.pause)
            {
                Color[,] replace = new Color[3,2];
                replace[0, 0] = blendIntroBackground;
                replace[0, 1] = blendBackground;

                replace[1, 0] = blendIntroForeground;
                replace[1, 1] = blendForeground;

                replace[2, 0] = new Color(201,89,98);
                replace[2, 1] = Color.Lerp(blendForeground,Color.White,0.3f);
                guiLayer.afterEffectsSprites.Add(new AfterEffectReplaceAdjustAlpha(replace));
                // Item 0 exits the pause manager; the next tick finds it inactive and returns to
                // play.
                if (pauseMenuManager.active)
                    pauseMenuManager.Update();
                else
                    gameMode = GAMEMODE.play;
            }

            ((LayerTile)Room.current.GetLayerByName("Background")).tint = blendBackground;
            ((LayerTile)Room.current.GetLayerByName("Collision")).tint = blendForeground;

            // While transitioning the counter runs to start + mid and the world stays frozen by
            // returning false. On the tick it passes start + mid, gameMode becomes play and the
            // uncovering phase keeps counting in the block below.
            if (gameMode == GAMEMODE.transitioning)
            {
                transition++;
                if (transition > transitionStart + transitionMid)
                    gameMode = GAMEMODE.play;
                return false;
            }

            // Uncovering continues in any mode. Trace for DoFade(30, 5, 20): ticks 1-35 are
            // transitioning, at 36 the mode becomes play, 37-55 count on, and at 56 the counter
            // resets to -1.
            if (transition >= 0)
            {
                transition++;
                if (transition > transitionStart + transitionMid + transitionEnd)
                    transition = -1;
            }

            if (gameMode == GAMEMODE.play && !hasEnded)
                return true;

            // Ending input waits until no fade is running and KeyPressed() reports true. The first
            // press fades to black and moves to the thank image; the next press after that fade
            // closes the game.
            if(hasEnded && transition < 0 && AGInput.KeyPressed())
            {
                switch(endingValue)
                {
                    case 0:
                        DoFade(30,5,20,Color.Black);
                        endingValue = 1;
                        break;
                    case 1:
                        Exit();
                        break;
                }
            }
            return false;
        }
        /// <summary>
        /// Starts a timed fade: start ticks to cover the screen in backgroundColor, stay ticks
        /// covered, end ticks to uncover. screen is built from the camera render target, and
        /// MasterDraw shows it under the overlay while transitioning. Whatever the mode before,
        /// MasterTick sets play when the covered phase ends, though hasEnded still keeps the ending
        /// active.
        /// </summary>
        public static void DoFade(int start, int stay, int end, Color backgroundColor)
        {
            gameMode = GAMEMODE.transitioning;
            transitionStart = start;
            transitionMid = stay;
            transitionEnd = end;
            transitionColor = backgroundColor;
            transition = 0;
            screen = new Sprite(AGTalvitia.talvitia.gameCamera.renderTarget, "screen", Point.Zero);
        }
        /// <summary>
        /// Applies the fullscreen setting with a single ApplyChanges at the end. Mode 0 uses a 256
        /// by 192 window centred on the desktop, placed at (832, 444) on a 1920 by 1080 display.
        /// Modes 1 and 2 use the display size, and only mode 2 is exclusive with vsync on.
        /// </summary>
        private void DoFullscreenChanges()
        {
            switch (fullscreen)
            {
                case 0:
                    Window.IsBorderless = false;
                    graphics.PreferredBackBufferWidth = screenWidth;
                    graphics.PreferredBackBufferHeight = screenHeight;
                    graphics.IsFullScreen = false;
                    graphics.SynchronizeWithVerticalRetrace = false;
                    Window.Position = new Point(GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width / 2 - screenWidth / 2, GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height / 2 - screenHeight / 2);
                    break;
                case 1:
                    Window.IsBorderless = true;
                    Window.Position = Point.Zero;
                    graphics.PreferredBackBufferWidth = GraphicsDevice.DisplayMode.Width;
                    graphics.PreferredBackBufferHeight = GraphicsDevice.DisplayMode.Height;
                    graphics.IsFullScreen = false;
                    graphics.SynchronizeWithVerticalRetrace = false;
                    break;
                case 2:
                    graphics.PreferredBackBufferWidth = GraphicsDevice.DisplayMode.Width;
                    graphics.PreferredBackBufferHeight = GraphicsDevice.DisplayMode.Height;
                    graphics.IsFullScreen = true;
                    graphics.SynchronizeWithVerticalRetrace = true;
                    break;
            }
            graphics.ApplyChanges();
        }
        /// <summary>
        /// Menus draw whenever active, then the ending image, then the fade. It returns true and
        /// shows room layers only in play before the ending; otherwise every room layer is hidden,
        /// so title, pause, transitions and the ending show only GUI drawing.
        /// </summary>
        protected override bool MasterDraw(GameTime gameTime)
        {
            if (pauseMenuManager.active)
                pauseMenuManager.Draw();
            if (titleMenuManager.active)
                titleMenuManager.Draw();
            if(hasEnded)
            {
                if (endingValue == 0)
                {
                    if (doGoodEnd)
                        goodEndBackground.DrawGui(Point.Zero);
                    else
                        badEndBackground.DrawGui(Point.Zero);
                }
                if (endingValue == 1)
                    thank.DrawGui(Point.Zero);
            }
            if (transition >= 0)
            {
                // While transitioning, screen is drawn first so it stays visible behind the
                // overlay through the covering phase; once the mode returns to play, whatever else
                // is drawn this frame shows through instead.
                if (gameMode == GAMEMODE.transitioning)
                    screen.DrawGui(Point.Zero);

                // Alpha is transition / start while covering, 1 through the held phase, then 1 -
                // (transition - start - mid) / end. With (30, 5, 20): tick 15 gives 0.5, tick 33
                // gives 1, tick 45 gives 0.5 and tick 55 gives 0.
                float alpha = (float)transition / (float)transitionStart;
                if (transition > transitionStart)
                    alpha = 1f;
                if (transition > transitionStart + transitionMid)
                    alpha = 1f - (float)(transition - transitionStart - transitionMid) / (float)transitionEnd;
                Color c = transitionColor;
                c.A = (byte)(transitionColor.A * alpha);
                pixel.DrawRectangleGui(Point.Zero, AGTalvitia.talvitia.gameCamera.resolution, color: c);
            }
            if(gameMode == GAMEMODE.play && !hasEnded)
            {
                // Layers are made visible again every frame in play because every other mode hides
                // them below.
                foreach (Layer layer in Room.current.layers)
                {
                    layer.visible = true;
                }
                Message.Draw();
                return true;
            }
            foreach (Layer layer in Room.current.layers)
            {
                layer.visible = false;
            }
            return false;
        }
        #endregion
        #region GameObjects
        /// <summary>
        /// Builds the two rooms from compiled level content; the Room objects are not stored here.
        /// </summary>
        protected override void LoadRooms()
        {
            new Room(Content.Load<PipeLevel>("Levels/RoomIntro"));
            new Room(Content.Load<PipeLevel>("Levels/RoomMain"));
        }
        /// <summary>
        /// Maps level object indices to objects: 0-6 give ObPlayer, ObSave, ObUnhookable,
        /// ObBackground, ObPickupHookshot and two ObBat variants; 10-15 give ObSlope 0-5; 20 gives
        /// ObSmol; 101-104 give the four triggers; 111-112 the gates; 151-154 ObSpike 0-3; 201-212
        /// ObCoin with variant index - 201. Unlisted indices get a plain GameObject, so the result
        /// is never null.
        /// </summary>
        public override GameObject GameObjectFromIndex(int index)
        {
            GameObject gameObject = null;
            switch (index)
            {
                case 0:
                    gameObject = new ObPlayer();
                    break;
                case 1:
                    gameObject = new ObSave();
                    break;
                case 2:
                    gameObject = new ObUnhookable();
                    break;
                case 3:
                    gameObject = new ObBackground();
                    break;
                case 4:
                    gameObject = new ObPickupHookshot();
                    break;
                case 5:
                    gameObject = new ObBat(0);
                    break;
                case 6:
                    gameObject = new ObBat(1);
                    break;
                case 10:
                    gameObject = new ObSlope(0);
                    break;
                case 11:
                    gameObject = new ObSlope(1);
                    break;
                case 12:
                    gameObject = new ObSlope(2);
                    break;
                case 13:
                    gameObject = new ObSlope(3);
                    break;
                case 14:
                    gameObject = new ObSlope(4);
                    break;
                case 15:
                    gameObject = new ObSlope(5);
                    break;
                case 20:
                    gameObject = new ObSmol();
                    break;
                case 101:
                    gameObject = new ObMusicTrigger();
                    break;
                case 102:
                    gameObject = new ObColorTrigger();
                    break;
                case 103:
                    gameObject = new ObTextTrigger();
                    break;
                case 104:
                    gameObject = new ObTeleportTrigger();
                    break;
                case 111:
                    gameObject = new ObGateTrue();
                    break;
                case 112:
                    gameObject = new ObGate();
                    break;
                case 151:
                    gameObject = new ObSpike(0);
                    break;
                case 152:
                    gameObject = new ObSpike(1);
                    break;
                case 153:
                    gameObject = new ObSpike(2);
                    break;
                case 154:
                    gameObject = new ObSpike(3);
                    break;
                case 201:
                    gameObject = new ObCoin(0);
                    break;
                case 202:
                    gameObject = new ObCoin(1);
                    break;
                case 203:
                    gameObject = new ObCoin(2);
                    break;
                case 204:
                    gameObject = new ObCoin(3);
                    break;
                case 205:
                    gameObject = new ObCoin(4);
                    break;
                case 206:
                    gameObject = new ObCoin(5);
                    break;
                case 207:
                    gameObject = new ObCoin(6);
                    break;
                case 208:
                    gameObject = new ObCoin(7);
                    break;
                case 209:
                    gameObject = new ObCoin(8);
                    break;
                case 210:
                    gameObject = new ObCoin(9);
                    break;
                case 211:
                    gameObject = new ObCoin(10);
                    break;
                case 212:
                    gameObject = new ObCoin(11);
                    break;
            }
            if (gameObject == null)
                gameObject = new GameObject();
            return gameObject;
        }
        #endregion
    }
}
