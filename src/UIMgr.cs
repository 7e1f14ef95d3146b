using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every page. Holds what all pages share: the page stack with its popups, the messages,
/// the sound and music, and the faded scene change.
/// </summary>
public class UIMgr : MonoBehaviour
{
    static AudioSource effect;
    static AudioSource music;
    static Fader fader;

    /// <summary>
    /// The open pages, bottom first: the scene's page, then each popup opened over it. A page joins
    /// when it wakes and leaves when it is closed or destroyed.
    /// </summary>
    public static List<UIMgr> listPage = new List<UIMgr>();

    /// <summary>The page on top, the one that takes the player's input.</summary>
    public static UIMgr focused
    {
        get
        {
            // Pages of a scene that was left without closing them are gone.
            listPage.RemoveAll(page => page == null);
            return listPage.Count > 0 ? listPage[listPage.Count - 1] : null;
        }
    }

    public Camera _uiCamera;

    // Set for the pages opened through AddPage: the back key closes them.
    bool bPopup;

    protected virtual void Awake()
    {
        listPage.Add(this);
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        if (bPopup && focused == this && Input.GetKeyDown(KeyCode.Escape))
            OnClickClose();
    }

    protected virtual void OnDestroy()
    {
        listPage.Remove(this);
    }

    /// <summary>
    /// Opens the page prefab Pages/strPage over the others and returns it, as the page on top.
    /// </summary>
    public static UIMgr AddPage(string strPage)
    {
        GameObject go = Object.Instantiate(Resources.Load<GameObject>("Pages/" + strPage));
        go.name = strPage;
        UIMgr page = go.GetComponent<UIMgr>();
        page.bPopup = true;
        return page;
    }

    /// <summary>Closes the page on top; the page under it is focused at once.</summary>
    public static void RemoveTop()
    {
        focused.Close();
    }

    /// <summary>The page's close or back button.</summary>
    public virtual void OnClickClose()
    {
        Close();
    }

    protected void Close()
    {
        listPage.Remove(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// The answer to a question the page asked with SetYesOrNo or GetMsg().SetYesNo under strKey.
    /// Only a yes comes back; a no just closes the message. A page that asks nothing has nothing
    /// to answer.
    /// </summary>
    public virtual void YesOrNo(string strKey)
    {
    }

    /// <summary>Opens the message box over the focused page, which gets its answer.</summary>
    public static MsgBox GetMsg()
    {
        UIMgr page = focused;
        MsgBox box = (MsgBox)AddPage("MsgBox");
        box.pageAsk = page;
        return box;
    }

    /// <summary>A yes/no question; bDim false leaves the screen behind it undimmed.</summary>
    public static void SetYesOrNo(string strKey, string strMsg, bool bDim = true)
    {
        GetMsg().SetYesNo(strKey, strMsg, bDim);
    }

    /// <summary>
    /// A message with an OK button; with bAutoClose it also closes itself after a while. bSound
    /// false leaves the alert sound to the caller.
    /// </summary>
    public static void SetMsg(string strMsg, bool bAutoClose = false, bool bSound = true)
    {
        GetMsg().SetMsg(strMsg, bAutoClose, bSound);
    }

    /// <summary>
    /// Returns the list's first hidden item, or clones the first item when all are in use; the
    /// list must never be empty.
    /// </summary>
    public static T NextItem<T>(List<T> list) where T : MonoBehaviour
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].gameObject.activeSelf)
                return list[i];
        }

        GameObject go = Instantiate(list[0].gameObject);
        go.transform.SetParent(list[0].transform.parent, false);
        T item = go.GetComponent<T>();
        list.Add(item);
        return item;
    }

    /// <summary>Hides every item of the list, for NextItem to hand them out again.</summary>
    public static void HideItems<T>(List<T> list) where T : MonoBehaviour
    {
        for (int i = 0; i < list.Count; i++)
            list[i].gameObject.SetActive(false);
    }

    /// <summary>The sound and fade objects live across scene changes, made on first use.</summary>
    static GameObject GetShared(string strName)
    {
        GameObject go = new GameObject(strName);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    /// <summary>
    /// The sources the sounds and the music play through, made on first use; the defence page
    /// takes them as its own (aEffectAudio, aBgmAudio), so its settings reach what plays.
    /// </summary>
    public static AudioSource audioEffect
    {
        get
        {
            if (effect == null)
                effect = GetShared("SoundEffect").AddComponent<AudioSource>();
            return effect;
        }
    }

    public static AudioSource audioMusic
    {
        get
        {
            if (music == null)
            {
                music = GetShared("Music").AddComponent<AudioSource>();
                music.loop = true;
            }
            return music;
        }
    }

    public static void PlaySoundOneShot(string strSound)
    {
        audioEffect.volume = GC.option.bMute ? 0 : GC.option.fEffectVolume;
        audioEffect.PlayOneShot(Resources.Load<AudioClip>("Sound/" + strSound));
    }

    /// <summary>The same sound, played fDelay seconds later while the page is open.</summary>
    public void PlaySoundOneShot(string strSound, float fDelay = 0f)
    {
        if (fDelay > 0f)
            StartCoroutine(WaitAndPlaySound(fDelay, strSound));
        else
            PlaySoundOneShot(strSound);
    }

    IEnumerator WaitAndPlaySound(float fDelay, string strSound)
    {
        yield return new WaitForSeconds(fDelay);
        PlaySoundOneShot(strSound);
    }

    /// <summary>Starts the looping background music; the track already playing goes on as it is.</summary>
    public static void PlayMusic(string strBGM)
    {
        AudioClip clip = Resources.Load<AudioClip>("Music/" + strBGM);
        if (audioMusic.isPlaying && audioMusic.clip.name == clip.name)
            return;
        audioMusic.clip = clip;
        audioMusic.volume = GC.option.bMute ? 0 : GC.option.fBgmVolume;
        audioMusic.Play();
    }

    public static void StopMusic()
    {
        if (music != null)
            music.Stop();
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

    /// <summary>Waits fWait seconds, then changes to the scene through black.</summary>
    public IEnumerator WaitAndChangeScene(float fWait, string strScene, float fFadeOut, float fFadeIn)
    {
        yield return new WaitForSeconds(fWait);
        ChangeScene(strScene, fFadeOut, fFadeIn, Color.black);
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
