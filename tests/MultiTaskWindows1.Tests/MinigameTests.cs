using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Renderer;
using Screens;
using Xunit;

namespace MultiTaskWindows1.Tests
{
    /// <summary>
    /// Fruit Catch, Roof Jump, Spin Shooter, Super Flier. Each round is reached as a
    /// player reaches it: splash, Start, a tile on each half, Ready. The game under test is on the
    /// left half (W A S D, Space); the right half plays Fruit Catch or Spin Shooter with its
    /// spawns held back so it cannot end the round or change the score.
    /// </summary>
    public class MinigameTests
    {
        // Grid slot -> keys that reach it from slot 0 (slot 1 Superguy, 2 Jumper, 3 SpinShooter,
        // 4 Basket).
        static readonly string[][] LeftPath = { new string[0], new[] { "d" }, new[] { "d", "d" }, new[] { "s" }, new[] { "s", "d" } };
        static readonly string[][] RightPath = { new string[0], new[] { "Right" }, new[] { "Right", "Right" }, new[] { "Down" }, new[] { "Down", "Right" } };

        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static object Get(object o, string name) { return o.GetType().GetField(name, Any).GetValue(o); }
        static void Set(object o, string name, object v) { o.GetType().GetField(name, Any).SetValue(o, v); }
        static int Lives(Screen s) { return ((IList)Get(s, "m_lives")).Count; }
        static float Score(Screen s) { return Convert.ToSingle(Get(s, s is Basket ? "m_iScore" : "m_fScore")); }
        static bool RoundOver() { return (bool)typeof(Game1).GetField("m_bEndRound", Any).GetValue(null); }

        static List<Screen> Stack(bool left)
        {
            return (List<Screen>)typeof(Game1).GetField(left ? "m_stkScreens1" : "m_stkScreens2", Any).GetValue(null);
        }

        /// <summary>The screen <paramref name="down"/> places below the top of a half.</summary>
        static Screen Below(bool left, int down)
        {
            List<Screen> s = Stack(left);
            return s[s.Count - 1 - down];
        }

        /// <summary>
        /// Holds back a game's own spawning (fruit, grubs, spheres) so only the things a test
        /// places are in play.
        /// </summary>
        static void Calm(Screen s)
        {
            foreach (string f in new[] { "m_iNextSpawn", "m_iEnemySpawnTimer", "m_iOrbSpawnTimer" })
            {
                if (s.GetType().GetField(f, Any) != null)
                {
                    Set(s, f, 1000000);
                }
            }
        }

        /// <summary>
        /// Splash, Start, picks grid slot <paramref name="left"/> on the left half and
        /// <paramref name="right"/> on the right, waits for both instruction screens and presses
        /// Ready. Timer mode is chosen with Back on the grid, as a player chooses it. Practice Mode
        /// is on (the default), so a practice copy of each game runs first; it is returned.
        /// </summary>
        static Screen StartRound(GameRunner run, int left, int right, bool timer)
        {
            run.Until(() => run.Top(true) is PressStartScreen, 400);
            run.Hold("Escape");
            run.Step(3);
            if (timer)
            {
                run.Hold("Tab");
            }
            Assert.Equal(!timer, Game1.LivesModeOn);
            foreach (string k in LeftPath[left]) run.Hold(k);
            run.Hold("space");
            foreach (string k in RightPath[right]) run.Hold(k);
            run.Hold("Return");
            run.Until(() => run.Top(true) is ControlScreen && run.Top(false) is ControlScreen, 200);
            run.Hold("Return");
            Assert.IsType<PracticeModeLayer>(run.Top(true));
            Assert.True(Game1.PreTimer > 0);
            Stack(true).ForEach(Calm);
            Stack(false).ForEach(Calm);
            return Below(true, 1);
        }

        /// <summary>
        /// Lets the practice run out (shortened to 0.3 s) and returns the real game, on top in
        /// Lives mode, under the countdown layer in Timer mode.
        /// </summary>
        static Screen EndPractice(GameRunner run)
        {
            Game1.PreTimer = 300;
            run.Until(() => !Stack(true).Exists(x => x is PracticeModeLayer), 60);
            Assert.Equal(Game1.LivesModeOn, Game1.ModeTimer <= 0);
            return Below(true, Game1.LivesModeOn ? 0 : 1);
        }

        static void TrimToLastLife(Screen s)
        {
            IList lives = (IList)Get(s, "m_lives");
            while (lives.Count > 1) lives.RemoveAt(0);
        }

