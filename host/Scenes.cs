using UnityEngine.SceneManagement;

/// <summary>The game's scenes as the host builds them: each is a list of root components.</summary>
public static class Scenes
{
    public const string First = "0_Start";

    public static void Register()
    {
        SceneManager.Register("0_Start", typeof(pageStart));
        SceneManager.Register("1_Title");
    }
}
