/*
 * An empty screen that draws and updates nothing. Its only jobs are to open the pause menu on
 * Start and to close itself when focus comes back with "Exit".
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Renderer;
using MathTools;
using Microsoft.Xna.Framework.Audio;
using MultiTaskWindows1;

namespace Screens
{
    public class BlankScreen : Screen
    {
        public BlankScreen()
            : base(false, false, false)
        {
        }
            
        public override void Draw(TimeTracker gameTime)
        {
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {
                new PauseScreen();
                return;
            }
        }

        public override void OnRegainFocus(string applicatorInfo)
        {
            // "Exit" is the string PauseScreen.Exit passes to Game1.PopScreen, so choosing the
            // menu's exit entry also closes this screen. Any other value, such as "Resume", leaves
            // it open.
            if (applicatorInfo.Equals("Exit"))
            {
                Game1.PopScreen("");
            }
        }

        public override void Update(TimeTracker gameTime)
        {
        }

    }
}
