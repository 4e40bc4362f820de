using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using MultiTaskWindows1;
using Renderer;
using Screens;
using Xunit;

namespace MultiTaskWindows1.Tests
{
    /// <summary>
    /// The four minigames behind the trial lock (grid slots 5-8). Each test unlocks
    /// them by its own call on the Live stand-in and picks them from the grid as a player does.
    /// Left half: W A S D and space; right half: arrows and Return.
    /// </summary>
    public class LockedMinigameTests
    {
        // Grid moves from slot 0 to each locked tile, then the confirm key.
        static readonly string[] LeftFlier = { "s", "a", "space" }, LeftTargets = { "w", "space" },
            LeftMatch = { "w", "d", "space" }, LeftFence = { "a", "w", "space" };
        static readonly string[] RightFlier = { "Down", "Left", "Return" }, RightTargets = { "Up", "Return" },
            RightMatch = { "Up", "Right", "Return" }, RightFence = { "Left", "Up", "Return" };

        [Fact]
        public void FlyingPea_HoldFliesUp_ReleaseFalls_LeavingTunnelCostsLifeAndRespawns()
        {
            try
            {
                using (GameRunner run = new GameRunner())
                {
                    ToGrid(run);
                    Press(run, LeftFlier);
                    // Still a trial: the locked tile does not start, the upsell shows instead.
                    Assert.IsType<UpsellScreen>(run.Top(true));
                    Guide.IsTrialMode = false;
                    run.Step(5);
                    Press(run, "space");
                    Press(run, RightMatch);
                    Begin(run, lives: true, practice: false);

                    Flier f = Playing<Flier>(true);
                    float y0 = FlierY(f);
                    Key("keydown", "space");
                    run.Step(20);
                    float y1 = FlierY(f);
                    Key("keyup", "space");
                    Assert.True(y1 < y0 - 10, "holding X should fly up: " + y0 + " -> " + y1);
                    Assert.True(Until(run, () => FlierY(f) > y1 + 10, 60), "released, the pea should fall");

                    Assert.True(Until(run, () => Get<bool>(f, "m_bDead"), 300), "falling out of the tunnel should crash");
                    Assert.Equal(2, Lives(f));
                    Assert.True(Until(run, () => !Get<bool>(f, "m_bDead"), 400), "the pea should come back after the crash");
                    Assert.True(InTunnel(f), "respawned inside the tunnel");
                }
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void BodyMatch_CursorChangesFeetToMatch_Scores5AndTopsUpBar_EmptyBarEndsRound()
        {
            OnTheGridWithTheTrialOff(run =>
            {
                Press(run, LeftMatch);
                Press(run, RightTargets);
                Begin(run, lives: true, practice: false);

                Match m = Playing<Match>(true);
                // The twin differs from the player's figure only in its feet.
                SetTwin(m, feetAhead: 1);
                Set(m, "m_iTimer", 5000);
                Press(run, "s", "s");
                Assert.Equal(2, Get<int>(m, "m_iSelIndex"));
                Press(run, "space");
                Assert.Equal("Score: 5", Get<string>(m, "m_scoreString"));
                Assert.True(Get<int>(m, "m_iTimer") > 15000, "a match should top up the time bar");

                Set(m, "m_iTimer", 100);
                Assert.True(Until(run, EndRound, 30), "an empty time bar should end the round");
            });
        }

        [Fact]
        public void MonsterTargets_CrosshairCollectsTarget_RedTargetFlashesAndCostsLife()
        {
            OnTheGridWithTheTrialOff(run =>
            {
                Press(run, LeftTargets);
                Press(run, RightFence);
                Begin(run, lives: true, practice: false);

                Targets t = Playing<Targets>(true);
                TargetEnemy e = Spawn(run, t);
                Pin(e, Get<RenderSprite>(t, "m_spr").Position + new Vector2(150, 0));
                float score = Get<float>(t, "m_fScore");
                Key("keydown", "d");
                bool collected = Until(run, () => !Enemies(t).Contains(e), 60);
                Key("keyup", "d");
                Assert.True(collected, "the crosshair moved over the target should collect it");
                Assert.Equal(score + 1, Get<float>(t, "m_fScore"));

                TargetEnemy red = Spawn(run, t);
                Pin(red, new Vector2(80, 560));
                Set(red, "m_transformTimer", 0);
                Assert.True(Until(run, () => !Enemies(t).Contains(red), 120), "a fully red target should strike");
                Assert.True(Get<RenderSprite>(t, "m_damage").Alpha > 0, "the strike flashes the screen");
                Assert.Equal(2, Lives(t));
            });
        }

        [Fact]
        public void BeamFence_StickMovesCat_TouchingBeamCostsLifeAndRecentres()
        {
            OnTheGridWithTheTrialOff(run =>
            {
                Press(run, LeftFence);
                Press(run, RightFlier);
                Begin(run, lives: true, practice: false);

                Fence fe = Playing<Fence>(true);
                float x0 = Cat(fe).X;
                Key("keydown", "d");
                run.Step(5);
                float x1 = Cat(fe).X;
                bool hit = Until(run, () => Lives(fe) < 3, 90);
                Key("keyup", "d");
                Assert.True(x1 > x0 + 20, "the stick should move the cat: " + x0 + " -> " + x1);
                Assert.True(hit, "walking into the beam should cost a life");
                Assert.Equal(2, Lives(fe));
                Rectangle pen = Get<Rectangle>(fe, "m_rect");
                Assert.Equal(new Vector2(pen.Center.X, pen.Center.Y), Cat(fe));
            });
        }

        /// <summary>
        /// Flying Pea (left) and Body Match (right): a Timer round, where a crash costs 10 points
        /// instead of a life, the match bar stands still and the countdown's end finishes both;
        /// then back on the grid a Lives round with practice, where a crash costs nothing, the bar
        /// stands still and a match scores nothing.
        /// </summary>
        [Fact]
        public void FlierAndMatch_TimerCrashCosts10_BarStill_CountdownEnds_ThenPracticeFree()
        {
            OnTheGridWithTheTrialOff(run =>
            {
                Press(run, LeftFlier);
                Press(run, RightMatch);
                Begin(run, lives: false, practice: false);

                Flier f = Playing<Flier>(true);
                Match m = Playing<Match>(false);
                int bar = Get<int>(m, "m_iTimer");
                Set(f, "m_fScore", 20f);
                Game1.Score += 20;
                float before = 0;
                Assert.True(Until(run, () => { bool dead = Get<bool>(f, "m_bDead"); if (!dead) before = Get<float>(f, "m_fScore"); return dead; }, 300));
                Assert.InRange(before - Get<float>(f, "m_fScore"), 9f, 10f);
                Assert.Equal(3, Lives(f));
                Assert.Equal(bar, Get<int>(m, "m_iTimer"));
                Game1.ModeTimer = 1;
                Assert.True(Until(run, EndRound, 10), "the countdown's end should end the round");
                Assert.Equal(0, Lives(f));
                Assert.True(Get<int>(m, "m_iTimer") < 0);

                NextRound(run);
                Begin(run, lives: true, practice: true);
                Assert.True(Game1.PreTimer > 0);
                Flier fp = Playing<Flier>(true);
                Match mp = Playing<Match>(false);
                Assert.True(Until(run, () => Get<bool>(fp, "m_bDead"), 300), "unheld, the pea falls out");
                Assert.Equal(3, Lives(fp));
                Assert.Equal(0f, Get<float>(fp, "m_fScore"));
                SetTwin(mp, headAhead: 1);
                Set(mp, "m_iTimer", 5000);
                Press(run, "Return");
                Assert.Equal(20000, Get<int>(mp, "m_iTimer"));
                Assert.Equal("Practice Mode", Get<string>(mp, "m_scoreString"));
            });
        }

        /// <summary>
        /// Monster Targets (left) and Beam Fence (right): a Timer round, where a red target or a
        /// beam costs 10 points instead of a life and the countdown's end finishes both; then back
        /// on the grid a Lives round with practice, where they cost nothing.
        /// </summary>
        [Fact]
        public void TargetsAndFence_TimerHitCosts10_CountdownEnds_ThenPracticeFree()
        {
            OnTheGridWithTheTrialOff(run =>
            {
                Press(run, LeftTargets);
                Press(run, RightFence);
                Begin(run, lives: false, practice: false);

                Targets t = Playing<Targets>(true);
                Fence f = Playing<Fence>(false);
                Set(t, "m_fScore", 20f);
                Set(f, "m_fScore", 20f);
                Game1.Score += 40;
                Assert.True(FenceHit(run, f, out float fenceLoss), "walking right should touch the beam");
                Assert.InRange(fenceLoss, 9f, 10f);
                Assert.Equal(3, Lives(f));
                Assert.True(RedStrike(run, t, out float targetLoss), "a fully red target should strike");
                Assert.InRange(targetLoss, 9f, 10f);
                Assert.Equal(3, Lives(t));
                Game1.ModeTimer = 1;
                Assert.True(Until(run, EndRound, 10), "the countdown's end should end the round");
                Assert.Equal(0, Lives(t));
                Assert.Equal(0, Lives(f));

                NextRound(run);
                Begin(run, lives: true, practice: true);
                Targets tp = Playing<Targets>(true);
                Fence fp = Playing<Fence>(false);
                Assert.True(FenceHit(run, fp, out _));
                Assert.Equal(3, Lives(fp));
                Assert.Equal("Practice Mode", Get<string>(fp, "m_scoreString"));
                Assert.True(RedStrike(run, tp, out _));
                Assert.Equal(3, Lives(tp));
                Assert.Equal("Practice Mode", Get<string>(tp, "m_scoreString"));
            });
        }

        // ---- driving the game ----

        /// <summary>
        /// A new game taken to the grid with the trial turned off by the test's own call, which
        /// is put back afterwards.
        /// </summary>
        static void OnTheGridWithTheTrialOff(Action<GameRunner> play)
        {
            Guide.IsTrialMode = false;
            try
            {
                using (GameRunner run = new GameRunner())
                {
                    ToGrid(run);
                    play(run);
                }
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        static void ToGrid(GameRunner run)
        {
            Assert.True(Until(run, () => run.Top(true) is PressStartScreen, 400));
            run.Hold("Escape");
        }

        static void Press(GameRunner run, params string[] keys)
        {
            foreach (string k in keys)
            {
                run.Hold(k);
            }
        }

        /// <summary>
        /// Waits for both instruction screens, sets the mode as the select screen and menu would,
        /// and presses Ready.
        /// </summary>
        static void Begin(GameRunner run, bool lives, bool practice)
        {
            Assert.True(Until(run, () => run.Top(true) is ControlScreen && run.Top(false) is ControlScreen, 300));
            Game1.LivesModeOn = lives;
            Game1.PracticeModeEnabled = practice;
            run.Hold("Return");
        }

        /// <summary>
        /// On the round's end overlay, A returns to the grid; each half confirms its tile again.
        /// </summary>
        static void NextRound(GameRunner run)
        {
            run.Hold("Return");
            run.AssertTops<GameScreen>();
            Press(run, "space", "Return");
        }

        static bool Until(GameRunner run, Func<bool> done, int frames)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                run.Step();
            }
            return done();
        }

        static void Key(string action, string key)
        {
            string args = (action == "keydown" ? "search --pid " + Environment.ProcessId + " --name . windowfocus " : "") + action + " " + key;
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            {
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Walks the cat right (right arrow) until it touches a beam; loss is the score taken.
        /// </summary>
        static bool FenceHit(GameRunner run, Fence fe, out float loss)
        {
            float before = 0;
            Key("keydown", "Right");
            bool hit = Until(run, () => { bool h = Get<int>(fe, "m_iPausePlayerTimer") > 0; if (!h) before = Get<float>(fe, "m_fScore"); return h; }, 90);
            Key("keyup", "Right");
            loss = before - Get<float>(fe, "m_fScore");
            return hit;
        }

        /// <summary>
        /// Spawns a target away from the crosshair and lets it turn red; loss is the score taken.
        /// </summary>
        static bool RedStrike(GameRunner run, Targets t, out float loss)
        {
            TargetEnemy red = Spawn(run, t);
            Pin(red, new Vector2(80, 560));
            Set(red, "m_transformTimer", 0);
            float before = 0;
            bool struck = Until(run, () => { bool s = !Enemies(t).Contains(red); if (!s) before = Get<float>(t, "m_fScore"); return s; }, 120);
            loss = before - Get<float>(t, "m_fScore");
            Assert.True(Get<RenderSprite>(t, "m_damage").Alpha > 0, "a strike flashes the screen");
            return struck;
        }

        // ---- placing things and reading the minigames' private state ----

        static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
        }

        static bool EndRound()
        {
            return (bool)typeof(Game1).GetField("m_bEndRound", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// The topmost game of that type on a half (the practice copy while practice runs).
        /// </summary>
        static T Playing<T>(bool left) where T : Screen
        {
            List<Screen> stack = (List<Screen>)typeof(Game1).GetField(left ? "m_stkScreens1" : "m_stkScreens2", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return stack.OfType<T>().Last();
        }

        static int Lives(Screen s)
        {
            return Get<List<RenderSprite>>(s, "m_lives").Count;
        }

        static float FlierY(Flier f)
        {
            return Get<SineModulatedSprite>(f, "m_spr").Sprite.Position.Y;
        }

        static bool InTunnel(Flier f)
        {
            RenderSprite s = Get<SineModulatedSprite>(f, "m_spr").Sprite;
            return Get<List<Rectangle>>(f, "m_blocks").Any(b => b.Contains((int)s.Position.X, (int)(s.Position.Y + 0.5f * s.SurfaceScale.Y)));
        }

        static Vector2 Cat(Fence fe)
        {
            return Get<AnimatedRenderSprite>(fe, "m_spr").Position;
        }

        /// <summary>
        /// Makes the twin equal to the player's figure except that the head or feet is the next
        /// one in the cycle, so one change makes the match.
        /// </summary>
        static void SetTwin(Match m, int headAhead = 0, int feetAhead = 0)
        {
            List<RenderSprite> heads = Get<List<RenderSprite>>(m, "m_matcherSpritesHeads");
            List<RenderSprite> bodies = Get<List<RenderSprite>>(m, "m_matcherSpritesBodies");
            List<RenderSprite> feet = Get<List<RenderSprite>>(m, "m_matcherSpritesFeet");
            Set(m, "m_matcherHead", heads[(Get<int>(m, "m_iHeadIndex") + headAhead) % heads.Count]);
            Set(m, "m_matcherBody", bodies[Get<int>(m, "m_iBodyIndex")]);
            Set(m, "m_matcherFeet", feet[(Get<int>(m, "m_iFeetIndex") + feetAhead) % feet.Count]);
        }

        static List<TargetEnemy> Enemies(Targets t)
        {
            return Get<List<TargetEnemy>>(t, "m_enemies");
        }

        /// <summary>
        /// Brings the next target forward to now, through the game's own spawn.
        /// </summary>
        static TargetEnemy Spawn(GameRunner run, Targets t)
        {
            for (int i = 0; i < 10; i++)
            {
                int count = Enemies(t).Count;
                Set(t, "m_iSpawnTimer", 0);
                run.Step();
                if (Enemies(t).Count > count)
                {
                    return Enemies(t).Last();
                }
            }
            throw new InvalidOperationException("no target spawned");
        }

        /// <summary>
        /// Holds a target still at p.
        /// </summary>
        static void Pin(TargetEnemy e, Vector2 p)
        {
            Set(e, "m_vStartPos", p);
            Set(e, "m_vEndPos", p);
        }
    }
}
