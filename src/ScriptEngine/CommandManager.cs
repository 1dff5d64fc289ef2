/*
 * Dispatches script commands. It owns one CommandParameter that every command receives, builds a
 * new command object from a numeric id on each call, and exposes the state the UI changes: skip,
 * auto, click, backlog, interrupt and button choice. Init(Presentation) must run first because it
 * creates that parameter; Init(UserData), PostLoad and the others read it afterwards. Process
 * waits while commands are interrupted, clears the per-command click and choice, and then runs the
 * command's coroutine on the caller's MonoBehaviour. The skip and auto flags are mirrored as
 * "1"/"0" strings in variableMap under "skip" and "auto".
 */
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using ScriptEngine.Structures;

namespace ScriptEngine
{
	/// コマンド処理の中心的なクラス。各コマンド を生成したり、コマンドに引数を渡したりする。
	public class CommandManager
	{
		/// <summary>
		/// Shared state passed to every command. It stays null until Init(Presentation), so the
		/// other members dereference null if they are called earlier.
		/// </summary>
		private CommandParameter commandParameter;

		/// 最初の初期化でパラメータを初期化する。
		public void Init( Presentation presentation )
		{
			Debug.Log( "Initialization" );
			// 各コマンドにわたす各パラメータ群。
			this.commandParameter = new CommandParameter();
			this.commandParameter.presentation = presentation;
			presentation.Init();

			// Config values are applied only to the parts that exist; message and messageOverlay
			// may be null here.
			var conf = Singleton<ConfigAccessor>.Instance().Get();
			if( presentation.message != null ) {
				presentation.message.GetComponent<Text>().fontSize = conf.defaultFontSize;
			}
			if( presentation.messageOverlay != null ) {
				Common.SetAlpha( presentation.messageOverlay.GetComponent<Image>(), conf.messageOverlayAlpha );
			}

			Debug.Log( "Init Complete" );
		}

		public void Init( UserData userData )
		{
			// Restores only resultIf from user data, and requires Init(Presentation) to have run.
			this.commandParameter.resultIf = userData.resultIf;
		}

		public void PostLoad()
		{
			// Unlike Init, this method does not check for null: messageOverlay must be set and
			// must carry a CanvasGroup.
			var overlay = this.commandParameter.presentation.messageOverlay.GetComponent<CanvasGroup>();
			Common.SetAlpha( overlay, this.commandParameter.isShowMessageOverlay ? 1.0f : 0 );

			// Each of these four commands rebuilds its visible state from the shared parameter, in
			// this order.
			new ScriptEngine.Command.BGMPlay().ProcessAtPostLoad( this.commandParameter );
			new ScriptEngine.Command.ShowChara3().ProcessAtPostLoad( this.commandParameter );
			new ScriptEngine.Command.ShowImage().ProcessAtPostLoad( this.commandParameter );
			new ScriptEngine.Command.ShowBg().ProcessAtPostLoad( this.commandParameter );
		}

		/// <summary>
		/// Waits one frame at a time while isInterruptCommand is set. It then resets isClick and
		/// selectedIdIfButton so a click or choice made during an earlier command is not seen by
		/// this one, and runs the command coroutine on monoBehaviour, finishing when that coroutine
		/// finishes. For an id outside the enum, GetCommand returns null, and the Process call on
		/// it throws.
		/// </summary>
		public IEnumerator Process( int cmdId, string[] args, CommandResult result, MonoBehaviour monoBehaviour )
		{
			while( commandParameter.isInterruptCommand ) yield return null;

			UnityEngine.Debug.Log( "CommandProcess: command id is " + (Ids)cmdId + " args is " + string.Join( ",", args ) );
			this.commandParameter.isClick = false;
			this.commandParameter.selectedIdIfButton = 0;
			yield return monoBehaviour.StartCoroutine( this.GetCommand( cmdId ).Process( args, this.commandParameter, result ) );
		}

		public void ProcessAtLoad( int cmdId, string[] args, CommandResult result )
		{
			// The synchronous counterpart used during load: there is no interrupt wait, no click
			// reset, and no coroutine.
			UnityEngine.Debug.Log( "LoadCommandProcess: command id is " + (Ids)cmdId + " args is " + string.Join( ",", args ) );
			this.GetCommand( cmdId ).ProcessAtLoad( args, this.commandParameter, result );
		}

