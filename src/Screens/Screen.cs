using Renderer;
using MultiTaskWindows1;

namespace Screens
{
    /// <summary>
    /// A screen on one half's stack. The constructor pushes it onto the half GameControls
    /// selects. The flags let Game1 walk down the stack: the screen below is also updated, drawn
    /// or given input while the one above lets it.
    /// </summary>
    public abstract class Screen
    {
        public bool UpdateParent;
        public bool DrawParent;
        public bool HandleInputParent;

        public Screen(bool updateParent, bool drawParent, bool handleInputParent)
        {
            UpdateParent = updateParent;
            DrawParent = drawParent;
            HandleInputParent = handleInputParent;
            Game1.PushScreen(this);
        }

        public abstract void Draw(TimeTracker gameTime);
        public abstract void Update(TimeTracker gameTime);
        public abstract void HandleInput(TimeTracker gameTime);

        /// <summary>
        /// Called when the screen above is popped, with the string it was popped with.
        /// </summary>
        public virtual void OnRegainFocus(string applicatorInfo)
        {
        }
    }
}