        static void SetScore(Screen s, int v)
        {
            Set(s, s is Basket ? "m_iScore" : "m_fScore", s is Basket ? (object)v : (float)v);
            Game1.Score = v;
        }

        // ---- Fruit Catch ----

        static RenderSprite Fruit(Basket b, float x, float y)
        {
            RenderSprite f = new RenderSprite(((List<SpriteImage>)Get(b, "m_fruitImages"))[0], new Vector2(x, y), 10);
            ((List<RenderSprite>)Get(b, "m_fruit")).Add(f);
            return f;
        }

        static int FruitCount(Basket b) { return ((List<RenderSprite>)Get(b, "m_fruit")).Count; }
        static float CatcherX(Basket b) { return ((SineModulatedSprite)Get(b, "m_character")).Sprite.Position.X; }
        static bool Chewing(Basket b) { return (int)Get(b, "m_iAnimTimer") < 5 * 70; }

        /// <summary>A fruit falls 200 to the right of the catcher and off the bottom.</summary>
        static void Miss(GameRunner run, Basket b)
        {
            Fruit(b, CatcherX(b) + 200, 550);
            run.Until(() => FruitCount(b) == 0, 60);
        }

        [Fact]
        public void FruitCatch_CatchScoresAndChews_MissCostsLife_LastMissEndsRound()
        {
            using (GameRunner run = new GameRunner())
            {
                Basket p = Assert.IsType<Basket>(StartRound(run, 4, 3, false));
                Miss(run, p);
                Assert.Equal(3, Lives(p));

                Basket b = Assert.IsType<Basket>(EndPractice(run));
                // Dropped near the left edge, out of reach of the catcher in the middle.
                Fruit(b, 80, 0);
                Assert.True(CatcherX(b) - 80 > 100);
                run.Hold("a", 20);
                run.Until(() => FruitCount(b) == 0, 200);
                Assert.Equal(1f, Game1.Score);
                Assert.Equal("Score: 1", Get(b, "m_scoreString"));
                Assert.True(Chewing(b), "no chew after the catch");
                Assert.Equal(3, Lives(b));

                Miss(run, b);
                Assert.Equal(2, Lives(b));
                Assert.Equal(1f, Game1.Score);
                Assert.False(RoundOver());

                TrimToLastLife(b);
                Miss(run, b);
                Assert.Equal(0, Lives(b));
                Assert.True(RoundOver());
            }
        }

        [Fact]
        public void FruitCatch_PracticeScoresAndCostsNothing_TimerMissCostsTenPoints()
        {
            using (GameRunner run = new GameRunner())
            {
                Basket p = Assert.IsType<Basket>(StartRound(run, 4, 3, true));
                Fruit(p, CatcherX(p), 550);
                run.Until(() => FruitCount(p) == 0, 60);
                Assert.True(Chewing(p), "practice fruit not caught");
                Miss(run, p);
                Assert.Equal(0f, Game1.Score);
                Assert.Equal("Practice Mode", Get(p, "m_scoreString"));
                Assert.Equal(3, Lives(p));

                Basket b = Assert.IsType<Basket>(EndPractice(run));
                SetScore(b, 15);
                Miss(run, b);
                Assert.Equal(5f, Game1.Score);
                Assert.Equal("Score: 5", Get(b, "m_scoreString"));
                Assert.Equal(3, Lives(b));
            }
        }

        // ---- Roof Jump ----

        static bool Grounded(Jumper j) { return (bool)Get(j, "m_bOnGround"); }
        static Vector2 Runner(Jumper j) { return ((AnimatedRenderSprite)Get(j, "m_spr")).Position; }

        /// <summary>
        /// Once the runner stands on a roof, its roof is made to end just ahead and, past a gap of
        /// 70 (wider than the runner, as the game's gaps are), the next roof rises as a wall too
        /// tall to clear. Steps until the fall is dealt with; returns the score just before.
        /// </summary>
        static float Fall(GameRunner run, Jumper j)
        {
            run.Until(() => Grounded(j), 120);
            List<RenderSprite> roofs = (List<RenderSprite>)Get(j, "m_buildings");
            for (int i = 0; i < roofs.Count; i++)
            {
                Vector2 size = i == 0 ? new Vector2(350, 150) : new Vector2(2000, 500);
                roofs[i].SurfaceScale = size;
                roofs[i].Position = new Vector2((i == 0 ? -200 : 220) + size.X / 2, 640 - size.Y / 2);
            }
            float before = 0;
            run.Until(() => { if ((int)Get(j, "m_iBlinkTimer") > 0) return true; before = Score(j); return false; }, 200);
            return before;
        }