		/// <summary>
		/// Returns a fresh command instance on every call. Every Ids member has a case, so only
		/// numbers outside 0–53, such as 54 or -1, reach the default, which logs an error and
		/// returns null.
		/// </summary>
		public ScriptEngine.Command.ICommand GetCommand( int cmdId )
		{
			switch( (Ids)cmdId ) {
				case Ids.Effect: return new ScriptEngine.Command.Effect();
				case Ids.EffectStop: return new ScriptEngine.Command.EffectStop();
				case Ids.DisplayEffect: return new ScriptEngine.Command.DisplayEffect();
				case Ids.CharaEffect: return new ScriptEngine.Command.CharaEffect();
				case Ids.CharaEffectReplace: return new ScriptEngine.Command.CharaEffectReplace();
				case Ids.InteractUser: return new ScriptEngine.Command.UserInteract();
				case Ids.InteractUserObject: return new ScriptEngine.Command.UserInteractObject();
				case Ids.DisplayLink: return new ScriptEngine.Command.DisplayLink();
				case Ids.WipeIn: return new ScriptEngine.Command.WipeIn();
				case Ids.WipeOut: return new ScriptEngine.Command.WipeOut();
				case Ids.ShowBg: return new ScriptEngine.Command.ShowBg();
				case Ids.HideBg: return new ScriptEngine.Command.HideBg();
				case Ids.ShowSpeakerIcon: return new ScriptEngine.Command.ShowSpeakerIcon();
				case Ids.HideSpeakerIcon: return new ScriptEngine.Command.HideSpeakerIcon();
				case Ids.ShowImage: return new ScriptEngine.Command.ShowImage();
				case Ids.HideImage: return new ScriptEngine.Command.HideImage();
				case Ids.ShowChara: return new ScriptEngine.Command.ShowChara();
				case Ids.ShowChara2: return new ScriptEngine.Command.ShowChara2();
				case Ids.ShowChara3: return new ScriptEngine.Command.ShowChara3();
				case Ids.HideChara: return new ScriptEngine.Command.HideChara();
				case Ids.HideCharaAll: return new ScriptEngine.Command.HideCharaAll();
				case Ids.ChangeFace: return new ScriptEngine.Command.ChangeFace();
				case Ids.ChangeFace2: return new ScriptEngine.Command.ChangeFace2();
				case Ids.CharaOrder: return new ScriptEngine.Command.CharaOrder();
				case Ids.HideMessageOverlay: return new ScriptEngine.Command.HideMessageOverlay();
				case Ids.ClearMessage: return new ScriptEngine.Command.ClearMessage();
				case Ids.Speaker: return new ScriptEngine.Command.Speaker();
				case Ids.MessageWithSpeakerIcon: return new ScriptEngine.Command.MessageWithSpeakerIcon();
				case Ids.Message: return new ScriptEngine.Command.Message();
				case Ids.MessageWithSpeaker: return new ScriptEngine.Command.MessageWithSpeaker();
				case Ids.MessageWithEffect: return new ScriptEngine.Command.MessageWithEffect();
				case Ids.ChangeMessageFrame: return new ScriptEngine.Command.ChangeMessageFrame();
				case Ids.MessageFontSize: return new ScriptEngine.Command.MessageFontSize();
				case Ids.DeclareVar: return new ScriptEngine.Command.DeclareVar();
				case Ids.Jump: return new ScriptEngine.Command.Jump();
				case Ids.JumpIf: return new ScriptEngine.Command.JumpIf();
				case Ids.ChangeScript: return new ScriptEngine.Command.ChangeScript();
				case Ids.ChangeScene: return new ScriptEngine.Command.ChangeScene();
				case Ids.If2WithVar: return new ScriptEngine.Command.If2WithVar();
				case Ids.If2WithId: return new ScriptEngine.Command.If2WithId();
				case Ids.If3WithVar: return new ScriptEngine.Command.If3WithVar();
				case Ids.If3WithId: return new ScriptEngine.Command.If3WithId();
				case Ids.If4WithVar: return new ScriptEngine.Command.If4WithVar();
				case Ids.PlayBGM: return new ScriptEngine.Command.BGMPlay();
				case Ids.PauseBGM: return new ScriptEngine.Command.BGMPause();
				case Ids.RestartBGM: return new ScriptEngine.Command.BGMRestart();
				case Ids.StopBGM: return new ScriptEngine.Command.BGMStop();
				case Ids.PlaySE: return new ScriptEngine.Command.SEPlay();
				case Ids.StopSE: return new ScriptEngine.Command.SEStop();
				case Ids.StopSEAll: return new ScriptEngine.Command.SEStopAll();
				case Ids.StopVoice: return new ScriptEngine.Command.VoiceStop();
				case Ids.Wait: return new ScriptEngine.Command.Wait();
				case Ids.WaitOrInput: return new ScriptEngine.Command.WaitOrInput();
				case Ids.Generic1: return new ScriptEngine.Command.Generic1();
				default: Debug.LogError( "specified id is not defined. id is " + cmdId ); return null;
			}
		}

