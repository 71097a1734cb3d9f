/*
 * Handles scene loading and pausing through a static Instance. R reloads the active scene, Escape
 * returns to build index 0, and ChangeScene, called by LevelManager once enough stars are
 * collected, steps through the build order. Pausing works by setting the global Time.timeScale.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChanger : MonoBehaviour
{
    public static SceneChanger Instance;
    public int sceneId;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BacktoHomeScreen();
        }


    }

    public void RulesScene()
    {
        SceneManager.LoadScene(2);
    }
    
    public void BacktoHomeScreen()
    {
        SceneManager.LoadScene(0);
    }

    public void ChangeScene()
    {
        Debug.Log(SceneManager.sceneCountInBuildSettings);
        // Example: with four scenes in the build and active index 3, the next index 4 is out of
        // range, so play returns to the home scene.
        int nextSceneIndex = SceneManager.GetActiveScene().buildIndex + 1;
        if (nextSceneIndex >= SceneManager.sceneCountInBuildSettings)
        {
            Debug.Log("reverting " + nextSceneIndex);
            BacktoHomeScreen();
        }
        else
        {
            
            SceneManager.LoadScene(nextSceneIndex);
        }


    }

    public void NextScene()
    {
        SceneManager.LoadScene(sceneId);
    }

    public void UpdateSceneStatus()
    {
        PauseGame();
    }

    public void PauseGame()
    {
        Time.timeScale = 0f;
        Debug.Log("game has been paused");
    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;
        Debug.Log("game has been unpaused");
    }

    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        Debug.Log("game has been restarted");
        // timeScale is global and survives a scene load, so it is set back to 1 in case the game
        // was paused.
        Time.timeScale = 1f;
    }

    public void QuitGame()
    {
        Application.Quit();
        SceneManager.LoadScene(0);

    }


}
