/*
 * Script command that changes a character's face. It records the new id as updateFaceId on the
 * shown character, and unless the third argument is "1" the change stays pending. With "1", every
 * shown character whose faceId differs from updateFaceId gets a new face image faded in over a
 * configured time. The old Face children are then destroyed, the new ones renamed Face, and faceId
 * set to updateFaceId. ProcessAtLoad does the same bookkeeping without any images.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ScriptEngine.Structures;
using Utility;

namespace ScriptEngine.Command
{
	public sealed class ChangeFace : Base, ICommand
	{
		/// <summary>
		/// キャラクターの表情を変える
		/// Arguments:
		///   argv[0] : キャラクターID
		///   argv[1] : 表情ID
		///   argv[2] : 表情切替を全キャラクターに適用するか(0, 1)
		/// </summary>
		public System.Collections.IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
		{
			var id = int.Parse(args[0]);
			var faceId = int.Parse(args[1]);
			// Only the exact string "1" counts as true.
			var isInfluencedOtherCharacter = (args[2] == "1");
			
			if (!param.charaInfoMapShow.ContainsKey(id)) {
				Debug.LogError("cannot be found the character. id is " + id);
				yield break;
			}
			
			// When the requested face equals the current one, nothing changes, and an earlier
			// pending change for this character stays pending.
			if (param.charaInfoMapShow[id].faceId != faceId) // 現在の表情IDと設定されている表情IDが異なる場合のみ実行
			{
				param.charaInfoMapShow[id].updateFaceId = faceId;
				if (!isInfluencedOtherCharacter) {
					yield break; // その他の表情切替が紐づけられていない場合は何もしない
				}
				
				// 新しい表情オブジェクトを徐々に現して切り替える
				var charas = new List<Tuple<int, CharaInfo, GameObject>> ();
				// This collects pending changes from all shown characters, including ones recorded
				// earlier with the flag 0.
				var updateIdCharaInfoMap = param.charaInfoMapShow.Where(e => !(e.Value.faceId == e.Value.updateFaceId)).ToDictionary(e => e.Key, e => e.Value); // faceIdとupdateFaceIdが異なるもののみ抽出
				var targetObjects = GameObject.FindGameObjectsWithTag ("SEngine_CharaImage");
				foreach (var elm in updateIdCharaInfoMap) {
					var id_i = elm.Key;
					var charaInfo_i = elm.Value;
					// Single needs exactly one tagged object with the stored instance id, and
					// throws on none or several.
					var obj_i = targetObjects.Where (e => e.GetInstanceID () == charaInfo_i.instanceId).Single ();
					charas.Add (Tuple.Create (id_i, charaInfo_i, obj_i));
				}
				var addObjects = new List<Image>();
				foreach (var c in charas) {
					// Faceを生成
					var face = (GameObject)Object.Instantiate(Resources.Load("prefab/Face"), Vector3.zero, Quaternion.identity);
					face.name = "Face_update";
					var obj = c.Item3.transform.Find("Body").gameObject;
					var body = obj.GetComponent<Image>();
					face.transform.SetParent(obj.transform);
					// Sibling index 1 puts the new face right after Body's first child, which sets
					// its draw order among Body's children.
					face.transform.SetSiblingIndex(1);
					face.transform.localScale = Vector3.one;
					
					// 各表情オブジェクトの画像の生成
					var image = face.GetComponent<Image>();
					image.SetAlpha(0F);
					image.sprite = Parameter.GetCharacterFaceById(c.Item1, c.Item2.updateFaceId);
					
					// サイズ調整
					var scale = body.rectTransform.sizeDelta.y / body.sprite.rect.height;
					var rectTransform = image.rectTransform;
					// The body scale is applied to the Face prefab's own rect size, not to the
					// sprite's pixel size as CreateCharacterImage does.
					rectTransform.sizeDelta = new Vector2(scale * rectTransform.sizeDelta.x, scale * rectTransform.sizeDelta.y);
					
					// 位置調整
					rectTransform.anchoredPosition = Parameter.GetCharacterFacePositionById(c.Item1);

					addObjects.Add(image);
				}
				
				// 指定秒数かけて新しい表情を濃く
				var duration = param.isSkipText ? Singleton<ConfigAccessor>.Instance().Get().charaFaceFadeTimeSkip : Singleton<ConfigAccessor>.Instance().Get().charaFaceFadeTime;
				// All new faces fade together, so the old faces stay visible underneath until they
				// are removed below.
				yield return StartCoroutine (Common.LerpWithTimeCoroutine (0F, 1F, duration, (value) => {
						foreach(var elm in addObjects) {
							elm.SetAlpha(value);
						}
					}
				)
				);
				
				// 表情オブジェクトの後処理
				foreach (var c in charas) {
					// 前の表情を削除
					Object.Destroy(c.Item3.transform.Find("Body/Face").gameObject);
				}
				// Old faces are destroyed in a separate loop first, so only the new objects,
				// looked up by their Face_update name, get renamed.
				foreach (var c in charas) {
					// 新しく生成した表情オブジェクトの名前を正しく戻す
					c.Item3.transform.Find("Body/Face_update").gameObject.name = "Face";
					// faceId is committed only after the fade, so an interrupted change leaves it
					// pending in updateFaceId.
					param.charaInfoMapShow[c.Item1].faceId = param.charaInfoMapShow[c.Item1].updateFaceId;
				}
			}
		}

		public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
		{
			var id = int.Parse(args[0]);
			var faceId = int.Parse(args[1]);
			var isInfluencedOtherCharacter = (args[2] == "1");

			if (!param.charaInfoMapShow.ContainsKey(id)) {
				Debug.LogError("cannot be found the character. id is " + id);
				return;
			}

			if (param.charaInfoMapShow [id].faceId != faceId) {
				// 現在の表情IDと設定されている表情IDが異なる場合のみ実行
				var charaInfo = param.charaInfoMapShow [id];
				charaInfo.updateFaceId = faceId;

				if (!isInfluencedOtherCharacter) {
					return; // その他の表情切替が紐づけられていない場合は何もしない
				}

				// 全キャラクターのfaceIdにupdateFaceIdを適用する
				foreach (var elm in param.charaInfoMapShow) {
					// Every pending change is committed, not just this character's, matching what
					// Process does on screen.
					elm.Value.faceId = elm.Value.updateFaceId;
				}
			}
		}
	}
}
