/*
 * Fills a TextMeshPro label with prefix, the display string of one input action's bindings for the
 * player's current control scheme, and suffix. setText runs at Start, after every scene load and
 * when show makes the label visible. It does nothing while no Player-tagged object exists.
 * Multiple bindings are joined with "and" and can be capped at maxNum.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class TutorialText : MonoBehaviour {
    [SerializeField] private string prefix;
    [SerializeField] private string action;
    [SerializeField] private string suffix;
    [SerializeField] private int maxNum = -1;
    
    [SerializeField] private InputActionAsset inputActions;
    private TextMeshPro text;
    private InputBinding mask;

    void Start() {
        SceneManager.sceneLoaded += OnSceneLoaded;
        text = GetComponent<TextMeshPro>();
        setText();
    }

    void OnDestroy() {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public void setText() {
        if (GameObject.FindGameObjectWithTag("Player") == null) {
            return;
        }
        // The mask limits the display string to bindings in the player's current control scheme
        // group.
        mask = InputBinding.MaskByGroup(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInput>().currentControlScheme);
        string bindingString = "";
        // The Controller scheme shows full control names; other schemes keep short ones.
        if (GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInput>().currentControlScheme == "Controller") {
            bindingString = inputActions.FindAction(action).GetBindingDisplayString(mask,InputBinding.DisplayStringOptions.DontUseShortDisplayNames|InputBinding.DisplayStringOptions.DontIncludeInteractions).Replace("|","and");
        }
        else {
            bindingString = inputActions.FindAction(action).GetBindingDisplayString(mask,InputBinding.DisplayStringOptions.DontIncludeInteractions).Replace("|","and");
        }
        
        // A maxNum of 0 or below, as by default, keeps every binding.
        if (maxNum > 0) {
            int andIndex = 0;
            for(int i = 0; i < maxNum; i++) {
                // Each pass finds the next " and "; cutting at the maxNum-th one keeps maxNum
                // bindings. With fewer, andIndex ends at -1 and the text stays whole.
                andIndex = bindingString.IndexOf(" and ", andIndex + 1);
                if (andIndex < 0)
                    break;   
            }
            // With maxNum 2, "A and B and C" is cut at the second " and " to "A and B".
            if (andIndex >= 0)
                bindingString = bindingString.Remove(andIndex);
        }
        text.text = prefix + bindingString + suffix;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        setText();
    }

    public void show() {
        text.alpha = 1;
        setText();
    }
}
