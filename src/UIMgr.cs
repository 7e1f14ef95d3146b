using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every page. Holds what all pages share: the sound, and the faded scene change.
/// </summary>
public class UIMgr : MonoBehaviour
{
    static AudioSource audioEffect;
    static Fader fader;

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    /// <summary>The sound and fade objects live across scene changes, made on first use.</summary>
    static GameObject GetShared(string strName)
    {
        GameObject go = new GameObject(strName);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    public static void PlaySoundOneShot(string strSound)
    {
        if (audioEffect == null)
            audioEffect = GetShared("SoundEffect").AddComponent<AudioSource>();
        audioEffect.PlayOneShot(Resources.Load<AudioClip>("Sound/" + strSound));
    }

    /// <summary>
    /// Fades the screen to the colour over fFadeOut seconds, loads the scene, then fades back in over
    /// fFadeIn seconds.
    /// </summary>
    public static void ChangeScene(string strScene, float fFadeOut, float fFadeIn, Color color)
    {
        if (fader == null)
        {
            GameObject go = GetShared("Fade");
            go.AddComponent<Image>().color = new Color(0, 0, 0, 0);
            fader = go.AddComponent<Fader>();
        }
        fader.StartCoroutine(fader.Fade(strScene, fFadeOut, fFadeIn, color));
    }

    class Fader : MonoBehaviour
    {
        public IEnumerator Fade(string strScene, float fFadeOut, float fFadeIn, Color color)
        {
            Image img = GetComponent<Image>();
            for (float fTime = 0; fTime < fFadeOut; fTime += Time.unscaledDeltaTime)
            {
                color.a = fTime / fFadeOut;
                img.color = color;
                yield return null;
            }
            color.a = 1;
            img.color = color;
            UnityEngine.SceneManagement.SceneManager.LoadScene(strScene);
            yield return null;
            for (float fTime = 0; fTime < fFadeIn; fTime += Time.unscaledDeltaTime)
            {
                color.a = 1 - fTime / fFadeIn;
                img.color = color;
                yield return null;
            }
            color.a = 0;
            img.color = color;
        }
    }
}
