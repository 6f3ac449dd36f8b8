using UnityEngine;

namespace IxdaBex.Common
{
    [AddComponentMenu("IxdaBex/Scene/Key Listener")]
    public class KeyListener : MonoBehaviour
    {
        public bool escapeToQuit = false;

        /// <summary>
        /// Checked once a frame, so one press quits once.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                quit();
            }
        }

        public void quit()
        {
            if (escapeToQuit)
            {
                Application.Quit();
            }
            else
            {
                SceneUtil sceneUtil = gameObject.GetComponent<SceneUtil>();
                if (sceneUtil != null)
                {
                    // potentially have pause screen to intercept escape and return to main,
                    // otherwise go to main
                    if (sceneUtil.pauseScreen != null)
                    {
                        // Empty string argument passed as shown; its meaning lies in SceneUtil.
                        sceneUtil.pauseScene(string.Empty);
                    }
                    else
                    {
                        // Scene index 0 in the build settings.
                        sceneUtil.loadScene(0);
                    }
                }
            }
        }
    }
}