        [Fact]
        public void RoofJump_JumpLeavesRoof_FallCostsLife_LastFallEndsRound()
        {
            using (GameRunner run = new GameRunner())
            {
                Jumper p = Assert.IsType<Jumper>(StartRound(run, 2, 4, false));
                Fall(run, p);
                Assert.Equal(3, Lives(p));

                Jumper j = Assert.IsType<Jumper>(EndPractice(run));
                run.Until(() => Grounded(j), 120);
                // The runner's roof is stretched 600 further ahead, so the jump can't land in a gap.
                List<RenderSprite> roofs = (List<RenderSprite>)Get(j, "m_buildings");
                foreach (RenderSprite roof in roofs) roof.Position += new Vector2(roof == roofs[0] ? 0 : 600, 0);
                roofs[0].SurfaceScale += new Vector2(1200, 0);
                float roofY = Runner(j).Y;
                run.Hold("space");
                Assert.True(Runner(j).Y < roofY - 30, "no jump");

                Fall(run, j);
                Assert.Equal(2, Lives(j));
                Assert.False(RoundOver());

                // Respawned over the wall, the runner falls again.
                TrimToLastLife(j);
                run.Until(RoundOver, 200);
                Assert.Equal(0, Lives(j));
            }
        }

        [Fact]
        public void RoofJump_PracticeFallCostsNothing_TimerFallCostsTenPoints()
        {
            using (GameRunner run = new GameRunner())
            {
                Jumper p = Assert.IsType<Jumper>(StartRound(run, 2, 4, true));
                Fall(run, p);
                Assert.Equal(3, Lives(p));
                Assert.Equal(0f, Score(p));
                Assert.Equal("Practice Mode", Get(p, "m_scoreString"));

                Jumper j = Assert.IsType<Jumper>(EndPractice(run));
                SetScore(j, 15);
                float before = Fall(run, j);
                Assert.Equal(before - 10, Score(j), 3);
                Assert.Equal(3, Lives(j));

                // Hard at score 200, roofs move 30 a frame: the next roof's edge passes 20 inside
                // the runner's while the runner is deep in the gap, and the runner still falls.
                Game1.DifficultyMode = 10;
                SetScore(j, 200);
                List<RenderSprite> roofs = (List<RenderSprite>)Get(j, "m_buildings");
                for (int i = 0; i < roofs.Count; i++) roofs[i].Position = new Vector2(86 + roofs[i].SurfaceScale.X / 2 + 2000 * i, 640 - roofs[i].SurfaceScale.Y / 2);
                ((AnimatedRenderSprite)Get(j, "m_spr")).Position = new Vector2(Runner(j).X, 600);
                foreach (string f in new[] { "m_bOnGround", "m_bFail" }) Set(j, f, false);
                Set(j, "m_iBlinkTimer", 0);
                Set(j, "m_vVel", Vector2.Zero);
                run.Step();
                Assert.True((bool)Get(j, "m_bFail"), "pulled up out of the gap");
            }
        }

        // ---- Spin Shooter ----

        static void Grub(SpinShooter s, float x, float y)
        {
            typeof(SpinShooter).GetMethod("SpawnEnemy", Any).Invoke(s, null);
            List<SineModulatedSprite> grubs = (List<SineModulatedSprite>)Get(s, "m_enemies");
            grubs[grubs.Count - 1].Sprite.Position = new Vector2(x, y);
        }

        static int GrubCount(SpinShooter s) { return ((List<SineModulatedSprite>)Get(s, "m_enemies")).Count; }

        /// <summary>A grub right of the turret (at the centre, 240, 320); the stick aims right.</summary>
        static void ShootGrub(GameRunner run, SpinShooter s)
        {
            Grub(s, 440, 320);
            run.Hold("d", 40);
            run.Until(() => GrubCount(s) == 0, 30);
            Assert.True(((List<AnimatedRenderSprite>)Get(s, "m_explode"))[0].Position.X > 300, "grub not shot");
        }

        /// <summary>A grub crawls into the turret from above.</summary>
        static void GrubReaches(GameRunner run, SpinShooter s)
        {
            Grub(s, 240, 220);
            run.Until(() => GrubCount(s) == 0, 120);
        }

