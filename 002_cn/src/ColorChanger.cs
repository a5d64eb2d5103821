/*
 * Each frame, gives every vertex of this object's mesh one shared colour. Its red, green and blue
 * follow the absolute value of sines at different speeds, shifted by the object's distance from
 * the world origin.
 */
using UnityEngine;
 
public class ColorChanger : MonoBehaviour {
	Mesh mesh;
	Color[] meshColors;

 
	void Start () {
		mesh = GetComponent<MeshFilter>().mesh;
		meshColors = new Color[mesh.vertices.Length];
	}
 
	void Update () {
		float offset = transform.position.magnitude/3;
		float r = Mathf.Abs ( Mathf.Sin (Time.timeSinceLevelLoad + offset ) ) ;
		float g = Mathf.Abs ( Mathf.Sin (Time.timeSinceLevelLoad*0.45f + offset ) ) ;
		float b = Mathf.Abs ( Mathf.Sin (Time.timeSinceLevelLoad*1.2f + offset ) ) ;
 
		Color color = new Color(r,g,b);
 
		for (int i = 0; i < meshColors.Length; i++) {
			meshColors[i] = color;
		}
		mesh.colors = meshColors;
	}

}
