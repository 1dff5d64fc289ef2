/*
 * Holds references to the story screen's UI objects: message windows and frames, speaker parts,
 * the backlog and its page buttons, the overlay variants, the wipe, the IF objects and an
 * interaction layer. Because the class is Serializable, it can be filled in the Inspector as a
 * field of a component. Init puts the objects it handles into their starting state and skips any
 * that are unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility;
using ScriptEngine.Command;

namespace ScriptEngine.Structures {
  /// <summary>
  /// プレゼンテーションクラス.
  /// </summary>
	[System.Serializable]
  public  class Presentation {

		/// <summary>
		/// 画像パネルのデフォルト値？.
		/// </summary>
		public GameObject imagePanel;

		/// <summary>
		/// メッセージのデフォルト値？.
		/// </summary>
		public GameObject message;

		/// <summary>
		/// メッセージの背景（フレーム）のデフォルト値？.
		/// </summary>
		public GameObject messageOnBackground;

		/// <summary>
		/// メッセージの背景（背景画像）のデフォルト値？.
		/// </summary>
		public GameObject messageOnFrameWithImage;

		/// <summary>
		/// メッセージの背景（スピーカー）のデフォルト値？.
		/// </summary>
		public GameObject messageOnFrameWithName;

		/// <summary>
		/// スピーカーのデフォルト値？.
		/// </summary>
		public GameObject speaker;

		/// <summary>
		/// 発言者アイコンのデフォルト値？.
		/// </summary>
		public GameObject speakerIcon;

		/// <summary>
		/// メッセージ履歴.
		/// </summary>
		public GameObject messageBacklog;

		/// <summary>
		/// メッセージ履歴（戻る）ボタン.
		/// </summary>
		public GameObject messageHistoryPageButtonPrev;

		/// <summary>
		/// メッセージ履歴（進む）ボタン.
		/// </summary>
		public GameObject messageHistoryPageButtonNext;

		/// <summary>
		/// メッセージオーバーレイ.
		/// </summary>
		public GameObject messageOverlay;

		/// <summary>
		/// メッセージオーバーレイ背景.
		/// </summary>
		public GameObject messageOverlayBackground;

		/// <summary>
		/// メッセージオーバーレイ背景画像付きフレーム.
		/// </summary>
		public GameObject messageOverlayFrameWithImage;

		/// <summary>
		/// メッセージオーバーレイ背景名前付きのフレーム.
		/// </summary>
		public GameObject messageOverlayFrameWithName;

		/// <summary>
		/// メッセージオーバーレイ履歴.
		/// </summary>
		public GameObject messageOverlayBacklog;

		/// <summary>
		/// ワイプ.
		/// </summary>
		public GameObject wipe;

		/// <summary>
		/// IFボタン？.
		/// </summary>
		public GameObject if2;

		/// <summary>
		/// IFボタン？.
		/// </summary>
		public GameObject if3;

		/// <summary>
		/// IFボタン？.
		/// </summary>
		public GameObject if4;

		public GameObject userInteraction;

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Init(){
			// The wipe starts at full alpha through its Image, so whatever lies under it is hidden
			// at start.
			if(this.wipe != null){
				Common.SetAlpha(this.wipe.GetComponent<Image>(), 1f);
			}

			if(this.if2 != null){
				this.if2.SetActive(false);
			}

			if(this.if3 != null){
				this.if3.SetActive(false);
			}

			// The history page buttons start invisible through CanvasGroup alpha 0, and each must
			// carry a CanvasGroup. Alpha alone does not change interactable, so this only changes
			// how they look.
			if(this.messageHistoryPageButtonPrev != null){
        Common.SetAlpha(this.messageHistoryPageButtonPrev.GetComponent<CanvasGroup>(), 0f);
      }

      if(this.messageHistoryPageButtonNext != null){
        Common.SetAlpha(this.messageHistoryPageButtonNext.GetComponent<CanvasGroup>(), 0f);
      }

      // With interactable and blocksRaycasts both off, the layer takes no input and lets clicks
      // reach UI beneath it. It must have a CanvasGroup, because a null from GetComponent makes
      // these lines throw.
      if(this.userInteraction != null){
        this.userInteraction.GetComponent<CanvasGroup>().interactable      = false;
        this.userInteraction.GetComponent<CanvasGroup>().blocksRaycasts    = false;
      }
		}

  }
}
