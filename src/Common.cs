/*
 * Helpers shared by the scenes and the scenario commands: alpha of a Graphic or a CanvasGroup
 * (callable both as Common.SetAlpha(x, a) and x.SetAlpha(a)), a timed value coroutine, the system
 * sounds of the menus and the choices, the art files under StreamingAssets, and showing a folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Utility;

static public class Common {
  // 環境SE テーブル上の位置
  private const int kSysSEDecided    = 0;
  private const int kSysSESelected   = 1;
  private const int kSysSEDecidedIf  = 2;
  private const int kSysSESelectedIf = 3;

  static public void SetAlpha(this Graphic graphic, float alpha){
    var color = graphic.color;
    color.a = alpha;
    graphic.color = color;
  }

  static public void SetAlpha(this CanvasGroup canvasGroup, float alpha){
    canvasGroup.alpha = alpha;
  }

  /// <summary>
  /// from から to までの値を time 秒かけて update に渡し、最後に finish を呼ぶ。
  /// </summary>
  static public IEnumerator LerpWithTimeCoroutine(float from, float to, float time, Action<float> update, Action finish = null){
    return CoroutineUtil.Lerp(from, to, time, t => {
      update(t);
      return false;
    }, finish);
  }

  static public void PlaySysSEDecided(){
    Singleton<SoundPlayer>.Instance().PlaySysSE(kSysSEDecided);
  }

  static public void PlaySysSESelected(){
    Singleton<SoundPlayer>.Instance().PlaySysSE(kSysSESelected);
  }

  static public void PlaySEDecidedIf(){
    Singleton<SoundPlayer>.Instance().PlaySysSE(kSysSEDecidedIf);
  }

  static public void PlaySESelectedIf(){
    Singleton<SoundPlayer>.Instance().PlaySysSE(kSysSESelectedIf);
  }

  /// <summary>
  /// StreamingAssets 以下のファイルを読む。encoding はパスの文字コード。
  /// </summary>
  static public byte[] ReadAllBytes(string path, Encoding encoding){
    return File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, path));
  }

  static public void ShowExplorer(string directory){
    Application.OpenURL(new Uri(Path.GetFullPath(directory)).AbsoluteUri);
  }
}
