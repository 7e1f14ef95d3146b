using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The game's scenes as the host builds them: each is a list of root components.</summary>
public static class Scenes
{
    public const string First = "0_Start";

    public static void Register()
    {
        SceneManager.Register("0_Start", typeof(pageStart));
        SceneManager.Register("1_Title", typeof(pageTitle));
        SceneManager.Register("2_Defence", typeof(pageDefence), typeof(Shutter));
        SceneManager.sceneLoaded += scene =>
        {
            // What the saved scene holds and the wiring cannot tell: the monster pool's template
            // is a hidden instance of the monster prefab.
            if (scene.name == "2_Defence")
            {
                Unit unit = pageDefence.obj.listMonsterPool[0];
                GameObject go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Monster"));
                go.SetActive(false);
                go.transform.SetParent(unit.transform.parent, false);
                Object.Destroy(unit.gameObject);
                pageDefence.obj.listMonsterPool[0] = go.GetComponent<Monster>();
                // The card-change animation's template shows a card image that fades.
                GameObject goCard = new GameObject("imgCard");
                goCard.transform.SetParent(pageDefence.obj.goChangeCardAnim.transform, false);
                goCard.AddComponent<UnityEngine.UI.Image>();
                goCard.AddComponent<CanvasGroup>();
                pageDefence.obj.goChangeCardAnim.SetActive(false);
                // The heroes come in from beyond the entrance column (column 0, at x 0).
                foreach (Transform tr in new[] { pageDefence.obj.trYM, pageDefence.obj.trYT, pageDefence.obj.trYB })
                    tr.position = new Vector3(144, 0);
                // The power bar has a slot for each of a demon lord's four powers (Mawang.txt).
                List<PowerElt> listPower = pageDefence.obj.listPower;
                while (listPower.Count < 4)
                {
                    GameObject goPower = Object.Instantiate(listPower[0].gameObject);
                    goPower.transform.SetParent(listPower[0].transform.parent, false);
                    listPower.Add(goPower.GetComponent<PowerElt>());
                }
                // What the page shows only on demand starts hidden.
                pageDefence page = pageDefence.obj;
                foreach (GameObject goHidden in new[] { page.topMenuRollbackButton, page.imgTopUnderScreen.gameObject, page.goDay,
                    page.goEndBossBattle, page.txtTempBossEnd.gameObject })
                    goHidden.SetActive(false);
            }
        };
    }
}
