/*
 * Turns the object to face a camera every frame, using the main camera when none is assigned. At
 * Start it moves itself under a new container placed at its renderer's bounds centre, and the
 * container takes the object's former parent.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour 
{
    public Camera facingCamera;
    public Vector3 objectInitialOrientation = Vector3.back;

    private GameObject myContainer;

    void Awake()
    {
        gameObject.isStatic = false;
    }

    void Start()
    {
        if (facingCamera == null)
        {
            facingCamera = Camera.main;
        }

        myContainer = new GameObject();
        myContainer.name = "rot_" + this.gameObject.name;
        myContainer.transform.position = GetComponent<Renderer>().bounds.center;
        myContainer.transform.parent = transform.parent;
        transform.parent = myContainer.transform;
    }

    void Update()
    {
        transform.LookAt(facingCamera.transform);
    }
}
