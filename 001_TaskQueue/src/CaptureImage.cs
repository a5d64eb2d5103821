/*
 * Abstract base for capture components: subclasses start capture with a string-and-texture
 * completion callback, and stop it.
 */
using System;
using UnityEngine;

public abstract class CaptureImage : MonoBehaviour
{
	public virtual void Start()
	{
	}
	public virtual void Update()
	{
	}
	public abstract void startCapture( Action<String, Texture2D> onCaptureDone);
	public abstract void stopCapture();

}
