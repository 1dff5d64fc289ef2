/*
 * Checks what the game keeps across a restart by driving one GameRun with lists of input steps. A
 * first Run changes settings, saves a slot or sets flags, and a second Run of the same game must
 * find them again in the files under its Dir. Go and From build each list from the steps that
 * reach Title and click one of its buttons. Branch and SaveAtB2 give the Load tests a script and a
 * save at a known line, and AssertRestored checks the scene a load of that save must rebuild.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    /// <summary>
    /// What the game keeps: the Option settings, the save slots and loading them, the already-read
    /// lines and the unlock flags, each across a restart of the program (a second Run).
    /// </summary>
    public class SaveTests
    {
        /// <summary>
        /// Steps from the Logo scene to the Title buttons: three seconds, Space, then one more
        /// second before Go clicks a button.
        /// </summary>
        static readonly string[] ToTitle = { "wait 3", "key Space", "wait 1" };
        /// <summary>
        /// Object paths as the game prints them, used both as targets of click, type and show steps
        /// and to match output lines; Panel holds the Option and SaveLoad panels.
        /// </summary>
        const string Title = "MainScript/Canvas/Buttons/";
        const string Panel = "Canvas/Panel/";
        const string Sys = "ScriptEngine/InteractionCanvas/Interaction/SystemAndroid/";
        const string Message = "ScriptEngine/OverlayCanvas/MessageOverlayFrameWithName/Message";

        /// <summary>
        /// Joins input lists end to end in argument order, so each piece's steps run after the
        /// previous piece's.
        /// </summary>
        static string[] From(params string[][] parts) => parts.SelectMany(p => p).ToArray();

        /// <summary>
        /// Example: Go("Load", "x") gives wait 3, key Space, wait 1, click
        /// MainScript/Canvas/Buttons/Load, wait 3, x.
        /// </summary>
        static string[] Go(string button, params string[] then) =>
            From(ToTitle, new[] { "click " + Title + button, "wait 3" }, then);

        // Background, character and music (paused until after B1), then a choice whose second answer
        // jumps over the first; after B1, the characters move (one shown twice), and a choice with no
        // option enabled jumps over a wrong line.
        static readonly string[][] Branch =
        {
            C("InteractUser", "1"), C("PlayBGM", "1.0", "2", "1"), C("PauseBGM"), C("ShowBg", "1.0", "0"), C("WipeIn", "1.0", "0"),
            C("ShowChara3", "0", "2", "0", "1"), C("If2WithId", "A", "B", "7", "10"),
            C("Message", "A1", "0", "0"), C("Message", "A2", "0", "1"), C("Jump", "20"),
            C("Message", "B1", "0", "2"), C("ShowChara3", "0", "4", "0", "1"), C("ShowChara", "1", "0", "1", "0"),
            C("ShowChara", "1", "0", "3", "1"), C("ShowChara", "1", "0", "0", "1"),
            C("RestartBGM"), C("If4WithVar", "1", "2", "3", "4", "e"), C("JumpIf", "e", "0", "19"),
            C("Message", "誤", "0", "5"), C("Message", "B2", "0", "3"), C("Message", "END", "0", "4"),
        };

        // Chooses B and saves at B2 in slot 4 (page 2, Data1).
        static readonly string[] SaveAtB2 =
        {
            "click ScriptEngine/InteractionCanvas/If2/Button2", "wait 2", "key Space", "wait 3",
            "click " + Sys + "Save", "wait 3", "click " + Panel + "Pages/page2", "click " + Panel + "Data1",
            "click " + Panel + "Return", "wait 3",
        };

        /// <summary>
        /// State that loading the Branch save taken at B2 must rebuild: both B lines in the
        /// message, the background, the characters and the music.
        /// </summary>
        static void AssertRestored(string output)
        {
            Assert.Contains(Message + " Text=\"B1\\nB2\"", output);
            Assert.Contains("ImagePanel/Background(Clone) Image=bg00 a=1.00", output);
            // Exactly two, though Branch shows characters five times, so a character shown again
            // must not come back from the load as an extra copy.
            Assert.Equal(2, Regex.Matches(output, "ImagePanel/CharaImage CanvasGroup a=1.00").Count);
            Assert.Contains("audio SoundPlayer(Clone)/BGMPlayer clip=bgm02 volume=1.00", output);
            // Logged failures start with "Error:", so any failure during the load fails here.
            Assert.DoesNotContain("Error:", output);
        }

        [Fact]
        public void Job12_Option_SavesSettingsOnLeavingAndShowsThemAfterARestart()
        {
            // One GameRun for both Runs, so the second Run starts on the files the first one
            // wrote.
            using var game = new GameRun();
            // Leaves Option once with Previous and once with Title, setting options before each,
            // so both ways out must save.
            var first = game.Run("Logo", Go("Option",
                "click " + Panel + "TextSpeedNormal/Fast", "click " + Panel + "SkipSystem/ReadAndUnread",
                "click " + Panel + "SoundBGM/volume2", "wait 0.1", "show SoundPlayer(Clone)/BGMPlayer",
                "click " + Panel + "Previous", "wait 3", "click " + Title + "Option", "wait 3",
                "click " + Panel + "TextSpeedAlready/Slow", "click " + Panel + "Title", "wait 3"));
            // The show just after picking volume2 gives 0.40 on the playing BGM, so the level
            // takes effect at once.
            Assert.Contains("audio SoundPlayer(Clone)/BGMPlayer clip=bgm01 volume=0.40", first);
            // Three Title scenes: after the logo, after Previous and after Title.
            Assert.Equal(3, Regex.Matches(first, "Scene: Title").Count);

            // The second Run only opens Option and shows it, so every value it prints was read
            // back from the saved settings.
            var next = game.Run("Logo", Go("Option", "show " + Panel));
            Assert.Contains(Panel + "TextSpeedNormal/Fast Image=- a=1.00", next);
            Assert.Contains(Panel + "TextSpeedAlready/Slow Image=- a=1.00", next);
            Assert.Contains(Panel + "SkipSystem/ReadAndUnread Image=- a=1.00", next);
            Assert.Contains(Panel + "SoundBGM/volume2 Image=- a=1.00", next);
            // volume3 stays hidden while volume2 is lit, so restoring a level does not light the
            // levels above it.
            Assert.Contains(Panel + "SoundBGM/volume3 Image=- a=0.00", next);
            Assert.Contains("BGMPlayer clip=bgm01 volume=0.40", next);
            Assert.DoesNotContain("Error:", first + next);
        }

        [Fact]
        public void Job12_Option_GameEndSavesAndQuitsAndHomePageOpensTheSite()
        {
            using var game = new GameRun();
            // SoundSE Off is changed right before GameEnd, with no Previous or Title after it, so
            // GameEnd itself must save it.
            var first = game.Run("Logo", Go("Option",
                "click " + Panel + "HomePage", "click " + Panel + "SoundSE/Off", "click " + Panel + "GameEnd", "wait 1"));
            Assert.Contains("OpenURL: http://homepage.example", first);
            // Quit must be the last thing printed.
            Assert.EndsWith("Quit", first.Trim());

            var next = game.Run("Logo", Go("Option", "show " + Panel + "SoundSE"));
            // Off lit at 0.90 and volume1 hidden after the restart show that the Off saved by
            // GameEnd was read back.
            Assert.Contains(Panel + "SoundSE/Off Image=- a=0.90", next);
            Assert.Contains(Panel + "SoundSE/volume1 Image=- a=0.00", next);
        }

        [Fact]
        public void Job10_Save_WritesTheSlotWithDateTitleThumbnailAndMemoThenReturnsToTheSameLine()
        {
            using var game = new GameRun();
            // Saves at the first line into page 1 Data1, types a memo, then visits pages 3, 2 and
            // 1, showing Data1 on 3 and 1, before Return.
            var output = game.Run("Logo", Go("Start", "wait 3", "click " + Sys + "Save", "wait 3",
                "click " + Panel + "Data1", "type " + Panel + "Data1/Memo before the walk",
                "click " + Panel + "Pages/page3", "show " + Panel + "Data1", "click " + Panel + "Pages/page2",
                "click " + Panel + "Pages/page1", "show " + Panel + "Data1",
                "click " + Panel + "Return", "wait 3", "show " + Message, "key Space", "wait 2"));
            Assert.Contains("Scene: SaveLoad", output);
            // Page 3's Data1 shows index 7, (3 - 1) * 3 + 1, and the dash title of an unused slot.
            Assert.Contains(Panel + "Data1/Index Text=\"7\"", output);
            Assert.Contains(Panel + "Data1/Title Text=\"─────\"", output);
            Assert.Contains(Panel + "Data1/Thumbnail Image=capture0 a=1.00", output);
            // Four-digit year, month and day with slashes, then hour and minute joined by a
            // full-width colon.
            Assert.Matches(Panel + @"Data1/Date Text=""\d{4}/\d\d/\d\d \d\d：\d\d""", output);
            Assert.Contains(Panel + "Data1/Title Text=\"第一話\"", output);
            Assert.Contains(Panel + "Data1/Memo InputField=\"before the walk\" i=True", output);
            // Slot 1 is stored as user0.dat with capture0.png as its thumbnail: file numbers count
            // from zero.
            Assert.True(File.Exists(Path.Combine(game.Dir, "save/capture0.png")));
            Assert.Contains("before the walk", File.ReadAllText(Path.Combine(game.Dir, "save/user0.dat")));
            // After Return the scenario shows the line it was saved on, and the Space after that
            // runs the next Message.
            Assert.Contains(Message + " Text=\"こんにちは。はじめまして。\"", output);
            Assert.Contains("command id is Message args is 今日はいい天気ですね。", output);
            Assert.DoesNotContain("Error:", output);
        }

        [Fact]
        public void Job10_Save_LockedSlotIsNotOverwritten()
        {
            using var game = new GameRun();
            var slot = Path.Combine(game.Dir, "save/user0.dat");
            // First Run saves into Data1 and locks it.
            game.Run("Logo", Go("Start", "wait 3", "click " + Sys + "Save", "wait 3", "click " + Panel + "Data1",
                "click " + Panel + "Data1/Lock"));
            var saved = File.ReadAllBytes(slot);

            // The second Run saves from one line further on, so any write to Data1 would change
            // its bytes; Data2 gives a save that must go through.
            var output = game.Run("Logo", Go("Start", "wait 3", "key Space", "wait 2", "click " + Sys + "Save",
                "wait 3", "show " + Panel + "Data1/Lock", "click " + Panel + "Data1", "click " + Panel + "Data2"));
            Assert.Contains(Panel + "Data1/Lock Image=- a=1.00", output);
            // Same bytes, so the click on the locked Data1 wrote nothing.
            Assert.Equal(saved, File.ReadAllBytes(slot));
            Assert.True(File.Exists(Path.Combine(game.Dir, "save/user1.dat")));
        }

        [Fact]
        public void Job11_Load_FromTitleRestartsAtTheSavedLineWithPictureCharacterMusicAndChoice()
        {
            using var game = new GameRun();
            // Branch positions count from zero: If2WithId sends A to 7 (A1) and B to 10 (B1), Jump
            // 20 goes to END, and JumpIf e 0 19 goes past the wrong line at 18.
            game.Script(Branch);
            game.Run("Logo", Go("Start", From(new[] { "wait 3" }, SaveAtB2)));
            // Page 2 Data1 is user3.dat, the fourth slot counted from zero.
            Assert.True(File.Exists(Path.Combine(game.Dir, "save/user3.dat")));

            var output = game.Run("Logo", Go("Load", "click " + Panel + "Pages/page2", "click " + Panel + "Data1",
                "wait 4", "show ScriptEngine"));
            Assert.Contains("Log: Load Complete", output);
            // No line of the A path is run while the save is loaded.
            Assert.DoesNotContain("args is A1", output);
            AssertRestored(output);
        }

        [Fact]
        public void Job11_Load_FromTheScenarioLoadButtonGoesBackToTheSavedLine()
        {
            using var game = new GameRun();
            game.Script(Branch);
            // After saving, Space goes on to END before Load is used from the scenario's own
            // system buttons.
            var output = game.Run("Logo", Go("Start", From(new[] { "wait 3" }, SaveAtB2, new[]
            {
                "key Space", "wait 2", "click " + Sys + "Load", "wait 3", "click " + Panel + "Pages/page2",
                "click " + Panel + "Data1", "wait 4", "show ScriptEngine",
            })));
            // END was reached, so the B1 and B2 state checked next comes from the load and not
            // from where play had got to.
            Assert.Contains("command id is Message args is END", output);
            Assert.Contains("Log: Load Complete", output);
            AssertRestored(output);
        }

        [Fact]
        public void Job11_Load_SavedAtTheLineAChoiceJumpedToResumesOnThatLine()
        {
            using var game = new GameRun();
            // Uses the game's own start script: two lines, the choice's second button, then a save
            // in page 1 Data1 at the line that choice jumped to.
            game.Run("Logo", Go("Start", "wait 4", "key Space", "wait 2", "key Space", "wait 2",
                "click ScriptEngine/InteractionCanvas/If2/Button2", "wait 3", "click " + Sys + "Save", "wait 3",
                "click " + Panel + "Data1"));

            var output = game.Run("Logo", Go("Load", "click " + Panel + "Data1", "wait 4", "show " + Message));
            Assert.Contains("command id is Message args is 家でゆっくりしましょう。", output);
            // The second Run never logs ClearMessage, so nothing empties the message between the
            // load and the resumed line.
            Assert.DoesNotContain("ClearMessage", output);
        }

        [Fact]
        public void Job4_AlreadyRead_LineReadOnceIsTypedAtTheAlreadyReadSpeed()
        {
            using var game = new GameRun();
            // Twenty letters, too many for Slow typing to finish in the two seconds before the
            // show.
            game.Script(C("InteractUser", "1"), C("Message", "ABCDEFGHIJKLMNOPQRST", "0", "0"), C("Message", "END", "0", "1"));
            // Unread lines typed Slow and read ones Fast; the first Run shows the line half typed,
            // then waits and presses Space so it counts as read.
            var first = game.Run("Logo", Go("Option", "click " + Panel + "TextSpeedNormal/Slow",
                "click " + Panel + "TextSpeedAlready/Fast", "click " + Panel + "Title", "wait 3",
                "click " + Title + "Start", "wait 2", "show " + Message, "wait 3", "key Space", "wait 1"));
            Assert.Contains(Message + " Text=\"ABC", first);
            Assert.DoesNotContain("ABCDEFGHIJKLMNOPQRST\"", first);

            // After the restart the same line is already read, so two seconds at Fast print it
            // whole.
            var next = game.Run("Logo", Go("Start", "wait 2", "show " + Message));
            Assert.Contains(Message + " Text=\"ABCDEFGHIJKLMNOPQRST\"", next);
        }

        [Fact]
        public void Job8_13_Generic1_ClearFlagsOpenTitleExtraThenExtra1AfterARestart()
        {
            using var game = new GameRun();
            // A Run that only starts the script is enough to run Generic1 10 and set its flag.
            game.Script(C("Generic1", "10"));
            game.Run("Logo", Go("Start"));
            // After the restart Extra opens, and Extra1 is drawn but reads i=False b=False until
            // flag 11 is set too.
            var one = game.Run("Logo", Go("Extra", "show MainScript/Canvas/Top/Extra1"));
            Assert.Contains("Scene: Extra", one);
            Assert.Contains("Top/Extra1 Image=- a=1.00 CanvasGroup a=1.00 i=False b=False", one);

            // New script, so this Run sets flag 11 while flag 10 stays from before.
            game.Script(C("Generic1", "11"));
            game.Run("Logo", Go("Start"));
            var both = game.Run("Logo", Go("Extra", "click MainScript/Canvas/Top/Extra1", "wait 5"));
            Assert.Contains("Log: ex_scenario01", both);
            Assert.Contains("args is エクストラシナリオ１です。", both);
            Assert.DoesNotContain("Error:", one + both);
        }

        [Fact]
        public void Job14_15_Generic1_CgAndSoundFlagsOpenTheirThumbnailsAndBgm07To09()
        {
            using var game = new GameRun();
            // Twelve flags, each set by its own Generic1 entry in one script.
            game.Script(new[] { "10", "21", "22", "23", "24", "25", "26", "27", "28", "31", "32", "33" }
                .Select(id => C("Generic1", id)).ToArray());
            game.Run("Logo", Go("Start"));

            const string Canvas = "MainScript/Canvas/";
            // Opens CG mode, shows the first thumbnail page, moves to the Kitou page and shows it,
            // returns, then shows Sound mode's first list.
            var output = game.Run("Logo", Go("Extra", "click " + Canvas + "Top/CGMode", "wait 2",
                "show " + Canvas + "CGModeAI/Thumbnails", "click " + Canvas + "CGModeAI/Kitou", "wait 2",
                "show " + Canvas + "CGModeKitou/Thumbnails", "click " + Canvas + "CGModeKitou/Return", "wait 2",
                "click " + Canvas + "Top/SoundMode", "wait 2", "show " + Canvas + "SoundMode1/BGMName"));
            foreach (var cg in new[] { "CGModeAI/Thumbnails/CG03", "CGModeAI/Thumbnails/CG06", "CGModeKitou/Thumbnails/CG07", "CGModeKitou/Thumbnails/CG08" })
            {
                // Each CG listed is visible and reads i=True b=True, unlike the Extra1 entry that
                // had no flag.
                Assert.Contains(Canvas + cg + " Image=- a=1.00 CanvasGroup a=1.00 i=True b=True", output);
            }
            foreach (var bgm in new[] { "BGM07", "BGM08", "BGM09" })
            {
                Assert.Contains(Canvas + "SoundMode1/BGMName/" + bgm + " Text=\"" + bgm + "\" CanvasGroup a=1.00 i=True b=True", output);
            }
            Assert.DoesNotContain("Error:", output);
        }

        // No command sets PRIVILEGE_WALLPAPER: the test sets it through the game's own system file code.
        [Fact]
        public void Job16_Privilege_ShownWithItsFlagWritesTheWallpaperOnceAndOpensItsFolder()
        {
            using var game = new GameRun();
            game.Script(C("Generic1", "10"));
            game.Run("Logo", Go("Start"));
            // Only flag 10 is set so far: Top lists HomePage but no Privilege entry.
            var without = game.Run("Logo", Go("Extra", "show MainScript/Canvas/Top"));
            Assert.Contains("Top/HomePage", without);
            Assert.DoesNotContain("Top/Privilege", without);

            // PersistentDataPath is one static value; it points at this game's save folder only
            // while the system file is edited, and finally puts it back even if the edit throws.
            var saves = UnityEngine.World.PersistentDataPath;
            UnityEngine.World.PersistentDataPath = Path.Combine(game.Dir, "save");
            try
            {
                var data = Persistent.LoadSystemFile();
                // Sets the bit at the enum's position and keeps the other bits of flag1.
                data.flag1 |= 1 << (int)Accessor.SystemData.SystemFlag.PRIVILEGE_WALLPAPER;
                Persistent.SaveSystemFile(data);
            }
            finally
            {
                UnityEngine.World.PersistentDataPath = saves;
            }

            var wallpaper = Path.Combine(game.Dir, "Wallpaper/Wallpaper.png");
            var first = game.Run("Logo", Go("Extra", "click MainScript/Canvas/Top/Privilege", "wait 1"));
            // The first click writes the wallpaper and opens its folder as a file URI.
            Assert.Contains("OpenURL: " + new System.Uri(Path.GetDirectoryName(wallpaper)).AbsoluteUri, first);
            Assert.True(File.Exists(wallpaper));

            // Replaces the file's content so that a second write would show.
            File.WriteAllText(wallpaper, "kept");
            var again = game.Run("Logo", Go("Extra", "click MainScript/Canvas/Top/Privilege", "wait 1"));
            Assert.Contains("OpenURL: ", again);
            // Still "kept": a second click opens the folder again but leaves an existing wallpaper
            // as it is.
            Assert.Equal("kept", File.ReadAllText(wallpaper));
            Assert.DoesNotContain("Error:", first + again);
        }
    }
}
