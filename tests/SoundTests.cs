using System.Linq;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    /// <summary>
    /// Sound commands, sound mode and the sound player, seen through `show`'s audio lines.
    /// </summary>
    public class SoundTests
    {
        static readonly string[] Enter = { "wait 3", "key Space", "wait 1", "click MainScript/Canvas/Buttons/Start", "wait 3" };
        const string Player = "show SoundPlayer(Clone)";
        const string Track = "click MainScript/Canvas/SoundMode1/BGMName/BGM0";

        // A line that waits for a click, with a voice or none.
        static string[] M(int id, int voice = 0) => C("Message", "m", voice + "", id + "");

        static string Bgm(int id, string volume) => "BGMPlayer clip=bgm" + id.ToString("00") + " volume=" + volume;

        // Runs the script from Logo into the scenario, then the commands; returns each `show`'s output.
        static string[] Shows(string[][] script, params string[] commands)
        {
            using var game = new GameRun();
            game.Script(script);
            var output = game.Run("Logo", Enter.Concat(commands).ToArray());
            Assert.DoesNotContain("Error:", output);
            return output.Split("\nscene ").Skip(1).ToArray();
        }

        // Into the Extra scene's sound mode (the script clears the first route), then the commands.
        static string[] SoundMode(params string[] commands) => Shows(new[] { C("Generic1", "10"), C("ChangeScene", "3") },
            new[] { "wait 2", "click MainScript/Canvas/Announcement", "wait 1.5", "click MainScript/Canvas/Top/SoundMode", "wait 2" }
                .Concat(commands).ToArray());

        [Fact]
        public void Job07_SoundCommands_CrossFadePauseRestartStopAndSEInAScenario()
        {
            var shows = Shows(new[] { C("PlayBGM", "0", "2", "1"), M(0), C("PlayBGM", "1", "3", "1"), M(1),
                    C("PauseBGM"), C("PlaySE", "1", "0"), C("PlaySE", "2", "0"), C("StopSE", "1"), C("PlaySE", "3", "1"), C("PlaySE", "0", "0"), M(2),
                    C("StopSEAll", "0"), C("RestartBGM"), M(3), C("PauseBGM"), C("Wait", "0.2"), C("RestartBGM"), M(4),
                    C("StopBGM", "1"), M(5), C("PlayBGM", "0", "2", "1"), C("PauseBGM"), M(6), C("StopBGM", "2"), C("RestartBGM"), M(7),
                    C("PlaySE", "3", "1"), C("StopSEAll", "0.5"), C("Wait", "1"), C("PlaySE", "0", "0"), M(8),
                    C("PlaySE", "3", "1"), C("StopSEAll", "1"), C("PlaySE", "0", "0"), M(9) },
                Player, "key Space", "wait 0.5", Player, "wait 1", "key Space", "wait 0.6", Player, "wait 1", Player,
                "key Space", "wait 0.1", Player, "wait 0.5", Player, "key Space", "wait 1", Player,
                "key Space", "wait 0.5", Player, "key Space", "wait 1", "key Space", "wait 0.5", Player, "key Space", "wait 2.2", Player,
                "key Space", "wait 0.3", Player);

            Assert.Contains(Bgm(2, "1.00"), shows[0]);
            Assert.Matches(@"bgm02 volume=0\.[3-6].*\n.*bgm03 volume=0\.[3-6]", shows[1]);
            // StopSE stops the effects playing; a looping one goes on past its length, and past the
            // end of an effect played once after it.
            Assert.DoesNotContain("clip=bgm", shows[2]);
            Assert.Contains("SEPlayer clip=se00 volume=1.00", shows[2]);
            Assert.Contains("SEPlayer clip=se03 volume=1.00", shows[3]);
            Assert.DoesNotContain("se03", shows[4]);
            Assert.Equal(Bgm(3, "1.00"), shows[5].Split('\n').Single(l => l.StartsWith("audio ")).Split('/')[1]);
            // A restart right after a pause brings the music back; a stopped track never comes back.
            Assert.Contains(Bgm(3, "1.00"), shows[6]);
            Assert.Matches(@"bgm03 volume=0\.[3-6]", shows[7]);
            Assert.DoesNotContain("audio ", shows[8]);
            // A looping effect that StopSEAll fades out stays out after the next effect.
            Assert.DoesNotContain("se03", shows[9]);
            // An effect played during that fade ends the faded one and keeps its own volume.
            Assert.Contains("SEPlayer clip=se00 volume=1.00", shows[10]);
            Assert.DoesNotContain("se03", shows[10]);
        }

        [Fact]
        public void Job15_SoundMode_PlaysAndStopsATrackAndItsEndResetsIt()
        {
            var shows = SoundMode("show MainScript/Canvas/SoundMode1/BGMName/BGM06", Track + "2", "wait 1", Player,
                Track + "2", "wait 1", Player, Track + "3", "wait 4.5", Player, Track + "3", "wait 1", Player,
                "click MainScript/Canvas/SoundMode1/Return", "wait 2", "show MainScript/Canvas/Top");

            Assert.Contains("BGM06 Text=\"BGM06\" CanvasGroup a=1.00 i=True", shows[0]);
            Assert.DoesNotContain("audio ", shows[0]);
            Assert.Contains(Bgm(2, "1.00"), shows[1]);
            Assert.DoesNotContain("audio ", shows[2]);
            Assert.DoesNotContain("audio ", shows[3]);
            Assert.Contains(Bgm(3, "1.00"), shows[4]);
            Assert.Contains("Top/SoundMode", shows[5]);
            Assert.Contains(Bgm(6, "1.00"), shows[5]);
        }

        [Fact]
        public void Job15_SoundMode_AfterSwitchingTracksASecondClickStopsTheNewOne()
        {
            var shows = SoundMode(Track + "2", "wait 1", Track + "3", "wait 1", Player, Track + "3", "wait 1", Player);
            Assert.Contains(Bgm(3, "1.00"), shows[0]);
            Assert.DoesNotContain("audio ", shows[1]);
        }

        [Fact]
        public void Job21_SoundPlayer_SavedVolumesNoVoiceAtZeroAThirdPlayBGMDropsTheOldestAndStopVoiceFades()
        {
            using var game = new GameRun();
            game.Script(M(0), C("PlayBGM", "0", "2", "1"), C("PlaySE", "1", "0"), C("ShowChara3", "0", "2", "1", "1"),
                C("Generic1", "0"), M(1, 1),
                C("PlayBGM", "1", "3", "1"), C("PlayBGM", "1", "4", "1"), C("StopVoice", "3"), C("Wait", "2.2"), M(2, 2));
            string[] Play(string voice) => game.Run("Logo", "wait 3", "key Space", "wait 1",
                "click MainScript/Canvas/Buttons/Option", "wait 2", "click /Canvas/Panel/SoundBGM/volume2",
                "click /Canvas/Panel/SoundSE/volume3", "click /Canvas/Panel/SoundVoice/" + voice,
                "click /Canvas/Panel/SoundSystemSE/volume4", "click /Canvas/Panel/Previous", "wait 2",
                "click MainScript/Canvas/Buttons/Start", Player, "wait 3", "key Space", "wait 0.8", Player,
                "key Space", "wait 0.5", Player, "wait 2.1", Player).Split("\nscene ").Skip(1).ToArray();

            var shows = Play("volume3");
            Assert.Contains("SysSEPlayer clip=sys00 volume=0.80", shows[0]);
            Assert.Contains("SEPlayer clip=se01 volume=0.60", shows[1]);
            // Generic1 0 turns the voice to the original character's side.
            Assert.Contains("VoicePlayer clip=001 volume=0.60 pan=-1.00", shows[1]);
            Assert.Contains(Bgm(2, "0.40"), shows[1]);
            Assert.DoesNotContain("bgm02", shows[2]);
            Assert.Contains(Bgm(3, "0.00"), shows[2]);
            Assert.Matches(@"bgm04 volume=0\.[1-3]", shows[2]);
            Assert.Matches(@"VoicePlayer clip=001 volume=0\.[1-5]", shows[2]);
            // The next voice, after the last one ended, is not pulled down by its fade.
            Assert.Contains("VoicePlayer clip=002 volume=0.60", shows[3]);
            Assert.DoesNotContain("clip=001", Play("Off")[1]);
        }

        [Fact]
        public void Job21_SoundPlayer_RestartAfterAPauseInACrossFadeLeavesTheOldTrackOut()
        {
            var shows = Shows(new[] { C("PlayBGM", "0", "2", "1"), M(0), C("PlayBGM", "1", "3", "1"), C("Wait", "0.3"),
                C("PauseBGM"), C("Wait", "1"), C("RestartBGM"), M(1) }, "key Space", "wait 2.5", Player);
            Assert.Contains(Bgm(3, "1.00"), shows[0]);
            Assert.DoesNotContain("bgm02", shows[0]);
        }
    }
}
