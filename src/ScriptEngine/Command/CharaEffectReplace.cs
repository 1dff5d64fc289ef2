/*
 * Replaces one shown character with another, optionally through a shader transition chosen by the
 * effect id, then re-keys the character's info from the source id to the destination id. The
 * transition puts a loaded material on the first child's Image and drives its values with a lerp.
 * It then restores the saved material and sets the destination sprite. In skip mode the sprite is
 * swapped at once. A name other than Warp or Noise leaves the image untouched, but the key still
 * moves. ProcessAtLoad does only the key move.
 */
using ScriptEngine.Structures;
namespace ScriptEngine.Command
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Utility;

    // CHEFF2命令
    // var0: キャラクタＩＤ（転換前）
    // var1: キャラクタＩＤ（転換後）
    // var2: エフェクトＩＤ
    public sealed class CharaEffectReplace : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            var chara_id_src    = int.Parse(args[0]);
            var chara_id_dest   = int.Parse(args[1]);
            var effect_id       = int.Parse(args[2]);
            var replace_name    = Parameter.GetCharacterEffectReplaceById(effect_id);

            // まず、オーバーレイ中のメッセージを消す
            yield return StartCoroutine((new HideMessageOverlay()).Process(null, param, result));

            if (!param.charaInfoMapShow.ContainsKey(chara_id_src))
            {
                Debug.LogError("cannot be found the character. id is " + chara_id_src);
                yield break;
            }

            // The first child's Image is the one transformed. Its current material is saved so it
            // can be put back after the shader run.
            var image = param.charaInfoMapShow[chara_id_src].instance.transform.GetChild(0).GetComponent<Image>();
            var default_mat = image.material;

            switch (replace_name)
            {
                // シェーダを使ったワープ演出
                case "Warp":
                {
                    var dest_sprite = Parameter.GetCharacterBodyById(chara_id_dest);

                    // スキップモードの場合やダメだったら即終了
                    if (param.isSkipText)
                    {
                        image.sprite = dest_sprite;
                        break;
                    }

                    // Resources.Load returns the shared material asset, so each value is set again
                    // below before use, and whatever the run leaves on it stays on that asset.
                    var mat = Resources.Load<Material>("Material/Warp");
                    image.material = mat;
                    var src_sprite = image.sprite;
                    image.sprite = null;
                    // These are the peak shader values that the lerp rises toward.
                    float dest_frequency    = 13f;
                    float dest_speed        = 11f;
                    float dest_amplitude    = 0.023f;
                    float dest_distortion   = 73f;

                    // シェーダの事前設定
                    mat.SetTexture("_SrcTex", src_sprite.texture);
                    mat.SetTexture("_DestTex", dest_sprite.texture);
                    mat.SetFloat("_Threshold", 0f);
                    mat.SetFloat("_Frequency", dest_frequency);
                    mat.SetFloat("_Speed", dest_speed);
                    mat.SetFloat("_Amplitude", dest_amplitude);
                    mat.SetFloat("_Distortion", 0f);
                    {
                        const float duration = 2f;

                        // Over 2 s, t runs from 0 to 1. _Threshold follows t, while amplitude and
                        // distortion follow Clamp01(sin(t*pi)*1.33). That factor is about 0.78 at
                        // t = 0.2, is 1 for t between about 0.27 and 0.73, and returns to 0 at t =
                        // 1. Each step returns whether a click or skip mode is set, and the final
                        // callback leaves amplitude and distortion at their peaks.
                        yield return StartCoroutine(CoroutineUtil.Lerp(0f, 1f, duration,
                            // Lerp
                            t =>
                            {
                                var sin = Mathf.Clamp01(Mathf.Sin(t * Mathf.PI) * 1.33f);
                                mat.SetFloat("_Threshold", t);
                                mat.SetFloat("_Amplitude", Mathf.Lerp(0f, dest_amplitude, sin));
                                mat.SetFloat("_Distortion", Mathf.Lerp(0f, dest_distortion, sin));

                                return param.isClick || param.isSkipText;
                            },

                            // callback as finally
                            () =>
                            {
                                mat.SetFloat("_Amplitude", dest_amplitude);
                                mat.SetFloat("_Distortion", dest_distortion);
                            }));
                    }

                    // マテリアルを元に戻す
                    image.material  = default_mat;
                    image.sprite    = dest_sprite;
                    break;
                }

                // シェーダを使ったノイズ演出
                case "Noise":
                {
                    var dest_sprite = Parameter.GetCharacterBodyById(chara_id_dest);

                    // スキップモードの場合やダメだったら即終了
                    if (param.isSkipText)
                    {
                        image.sprite = dest_sprite;
                        break;
                    }

                    // Noise uses the same source and destination setup. The RGB shift angle is set
                    // at its peak from the start, and the other effect values start at 0.
                    var mat = Resources.Load<Material>("Material/Noise");
                    image.material = mat;
                    var src_sprite = image.sprite;
                    image.sprite = null;
                    float dest_noise_intensity      = 0.6f;
                    float dest_scanline_intensity   = 0.7f;
                    float dest_scanline_count       = 1300f;
                    float dest_rgbshift_amount      = 0.016f;
                    float dest_rgbshift_angle       = 2.35f;

                    // シェーダの事前設定
                    mat.SetTexture("_SrcTex", src_sprite.texture);
                    mat.SetTexture("_DestTex", dest_sprite.texture);
                    mat.SetFloat("_Threshold", 0f);
                    mat.SetFloat("_NoiseIntensity", 0f);
                    mat.SetFloat("_ScanlineIntensity", 0f);
                    mat.SetFloat("_ScanlineCount", 0f);
                    mat.SetFloat("_RGBShiftAmount", 0f);
                    mat.SetFloat("_RGBShiftAngle", dest_rgbshift_angle);
                    {
                        const float duration = 2f;

                        // すぐにSetFloatすると初期化に失敗してnullになる。反映させるのに１フレーム必要。
                        yield return null;

                        // step is the t at which the next glitch may fire. It starts at 0.2 and
                        // advances by 0.05 to 0.2 after each glitch.
                        float step = 0.2f;
                        yield return StartCoroutine(CoroutineUtil.Lerp(0f, 1f, duration,
                            t =>
                            {
                                var sin = Mathf.Sin(t * Mathf.PI);
                                var sin2 = Mathf.Clamp01(sin * 1.33f);
                                mat.SetFloat("_Threshold", t);
                                mat.SetFloat("_NoiseIntensity", Mathf.Lerp(0f, dest_noise_intensity, sin2));
                                mat.SetFloat("_ScanlineIntensity", Mathf.Lerp(0f, dest_scanline_intensity, sin2));
                                mat.SetFloat("_ScanlineCount", Mathf.Lerp(0f, dest_scanline_count, sin2));

                                // Glitches fire only while sin(t*pi) exceeds 0.2, that is for t
                                // between about 0.064 and 0.936. A roll of 0–50 shows an RGB shift
                                // for 0.05–0.15 s, a roll above 80 shows grayscale for 0.1–0.15 s,
                                // and 50–80 does nothing, roughly a 50/20/30 split.
                                if (0.2f < sin && step < t)
                                {
                                    step += 0.05f + Random.value * 0.15f;
                                    var rand2 = Random.value * 100f;

                                    // ノイズ表示
                                    if (rand2 <= 50f)
                                    {
                                        mat.SetFloat("_RGBShiftAmount", dest_rgbshift_amount);

                                        // 0.05秒待って消す
                                        StartCoroutine(CoroutineUtil.WaitForSecondsThenProcess(0.05f + Random.value * 0.1f,
                                            () => { mat.SetFloat("_RGBShiftAmount", 0f); }));
                                    }
                                    // グレーアウト
                                    else if (rand2 > 80f)
                                    {
                                        mat.SetFloat("_Grayscale", 1f);

                                        // 0.1秒待って消す
                                        StartCoroutine(CoroutineUtil.WaitForSecondsThenProcess(0.1f + Random.value * 0.05f,
                                            () => { mat.SetFloat("_Grayscale", 0f); }));
                                    }
                                }

                                return param.isClick || param.isSkipText;
                            },
                            () =>
                            {
                                mat.SetFloat("_RGBShiftAmount", 0f);
                            }));
                    }

                    // マテリアルを元に戻す
                    image.material  = default_mat;
                    image.sprite    = dest_sprite;
                    break;
                }
            }

            // エフェクト結果による画像変更
            param.charaInfoMapShow.Add(chara_id_dest, param.charaInfoMapShow[chara_id_src]);
            // The same info object now sits under the destination id, so its instance and instance
            // id carry over. The Add above throws if the destination id is already shown, leaving
            // the source entry in place.
            param.charaInfoMapShow.Remove(chara_id_src);
        }

        /// <summary>
        /// At load, it hides the overlay and re-keys the entry without any sprite or shader change;
        /// the effect id is never read.
        /// </summary>
        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            var chara_id_src    = int.Parse(args[0]);
            var chara_id_dest   = int.Parse(args[1]);
            (new HideMessageOverlay()).ProcessAtLoad(null, param, result);
            if (!param.charaInfoMapShow.ContainsKey(chara_id_src))
            {
                Debug.LogError("cannot be found the character. id is " + chara_id_src);
                return;
            }

            // エフェクト結果による画像変更
            param.charaInfoMapShow.Add(chara_id_dest, param.charaInfoMapShow[chara_id_src]);
            param.charaInfoMapShow.Remove(chara_id_src);
        }
    }
}
