/*
 * Scenarios are found by name through reflection and run one frame at a time by the Driver. Each
 * public scenario is an iterator that yields null to wait a frame, and it ends the run with an
 * error by throwing or by failing an xunit assertion. Private helpers return lazy IEnumerable
 * parts that are joined with Seq, and Check slots an assertion in between them. Between steps the
 * code reads the game's static state directly, such as GamemanHooker, Room.current and AGSound.
 * Scenarios that should close the game set d.closing just before the last input, then throw if the
 * game is still running three seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Hooker;
using Microsoft.Xna.Framework;
using Talvitia;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Scenarios run by Program in a fresh game process, one a test. Screen points are in the
    /// 256x192 window: title Start (128,108) and Exit (128,135); pause return (64,108), exit
    /// (64,135), minus (128,73), plus (221,73), window mode (174,107); confirm Yes (128,108), No (128,135).
    /// </summary>
    static class Scenarios
    {
        /// <summary>
        /// This is evaluated again on every access, so the per-frame lambdas see the player of
        /// whatever room is current; it is null when there is no room or no player instance.
        /// </summary>
        static ObPlayer Player => Room.current?.InstanceGetFirst<ObPlayer>();

        /// <summary>
        /// Parts are drained in order. An iterator part such as Until, Wait or Hold does not press
        /// keys or start its deadline until Seq reaches it, so each timeout counts from that part's
        /// own turn.
        /// </summary>
        static IEnumerable Seq(params IEnumerable[] parts)
        {
            foreach (IEnumerable part in parts)
                foreach (object o in part)
                    yield return o;
        }

        /// <summary>Title to play: the mouse is switched from emulated to direct with M, then Start is clicked.</summary>
        static IEnumerable Play(Driver d)
        {
            // Both Until waits use the default ten seconds; the title must be idle before the key
            // and click, or the input could land while the menu is still animating.
            return Seq(
                d.Until(() => GamemanHooker.gameMode == GAMEMODE.title && GamemanHooker.titleMenuManager.current?.Status == MENUSTATUS.Idle, "title menu"),
                d.Key("m"),
                d.Click(128, 108),
                d.Until(() => GamemanHooker.gameMode == GAMEMODE.play && Player != null, "play mode"));
        }

        /// <summary>
        /// The direction is chosen once, from the player's position when this is called, so a
        /// player must already exist at that moment. For example, at X 2300 with a target of 2368,
        /// this holds d until X reaches 2368 or more. If the player is already at x, it takes the a
        /// branch, whose condition already holds, so the key is only tapped.
        /// </summary>
        static IEnumerable WalkTo(Driver d, int x)
        {
            return Player.position.X < x
                ? d.Hold("d", () => Player.position.X >= x, "walk right to " + x)
                : d.Hold("a", () => Player.position.X <= x, "walk left to " + x);
        }

        public static IEnumerator TitleStart(Driver d)
        {
            foreach (object o in Play(d)) yield return o;
            // Once play has started, the title menu manager must no longer be active.
            Assert.False(GamemanHooker.titleMenuManager.active);
        }

        public static IEnumerator TitleExit(Driver d)
        {
            foreach (object o in d.Until(() => GamemanHooker.titleMenuManager.current?.Status == MENUSTATUS.Idle, "title menu")) yield return o;
            foreach (object o in d.Key("m")) yield return o;
            // This is set before the click, so an exit that happens during the click's own waits
            // is still accepted by Program.
            d.closing = true;
            foreach (object o in d.Click(128, 135)) yield return o;
            // Exit closes the game, so the scenario only ends if the click did not.
            foreach (object o in d.Wait(3)) yield return o;
            throw new Exception("Exit did not close the game");
        }

        /// <summary>The pickup's trail copies fade linearly from their first alpha to nothing over their 20 updates.</summary>
        static IEnumerable TrailFades(Driver d)
        {
            // The private particle list of the room's first SplitEmitter is fetched once, when
            // this is called. The list object is kept, so later reads see the particles as they
            // are in that frame.
            var particles = (List<Particle>)typeof(ParticleEmitter).GetField("particles", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Room.current.InstanceGetFirst<SplitEmitter>());
            Particle trail = null;
            int start = 0;
            // The helper takes the brightest copy that is not pathed at age 1 and records its
            // alpha, then waits until age 11. At that age it expects start*(21-age)/20 within 3:
            // with a start of 200 at age 11, that gives 100, so any alpha from 97 to 103 passes.
            return Seq(
                d.Until(() => (trail = particles.Where(p => !(p is ParticlePathed) && p.age == 1).OrderByDescending(p => p.color.A).FirstOrDefault()) != null, "a trail copy"),
                Check(() => start = trail.color.A),
                d.Until(() => trail.age >= 11, "ten more updates"),
                Check(() => Assert.True(Math.Abs(trail.color.A - start * (21 - trail.age) / 20.0) <= 3, $"alpha {trail.color.A} of {start} at age {trail.age}")));
        }

        public static IEnumerator MoveJumpHook(Driver d)
        {
            foreach (object o in Play(d)) yield return o;
            // The floor height before walking is the reference point for the jump and landing
            // checks below.
            int startY = Player.position.Y;
            foreach (object o in d.Hold("d", () => GamemanHooker.triggers.hook, "hookshot pickup")) yield return o;
            foreach (object o in TrailFades(d)) yield return o;
            foreach (object o in WalkTo(d, 2368)) yield return o;
            Assert.True(GamemanHooker.triggers.hook, "hookshot picked up");
            foreach (object o in d.Hold("space", () => Player.position.Y < startY - 10, "jump")) yield return o;
            // Landing needs both the original height and zero vertical speed, so a frame that
            // merely passes through startY does not count.
            foreach (object o in d.Until(() => Player.position.Y == startY && Player.velocity.Y == 0, "landing")) yield return o;
            // Aim straight up at the collision tiles 96 px above the floor.
            Point aim = Player.position - AGTalvitia.talvitia.gameCamera.position - new Point(0, 60);
            // World position minus camera position gives a point in the game view; MouseTo then
            // scales it by zoom into window pixels.
            foreach (object o in d.Click(aim.X, aim.Y)) yield return o;
            foreach (object o in d.Until(() => Player.position.Y < startY - 40, "pulled up by the hook", 3)) yield return o;
        }

        public static IEnumerator CoinSaveDie(Driver d)
        {
            foreach (object o in Play(d)) yield return o;
            foreach (object o in WalkTo(d, 2408)) yield return o;
            // Walking to 2408 collects coin 0 into tempCoins at once; coins[0] is only updated
            // once the save happens.
            Assert.Equal(1, GamemanHooker.tempCoins[0]);
            foreach (object o in d.Until(() => GamemanHooker.coins[0] == 1, "saved")) yield return o;
            Assert.Equal(new Vector2(2408, 2336), GamemanHooker.respawn);
            // The player keeps walking right until respawnt turns positive, which marks the death;
            // it returns to zero once the respawn is done.
            foreach (object o in d.Hold("d", () => Player.respawnt > 0, "death on the spikes")) yield return o;
            foreach (object o in d.Until(() => Player.respawnt == 0, "respawn")) yield return o;
            Assert.Equal(new Point(2408, 2336), Player.position);
            // The coin counted before the save survives the death.
            Assert.Equal(1, GamemanHooker.tempCoins[0]);
        }

        public static IEnumerator Triggers(Driver d)
        {
            foreach (object o in Play(d)) yield return o;
            // Holding stops as soon as a track name is set; bgmPlaying is then checked separately.
            foreach (object o in d.Hold("d", () => AGSound.currentTrackName != null, "music trigger")) yield return o;
            Assert.True(AGSound.bgmPlaying, "the music starts at its trigger");
            foreach (object o in WalkTo(d, 2300)) yield return o;
            Assert.True(ObTextTrigger.triggers[0]);
            Assert.Equal("bgm", AGSound.currentTrackName);
            Assert.Equal(GamemanHooker.blendCaveForeground, GamemanHooker.blendForeground);
            // A persistent instance made on the default layer (-1) goes along to the new room.
            GameObject kept = Room.current.InstanceCreate<GameObject>(2300, 2336);
            // Without persist, the instance would not be expected in the next room's instance
            // list.
            kept.persist = true;
            foreach (object o in d.Hold("a", () => Room.GetCurrentIndex() == 1, "teleport to RoomMain")) yield return o;
            foreach (object o in d.Until(() => Player.position == new Point(2200, 2336), "arrival in RoomMain")) yield return o;
            Assert.Equal("RoomMain", Room.current.name);
            Assert.Equal(Room.current.defaultSpriteLayer, kept.layer);
            Assert.Contains(kept, Room.current.instances);
        }

        public static IEnumerator PauseMenu(Driver d)
        {
            foreach (object o in Play(d)) yield return o;
            foreach (object o in d.Key("Escape")) yield return o;
            Assert.Equal(GAMEMODE.pause, GamemanHooker.gameMode);
            foreach (object o in d.Until(() => GamemanHooker.pauseMenuManager.current.Status == MENUSTATUS.Idle, "pause menu")) yield return o;
            float volume = AGSound.masterVolume;
            foreach (object o in d.Click(128, 73)) yield return o;
            Assert.True(AGSound.masterVolume < volume, "volume down");
            foreach (object o in d.Click(221, 73)) yield return o;
            // A minus click followed by a plus click must restore the starting volume to three
            // decimal places.
            Assert.Equal(volume, AGSound.masterVolume, 3);
            foreach (object o in d.Click(174, 107)) yield return o;
            Assert.True(AGTalvitia.talvitia.Window.IsBorderless, "borderless window");
            // Two more clicks on the window mode item must leave the game windowed, not
            // fullscreen.
            foreach (object o in d.Click(174, 107)) yield return o;
            foreach (object o in d.Click(174, 107)) yield return o;
            Assert.False(AGTalvitia.talvitia.graphics.IsFullScreen);
            foreach (object o in d.Click(64, 135)) yield return o;
            foreach (object o in d.Until(() => GamemanHooker.pauseMenuManager.currentName == "Exit" && GamemanHooker.pauseMenuManager.current.Status == MENUSTATUS.Idle, "exit confirm")) yield return o;
            d.closing = true;
            // Yes sits at the same point as the title's Start button.
            foreach (object o in d.Click(128, 108)) yield return o;
            foreach (object o in d.Wait(3)) yield return o;
            throw new Exception("Yes did not close the game");
        }

        /// <summary>Both endings start the same way: the hookshot, then the teleport into RoomMain.</summary>
        static IEnumerable ToRoomMain(Driver d)
        {
            // The walk to 2368 picks up the hookshot on the way, as MoveJumpHook shows. Holding a
            // then leads to room index 1, and the final Until waits for the fade to return to play
            // mode.
            return Seq(Play(d), WalkTo(d, 2368), d.Hold("a", () => Room.GetCurrentIndex() == 1, "teleport"),
                d.Until(() => GamemanHooker.gameMode == GAMEMODE.play, "fade"));
        }

        static IEnumerable Ending(Driver d, bool good)
        {
            // Each wait needs the transition below zero, so the space key is only pressed once the
            // screen has settled. The closing flag is set only before the second space, so if the
            // game closed on the first one, Program would still report a failure.
            return Seq(
                d.Until(() => GamemanHooker.hasEnded && GamemanHooker.transition < 0, "ending screen", 15),
                Check(() => Assert.Equal(good, GamemanHooker.doGoodEnd)),
                d.Key("space"),
                d.Until(() => GamemanHooker.transition < 0, "closing picture", 5),
                Check(() => d.closing = true),
                d.Key("space"),
                d.Wait(3),
                Check(() => throw new Exception("the last key did not close the game")));
        }

        /// <summary>
        /// The action runs on the first MoveNext and then nothing is yielded, so it takes no frame.
        /// Inside Seq, it runs exactly between the part before it and the part after it.
        /// </summary>
        static IEnumerable Check(Action check)
        {
            check();
            yield break;
        }

        public static IEnumerator BadEnding(Driver d)
        {
            foreach (object o in ToRoomMain(d)) yield return o;
            foreach (object o in WalkTo(d, 2976)) yield return o;
            // The bad ending is reached with 11 coins; the good ending below needs 12, including
            // the bat's coin.
            Assert.Equal(11, GamemanHooker.tempCoins.Sum());
            foreach (object o in d.Key("w")) yield return o;
            foreach (object o in Ending(d, false)) yield return o;
        }

        public static IEnumerator GoodEnding(Driver d)
        {
            foreach (object o in ToRoomMain(d)) yield return o;
            foreach (object o in WalkTo(d, 2560)) yield return o;
            // The sleeping bat hangs above the floor at (2592, 2296): hooking it pulls the player
            // in with charge, which kills it and shows coin 7.
            foreach (object o in d.Until(() => Player.velocity.X == 0, "stop")) yield return o;
            // This point is a fixed world position, turned into a view point by subtracting the
            // camera position.
            Point aim = new Point(2592, 2296) - AGTalvitia.talvitia.gameCamera.position;
            foreach (object o in d.Click(aim.X, aim.Y)) yield return o;
            foreach (object o in d.Until(() => !Room.current.InstanceExists<ObBat>(), "bat killed", 5)) yield return o;
            foreach (object o in d.Until(() => Player.position.Y == 2336, "landing")) yield return o;
            // The fifteen-second limit covers the walk right and the teleport together.
            foreach (object o in d.Hold("d", () => Room.current.name == "RoomMain" && Player.position.Y > 3000, "teleport to the hooded figure", 15)) yield return o;
            foreach (object o in d.Until(() => GamemanHooker.gameMode == GAMEMODE.play, "fade")) yield return o;
            Assert.Equal(12, GamemanHooker.tempCoins.Sum());
            Assert.True(GamemanHooker.triggers.discovered);
            foreach (object o in WalkTo(d, 1372)) yield return o;
            foreach (object o in d.Key("w")) yield return o;
            foreach (object o in Ending(d, true)) yield return o;
        }
    

        // Engine rules the jobs rest on.

        /// <summary>The player stops against solid objects: the wall left of RoomMain's arrival.</summary>
        public static IEnumerator WallStopsPlayer(Driver d)
        {
            foreach (object o in ToRoomMain(d)) yield return o;
            foreach (object o in d.Until(() => Player.position == new Point(2200, 2336), "arrival")) yield return o;
            foreach (object o in d.Hold("a", () => Player.position.X < 2060 && Player.velocity.X == 0, "stopped at the wall")) yield return o;
            // The wall stops the player at exactly X 2052.
            Assert.Equal(2052, Player.position.X);
        }

        /// <summary>
        /// The pause menu's volume goes down to nothing and back up to full while the music and a
        /// tracked sound play; each step sets both to the volume the bar shows.
        /// </summary>
        public static IEnumerator VolumeToNothingAndBack(Driver d)
        {
            foreach (object o in Play(d)) yield return o;
            foreach (object o in WalkTo(d, 2300)) yield return o;
            foreach (object o in d.Until(() => AGSound.bgmPlaying, "music")) yield return o;
            var sound = AGSound.PlaySound("Extend");
            foreach (object o in d.Key("Escape")) yield return o;
            foreach (object o in d.Until(() => GamemanHooker.pauseMenuManager.current.Status == MENUSTATUS.Idle, "pause menu")) yield return o;
            // Steps 1 to 10 click minus and steps 11 to 20 click plus, so the master volume must
            // start at 1. The bar value is |10-step|/10: step 3 gives 0.7, step 10 gives 0, step
            // 15 gives 0.5, and step 20 gives 1. Music is expected at 0.75 times the bar and the
            // tracked sound at 0.3 times the bar.
            for (int step = 1; step <= 20; step++)
            {
                foreach (object o in d.Click(step <= 10 ? 128 : 221, 73)) yield return o;
                float bar = Math.Abs(10 - step) / 10f;
                Assert.Equal(bar, AGSound.masterVolume, 3);
                Assert.Equal(0.75f * bar, AGSound.currentTrack.Volume, 3);
                Assert.Equal(0.3f * bar, sound.Volume, 3);
            }
            // The music must still count as playing after passing through zero volume.
            Assert.True(AGSound.bgmPlaying);
        }

        /// <summary>
        /// Escape cancels the current menu: on the title it starts play, in play it pauses, in the
        /// exit confirm No returns to the menu that opened it, and in the pause menu it resumes play.
        /// </summary>
        public static IEnumerator ModesAndMenus(Driver d)
        {
            foreach (object o in d.Until(() => GamemanHooker.titleMenuManager.current?.Status == MENUSTATUS.Idle, "title menu")) yield return o;
            foreach (object o in d.Key("m")) yield return o;
            // Here Escape stands in for clicking Start.
            foreach (object o in d.Key("Escape")) yield return o;
            foreach (object o in d.Until(() => GamemanHooker.gameMode == GAMEMODE.play, "play after the title")) yield return o;
            foreach (object o in d.Key("Escape")) yield return o;
            Assert.Equal(GAMEMODE.pause, GamemanHooker.gameMode);
            foreach (object o in d.Until(() => GamemanHooker.pauseMenuManager.current.Status == MENUSTATUS.Idle, "pause menu")) yield return o;
            foreach (object o in d.Click(64, 135)) yield return o;
            foreach (object o in d.Until(() => GamemanHooker.pauseMenuManager.currentName == "Exit" && GamemanHooker.pauseMenuManager.current.Status == MENUSTATUS.Idle, "exit confirm")) yield return o;
            // No is at (128,135) and returns to the pause menu named Main.
            foreach (object o in d.Click(128, 135)) yield return o;
            foreach (object o in d.Until(() => GamemanHooker.pauseMenuManager.currentName == "Main" && GamemanHooker.pauseMenuManager.current.Status == MENUSTATUS.Idle, "back in the pause menu")) yield return o;
            foreach (object o in d.Key("Escape")) yield return o;
            foreach (object o in d.Until(() => GamemanHooker.gameMode == GAMEMODE.play, "play again")) yield return o;
            // Once play resumes, the pause menu manager must be inactive.
            Assert.False(GamemanHooker.pauseMenuManager.active);
        }
    }
}
