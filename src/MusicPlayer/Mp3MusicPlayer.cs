using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Media;
using Renderer;

namespace MusicPlayer
{
    /// <summary>
    /// Plays a list of tracks (Content/name.ogg) one after another, since MediaPlayer does not
    /// go on to another song by itself.
    /// </summary>
    public static class Mp3MusicPlayer
    {
        private static List<Song> m_songs;
        private static int m_iTrack;
        private static bool m_bLoop;
        private static bool m_bPlaying;
        private static bool m_bHeld;

        /// <summary>
        /// loop starts the list again after its last track; startNow plays the first track now.
        /// </summary>
        public static void Initialize(List<string> tracks, bool loop, bool startNow)
        {
            m_songs = new List<Song>();
            foreach (string track in tracks)
            {
                // MediaPlayer takes only a relative path, and opens it from the working folder.
                string file = Path.Combine(AppContext.BaseDirectory, "Content", track + ".ogg");
                m_songs.Add(Song.FromUri(track, new Uri(Path.GetRelativePath(Directory.GetCurrentDirectory(), file), UriKind.Relative)));
            }
            m_bLoop = loop;
            m_iTrack = 0;
            m_bHeld = false;
            m_bPlaying = startNow;
            if (startNow)
            {
                MediaPlayer.Play(m_songs[m_iTrack]);
            }
        }

        /// <summary>
        /// While hold is true the music is paused; when the current track has ended the next
        /// one starts.
        /// </summary>
        public static void Update(TimeTracker gameTime, bool hold)
        {
            if (hold != m_bHeld)
            {
                m_bHeld = hold;
                if (hold) { MediaPlayer.Pause(); } else { MediaPlayer.Resume(); }
            }
            if (m_bPlaying && !m_bHeld && MediaPlayer.State == MediaState.Stopped)
            {
                m_iTrack++;
                if (m_iTrack >= m_songs.Count)
                {
                    m_iTrack = 0;
                    m_bPlaying = m_bLoop;
                }
                if (m_bPlaying)
                {
                    MediaPlayer.Play(m_songs[m_iTrack]);
                }
            }
        }
    }
}
