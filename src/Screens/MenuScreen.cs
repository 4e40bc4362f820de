/*
 * Builds a settings menu whose labels (m_text) and actions (m_activators) are parallel lists, so
 * row i's label belongs to delegate i. Rows are located by IndexOf on a delegate rather than by
 * fixed index, because the trial-only Purchase row at index 0 can be removed while the menu is
 * open. HandleInput moves a wrapping selection, runs actions on activate or tap, and adjusts
 * screen size and difficulty with left/right on their rows. Draw and HandleInput compute the same
 * row layout (40 apart, offset 222 up from m_bg.Position), so the two must change together. Static
 * fields (side sprites, sharedColor, the ads flag) carry over between instances.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Renderer;
using Microsoft.Xna.Framework.Audio;
using MultiTaskWindows1;

namespace Screens
{
	
	public class MenuScreen : Screen
	{
		RenderSprite m_bg;

		// For storing the list of text
		List<string> m_text;
		/// <summary>
		/// Index into both m_text and m_activators.
		/// </summary>
		int m_iSelected;

		// The association of indices on the left to what they do
		delegate void ButtonActivator();
		List<ButtonActivator> m_activators;

		bool m_bIsTrial;
		SoundEffect m_click1;
		SoundEffect m_click2;

		// For the bitties hanging off the sides
		static RenderSprite m_sprSide1;
		static RenderSprite m_sprSide2;
		bool m_isLeft;

		RenderSprite m_sizeStrip;
		RenderSprite m_sizeMarker;

		// Keep track of this color to modulate with the sprite; static, so the panel that spans
		// both halves shows the last colour picked on each
		static Color sharedColor;

		RenderSprite m_burst;
		float m_spinSpeed;

		List<string> m_contactText;

		public MenuScreen () : base(false, false, false)
		{
			// Random spin rate between 0.5 and 1, applied per second in Update.
			m_spinSpeed = SceneRenderer.GetRand(0.5f, 1);

			m_burst = SpriteManager.GetSprite("images/radialburst", Vector2.Zero, 0.1f);
			m_burst.Color = GameScreen.GetBgColor();
			m_burst.Alpha = 0.5f;
			m_burst.Position = SceneRenderer.GetCameraPosition();

			m_bg = SpriteManager.GetSprite("images/menuBg", new Vector2(0,0), 0);
			m_bg.Color = GameScreen.GetBgColor();
			sharedColor = m_bg.Color;
			m_bg.SurfaceScale = SceneRenderer.GetScreenDim();
			// For scroll
			m_bg.SurfaceScale = new Vector2(m_bg.SurfaceScale.X*2, m_bg.SurfaceScale.Y);

			m_sizeMarker = SpriteManager.GetSprite("images/whitesquare", new Vector2(0,0), 100);
			m_sizeStrip = SpriteManager.GetSprite("images/whitesquare", new Vector2(0,0), 100);

			m_sizeMarker.Color = Color.Black;
			m_sizeStrip.Color = Color.Black;
			m_sizeStrip.SurfaceScale = new Vector2(200, 10);
			m_sizeMarker.SurfaceScale = new Vector2(20, 30);


			m_isLeft = GameControls.IsLeft();

			if (GameControls.IsLeft ()) {
				// Push left
				m_bg.Position = new Vector2(SceneRenderer.GetScreenDim ().X, SceneRenderer.GetScreenDim ().Y / 2);
			} else {
				m_bg.Position = new Vector2(0, SceneRenderer.GetScreenDim ().Y / 2);
			}

			m_contactText = new List<string>();
			m_contactText.Add("Find Us Online");
			m_contactText.Add("examplestudio.example");
			m_contactText.Add("Twitter");
			m_contactText.Add("@ExampleStudio");

			m_text = new List<string>();
			m_activators = new List<ButtonActivator>();


			m_bIsTrial = false;
			// Purchase is added first so it sits at index 0, which Update relies on when removing
			// it.
			if (Game1.IsTrial()) {
				m_text.Add("Purchase");
				m_activators.Add(Purchase);
				m_bIsTrial = true;
			}


			m_text.Add("Return");
			m_activators.Add(Return);

			m_text.Add("Difficulty: Medium");
			m_activators.Add(NextDifficulty);
			// This must come after NextDifficulty is added: SetDifficultyText finds its row with
			// IndexOf, which works because delegates for the same method and target compare equal.
			SetDifficultyText();

			m_text.Add("Screen Size         ");
			m_activators.Add(IncreaseSize);

			m_text.Add("Practice Mode: ON");
			if (!Game1.PracticeModeEnabled) {
				// Overwrites the default label just added, the last entry in the list.
				m_text[m_text.Count - 1] = "Practice Mode: OFF";
			}
			m_activators.Add(ChangePracticeMode);

			m_text.Add("Credits");
			m_activators.Add(Credits);

			m_text.Add("Other Games");
			m_activators.Add(SpawnGameAds);

			m_text.Add("Exit Game");
			m_activators.Add(Exit);


			m_click1 = SoundManager.GetSoundEffect("sounds/click3");
			m_click2 = SoundManager.GetSoundEffect ("sounds/click2");


			List<RenderSprite> gals = new List<RenderSprite>();
			Game1.FillGals(gals);

			// The side sprites are static, so they are re-chosen only on the left instance or the
			// first time. The first sprite is removed from the candidates before the second is
			// drawn, so the two differ.
			if (GameControls.IsLeft () || m_sprSide1 == null) {
				m_sprSide1 = gals[(int)SceneRenderer.GetRand(0, gals.Count)];
			gals.Remove(m_sprSide1);
			m_sprSide1.Position = new Vector2(SceneRenderer.GetScreenDim ().X / 2 - 60, SceneRenderer.GetScreenDim ().Y);
			// Moves the pivot down 150 from the bottom-of-screen position.
			m_sprSide1.Origin += new Vector2(0, 150);

				m_sprSide2 = gals[(int)SceneRenderer.GetRand(0, gals.Count)];
			m_sprSide2.Position = new Vector2(SceneRenderer.GetScreenDim ().X / 2 + 60, SceneRenderer.GetScreenDim ().Y);
			m_sprSide2.Origin += new Vector2(0, 150);
						}

			m_sprSide1.Depth = 50;
			m_sprSide2.Depth = 50;
		}

		/// <summary>
		/// Maps DifficultyMode 0 to Easy and 5 to Medium; any other value, such as 10, shows Hard.
		/// </summary>
		void SetDifficultyText () {
			string strength = "";
			if (Game1.DifficultyMode == 0) {
				strength = "Easy";
			} else if (Game1.DifficultyMode == 5) {
				strength = "Medium";
			} else {
				strength = "Hard";
			}
			m_text[m_activators.IndexOf(NextDifficulty)] = "Difficulty: " + strength;
		}
		public void Purchase() {
			Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
		}

/// <summary>
/// True only for the first GameAds created in any menu; every later one gets false.
/// </summary>
static bool first = true;
		public void SpawnGameAds () {
			new GameAds(first);
			first = false;
		}

		public void NextDifficulty () {
			// The shared difficulty changes only when GameControls.IsLeft() is true, but the label
			// is refreshed either way.
			if (GameControls.IsLeft ()) {
				Game1.DifficultyMode += 5;
			}
			SetDifficultyText();
		}

		public void PrevDifficulty () {
			if (GameControls.IsLeft ()) {
				Game1.DifficultyMode -= 5;
			}
			SetDifficultyText();
		}

		public void Credits () {
			new CreditsScreen();
		}

		public void Return() {
			Game1.PopScreen("");
		}
		public void Exit () {
			Game1.ExitGame();
		}

		/// <summary>
		/// An empty marker: it identifies the size row through IndexOf, and HandleInput does the
		/// resizing while that row is selected.
		/// </summary>
		public void IncreaseSize() {
			// Everything is done in the input
		}

		public void ChangePracticeMode() {
			// The row is looked up by delegate, so it stays correct after the Purchase row is
			// removed.
			int iIndex = m_activators.IndexOf(ChangePracticeMode);
			if (GameControls.IsLeft ()) {
				Game1.PracticeModeEnabled = !Game1.PracticeModeEnabled;
			}
			if (Game1.PracticeModeEnabled) {
				m_text[iIndex] = "Practice Mode: ON";
			} else {
				m_text[iIndex] = "Practice Mode: OFF";
			}
		}

		public override void Draw (TimeTracker gameTime)
		{
			m_burst.Draw(gameTime);
			m_bg.Color = sharedColor;
			m_bg.Draw(gameTime);

			// Draw the text, one for each button description
			for (int i = 0; i < m_text.Count; i++) {

				// If this is the one that's selected, make it bigger
				float fScale = 0.5f;
				// The selected row is drawn at full scale; the others are drawn at half.
				if (i == m_iSelected) {
					fScale = 1.0f;
				}
				// Centred on the panel's X, with y = panel Y - 30*scale - 222 + 40*i. For example,
				// selected row 2 sits at panel Y - 172.
				SceneRenderer.DrawString(fonts.BlueChanga24, m_text[i],
				                         m_bg.Position - new Vector2(SceneRenderer.GetStringWidth(fonts.BlueChanga24, m_text[i])
				                                                     														* fScale / 2, 30 * fScale) - new Vector2(0,  -i * 40 + 200 + 22),
				                         Color.Black, (new Vector2(fScale)),
				                         100);
			}

			int iIndex = m_activators.IndexOf(IncreaseSize);
			m_sizeStrip.Position = m_bg.Position + new Vector2(200, 0) - new Vector2(0, -iIndex * 40 + 200 + 22);
			// (ScreenScale - 0.9) / 0.1 times 100 runs from -100 at 0.8 to +100 at 1.0, the range
			// HandleInput clamps to, which is half the 200-wide strip either way.
			m_sizeMarker.Position = m_sizeStrip.Position + (((Game1.ScreenScale - 0.9f) / 0.1f)
			                                                * new Vector2(m_sizeStrip.SurfaceScale.X / 2, 0));
			m_sizeStrip.Draw(gameTime);
			m_sizeMarker.Draw(gameTime);

			// Each instance draws only the side sprite for its own half.
			if (m_isLeft) {
				m_sprSide1.Draw(gameTime);
			} else {
				m_sprSide2.Draw(gameTime);
			}

			for (int i = 0; i < m_contactText.Count; i++)
			{
				float fWidth = SceneRenderer.GetStringWidth(fonts.MaverickFS18, m_contactText[i]);

				// The left instance centres each line on the right screen edge and the other on x
				// = 0. Lines are 30 apart, so with 4 lines they start at 0.9 of the height minus
				// 120.
				if (m_isLeft)
					fWidth = SceneRenderer.GetScreenDim().X - fWidth / 2;
				else
					fWidth = -fWidth / 2;

				SceneRenderer.DrawString(fonts.MaverickFS18, m_contactText[i],
										 new Vector2(fWidth, SceneRenderer.GetScreenDim().Y * 0.9f - 30 * m_contactText.Count)
											+ new Vector2(0, i * 30), Color.LightGreen, 10000);
			}
		}

		public override void Update (TimeTracker gameTime)
		{
			m_burst.Rotation += gameTime.FractionOfSecond * m_spinSpeed;
			// When the purchase completes, the Purchase row at index 0 is dropped and the
			// selection reset to 0 so it stays within both lists.
			if (m_bIsTrial && !Game1.IsTrial()) {
				m_text.RemoveAt(0);
				m_activators.RemoveAt(0);
				m_iSelected = 0;
				m_bIsTrial = false;
			}
		}

		public override void HandleInput (TimeTracker gameTime)
		{
			// Start, Back and B all leave the menu.
			if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex) || ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex)
			    || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B)) {
				Return();
			}

			// Move the selection based on the controls up and down
			if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex)) {
				// Selection wraps: up from 0 goes to the last row, and down from the last goes to
				// 0.
				m_iSelected--;
				if (m_iSelected < 0) {
					m_iSelected = m_text.Count - 1;
				}
				SoundManager.AddSoundToPlay(m_click1, 1.0f, -0.3f, 0);
			} else if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex)) {
				m_iSelected++;
				if (m_iSelected >= m_text.Count) {
					m_iSelected = 0;
				}
				SoundManager.AddSoundToPlay(m_click1, 1.0f, 0.3f, 0);
			} else if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex)) {
				// Run the function that is associated with the selection
				m_activators[m_iSelected]();
				// Activating the size row does nothing, so it makes no click.
				if (m_iSelected != m_activators.IndexOf(IncreaseSize)) {
					SoundManager.AddSoundToPlay(m_click2, 1.0f, 0.0f, 0);
				}
			}

			// Change selection when tapped
			for (int i = 0; i < m_text.Count; i++) {
				// The hit rectangle matches a full-scale row: top-left from the same layout as
				// Draw, 40 high like the row spacing. TappedRect is given its centre and size.
				Vector2 posRectangle = m_bg.Position - new Vector2(SceneRenderer.GetStringWidth(fonts.BlueChanga24, m_text[i]) / 2, 30)
					 - new Vector2(0,  -i * 40 + 200 + 22);
				Vector2 sizeRectangle = new Vector2(SceneRenderer.GetStringWidth(fonts.BlueChanga24, m_text[i]), 40);

				if (GameControls.TappedRect(posRectangle + sizeRectangle / 2, sizeRectangle)) {
					m_iSelected = i;
					m_activators[m_iSelected]();
					SoundManager.AddSoundToPlay(m_click2, 1.0f, 0.0f, 0);
				}
			}


			// Modify the screen size

			if (m_iSelected == m_activators.IndexOf(IncreaseSize)
			    && ControlManager.HoldingLeft(ControlManager.ActiveMenuIndex) > 0.6f) {
				// Holding past 0.6 shrinks the scale by 0.2 * hold per second; a full hold takes
				// it from 1.0 to the 0.8 floor in about one second.
				Game1.ScreenScale -= gameTime.FractionOfSecond * 0.2f * ControlManager.HoldingLeft(ControlManager.ActiveMenuIndex);
				if (Game1.ScreenScale < 0.8f) {
					Game1.ScreenScale = 0.8f;
				}
			}
			if (m_iSelected == m_activators.IndexOf(IncreaseSize)
			    && ControlManager.HoldingRight(ControlManager.ActiveMenuIndex) > 0.6f) {
				Game1.ScreenScale += gameTime.FractionOfSecond * 0.2f * ControlManager.HoldingRight(ControlManager.ActiveMenuIndex);
				if (Game1.ScreenScale> 1.0f) {
					Game1.ScreenScale = 1.0f;
				}
			}

			// On the difficulty row, left and right step the difficulty down and up.
			if (m_iSelected == m_activators.IndexOf(NextDifficulty)) {
				if (ControlManager.PressedLeft(ControlManager.ActiveMenuIndex)) {
					PrevDifficulty();
				} else if (ControlManager.PressedRight(ControlManager.ActiveMenuIndex)) {
					NextDifficulty();
				}
			}
		}

	}
}
