/*
 * Adds no behaviour: its Start, Update and Main methods have empty bodies.
 */
using System;
using UnityEngine;

[Serializable]
public class GPSReceiver : MonoBehaviour
{
	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void Main()
	{
	}
}
