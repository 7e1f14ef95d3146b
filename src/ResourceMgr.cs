using UnityEngine;

/// <summary>
/// Loads the game's assets by name, each kind from its own folder under Resources.
/// </summary>
public static class ResourceMgr
{
    /// <summary> Prefabs such as "Room", "HeroUnit", "CardItem", "ActionCardItem", "TooltipScroll". </summary>
    public static GameObject GetEtcPrefab(string strName)
    {
        return Resources.Load<GameObject>("Prefabs/" + strName);
    }

    /// <summary> Map cell prefabs, named by their border piece ("C01" ... "R03"). </summary>
    public static GameObject GetMapPrefab(string strKey)
    {
        return Resources.Load<GameObject>("Map/" + strKey);
    }

    public static Sprite GetEtcSprite(string strName)
    {
        return Resources.Load<Sprite>("Sprites/" + strName);
    }

    public static Sprite GetEventSprite(string strName)
    {
        return Resources.Load<Sprite>("Sprites/Event/" + strName);
    }

    public static Sprite GetBuffIcon(string strKey)
    {
        return Resources.Load<Sprite>("Sprites/Buff/" + strKey);
    }

    public static Font GetFont(string strName)
    {
        return Resources.Load<Font>("Fonts/" + strName);
    }

    public static RuntimeAnimatorController GetUnitController(string strController)
    {
        return Resources.Load<RuntimeAnimatorController>("Controllers/" + strController);
    }
}
