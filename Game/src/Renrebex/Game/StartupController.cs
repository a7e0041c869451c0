/*
 * Drives the splash-screen progress bar over 0.7 seconds of frame time, then loads the Main scene
 * additively and loads the Game scene. The LoadingFinished flag makes the finishing step run once;
 * after that, Update returns immediately.
 */
using TinyRoar.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Renrebex.Game
{
    public class StartupController : MonoBehaviour
    {
        const float LoadingTime = 0.7f;

        float Timer;
        bool LoadingFinished;


        void Awake()
        {
            OnLoadingStarted();
        }

        void Update()
        {
            if (LoadingFinished) return;

            Timer += Time.deltaTime;

            // For example, after 0.35 s the ratio is 0.5 and the splash shows 50. A long final
            // frame can push the ratio above 1, which the clamp caps at 100.
            var progress = Timer / LoadingTime;
            SetSplashScreenProgress(Mathf.Clamp(progress, 0.0f, 1.0f));

            if (Timer >= LoadingTime)
            {
                LoadingFinished = true;

                OnLoadingFinished();
            }
        }

        void OnLoadingStarted()
        {
            DebugPrint.Print("StartupController OnLoadingStarted");
            Renrebex.Sdk.NativeInterface.SplashScreen.SetTipText(string.Empty);
        }

        void SetSplashScreenProgress(float progress)
        {
            DebugPrint.Print("StartupController SetSplashScreenProgress: " + progress);
            Renrebex.Sdk.NativeInterface.SplashScreen.SetProgress((int) (progress * 100.0f));
        }

        void OnLoadingFinished()
        {
            DebugPrint.Print("StartupController OnLoadingFinished");

            SceneManager.LoadScene("Main", LoadSceneMode.Additive);
            SceneManager.LoadScene("Game");
        }
    }
}
