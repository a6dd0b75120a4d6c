/*
 * Chooses the first scene at startup: an empty save loads "game" asynchronously and then asks the
 * game flow to load a level, otherwise "menu" loads, its flow is initialized and an achievement is
 * set. Each load subscribes a sceneLoaded handler that removes itself, so it runs for one load
 * only. Start reaches the routing through WaitForSave, while Show3839Warning holds a warning
 * canvas for five seconds before routing the same way.
 */
using System.Collections;
using LanreTec;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_3839_WarningCanvas;

    private const float DELAY_3839 = 5f; // seconds to show the warning

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        Debug.Log("Intro Init");
        StartCoroutine(WaitForSave()); 
    }
    
    private IEnumerator WaitForSave()
    {
        // Runs synchronously inside StartCoroutine, before the first yield, so the scene request
        // is issued in the same frame as Start.
        LoadTargetScene();
        yield break;
    }

    private IEnumerator Show3839Warning()
    {
        m_3839_WarningCanvas.gameObject.SetActive(true);

        float timer = 0f;
        // Adds scaled frame time, so the canvas stays up for about five seconds of game time, and
        // never closes while Time.timeScale is zero.
        while (timer < DELAY_3839)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        m_3839_WarningCanvas.gameObject.SetActive(false);

        LoadTargetScene();
    }

    private void LoadTargetScene()
    {
        SaveManager sMngr = ASISingleton<AppManager>.Instance.Save;

        // A null save manager falls through to the menu path, as a non-empty save does.
        if (sMngr != null && sMngr.IsSaveEmpty(false))
        {
            StartNewGame();
            return;
        }

        LoadMainMenu();
        // Runs right after the asynchronous load is requested, before the menu scene has finished
        // loading.
        ASISingleton<AppManager>.Instance.Platform.AchievementManager.SetFasterSolutionAchievement();
    }

    private void StartNewGame()
    {
        SceneManager.sceneLoaded += HandleGameSceneLoaded;
        SceneManager.LoadSceneAsync("game");
    }

    private void HandleGameSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Other scenes loading meanwhile are ignored, and the handler stays subscribed until
        // "game" arrives.
        if (scene.name == "game")
        {
            SceneManager.sceneLoaded -= HandleGameSceneLoaded;

            GameFlow flow = ASISingleton<AppManager>.Instance.Game.Flow;
            var gManager = ASISingleton<AppManager>.Instance.Game;

            flow.SafeLoadLevel();
        }
    }

    private void LoadMainMenu()
    {
        SceneManager.sceneLoaded += HandleMenuSceneLoaded;
        SceneManager.LoadSceneAsync("menu");
    }

    private void HandleMenuSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Unsubscribes on the first scene loaded, whatever its name, before initializing the menu
        // flow.
        SceneManager.sceneLoaded -= HandleMenuSceneLoaded;
        ASISingleton<AppManager>.Instance.Menu.Flow.Initialize();
    }
}
