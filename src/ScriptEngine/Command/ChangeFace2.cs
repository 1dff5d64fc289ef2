/*
 * Changes up to four face parts of one character, stored as six-bit fields packed into an int, and
 * in immediate mode brings every hidden character on screen and cross-fades the changed parts.
 * Process, ProcessAtLoad and ProcessAtPostLoad share per-character info in param.charaInfoMapShow
 * and charaInfoMapHide. In that info, updateFaceId holds the requested faces and faceId the faces
 * currently drawn, and the two are compared field by field to find what to redraw. ProcessAtLoad
 * records the change and moves hidden entries into the shown map without drawing.
 * ProcessAtPostLoad builds images, at full alpha, for shown entries whose faceId still equals
 * kDefaultFaceId.
 */
using ScriptEngine.Structures;
namespace ScriptEngine.Command
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    // CHAFACE2命令
    // var0: キャラクタＩＤ
    // var1: 顔の部分ＩＤ（３０）
    // var2: 顔の部分ＩＤ（３１）
    // var3: 顔の部分ＩＤ（３２）
    // var4: 顔の部分ＩＤ（３３）
    // var5: 次の文章表示まで待てあるかどうか 0=待的 1=即時表示
    public sealed class ChangeFace2 : BaseCharacter, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            var chara_id = int.Parse(args[0]);
            var update_face_ids = new []
            {
                int.Parse(args[1]),
                int.Parse(args[2]),
                int.Parse(args[3]),
                int.Parse(args[4])
            };
            var is_immediate = args[5] == "1"; // 即時描画するかどうか

            // 該当するキャラが表示されているかどうか
            var is_chara_shown = param.charaInfoMapShow.ContainsKey(chara_id);
            // Characters in neither map are rejected. If an id is in both maps, the shown entry is
            // the one updated, because is_chara_shown is tested first.
            if (!is_chara_shown && !param.charaInfoMapHide.ContainsKey(chara_id))
            {
                Debug.LogError("cannot be found the body information");
                yield break;
            }

            // 顔情報を更新する
            foreach (var faceid in update_face_ids)
            {
                // An id of 35 leaves its field unchanged. For any other id, the offset comes from
                // GetFacePartOffsetBit masked to 0–31, the six bits there are cleared, and then
                // the id is written in. For example, at offset 6, id 5 clears 0x3f << 6 and sets 5
                // << 6 = 320 in bits 6–11. Ids must fit in six bits; a larger id would also set
                // bits of the next field.
                if (faceid == 35) continue;

                if (is_chara_shown)
                {
                    param.charaInfoMapShow[chara_id].updateFaceId &= ~(0x3f << (GetFacePartOffsetBit(faceid) & 0x1f));
                    param.charaInfoMapShow[chara_id].updateFaceId |= faceid << (GetFacePartOffsetBit(faceid) & 0x1f);
                }
                else
                {
                    param.charaInfoMapHide[chara_id].updateFaceId &= ~(0x3f << (GetFacePartOffsetBit(faceid) & 0x1f));
                    param.charaInfoMapHide[chara_id].updateFaceId |= faceid << (GetFacePartOffsetBit(faceid) & 0x1f);
                }
            }

            // Without the immediate flag, only updateFaceId changes. Nothing is drawn and faceId
            // keeps the old faces, so the pending change stays visible as a difference between the
            // two values.
            if (!is_immediate)
            {
                yield break;
            }

            // 表示されていないときはとりあえず表示しておかないと描画に時間がかかる
            yield return StartCoroutine((new HideMessageOverlay()).Process(null, param, result));
            // Every hidden character gets a fresh image under the image panel, and its instance id
            // is recorded so CharaOrder can find it again. Each is placed at index 1 + shown
            // count, so a later one takes that slot and pushes the earlier one up by one.
            foreach (var info in param.charaInfoMapHide)
            {
                info.Value.instance = CreateCharacterImage2(info.Key, info.Value.posId, param.presentation.imagePanel.transform);
                info.Value.instanceId = info.Value.instance.GetInstanceID();

                // 背景とボタン群とか、メッセージデータ群の上で表示しないといけない
                info.Value.instance.transform.SetSiblingIndex(1 + param.charaInfoMapShow.Count);
            }

            // 現在の顔情報と更新する顔情報で差分計算
            var face_path = Utility.Singleton<ParameterAccessor>.Instance().Get().characterFace;
            // The lists gather images to fade out and images to fade in across all characters, so
            // that one lerp can drive them together.
            var old_faceparts = new List<Image>();
            var update_faceparts = new List<Image>();
            foreach (var pair in param.charaInfoMapShow.Concat(param.charaInfoMapHide))
            {
                chara_id = pair.Key;
                var info = pair.Value;
                // The two maps are walked as one sequence here, so hidden characters are told
                // apart by "hide" in their instance name.
                var is_shown = !info.instance.name.Contains("hide");
                var body_image = info.instance.transform.Find("Body").GetComponent<Image>();

                // Five six-bit fields are compared, at shifts 0, 6, 12, 18 and 24; for i = 2 the
                // field is (id >> 12) & 0x3f. Field i belongs to the child named faceparts(i+1).
                for (var i = 0; i < 5; i++)
                {
                    var faceid = (info.faceId >> (0x6 * i)) & 0x3f;
                    var update_faceid = (info.updateFaceId >> (0x6 * i)) & 0x3f;
                    var name = "faceparts" + (i + 1);

                    if (faceid == update_faceid)
                    {
                        continue;
                    }

                    // 差分があるので、元の画像をフェードで消し、新しい画像をフェードで表示

                    // あれば元の画像を一時的に保管しておく
                    var old_facepart = info.instance.transform.Find(name);
                    // The old part, if any, is kept so it can fade out, and it is destroyed only
                    // after the fade.
                    if (old_facepart != null)
                    {
                        old_faceparts.Add(old_facepart.GetComponent<Image>());
                    }

                    // NONEならfaceparts?だけ削除しておわり
                    if (string.IsNullOrEmpty(face_path[update_faceid]))
                    {
                        // A null or empty path for the new id means no part. The old part still
                        // fades out, and nothing fades in.
                        continue;
                    }

                    // faceparts?を生成する
                    var face_object = (GameObject)Instantiate(Resources.Load("prefab/FaceParts"));
                    // The new part is parented to the character and given the body's size and
                    // anchored position so it lines up with the body image.
                    face_object.name                            = name;
                    face_object.transform.SetParent(info.instance.transform);
                    face_object.transform.localPosition         = Vector3.zero;
                    face_object.transform.localScale            = Vector3.one;
                    var face_image                              = face_object.GetComponent<Image>();
                    face_image.sprite                           = Parameter.GetCharacterFaceById(chara_id, update_faceid);
                    face_image.rectTransform.sizeDelta          = body_image.rectTransform.sizeDelta;
                    face_image.rectTransform.anchoredPosition   = body_image.rectTransform.anchoredPosition;

                    // 表示しているキャラであればフェードに参加させ、非表示なら表示しておく
                    if (is_shown)
                    {
                        // 初期アルファ値は0。フェードのために参加させる。
                        face_image.SetAlpha(0f);
                        // Parts on shown characters start invisible and fade in against the old
                        // ones. Parts on hidden characters are fully opaque, because the whole
                        // character is brought in by its show animation below.
                        update_faceparts.Add(face_image);
                    }
                    else
                    {
                        // 初期アルファ値は1。フェードのためには参加させない
                        face_image.SetAlpha(1f);
                    }
                }
            }

            // フェードされていく前と後の画像を段階的に表示させ、フェード前の画像は削除していく
            var duration = param.isSkipText ? Utility.Singleton<ConfigAccessor>.Instance().Get().charaFaceFadeTimeSkip : Utility.Singleton<ConfigAccessor>.Instance().Get().charaFaceFadeTime;
            // The coroutines collected here run side by side and are awaited together further
            // down.
            var coroutines = new List<Coroutine>();

            // フェード対象が存在している場合のみ
            if (old_faceparts.Any() || update_faceparts.Any())
            {
                // One lerp from 1 to 0 drives the cross-fade: old parts take value and new parts
                // take 1 - value, so at the midpoint both sit at 0.5.
                var face_fadeinout_coroutine = StartCoroutine(Common.LerpWithTimeCoroutine(1f, 0f, duration, value =>
                {
                    old_faceparts.ForEach(e => e.SetAlpha(value));
                    update_faceparts.ForEach(e => e.SetAlpha(1f - value));
                }));
                coroutines.Add(face_fadeinout_coroutine);
            }

            // フェードインさせるCanvasGroup
            var fadein_cgs = new List<CanvasGroup>();

            // 表示済み以外のキャラクタをフェードインさせていく
            foreach (var info in param.charaInfoMapHide.Select(e => e.Value))
            {
                var animator = info.instance.GetComponent<Animator>();
                var cg = info.instance.GetComponent<CanvasGroup>();

                // Each hidden character enters according to its showAnimeId. A value matching none
                // of the three cases starts nothing and leaves the CanvasGroup alpha as it was.
                switch ((Parameter.CharacterShowAnime)info.showAnimeId)
                {
                    case Parameter.CharacterShowAnime.FadeIn:
                        fadein_cgs.Add(cg);
                        break;

                    case Parameter.CharacterShowAnime.Immediate:
                        cg.SetAlpha(1f);
                        var immediate_wait = StartCoroutine(Utility.CoroutineUtil.WaitForSeconds(0.5f));
                        coroutines.Add(immediate_wait);
                        break;

                    case Parameter.CharacterShowAnime.FromBelow:
                        animator.SetTrigger("FromBelow");
                        cg.SetAlpha(1f);

                        // 反映を待つ
                        yield return null;

                        // The frame yield just before this pauses the loop, so each FromBelow
                        // character delays the start of every character after it by one frame.
                        var wait_anime_end = StartCoroutine(Utility.CoroutineUtil.WaitForCondition(() => !animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")));
                        coroutines.Add(wait_anime_end);
                        break;
                }
            }

            // All FadeIn characters share one lerp from 0 to 1, over the same duration as the face
            // cross-fade.
            if (fadein_cgs.Any())
            {
                var chara_fadein = StartCoroutine(Common.LerpWithTimeCoroutine(0f, 1f, duration, value =>
                {
                    fadein_cgs.ForEach(e => e.SetAlpha(value));
                }));
                coroutines.Add(chara_fadein);
            }

            // Every coroutine is already running, so awaiting them in turn finishes when the
            // longest one does. For example, if the fade lasts longer than the 0.5 s Immediate
            // wait, the loop ends with the fade.
            foreach (var c in coroutines)
            {
                yield return c;
            }

            // フェードし終わった不要な顔パーツ画像を削除
            old_faceparts.ForEach(e => Destroy(e.gameObject));

            // 辞書からは後に移動させる
            foreach (var pair in param.charaInfoMapHide)
            {
                // Hidden entries move to the shown map only after all animations have finished,
                // and Add throws if an id is already shown. The map is cleared after the loop
                // because a Dictionary cannot be changed while it is being enumerated.
                param.charaInfoMapShow.Add(pair.Key, pair.Value);
            }
            param.charaInfoMapHide.Clear();

            // 顔情報を同期させて完全に更新完了
            foreach (var info in param.charaInfoMapShow.Select(e => e.Value))
            {
                // Dropping "_hide" from the name makes later runs treat the character as shown.
                // Copying updateFaceId into faceId marks every field as drawn, so repeating the
                // same call finds no differences.
                info.instance.name  = info.instance.name.Replace("_hide", string.Empty);
                info.faceId         = info.updateFaceId;
            }
        }

        /// <summary>
        /// This is the load-time counterpart of Process. It applies the same bit update, but a
        /// missing character throws instead of logging. In immediate mode it creates no image or
        /// animation.
        /// </summary>
        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            var chara_id = int.Parse(args[0]);
            var update_face_ids = new []
            {
                int.Parse(args[1]),
                int.Parse(args[2]),
                int.Parse(args[3]),
                int.Parse(args[4])
            };
            var is_immediate = args[5] == "1"; // 即時描画するかどうか

            // 該当するキャラが表示されているかどうか
            var is_chara_shown = param.charaInfoMapShow.ContainsKey(chara_id);
            if (!is_chara_shown && !param.charaInfoMapHide.ContainsKey(chara_id))
            {
                throw new Exception("cannot be found the body information");
            }

            // 顔情報を更新する
            foreach (var faceid in update_face_ids)
            {
                if (faceid == 35) continue;

                if (is_chara_shown)
                {
                    param.charaInfoMapShow[chara_id].updateFaceId &= ~(0x3f << (GetFacePartOffsetBit(faceid) & 0x1f));
                    param.charaInfoMapShow[chara_id].updateFaceId |= faceid << (GetFacePartOffsetBit(faceid) & 0x1f);
                }
                else
                {
                    param.charaInfoMapHide[chara_id].updateFaceId &= ~(0x3f << (GetFacePartOffsetBit(faceid) & 0x1f));
                    param.charaInfoMapHide[chara_id].updateFaceId |= faceid << (GetFacePartOffsetBit(faceid) & 0x1f);
                }
            }

            if (!is_immediate)
            {
                return;
            }

            (new HideMessageOverlay()).ProcessAtLoad(null, param, result);
            // Entries are moved without building images. faceId keeps its old value here; only
            // ProcessAtPostLoad copies updateFaceId into it.
            foreach (var pair in param.charaInfoMapHide)
            {
                param.charaInfoMapShow.Add(pair.Key, pair.Value);
            }
            param.charaInfoMapHide.Clear();
        }

        /// <summary>
        /// chara_infomaps is a deferred query that each of the three loops runs again. It selects
        /// the same entries each time, because faceId changes only in the last loop, after each
        /// entry has already been yielded.
        /// </summary>
        public void ProcessAtPostLoad(CommandParameter param)
        {
            var chara_infomaps = param.charaInfoMapShow.Where(e => e.Value.faceId == kDefaultFaceId);

            foreach (var pair in chara_infomaps)
            {
                // Any existing instance reference is replaced by a newly created image, placed at
                // the same sibling index as in Process.
                pair.Value.instance = CreateCharacterImage2(pair.Key, pair.Value.posId, param.presentation.imagePanel.transform);
                pair.Value.instanceId = pair.Value.instance.GetInstanceID();

                // 背景とボタン群とか、メッセージデータ群の上で表示しないといけない
                pair.Value.instance.transform.SetSiblingIndex(1 + param.charaInfoMapShow.Count);
            }

            var face_path = Utility.Singleton<ParameterAccessor>.Instance().Get().characterFace;
            foreach (var pair in chara_infomaps)
            {
                var chara_id = pair.Key;
                var info = pair.Value;
                var body_image = info.instance.transform.Find("Body").GetComponent<Image>();

                for (var i = 0; i < 5; i++)
                {
                    var faceid = (info.faceId >> (0x6 * i)) & 0x3f;
                    var update_faceid = (info.updateFaceId >> (0x6 * i)) & 0x3f;
                    var name = "faceparts" + (i + 1);

                    // Every field that differs from faceId is drawn. The image is new, so there is
                    // no old part to remove or fade.
                    if (faceid == update_faceid)
                    {
                        continue;
                    }

                    // NONEなら無視
                    if (face_path[update_faceid] == "NONE")
                    {
                        continue;
                    }

                    // faceparts?を生成する
                    var face_object = (GameObject)Instantiate(Resources.Load("prefab/FaceParts"));

                    // Placement matches Process: the part is parented to the character and aligned
                    // to the body's size and anchored position.
                    face_object.name                            = name;
                    face_object.transform.SetParent(info.instance.transform);
                    face_object.transform.localPosition         = Vector3.zero;
                    face_object.transform.localScale            = Vector3.one;
                    var face_image                              = face_object.GetComponent<Image>();
                    face_image.sprite                           = Parameter.GetCharacterFaceById(chara_id, update_faceid);
                    face_image.rectTransform.sizeDelta          = body_image.rectTransform.sizeDelta;
                    face_image.rectTransform.anchoredPosition   = body_image.rectTransform.anchoredPosition;

                    // 表示中のキャラクタなので見えるようにアルファを１にしておく
                    face_image.SetAlpha(1f);
                }

                // 見えるようにアルファを１にしておく
                info.instance.GetComponent<CanvasGroup>().SetAlpha(1f);
            }

            // 顔情報を同期させる
            foreach (var info in chara_infomaps.Select(e => e.Value))
            {
                // Synchronising faceId here makes later Process calls compare against the faces
                // just built.
                info.instance.name  = info.instance.name.Replace("_hide", string.Empty);
                info.faceId         = info.updateFaceId;
            }
        }
    }
}
