using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using Hooker;
using Microsoft.Xna.Framework;

namespace Game.Tests
{
    /// <summary>
    /// Runs one scenario of Scenarios in a fresh process, with the game started as Program.Main
    /// starts it. The scenario steps once a frame from a game component and drives the window
    /// with xdotool.
    /// </summary>
    static class Program
    {
        public static int Main(string[] args)
        {
            MethodInfo method = typeof(Scenarios).GetMethod(args[0]);
            using (GamemanHooker game = new GamemanHooker())
            {
                Driver driver = new Driver(game);
                driver.steps = (IEnumerator)method.Invoke(null, new object[] { driver });
                game.Components.Add(driver);
                game.Run();
                if (driver.error != null)
                {
                    Console.Error.WriteLine(driver.error);
                    return 1;
                }
                // A scenario that closes the game through its own menu ends there.
                if (!driver.finished && !driver.closing)
                {
                    Console.Error.WriteLine("the game closed before the scenario finished");
                    return 1;
                }
                return 0;
            }
        }
    }

    class Driver : GameComponent
    {
        public IEnumerator steps;
        public Exception error;
        public bool finished;
        /// <summary>Set by a scenario whose next input should close the game.</summary>
        public bool closing;
        readonly GamemanHooker game;
        readonly Stopwatch clock = Stopwatch.StartNew();

        public Driver(GamemanHooker game) : base(game) { this.game = game; }

        public override void Update(GameTime gameTime)
        {
            if (finished || error != null)
                return;
            try
            {
                if (!steps.MoveNext())
                {
                    finished = true;
                    game.Exit();
                }
            }
            catch (Exception e)
            {
                error = e;
                game.Exit();
            }
        }

        public static void X(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
                p.WaitForExit();
        }

        /// <summary>Moves the pointer to a point of the 256x192 game view, as scaled into the window.</summary>
        public void MouseTo(int x, int y)
        {
            Rectangle w = game.Window.ClientBounds;
            Rectangle view = game.screenRectangle;
            float zoom = game.gameCamera.Zoom;
            X($"mousemove {w.X + view.X + (int)(x * zoom)} {w.Y + view.Y + (int)(y * zoom)}");
        }

        /// <summary>Waits until the condition holds, failing after the given seconds.</summary>
        public IEnumerable Until(Func<bool> condition, string what, double seconds = 10)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > end)
                    throw new TimeoutException("timed out waiting for: " + what);
                yield return null;
            }
        }

        public IEnumerable Wait(double seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            while (clock.Elapsed.TotalSeconds < end)
                yield return null;
        }

        /// <summary>Presses and releases a key, held long enough for a game tick to see it.</summary>
        public IEnumerable Key(string key)
        {
            X("keydown " + key);
            foreach (object o in Wait(0.1)) yield return o;
            X("keyup " + key);
            foreach (object o in Wait(0.1)) yield return o;
        }

        public IEnumerable Click(int x, int y)
        {
            MouseTo(x, y);
            foreach (object o in Wait(0.1)) yield return o;
            X("mousedown 1");
            foreach (object o in Wait(0.1)) yield return o;
            X("mouseup 1");
            foreach (object o in Wait(0.1)) yield return o;
        }

        /// <summary>Holds a key until the condition holds.</summary>
        public IEnumerable Hold(string key, Func<bool> condition, string what, double seconds = 10)
        {
            X("keydown " + key);
            try
            {
                foreach (object o in Until(condition, what, seconds)) yield return o;
            }
            finally
            {
                X("keyup " + key);
            }
        }
    }
}
