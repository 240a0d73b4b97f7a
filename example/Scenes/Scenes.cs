using UnityEngine.SceneManagement;

/// <summary>The build's scene list: each name with the builder that holds what its scene would.</summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.Register("prestart", StartScenes.PreStart);
        SceneManager.Register("start", StartScenes.Start);
        SceneManager.Register("mainMenu", MainMenuScene.Build);
        SceneManager.Register("city", CityScene.Build);
        SceneManager.Register("online", OnlineScene.Build);
        SceneManager.Register("intro", StoryScenes.Intro);
        SceneManager.Register("ending", StoryScenes.Ending);
    }
}
