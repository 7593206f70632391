/*
 * Each frame, places this object at Source's x plus Offset, leaving its own y and z unchanged.
 */
using System;
using UnityEngine;

[Serializable]
public class CopyXPosition : MonoBehaviour
{
	public Transform Source;

	public float Offset;

	public virtual void Update()
	{
		// For example, Source at x 5 with Offset -2 puts this object at x 3.
		float x = this.Source.position.x + this.Offset;
		Vector3 position = this.transform.position;
		position.x = x;
		this.transform.position = position;
	}

	public virtual void Main()
	{
	}
}