		public void FillUserData( UserData user )
		{
			// The title comes from the script variable タイトル; when it is undefined, the stored
			// title is an empty string, not null.
			var title = string.Empty;
			if( this.commandParameter.variableMap.ContainsKey( "タイトル" ) ) {
				title = this.commandParameter.variableMap["タイトル"];
			}
			user.title = title;

			user.resultIf = this.commandParameter.resultIf;
		}


		public void OnClickDisplay()
		{
			// A pending link takes priority: the click opens the URL, clears it so it opens only
			// once, and leaves skip, auto and the backlog as they are.
			if( !string.IsNullOrEmpty( this.commandParameter.url ) ) {
				UnityEngine.Application.OpenURL( this.commandParameter.url );
				this.commandParameter.url = null;
				return;
			}
			// An ordinary click sets isClick and turns off skip, auto and the backlog, keeping the
			// variableMap mirror in step.
			this.commandParameter.isClick = true;
			this.commandParameter.isSkipText = false;
			this.commandParameter.isAutoText = false;
			this.commandParameter.variableMap["skip"] = "0";
			this.commandParameter.variableMap["auto"] = "0";
			this.commandParameter.isShowBacklog = false;
		}

		public bool ToggleSkipText()
		{
			// Skip and auto exclude each other: turning skip on forces auto off, while turning
			// skip off leaves auto unchanged. For example, with skip off and auto on, this call
			// gives skip on, auto off and the map values skip=1, auto=0.
			this.commandParameter.isSkipText = !this.commandParameter.isSkipText;
			if( this.commandParameter.isSkipText ) this.commandParameter.isAutoText = false;
			this.commandParameter.variableMap["skip"] = this.commandParameter.isSkipText ? "1" : "0";
			this.commandParameter.variableMap["auto"] = this.commandParameter.isAutoText ? "1" : "0";
			return this.commandParameter.isSkipText;
		}

		public bool ToggleAutoText()
		{
			// The same exclusion as ToggleSkipText, with the roles swapped.
			this.commandParameter.isAutoText = !this.commandParameter.isAutoText;
			if( this.commandParameter.isAutoText ) this.commandParameter.isSkipText = false;
			this.commandParameter.variableMap["skip"] = this.commandParameter.isSkipText ? "1" : "0";
			this.commandParameter.variableMap["auto"] = this.commandParameter.isAutoText ? "1" : "0";
			return this.commandParameter.isAutoText;
		}

		/// バックログ表示のモードをON/OFFする
		/// OFFにするのは無条件だが、ONにできないときがある
		public bool EnableBacklog( bool enable, System.Action callbackAtClose )
		{
			// Closing only clears the flag; backlogInfo.callbackAtClose keeps its previous value.
			if( !enable ) {
				this.commandParameter.isShowBacklog = false;
				return true;
			}

			if( !this.CanShowBackLog() ) return false;
			// Opening the backlog turns off skip and auto, in both the flags and the map, before
			// the backlog is shown.
			this.commandParameter.isAutoText = false;
			this.commandParameter.isSkipText = false;
			this.commandParameter.variableMap["skip"] = "0";
			this.commandParameter.variableMap["auto"] = "0";
			this.commandParameter.isShowBacklog = true;
			this.commandParameter.backlogInfo.callbackAtClose = callbackAtClose;

			return true;
		}

