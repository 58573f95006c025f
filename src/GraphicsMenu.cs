/*
 * Backs a settings menu with two sliders: one steps through the display's supported resolutions
 * and one through the quality levels. Start sets each slider's range to the list length minus one.
 * It positions each slider from the saved PlayerPrefs value, or from the current setting when none
 * is saved. ApplySettings reads the slider positions, applies them full screen and saves both
 * indexes under the same keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsMenu : MonoBehaviour {

	public GameObject sliderObj;
	public GameObject sliderQObj;
	public GameObject sliderTextObj;
	public GameObject sliderQTextObj;
	
	Slider slider;
	Slider sliderQ;
	Text sliderText;
	Text sliderQText;
	
	void Start () {
		sliderText = sliderTextObj.GetComponent<Text>();
		sliderQText = sliderQTextObj.GetComponent<Text>();
		slider = sliderObj.GetComponent<Slider>();
		sliderQ = sliderQObj.GetComponent<Slider>();
		
		slider.maxValue = Screen.resolutions.Length - 1;
		int index = 0;
		// A saved index past the end of this display's list falls back to the current mode.
		if (PlayerPrefs.HasKey("Resolution") && PlayerPrefs.GetInt("Resolution") < Screen.resolutions.Length)
		{
			index = PlayerPrefs.GetInt("Resolution");
			sliderText.text = Screen.resolutions[index].width.ToString() + " x " + Screen.resolutions[index].height.ToString();
			slider.value = index;
		}
		else
		{
			// With no usable saved index, the loop looks for the entry whose width and height
			// match the current mode; if none matches, the slider and label keep their defaults.
			for (int i=0; i<Screen.resolutions.Length; i++)
			{
				if (Screen.resolutions[i].width == Screen.currentResolution.width)
				{
					if (Screen.resolutions[i].height == Screen.currentResolution.height)
					{
						sliderText.text = Screen.currentResolution.width.ToString() + " x " + Screen.currentResolution.height.ToString();
						slider.value = i;
					}
				}
			}
		}
		
		sliderQ.maxValue = QualitySettings.names.Length - 1;
		index = 0;
		if (PlayerPrefs.HasKey("Quality"))
			index = PlayerPrefs.GetInt("Quality");
		else
			index = QualitySettings.GetQualityLevel();
		sliderQText.text = QualitySettings.names[index];
		sliderQ.value = index;
	}

	public void ApplySettings()
	{
		int index = (int)slider.value;
		Resolution resolution = Screen.resolutions[index];
		Screen.SetResolution(resolution.width, resolution.height, true);
		PlayerPrefs.SetInt("Resolution", index);
		
		index = (int)sliderQ.value;
		QualitySettings.SetQualityLevel(index, false);
		Canvas.ForceUpdateCanvases();
		PlayerPrefs.SetInt("Quality", index);
	}
}
