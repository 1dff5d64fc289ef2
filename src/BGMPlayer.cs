/*
 * One music track: a child object of the SoundPlayer object with its AudioSource and a
 * BGMPlayerState that runs the current State every frame. Fading in, pausing (a fade out, then
 * Pause) and stopping (a fade out, then Stop) are States; the volume aims at
 * Accessor.SystemData.GetVolumeBGM().
 */
using System;
using UnityEngine;

public class BGMPlayer {
  // 一時停止と再開のフェード時間
  private const float kPauseFadeTime = 0.5f;

  private GameObject     bgmPlayer;
  private AudioSource    audioSource;
  private BGMPlayerState playerState;

  // pauseBGM で一時停止した (フェードアウトの途中も含む) か
  public bool hadFadeOut;
  // stopBGM で止めている途中か止まったか
  private bool isStopped;

  public BGMPlayer(AudioClip clip, Transform parent){
    this.bgmPlayer = new GameObject("BGMPlayer");
    this.bgmPlayer.transform.SetParent(parent);
    this.audioSource = this.bgmPlayer.AddComponent<AudioSource>();
    this.audioSource.clip = clip;
    this.playerState = this.bgmPlayer.AddComponent<BGMPlayerState>();
  }

  public void playBGM(float fadeTime, bool isLoop){
    this.audioSource.loop = isLoop;
    this.audioSource.volume = 0f;
    this.audioSource.Play();
    this.playerState.state = new FadeIn(this, fadeTime);
  }

  // pauseBGM で一時停止した曲を再開する
  public void playBGM(){
    this.hadFadeOut = false;
    this.audioSource.UnPause();
    this.playerState.state = new FadeIn(this, kPauseFadeTime);
  }

  // 止めている曲は一時停止しない (再開で戻らないように)
  public void pauseBGM(){
    if(this.isStopped){
      return;
    }
    this.hadFadeOut = true;
    this.playerState.state = new FadeOut(this, kPauseFadeTime, () => this.audioSource.Pause());
  }

  public void stopBGM(float fadeTime){
    this.isStopped = true;
    this.hadFadeOut = false;
    this.playerState.state = new FadeOut(this, fadeTime, () => this.audioSource.Stop());
  }

  public void destroy(){
    UnityEngine.Object.Destroy(this.bgmPlayer);
  }

  public void SetVolume(float volume){
    this.audioSource.volume = volume;
  }

  public AudioSource GetAudioSource(){
    return this.audioSource;
  }

  public abstract class State {
    protected BGMPlayer player;
    private float time;
    private float elapsed;

    protected State(BGMPlayer player, float time){
      this.player = player;
      this.time = time;
    }

    // 0 から 1 まで進む割合
    protected float Progress(){
      this.elapsed += Time.deltaTime;
      return this.time <= 0f ? 1f : Mathf.Clamp01(this.elapsed / this.time);
    }

    protected void End(){
      this.player.playerState.state = null;
    }

    public abstract void update();
  }

  // 設定の音量まで上げる
  private class FadeIn : State {
    public FadeIn(BGMPlayer player, float time) : base(player, time){
    }

    public override void update(){
      var t = Progress();
      this.player.audioSource.volume = t * Accessor.SystemData.GetVolumeBGM();
      if(t == 1f){
        End();
      }
    }
  }

  // 今の音量から 0 まで下げて finish を呼ぶ
  private class FadeOut : State {
    private float from;
    private Action finish;

    public FadeOut(BGMPlayer player, float time, Action finish) : base(player, time){
      this.from = player.audioSource.volume;
      this.finish = finish;
    }

    public override void update(){
      var t = Progress();
      this.player.audioSource.volume = (1f - t) * this.from;
      if(t == 1f){
        End();
        this.finish();
      }
    }
  }
}
