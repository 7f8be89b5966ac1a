/*
 * Swaps an AudioSource's clip for a WAV file under the streaming assets folder each time the
 * object is enabled, loading it asynchronously through a file URL.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class AudioReplacer : MonoBehaviour {
  public string ReplacementFile;

  AudioSource audioSource;
  UnityWebRequest uwr;

  static string GetFileLocation(string relativePath) {
    return "file://" + Path.Combine(Application.streamingAssetsPath, relativePath);
  }

  IEnumerator ReplaceAudio() {
    uwr = UnityWebRequestMultimedia.GetAudioClip(GetFileLocation(ReplacementFile), AudioType.WAV);
    yield return uwr.SendWebRequest();

    // On a failed load the original clip stays; either way a playOnAwake source is started again,
    // so it plays whichever clip it has.
    if (!(uwr.isNetworkError || uwr.isHttpError)) {
      audioSource.Stop();
      audioSource.clip = DownloadHandlerAudioClip.GetContent(uwr);
    }

    if (audioSource.playOnAwake) {
      audioSource.Play();
    }
  }

  void OnEnable() {
    audioSource = gameObject.GetComponent<AudioSource>();
    if (audioSource == null) {
      Debug.Log("Cannot replace audio file \"" + ReplacementFile + "\" because there is on audio source on object");
      return;
    }

    StartCoroutine(ReplaceAudio());
  }
}
