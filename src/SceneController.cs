/*
 * Keeps the name of the active scene and routes loads through a "Loader" scene.
 * LoadSceneWithLoader stores the real target and its arguments in static fields, so they survive
 * the scene change, and then opens Loader, which can read them back through GetSceneNameToLoad and
 * GetSceneArguments. Every load passes through ChangeCurrentSceneName, which raises
 * EventManager.SceneChanged only when the name really changes. Hash builds the argument tables
 * from alternating key/value parameters.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public static class SceneController
{
    /// <summary>
    /// Stays set until the next LoadSceneWithLoader call; a plain LoadScene neither clears nor
    /// replaces it.
    /// </summary>
    private static Hashtable sceneArguments;
    private static string _currentSceneName;
    public static string currentSceneName
    {
        get
        {
            return _currentSceneName;
        }
    }

    private static string sceneNameToLoad = null;

    public static void LoadSceneWithLoader(string sceneName, Hashtable arguments)
    {
        sceneNameToLoad = sceneName;
        sceneArguments = arguments;
        LoadScene("Loader");
    }

    /// <summary>
    /// The default of -1 is stored as it is under "boss_booster"; for example LoadGame(3) passes {
    /// level: 3, boss_booster: -1 }.
    /// </summary>
    public static void LoadGame(int level, int bossBoosterLevel = -1)
    {
        LoadSceneWithLoader("Game", Hash("level", level, "boss_booster", bossBoosterLevel));
    }

    public static void LoadMap(int levelToShow, bool openNewLevel, MapMenu.ShowReason showReason)
    {
        LoadSceneWithLoader("Menu", Hash("show", "map", "level_to_show", levelToShow,
            "open_new_level", openNewLevel, "show_reason", showReason));
    }

    public static void LoadScene(string sceneName)
    {
        ChangeCurrentSceneName(sceneName);
        SceneManager.LoadScene(sceneName);
    }

    public static void LoadSceneAsync(string sceneName)
    {
        ChangeCurrentSceneName(sceneName);
        SceneManager.LoadSceneAsync(sceneName);
    }

    public static Hashtable GetSceneArguments()
    {
        return sceneArguments;
    }

    public static string GetSceneNameToLoad()
    {
        return sceneNameToLoad;
    }

    #region Helpers

    /// <summary>
    /// Pairs are read as key, value, key, value; for example Hash("show", "map", "level_to_show",
    /// 4) gives two entries. A repeated key makes Hashtable.Add throw.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashtable = new Hashtable(args.Length / 2);

        // An odd count means one key has no value, so the whole call fails and returns null.
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Scene Manager Error: Hash requires an even number of arguments!");
            return null;
        }

        for (int i = 0; i < args.Length - 1; i += 2)
            hashtable.Add(args[i], args[i + 1]);

        return hashtable;
    }

    private static void ChangeCurrentSceneName(string sceneName)
    {
        // Reloading the scene that is already current raises no SceneChanged event.
        if (_currentSceneName == sceneName)
            return;

        _currentSceneName = sceneName;
        EventManager.SceneChanged(sceneName);
    }

    #endregion
}
