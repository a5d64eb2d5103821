/*
 * Each frame, gives every vertex its own colour. The red, green and blue sines are shifted by that
 * vertex's distance from the mesh origin, so colour bands ripple outward across the mesh.
 */
using UnityEngine;
 
public class ColorChangerVertex : MonoBehaviour {
	Mesh mesh;
	Color[] meshColors;
 
	void Start () {
		mesh = GetComponent<MeshFilter>().mesh;
		meshColors = new Color[mesh.vertices.Length];
	}
 
	void Update () {
		for (int i = 0; i < meshColors.Length; i++) 
		{
			float offset = mesh.vertices[i].magnitude;
			float r = Mathf.Abs ( Mathf.Sin (Time.timeSinceLevelLoad + offset ) );
			float g = Mathf.Abs ( Mathf.Sin (Time.timeSinceLevelLoad*0.45f + offset ) ) ;
			float b = Mathf.Abs ( Mathf.Sin (Time.timeSinceLevelLoad*1.2f + offset ) ) ;

			Color c = new Color (r,g,b);
			meshColors[i] = c;
 		}

 		mesh.colors = meshColors;
	}
}
