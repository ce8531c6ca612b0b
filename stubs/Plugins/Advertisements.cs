// Stand-in for the ad service. An ad "plays" for AdLength seconds of unscaled time (the game may
// pause with Time.timeScale = 0), then ends and reports Finished.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        internal const float AdLength = 3f;

        private static float remaining;
        private static System.Action<ShowResult> callback;
        private static AdRunner runner;
        private static bool showing;

        public static bool isShowing => showing && runner != null;

        public static bool IsReady()
        {
            // Always ready in this stub, unlike Unity Ads, where IsReady stays false until an ad
            // for the placement has loaded.
            return true;
        }

        public static void Show()
        {
            Show(null, null);
        }

        public static void Show(string placementId, ShowOptions options)
        {
            System.Action<ShowResult> done = options != null ? options.resultCallback : null;
            if (isShowing)
            {
                Debug.Log("[ad] already showing");
                if (done != null)
                {
                    done(ShowResult.Failed);
                }
                return;
            }
            if (runner == null)
            {
                GameObject go = new GameObject("AdStandIn");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<AdRunner>();
            }
            showing = true;
            remaining = AdLength;
            callback = done;
            Debug.Log("[ad] showing");
        }

        internal static void Tick(float deltaTime)
        {
            if (!isShowing)
            {
                return;
            }
            remaining -= deltaTime;
            if (remaining > 0f)
            {
                return;
            }
            showing = false;
            System.Action<ShowResult> done = callback;
            callback = null;
            Debug.Log("[ad] finished");
            if (done != null)
            {
                // Every ad that runs its course reports Finished here; Unity Ads can also report
                // Skipped or Failed.
                done(ShowResult.Finished);
            }
        }
    }

    internal class AdRunner : MonoBehaviour
    {
        private void Update()
        {
            Advertisement.Tick(Time.unscaledDeltaTime);
        }
    }
}
