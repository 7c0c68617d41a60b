using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Leaves the table for the main menu or the game summary, showing the interstitial first when
/// asked to. Those scenes are not in this code.
/// </summary>
public class SceneLoader : MonoBehaviour
{
    public void LoadMainMenuScene(bool showInterstitial)
    {
        LoadScene("MainMenu", showInterstitial);
    }

    public void LoadGameSummaryScene(bool showInterstitial)
    {
        LoadScene("GameSummary", showInterstitial);
    }

    private void LoadScene(string sceneName, bool showInterstitial)
    {
        if (showInterstitial)
        {
            AdManager.Instance.ShowInterstitial();
        }
        SceneManager.LoadScene(sceneName);
    }
}
