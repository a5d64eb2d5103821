/*
 * A component whose Start is empty, so it adds no behavior.
 */
using UnityEngine;

namespace cn.sharesdk.unity3d.sdkporter
{
	public class ManagePlatforms : MonoBehaviour 
	{
		
		// Use this for initialization
		void Start () 
		{
		}
				
	}
}
