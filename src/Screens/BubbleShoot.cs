/*
 * Runs a bubble-shooter screen: the stick sets an upward aim, the activate button fires the
 * current bubble, and Update moves it, bouncing off the side walls. When the bubble reaches the
 * top or touches a placed bubble, it snaps to a staggered grid slot and joins m_bubbles. The
 * preview bubble then slides left into the launch spot, and a new random-coloured preview appears
 * beside it. m_bLaunching is shared between HandleInput and Update, so only one bubble is in
 * flight at a time.
 */
using System;
using System.Collections.Generic;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using MultiTaskWindows1;

namespace Screens
{
	internal class BubbleShoot : Screen
	{
		const float BUBBLE_WIDTH = 60;
		/// <summary>
		/// Row spacing: 60 * sqrt(3) / 2 is about 52, which packs the offset rows of 60-wide
		/// bubbles hexagonally.
		/// </summary>
		const float DIST_VERT = 52;
		const float LAUNCH_SPEED = 400;
		/// <summary>
		/// Horizontal gap between the launch bubble and the preview bubble to its right.
		/// </summary>
		const int NEXT_DIST = 100;


		List<RenderSprite> m_bubbles;
		/// <summary>
		/// Unit aim direction with screen-up as negative Y, or the zero vector when there is no
		/// valid aim.
		/// </summary>
		Vector2 m_vAngle;

		Vector2 m_vSpeed = new Vector2();
		bool m_bLaunching;
		RenderSprite m_launchBubble;
		RenderSprite m_nextBubble;

		List<Color> m_colors;

		public BubbleShoot () : base(false, false, false)
		{
			m_colors = new List<Color>();
			m_colors.Add(Color.Red);
			m_colors.Add(Color.Yellow);
			m_colors.Add(Color.Blue);
			m_colors.Add(Color.Pink);
			m_colors.Add(Color.Orange);
			m_colors.Add(Color.LimeGreen);

			m_bubbles = new List<RenderSprite>();
			m_launchBubble = SpriteManager.GetSprite("images/whitesquare", SceneRenderer.GetScreenDim() / 2 + new Vector2(0, 260), 120);
			m_nextBubble = SpriteManager.GetSprite("images/whitesquare", m_launchBubble.Position + new Vector2(NEXT_DIST, 0), 120);
			m_launchBubble.Color = m_colors[(int)SceneRenderer.GetRand(0, m_colors.Count)];
			m_nextBubble.Color = m_colors[(int)SceneRenderer.GetRand(0, m_colors.Count)];

			m_launchBubble.WidthScale = BUBBLE_WIDTH;
			m_nextBubble.WidthScale = BUBBLE_WIDTH;

			m_vAngle = new Vector2();
		}

		/// <summary>
		/// Rounds to the nearest row, then to a 60-wide column, shifting odd rows half a bubble
		/// toward v. For example, v = (100, 60) gives yf = round(1.15) = 1 and xf = 60 *
		/// round(1.67) = 120; the row is odd and 100 &lt; 120, so the result is (90, 52).
		/// </summary>
		Vector2 GetClosestSlot(Vector2 v)
		{
			// The nearest row to the vector
			int yf = (int)Math.Round(v.Y / DIST_VERT);

			float xf = BUBBLE_WIDTH * (float)Math.Round(v.X / BUBBLE_WIDTH);

			if (yf % 2 == 1) {
				if (v.X < xf) {
					xf -= BUBBLE_WIDTH/2;
				} else {
					xf += BUBBLE_WIDTH/2;
				}
			}

			return new Vector2(xf, DIST_VERT * yf);
		}

		void Launch()
		{
			m_bLaunching = true;
			m_vSpeed = m_vAngle * LAUNCH_SPEED;
		}

		bool BubbleCollides(Vector2 v)
		{
			// Reaching the top band (centre less than half a bubble from the edge) counts as a
			// hit, so the bubble sticks to the ceiling.
			if (v.Y < (BUBBLE_WIDTH/2)) {
				return true;
			}
			for (int i = 0; i < m_bubbles.Count; i++) {
				// Assuming same radius
				if ((m_bubbles[i].Position - v).LengthSquared() < (BUBBLE_WIDTH*0.9f)*(BUBBLE_WIDTH*0.9f)) {
					return true;
				}
			}
			return false;
		}

		public override void Draw(TimeTracker gameTime)
		{
			for (int i = 0; i < m_bubbles.Count; i++) {
				m_bubbles[i].Draw(gameTime);
			}

			m_launchBubble.Draw(gameTime);
			m_nextBubble.Draw(gameTime);
		}

		public override void HandleInput(TimeTracker gameTime)
		{
			Vector2 vStick = GameControls.GetStick();
			// A 0.3 dead zone; smaller deflections clear the aim.
			if (vStick.Length() > 0.3f) {
				vStick.Normalize();
				m_vAngle = vStick;
				// The stick's up is positive Y, but screen up is negative Y, so Y is flipped; any
				// aim that points downward after the flip is discarded.
				m_vAngle.Y = -m_vAngle.Y;
				if (m_vAngle.Y > 0) {
					m_vAngle = new Vector2();
				}
			} else {
				m_vAngle = new Vector2();
			}

			// The zero aim fails the length test, so an idle or downward stick cannot fire.
			if (GameControls.PressActivate() && m_vAngle.Length() > 0.3f && !m_bLaunching) {
				Launch();
			}

			if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex)) {
				Game1.PopScreen("");
			}

		}

		public override void Update(TimeTracker gameTime)
		{
			if (m_bLaunching) {
				// Speed is in units per second, scaled by the frame's elapsed fraction.
				m_launchBubble.Position += m_vSpeed * gameTime.FractionOfSecond;

				// Clamps to the wall and reflects the X speed, which makes the bounce.
				if (m_launchBubble.Position.X < (BUBBLE_WIDTH/2)) {
					m_launchBubble.Position = new Vector2(BUBBLE_WIDTH/2, m_launchBubble.Position.Y);
					m_vSpeed.X = -m_vSpeed.X;
				}
				if (m_launchBubble.Position.X > SceneRenderer.GetScreenDim().X - (BUBBLE_WIDTH/2)) {
					m_launchBubble.Position = new Vector2(SceneRenderer.GetScreenDim().X - (BUBBLE_WIDTH/2), m_launchBubble.Position.Y);
					m_vSpeed.X = -m_vSpeed.X;
				}

				if (BubbleCollides(m_launchBubble.Position)) {
					m_bLaunching = false;
					m_launchBubble.Position = GetClosestSlot(m_launchBubble.Position);


					m_bubbles.Add(m_launchBubble);
					// The preview moves into the launch position before it becomes the launch
					// bubble; the new preview is placed NEXT_DIST to its right.
					m_nextBubble.Position -= new Vector2(NEXT_DIST, 0);
					m_launchBubble = m_nextBubble;
					m_nextBubble = SpriteManager.GetSprite("images/whitesquare", m_launchBubble.Position + new Vector2(NEXT_DIST, 0), 120);
					m_nextBubble.Color = m_colors[(int)SceneRenderer.GetRand(0, m_colors.Count)];
					m_nextBubble.WidthScale = BUBBLE_WIDTH;
				}
			}
		}
	}
}
