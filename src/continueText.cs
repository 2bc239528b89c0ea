/*
 * Sets the start button label from the save. It shows New Game at Intro_0, with a + once complete,
 * and also in a DLC save at DLC_hub without hub progress 0. Otherwise it keeps its text, adding
 * (NG+) for a completed main-game save.
 */
using UnityEngine;
using UnityEngine.UI;

public class continueText : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (saveManager.getLevel() == "Intro_0") {
            GetComponent<Text>().text = "New Game";
            if (saveManager.isComplete()) {
                GetComponent<Text>().text += "+";
            }
        }
        else {
            if (saveManager.getDLC() && saveManager.getLevel()=="DLC_hub" && !saveManager.getHubProgress(0)) {
                GetComponent<Text>().text = "New Game";
            }
            else if (saveManager.isComplete() && !saveManager.getDLC()) {
                GetComponent<Text>().text += " (NG+)";
            }
        }
    }
}
