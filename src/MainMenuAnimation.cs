/*
 * Each handler sets GameManager.Instance.Scene to a fixed number and calls changeScene to load it;
 * the single-game and multi-game handlers first reset Settings.unityAds to 0.
 */
using UnityEngine;

public class MainMenuAnimation : MonoBehaviour
{
    public void OnSingleGameAnimationCompleted()
    {
        GameManager.Settings.unityAds = 0;
        GameManager.Instance.Scene = 1;
        GameManager.Instance.changeScene();
    }

    public void OnMultiGameAnimationCompleted()
    {
        GameManager.Settings.unityAds = 0;
        GameManager.Instance.Scene = 2;
        GameManager.Instance.changeScene();
    }

    public void OnScoreAnimationCompleted()
    {
        GameManager.Instance.Scene = 3;
        GameManager.Instance.changeScene();
    }

    public void OnSettingsAnimationCompleted()
    {
        GameManager.Instance.Scene = 4;
        GameManager.Instance.changeScene();
    }
}
