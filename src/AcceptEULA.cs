/*
 * Marks the EULA as accepted in PlayerPrefs when clicked, saving immediately.
 */
using System;
using UnityEngine;

[Serializable]
public class AcceptEULA : MonoBehaviour
{
	public virtual void OnClick()
	{
		PlayerPrefs.SetInt("EULAAccepted", 1);
		PlayerPrefs.Save();
	}

	public virtual void Main()
	{
	}
}
