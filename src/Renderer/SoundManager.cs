using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Renderer
{
    /// <summary>
    /// Loads each sound once from the content folder as WAV, and plays the sounds queued since
    /// the last Update.
    /// </summary>
    public static class SoundManager
    {
        private struct QueuedSound
        {
            public SoundEffect Sound;
            public float Volume, Pitch, Pan;
        }

        private static ContentManager m_content;
        private static Dictionary<string, SoundEffect> m_sounds = new Dictionary<string, SoundEffect>();
        private static List<QueuedSound> m_queue = new List<QueuedSound>();

        public static void Initialize(ContentManager content)
        {
            m_content = content;
            // A new game has a new audio context, so sounds loaded for an earlier one are gone.
            m_sounds.Clear();
            m_queue.Clear();
        }

        public static SoundEffect GetSoundEffect(string name)
        {
            SoundEffect sound;
            if (!m_sounds.TryGetValue(name, out sound))
            {
                using (Stream stream = TitleContainer.OpenStream(Path.Combine(m_content.RootDirectory, name + ".wav")))
                {
                    sound = SoundEffect.FromStream(stream);
                }
                m_sounds[name] = sound;
            }
            return sound;
        }

        public static void AddSoundToPlay(SoundEffect sound, float volume, float pitch = 0, float pan = 0)
        {
            m_queue.Add(new QueuedSound { Sound = sound, Volume = volume, Pitch = pitch, Pan = pan });
        }

        public static void Update(TimeTracker gameTime)
        {
            foreach (QueuedSound q in m_queue)
            {
                q.Sound.Play(q.Volume, q.Pitch, q.Pan);
            }
            m_queue.Clear();
        }
    }
}
