/*
 * Preview scene for character bodies. Start spawns a character image under the main canvas and
 * shows the first body from the shared parameter data. Update then lets the arrow keys step
 * through bodies and animation names, and Enter fires the chosen Animator trigger. Shader effects
 * run as coroutines, started either by Z and X or by Decide, with the effect picked through Left
 * and Right. The inEffect flag is shared by every entry point, so only one effect runs at a time,
 * and each coroutine clears it as its last step.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Utility;
using ScriptEngine;
using ScriptEngine.Structures;

namespace CharacterScene {
    public class Main : MonoBehaviour {
        GameObject chara;
        public Text charatext;
        public Text anim;
        public Text facetext;
        public Text effect;
        /// <summary>
        /// Body file paths copied from parameter.character; the same index also selects the
        /// matching width, height and offset entries in parameter.
        /// </summary>
        List<string> bodiesPath;
        int idx;
        int anim_idx;
        int efct_idx;
        public Transform mainCanvas;

        /// <summary>
        /// Each name is passed unchanged to Animator.SetTrigger, so it only has an effect when the
        /// character prefab's Animator defines a trigger with exactly that spelling.
        /// </summary>
        static readonly string[] kAnimationNames = new string[] {
            "Vibrate",
            "Vibrate2",
            "FromBelow",
            "Weary",
            "Nod2",
            "Nod",
            "MoveLeft",
            "MoveRight",
            "ScaleUpWidth",
            "ScaleUpHeight",
        };

        /// <summary>
        /// Decide compares these strings against its switch cases. If an entry is renamed without
        /// changing the switch, Decide sets inEffect and then starts nothing, so no effect can run
        /// again.
        /// </summary>
        static readonly string[] kEffectNames = new string[] {
            "Warp",
            "Noise",
            "Display Noise",
        };

        void Start() {
            chara = (GameObject)Instantiate(Resources.Load("prefab/CharaImage"), Vector3.zero, Quaternion.identity);
            chara.transform.SetParent(mainCanvas);
            // Sibling index 0 makes the character the first child of the canvas, so it is drawn
            // behind the labels and other UI.
            chara.transform.SetSiblingIndex(0);
            chara.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            // parameter must be assigned before ShowChara runs, because ShowChara reads its size
            // and offset arrays.
            parameter = Singleton<ParameterAccessor>.Instance().Get();
            // The list needs at least one entry: ShowChara indexes position 0 straight away, and
            // the Up/Down wrap divides by the count.
            bodiesPath = new List<string>(parameter.character.ToList());
            ShowChara();

            var b = chara.transform.Find("Body").gameObject;

            //表情はひとまずオフに。
            var f = b.transform.Find("Face").gameObject;
            f.SetActive(false);

            // Forces full opacity, whatever alpha the prefab's CanvasGroup starts with.
            chara.GetComponent<CanvasGroup>().alpha = 1;

            // Both indices start at 0, so the labels show the first animation and the first effect
            // until they are changed.
            anim.text = kAnimationNames[anim_idx];
            effect.text = kEffectNames[efct_idx];
        }

        /// <summary>
        /// Reads the body for idx from disk on every call, then sizes and places its box from the
        /// parameter arrays at the same index.
        /// </summary>
        void ShowChara() {
            var b = chara.transform.Find("Body").gameObject;
            var i = b.GetComponent<Image>();
            i.sprite = load(bodiesPath[idx], parameter.characterBodyWidth[idx], parameter.characterBodyHeight[idx]);
            var r = b.GetComponent<RectTransform>();
            // Keeps the current height and derives the width from the sprite's aspect ratio. For
            // example, a 600×1200 sprite in an 800-tall box becomes 400 wide.
            r.sizeDelta = new Vector2(i.sprite.rect.width / i.sprite.rect.height * r.sizeDelta.y, r.sizeDelta.y);
            r.anchoredPosition = new Vector2(parameter.characterBodyOfsX[idx], parameter.characterBodyOfsY[idx]);
            charatext.text = bodiesPath[idx];
        }

        public UnityEngine.UI.Image displayEffectImage;
        ScriptEngine.Structures.Parameter parameter;
        bool inEffect = false;

        void Update() {
            if(Input.GetKeyDown(KeyCode.UpArrow)) {
                // Wraps forward: with 3 bodies, idx 2 becomes 0.
                idx = (idx + 1) % (bodiesPath.Count());
                ShowChara();
            } else if(Input.GetKeyDown(KeyCode.DownArrow)) {
                // Wraps backward: idx 0 becomes Count-1.
                idx = (idx - 1) < 0 ? bodiesPath.Count() - 1 : idx - 1;
                ShowChara();
            } else if(Input.GetKeyDown(KeyCode.LeftArrow)) {
                anim_idx = (anim_idx - 1) < 0 ? kAnimationNames.Count() - 1 : anim_idx - 1;
                anim.text = kAnimationNames[anim_idx];
            } else if(Input.GetKeyDown(KeyCode.RightArrow)) {
                anim_idx = (anim_idx + 1) % kAnimationNames.Count();
                anim.text = kAnimationNames[anim_idx];
            } else if(Input.GetKeyDown(KeyCode.Return)) {
                // The trigger name is read back from the label, so it is always the animation
                // currently displayed.
                chara.GetComponent<Animator>().SetTrigger(anim.text);
            } else if(Input.GetKeyDown(KeyCode.Z) && !inEffect) {
                inEffect = true;
                StartCoroutine(Warp());
            } else if(Input.GetKeyDown(KeyCode.X) && !inEffect) {
                inEffect = true;
                StartCoroutine(Noise());
            }
        }

        /// <summary>
        /// Update never calls Left, Right or Decide; they cycle through the effect label and run
        /// the effect it shows.
        /// </summary>
        public void Left() {
            efct_idx = (efct_idx - 1) < 0 ? kEffectNames.Count() - 1 : efct_idx - 1;
            effect.text = kEffectNames[efct_idx];
        }

        public void Right() {
            efct_idx = (efct_idx + 1) % kEffectNames.Count();
            effect.text = kEffectNames[efct_idx];
        }

        public void Decide() {
            if(inEffect) return;
            inEffect = true;
            switch(kEffectNames[efct_idx]) {
                case "Warp": StartCoroutine(Warp()); break;
                case "Noise": StartCoroutine(Noise()); break;
                case "Display Noise": StartCoroutine(DisplayNoise()); break;
            }
        }

        /// <summary>
        /// Builds a sprite from raw file bytes. Texture2D.LoadImage resizes the texture to the
        /// decoded image, while the sprite rect is still taken from w and h, with the pivot at the
        /// bottom-left corner.
        /// </summary>
        Sprite load(string path, int w, int h) {
            var bytes = Common.ReadAllBytes(path, Encoding.ASCII);
            var tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
            tex.LoadImage(bytes);
            var sprite = Sprite.Create(tex, new Rect(0f, 0f, w, h), Vector2.zero);
            return sprite;
        }

        IEnumerator Warp() {
            var image = chara.transform.Find("Body").GetComponent<Image>();
            // The current material is kept so it can be put back when the effect ends.
            var default_mat = image.material;
            var mat = Resources.Load<Material>("Material/Warp");
            image.material = mat;

            // The destination texture is always the body with id 8, whichever body is currently
            // shown.
            var dest_sprite = ScriptEngine.Parameter.GetCharacterBodyById(8);
            var src_sprite = image.sprite;
            image.sprite = null;

            const float dest_frequency = 13.0f;
            const float dest_speed = 11.0f;
            const float dest_amplitude = 0.023f;
            const float dest_distortion = 73.0f;

            mat.SetTexture("_SrcTex", src_sprite.texture);
            mat.SetTexture("_DestTex", dest_sprite.texture);

            mat.SetFloat("_Threshold", 0.0f);
            mat.SetFloat("_Frequency", dest_frequency);
            mat.SetFloat("_Speed", dest_speed);
            mat.SetFloat("_Amplitude", dest_amplitude);
            mat.SetFloat("_Distortion", 0.0f);

            var duration = 2.0f;

            // Waits one frame after swapping the material and textures before the tween starts.
            yield return null;
            yield return StartCoroutine(CoroutineUtil.Lerp(0.0f, 1.0f, duration, t => {
                // Envelope that rises and falls: sin(tπ)*1.33 reaches 1 once t passes about 0.27
                // and stays clamped until about 0.73. Amplitude and distortion therefore peak in
                // the middle and are back at 0 when t is 1, while _Threshold moves linearly.
                var tmp_t = Mathf.Clamp01(Mathf.Sin(t * Mathf.PI) * 1.33f);
                mat.SetFloat("_Threshold", t);
                mat.SetFloat("_Amplitude", Mathf.Lerp(0.0f, dest_amplitude, tmp_t));
                mat.SetFloat("_Distortion", Mathf.Lerp(0.0f, dest_distortion, tmp_t));
                return Input.anyKeyDown;
            }, () => { }));
            // Material and sprite are restored before inEffect is cleared. This way the next
            // effect captures the real sprite as its source and not null.
            image.material = default_mat;
            image.sprite = src_sprite;
            inEffect = false;
        }

        IEnumerator Noise() {
            var image = chara.transform.Find("Body").GetComponent<Image>();
            var default_mat = image.material;
            var mat = Resources.Load<Material>("Material/Noise");
            image.material = mat;

            var dest_sprite = ScriptEngine.Parameter.GetCharacterBodyById(8);
            var src_sprite = image.sprite;
            image.sprite = null;

            const float dest_noise_intensity = 0.6f;
            const float dest_scanline_intensity = 0.7f;
            const float dest_scanline_count = 1300.0f;
            const float dest_rgbshift_amount = 0.016f;
            const float dest_rgbshift_angle = 2.35f;

            mat.SetTexture("_SrcTex", src_sprite.texture);
            mat.SetTexture("_DestTex", dest_sprite.texture);

            mat.SetFloat("_Threshold", 0.0f);
            mat.SetFloat("_NoiseIntensity", 0.0f);
            mat.SetFloat("_ScanlineIntensity", 0.0f);
            mat.SetFloat("_ScanlineCount", 0.0f);
            mat.SetFloat("_RGBShiftAmount", 0.0f);
            // Only the RGB shift angle is fixed up front. The other values start at 0 and then
            // follow the envelope or the random bursts.
            mat.SetFloat("_RGBShiftAngle", dest_rgbshift_angle);

            var duration = 2.0f;

            yield return null;

            // The next value of t at which a glitch burst may fire.
            float step = 0.2f;

            yield return StartCoroutine(CoroutineUtil.Lerp(0.0f, 1.0f, duration, t => {
                var s = Mathf.Sin(t * Mathf.PI);
                var tmp_t = Mathf.Clamp01(s * 1.33f);
                mat.SetFloat("_Threshold", t);
                mat.SetFloat("_NoiseIntensity", Mathf.Lerp(0.0f, dest_noise_intensity, tmp_t));
                mat.SetFloat("_ScanlineIntensity", Mathf.Lerp(0.0f, dest_scanline_intensity, tmp_t));
                mat.SetFloat("_ScanlineCount", Mathf.Lerp(0.0f, dest_scanline_count, tmp_t));

                // Bursts happen only while sin(tπ) > 0.2, that is, for t between about 0.064 and
                // 0.936, and once t has passed step. Each burst pushes step forward by 0.05 to
                // 0.20, so bursts come at irregular intervals.
                if(0.2f < s && step < t) {
                    step += 0.05f + UnityEngine.Random.value * 0.15f;
                    var rnd = UnityEngine.Random.value * 100.0f;

                    // rnd lies in 0–100. Up to 50 gives an RGB shift for 0.05–0.15 s, above 80
                    // gives grayscale for 0.10–0.15 s, and values between 50 and 80 do nothing.
                    if(rnd <= 50.0f) {
                        mat.SetFloat("_RGBShiftAmount", dest_rgbshift_amount);
                        // These reset timers are separate coroutines, so they can still fire after
                        // the main tween has returned.
                        StartCoroutine(CoroutineUtil.WaitForSecondsThenProcess(0.05f + UnityEngine.Random.value * 0.100f, () => {
                            mat.SetFloat("_RGBShiftAmount", 0.0f);
                        }));
                    }
                    else if(80.0f < rnd) {
                        mat.SetFloat("_Grayscale", 1.0f);
                        StartCoroutine(CoroutineUtil.WaitForSecondsThenProcess(0.1f + UnityEngine.Random.value * 0.05f, () => {
                            mat.SetFloat("_Grayscale", 0.0f);
                        }));
                    }
                }

                return Input.anyKeyDown;
            }, () => {
                mat.SetFloat("_RGBShiftAmount", 0.0f);
            }));
            image.material = default_mat;
            image.sprite = src_sprite;
            inEffect = false;
        }

        /// <summary>
        /// Leaves the character alone and instead shows a separate overlay image with the Swirl
        /// material for a fixed 10 seconds. No key ends it early, and inEffect blocks the other
        /// effects for the whole time.
        /// </summary>
        IEnumerator DisplayNoise() {
            displayEffectImage.gameObject.SetActive(true);
            var mat = Resources.Load<Material>("Material/Swirl");
            displayEffectImage.material = mat;
            const float dest_radius = 1.0f;
            mat.SetFloat("_Angle", 0.0f);
            mat.SetFloat("_Radius", dest_radius);
            // The shader is given the start time; _Angle stays at 0 because nothing here changes
            // it later.
            mat.SetFloat("_StartTime", Time.time);
            yield return new WaitForSeconds(10.0f);
            displayEffectImage.gameObject.SetActive(false);
            displayEffectImage.material = null;
            inEffect = false;
        }
    }
}
