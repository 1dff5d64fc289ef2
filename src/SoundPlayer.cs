/*
 * Plays and fades the game's audio from one prefab that is kept across scene loads. System
 * effects, sound effects and voice each have their own AudioSource, and background music goes
 * through BGMPlayer objects. Volumes are read from Accessor.SystemData when a sound starts. Fades
 * run as CoroutineUtil.Lerp coroutines hosted on the SEPlayer and VoicePlayer components. Music
 * keeps two players, one playing and one fading out, so that tracks can cross-fade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Utility;


public class SoundPlayer : Singleton<SoundPlayer> {
  // BGM テーブル上の曲の番号
  public enum BGM {
    TITLE = 1,
  }

  private GameObject      soundPlayer;
  private GameObject      sePlayer;
  private AudioSource     audioSourceSE;
  private Sound.SEPlayer  seScript;

  private GameObject      sysSEPlayer;
  private AudioSource     audioSourceSysSE;
  private GameObject      voicePlayer;
  private AudioSource     audioSourceVoice;
  private Sound.VoicePlayer     voiceScript;
  private Dictionary<int, AudioClip> audioClips = new Dictionary<int, AudioClip>();
  private List<AudioClip> audioClipSysSE = new List<AudioClip>();
  private int             currentBGMId = -1;
  private Coroutine       voiceFadeoutCoroutine;
  private Coroutine       seFadeoutCoroutine;
  private BGMPlayer       currentBGMPlayer;
  private BGMPlayer       fadeOutBGMPlayer;

  private float           panVoice;

  /// <summary>
  /// The constructor is private, so only this class or reflection such as
  /// Singleton&lt;T&gt;.Instance can build it. It finds the SEPlayer, SysSEPlayer and VoicePlayer
  /// children by name, and a missing child makes the .gameObject access throw.
  /// </summary>
  SoundPlayer(){

    if(this.soundPlayer == null){
      this.soundPlayer   = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/SoundPlayer"));

      GameObject.DontDestroyOnLoad(this.soundPlayer);
      this.Initialize();

      var audioMixer = Resources.Load<AudioMixer>("AudioMixer/AI_MixerAssets");
      // All three sources go to the first mixer group found for the searched name. The asset must
      // hold at least one match, or indexing [0] throws.
      var androidMixer = audioMixer.FindMatchingGroups("Andloid")[0];

      this.sePlayer         = this.soundPlayer.transform.Find("SEPlayer").gameObject;
      this.audioSourceSE    = this.sePlayer.GetComponent<AudioSource>();
      this.audioSourceSE.outputAudioMixerGroup = androidMixer;
      this.seScript         = this.sePlayer.GetComponent<Sound.SEPlayer>();

      this.sysSEPlayer      = this.soundPlayer.transform.Find("SysSEPlayer").gameObject;
      this.audioSourceSysSE = this.sysSEPlayer.GetComponent<AudioSource>();
      this.audioSourceSysSE.outputAudioMixerGroup = androidMixer;

      this.voicePlayer      = this.soundPlayer.transform.Find("VoicePlayer").gameObject ;
      this.audioSourceVoice = this.voicePlayer.GetComponent<AudioSource>();
      this.audioSourceVoice.outputAudioMixerGroup = androidMixer;
      this.voiceScript      = this.voicePlayer.GetComponent<Sound.VoicePlayer>();

      // Clips are loaded once in the order GetSysSE returns them, so a PlaySysSE id is a position
      // in this list.
      foreach(var se_name_sys in ScriptEngine.Parameter.GetSysSE()){
        this.audioClipSysSE.Add(Resources.Load<AudioClip>(se_name_sys));
      }
    }
  }

  public void Initialize(){
    audioClips.Clear();
  }

  /// <summary>
  /// An id outside the list makes the List indexer throw ArgumentOutOfRangeException.
  /// </summary>
  public bool PlaySysSE(int id){
    this.audioSourceSysSE.volume = Accessor.SystemData.GetVolumeSysSE();
    this.audioSourceSysSE.loop = false;
    this.audioSourceSysSE.PlayOneShot(this.audioClipSysSE[id]);
    return true;
  }

	public bool PlayVoice(int id){
    // The immediate stop cancels the previous line's running fade and silences that line, even
    // when this call then returns false.
    this.StopVoice(0f);
    var volume = Accessor.SystemData.GetVolumeVoice();
    if(volume == 0f){
      return false;
    }

		var clip = ScriptEngine.Parameter.GetVoiceById(id);
		if(clip == null){
			Debug.Log("can not found the voice data. id is " + id);
			return false;
		}
		this.audioSourceVoice.volume = volume;
		this.audioSourceVoice.loop = false;
    this.audioSourceVoice.panStereo = this.panVoice;
    this.audioSourceVoice.clip = clip;
    this.audioSourceVoice.Play();
		return true;
	}

  /// <summary>
  /// First cancels any running fade, even when the voice has ended; then does nothing when no
  /// voice is playing. A time of 0 stops at once. A positive time only lowers the volume from its
  /// current level to zero over that many seconds.
  /// </summary>
  public void StopVoice(float time = 0f){
    if(this.voiceFadeoutCoroutine != null){
      this.voiceScript.StopCoroutine(this.voiceFadeoutCoroutine);
    }
    this.voiceFadeoutCoroutine = null;
    if(!this.audioSourceVoice.isPlaying){
      return;
    }

    if(time == 0f){
      this.audioSourceVoice.Stop();
    }
    else{
      var current_volume       = this.audioSourceVoice.volume;
      if(current_volume == 0f){
        return;
      }
      this.voiceFadeoutCoroutine = this.voiceScript.StartCoroutine(
        CoroutineUtil.Lerp(
          1f, 0f, time,
          t => {
            // t runs from 1 down to 0 and scales the volume captured at the start; for example,
            // 0.8 over 2 s gives 0.4 after 1 s.
            this.audioSourceVoice.volume = t * current_volume;
            return false;
          },
          () => {
            this.voiceFadeoutCoroutine = null;
          }));
    }
  }

  /// <summary>
  /// The pan is only stored here; it is applied at the next PlayVoice.
  /// </summary>
  public void SetPanVoice(float pan){
    this.panVoice = pan;
  }

  public bool IsPlayingVoice(){
    return this.audioSourceVoice.isPlaying;
  }

	public bool PlaySE (int id, bool isLoop){
		// An effect still fading out stops here, so that its fade does not lower the new one.
		if(this.seFadeoutCoroutine != null){
			this.StopSEAll(0.0f);
		}
		var clip = ScriptEngine.Parameter.GetSEById(id);
		this.audioSourceSE.volume = Accessor.SystemData.GetVolumeSE();
		if(isLoop){
			this.audioSourceSE.loop = isLoop;
			this.audioSourceSE.clip = clip;
			this.audioSourceSE.Play();
		}
		else{
			this.audioSourceSE.PlayOneShot(clip);
		}
		return true;
	}

  public void StopSE(int id, float time = 0.0f){
    if(this.seFadeoutCoroutine != null){
      this.seScript.StopCoroutine(this.seFadeoutCoroutine);
    }
    this.seFadeoutCoroutine = null;
    if(time == 0.0f){
      this.audioSourceSE.Stop();
    }
    else{
      var current_volume = this.audioSourceSE.volume;
      if(current_volume == 0f){
        return;
      }

      this.seFadeoutCoroutine = this.seScript.StartCoroutine(CoroutineUtil.Lerp(
          1f, 0f, time,
          t => {
            this.audioSourceSE.volume = t * current_volume;
            return false;
          },
          () => {
            this.seFadeoutCoroutine = null;
            this.audioSourceSE.Stop();
          }));
    }
  }

  public void StopSEAll(float time = 0.0f){
    if(this.seFadeoutCoroutine != null){
      this.seScript.StopCoroutine(this.seFadeoutCoroutine);
    }
    this.seFadeoutCoroutine = null;
    if(time == 0.0f){
      this.audioSourceSE.Stop();
    }
    else{
      var current_volume = this.audioSourceSE.volume;
      if(current_volume == 0f){
        return;
      }

      this.seFadeoutCoroutine = this.seScript.StartCoroutine(CoroutineUtil.Lerp(
        1f, 0f, time,
        t => {
          this.audioSourceSE.volume = t * current_volume;
          return false;
        },
        () => {
          this.seFadeoutCoroutine = null;
          this.audioSourceSE.Stop();
        }));
    }
  }

  public bool IsPlayingSEById(int id){
    return this.audioSourceSE.isPlaying;
  }

	/// <summary>
	/// Cross-fades the music. Any player still fading out is destroyed, the current player becomes
	/// the fade-out player with stopBGM(fadeTime), and a new player starts with the same fadeTime.
	/// For example, if A plays, PlayBGM(B) fades A out and B in; calling PlayBGM(C) at once
	/// destroys A, fades B out and starts C.
	/// </summary>
	public void PlayBGM (int id, float fadeTime, bool isLoop){
		this.currentBGMId = id;

    if(this.fadeOutBGMPlayer != null){
      this.fadeOutBGMPlayer.destroy();
    }

    if(this.currentBGMPlayer != null){
      this.fadeOutBGMPlayer = this.currentBGMPlayer;
      this.fadeOutBGMPlayer.stopBGM(fadeTime);
    }

		AudioClip clip       = ScriptEngine.Parameter.GetBGMById(id);
    this.currentBGMPlayer = new BGMPlayer(clip, this.soundPlayer.transform);
    this.currentBGMPlayer.playBGM(fadeTime, isLoop);
	}

  public void RestartBGM(){
    if(this.currentBGMPlayer != null && this.currentBGMPlayer.hadFadeOut){
        this.currentBGMPlayer.playBGM();
    }

    if(this.fadeOutBGMPlayer != null && this.fadeOutBGMPlayer.hadFadeOut){
      this.fadeOutBGMPlayer.playBGM();
    }
  }

  /// <summary>
  /// Pause, stop and restart act on both players. Volume changes act only on the current player.
  /// </summary>
  public void PauseBGM(){
    if(this.currentBGMPlayer != null){
      this.currentBGMPlayer.pauseBGM();
    }

    if(this.fadeOutBGMPlayer != null){
      this.fadeOutBGMPlayer.pauseBGM();
    }
  }

  public void StopBGM(float fadeTime){
    if(this.currentBGMPlayer != null){
      this.currentBGMPlayer.stopBGM(fadeTime);
    }

    if(this.fadeOutBGMPlayer != null){
      this.fadeOutBGMPlayer.stopBGM(fadeTime);
    }
  }

  public void SetVolumeBGM(float volume){
    if(this.currentBGMPlayer != null){
      this.currentBGMPlayer.SetVolume(volume);
    }
  }

  public AudioSource GetAudioSourceBGM(){
    return this.currentBGMPlayer != null ? this.currentBGMPlayer.GetAudioSource() : null;
  }

  public void SetVolumeSE(float volume){
    if(this.audioSourceSE != null){
      this.audioSourceSE.volume = volume;
    }
  }

  public void SetVolumeVoice(float volume){
    if(this.audioSourceVoice != null){
      this.audioSourceVoice.volume = volume;
    }
  }

  public void SetVolumeSysSE(float volume){
    this.audioSourceSysSE.volume = volume;
  }
}