        [Fact]
        public void SpinShooter_AimedShotKillsGrubAndScores_GrubReachingTurretCostsLife_LastEndsRound()
        {
            using (GameRunner run = new GameRunner())
            {
                SpinShooter p = Assert.IsType<SpinShooter>(StartRound(run, 3, 4, false));
                GrubReaches(run, p);
                Assert.Equal(3, Lives(p));

                SpinShooter s = Assert.IsType<SpinShooter>(EndPractice(run));
                ShootGrub(run, s);
                Assert.Equal(1f, Game1.Score);
                Assert.Equal("Score: 1", Get(s, "m_scoreString"));
                Assert.Equal(3, Lives(s));

                GrubReaches(run, s);
                Assert.Equal(2, Lives(s));
                Assert.False(RoundOver());

                TrimToLastLife(s);
                GrubReaches(run, s);
                Assert.Equal(0, Lives(s));
                Assert.True(RoundOver());
            }
        }

        [Fact]
        public void SpinShooter_PracticeKillAndHitCountNothing_TimerHitCostsTenPoints()
        {
            using (GameRunner run = new GameRunner())
            {
                SpinShooter p = Assert.IsType<SpinShooter>(StartRound(run, 3, 4, true));
                ShootGrub(run, p);
                GrubReaches(run, p);
                Assert.Equal(0f, Game1.Score);
                Assert.Equal("Practice Mode", Get(p, "m_scoreString"));
                Assert.Equal(3, Lives(p));

                SpinShooter s = Assert.IsType<SpinShooter>(EndPractice(run));
                SetScore(s, 15);
                GrubReaches(run, s);
                Assert.Equal(5f, Game1.Score);
                Assert.Equal("Score: 5", Get(s, "m_scoreString"));
                Assert.Equal(3, Lives(s));
            }
        }

        // ---- Super Flier ----

        static RenderSprite Flier(Superguy g) { return (RenderSprite)Get(g, "m_spr"); }
        static int Spheres(Superguy g) { return ((List<RenderSprite>)Get(g, "m_orbs")).Count; }
        static int Blink(Superguy g) { return (int)Get(g, "m_iBlinkTime"); }

        /// <summary>A sphere 100 wide dropped 250 above the flier's current place.</summary>
        static void SphereOver(Superguy g)
        {
            RenderSprite o = new RenderSprite(((List<SpriteImage>)Get(g, "m_orbImgs"))[0], Flier(g).Position - new Vector2(0, 250), 10);
            o.WidthScale = 100;
            ((List<RenderSprite>)Get(g, "m_orbs")).Add(o);
        }

        /// <summary>A sphere falls onto the flier; returns the score just before the hit.</summary>
        static float Hit(GameRunner run, Superguy g)
        {
            SphereOver(g);
            float before = 0;
            run.Until(() => { if (Blink(g) > 0) return true; before = Score(g); return false; }, 120);
            return before;
        }

        [Fact]
        public void SuperFlier_FlyingAsideDodgesSphere_HitCostsLife_LastHitEndsRound()
        {
            using (GameRunner run = new GameRunner())
            {
                Superguy p = Assert.IsType<Superguy>(StartRound(run, 1, 4, false));
                Hit(run, p);
                Assert.Equal(3, Lives(p));

                Superguy g = Assert.IsType<Superguy>(EndPractice(run));
                SphereOver(g);
                float x = Flier(g).Position.X;
                run.Hold("a", 20);
                Assert.True(Flier(g).Position.X < x - 150, "flier did not move");
                run.Until(() => Spheres(g) == 0, 200);
                Assert.Equal(3, Lives(g));

                Hit(run, g);
                Assert.Equal(2, Lives(g));
                Assert.False(RoundOver());

                TrimToLastLife(g);
                run.Until(() => Blink(g) <= 0, 200);
                Hit(run, g);
                Assert.Equal(0, Lives(g));
                Assert.True(RoundOver());
            }
        }

        [Fact]
        public void SuperFlier_PracticeHitCostsNothing_TimerHitCostsTenPoints()
        {
            using (GameRunner run = new GameRunner())
            {
                Superguy p = Assert.IsType<Superguy>(StartRound(run, 1, 4, true));
                Hit(run, p);
                Assert.Equal(3, Lives(p));
                Assert.Equal(0f, Score(p));
                Assert.Equal("Practice Mode", Get(p, "m_scoreString"));

                Superguy g = Assert.IsType<Superguy>(EndPractice(run));
                SetScore(g, 15);
                float before = Hit(run, g);
                // The frame's time score comes first: well under a point.
                Assert.InRange(Score(g) - (before - 10), 0f, 0.2f);
                Assert.Equal(3, Lives(g));
            }
        }
    }
}
