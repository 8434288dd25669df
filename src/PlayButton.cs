/*
 * Loads the scene named by the string a UI button passes in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayButton : MonoBehaviour
{
    public void onClickPlayButton(string level) {
        SceneManager.LoadScene(level);
    }
}
