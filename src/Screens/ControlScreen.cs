/*
 * Builds and runs the controls screen shown for a minigame. The owning game screen's type decides
 * the layout: a grayed background, sample sprites, a heading and control hints. A Ready button and
 * a Swap Sides button are then appended. Sprites and texts sit in ordered parallel lists with a
 * fixed layout: after Init, the last two sprites and last two texts are always Ready and Swap
 * Sides, and the sprites just before them are the pulsing button icons whose start widths are
 * stored in m_growerStartSizes. Update pulses those icons and re-anchors the two buttons to the
 * current side each frame. Draw renders sprites, then texts, in list order, and HandleInput either
 * starts the timed or practice session or rebuilds the whole layout for the other side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using MathTools;
using MultiTaskWindows1;
using Microsoft.Xna.Framework.Input;

namespace Screens
{
	public class ControlScreen : Screen
	{
		/// <summary>
		/// Drawn in list order. Index 0 is the mode's background, and the last two entries are the
		/// Ready and Swap Sides buttons that MoveReadyButtons positions.
		/// </summary>
		private List<RenderSprite> m_sprites;
		/// <summary>
		/// Parallel to m_text: entry i is where m_text[i] is drawn, so every text Add must be
		/// paired with a position Add.
		/// </summary>
		private List<Vector2> m_textPos;
		/// <summary>
		/// Index 0 is the heading and is drawn in the big font; every later entry uses the small
		/// font.
		/// </summary>
		private List<string> m_text;
		/// <summary>
		/// The game screen these controls belong to. It is kept so a side swap can rebuild the same
		/// layout and practice mode can create a fresh game of the same type.
		/// </summary>
		private Screen owner;

		/// <summary>
		/// Original WidthScale of each pulsing icon, in the order the icons were added. Update maps
		/// entry i to sprite Count - 2 - (this list's Count) + i, so the icons must be the last
		/// sprites added before the two ready buttons.
		/// </summary>
		private List<float> m_growerStartSizes;
		/// <summary>
		/// Pulse phase, kept between 0 and 2π by Update.
		/// </summary>
		private float m_fTime;

		public ControlScreen(Screen ownerType)
			: base(false, false, false)
		{
			// The side is read once here; a later swap passes the side straight to Init.
			bool isLeft = GameControls.IsLeft();
			owner = ownerType;
			Init(ownerType, isLeft);
		}

		/// <summary>
		/// Replaces all four lists with new empty ones, so a second call from the side swap
		/// discards the old layout instead of appending to it. SetMode must run before
		/// SetReadyButton so the ready buttons end up last. m_fTime is left as it was.
		/// </summary>
		private void Init(Screen ownerType, bool isLeft)
		{
			m_sprites = new List<RenderSprite>();
			m_text = new List<string>();
			m_textPos = new List<Vector2>();

			m_growerStartSizes = new List<float>();

			SetMode(ownerType, isLeft);
			SetReadyButton();
		}

		/// <summary>
		/// Chooses the branch for the owner's runtime type, sets Game1.GameTypeName and fills the
		/// lists. Each branch adds a background, sample sprites, a heading at (40,70) and hint
		/// lines, and ends with the button icons. Each icon's width is recorded right after it is
		/// added. If the owner matches no branch, only the ready buttons will exist.
		/// </summary>
		private void SetMode(Screen ownerType, bool isLeft)
		{
			if (ownerType is Basket)
			{
				Game1.GameTypeName = "Fruit Catch";

				// Background first, tinted gray and sized to the screen dimensions.
				m_sprites.Add(SpriteManager.GetSprite("images/games/basketBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/basketSprites", new Rectangle(141, 0, 59, 72), new Vector2(200.0f, 300.0f), 100.0f));
				m_sprites.Add(SpriteManager.GetSprite("images/games/basketSprites", new Rectangle(158, 371, 174, 142), new Vector2(SceneRenderer.GetScreenDim().X / 2.0f, SceneRenderer.GetScreenDim().Y-60.0f), 100.0f));

				m_text.Add("COLLECT FRUIT");
				m_textPos.Add(new Vector2(40, 70));
				m_text.Add("- Move");
				m_textPos.Add(new Vector2(100, 150));

				// Icons follow isLeft: the left side uses LeftStick, LeftTrigger and X; otherwise
				// RightStick, RightTrigger and A.
				Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 96, new Vector2(60, 165), 100));
				// Recorded straight after the Add so Last() is this icon.
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Flier)
			{
				Game1.GameTypeName = "Flying Pea";

				m_sprites.Add(SpriteManager.GetSprite("images/games/flierBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/flierSprites", new Rectangle(150, 0, 106, 78), SceneRenderer.GetScreenDim() / 2.0f, 1.0f));
				// Twelve columns 60 apart, from x 0 to x 660, each get a ceiling wall near y 70
				// and a floor wall near y 660, each shifted by GetRand(-50, 50). The final
				// argument rises by 0.001 per column, giving each column its own value.
				for (int i = 0; i < 12; i++)
				{
					m_sprites.Add(SpriteManager.GetSprite("images/games/flierSprites2", new Rectangle(156, 0, 100, 247), new Vector2(i * 60, 70 + SceneRenderer.GetRand(-50, 50)), 1.0f + 0.001f * i));
					m_sprites.Last().Color = Color.Gray;
					m_sprites.Add(SpriteManager.GetSprite("images/games/flierSprites2", new Rectangle(156, 0, 100, 247), new Vector2(i * 60, 660 + SceneRenderer.GetRand(-50, 50)), 1.0f + 0.001f * i));
					m_sprites.Last().Color = Color.Gray;
				}

				m_text.Add("AVOID WALLS");
				m_textPos.Add(new Vector2(40, 70));
				// The spaces after "or" leave a gap between the trigger icon at x 50 and the face
				// icon at x 134, which sit 25 below this line.
				m_text.Add("or      - Hold to fly up");
				m_textPos.Add(new Vector2(75, 150));
				m_text.Add("       - Release to go down");
				m_textPos.Add(new Vector2(75, 190));

				Buttons triggerButtonType = Buttons.RightTrigger;
				Buttons faceButtonType = Buttons.A;
				if (isLeft)
				{
					triggerButtonType = Buttons.LeftTrigger;
					faceButtonType = Buttons.X;
				}
				// Two pulsing icons here, so m_growerStartSizes gets two entries in this order.
				m_sprites.Add(ButtonCreator.GetButton(triggerButtonType, 48, new Vector2(50, 175), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
				m_sprites.Add(ButtonCreator.GetButton(faceButtonType, 48, new Vector2(134, 175), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Jumper)
			{
				Game1.GameTypeName = "Roof Jump";

				m_sprites.Add(SpriteManager.GetSprite("images/games/jumperBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/jumperSprites", new Rectangle(0, 0, 50, 63), new Vector2(100.0f, 470.0f), 100.0f));
				
				// A 1-pixel-wide strip of the sheet stretched to 400 by 200 and 400 by 300 makes
				// two roofs of different heights.
				m_sprites.Add(SpriteManager.GetSprite("images/games/jumperSprites", new Rectangle(253, 0, 1, 164), new Vector2(0, 600.0f), 100.0f));
				m_sprites.Last().SurfaceScale = new Vector2(400, 200);
				m_sprites.Add(SpriteManager.GetSprite("images/games/jumperSprites", new Rectangle(253, 0, 1, 164), new Vector2(540, 550.0f), 100.0f));
				m_sprites.Last().SurfaceScale = new Vector2(400, 300);

				m_text.Add("DON'T FALL");
				m_textPos.Add(new Vector2(40, 70));
				m_text.Add("or      - Jump");
				m_textPos.Add(new Vector2(75, 150));

				Buttons triggerButtonType = Buttons.RightTrigger;
				Buttons faceButtonType = Buttons.A;
				if (isLeft)
				{
					triggerButtonType = Buttons.LeftTrigger;
					faceButtonType = Buttons.X;
				}
				m_sprites.Add(ButtonCreator.GetButton(triggerButtonType, 48, new Vector2(50, 175), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
				m_sprites.Add(ButtonCreator.GetButton(faceButtonType, 48, new Vector2(134, 175), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Match)
			{
				Game1.GameTypeName = "Body Match";

				m_sprites.Add(SpriteManager.GetSprite("images/games/matchBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_text.Add("MATCH TWINS");
				m_textPos.Add(new Vector2(40, 70));

				float scale = 2.0f;

				int x = 0;
				int y = 0;
				int w = 146;

				// The left figure is three stacked parts cut from column x 0, 146 wide, with
				// heights 79, 57 and 41 at rows 0, 79 and 136. Each part is drawn at double size.
				Vector2 firstPos = new Vector2(120, 350);
				
				m_sprites.Add(SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(x, y, w, 79), firstPos, 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;

				// Offsets are scale times summed half-heights: 68 is (79+57)/2 and 117 is 68 +
				// (57+41)/2, which puts y at 350, 485 and 582. Taking Position as the centre, each
				// part starts right under the one above, raised 1 and 2 pixels so they overlap.
				m_sprites.Add(SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(x, y+79, w, 57), firstPos + new Vector2(0, -1.0f + scale*68.0f), 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;
				m_sprites.Add(SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(x, y+79+57, w, 41), firstPos + new Vector2(0, -2.0f + scale * 117.0f), 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;

				// The right figure gets a different head, 112 wide from x 391, placed 220 pixels
				// to the right.
				x = 391;
				y = 0;
				w = 112;
				m_sprites.Add(SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(x, y, w, 79), firstPos + new Vector2(220, 0), 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;

				// Indices are fixed at this point: 0 is the background, 1 to 3 are the left head,
				// middle and bottom, and 4 is the right head. The right figure reuses the images
				// of 2 and 3, so only its head differs.
				m_sprites.Add(new RenderSprite(m_sprites[2].GetSpriteImage(), m_sprites[2].Position + new Vector2(220, 0), 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;
				m_sprites.Add(new RenderSprite(m_sprites[3].GetSpriteImage(), m_sprites[3].Position + new Vector2(220, 0), 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;

				// Highlight over the right head: 200 wide, as tall as sprite 4, at 60 percent
				// opacity. It is added before the icons so the icons stay the last sprites.
				m_sprites.Add(SpriteManager.GetSprite("images/games/highlight", m_sprites[4].Position, 80.0f));
				m_sprites.Last().SurfaceScale = new Vector2(200,m_sprites[4].SurfaceScale.Y);
				m_sprites.Last().Alpha = 0.6f;

				Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_text.Add("- Move Cursor");
				m_textPos.Add(new Vector2(100, 150));
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 96, new Vector2(60, 165), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);

				// buttonType is reused for the trigger once the stick icon exists, giving Match
				// three pulsing icons and three entries in m_growerStartSizes.
				buttonType = Buttons.RightTrigger;
				Buttons faceButtonType = Buttons.A;
				if (isLeft)
				{
					buttonType = Buttons.LeftTrigger;
					faceButtonType = Buttons.X;
				}
				m_text.Add("or      - Change Part");
				m_textPos.Add(new Vector2(75, 195));
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 48, new Vector2(50, 220), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
				m_sprites.Add(ButtonCreator.GetButton(faceButtonType, 48, new Vector2(134, 220), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is SpinShooter)
			{
				Game1.GameTypeName = "Spin Shooter";

				m_sprites.Add(SpriteManager.GetSprite("images/games/spinShootBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				// Shooter at the screen centre, turned 1.3 radians.
				m_sprites.Add(SpriteManager.GetSprite("images/games/spinShootSprites", new Rectangle(0, 0, 82, 88), SceneRenderer.GetScreenDim()/2.0f, 100.0f));
				m_sprites.Last().Rotation = 1.3f;

				m_sprites.Add(SpriteManager.GetSprite("images/games/spinShootSprites", new Rectangle(3, 198, 46, 54), new Vector2(240, 480), 100.0f));
				// Rotation is the angle of the vector from the shooter (the sprite added just
				// before) to this grub, minus a quarter turn.
				m_sprites.Last().Rotation = VectorTools.GetAngleFromVector(m_sprites.Last().Position - m_sprites[m_sprites.Count-2].Position)-MathHelper.PiOver2;
				m_sprites.Last().Color = Color.Pink;

				m_text.Add("SHOOT GRUBS");
				m_textPos.Add(new Vector2(40, 70));

				Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_text.Add("- Aim");
				m_textPos.Add(new Vector2(100, 150));
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 96, new Vector2(60, 165), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Superguy)
			{
				Game1.GameTypeName = "Super Flier";

				m_sprites.Add(SpriteManager.GetSprite("images/games/superguyBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/superguySprites", new Rectangle(130, 0, 126, 126), SceneRenderer.GetScreenDim() / 2.0f-new Vector2(0, 30), 100.0f));
				// y comes to screen height minus 190: half the height plus half the height less
				// 190.
				m_sprites.Add(SpriteManager.GetSprite("images/games/superguySprites", new Rectangle(0, 0, 48, 128), SceneRenderer.GetScreenDim() / 2.0f+new Vector2(0,SceneRenderer.GetScreenDim().Y/2.0f-190), 100.0f));

				m_text.Add("AVOID SPHERES");
				m_textPos.Add(new Vector2(40, 70));

                Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_text.Add("- Move");
				m_textPos.Add(new Vector2(100, 150));
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 96, new Vector2(60, 165), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Targets)
			{
				Game1.GameTypeName = "Monster Targets";

				m_sprites.Add(SpriteManager.GetSprite("images/games/targetBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/targetSprites", new Rectangle(150, 0, 106, 125), new Vector2(130, 350), 100.0f));
				m_sprites.Add(SpriteManager.GetSprite("images/games/targetSprites", new Rectangle(150, 125, 106, 125), new Vector2(280, 350), 100.0f));

				m_text.Add("SHOOT FACES");
				m_textPos.Add(new Vector2(40, 70));

				m_text.Add("- Aim Crosshairs");
				m_textPos.Add(new Vector2(100, 150));

				Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 96, new Vector2(60, 165), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Fence)
			{
				Game1.GameTypeName = "Beam Fence";

				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(0, 0, 54, 70), SceneRenderer.GetScreenDim() / 2.0f, 100.0f));
				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(170, 221, 53, 22), SceneRenderer.GetCameraPosition(), 50.0f));

				// Four posts at the corners of a 200-pixel square around the screen centre:
				// top-left, bottom-left, bottom-right, then top-right, with y growing downward.
				// Each post is followed by a second sprite at the same spot with a final argument
				// one lower.
				for (int i = 0; i < 4; i++)
				{
					m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(202, 0, 53, 83), SceneRenderer.GetScreenDim() / 2.0f, 90.0f));
					if (i == 0)
						m_sprites.Last().Position = m_sprites.Last().Position + new Vector2(-100, -100);
					else if (i == 1)
						m_sprites.Last().Position = m_sprites.Last().Position + new Vector2(-100, 100);
					else if (i == 2)
						m_sprites.Last().Position = m_sprites.Last().Position + new Vector2(100, 100);
					else if (i == 3)
						m_sprites.Last().Position = m_sprites.Last().Position + new Vector2(100, -100);

					m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(166, 89,90, 113), m_sprites.Last().Position, 89.0f));
				}

				// Four beams cut from a 1-by-50 strip and stretched to 200 wide, the distance
				// between posts. Two stay horizontal at y ±100 and two are turned a quarter turn
				// at x ±100, so together they trace the square's edges.
				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(227, 206, 1, 50), SceneRenderer.GetScreenDim()/2.0f + new Vector2(0, 100), 80.0f));
				m_sprites.Last().SurfaceScale = new Vector2(200, m_sprites.Last().SurfaceScale.Y);
				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(227, 206, 1, 50), SceneRenderer.GetScreenDim()/2.0f + new Vector2(0, -100), 80.0f));
				m_sprites.Last().SurfaceScale = new Vector2(200, m_sprites.Last().SurfaceScale.Y);
				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(227, 206, 1, 50), SceneRenderer.GetScreenDim()/2.0f + new Vector2(100, 0), 80.0f));
				m_sprites.Last().Rotation = MathHelper.PiOver2;
				m_sprites.Last().SurfaceScale = new Vector2(200, m_sprites.Last().SurfaceScale.Y);
				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(227, 206, 1, 50), SceneRenderer.GetScreenDim()/2.0f + new Vector2(-100, 0), 80.0f));
				m_sprites.Last().Rotation = MathHelper.PiOver2;
				m_sprites.Last().SurfaceScale = new Vector2(200, m_sprites.Last().SurfaceScale.Y);

				m_text.Add("AVOID BEAMS");
				m_textPos.Add(new Vector2(40, 70));

				Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_text.Add("- Move");
				m_textPos.Add(new Vector2(100, 150));
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 96, new Vector2(60, 165), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
		}

		/// <summary>
		/// Lays out the same scenes as SetMode, but writes each hint as one multi-line string at
		/// (40,100), with the button icons placed over runs of spaces in that text, and leaves
		/// Game1.GameTypeName unchanged. It keeps the same ordering: icons come last, each with its
		/// width recorded. Init calls SetMode, not this method.
		/// </summary>
		private void SetModeBackup(Screen ownerType, bool isLeft)
		{
			if (ownerType is Basket)
			{
				m_sprites.Add(SpriteManager.GetSprite("images/games/basketBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/basketSprites", new Rectangle(141, 0, 59, 72), new Vector2(200.0f, 300.0f), 100.0f));
				m_sprites.Add(SpriteManager.GetSprite("images/games/basketSprites", new Rectangle(0, 0, 141, 182), new Vector2(SceneRenderer.GetScreenDim().X / 2.0f, SceneRenderer.GetScreenDim().Y-60.0f), 100.0f));

				m_text.Add("Collect fruit by moving\nunder it using");
				m_textPos.Add(new Vector2(40, 100));

				Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 80, new Vector2(300, 165), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Flier)
			{
				m_sprites.Add(SpriteManager.GetSprite("images/games/flierBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/flierSprites", new Rectangle(150, 0, 106, 78), SceneRenderer.GetScreenDim() / 2.0f, 1.0f));
				for (int i = 0; i < 12; i++)
				{
					m_sprites.Add(SpriteManager.GetSprite("images/games/flierSprites2", new Rectangle(156, 0, 100, 247), new Vector2(i * 60, 70 + SceneRenderer.GetRand(-50, 50)), 1.0f + 0.001f * i));
					m_sprites.Last().Color = Color.Gray;
					m_sprites.Add(SpriteManager.GetSprite("images/games/flierSprites2", new Rectangle(156, 0, 100, 247), new Vector2(i * 60, 660 + SceneRenderer.GetRand(-50, 50)), 1.0f + 0.001f * i));
					m_sprites.Last().Color = Color.Gray;
				}

				m_text.Add("Avoid the cave walls\nby holding      or       to\nfly upward and releasing\nto fly down");
				m_textPos.Add(new Vector2(40, 100));

				Buttons triggerButtonType = Buttons.RightTrigger;
				Buttons faceButtonType = Buttons.A;
				if (isLeft)
				{
					triggerButtonType = Buttons.LeftTrigger;
					faceButtonType = Buttons.X;
				}
				m_sprites.Add(ButtonCreator.GetButton(triggerButtonType, 40, new Vector2(230, 165), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
				m_sprites.Add(ButtonCreator.GetButton(faceButtonType, 40, new Vector2(315, 165), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Jumper)
			{
				m_sprites.Add(SpriteManager.GetSprite("images/games/jumperBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/jumperSprites", new Rectangle(0, 0, 50, 63), new Vector2(100.0f, 470.0f), 100.0f));
				
				m_sprites.Add(SpriteManager.GetSprite("images/games/jumperSprites", new Rectangle(253, 0, 1, 164), new Vector2(0, 600.0f), 100.0f));
				m_sprites.Last().SurfaceScale = new Vector2(400, 200);
				m_sprites.Add(SpriteManager.GetSprite("images/games/jumperSprites", new Rectangle(253, 0, 1, 164), new Vector2(540, 550.0f), 100.0f));
				m_sprites.Last().SurfaceScale = new Vector2(400, 300);

				m_text.Add("Tap      or      to jump and\navoid falling off roofs");
				m_textPos.Add(new Vector2(40, 100));

				Buttons triggerButtonType = Buttons.RightTrigger;
				Buttons faceButtonType = Buttons.A;
				if (isLeft)
				{
					triggerButtonType = Buttons.LeftTrigger;
					faceButtonType = Buttons.X;
				}
				m_sprites.Add(ButtonCreator.GetButton(triggerButtonType, 40, new Vector2(125, 125), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
				m_sprites.Add(ButtonCreator.GetButton(faceButtonType, 40, new Vector2(207, 125), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Match)
			{
				m_sprites.Add(SpriteManager.GetSprite("images/games/matchBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_text.Add("Match the person on the\nleft using         to switch\nbody parts and      or    \nto change them");
				m_textPos.Add(new Vector2(40, 100));

				float scale = 2.0f;

				int x = 0;
				int y = 0;
				int w = 146;

				Vector2 firstPos = new Vector2(120, 350);
				
				m_sprites.Add(SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(x, y, w, 79), firstPos, 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;

				m_sprites.Add(SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(x, y+79, w, 57), firstPos + new Vector2(0, -1.0f + scale*68.0f), 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;
				m_sprites.Add(SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(x, y+79+57, w, 41), firstPos + new Vector2(0, -2.0f + scale * 117.0f), 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;

				x = 391;
				y = 0;
				w = 112;
				m_sprites.Add(SpriteManager.GetSprite("images/games/matchSprites", new Rectangle(x, y, w, 79), firstPos + new Vector2(220, 0), 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;

				m_sprites.Add(new RenderSprite(m_sprites[2].GetSpriteImage(), m_sprites[2].Position + new Vector2(220, 0), 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;
				m_sprites.Add(new RenderSprite(m_sprites[3].GetSpriteImage(), m_sprites[3].Position + new Vector2(220, 0), 100.0f));
				m_sprites.Last().SurfaceScale = m_sprites.Last().SurfaceScale * scale;

				// In this layout the Match highlight uses the plain white square image rather than
				// the highlight image.
				m_sprites.Add(SpriteManager.GetSprite("images/whitesquare", m_sprites[4].Position, 80.0f));
				m_sprites.Last().SurfaceScale = new Vector2(200,m_sprites[4].SurfaceScale.Y);
				m_sprites.Last().Alpha = 0.6f;

				Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 80, new Vector2(220, 170), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);

				buttonType = Buttons.RightTrigger;
				Buttons faceButtonType = Buttons.A;
				if (isLeft)
				{
					buttonType = Buttons.LeftTrigger;
					faceButtonType = Buttons.X;
				}
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 40, new Vector2(305, 210), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
				m_sprites.Add(ButtonCreator.GetButton(faceButtonType, 40, new Vector2(390, 210), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is SpinShooter)
			{
				m_sprites.Add(SpriteManager.GetSprite("images/games/spinShootBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/spinShootSprites", new Rectangle(0, 0, 82, 88), SceneRenderer.GetScreenDim()/2.0f, 100.0f));
				m_sprites.Last().Rotation = 1.3f;

				m_sprites.Add(SpriteManager.GetSprite("images/games/spinShootSprites", new Rectangle(3, 198, 46, 54), new Vector2(240, 480), 100.0f));
				m_sprites.Last().Rotation = VectorTools.GetAngleFromVector(m_sprites.Last().Position - m_sprites[m_sprites.Count-2].Position)-MathHelper.PiOver2;
				m_sprites.Last().Color = Color.Pink;

				m_text.Add("Use            to shoot grubs\nbefore they get to you");
				m_textPos.Add(new Vector2(40, 100));

				Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 80, new Vector2(150, 130), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Superguy)
			{
				m_sprites.Add(SpriteManager.GetSprite("images/games/superguyBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/superguySprites", new Rectangle(130, 0, 126, 126), SceneRenderer.GetScreenDim() / 2.0f-new Vector2(0, 30), 100.0f));
				m_sprites.Add(SpriteManager.GetSprite("images/games/superguySprites", new Rectangle(0, 0, 48, 128), SceneRenderer.GetScreenDim() / 2.0f+new Vector2(0,SceneRenderer.GetScreenDim().Y/2.0f-190), 100.0f));

				m_text.Add("Avoid spheres using      \nto fly around them");
				m_textPos.Add(new Vector2(40, 100));

                Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 80, new Vector2(390, 130), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Targets)
			{
				m_sprites.Add(SpriteManager.GetSprite("images/games/targetBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/targetSprites", new Rectangle(150, 0, 106, 125), new Vector2(130, 350), 100.0f));
				m_sprites.Add(SpriteManager.GetSprite("images/games/targetSprites", new Rectangle(150, 125, 106, 125), new Vector2(280, 350), 100.0f));

				m_text.Add("Aim at heads using  \nbefore they turn red");
				m_textPos.Add(new Vector2(40, 100));

				Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 80, new Vector2(380, 130), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
			else if (ownerType is Fence)
			{
				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceBg", SceneRenderer.GetCameraPosition(), 0.0f));
				m_sprites.Last().SurfaceScale = SceneRenderer.GetScreenDim();
				m_sprites.Last().Color = Color.Gray;

				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(0, 0, 54, 70), SceneRenderer.GetScreenDim() / 2.0f, 100.0f));
				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(170, 221, 53, 22), SceneRenderer.GetCameraPosition(), 50.0f));

				for (int i = 0; i < 4; i++)
				{
					m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(202, 0, 53, 83), SceneRenderer.GetScreenDim() / 2.0f, 90.0f));
					if (i == 0)
						m_sprites.Last().Position = m_sprites.Last().Position + new Vector2(-100, -100);
					else if (i == 1)
						m_sprites.Last().Position = m_sprites.Last().Position + new Vector2(-100, 100);
					else if (i == 2)
						m_sprites.Last().Position = m_sprites.Last().Position + new Vector2(100, 100);
					else if (i == 3)
						m_sprites.Last().Position = m_sprites.Last().Position + new Vector2(100, -100);

					m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(166, 89,90, 113), m_sprites.Last().Position, 89.0f));
				}

				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(227, 206, 1, 50), SceneRenderer.GetScreenDim()/2.0f + new Vector2(0, 100), 80.0f));
				m_sprites.Last().SurfaceScale = new Vector2(200, m_sprites.Last().SurfaceScale.Y);
				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(227, 206, 1, 50), SceneRenderer.GetScreenDim()/2.0f + new Vector2(0, -100), 80.0f));
				m_sprites.Last().SurfaceScale = new Vector2(200, m_sprites.Last().SurfaceScale.Y);
				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(227, 206, 1, 50), SceneRenderer.GetScreenDim()/2.0f + new Vector2(100, 0), 80.0f));
				m_sprites.Last().Rotation = MathHelper.PiOver2;
				m_sprites.Last().SurfaceScale = new Vector2(200, m_sprites.Last().SurfaceScale.Y);
				m_sprites.Add(SpriteManager.GetSprite("images/games/fenceSprites2", new Rectangle(227, 206, 1, 50), SceneRenderer.GetScreenDim()/2.0f + new Vector2(-100, 0), 80.0f));
				m_sprites.Last().Rotation = MathHelper.PiOver2;
				m_sprites.Last().SurfaceScale = new Vector2(200, m_sprites.Last().SurfaceScale.Y);

				m_text.Add("Avoid beams using      \nto avoid the edges");
				m_textPos.Add(new Vector2(40, 100));

				Buttons buttonType = Buttons.RightStick;
				if (isLeft)
					buttonType = Buttons.LeftStick;
				m_sprites.Add(ButtonCreator.GetButton(buttonType, 80, new Vector2(390, 130), 100));
				m_growerStartSizes.Add(m_sprites.Last().WidthScale);
			}
		}

		/// <summary>
		/// Appends Ready (A icon) and Swap Sides (Back icon) as the final two sprites and final two
		/// texts. MoveReadyButtons, Update and HandleInput find them by counting back from the end.
		/// The label positions computed here from the zero vector are overwritten at once by
		/// MoveReadyButtons.
		/// </summary>
		private void SetReadyButton()
		{
			m_sprites.Add(ButtonCreator.GetButton(Buttons.A, 150, new Vector2(), 1.0f));
			m_text.Add("Ready");
			m_textPos.Add(m_sprites.Last().Position + new Vector2(-100, 140));

			m_sprites.Add(ButtonCreator.GetButton(Buttons.Back, 100, new Vector2(), 1000));
			m_text.Add("Swap Sides");
			m_textPos.Add(m_sprites.Last().Position + new Vector2(-100, 60));

			MoveReadyButtons();
		}

		/// <summary>
		/// Puts both buttons at x 0 when GameControls.IsLeft() is false and at the screen's right
		/// edge when it is true, Ready at y 330 and Swap Sides at y 500, with their labels offset
		/// from them. Update calls this every frame, so the buttons follow whatever side is
		/// current.
		/// </summary>
		private void MoveReadyButtons()
		{
			float xOffset = 0;
			if (GameControls.IsLeft())
				xOffset = SceneRenderer.GetScreenDim().X;
			m_sprites[m_sprites.Count - 2].Position = new Vector2(xOffset, 330);
			m_sprites[m_sprites.Count - 1].Position = new Vector2(xOffset, 500);

			m_textPos[m_textPos.Count - 2] = m_sprites[m_sprites.Count - 2].Position + new Vector2(-60, 70);
			m_textPos[m_textPos.Count - 1] = m_sprites[m_sprites.Count - 1].Position + new Vector2(-100, 20);
		}

		/// <summary>
		/// Draws every sprite in list order, then every text at a final argument of 1000.
		/// </summary>
		public override void Draw(TimeTracker gameTime)
		{
			for (int i = 0; i < m_sprites.Count; i++)
			{
				m_sprites[i].Draw(gameTime);
			}
			for (int i = 0; i < m_text.Count; i++)
			{
				// Only the heading at index 0 gets the big font.
				if (i == 0)
					SceneRenderer.DrawString(fonts.Big, m_text[i], m_textPos[i], Color.White, 1000);
				else
					SceneRenderer.DrawString(fonts.Small, m_text[i], m_textPos[i], Color.White, 1000);
			}
		}

		/// <summary>
		/// Ready triggers on the activate control for ControlManager.ActiveMenuIndex or a tap on
		/// sprite Count-2. Swap Sides triggers on the back control or a tap on sprite Count-1. Both
		/// rely on SetReadyButton having placed those buttons last.
		/// </summary>
		public override void HandleInput(TimeTracker gameTime)
		{
			if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) || GameControls.TappedRect(m_sprites[m_sprites.Count-2]))
			{
				Game1.PopScreen("");
				// Lives mode sets ModeTimer to 0. Timed mode gives 60000 ms when DifficultyMode is
				// 10 and 120000 ms otherwise, then constructs a TimedModeLayer without keeping a
				// reference.
				if (Game1.LivesModeOn)
					Game1.ModeTimer = 0;
				else
				{
					if (Game1.DifficultyMode == 10)
						Game1.ModeTimer = (1000 * 60) * 1;
					else
						Game1.ModeTimer = (1000 * 60) * 2;
					new TimedModeLayer();
				}

				if (Game1.PracticeModeEnabled)
				{
					// Practice sets a 10000 ms PreTimer and creates a fresh instance of the
					// owner's type, calls its OnRegainFocus, then constructs a PracticeModeLayer.
					// The owner must be one of the eight listed types; otherwise practiceGame
					// stays null and that call throws.
					Game1.PreTimer = (1000 * 10);

					Screen practiceGame = null;
					if (owner is Basket)
						practiceGame = new Basket();
					else if (owner is Flier)
						practiceGame = new Flier();
					else if (owner is Jumper)
						practiceGame = new Jumper();
					else if (owner is Match)
						practiceGame = new Match();
					else if (owner is SpinShooter)
						practiceGame = new SpinShooter();
					else if (owner is Superguy)
						practiceGame = new Superguy();
					else if (owner is Targets)
						practiceGame = new Targets();
					else if (owner is Fence)
						practiceGame = new Fence();

					practiceGame.OnRegainFocus("");
					new PracticeModeLayer();
				}
			}
			else if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || GameControls.TappedRect(m_sprites[m_sprites.Count - 1]))
			{
				// Switches screens with argument 2, then rebuilds the whole layout for the side
				// opposite to what GameControls.IsLeft() reports after that call, so the icons and
				// button positions change sides.
				Game1.SwitchScreens(2);
				Init(owner, !GameControls.IsLeft());
			}
		}

		/// <summary>
		/// Advances the pulse phase, resizes the icons and re-anchors the ready buttons, in that
		/// order.
		/// </summary>
		public override void Update(TimeTracker gameTime)
		{
			m_fTime += gameTime.FractionOfSecond;
			// Subtracting 2π keeps the phase small without a jump in the pulse, because sin(3t)
			// repeats every 2π/3 and 2π holds exactly three periods.
			if (m_fTime > MathHelper.TwoPi)
				m_fTime -= MathHelper.TwoPi;

			// Each icon's width is its start width times 1 + sin(3t)/8, which swings between 0.875
			// and 1.125. With Match's three icons and N sprites, entries 0 to 2 map to sprites
			// N-5, N-4 and N-3.
			for (int i = 0; i < m_growerStartSizes.Count; i++)
			{
				m_sprites[m_sprites.Count - 2 - m_growerStartSizes.Count + i].WidthScale = m_growerStartSizes[i] * (1.0f + (float)Math.Sin(m_fTime * 3.0f) / 8.0f);
			}
			MoveReadyButtons();
		}
	}
}
