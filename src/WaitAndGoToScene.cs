/*
 * Waits time seconds in scaled game time after starting, then loads the scene named sceneName.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace Jalledex
{

    public class WaitAndGoToScene : MonoBehaviour 
    {
        public string sceneName;

        public float time = 3f;

        IEnumerator Start()
        {
            yield return new WaitForSeconds(time);
            SceneManager.LoadScene(sceneName);
        }
    }
}