		public void OnClickIfButton( int id )
		{
			// Process resets this to 0 before each command, so a choice never carries over to the
			// next command.
			this.commandParameter.selectedIdIfButton = id;
		}

		public void InterruptCommand( bool interrupt )
		{
			// Process will not start a new command while this is true.
			this.commandParameter.isInterruptCommand = interrupt;
		}

		public void EnableSkipText( bool enable )
		{
			// Sets only this flag and its map entry; unlike ToggleSkipText, it does not turn auto
			// off, so both can be on together.
			this.commandParameter.isSkipText = enable;
			this.commandParameter.variableMap["skip"] = enable ? "1" : "0";
		}

		public void EnableAutoText( bool enable )
		{
			// Like EnableSkipText, it leaves the skip flag untouched.
			this.commandParameter.isAutoText = enable;
			this.commandParameter.variableMap["auto"] = enable ? "1" : "0";
		}

		/// 現在バックログを表示しているか？
		public bool IsShowBacklog()
		{
			return this.commandParameter.isShowBacklog;
		}
		/// バックログの情報を返す。
		public BacklogInfo GetBacklogInfo()
		{
			return commandParameter.backlogInfo;
		}




		/// 構成が妥当かチェックする。
		private bool CanShowBackLog()
		{
			// possible acts as a latch: it is set to false before the checks and set back to true
			// only when all of them pass, so one failure leaves the backlog unavailable until
			// possible is set to true again elsewhere.
			if( !this.commandParameter.backlogInfo.possible ) return false;
			this.commandParameter.backlogInfo.possible = false;
			if( this.commandParameter.presentation.messageBacklog == null ) return false;
			if( !this.commandParameter.backlogInfo.log.Any() ) return false;

			this.commandParameter.backlogInfo.possible = true;
			// pageTotal is the number of log entries; for example, 12 entries give a pageTotal of
			// 12.
			this.commandParameter.backlogInfo.pageTotal = this.commandParameter.backlogInfo.log.Count();
			return true;
		}

		/// <summary>
		/// cmdId values are cast to these members, so renumbering a member changes which command a
		/// given cmdId runs.
		/// </summary>
		public enum Ids
		{
			Wait = 0,
			WaitOrInput = 1,
			ChangeMessageFrame = 2,
			InteractUser = 3,
			InteractUserObject = 4,
			DisplayLink = 5,
			ShowBg = 6,
			HideBg = 7,
			Effect = 8,
			EffectStop = 9,
			DisplayEffect = 10,
			WipeIn = 11,
			WipeOut = 12,
			ShowImage = 13,
			HideImage = 14,
			ShowSpeakerIcon = 15,
			HideSpeakerIcon = 16,

			ShowChara = 17,
			ShowChara2 = 18,
			ShowChara3 = 19,

			ChangeFace = 20,
			ChangeFace2 = 21,
			HideChara = 22,
			HideCharaAll = 23,

			CharaEffect = 24,
			CharaEffectReplace = 25,
			CharaOrder = 26,
			DeclareVar = 27,
			Jump = 28,
			JumpIf = 29,

			If2WithVar = 30,
			If2WithId = 31,
			If3WithVar = 32,
			If3WithId = 33,
			If4WithVar = 34,

			PlayBGM = 35,
			PauseBGM = 36,
			RestartBGM = 37,
			StopBGM = 38,
			PlaySE = 39,
			StopSE = 40,
			StopSEAll = 41,

			StopVoice = 42,
			ChangeScript = 43,
			ChangeScene = 44,
			Generic1 = 45,

			HideMessageOverlay = 46,
			ClearMessage = 47,
			Speaker = 48,
			Message = 49,
			MessageWithSpeaker = 50,
			MessageWithSpeakerIcon = 51,
			MessageWithEffect = 52,
			MessageFontSize = 53
		}
	}
}
