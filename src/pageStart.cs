/*
 * Runs the opening splash. The save is loaded and services are started, the logo fades in and out,
 * and then a pulsing start prompt waits for a tap that switches to the 1_Title scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class pageStart : UIMgr
{
    public Text textStart;
    public Image imgLogo;
    public Image imgWhite;

    bool bLoaded;
    bool bChange;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // The save is read first, so the settings saved with it apply to the first sound.
        SaveManager.PlayerDataLoad();
        CodeStage.AntiCheat.Detectors.SpeedHackDetector.Dispose();
        textStart.text = BData.GetStrings("UI0036");
        StartCoroutine(Startblink());
        GPGSMgr.single.InitializeGPGS();
    }

    /// <summary>
    /// The logo fades in over one real-time second and holds for one scaled second. It then fades
    /// out together with imgWhite, which is set to white at the logo's alpha.
    /// </summary>
    IEnumerator Startblink()
    {
        float fTime = 0;
        Color cl = Color.white;
        cl.a = 0;
        while (true)
        {
            fTime = Mathf.Min(fTime + Time.unscaledDeltaTime, 1);
            cl.a = fTime;
            imgLogo.color = cl;
            if (fTime >= 1)
                break;
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        fTime = 0;
        while (true)
        {
            fTime = Mathf.Min(fTime + Time.unscaledDeltaTime, 1);
            cl.a = 1 - fTime;
            imgLogo.color = imgWhite.color = cl;
            if (fTime >= 1)
                break;
            yield return null;
        }

        cl = Color.white;
        cl.a = 0;
        textStart.color = cl;
        fTime = 0;
        // From here taps are accepted. The prompt then pulses forever as |sin(πt)|, with t
        // advancing 0.5 per second, giving one full pulse every two seconds.
        bLoaded = true;
        while (true)
        {
            fTime += Time.unscaledDeltaTime * 0.5f;
            cl.a = Mathf.Abs(Mathf.Sin(fTime * Mathf.PI));
            textStart.color = cl;
            yield return null;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (Input.GetMouseButtonUp(0) && bLoaded && !bChange)
        {
            // This is set before the scene change, so later clicks during the transition start no
            // second change.
            bChange = true;
            UIMgr.PlaySoundOneShot("Menu3D_pageStart");
            UIMgr.ChangeScene("1_Title", 1f, 1f, Color.gray);
        }
    }
}
