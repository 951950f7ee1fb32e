/*
 * Three small components that animate objects each frame: AnimateUV pushes a fixed texture offset,
 * ObjectAnimation spins a transform and scrolls its main texture at configured speeds, and
 * PlayAnimationOnSpace plays an Animation while Space is held. Each works on its own object, with
 * no shared state.
 */
using UnityEngine;

public class AnimateUV : MonoBehaviour
{
	public Vector2 offset;

	private Material myMaterial;
	
	void Awake()
	{
		// Renderer.material gives this object its own material instance, so offset changes do not
		// reach other renderers that share the material.
		myMaterial = GetComponent<Renderer>().material;
	}
	
	void Update () {
		// Reapplied every frame, so later changes to offset take effect on the next frame.
		myMaterial.SetTextureOffset("_MainTex", offset);	
	}
}

public class ObjectAnimation : MonoBehaviour
{
    public float rotationSpeedX;
    public float rotationSpeedY;
    public float rotationSpeedZ;
    public float uvOffsetU;
    public float uvOffsetV;
    public float uvSpeedU;
    public float uvSpeedV;

    private Transform myTransform;
    private Material myMaterial;

    void Start()
    {
        myTransform = gameObject.transform;

        // The material stays null on objects without a Renderer, and Update then only rotates.
        if (gameObject.GetComponent<Renderer>())
        {
            myMaterial = gameObject.GetComponent<Renderer>().material;
        }

        Vector2 offset = new Vector2(uvOffsetU, uvOffsetV);

        if (myMaterial)
        {
            myMaterial.SetTextureOffset("_MainTex", offset);
        }
    }

	void Update()
	{
        if (rotationSpeedX > 0)
        {
            myTransform.Rotate(Vector3.right * rotationSpeedX * Time.deltaTime);
        }
        else if (rotationSpeedX < 0)
        {
            // -Vector3.left equals Vector3.right, so a negative speed turns about the same axis in
            // the other direction; the Y and Z branches work the same way.
            myTransform.Rotate(-Vector3.left * rotationSpeedX * Time.deltaTime);
        }

        if (rotationSpeedY > 0)
        {
            myTransform.Rotate(Vector3.up * rotationSpeedY * Time.deltaTime);
        }
        else if (rotationSpeedY < 0)
        {
            myTransform.Rotate(-Vector3.down * rotationSpeedY * Time.deltaTime);
        }
        if (rotationSpeedZ > 0)
        {
            myTransform.Rotate(Vector3.forward * rotationSpeedZ * Time.deltaTime);
        }
        else if (rotationSpeedZ < 0)
        {
            myTransform.Rotate(-Vector3.back * rotationSpeedZ * Time.deltaTime);
        }
        if (myMaterial)
        {
            if (uvSpeedV != 0 || uvSpeedU != 0)
            {
                Vector2 offset = myMaterial.GetTextureOffset("_MainTex");

                offset.x -= uvSpeedU * Time.deltaTime;
                offset.y -= uvSpeedV * Time.deltaTime;

                // Wraps values past 1 back into range, e.g. 1.3 minus floor 1 gives 0.3; negative
                // offsets are left as they are.
                if (offset.x > 1)
                {
                    offset.x -= Mathf.Floor(offset.x);
                }
                if (offset.y > 1)
                {
                    offset.y -= Mathf.Floor(offset.y);
                }

                myMaterial.SetTextureOffset("_MainTex", offset);
            }
        }
	}
}

public class PlayAnimationOnSpace : MonoBehaviour
{

	public Animation myAnimation;
	
	void Update()
	{
		
		if(Input.GetKey(KeyCode.Space))
		{
			myAnimation.Play();
		}
		
	}
}
