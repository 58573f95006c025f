/*
 * Keeps a label in step with a slider. Each value change truncates the slider value to an index
 * and shows either that resolution as width x height or that quality level's name, chosen by
 * isResolution.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsSlider : MonoBehaviour {

	public GameObject sliderObjText;
	public bool isResolution = true;

	Slider slider;
	Text sliderText;

	void Start () {
		slider = GetComponent<Slider>();
		sliderText = sliderObjText.GetComponent<Text>();
		slider.onValueChanged.AddListener((float value) => {ValueChangeCheck(); });
	}

	public void ValueChangeCheck()
	{
		int index = (int)slider.value;
		
		if (isResolution)
		{
			Resolution resolution =  Screen.resolutions[index];
			sliderText.text = resolution.width.ToString() + " x " + resolution.height.ToString();
		}
		else
		{
			sliderText.text = QualitySettings.names[index];
		}
	}
}
