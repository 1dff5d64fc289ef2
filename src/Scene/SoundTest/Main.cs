/*
 * Sound test scene. Start initializes the SoundPlayer singleton and reads the SE and BGM name
 * lists. Update moves separate SE and BGM indices with the arrow keys and plays, stops, pauses or
 * fades them with Z, X, A, S and D. The index shown on each label is the same number passed to
 * SoundPlayer.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using ScriptEngine;
using ScriptEngine.Structures;

namespace Scene.SoundTest {
    public class Main : MonoBehaviour {
        int seTotal;
        int bgmTotal;
        int seIdx;
        int bgmIdx;
        ScriptEngine.Structures.Parameter param;
        public Text seName;
        public Text bgmName;

        void Start() {
            // Initialize runs before Update can make any play call.
            Singleton<SoundPlayer>.Instance().Initialize();
            param = Singleton<ParameterAccessor>.Instance().Get();

            // Both totals must be non-zero: Start indexes element 0 and the wraps divide by them.
            seTotal = param.se.Count();
            bgmTotal = param.bgm.Count();
            seName.text = param.se[seIdx];
            bgmName.text = param.bgm[bgmIdx];
        }

        void Update() {
            if(Input.GetKeyDown(KeyCode.UpArrow)) {
                seIdx = (seIdx + 1) % seTotal;
                seName.text = param.se[seIdx];
            } else if(Input.GetKeyDown(KeyCode.DownArrow)) {
                seIdx = (seIdx - 1) < 0 ? seTotal - 1 : seIdx - 1;
                seName.text = param.se[seIdx];
            } else if(Input.GetKeyDown(KeyCode.RightArrow)) {
                bgmIdx = (bgmIdx + 1) % bgmTotal;
                bgmName.text = param.bgm[bgmIdx];
            } else if(Input.GetKeyDown(KeyCode.LeftArrow)) {
                bgmIdx = (bgmIdx - 1) < 0 ? bgmTotal - 1 : bgmIdx - 1;
                bgmName.text = param.bgm[bgmIdx];
            } else if(Input.GetKeyDown(KeyCode.Z)) {
                Utility.Singleton<SoundPlayer>.Instance().PlaySE(seIdx, false);
            } else if(Input.GetKeyDown(KeyCode.X)) {
                Utility.Singleton<SoundPlayer>.Instance().StopSEAll(0.0f);
            } else if(Input.GetKeyDown(KeyCode.A)) {
                Utility.Singleton<SoundPlayer>.Instance().PlayBGM(bgmIdx, 1.0f, false);
            } else if(Input.GetKeyDown(KeyCode.S)) {
                Utility.Singleton<SoundPlayer>.Instance().PauseBGM();
            } else if(Input.GetKeyDown(KeyCode.D)) {
                Utility.Singleton<SoundPlayer>.Instance().StopBGM(1.0f);
            }
        }
    }
}
