/*
 * Swaps the shared material's shader on this object's renderer for myShader when Lod runs.
 */
using UnityEngine;

//used for swapping a shader when devices go into lod
public class ShaderLod : LodBase
{
	public Shader myShader;

	protected override void Lod()
	{
		gameObject.GetComponent<Renderer>().sharedMaterial.shader = myShader;
	}
}
