using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MultiTaskWindows1;
using Renderer;
using Screens;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiTaskWindows1.Tests
{
    /// <summary>
    /// The real Game1 in its own window, stepped a frame at a time. Each frame first takes the
    /// window's input events as the game's own loop does, so keys sent to the window with
    /// xdotool reach the game.
    /// </summary>
    public sealed class GameRunner : IDisposable
    {
        public readonly Game1 Game;
        private readonly object m_platform;
        private readonly MethodInfo m_pumpEvents;

        public GameRunner()
        {
            Game = new Game1();
            m_platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            m_pumpEvents = m_platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            Game.RunOneFrame();
            // Shown as the game's own loop shows it, so that it can take the keyboard.
            Delegate show = (Delegate)typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Sdl+Window").GetField("Show", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            show.DynamicInvoke(Game.Window.Handle);
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                m_pumpEvents.Invoke(m_platform, null);
                Game.RunOneFrame();
            }
        }

        /// <summary>
        /// Steps until done holds, failing past maxFrames.
        /// </summary>
        public void Until(Func<bool> done, int maxFrames = 400)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                Step();
            }
            Assert.True(done(), "condition not reached in " + maxFrames + " frames");
        }

        public void AssertTops<T>()
        {
            Assert.IsType<T>(Top(true));
            Assert.IsType<T>(Top(false));
        }

        /// <summary>
        /// Holds a key (an xdotool key name) on the game's window across frames, then lets go.
        /// </summary>
        public void Hold(string key, int frames = 6)
        {
            Xdotool("search --pid " + Environment.ProcessId + " --name . windowfocus keydown " + key);
            Step(frames);
            Xdotool("keyup " + key);
            Step(3);
        }

        private static void Xdotool(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            {
                p.WaitForExit();
            }
        }

        /// <summary>
        /// The screen on top of the left (true) or right half.
        /// </summary>
        public Screen Top(bool left)
        {
            GameControls.SetControl(left, ControlManager.ActiveMenuIndex);
            return Game1.PeekScreen();
        }

        /// <summary>
        /// MonoGame expects one game a process: the next game's audio context reuses buffer ids,
        /// so this game's music and sounds are freed while its own context is still alive.
        /// </summary>
        public void Dispose()
        {
            MediaPlayer.Stop();
            foreach (Song song in (List<Song>)typeof(MusicPlayer.Mp3MusicPlayer).GetField("m_songs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
            {
                song.Dispose();
            }
            foreach (SoundEffect sound in ((Dictionary<string, SoundEffect>)typeof(SoundManager).GetField("m_sounds", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Values)
            {
                sound.Dispose();
            }
            Game.Dispose();
        }
    }
}
