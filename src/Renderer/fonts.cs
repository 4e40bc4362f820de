/*
 * Loads three TrueType faces on first use and hands out sized fonts under fixed names. Each face
 * is read whole from the "fonts" folder under the content root into a FontSystem. The FontSystem
 * stays in a static field until Reset clears it, so the next read loads it again against the
 * content root in use at that time. Every property calls GetFont on each read, and several names
 * share the same face and size.
 */
using System.IO;
using Microsoft.Xna.Framework;
using FontStashSharp;

namespace Renderer
{
    /// <summary>
    /// The game's fonts by name, rendered from the DejaVu TrueType fonts that the build copies to
    /// Content/fonts. Sizes are in pixels; a name with a point size gets that size at 96 dpi.
    /// </summary>
    public static class fonts
    {
        /// <summary>
        /// Each is null until the first font of that face is asked for, and Reset sets it back to
        /// null; one system serves every size of its face.
        /// </summary>
        private static FontSystem m_sans, m_bold, m_mono;

        /// <summary>
        /// Drops the fonts rendered for an earlier graphics device.
        /// </summary>
        internal static void Reset()
        {
            m_sans = m_bold = m_mono = null;
        }

        private static FontSystem Load(string file)
        {
            FontSystem system = new FontSystem();
            // The path is built from SceneRenderer's content root, so the content manager must
            // exist before the first font is read.
            using (Stream stream = TitleContainer.OpenStream(Path.Combine(SceneRenderer.GetContent().RootDirectory, "fonts", file)))
            using (MemoryStream bytes = new MemoryStream())
            {
                // The whole file is copied into memory and handed to AddFont as a byte array; both
                // streams are closed before the system is returned.
                stream.CopyTo(bytes);
                system.AddFont(bytes.ToArray());
            }
            return system;
        }

        /// <summary>
        /// The ?? loads the face on the first call only; later calls reuse the stored system for
        /// any size.
        /// </summary>
        private static SpriteFontBase Sans(int size) { return (m_sans ?? (m_sans = Load("DejaVuSans.ttf"))).GetFont(size); }
        private static SpriteFontBase Bold(int size) { return (m_bold ?? (m_bold = Load("DejaVuSans-Bold.ttf"))).GetFont(size); }
        private static SpriteFontBase Mono(int size) { return (m_mono ?? (m_mono = Load("DejaVuSansMono.ttf"))).GetFont(size); }

        public static SpriteFontBase ActiveBlinkerFont { get { return Bold(64); } }
        public static SpriteFontBase Basic { get { return Sans(26); } }
        public static SpriteFontBase Big { get { return Bold(48); } }
        public static SpriteFontBase BigFont { get { return Bold(30); } }
        public static SpriteFontBase BlueChanga24 { get { return Bold(32); } }
        public static SpriteFontBase ButtonFont { get { return Bold(22); } }
        public static SpriteFontBase ButtonTextFont { get { return Bold(26); } }
        public static SpriteFontBase CONSOLAS_30 { get { return Mono(40); } }
        public static SpriteFontBase DEFAULT { get { return Sans(26); } }
        public static SpriteFontBase INERTIA { get { return Bold(28); } }
        public static SpriteFontBase LCD { get { return Mono(30); } }
        public static SpriteFontBase MaverickFS18 { get { return Bold(24); } }
        public static SpriteFontBase MenuFont { get { return Bold(32); } }
        public static SpriteFontBase MenuFontItalic { get { return Sans(48); } }
        public static SpriteFontBase Small { get { return Bold(28); } }
        public static SpriteFontBase courierNewLarge { get { return Mono(36); } }
        public static SpriteFontBase defaultText { get { return Sans(26); } }
        public static SpriteFontBase menuFont { get { return Bold(48); } }
    }
}
