/*
 * Program entry point: builds the GamemanHooker game, runs its loop until it exits, and disposes
 * it when the using block ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Talvitia;

namespace Hooker
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            using (GamemanHooker game = new GamemanHooker())
            {
                game.Run();
            }
        }
    }
}
