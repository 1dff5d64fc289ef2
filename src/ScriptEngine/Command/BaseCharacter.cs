/*
 * Base for character commands that builds character images from the prefab/CharaImage prefab. Each
 * builder parents a new instance, sets the body sprite and widens it to keep the sprite's aspect
 * at the prefab's height, then places it by character and position id. CreateCharacterImage also
 * sets a face sprite sized by the same body scale and returns a CharaInfo with instance, position
 * and face ids. The other two builders hide the face instead. GetHideCharacterInfo makes a
 * CharaInfo with no instance, and GetFacePartOffsetBit maps a face id to a bit offset.
 */
using ScriptEngine.Structures;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace ScriptEngine.Command
{
	public abstract class BaseCharacter : Base
	{
		// 表情IDの初期値。不正な値であればなんでもよい
		public const int kDefaultFaceId = 1073741823;
		
		protected BaseCharacter()
		{
		}

		protected Tuple<GameObject, CharaInfo> CreateCharacterImage(int id, int faceId, int posId, Transform parent)
		{
			// GameObjectの生成
			var obj = (GameObject)Object.Instantiate (Resources.Load ("prefab/CharaImage"), Vector3.zero, Quaternion.identity);
			obj.name = "CharaImage_hide";
			// Unlike the other two builders, localPosition is not reset here, so after parenting
			// the object keeps its world origin position.
			obj.transform.SetParent (parent);
			obj.transform.localScale = Vector3.one;

			// CharaInfoの生成
			CharaInfo charaInfo = new CharaInfo ();
			charaInfo.instance = obj;
			// ChangeFace later finds this image among objects tagged SEngine_CharaImage by this
			// instance id.
			charaInfo.instanceId = obj.GetInstanceID ();
			charaInfo.posId = posId;
			charaInfo.faceId = faceId;
			charaInfo.updateFaceId = faceId;
			charaInfo.willRemove = false;

			// Bodyの画像設定
			var body = obj.transform.Find ("Body").GetComponent<Image> ();
			body.sprite = Parameter.GetCharacterBodyById (id);
			// サイズ調整
			var rectTransform = body.rectTransform;
			// The scale is taken before resizing. For example, a 600-high rect and a 1200-pixel
			// sprite give 0.5, which is reused for the face.
			var scale = rectTransform.sizeDelta.y / body.sprite.rect.height; // 解像度を保つための係数
			// The height stays and the width follows the sprite's aspect: an 800x1200 sprite at
			// height 600 gets width 400.
			rectTransform.sizeDelta = new Vector2 (body.sprite.rect.width / body.sprite.rect.height * rectTransform.sizeDelta.y, rectTransform.sizeDelta.y);
			// 位置調整
			body.rectTransform.anchoredPosition = Parameter.GetCharacterBodyPositionById (id, posId);

			// Faceの画像設定
			var face = body.transform.Find ("Face").GetComponent<Image> ();
			face.sprite = Parameter.GetCharacterFaceById (id, faceId);
			// サイズ調整
			rectTransform = face.rectTransform;
			// The face size is the sprite's pixel size times the body scale, so a 200x150 face at
			// 0.5 becomes 100x75 and matches the body's resolution.
			rectTransform.sizeDelta = new Vector2 (scale * face.sprite.rect.width, scale * face.sprite.rect.height);
			// 位置調整
			face.rectTransform.anchoredPosition = Parameter.GetCharacterFacePositionById (id);

			return Tuple.Create (obj, charaInfo);
		}

		protected CharaInfo GetHideCharacterInfo(int id, int posId, int animId)
		{
			CharaInfo ci = new CharaInfo ();
			// With no instance, this info describes a character whose image has not been built;
			// its face id is the kDefaultFaceId placeholder.
			ci.instance = null;
			ci.faceId = kDefaultFaceId;
			ci.updateFaceId = ci.faceId;
			ci.posId = posId;
			ci.willRemove = false;
			ci.showAnimeId = animId;
			return ci;
		}

		protected GameObject CreateCharacterImage2(int id, int posId, Transform parent)
		{
			// GameObjectの生成
			var obj = (GameObject)Object.Instantiate (Resources.Load ("prefab/CharaImage"), Vector3.zero, Quaternion.identity);
			obj.name = "CharaImage_hide";
			obj.transform.SetParent (parent);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;

			// Bodyの画像設定
			var body = obj.transform.Find ("Body").GetComponent<Image> ();
			body.sprite = Parameter.GetCharacterBodyById( id );
			// サイズ調整
			var rectTransform = body.rectTransform;
			// Same aspect rule as CreateCharacterImage, but no face scale is kept because the face
			// stays hidden.
			rectTransform.sizeDelta = new Vector2 (body.sprite.rect.width / body.sprite.rect.height * rectTransform.sizeDelta.y, rectTransform.sizeDelta.y);
			// 位置調整
			body.rectTransform.anchoredPosition = Parameter.GetCharacterBodyPositionById (id, posId);

			// Faceオブジェクトは非表示にしておく
			body.transform.Find ("Face").gameObject.SetActive (false);

			return obj;
		}
		
		// キャラクターを描画して返す
		protected GameObject CreateCharacterImage3(int id, int posId, Transform parent)
		{
			// GameObjectの生成
			var obj = (GameObject)Object.Instantiate (Resources.Load ("prefab/CharaImage"), Vector3.zero, Quaternion.identity);
			// This is the only builder that names its object CharaImage rather than
			// CharaImage_hide.
			obj.name = "CharaImage";
			obj.transform.SetParent (parent);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;

			// Bodyの画像設定
			var body = obj.transform.Find ("Body").GetComponent<Image> ();
			body.sprite = Parameter.GetCharacterBodyById( id );
			// サイズ調整
			var rectTransform = body.rectTransform;
			rectTransform.sizeDelta = new Vector2 (body.sprite.rect.width / body.sprite.rect.height * rectTransform.sizeDelta.y, rectTransform.sizeDelta.y);
			// 位置調整
			body.rectTransform.anchoredPosition = Parameter.GetCharacterBodyPositionById (id, posId);

			// Faceオブジェクトは非表示にしておく
			body.transform.Find ("Face").gameObject.SetActive (false);

			return obj;
		}

		// 顔のどのパーツかを取得(右詰めであることに注意)
		protected int GetFacePartOffsetBit(int faceid)
		{
			// Face ids 0 to 34 map to offsets 0, 6, 12, 18 or 24. For example, ids 0-5 and 17-21
			// give 12, and ids 6-8 and 22-24 give 0.
			switch (faceid) {
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
					return 12;
				case 6:
				case 7:
				case 8:
					return 0;
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
					return 6;
				case 15:
					return 24;
				case 16:
					return 18;
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
					return 12;
				case 22:
				case 23:
				case 24:
					return 0;
				case 25:
				case 26:
				case 27:
				case 28:
				case 29:
				case 30:
					return 6;
				case 31:
					return 18;
				case 32:
					return 18;
				case 33:
					return 24;
				case 34:
					return 18;
				default:
					// Any other id logs an error and falls through to return -1, so callers must
					// check for a negative offset.
					Debug.LogError("GetFacePartName error");
					break;
			}
			return -1;
		}
	}
}
