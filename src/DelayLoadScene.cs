/*
 * Once started, waits delayTime seconds and then loads sceneName asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace Jalledex {
    public class DelayLoadScene : MonoBehaviour {
        public string sceneName;
        public int delayTime = 3;
        // Use this for initialization
        IEnumerator Start() {
            // WaitForSeconds uses scaled time, so the delay stalls while Time.timeScale is zero.
            yield return new WaitForSeconds(delayTime);
            yield return SceneManager.LoadSceneAsync(sceneName);
        }
    }
}
