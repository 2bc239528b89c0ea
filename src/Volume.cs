using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class Volume : MonoBehaviour
{
    [SerializeField] private AudioMixer mixer;
    private Slider slider;
    [SerializeField] private string saveName;
    [SerializeField] private float initialValue = 0.5f;

    /// <summary>
    /// Slider changes are picked up by polling, so no changed-value event has to be wired.
    /// </summary>
    private float oldVal;

    // OnEnable is called each time the slider is shown, so it reads the saved value again
    void OnEnable()
    {
        slider = GetComponent<Slider>();
        if (PlayerPrefs.HasKey(saveName)) {
            slider.value = PlayerPrefs.GetFloat(saveName);
        }
        else {
            slider.value = initialValue;
            PlayerPrefs.SetFloat(saveName, initialValue);
        }
        // Converts linear volume to decibels: 0.5 gives about -6 dB and 1 gives 0 dB. A value of 0
        // gives negative infinity, so the slider minimum should be above 0.
        mixer.SetFloat("volume", Mathf.Log10(slider.value) * 20);
    }
    // Update is called once per frame
    void Update()
    {
        if (slider.value != oldVal) {
            updateValue();
            oldVal = slider.value;
        }
    }

    public void updateValue() {
        mixer.SetFloat("volume", Mathf.Log10(slider.value) * 20);
        PlayerPrefs.SetFloat(saveName, slider.value);
    }
}
