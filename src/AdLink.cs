/*
 * Opens the URL field in an Android web view when clicked.
 */
using System;
using UnityEngine;

[Serializable]
public class AdLink : MonoBehaviour
{
	public string URL;

	public virtual void OnClick()
	{
		EtceteraAndroid.showWebView(this.URL);
	}

	public virtual void Main()
	{
	}
}
