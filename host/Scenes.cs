// The player's Build Settings: each scene a name and the component types of its root objects.
using UnityEngine.SceneManagement;

public static class Scenes
{
    public static void Register()
    {
        if (SceneManager.buildSettings.Count > 0) return;
        SceneManager.buildSettings.Add(new BuildScene("Loading"));
        SceneManager.buildSettings.Add(new BuildScene("Main Menu"));
        SceneManager.buildSettings.Add(new BuildScene("Main Ingame"));
    }
}
