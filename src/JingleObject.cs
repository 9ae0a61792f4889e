/*
 * Offsets two vertices of this object's mesh by the change vector every frame and puts the
 * original shape back on Rewind or when the component is disabled.
 */
using UnityEngine;
using tk2dRuntime;

public class JingleObject : MonoBehaviour 
{
	public Vector2 change;

	/// <summary>
	/// Vertex positions as read at Start; each frame's offset is added to these, so change never
	/// accumulates across frames.
	/// </summary>
	Vector3[] v3BaseVertices;
	Mesh meshObjectsMesh;
	Vector3[] vertices;

	void Start () 
	{
		meshObjectsMesh = gameObject.GetComponent<MeshFilter>().mesh;
		v3BaseVertices = meshObjectsMesh.vertices;
		vertices = new Vector3[v3BaseVertices.Length];
		
		for (int i = 0; i < v3BaseVertices.Length; i++)
		{
			vertices[i] = v3BaseVertices[i];
		}
	}
	
	public void Rewind()
	{
		meshObjectsMesh.vertices = v3BaseVertices;
		meshObjectsMesh.RecalculateBounds();	
	}
	
	void OnDisable()
	{
		Rewind();
	}

	/// <summary>
	/// Needs a mesh with at least four vertices; only indices 2 and 3 move, and the others keep
	/// their Start positions.
	/// </summary>
	void Update () 
	{
		vertices[2].x = v3BaseVertices[2].x + change.x;
		vertices[2].y = v3BaseVertices[2].y + change.y;
		vertices[3].x = v3BaseVertices[3].x + change.x;
		vertices[3].y = v3BaseVertices[3].y + change.y;
		
		meshObjectsMesh.vertices = vertices;
		meshObjectsMesh.RecalculateBounds();
	}
}
