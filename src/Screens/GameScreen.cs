/*
 * Runs a 3x3 grid menu for picking one of nine mini-games. Each screen instance serves the side
 * reported by GameControls.IsLeft(), and the two sides exchange their current picks through static
 * fields. HandleInput moves the highlight and sets m_bConfirmSelect. Update then fades the other
 * icons, slides a character sprite from SpawnSpawnSprite toward its goal and, once
 * Game1.ReadyStart() allows, calls ActivateSelected to open a ControlScreen for the chosen game.
 * OnRegainFocus resets that confirm state and, through m_bSetStart, makes the next HandleInput
 * re-highlight slot 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using Microsoft.Xna.Framework.Input;
using MultiTaskWindows1;
using Microsoft.Xna.Framework.Audio;

namespace Screens
{
    public class GameScreen : Screen
    {
        /// <summary>
        /// Resting icon width; the highlighted icon is widened with SetNewWidths(121, 132) and put
        /// back to this value when the highlight leaves it.
        /// </summary>
        private const float STARTSCALE = 110;

        /// <summary>
        /// Indexed by grid slot (row * 3 + column), not by game id; m_iconOrder maps one to the
        /// other.
        /// </summary>
        List<SineModulatedSprite> m_icons;
        /// <summary>
        /// Parallel to m_icons: a lock overlay for a slot that is locked in trial mode, null
        /// otherwise, so a null entry means the slot can be picked.
        /// </summary>
        List<RenderSprite> m_locks;
        /// <summary>
        /// Grid slot of the highlighted icon; -1 until the first HandleInput after OnRegainFocus
        /// sets it to 0.
        /// </summary>
        int m_iIndex;
        /// <summary>
        /// Set once an unlocked icon is picked; from then on navigation is ignored and Update runs
        /// the fade, slide and activation steps.
        /// </summary>
        bool m_bConfirmSelect;
        /// <summary>
        /// Goes from 1 to 0 while a pick is confirmed and is used as the alpha of the unpicked
        /// icons and button prompts and as a scale on the background color.
        /// </summary>
        float m_fOthersAlpha;
        RenderSprite m_bg, m_top;
        List<RenderSprite> m_modes;
        private bool m_bActivated;
        /// <summary>
        /// Undimmed background color; Update multiplies it by m_fOthersAlpha every frame, so it
        /// must be refreshed whenever m_bg gets a new color.
        /// </summary>
        Vector3 m_startColor;

        RenderSprite m_selectionMethod, m_clickMethod;
        string m_selectionText;

        RenderSprite m_changeMode;

        bool m_bSetStart, m_bStarted;
        RenderSprite m_openMenu;
        string m_menuText;

        /// <summary>
        /// Character art for the picked game, created by SpawnSpawnSprite and null when nothing is
        /// confirmed, which is why Draw checks it.
        /// </summary>
        RenderSprite m_spawnSprite;
        /// <summary>
        /// Point m_spawnSprite slides to; it is already mirrored for the right side.
        /// </summary>
        Vector2 m_goalPosition;

        SoundEffect m_click1, m_click2;
        bool m_isTrial;
        /// <summary>
        /// Game id shown in each grid slot; a permutation of 0 to 8.
        /// </summary>
        List<int> m_iconOrder;

        /// <summary>
        /// Static, so Update keeps creating an UpsellScreen each frame until a new GameScreen or
        /// OnRegainFocus clears it.
        /// </summary>
        private static bool m_bSpawnUpsell;
        /// <summary>
        /// Game id each side has picked, shared by both sides' screens; ActivateSelected and the
        /// right side's wait in Update read the other side's value.
        /// </summary>
        private static int m_iLeftSelected, m_iRightSelected;

        RenderSprite m_burst;

        /// <summary>
        /// Builds all sprites and sounds. The layout depends on which side is active, and both
        /// static picks are reset to 0.
        /// </summary>
        public GameScreen()
            : base(false, false, false)
        {
            m_spinSpeed = SceneRenderer.GetRand(0.5f, 1f);


            m_bSpawnUpsell = false;

            m_burst = SpriteManager.GetSprite("images/radialburst", new Vector2(), 0.1f);
            m_burst.Color = GetBgColor();


            m_bg = SpriteManager.GetSprite("images/menuBg", new Vector2(), 0);
            m_bg.Color = GetBgColor();
            // The background spans the full width and the screen height minus 100 and sits 50 px
            // below center, so m_bg.Position + m_bg.SurfaceScale / 2 below works out to (width,
            // height), the lower right corner.
            m_bg.SurfaceScale = SceneRenderer.GetScreenDim() - new Vector2(0, 100);
            m_bg.Position = SceneRenderer.GetScreenDim() / 2 + new Vector2(0, 50);
            m_burst.Position = m_bg.Position;
            m_burst.Alpha = 0.5f;

            
           
            // Stored before any dimming so Update can scale this base color by m_fOthersAlpha.
            m_startColor = m_bg.Color.ToVector3();


            




            m_top = SpriteManager.GetSprite("images/menuBg", new Vector2(), 1);
            m_selectionText = "Select:       and";
            if (GameControls.IsLeft())
            {
                // The top band is twice the screen width; its x is the screen width on the left
                // side and 0 on the right, and the mode sprites are placed relative to it.
                m_top.Position = new Vector2(SceneRenderer.GetScreenDim().X, 50);
                // From the lower right corner this puts the stick prompt at (width - 270, height -
                // 80) and the trigger prompt at (width - 150, height - 80).
                m_selectionMethod = ButtonCreator.GetButton(Buttons.LeftStick, 60, m_bg.Position + m_bg.SurfaceScale / 2 - new Vector2(270, 80), 10);
                m_clickMethod = ButtonCreator.GetButton(Buttons.LeftTrigger, 50, m_bg.Position + m_bg.SurfaceScale / 2 - new Vector2(150, 80), 10);
            }
            else
            {
                m_top.Position = new Vector2(0, 50);
                m_selectionMethod = ButtonCreator.GetButton(Buttons.RightStick, 60, m_bg.Position + m_bg.SurfaceScale / 2 - new Vector2(270, 80), 10);
                m_clickMethod = ButtonCreator.GetButton(Buttons.RightTrigger, 50, m_bg.Position + m_bg.SurfaceScale / 2 - new Vector2(150, 80), 10);
   
            }

            m_changeMode = ButtonCreator.GetButton(Buttons.Back, 80, new Vector2(), 100);


            m_openMenu = ButtonCreator.GetButton(Buttons.Start, 100, new Vector2(), 100);



            m_menuText = "Menu";



            m_top.SurfaceScale = new Vector2(SceneRenderer.GetScreenDim().X * 2, 100);

            m_top.Color = Color.Gray;

            m_modes = new List<RenderSprite>();
            
            // Two sub-rectangles of the modes sheet, 200 px either side of the top band; index 0
            // is lit when Game1.LivesModeOn is true and index 1 otherwise.
            m_modes.Add(SpriteManager.GetSprite("images/modes", new Rectangle(9, 6, 236, 42), m_top.Position + new Vector2(-200, 0), 10));
            m_modes.Add(SpriteManager.GetSprite("images/modes", new Rectangle(1, 94, 251, 42), m_top.Position + new Vector2(200, 0), 10));

            for (int i = 0; i < m_modes.Count; i++)
            {
                m_modes[i].WidthScale *= 1.4f;
                m_modes[i].Color = Color.LightGray;
            }


            // Starts with the first mode lit; Update recolors both modes from Game1.LivesModeOn
            // every frame.
            m_modes[0].Color = Color.Lime;

            m_changeMode.Position = m_modes[0].Position +new Vector2(0, 50);
            m_openMenu.Position = m_top.Position + new Vector2(0, 500);

            
           
            m_icons = new List<SineModulatedSprite>();
            m_locks = new List<RenderSprite>();

            m_iconOrder = new List<int>();
            // Slot i shows game id m_iconOrder[i], so slot 0 holds id 0 (the random pick) and slot
            // 1 holds id 6.
            m_iconOrder.Add(0); m_iconOrder.Add(6); m_iconOrder.Add(3); m_iconOrder.Add(5); m_iconOrder.Add(1);
            m_iconOrder.Add(2); m_iconOrder.Add(7); m_iconOrder.Add(4); m_iconOrder.Add(8); 

            // Lays out a 3x3 grid 130 px apart around the camera. The right side is shifted 60 px
            // further left than the left side (xOffset -70 vs -10).
            for (int i = 0; i < 9; i++)
            {
                float xOffset = -10;
                if (!GameControls.IsLeft())
                {
                    xOffset = -70;
                }
                // The icon art comes from game id iGameId on an 80-px sheet: for id 6 the cell
                // starts at (80 * 0 + 1, 80 * 2 + 1) = (1, 161), 78 px square, while the position
                // uses the slot i.
                int iGameId = m_iconOrder[i];

                // On the left side, slot 4 (column 1, row 1) lands at camera + (-10 - 110 + 20 +
                // 130, -130 + 130) = camera + (30, 0).
                m_icons.Add(new SineModulatedSprite(SpriteManager.GetSprite("images/gameIcons", new Rectangle(80 * ((iGameId) % 3) + 1, 80 * (iGameId / 3) + 1, 78, 78), 
                    SceneRenderer.GetCameraPosition() + new Vector2(xOffset - STARTSCALE + 20 + (130) * (i % 3), -130 + (130) * (i / 3)), 100), 400, STARTSCALE, STARTSCALE,false));

                // In trial mode slots 5 to 8 are locked; by m_iconOrder they hold game ids 1, 7, 4
                // and 8.
                if (Game1.IsTrial() && i >= 5)
                {
                    m_locks.Add(SpriteManager.GetSprite("images/lock", new Rectangle(1 ,1, 78, 78), new Vector2(), 101));
                }
                else
                {
                    m_locks.Add(null);
                }
            }

            // -1 means nothing is highlighted yet; the grid handlers in HandleInput index the
            // lists with m_iIndex, so they depend on the start step there having set it to 0.
            m_iIndex = -1;
            m_fOthersAlpha = 1;
            m_bActivated = false;

            m_bSetStart = false;
            m_bStarted = false;

            m_spawnSprite = null;
            m_goalPosition = new Vector2();

            m_click1 = SoundManager.GetSoundEffect("sounds/click3");
            m_click2 = SoundManager.GetSoundEffect("sounds/click2");

            m_isTrial = Game1.IsTrial();

            m_iLeftSelected = 0;
            m_iRightSelected = 0;
        }

        /// <summary>
        /// Takes a grid slot, records the matching game id for this side and opens a ControlScreen
        /// for that game. Game id 0 instead picks a random other eligible slot and calls itself
        /// with it. The recursion ends because no slot from 1 on holds id 0.
        /// </summary>
        private void ActivateSelected(int index)
        {
            // From here on index is a game id, not a slot.
            index = m_iconOrder[index];
            Game1.PreTimer = 0;
            if (GameControls.IsLeft())
            {
                // Written before the switch, so for id 0 this side's pick is 0 for a moment and is
                // then overwritten by the recursive call with the real game.
                m_iLeftSelected = index;
            }
            else
            {
                m_iRightSelected = index;
            }
            switch (index)
            {
                case 0:
                    {
                        int iEligibleCount = 0;

                        // Slot 0 is skipped because it is the random pick itself. A slot counts if
                        // it has no lock or the game is no longer a trial.
                        for (int i = 1; i < m_locks.Count; i++)
                        {
                            if (m_locks[i] == null || !m_isTrial)
                            {
                                iEligibleCount++;
                            }
                        }

                        // Takes one away for the game the other side already holds, which the loop
                        // below skips.
                        if (GameControls.IsLeft() && m_iRightSelected > 0)
                        {
                            iEligibleCount--;
                        }
                        if (!GameControls.IsLeft())
                        {
                            iEligibleCount--;
                        }


                        // Draws in [0, iEligibleCount). The loop below walks the same eligible slots
                        // and recurses on the iRand-th one, so the count above and the filter
                        // below must stay in step. If they drift, no slot is hit and nothing
                        // starts.
                        int iRand = (int)SceneRenderer.GetRand(0, iEligibleCount);


                        for (int i = 1; i < m_locks.Count; i++)
                        {
                            if (m_locks[i] == null || !m_isTrial)
                            {
                                if ((GameControls.IsLeft() && m_iRightSelected != m_iconOrder[i]) || (!GameControls.IsLeft() && m_iLeftSelected != m_iconOrder[i]))
                                {               
                                    if (iRand == 0)
                                    {
                                        // Passes the slot i, not m_iconOrder[i], because the
                                        // recursive call maps slot to game id itself.
                                        ActivateSelected(i);
                                        return;
                                    }
                                    iRand--;
                                }
                            }
                        }
                    }
                    break;

                case 1:
                    new ControlScreen(new Basket());
                    break;

                case 2:
                    new ControlScreen(new Flier());
                    break;

                case 3:
                    new ControlScreen(new Jumper());
                    break;

                case 4:
                    new ControlScreen(new Match());
                    break;

                case 5:
                    new ControlScreen(new SpinShooter());
                    break;

                case 6:
                    new ControlScreen(new Superguy());
                    break;

                case 7:
                    new ControlScreen(new Targets());
                    break;

                // Covers game id 8, the only id left, since m_iconOrder holds 0 to 8.
                default:
                    new ControlScreen(new Fence());
                    break;
            }
        }
        /// <summary>
        /// Draws in a fixed order: burst, mode labels, background, top band, buttons and text,
        /// character sprite, icons, then lock overlays, so the overlays are drawn after their
        /// icons.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {

            m_burst.Draw(gameTime);
            for (int i = 0; i < m_modes.Count; i++)
            {
                m_modes[i].Draw(gameTime);
            }

            m_bg.Draw(gameTime);

            m_top.Draw(gameTime);

            m_changeMode.Draw(gameTime);
            m_openMenu.Draw(gameTime);

            SceneRenderer.DrawString(fonts.ButtonFont, m_menuText, m_openMenu.Position + new Vector2(-SceneRenderer.GetStringWidth(fonts.ButtonFont, m_menuText) / 2, 5), Color.White, 110);

            SceneRenderer.DrawString(fonts.BigFont, m_selectionText, m_selectionMethod.Position - new Vector2(130, 20), Color.Black, 100);
            m_selectionMethod.Draw(gameTime);
            m_clickMethod.Draw(gameTime);
            if (m_spawnSprite != null)
            {
                m_spawnSprite.Draw(gameTime);
            }
            for (int i = 0; i < m_icons.Count; i++)
            {
                m_icons[i].Draw(gameTime);
            }

            // Each lock copies its icon's position and width, so it follows the icon's pulse and
            // slide.
            for (int i = 0; i < m_locks.Count; i++)
            {
                if (m_locks[i] != null)
                {
                    if (m_iIndex == i)
                    {
                        m_locks[i].Alpha = 0.1f;
                    }
                    else
                    {
                        // The highlighted locked icon gets a faint lock at 0.1 alpha; the others
                        // are half as opaque as their icon, so they fade with m_fOthersAlpha.
                        m_locks[i].Alpha = m_icons[i].Sprite.Alpha * 0.5f;
                    }

                    m_locks[i].Position = m_icons[i].Sprite.Position;
                    m_locks[i].WidthScale = m_icons[i].Sprite.WidthScale;

                    m_locks[i].Draw(gameTime);
                    // Set after the draw, so a color change on the icon reaches the lock on the
                    // next frame.
                    m_locks[i].Color = m_icons[i].Sprite.Color;
                }
            }
        }

        private float m_spinSpeed;
        private float m_fTime;

        /// <summary>
        /// Runs the idle animation every frame. While a pick is confirmed it also syncs or
        /// activates the pick, fades the rest of the screen and moves the chosen icon and
        /// character. Trial unlocks and a pending upsell are handled at the end.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            m_burst.Rotation += gameTime.FractionOfSecond * m_spinSpeed;

            m_fTime += gameTime.FractionOfSecond;

            // Wrapping keeps m_fTime small; sin(6t) has period 2π/6, so subtracting 2π does not
            // break the pulse.
            if (m_fTime > Math.PI * 2)
            {
                m_fTime -= MathHelper.TwoPi;
            }

            // Sine of 6 * m_fTime scales the prompts by up to 10%: 54 to 66 for the stick and 45
            // to 55 for the trigger.
            m_selectionMethod.WidthScale = 60 * (1 + (float)Math.Sin(m_fTime * 6) / 10);
            m_clickMethod.WidthScale = 50 * (1 + (float)Math.Sin(m_fTime * 6) / 10);

            if (m_bConfirmSelect)
            {
                if (Game1.ReadyStart())
                {
                    // The right side activates only once the left side's pick is non-zero. A left
                    // random pick has then already become a real game, which the right side's
                    // random draw can exclude.
                    if (GameControls.IsLeft() || m_iLeftSelected >0)
                    {
                        ActivateSelected(m_iIndex);
                    }
                }
                else
                {
                    // Until start is allowed, this side keeps publishing the highlighted game id
                    // so the other side can see it.
                    if (GameControls.IsLeft())
                    {
                        m_iLeftSelected = m_iconOrder[m_iIndex];
                    }
                    else
                    {
                        m_iRightSelected = m_iconOrder[m_iIndex];
                    }
                }
                
                // With FractionOfSecond per frame, the fade from 1 to 0 takes about one second;
                // reaching 0 calls Game1.SetReady().
                m_fOthersAlpha -= gameTime.FractionOfSecond;
                if (m_fOthersAlpha < 0)
                {
                    m_fOthersAlpha = 0;
                    Game1.SetReady();
                }

                Vector2 vDiff = m_spawnSprite.Position - m_goalPosition;

                Vector2 vFromGoal = vDiff;
                vFromGoal.Normalize();

                // Compares squared lengths: the sprite snaps to the goal once it is within
                // sqrt(500 * 800) * dt, about 632 * dt px, and otherwise moves 800 px/s toward it.
                // At dt = 1/60 that is about 10.5 px.
                if (vDiff.LengthSquared() < gameTime.FractionOfSecond * 500 * (gameTime.FractionOfSecond * 800))
                {
                    m_spawnSprite.Position = m_goalPosition;
                }
                else
                {
                    m_spawnSprite.Position -= gameTime.FractionOfSecond * 800 * vFromGoal;
                }
            }

            // m_iconOrder is a permutation of 0 to 8, so each icon is updated once; each icon is
            // compared with its own list index, so the visiting order has no effect.
            for (int i = 0; i < m_icons.Count; i++)
            {
                int iIndex = m_iconOrder[i];
                m_icons[iIndex].Update(gameTime);
                if (iIndex != m_iIndex)
                {
                    m_icons[iIndex].Sprite.Alpha = m_fOthersAlpha;
                }
                else
                {
                    m_icons[iIndex].Sprite.Alpha = 1;
                    if (m_bConfirmSelect)
                    {
                        Vector2 vStart = m_icons[iIndex].Sprite.Position - m_bg.Position;

                        // The chosen icon slides toward the background center at 400 px/s and
                        // stops once within 10 px, which avoids normalizing a near-zero vector.
                        if (vStart.Length() > 10)
                        {
                            vStart.Normalize();
                            m_icons[iIndex].Sprite.Position -= vStart * gameTime.FractionOfSecond * 400;
                        }
                    }
                }
            }
            m_selectionMethod.Alpha = m_fOthersAlpha;
            m_clickMethod.Alpha = m_fOthersAlpha;

            if (Game1.LivesModeOn)
            {
                m_modes[0].Color = Color.Lime;
                m_changeMode.Position = m_modes[0].Position + new Vector2(0, 50);
                m_modes[1].Color = Color.Gray;
            }
            else
            {
                m_modes[1].Color = Color.Lime;
                m_changeMode.Position = m_modes[1].Position + new Vector2(0, 50);
                m_modes[0].Color = Color.Gray;
            }

            // Dims the background to black as the fade runs, using the base color kept in
            // m_startColor.
            m_bg.Color = new Color(m_startColor * m_fOthersAlpha);

            // When the full game is unlocked mid-session, every lock is dropped once and m_isTrial
            // is cleared so this runs only one time.
            if (m_isTrial && !Game1.IsTrial())
            {
                m_isTrial = false;
                for (int i = 0; i < m_locks.Count; i++)
                {
                    m_locks[i] = null;
                }
            }

            if (m_bSpawnUpsell)
            {
                new UpsellScreen();
            }
        }

        /// <summary>
        /// Handles grid navigation and picking. The first block finishes the start-up highlight
        /// requested by OnRegainFocus.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
            // Second step of the start-up highlight: on the call after the step below, slot 0 is
            // widened to its full highlight size.
            if (m_bActivated)
            {
                m_iIndex = 0;
                m_icons[m_iIndex].SetNewWidths(121, 132);
                GameControls.SetControl(false, ControlManager.ActiveMenuIndex);
                m_bActivated = false;
            }
            // m_bStarted is never cleared, so this first step runs only once per screen, on the
            // first call after OnRegainFocus sets m_bSetStart.
            if (m_bSetStart && !m_bStarted)
            {
                m_bStarted = true;
                m_bActivated = true;

                m_iIndex = 0;
                m_icons[m_iIndex].SetNewWidths(STARTSCALE, 120);
                GameControls.SetControl(false, ControlManager.ActiveMenuIndex);
            }
            // The arrows wrap within the grid. Down from slot 7 gives 10, minus 9 is 1; up from
            // slot 1 gives -2, plus 9 is 7.
            if (!m_bConfirmSelect)
            {
                if (GameControls.PressedDown())
                {
                    m_icons[m_iIndex].SetNewWidths(STARTSCALE, STARTSCALE);
                    m_iIndex+= 3;
                    if (m_iIndex >= m_icons.Count)
                    {
                        m_iIndex -= 9;
                    }
                    m_icons[m_iIndex].SetNewWidths(121, 132);
                    SoundManager.AddSoundToPlay(m_click1, 1, 0.15f);
                }
                else if (GameControls.PressedUp())
                {
                    m_icons[m_iIndex].SetNewWidths(STARTSCALE, STARTSCALE);
                    m_iIndex-= 3;
                    if (m_iIndex < 0)
                    {
                        m_iIndex += 9;
                    }
                    m_icons[m_iIndex].SetNewWidths(121, 132);
                    SoundManager.AddSoundToPlay(m_click1, 1, -0.15f);
                }
                else if (GameControls.PressedLeft())
                {
                    m_icons[m_iIndex].SetNewWidths(STARTSCALE, STARTSCALE);
                    m_iIndex--;
                    // Wraps within the row: left from slot 3 gives 2 (2 % 3 == 2), plus 3 is 5.
                    // The < 0 check is needed because -1 % 3 is -1 in C#, so slot 0 would
                    // otherwise not wrap to 2.
                    if (m_iIndex % 3 == 2 || m_iIndex < 0)
                    {
                        m_iIndex += 3;
                    }
                    m_icons[m_iIndex].SetNewWidths(121, 132);
                    SoundManager.AddSoundToPlay(m_click1, 1, -0.15f);
                }
                else if (GameControls.PressedRight())
                {
                    m_icons[m_iIndex].SetNewWidths(STARTSCALE, STARTSCALE);
                    m_iIndex++;
                    // Right from slot 2 gives 3 (3 % 3 == 0) and wraps back to 0; from 8 it gives
                    // 9 and wraps to 6.
                    if (m_iIndex % 3 == 0)
                    {
                        m_iIndex -= 3;
                    }
                    m_icons[m_iIndex].SetNewWidths(121, 132);
                    SoundManager.AddSoundToPlay(m_click1, 1, 0.15f);
                }
            }
            // An unlocked slot starts the confirm step only once; a locked slot requests the
            // upsell screen instead.
            if (GameControls.PressActivate())
            {
                if (m_locks[m_iIndex] == null)
                {
                    if (!m_bConfirmSelect)
                    {
                        m_bConfirmSelect = true;
                        SpawnSpawnSprite();
                        SoundManager.AddSoundToPlay(m_click2, 1, 0);
                    }
                }
                else
                {
                    m_bSpawnUpsell = true;
                }
            }

            // Tapping an icon also moves the highlight to it. The tap is ignored once a pick is
            // confirmed, and only the first tapped icon counts.
            for (int i = 0; i < m_icons.Count; i++)
            {
                if (GameControls.TappedRect(m_icons[i].Sprite))
                {
                    if (m_locks[i] == null)
                    {
                        if (m_bConfirmSelect)
                        {
                            break;
                        }
                        m_iIndex = i;
                        m_bConfirmSelect = true;
                        SpawnSpawnSprite();
                        SoundManager.AddSoundToPlay(m_click2, 1, 0);
                    }
                    else
                    {
                        m_bSpawnUpsell = true;
                    }
                    break;
                }
            }


            // Only the left side can switch between the two modes.
            if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.Back) && GameControls.IsLeft())
            {
                Game1.LivesModeOn = !Game1.LivesModeOn;
                SoundManager.AddSoundToPlay(m_click1, 1, 0);
            }


            // Start or a tap on the menu button opens MenuScreen, whether or not a pick is
            // confirmed.
            if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex) || GameControls.TappedRect(m_openMenu))
            {
                new MenuScreen();
                SoundManager.AddSoundToPlay(m_click2, 1, 0);
            }
        }

        /// <summary>
        /// Sets m_spawnSprite and m_goalPosition for the highlighted slot's game. The art starts at
        /// x = -300, left of the screen, and Update slides it right to the goal.
        /// </summary>
        public void SpawnSpawnSprite()
        {
            // The art is chosen by game id, but the mirror check below uses the grid slot.
            int index = m_iconOrder[m_iIndex];

            switch (index)
            {
                case (0):
                    m_spawnSprite = SpriteManager.GetSprite("images/faceSet", new Rectangle(8, 404, 202, 338), new Vector2(-300, 300), 2000);
                    m_goalPosition = new Vector2(200, 300);
                    break;


                case (1):
                    m_spawnSprite = SpriteManager.GetSprite("images/faceSet", new Rectangle(0, 18, 248, 381), new Vector2(-300, 300), 2000);
                    m_goalPosition = new Vector2(120, 300);
                    break;

                case (2):
                    m_spawnSprite = SpriteManager.GetSprite("images/faceSet", new Rectangle(711, 0, 304, 275), new Vector2(-300, 300), 2000);
                    m_goalPosition = new Vector2(170, 300);
                    break;

                case (3):
                    m_spawnSprite = SpriteManager.GetSprite("images/faceSet", new Rectangle(213, 363, 300, 380), new Vector2(-300, 360), 2000);
                    m_goalPosition = new Vector2(170, 360);
                    break;

                case (4):
                    m_spawnSprite = SpriteManager.GetSprite("images/faceSet", new Rectangle(517, 528, 259, 496), new Vector2(-300, 360), 2000);
                    m_goalPosition = new Vector2(140, 360);
                    break;

                case (5):
                    m_spawnSprite = SpriteManager.GetSprite("images/faceSet", new Rectangle(729, 283, 277, 260), new Vector2(-300, 380), 2000);
                    m_goalPosition = new Vector2(150, 380);
                    break;

                case (6):
                    m_spawnSprite = SpriteManager.GetSprite("images/faceSet", new Rectangle(782, 569, 243, 455), new Vector2(-300, 400), 2000);
                    m_goalPosition = new Vector2(160, 400);
                    break;

                case (7):
                    m_spawnSprite = SpriteManager.GetSprite("images/faceSet", new Rectangle(2, 739, 451, 285), new Vector2(-300, 380), 2000);
                    m_goalPosition = new Vector2(240, 380);
                    break;

                case (8):
                    m_spawnSprite = SpriteManager.GetSprite("images/faceSet", new Rectangle(322, 0, 382, 364), new Vector2(-300, 500), 2000);
                    m_goalPosition = new Vector2(170, 500);
                    m_spawnSprite.Mirror = !m_spawnSprite.Mirror;
                    break;

                // m_iconOrder holds only 0 to 8, so picks from the grid never reach this default.
                default:
                    m_spawnSprite = SpriteManager.GetSprite("images/faceSet", new Rectangle(0, 18, 248, 381), new Vector2(-300, 300), 2000);
                    m_goalPosition = new Vector2(180, 300);
                    break;
            }

            // For the right side, both the start and goal x are mirrored across the screen width,
            // and the art is flipped. For example, with the width of 480, the goal at 200 becomes
            // 280. Grid slot 0 keeps its facing.
            if (!GameControls.IsLeft())
            {
                if (m_iIndex != 0)
                {
                    m_spawnSprite.Mirror = !m_spawnSprite.Mirror;
                }
                m_spawnSprite.Position = new Vector2(SceneRenderer.GetScreenDim().X - m_spawnSprite.Position.X, m_spawnSprite.Position.Y);
                m_goalPosition.X = SceneRenderer.GetScreenDim().X - m_goalPosition.X;
            }
        }

        /// <summary>
        /// Clears the confirm state and the upsell flag, resets the fade, gets a new random
        /// background color and puts the last chosen icon back into its grid cell. Setting
        /// m_bSetStart makes the next HandleInput re-highlight slot 0.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
            m_bSetStart = true;
            m_bSpawnUpsell = false;
            m_spawnSprite = null;
            m_bConfirmSelect = false;
            m_fOthersAlpha = 1;
            Game1.ResetReady();

            m_bg.Color = GetBgColor();
            m_startColor = m_bg.Color.ToVector3();

            // The chosen icon was pulled toward the center in Update; this uses the same grid
            // formula as the constructor to put it back.
            if (m_iIndex >= 0)
            {
                float xOffset = -10;
                if (!GameControls.IsLeft())
                {
                    xOffset = -70;
                }
                m_icons[m_iIndex].Sprite.Position = SceneRenderer.GetCameraPosition() + new Vector2(xOffset - STARTSCALE + 20 + (130) * (m_iIndex % 3), -130 + (130) * (m_iIndex / 3));
            }
        }

        /// <summary>
        /// Picks three random channel weights, scales them to sum to 1, then multiplies them all by
        /// one random factor from 1 to 3.
        /// </summary>
        public static Color GetBgColor()
        {
            float fAllColor = SceneRenderer.GetRand(1, 3);

            float rColor = SceneRenderer.GetRand(0, 1);
            float bColor = SceneRenderer.GetRand(0, 1);
            float gColor = SceneRenderer.GetRand(0, 1);

            // Weights 0.2, 0.3 and 0.5 sum to 1; a factor of 2 gives (0.4, 0.6, 1.0).
            float fTotalAmount = rColor + gColor + bColor;

            rColor /= fTotalAmount;
            gColor /= fTotalAmount;
            bColor /= fTotalAmount;

            // XNA's float Color constructor clamps each channel to 0 to 1, so with a factor over 1
            // a strong channel can saturate.
            return new Color(rColor * fAllColor, gColor * fAllColor, bColor * fAllColor);
        }
    }
}
