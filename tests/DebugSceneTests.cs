using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The debug scenes: the sound test on the host program; the two viewers in-process from host/'s
    /// own builders, so that their animators can be looked at.
    /// </summary>
    public class DebugSceneTests : IDisposable
    {
        readonly List<string> printed = new List<string>();

        /// <summary>
        /// Registration follows Reset because Reset clears the scene and prefab tables. The single
        /// Step after LoadScene lets Start run, since the world calls Start only inside a Step and
        /// only on behaviours already awoken by the scene build.
        /// </summary>
        void Load(string scene)
        {
            World.Reset();
            World.Output = printed.Add;
            World.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
            World.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            Host.Scenes.Register();
            Host.Prefabs.Register();
            World.LoadScene(scene);
            World.Step();
        }

        /// <summary>
        /// A key press is only queued; it takes effect inside the following Step, where Update can
        /// read it.
        /// </summary>
        static void Key(KeyCode key)
        {
            World.PressKey(key);
            World.Step();
        }

        /// <summary>
        /// If the path finds nothing, or the object is inactive or blocked by a CanvasGroup,
        /// World.Click returns false and queues nothing. The result is ignored, so a later
        /// assertion is what fails.
        /// </summary>
        static void Click(string path)
        {
            World.Click(GameObject.Find(path));
            World.Step();
        }

        static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

        static bool InState(string path, string state) =>
            GameObject.Find(path).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so this undoes
        /// Load for every test.
        /// </summary>
        public void Dispose()
        {
            World.Reset();
            World.Output = Console.WriteLine;
        }

        [Fact]
        public void Job18_SoundTest_CyclesNamesAndPlaysStopsPausesSEAndBGM()
        {
            using var game = new GameRun();
            // The host reads these lines from standard input. Each "show Canvas" prints one dump,
            // and the waits advance game time in seconds.
            var output = game.Run("SoundTest", "wait 0.1", "key DownArrow", "key LeftArrow", "key LeftArrow", "show Canvas",
                "key A", "wait 1.1", "key Z", "show Canvas", "key X", "key S", "wait 0.6", "show Canvas",
                "key UpArrow", "key RightArrow", "key A", "wait 1.1", "key D", "wait 0.5", "show Canvas", "wait 0.6", "show Canvas");
            // The text before the first dump is dropped, so shows[i] is the dump from the (i+1)-th
            // show command, as long as no other line starts with "scene ".
            var shows = output.Split("\nscene ").Skip(1).ToArray();

            Assert.DoesNotContain("Error:", output);
            Assert.Contains("SEName Text=\"Sound/SE/se03\"", shows[0]);
            Assert.Contains("BGMName Text=\"Sound/BGM/bgm10\"", shows[0]);
            Assert.Contains("SEPlayer clip=se03 volume=1.00", shows[1]);
            Assert.Contains("BGMPlayer clip=bgm10 volume=1.00", shows[1]);
            Assert.DoesNotContain("audio ", shows[2]);
            Assert.Contains("SEName Text=\"Sound/SE/se00\"", shows[3]);
            // The pattern accepts any volume from 0.40 to 0.69, which covers a moment partway
            // through a volume change rather than one exact frame. Per the Parameter test, bgm11
            // is the last entry of the BGM table.
            Assert.Matches(@"clip=bgm11 volume=0\.[4-6]", shows[3]);
            Assert.DoesNotContain("audio ", shows[4]);
        }

        [Fact]
        public void Job19_CharacterViewer_CyclesCharactersAndAnimationsAndRunsTheEffects()
        {
            Load("CharacterScene");
            Key(KeyCode.DownArrow);
            Key(KeyCode.LeftArrow);
            Key(KeyCode.Return);
            // Per the Parameter test, c08/body.png is character[8] of the shipped data.
            Assert.Equal("c08/body.png", Text("Canvas/Chara"));
            Assert.Equal("ScaleUpHeight", Text("Canvas/Animation"));
            Assert.True(InState("Canvas/CharaImage(Clone)", "ScaleUpHeight"));

            var body = GameObject.Find("Canvas/CharaImage(Clone)/Body").GetComponent<Image>();
            var sprite = body.sprite;
            // Each effect key is checked twice: 1 s after the press the body shows the effect's
            // material with no sprite; 1.1 s later the very same sprite instance is back.
            foreach (var (key, material) in new[] { (KeyCode.Z, "Warp"), (KeyCode.X, "Noise") })
            {
                Key(key);
                World.Run(1f);
                // Material name and sprite state go into one string so that a failure shows both.
                Assert.Equal(material + " True", body.material.name + " " + (body.sprite == null));
                World.Run(1.1f);
                Assert.Same(sprite, body.sprite);
            }
            Click("Canvas/Left");
            Assert.Equal("Display Noise", Text("Canvas/Effect"));
            Click("Canvas/Decide");
            // Together the two runs bound the display effect after Decide: still Swirl at 9.9 s,
            // inactive by about 10.1 s.
            World.Run(9.9f);
            var effect = GameObject.Find("Canvas/DisplayEffect");
            Assert.Equal("Swirl", effect.GetComponent<Image>().material.name);
            World.Run(0.2f);
            Assert.False(effect.activeSelf);
            Click("Canvas/Right");
            Assert.Equal("Warp", Text("Canvas/Effect"));
            // Logged errors are part of the captured output, so any line starting with Error:
            // fails the test.
            Assert.DoesNotContain(printed, l => l.StartsWith("Error:"));
        }

        [Fact]
        public void Job20_ImageViewer_CyclesImagesAndAnimationsAndSpaceTriggersIt()
        {
            Load("ImageScene");
            Key(KeyCode.DownArrow);
            Key(KeyCode.RightArrow);
            Assert.Equal("Image/img02.png", Text("Canvas/ImageName"));
            Assert.Equal("Vibrate", Text("Canvas/AnimationName"));
            // Choosing an animation with the arrow keys does not play it: the image stays in Idle
            // until Space is pressed.
            Assert.True(InState("Canvas/Image(Clone)", "Idle"));
            Key(KeyCode.Space);
            Assert.True(InState("Canvas/Image(Clone)", "Vibrate"));
            Key(KeyCode.LeftArrow);
            Key(KeyCode.LeftArrow);
            Assert.Equal("Heart", Text("Canvas/AnimationName"));
            Assert.DoesNotContain(printed, l => l.StartsWith("Error:"));
        }
    }
}
