/*
 * Tests the game's parts in-process on a freshly reset World. Each test builds its own objects,
 * then calls World.Step or World.Run to advance frames and time before checking the results. The
 * shipped data blobs are read straight from the Resources folder next to the test binary. The
 * constructor and Dispose both clear the StaticData singleton, because it lives outside World and
 * Reset does not touch it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ScriptEngine;
using ScriptEngine.Command;
using ScriptEngine.Structures;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using Xunit;
using static System.FormattableString;

namespace Tests
{
    /// <summary>
    /// The hosted and the library parts, in-process on a fresh stand-in world.
    /// </summary>
    public class PartsTests : IDisposable
    {
        /// <summary>
        /// An empty behaviour that only serves as a coroutine owner and as a parent transform.
        /// </summary>
        sealed class Runner : MonoBehaviour
        {
        }

        readonly Runner runner;

        public PartsTests()
        {
            World.Reset();
            World.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
            // A fresh GUID folder keeps each test's saved data apart from other runs.
            World.PersistentDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Clearing systemData means a setting made by an earlier test, such as the BGM volume,
            // is not carried into this one.
            Singleton<StaticData>.Instance().systemData = null;
            runner = new GameObject("Runner").AddComponent<Runner>();
        }

        public void Dispose()
        {
            Singleton<StaticData>.Instance().systemData = null;
            World.Reset();
        }

        /// <summary>
        /// The file is read directly from disk rather than through Resources.Load, so the parser
        /// sees the exact shipped bytes.
        /// </summary>
        static byte[] Blob(string name) => File.ReadAllBytes(Path.Combine(World.ResourcesPath, "Data", name));

        static string Join<T>(IEnumerable<T> items) => string.Join(" ", items);

        [Fact]
        public void Job22_ComponentState_KeepsInputOffUntilReadyOrEnable()
        {
            var go = new GameObject("Panel", typeof(Image), typeof(Button), typeof(CanvasGroup));
            var state = go.AddComponent<ComponentState>();
            Func<string> input = () => go.GetComponent<Button>().interactable + " " + go.GetComponent<CanvasGroup>().interactable;
            // Adding ComponentState switches input off at once, on both the Button and the
            // CanvasGroup.
            Assert.Equal("False False", input());
            state.Ready();
            Assert.Equal("True True", input());
            state.interactable = false;
            // With interactable cleared, Ready leaves input off; Enable(true) below switches it on
            // regardless.
            state.Ready();
            Assert.Equal("False False", input());
            state.Enable(true);
            Assert.Equal("True True", input());
        }

        [Fact]
        public void Job22_SortingLayer_SetsLayerAndOrderOnItsOwnRenderers()
        {
            var go = new GameObject("White", typeof(Renderer), typeof(LineRenderer));
            var child = new GameObject("Child", typeof(Renderer)).GetComponent<Renderer>();
            child.transform.SetParent(go.transform);
            go.GetComponent<Renderer>().sortingOrder = 7;
            var layer = go.AddComponent<SortingLayer>();
            layer.LayerName = "Front";
            // The renderer had order 7 before SortingLayer was added, yet both renderers then read
            // Front 0. Distinct collapses equal strings, so a single value means every renderer on
            // the object matches.
            Assert.Equal("Front 0", Join(go.GetComponents<Renderer>().Select(r => r.sortingLayerName + " " + r.sortingOrder).Distinct()));
            layer.OrderInLayer = 3;
            Assert.Equal("Front 3", Join(go.GetComponents<Renderer>().Select(r => r.sortingLayerName + " " + r.sortingOrder).Distinct()));
            // The child's renderer keeps its defaults, so only renderers on the object itself are
            // changed.
            Assert.Equal("Default 0", child.sortingLayerName + " " + child.sortingOrder);
        }

        [Fact]
        public void Job22_SmbCharacter_EnteringAStateResetsTheAnimateParameter()
        {
            var go = new GameObject("Chara", typeof(Animator), typeof(AnimateParameter));
            var animator = go.GetComponent<Animator>();
            animator.AddState("Nod", 0.5f);
            animator.AddBehaviour(new Smb.Character());
            var values = go.GetComponent<AnimateParameter>();
            values.offset = new Vector2(3f, 4f);
            values.scale = values.alpha = 2f;
            animator.SetTrigger("Nod");
            World.Step();
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Nod"));
            // One Step is enough for the trigger to enter Nod and for the behaviour to reset
            // offset, scale and alpha to 0, 0, 1 and 1.
            Assert.Equal((0f, 0f, 1f, 1f), (values.offset.x, values.offset.y, values.scale, values.alpha));
        }

        [Fact]
        public void Job22_BGMPlayerState_RunsTheBGMPlayerFadesFrameByFrame()
        {
            // At volume level 4 the faded-in volume ends at 0.8, as the assertion below checks.
            Accessor.SystemData.SetVolumeBGM(4);
            var player = new BGMPlayer(Resources.Load<AudioClip>("Sound/BGM/bgm01"), runner.transform);
            var source = player.GetAudioSource();
            player.playBGM(1f, true);
            World.Run(0.5f);
            // Halfway through the 1 s fade-in the volume is near half of 0.8, which points to a
            // linear rise.
            Assert.InRange(source.volume, 0.35f, 0.45f);
            World.Run(0.6f);
            Assert.Equal(0.8f, source.volume, 3);
            player.stopBGM(0.5f);
            World.Run(0.6f);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void Job23_Parser_ReadsEveryFieldOfTheShippedConfigAndFailsOnAShortBlob()
        {
            var data = Blob("Config.bytes");
            var c = Parser.Config(data);
            Assert.Equal("1 1 1 1 1 1 2 1 1 1 2 2 2 5 2 1 0 4 3 4 3 6 2 0 2 3 1 2 1 3 3 4 4 6 5 3 0 0 1 2 1 1 1 1 1 1 0 0 1 3 4 4 3 1",
                Join(c.commandArgsNum));
            Assert.Equal("1 scenario01 0 24 0.05 2 800 600 300 600 0.5 0.1 0.3 0.05 0.3 0.8 0.3 30", Invariant($"{c.textOverlayType} {
                c.startScriptName} {c.startScriptId} {c.defaultFontSize} {c.defaultTextSpeed} {c.autoTextInterval} {c.bgWidth} {
                c.bgHeight} {c.charaFaceWidth} {c.charaFaceHeight} {c.charaFadeTime} {c.charaFadeTimeSkip} {c.charaFaceFadeTime} {
                c.charaFaceFadeTimeSkip} {c.messageOverlayFadeTime} {c.messageOverlayAlpha} {c.ifButtonFadeTime} {c.charCountForLineBreak}"));
            // Cutting the last byte must make parsing fail with an ArgumentException or one of its
            // subtypes.
            Assert.ThrowsAny<ArgumentException>(() => Parser.Config(data[..^1]));
        }

        [Fact]
        public void Job23_Parser_ReadsEveryTableOfTheShippedParameterAndFailsOnAShortBlobOrAMissingTable()
        {
            var data = Blob("Parameter.bytes");
            var p = Parser.Parameter(data);
            Assert.Equal("c08/body.png 300 600 300 600 0 0 0 0 face34.png Image/img02.png 200 200", Invariant($"{p.character[8]} {
                p.characterBodyWidth[8]} {p.characterBodyHeight[8]} {p.characterFaceWidth[8]} {p.characterFaceHeight[8]} {
                p.characterBodyOfsX[8]} {p.characterBodyOfsY[8]} {p.characterFaceOfsX[8]} {p.characterFaceOfsY[8]} {
                p.characterFace[34]} {p.imageFilepath[2]} {p.imageWidth[2]} {p.imageHeight[2]}"));
            // Expected values in order: 9 characters, 35 faces and 3 images; then each table's
            // size with its last entry; then the five character positions from -300 to 300; then
            // the scene names and the scenario IDs.
            Assert.Equal("9 35 3 3:Texture/Background/bg02 4:Sound/SE/se03 4:Sound/SysSE/sys03 12:Sound/BGM/bgm11 " +
                "-300 -150 0 150 300 Title Staffroll Staffroll2 Extra Logo scenario01 ex_scenario01 ex_scenario02",
                Join(new[] { p.character.Length, p.characterFace.Length, p.imageFilepath.Length }.Select(n => n + "")
                    .Concat(new[] { p.bg, p.se, p.sysse, p.bgm }.Select(t => t.Length + ":" + t.Last()))
                    .Concat(p.characterPosition.Select(f => Invariant($"{f}"))).Concat(p.sceneName).Concat(p.scenarioID)));
            // A decimal cell reads the same where the system writes a decimal comma.
            var cell = new byte[] { 6 }.Concat(System.Text.Encoding.Unicode.GetBytes("150")).ToArray();
            // The leading byte matches BinaryWriter's length prefix: 6 is the byte count of the
            // three UTF-16 characters of 150. The seven bytes must occur exactly once in the blob,
            // otherwise Single throws.
            var at = Enumerable.Range(0, data.Length).Single(i => data.Skip(i).Take(7).SequenceEqual(cell));
            // The new prefix is 10, for the five UTF-16 characters of 150.5. The cell replaces the
            // old seven bytes, so the rest of the blob shifts by four.
            var decimalCell = data[..at].Concat(new byte[] { 10 }).Concat(System.Text.Encoding.Unicode.GetBytes("150.5"))
                .Concat(data[(at + 7)..]).ToArray();
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // German formatting writes a decimal comma, so reading 150.5 correctly shows that the
            // parser does not depend on the current culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(150.5f, Parser.Parameter(decimalCell).characterPosition[3]);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            // Half of the blob must fail with IndexOutOfRangeException instead of producing
            // partial tables.
            Assert.Throws<IndexOutOfRangeException>(() => Parser.Parameter(data[..(data.Length / 2)]));
            var name = new byte[] { 6 }.Concat(System.Text.Encoding.Unicode.GetBytes("BGM")).ToArray();
            // The match starts at the length byte, so offset 5 is the low byte of M. This turns
            // the table name BGM into BGX, and the lookup for BGM must then throw
            // KeyNotFoundException.
            data[Enumerable.Range(0, data.Length).Single(i => data.Skip(i).Take(7).SequenceEqual(name)) + 5] = (byte)'X';
            Assert.Throws<KeyNotFoundException>(() => Parser.Parameter(data));
        }

        /// <summary>
        /// The world runs a yielded IEnumerator as a nested coroutine and resumes this one only
        /// after it finishes, so next runs after first has completed.
        /// </summary>
        static IEnumerator Then(IEnumerator first, Action next)
        {
            yield return first;
            next();
        }

        [Fact]
        public void Job23_CoroutineUtil_LerpsWaitsAndActsOverFrames()
        {
            var seen = new List<float>();
            var done = new List<string>();
            var waiting = true;
            // This callback always returns false, so the lerp runs its full second from 1 to 0,
            // and seen records each value it passes through.
            runner.StartCoroutine(CoroutineUtil.Lerp(1f, 0f, 1f, v => { seen.Add(v); return false; }, () => done.Add("lerp")));
            // This callback returns true once the value passes 0.2, which ends the lerp early and
            // still runs its completion action.
            runner.StartCoroutine(CoroutineUtil.Lerp(0f, 1f, 1f, v => v > 0.2f, () => done.Add("early")));
            // The wait lasts while the condition holds, so it ends only after waiting is cleared
            // at 0.5 s.
            runner.StartCoroutine(Then(CoroutineUtil.WaitForCondition(() => waiting), () => done.Add("condition")));
            runner.StartCoroutine(CoroutineUtil.WaitForSecondsThenProcess(0.8f, () => done.Add("seconds")));
            World.Run(0.5f);
            Assert.InRange(seen.Last(), 0.45f, 0.55f);
            Assert.Equal("early", Join(done));
            waiting = false;
            World.Run(0.6f);
            Assert.Equal(0f, seen.Last());
            // The list follows finishing order: condition in the first frame after 0.5 s, seconds
            // at 0.8 s, and the full lerp at 1 s, ending exactly on 0.
            Assert.Equal("early condition seconds lerp", Join(done));
        }

        [Fact]
        public void Job23_CoroutineInterruptable_AStartStopsThePreviousRun()
        {
            var ticks = new List<string>();
            IEnumerator Tick(string name)
            {
                // The name is added in the loop's step, after each resume, so a run ticks only
                // once it has been resumed at least once.
                for (;; ticks.Add(name))
                {
                    yield return null;
                }
            }
            var runs = 0;
            // The factory runs on every Start, so runs counts the starts, and the second round
            // names its tick n2.
            var none = new CoroutineInterruptable(() => Tick("n" + ++runs));
            var one = new CoroutineInterruptable<string>(Tick);
            var two = new CoroutineInterruptable<string, string>((a, b) => Tick(a + b));
            for (var i = 0; i < 2; i++)
            {
                none.Start(runner);
                one.Start(runner, "a" + i);
                two.Start(runner, "b", "c" + i);
            }
            World.Run(0.1f);
            // Only the second round's names appear, which shows that each Start stopped the run
            // that came before it.
            Assert.Equal("n2 a1 bc1", Join(ticks.Distinct()));
        }

        [Fact]
        public void Job23_SmallHelpers_SingletonIsOneRAIIGuardCleansUpOnAThrowBitMasksTest()
        {
            Assert.Same(Singleton<ConfigAccessor>.Instance(), Singleton<ConfigAccessor>.Instance());
            Assert.Throws<NullReferenceException>(() => Singleton<Runner>.Instance());
            var log = new List<string>();
            Assert.Throws<InvalidOperationException>((Action)(() =>
            {
                // The init action runs when the guard is built, and the cleanup runs on Dispose
                // even though the body throws.
                using (new RAIIGuard(() => log.Add("init"), () => log.Add("cleanup")))
                {
                    throw new InvalidOperationException();
                }
            }));
            Assert.Equal("init cleanup", Join(log));
            // 6 is binary 110. CheckBitAll(2) is true because bit 010 is set; 3 is 011, and its
            // bit 0 is clear in 6, so false. CheckBitAny(5) is true because 101 shares bit 100; 9
            // is 1001 and shares no bit, so false.
            Assert.Equal("True False True False", Join(new[] { 6.CheckBitAll(2), 6.CheckBitAll(3), 6.CheckBitAny(5), 6.CheckBitAny(9) }));
        }

        [Fact]
        public void Job23_Tuple_CarriesTheMusicToRestoreAtLoadThroughPlayAndPause()
        {
            var param = new CommandParameter();
            // Both commands run only their load-time path, with null as the last argument. The 3
            // passed as the second argument ends up as Item1, and both flags are true after the
            // pause.
            new BGMPlay().ProcessAtLoad(new[] { "1.0", "3", "1" }, param, null);
            new BGMPause().ProcessAtLoad(new string[0], param, null);
            Assert.Equal((3, true, true), (param.reservedBGMInfo.Item1, param.reservedBGMInfo.Item2, param.reservedBGMInfo.Item3));
        }
    }
}
