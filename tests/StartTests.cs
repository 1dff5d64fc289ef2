/*
 * Drives the game from its Logo scene through the GameRun harness and checks the start-up flow:
 * Logo to Title, Title's buttons, the Option and SaveLoad detours, Extra with its CG galleries,
 * and both staff rolls. Each test feeds timed commands (waits, keys, clicks, shows) to game.Run
 * and reads back one text output. Shows cuts that output into `show` blocks, and Scenes reduces it
 * to the order of scene loads. ToTitle, ToStart and ToExtra are prefixes chained in that order, so
 * a change to Title's timing shifts every later step. One test instead builds a single scene in
 * World by hand and must restore World's output afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Scene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The way in and around: Logo, Title, Extra (announcement, CG mode, privilege) and the staff rolls.
    /// </summary>
    public class StartTests
    {
        const string Buttons = "MainScript/Canvas/Buttons";
        const string Top = "MainScript/Canvas/Top";
        const string AI = "MainScript/Canvas/CGModeAI";

        // From Logo to the Title buttons after the intro, and on to Title's Start.
        static readonly string[] ToTitle = { "wait 3", "key Space", "wait 1.5" };
        /// <summary>
        /// ToStart is built from ToTitle, so both share the intro timing; the trailing 3 s wait
        /// lets Scenario load before the next command.
        /// </summary>
        static readonly string[] ToStart = ToTitle.Append("click " + Buttons + "/Start").Append("wait 3").ToArray();

        // The printed `show` blocks, each from its `scene` line to the next.
        static string[] Shows(string output) => output.Split("\nscene ").Skip(1).ToArray();

        /// <summary>
        /// Keeps only the `Scene: ` lines printed on each load, in order, so a test can compare the
        /// whole path as one array; Trim drops trailing whitespace such as a carriage return.
        /// </summary>
        static string[] Scenes(string output) =>
            output.Split('\n').Where(l => l.StartsWith("Scene: ")).Select(l => l.Trim()).ToArray();

        // A route cleared by the test's script (flag CLEAR_AI1_ROOT, back to Title), then Extra.
        static string ToExtra(GameRun game, params string[] commands)
        {
            // The script is set before Run, so it is what Scenario plays once ToStart clicks
            // Start; the 4 s wait then covers the way back to Title before Extra is clicked, which
            // only responds once the route counts as cleared.
            game.Script(GameRun.C("Generic1", "10"), GameRun.C("ChangeScene", "0"));
            return game.Run("Logo", ToStart.Concat(new[] { "wait 4", "click " + Buttons + "/Extra", "wait 2" })
                .Concat(commands).ToArray());
        }

        [Fact]
        public void Job01_Logo_PlaysItsSoundWithTheSettings_WipesIn_AndFadesOverToTitle()
        {
            using var game = new GameRun();
            // Shows at 0.1, 1.1, 2.1 and 3.6 s: the logo's sound with the wipe still at a=0.80,
            // the logo alone, Title under the fade-over panel, and Title with the panel gone.
            var first = game.Run("Logo", "wait 0.1", "show SceneManager", "wait 1", "show SceneManager",
                "wait 1", "show SceneManager", "wait 1.5", "show SceneManager", "key Space", "wait 1.5",
                "click " + Buttons + "/Option", "wait 2", "click /Canvas/Panel/SoundSE/volume2",
                "click /Canvas/Panel/Title", "wait 2");
            var shows = Shows(first);
            Assert.DoesNotContain("Error:", first);
            Assert.Contains("audio SoundPlayer(Clone)/SEPlayer clip=se00 volume=1.00", shows[0]);
            Assert.Contains("SceneManager/SceneManagerCanvas/Panel Image=- a=0.80", shows[0]);
            Assert.StartsWith("Logo", shows[1]);
            Assert.DoesNotContain("Panel", shows[1]);
            Assert.StartsWith("Title", shows[2]);
            Assert.Contains("Panel", shows[2]);
            Assert.DoesNotContain("Panel", shows[3]);

            // A second Run on the same GameRun starts again from Logo but keeps the saved option,
            // so the SE volume set with volume2 comes back as 0.40, against 1.00 on the first run.
            var again = game.Run("Logo", "wait 0.1", "show SceneManager");
            Assert.Contains("audio SoundPlayer(Clone)/SEPlayer clip=se00 volume=0.40", again);
        }

        [Fact]
        public void Job02_Title_IntroWaitsForAKey_ExtraGreyed_LoadAndStartLeadToTheirScenes()
        {
            using var game = new GameRun();
            // The first show at 3 s comes before the key: the buttons exist but are transparent
            // (a=0.00) while bgm01 already plays. The Extra click that follows lands on a greyed
            // button and must not change scene, which the Scenes list checks.
            var output = game.Run("Logo", "wait 3", "show " + Buttons, "key Space", "wait 1.5", "show " + Buttons,
                "click " + Buttons + "/Extra", "wait 2", "click " + Buttons + "/Load", "wait 2.5", "show /Canvas/Panel",
                "click /Canvas/Panel/Return", "wait 1.1", "show " + Buttons, "wait 1",
                "click " + Buttons + "/Start", "wait 3");
            var shows = Shows(output);
            Assert.DoesNotContain("Error:", output);
            Assert.Contains("Buttons CanvasGroup a=0.00 i=True b=False", shows[0]);
            Assert.Contains("audio SoundPlayer(Clone)/BGMPlayer clip=bgm01 volume=1.00", shows[0]);
            Assert.Contains("Buttons CanvasGroup a=1.00 i=True b=True", shows[1]);
            Assert.Contains("Buttons/Extra Image=- a=0.50 Button i=False", shows[1]);
            Assert.Contains("Canvas/Panel Image=load", shows[2]);
            Assert.Contains("Buttons CanvasGroup a=1.00 i=True b=True", shows[3]);
            Assert.Equal(new[] { "Scene: Logo", "Scene: Title", "Scene: SaveLoad", "Scene: Title", "Scene: Scenario" },
                Scenes(output));
            Assert.Contains("Log: scenario01", output);
        }

        [Fact]
        public void Job02_Title_OptionAndBack_ThenQuitEndsTheProgram()
        {
            using var game = new GameRun();
            // The `show` after Quit prints nothing, so the output has to end on the Quit line.
            var output = game.Run("Logo", ToTitle.Concat(new[] { "click " + Buttons + "/Option", "wait 2",
                "click /Canvas/Panel/Previous", "wait 2", "click " + Buttons + "/Quit", "show" }).ToArray());
            Assert.DoesNotContain("Error:", output);
            Assert.Equal(new[] { "Scene: Logo", "Scene: Title", "Scene: Option", "Scene: Title" }, Scenes(output));
            Assert.EndsWith("\nQuit", output.TrimEnd());
        }

        [Fact]
        public void Job01_Switcher_ChangeScenePreviousWithoutAPreviousSceneLogsItsErrorAndStays()
        {
            // This test works on World directly: it saves the output sink, resets the world and
            // collects lines in a list. The finally block resets again and restores the sink so
            // later tests get a normal World.
            var lines = new List<string>();
            var output = World.Output;
            World.Reset();
            World.Output = lines.Add;
            try
            {
                // A minimal scene: a SceneManager carrying the Switcher, with the
                // SceneManagerCanvas and its Panel image beneath it, the same names the Logo test
                // reads.
                World.RegisterScene("Only", () =>
                {
                    var canvas = new GameObject("SceneManagerCanvas");
                    canvas.transform.SetParent(new GameObject("SceneManager", typeof(Switcher)).transform);
                    new GameObject("Panel", typeof(Image)).transform.SetParent(canvas.transform);
                });
                World.LoadScene("Only");
                // previousScene is static, so it is cleared explicitly; a value left by an earlier
                // test in the same process could let the call load another scene.
                Switcher.previousScene = null;
                GameObject.Find("SceneManager").GetComponent<Switcher>().ChangeScenePrevious();
                // Three seconds give any scene change time to happen; the expected lines show that
                // none did and only the error was logged.
                World.Run(3);
                Assert.Equal(new[] { "Scene: Only", "Error: 直前のシーン情報がありません。" }, lines);
            }
            finally
            {
                World.Reset();
                World.Output = output;
            }
        }

        [Fact]
        public void Job13_Extra_AnnouncementClosesOnAClick_HomePage_BackToTitle_ExtraScenariosLocked()
        {
            using var game = new GameRun();
            // Extra1 and Extra2 are clicked while locked; the harness answers with `cannot reach`
            // instead of clicking, and that reply is what the assertions look for.
            var output = ToExtra(game, "show " + Top, "click " + Top + "/Extra1", "click " + Top + "/Extra2",
                "click MainScript/Canvas/Announcement", "wait 1.5", "show MainScript/Canvas",
                "click " + Top + "/HomePage", "click " + Top + "/Title", "wait 3");
            var shows = Shows(output);
            Assert.DoesNotContain("Error:", output);
            Assert.Contains("Top/Extra1 Image=- a=1.00 CanvasGroup a=1.00 i=False b=False", shows[0]);
            Assert.Contains("Top/Extra2 Image=- a=1.00 CanvasGroup a=1.00 i=False b=False", shows[0]);
            Assert.Contains("host: cannot reach " + Top + "/Extra1", output);
            Assert.Contains("host: cannot reach " + Top + "/Extra2", output);
            Assert.Contains("audio SoundPlayer(Clone)/BGMPlayer clip=bgm06", shows[0]);
            Assert.DoesNotContain("Announcement", shows[1]);
            Assert.Contains("OpenURL: http://www.studio.example", output);
            Assert.Equal("Scene: Title", Scenes(output).Last());
        }

        [Fact]
        public void Job14_CGMode_GalleriesEnterAndLeave_StillViewedKeyByKey_CG03Locked()
        {
            using var game = new GameRun();
            // CG03 is clicked first while locked. CG01 then opens its still over the gallery with
            // the thumbnails faded out; Space closes it, Kitou and AI switch galleries, and Return
            // goes back to Top.
            var output = ToExtra(game, "click " + Top + "/CGMode", "wait 1", "show MainScript/Canvas",
                "click " + AI + "/Thumbnails/CG03", "click " + AI + "/Thumbnails/CG01", "wait 3", "show " + AI,
                "key Space", "wait 1.5", "show " + AI,
                "click " + AI + "/Kitou", "wait 1", "show MainScript/Canvas",
                "click MainScript/Canvas/CGModeKitou/AI", "wait 1", "click " + AI + "/Return", "wait 1",
                "show MainScript/Canvas");
            var shows = Shows(output);
            Assert.DoesNotContain("Error:", output);
            Assert.Contains("Top CanvasGroup a=1.00 i=False b=False", shows[0]);
            Assert.Contains("CGModeAI CanvasGroup a=1.00 i=True b=True", shows[0]);
            Assert.Contains("host: cannot reach " + AI + "/Thumbnails/CG03", output);
            Assert.Contains("Blackout/NewStill Image=cg01 a=1.00", shows[1]);
            Assert.Contains("CGModeAI/Thumbnails CanvasGroup a=0.00", shows[1]);
            Assert.DoesNotContain("Blackout", shows[2]);
            Assert.Contains("CGModeAI CanvasGroup a=1.00 i=True b=True", shows[2]);
            Assert.Contains("CGModeKitou CanvasGroup a=1.00 i=True b=True", shows[3]);
            Assert.DoesNotContain("CGModeAI", shows[3]);
            Assert.Contains("Top CanvasGroup a=1.00 i=True b=True", shows[4]);
            // Top/CGMode is the Top button itself, so it is removed before checking that no
            // gallery is left in the canvas.
            Assert.DoesNotContain("CGMode", shows[4].Replace("Top/CGMode", ""));
        }

        [Fact]
        public void Job17_Staffroll_AfterTheStartRoute_PicturesMusicHeldKeyExtraMessage_ThenTitleOpensExtra()
        {
            using var game = new GameRun();
            // Four Return keys, the choice at If2/Button1 and three more Returns play the start
            // route to its end, and the 1.7 s wait lands on the first staff roll. Space is held
            // for 10 s, and 35 s after release the second roll shows with its music over. 80 s
            // later the Extra message waits for Space, which leads back to Logo and then through
            // ToTitle.
            var output = game.Run("Logo", ToStart.Concat(new[] { "key Return", "wait 1", "key Return", "wait 1",
                "key Return", "wait 1", "key Return", "wait 1", "click ScriptEngine/InteractionCanvas/If2/Button1",
                "wait 1", "key Return", "wait 1", "key Return", "wait 1", "key Return", "wait 1.7", "show Canvas",
                "hold Space", "wait 10", "show Canvas", "release Space", "wait 35", "show Canvas", "wait 80",
                "show Canvas/ExtraOpen", "key Space", "wait 3" }).Concat(ToTitle)
                .Append("show " + Buttons + "/Extra").ToArray());
            var shows = Shows(output);
            Assert.DoesNotContain("Error:", output);
            Assert.Contains("Canvas/StaffRoll1/Image Image=staffroll1_ai1", shows[0]);
            Assert.Contains("audio SoundPlayer(Clone)/BGMPlayer clip=bgm10", shows[0]);
            // The 4 s music plays on unscaled time: still on after 10 s of a five times faster roll.
            Assert.Contains("audio SoundPlayer(Clone)/BGMPlayer clip=bgm10", shows[1]);
            Assert.Contains("Canvas/StaffRoll2/Image Image=staffroll2_ai1", shows[2]);
            Assert.DoesNotContain("audio", shows[2]);
            Assert.Contains("Text=\"EXTRAモードがオープンしました。\"", shows[3]);
            Assert.Equal(new[] { "Scene: Logo", "Scene: Title", "Scene: Scenario", "Scene: Staffroll", "Scene: Logo",
                "Scene: Title" }, Scenes(output));
            // Back on Title the Extra button is now fully shown (a=1.00) and clickable, where
            // Job02 found it greyed at 0.50.
            Assert.Contains("Buttons/Extra Image=- a=1.00 Button i=True", shows[4]);
        }

        [Fact]
        public void Job17_Staffroll2_ShowsItsFourPictures_ThenExtra()
        {
            using var game = new GameRun();
            // ChangeScene 2 at the start of Scenario leads straight into the second staff roll, so
            // the route need not be played.
            game.Script(GameRun.C("ChangeScene", "2"));
            var output = game.Run("Logo", ToStart.Concat(new[] { "wait 1.5", "show Canvas", "wait 2", "show Canvas",
                "wait 2", "show Canvas", "wait 2", "show Canvas", "wait 10" }).ToArray());
            AssertStaffroll2(output);
        }

        /// <summary>
        /// Shows taken 1.5, 3.5, 5.5 and 7.5 s after ToStart each carry the next picture,
        /// staffroll2_1 to staffroll2_4, and the final 10 s wait ends in Extra.
        /// </summary>
        static void AssertStaffroll2(string output)
        {
            var shows = Shows(output);
            Assert.DoesNotContain("Error:", output);
            for (var n = 0; n < 4; n++)
                Assert.Contains("Canvas/Image Image=staffroll2_" + (n + 1), shows[n]);
            Assert.Contains("audio SoundPlayer(Clone)/BGMPlayer clip=bgm09", shows[0]);
            Assert.Equal("Scene: Extra", Scenes(output).Last());
        }
    }
}
