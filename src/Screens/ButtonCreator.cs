/*
 * Picks the controller-button image for a gamepad button and sizes it for on-screen control hints.
 * Each supported button maps to its own image path, and any other button falls back to the A
 * image.
 */
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace Screens
{
    static class ButtonCreator
    {
        /// <summary>
        /// Looks up the sprite for button b at the given position and depth, then sets its width to
        /// width. Every branch assigns r, so the width step after the chain always runs on a valid
        /// sprite.
        /// </summary>
        static public RenderSprite GetButton(Buttons b, float width,
            Vector2 pos, float depth)
        {
            RenderSprite r;
            if (b == Buttons.A)
            {
                r =  SpriteManager.GetSprite("images/buttons/A",
                    pos, depth);
            }
            else if (b == Buttons.B)
            {
                r=  SpriteManager.GetSprite("images/buttons/B",
                    pos, depth);
            }
            else if (b == Buttons.X)
            {
                r=  SpriteManager.GetSprite("images/buttons/X",
                    pos, depth);
            }
            else if (b == Buttons.Y)
            {
                r = SpriteManager.GetSprite("images/buttons/Y",
                    pos, depth);
            }
            else if (b == Buttons.LeftStick)
            {
                r = SpriteManager.GetSprite("images/buttons/leftStick",
                    pos, depth);
            }
            else if (b == Buttons.RightStick)
            {
                r=  SpriteManager.GetSprite("images/buttons/rightstick",
                    pos, depth);
            }
            else if (b == Buttons.Start)
            {
                r=  SpriteManager.GetSprite("images/buttons/start",
                    pos, depth);
            }
            else if (b == Buttons.Back)
            {
                r=  SpriteManager.GetSprite("images/buttons/back",
                    pos, depth);
            }
            else if (b == Buttons.LeftTrigger)
            {
                r = SpriteManager.GetSprite("images/buttons/leftTrigger",
                    pos, depth);
            }
            else if (b == Buttons.RightTrigger)
            {
                r = SpriteManager.GetSprite("images/buttons/rightTrigger",
                    pos, depth);
            }
            else
            {
                // The fallback for any button not listed above, for example the shoulder buttons
                // or the D-pad, shows the A image.
                r=  SpriteManager.GetSprite("images/buttons/A",
                    pos, depth);
            }
            // The width is applied after the lookup, so all buttons come out at the same requested
            // width whatever size their images are.
            r.WidthScale = width;
            return r;
        }

    }
}
