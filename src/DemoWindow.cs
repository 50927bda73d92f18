/*
 * Test window that links two drum click animations to images "1" and "3" and plays both when "2"
 * is clicked. It also has a handler that unpacks an object array and logs each part.
 */
using System.Collections.Generic;
using UnityEngine;

public class DemoWindow : BaseUIWindow
{
	void Awake()
	{
		CurrentUIType.uiWindowType = UIWindowType.Normal;
		CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
		CurrentUIType.uiFormLucencyType = UIWindowLucenyType.Lucency;

		UnityEngine.UI.Image img1 = transform.Find("1").GetComponent<UnityEngine.UI.Image>();
		UnityEngine.UI.Image img3 = transform.Find("3").GetComponent<UnityEngine.UI.Image>();
		BaseAnimation clickDrum = AnimationManager.GetInstance().GetAnimationByName(AnimationName.ClickDrum);
		BaseAnimation clickDrum1 = AnimationManager.GetInstance().GetAnimationByName(AnimationName.ClickDrum1);
		// Each animation is bound to its own image before Start registers the click that plays
		// them.
		clickDrum.InitImage(img1);
		clickDrum1.InitImage(img3);
	}

	void Start()
	{
		//测试点击功能
		RegisterEventClick("2", (GameObject obj) =>
		 {
			 AnimationManager.GetInstance().GetAnimationByName(AnimationName.ClickDrum).AnimationPlay();
			 AnimationManager.GetInstance().GetAnimationByName(AnimationName.ClickDrum1).AnimationPlay();
		 });
	}

	public void RegistTestFunction(object[] obj)
	{
		// obj must hold a string, a List<string> and an int, in that order. Any other element type
		// makes the casts throw.
		TestFunction((string)obj[0], (List<string>)obj[1], (int)obj[2]);
	}

	void TestFunction(string text, List<string> list, int number)
	{
		Debug.LogError(text);
		// Each list entry is logged as a separate error-level line, between the text and the
		// number.
		for (int i = 0; i < list.Count; i++)
		{
			Debug.LogError(list[i]);
		}
		Debug.LogError(number);
	}
	void Update()
	{
	}
}
