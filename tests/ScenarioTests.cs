/*
 * Drives the Scenario scene through Play, which reaches Title's Start before the test's own
 * inputs, and checks what the `show` steps print. Shows cuts the output into one block per `show`,
 * so most assertions index those blocks in the order the shows were given, while Count tallies
 * literal occurrences. Script positions count from zero, so adding or removing an entry moves
 * every jump target after it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    /// <summary>
    /// The Scenario scene and its commands, each on a small script of the test's own, entered from
    /// Title's Start. A `WaitOrInput 60` in a script is a checkpoint the test leaves with `key Z`.
    /// </summary>
    public class ScenarioTests
    {
        /// <summary>
        /// Display is a click on the scenario's Display object, which in these scripts advances
        /// lines and closes overlays; the other constants are show steps for one subtree each.
        /// </summary>
        const string Display = "click ScriptEngine/InteractionCanvas/Interaction/Display";
        const string SystemButton = "click ScriptEngine/InteractionCanvas/Interaction/SystemAndroid/";
        const string Overlay = "show ScriptEngine/OverlayCanvas";
        const string Pictures = "show ScriptEngine/ImageCanvas";
        const string Message = "show ScriptEngine/OverlayCanvas/MessageOverlayFrameWithName/Message";
        const string Backlog = "show ScriptEngine/OverlayCanvas/BacklogOverlay";
        /// <summary>
        /// Two strings, so it can stand in a script list beside the other entries; the script holds
        /// on it until the test presses Z.
        /// </summary>
        static readonly string[] Checkpoint = { "WaitOrInput", "60" };

        static string Play(GameRun game, params string[] input)
        {
            // Same route as the Save tests: logo, Space, Title's Start, then three seconds for the
            // script to begin.
            var enter = new[] { "wait 3", "key Space", "wait 1", "click MainScript/Canvas/Buttons/Start", "wait 3" };
            return game.Run("Logo", enter.Concat(input).ToArray());
        }

        // What each `show` printed, in order (its object lines only).
        static string[] Shows(string output)
        {
            // Each show's output starts after a "\nscene " break; text before the first one is
            // dropped, and a block ends at its first log-style line such as "Log: " or "Scene: ".
            // Example: "Log: a\nscene Scenario\nX\nLog: b" gives the one block "Scenario\nX".
            return output.Split("\nscene ").Skip(1)
                .Select(s => string.Join("\n", s.Split('\n').TakeWhile(l => !Regex.IsMatch(l, "^[A-Za-z]+: "))))
                .ToArray();
        }

        /// <summary>
        /// Escaped, so brackets and parentheses in part count literally; overlapping matches count
        /// once.
        /// </summary>
        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void Job03_ScenarioPlay_StartScriptShowsItsFirstLineInputAdvancesAndScriptAndSceneChange()
        {
            using var game = new GameRun();
            // Plays the game's own start script: a full show after five seconds, Space, a message
            // show, Return, the choice's second button, then a click and eight seconds to reach
            // the staff roll.
            var output = Play(game, "wait 5", "show", "key Space", "wait 1", Message, "key Return", "wait 1",
                "click ScriptEngine/InteractionCanvas/If2/Button2", "wait 2", Display, "wait 8", "show Canvas");
            var shows = Shows(output);
            Assert.Contains("ImagePanel/Background(Clone) Image=bg00 a=1.00", shows[0]);
            Assert.Contains("ImagePanel/CharaImage CanvasGroup a=1.00", shows[0]);
            Assert.Contains("Speaker Text=\"アイ\"", shows[0]);
            Assert.Contains("Message Text=\"こんにちは。はじめまして。\"", shows[0]);
            Assert.Contains("BGMPlayer clip=bgm02", shows[0]);
            // The second line is added below the first on the same page.
            Assert.Contains("Text=\"こんにちは。はじめまして。\\n今日はいい天気ですね。\"", shows[1]);
            Assert.Contains("args is 家でゆっくりしましょう。", output);
            // The line of the other answer never runs.
            Assert.DoesNotContain("一緒に", output);
            Assert.Contains("Scene: Staffroll", output);
            // shows[2] is the Canvas show taken in the Staffroll scene.
            Assert.Contains("Canvas/StaffRoll1/Image Image=staffroll1_ai2", shows[2]);

            // Space finishes a line being typed, Return goes on; ChangeScript runs the next script
            // from its start and nothing after it, and that script's ChangeScene 2 leaves.
            game.Script(C("Message", "始め", "0", "0"), C("Message", "あいうえおかきくけこさしすせそたちつてと", "0", "1"),
                C("ChangeScript", "ex_scenario01"), C("Message", "誤", "0", "2"));
            // After the first click the long line is typing: a show at 0.2 s, Space, a show 0.1 s
            // later, then Return, four seconds, a full show, and a click with eight seconds to
            // leave.
            output = Play(game, "wait 2", Display, "wait 0.2", Message, "key Space", "wait 0.1", Message,
                "key Return", "wait 4", "show", Display, "wait 8");
            shows = Shows(output);
            // Typed part way at 0.2 s: it has begun but lacks its last character.
            Assert.Contains("Text=\"始め\\nあ", shows[0]);
            Assert.DoesNotContain("と\"", shows[0]);
            Assert.Contains("Text=\"始め\\nあいうえおかきくけこさしすせそたちつてと\"", shows[1]);
            Assert.Contains("Log: ex_scenario01", output);
            Assert.Contains("Background(Clone) Image=bg01 a=1.00", shows[2]);
            Assert.Contains("\\nエクストラシナリオ１です。\"", shows[2]);
            // The entry after ChangeScript never runs.
            Assert.DoesNotContain("誤", output);
            Assert.Contains("Scene: Staffroll2", output);
            Assert.DoesNotContain("Error:", output);
        }

        [Fact]
        public void Job04_MessageCommands_TypeSpeakIconClearFrameAndEffect()
        {
            using var game = new GameRun();
            // Markup line: the colour tag stays in the text, the ruby tag goes, and the
            // backslash-n in the argument breaks the line.
            game.Script(C("Message", "<color=red>赤</color>い<ruby=うみ>海\\n二行目", "0", "0"),
                C("MessageWithSpeaker", "話す", "アイ", "1", "1"), C("ClearMessage"), C("Speaker", "名前"),
                C("MessageFontSize", "30"), C("HideMessageOverlay"), Checkpoint,
                C("ChangeMessageFrame", "0"), C("ShowSpeakerIcon", "2"), C("MessageWithSpeakerIcon", "アイコン", "1", "0", "2"),
                C("HideSpeakerIcon"), C("MessageWithEffect", "効果", "1", "3"), C("ChangeScene", "0"));
            // Shows after the first line, after the speaker line, at the checkpoint after
            // ClearMessage and HideMessageOverlay, after Z and the icon line, and after two clicks
            // at the effect line.
            var output = Play(game, "wait 2", Overlay, Display, "wait 0.5", Overlay, Display, "wait 1", Overlay,
                "key Z", "wait 1", Overlay, Display, "wait 0.5", Display, "wait 1", Overlay, Display, "wait 2");
            var shows = Shows(output);
            // The ruby tag is gone from the text and its reading is drawn in a Ruby clone.
            Assert.Contains("FrameWithName/Message Text=\"<color=red>赤</color>い海\\n二行目\"", shows[0]);
            Assert.Contains("FrameWithName/Message/Ruby(Clone) Text=\"うみ\"", shows[0]);
            // The speaker line is added below the first and its voice clip plays.
            Assert.Contains("Message Text=\"<color=red>赤</color>い海\\n二行目\\n話す\"", shows[1]);
            Assert.Contains("VoicePlayer clip=001", shows[1]);
            // ClearMessage empties the text, speaker and ruby; the overlay faded out.
            Assert.Contains("MessageOverlayFrameWithName Image=- a=0.80 CanvasGroup a=0.00", shows[2]);
            Assert.Contains("FrameWithName/Message Text=\"\"", shows[2]);
            // The Speaker command after ClearMessage sets the name again.
            Assert.Contains("Speaker Text=\"名前\"", shows[2]);
            Assert.DoesNotContain("Ruby", shows[2]);
            // The frame with an image replaces the named one and fades in with the icon.
            Assert.DoesNotContain("FrameWithName", shows[3]);
            Assert.Contains("MessageOverlayFrameWithImage Image=- a=1.00 CanvasGroup a=1.00", shows[3]);
            Assert.Contains("FrameWithImage/SpeakerIcon Image=(200x200) a=1.00", shows[3]);
            Assert.Contains("FrameWithImage/Message Text=\"アイコン\"", shows[3]);
            // HideSpeakerIcon removed the icon before the effect line.
            Assert.DoesNotContain("SpeakerIcon", shows[4]);
            // The effect line plays no voice and waits for a click of its own.
            Assert.Contains("Message/TextEffect(Clone) Text=\"効\"", shows[4]);
            Assert.DoesNotContain("VoicePlayer", shows[4]);
            Assert.DoesNotContain("Error:", output);
        }

        [Fact]
        public void Job05_PictureCommands_ShowAndHideBackgroundImageEffectAndWipe()
        {
            using var game = new GameRun();
            // Two ShowBg in a row, then an image, before the first checkpoint; a second group of
            // hides and a wipe before the next.
            game.Script(C("WipeIn", "0.5", "0"), C("ShowBg", "0.5", "2"), C("ShowBg", "0.5", "1"), C("ShowImage", "1", "10", "20", "1", "1"),
                C("Effect", "0"), C("DisplayEffect", "0", "0"), Checkpoint,
                C("HideImage", "1", "1"), C("EffectStop", "0"), C("DisplayEffect", "1", "0"), C("HideBg", "0.5"),
                C("WipeOut", "0.5", "1"), Checkpoint, C("DisplayEffect", "0", "0"), C("DisplayEffect", "0", "1"), C("ChangeScene", "0"));
            // Shows pictures and wipe at each checkpoint, then SceneManager 0.2 s after the last
            // Z, while the two final DisplayEffect entries run.
            var output = Play(game, "wait 5", Pictures, Overlay + "/Wipe", "key Z", "wait 3", Pictures, Overlay + "/Wipe",
                "key Z", "wait 0.2", "show SceneManager", "wait 2");
            var shows = Shows(output);
            Assert.Contains("ImagePanel/Background(Clone) Image=bg01 a=1.00", shows[0]);
            Assert.Contains("ImagePanel/Image(Clone) Image=(200x200) a=1.00", shows[0]);
            // Listed after the background, so the image is drawn over it.
            Assert.True(shows[0].IndexOf("Image(Clone)") > shows[0].IndexOf("Background(Clone)"));
            // One background: the second ShowBg replaced the first.
            Assert.Equal(1, Count(shows[0], "Background(Clone)"));
            // White is present at the first checkpoint and gone by the second.
            Assert.Contains("ImagePanel/White", shows[0]);
            Assert.Contains("Wipe Image=- a=0.00", shows[1]);
            // HideBg fades the background to 0 but keeps its object.
            Assert.Contains("ImagePanel/Background(Clone) Image=- a=0.00", shows[2]);
            Assert.DoesNotContain("Image(Clone)", shows[2]);
            Assert.DoesNotContain("White", shows[2]);
            Assert.Contains("Wipe Image=- a=1.00", shows[3]);
            // The vibration goes on at once without its wait flag and holds the script with it.
            var pair = output.IndexOf("DisplayEffect args is 0,0\nLog: CommandProcess: command id is DisplayEffect args is 0,1");
            Assert.True(pair > 0);
            // The next show header falls between that pair and the ChangeScene log, so the second
            // effect was still holding the script 0.2 s after Z.
            Assert.InRange(output.IndexOf("\nscene ", pair), pair, output.IndexOf("ChangeScene args", pair));
            Assert.DoesNotContain("Error:", output);
        }

        [Fact]
        public void Job06_CharacterCommands_ShowFaceOrderEffectAndHide()
        {
            using var game = new GameRun();
            // Four checkpoints split the script into stages, one show each.
            game.Script(C("ShowChara3", "3", "0", "0", "1"), C("ShowChara3", "5", "4", "0", "1"), C("ChangeFace", "3", "5", "1"),
                C("CharaOrder", "3"), Checkpoint,
                C("HideChara", "3", "1"), C("ShowChara", "1", "2", "1", "1"), C("ShowChara2", "2", "3", "0"),
                C("ChangeFace2", "2", "0", "6", "9", "35", "1"), C("CharaEffect", "1", "0"), C("CharaEffectReplace", "1", "4", "0"),
                C("HideChara", "4", "1"), Checkpoint, C("ShowChara3", "5", "1", "0", "1"), C("ShowChara", "6", "0", "0", "0"),
                C("ShowChara", "6", "0", "2", "1"), C("ShowChara", "6", "0", "0", "1"), Checkpoint, C("HideCharaAll"), Checkpoint,
                C("ChangeScene", "0"));
            var output = Play(game, "wait 5", Pictures, "key Z", "wait 6", Pictures, "key Z", "wait 3", Pictures,
                "key Z", "wait 2", Pictures, "key Z", "wait 2");
            var shows = Shows(output);
            // The ShowChara3 character, shown first, has its face now and is drawn last.
            Assert.Equal(2, Count(shows[0], "ImagePanel/CharaImage CanvasGroup a=1.00"));
            // The Face line comes after the last CharaImage header, so the character with that
            // face is listed last.
            Assert.True(shows[0].IndexOf("CharaImage/Body/Face ") > shows[0].LastIndexOf("ImagePanel/CharaImage "));
            // It is hidden, and so is ShowChara's character under its replaced id; ShowChara2's came with its parts.
            Assert.Equal(2, Count(shows[1], "ImagePanel/CharaImage CanvasGroup a=1.00"));
            Assert.DoesNotContain("Body/Face", shows[1]);
            Assert.Contains("CharaImage/faceparts3 Image=(300x600) a=1.00", shows[1]);
            // A character shown again at another place, or queued twice, moves there.
            Assert.Equal(3, Count(shows[2], "ImagePanel/CharaImage CanvasGroup a=1.00"));
            // HideCharaAll leaves no character at all.
            Assert.DoesNotContain("CharaImage", shows[3]);
            Assert.DoesNotContain("Error:", output);
        }

        [Fact]
        public void Job08_FlowCommands_VariablesJumpsChoicesWaitsLinkAndSystemButtons()
        {
            using var game = new GameRun();
            var wrong = C("Message", "誤", "0", "0");
            // From zero: JumpIf v 2 8 goes past ChangeScene 3 at 7 on the first pass, each right
            // answer jumps past the wrong line after its choice, and the closing Jump 7 lands on
            // ChangeScene 3.
            game.Script(C("InteractUserObject", "0"), Checkpoint, C("InteractUserObject", "1"), C("Generic1", "3"),
                C("InteractUser", "0"), C("DeclareVar", "v", "2"), C("JumpIf", "v", "2", "8"), C("ChangeScene", "3"),
                C("If2WithVar", "A", "B", "c"), C("JumpIf", "c", "2", "11"), wrong,
                C("If2WithId", "X", "Y", "13", "12"), wrong,
                C("If3WithVar", "P", "Q", "R", "d"), C("JumpIf", "d", "3", "16"), wrong,
                C("If3WithId", "L", "M", "N", "17", "18", "17"), wrong,
                C("DeclareVar", "enableif2", "1"), C("DeclareVar", "enableif4", "1"), C("If4WithVar", "1", "2", "3", "4", "e"),
                C("JumpIf", "e", "4", "23"), wrong,
                C("DisplayLink", "https://example.com/"), C("Message", "正", "0", "0"), C("Wait", "2"), C("Jump", "7"));
            var ifs = "click ScriptEngine/InteractionCanvas/If";
            // Clicks B (c = 2, to 11), X (to 13), If3's third (d = 3, to 16) and its second (M, to
            // 18); If4's Button1 is not enabled, so only Button4 sets e = 4 and jumps to 23.
            var output = Play(game, "wait 4", "show ScriptEngine/InteractionCanvas", "key Z", "wait 1", "show ScriptEngine/InteractionCanvas",
                ifs + "2/Button2", "wait 1", ifs + "2/Button1", "wait 1", ifs + "3/Button3", "wait 1", ifs + "3/Button2", "wait 1",
                "show ScriptEngine/InteractionCanvas/If4", ifs + "4/Button1", "wait 0.5", ifs + "4/Button4", "wait 1",
                Display, "wait 0.5", Display, "wait 1", "show MainScript", "wait 3");
            var shows = Shows(output);
            // At the first checkpoint the input layer is hidden, while the system buttons are
            // visible but read i=False b=False.
            Assert.Contains("Interaction CanvasGroup a=0.00", shows[0]);
            Assert.Contains("SystemAndroid CanvasGroup a=1.00 i=False b=False", shows[0]);
            Assert.Contains("If2/Button2/Text Text=\"B\"", shows[1]);
            Assert.Contains("SystemAndroid CanvasGroup a=1.00 i=False b=False", shows[1]);
            // By the If2 choice the system row has no Save entry.
            Assert.DoesNotContain("SystemAndroid/Save", shows[1]);
            Assert.Contains("If4/Button1 Image=- a=1.00 Button i=False", shows[2]);
            Assert.Contains("If4/Button4 Image=- a=1.00 Button i=True", shows[2]);
            Assert.DoesNotContain("誤", output);
            // The first click after the link opens it, the second one goes on; Wait holds the scene,
            // then the last command's jump reaches the ChangeScene.
            Assert.Contains("OpenURL: https://example.com/", output);
            // The link opens before Wait is logged, so the first click only opens it.
            Assert.True(output.IndexOf("OpenURL: https://example.com/") < output.IndexOf("command id is Wait args"));
            // The MainScript show during Wait is still in the Scenario scene.
            Assert.StartsWith("Scenario", shows[3]);
            // Extra comes after the last Scenario show, reached through Jump 7.
            Assert.True(output.IndexOf("Scene: Extra") > output.LastIndexOf("scene Scenario"));
            Assert.DoesNotContain("Error:", output);

            // A script's decimal times read the same where the system writes a decimal comma.
            game.Locale = "de_DE.UTF-8";
            game.Script(C("Wait", "0.5"), C("ChangeScene", "0"));
            Assert.Equal(2, Count(Play(game, "wait 1"), "Scene: Title"));
        }

        [Fact]
        public void Job09_ScenarioControls_BacklogHideOverlaySkipAndAuto()
        {
            using var game = new GameRun();
            // 一 appears twice, so the second time it is already read.
            game.Script(C("Message", "一", "0", "0"), C("ClearMessage"), C("Message", "二", "0", "1"), C("ClearMessage"),
                C("Message", "三", "0", "2"), C("Message", "一", "0", "0"), C("Message", "四", "0", "3"),
                C("Message", "五", "0", "4"), C("Message", "六", "0", "5"), C("ChangeScene", "0"));
            var page = "click ScriptEngine/OverlayCanvas/BacklogOverlay/Page";
            var scroll = "scroll ScriptEngine/InteractionCanvas/Interaction/Display ";
            // Opens the backlog at 三, pages back and forward, closes it with a click, reopens it
            // with scroll 1 and closes with scroll -3, then hides the overlay, clicks twice, skips
            // and starts Auto.
            var output = Play(game, "wait 2", Display, "wait 0.5", Display, "wait 0.5",
                SystemButton + "Backlog", "wait 1", Backlog, page + "Prev", "wait 0.5", Backlog, page + "Next", "wait 0.5",
                Display, "wait 1", Backlog, scroll + "1", "wait 1", Backlog, scroll + "-3", "wait 1", Backlog,
                SystemButton + "HideOverlay", "wait 0.5", "show ScriptEngine", Display, "wait 0.5", "show ScriptEngine",
                Display, "wait 0.5", SystemButton + "Skip", "wait 1", "show ScriptEngine/InteractionCanvas", Message,
                SystemButton + "Auto", "wait 1", Message, "wait 2", Message, Display, "wait 2");
            var shows = Shows(output);
            Assert.Contains("BacklogOverlay Image=- a=1.00 CanvasGroup a=1.00", shows[0]);
            // The newest backlog page holds 二, with only the previous-page button shown.
            Assert.Contains("Backlog Text=\"二\"", shows[0]);
            Assert.Contains("PagePrev Image=- a=1.00 CanvasGroup a=1.00", shows[0]);
            Assert.Contains("PageNext Image=- a=1.00 CanvasGroup a=0.00", shows[0]);
            Assert.Contains("Backlog Text=\"一\"", shows[1]);
            Assert.Contains("BacklogOverlay Image=- a=1.00 CanvasGroup a=0.00", shows[2]);
            Assert.Contains("BacklogOverlay Image=- a=1.00 CanvasGroup a=1.00", shows[3]);
            Assert.Contains("Backlog Text=\"二\"", shows[3]);
            Assert.Contains("BacklogOverlay Image=- a=1.00 CanvasGroup a=0.00", shows[4]);
            // HideOverlay hides both the input layer and the message frame.
            Assert.Contains("Interaction CanvasGroup a=0.00", shows[5]);
            Assert.Contains("FrameWithName Image=- a=0.80 CanvasGroup a=0.00", shows[5]);
            // A click brings the overlay back without going on.
            Assert.Contains("Interaction CanvasGroup a=1.00", shows[6]);
            Assert.Contains("FrameWithName Image=- a=0.80 CanvasGroup a=1.00", shows[6]);
            Assert.Contains("Message Text=\"三\"", shows[6]);
            // Skip passes the line read before and stops at the unread one; Auto goes on after its interval.
            Assert.Contains("Skip Image=- a=1.00 Button i=False", shows[7]);
            // Skip passed the second 一 and stopped at 四; one second into Auto the text is
            // unchanged.
            Assert.Contains("Message Text=\"三\\n一\\n四\"", shows[8]);
            Assert.Contains("Message Text=\"三\\n一\\n四\"", shows[9]);
            // Two more seconds of Auto add 五.
            Assert.Contains("Message Text=\"三\\n一\\n四\\n五\"", shows[10]);
            // The click that ends Auto leaves the next line waiting for a click of its own.
            Assert.DoesNotContain("ChangeScene", output);
            Assert.DoesNotContain("Error:", output);
        }

        [Fact]
        public void Rule_Message_TypingClosesItsTagRubyLeavesTheTextAndBackslashNBreaks()
        {
            using var game = new GameRun();
            // ClearMessage before the marked line, so no earlier line sits in front of the typed
            // text.
            game.Script(C("Message", "始め", "0", "0"), C("ClearMessage"), C("Message", "<b>太字</b>と<ruby=るび>字\\n次", "0", "1"),
                C("ChangeScene", "0"));
            // Eight message shows 0.05 s apart while the line types.
            var typing = Enumerable.Repeat(new[] { "wait 0.05", Message }, 8).SelectMany(x => x);
            var output = Play(game, new[] { "wait 2", Display }.Concat(typing).ToArray());
            var shows = Shows(output);
            // A bold run typed part way keeps its closing tag: one character, then two.
            Assert.Contains("Message Text=\"<b>太</b>\"", shows[0]);
            Assert.Contains("Message Text=\"<b>太字</b>\"", shows[1]);
            // Typed through, the ruby reading stays out of the text and the backslash-n breaks the
            // line.
            Assert.Contains("Message Text=\"<b>太字</b>と字\\n次\"", shows[7]);
            Assert.Contains("Message/Ruby(Clone) Text=\"るび\"", shows[7]);
            Assert.DoesNotContain("Error:", output);
        }

        [Fact]
        public void Rule_ChangeFace2_EachFacePartIdReplacesOnlyItsOwnPart()
        {
            using var game = new GameRun();
            // Two ChangeFace2 entries before the first checkpoint and one more after it.
            game.Script(C("ShowChara3", "3", "2", "0", "1"), C("ChangeFace2", "3", "6", "9", "0", "16", "1"),
                C("ChangeFace2", "3", "15", "35", "35", "35", "1"), Checkpoint,
                C("ChangeFace2", "3", "22", "9", "35", "35", "1"), Checkpoint, C("ChangeScene", "0"));
            // Shows at the first checkpoint, 0.1 s after Z while the last ChangeFace2 runs, and a
            // second later.
            var output = Play(game, "wait 5", Pictures, "key Z", "wait 0.1", Pictures, "wait 1", Pictures, "key Z", "wait 2");
            var shows = Shows(output);
            for (var part = 1; part <= 5; part++)
            {
                Assert.Equal(1, Count(shows[0], "CharaImage/faceparts" + part + " "));
                // During that change only part 1 has two objects; every other part keeps one.
                Assert.Equal(part == 1 ? 2 : 1, Count(shows[1], "CharaImage/faceparts" + part + " "));
                Assert.Equal(1, Count(shows[2], "CharaImage/faceparts" + part + " "));
            }
            // No sixth part object is made.
            Assert.DoesNotContain("faceparts6", output);
            Assert.DoesNotContain("Error:", output);
        }

        [Fact]
        public void Rule_Engine_JumpsGoBackAndForthAndJumpIfNeedsItsValue()
        {
            using var game = new GameRun();
            // Trace from zero: n is 0, so JumpIf at 1 falls through, and so does JumpIf m at 2, as
            // m was never declared; 一 shows. Then n becomes 1 and Jump 1 now jumps to 6, past the
            // m check. X goes back to 3 for a second 一, and Y goes on to ChangeScene 0.
            game.Script(C("DeclareVar", "n", "0"), C("JumpIf", "n", "1", "6"), C("JumpIf", "m", "1", "6"),
                C("Message", "一", "0", "0"), C("DeclareVar", "n", "1"), C("Jump", "1"),
                C("If2WithId", "X", "Y", "3", "7"), C("ChangeScene", "0"));
            var ifs = "click ScriptEngine/InteractionCanvas/If2/Button";
            var output = Play(game, "wait 2", Display, "wait 1", ifs + "1", "wait 1", Display, "wait 1", ifs + "2", "wait 2");
            // Counts from that trace: 一 and the choice twice each, the m check once, and Title on
            // entry and at the end.
            Assert.Equal(2, Count(output, "args is 一,0,0"));
            Assert.Equal(1, Count(output, "args is m,1,6"));
            Assert.Equal(2, Count(output, "If2WithId"));
            Assert.Equal(2, Count(output, "Scene: Title"));
            Assert.DoesNotContain("Error:", output);
        }
    }
}
