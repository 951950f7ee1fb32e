/*
 * Shows or hides a vignette and a speed-particle object in response to camera-effect messages from
 * the Postmaster. A message with a wait time of zero or less is applied at once; any other message
 * is queued. Update counts each queued wait time down by the frame time and applies the message
 * when it reaches zero. A clear-all message empties the queue and turns both effects off.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraEffects : MonoBehaviour 
{
    public GameObject myVignette;
    public GameObject mySpeedParticle;
    public List<CameraEffectMsg> myQueuedEffects = new List<CameraEffectMsg>();

    void Awake()
    {
        // Scales the vignette to the screen's pixel size, e.g. 1920 by 1080, once only; a later
        // resolution change does not rescale it.
        if(myVignette)
            myVignette.transform.localScale = new Vector3(Screen.width, Screen.height, 1f);
    }

    void OnEnable()
    {
        Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_CAMERA_EFFECTS);
    }

    void OnDisable()
    {
        Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_CAMERA_EFFECTS);
    }
	
	// Update is called once per frame
	void Update () 
    {
        // Update queued effects
	    for (int i = myQueuedEffects.Count - 1; i >= 0; i--)
        {
            // Update wait time
            float waitTime = myQueuedEffects[i].myWaittime;
            // Walking the list backwards lets RemoveAt drop the current entry without skipping any
            // others.
            waitTime -= Time.deltaTime;
            myQueuedEffects[i].SetWaittime(waitTime);
            if(myQueuedEffects[i].myWaittime <= 0f)
            {
                CameraEffectMsg msg = myQueuedEffects[i];
                myQueuedEffects.RemoveAt(i);
                HandleCameraEffectMessage(msg);
                // A queued clear-all empties the list, so i is pulled down to the new count of 0;
                // the loop's decrement then takes it to -1 and ends the loop.
                if (i > myQueuedEffects.Count)
                    i = myQueuedEffects.Count;
            }
        }
	}

    void ActivateVignette(bool aBool)
    {
        if (!myVignette)
            return;
        if (aBool)
        {
            myVignette.SetActive(true);
            myVignette.GetComponent<Animation>().Play("Ingame_Vignette_Start");
        }
        else
        {
            // Turning the vignette off plays the end animation but leaves the object active.
            myVignette.GetComponent<Animation>().Play("Ingame_Vignette_End");
        }
    }

    void ActivateSpeedParticle(bool aBool)
    {
        if (!mySpeedParticle)
            return;
        mySpeedParticle.SetActive(aBool);
    }

    void HandleCameraEffectMessage(CameraEffectMsg aMsg)
    {
        switch (aMsg.myCameraEffect)
        {
            case CameraEffect.CE_VIGNETTE:
                ActivateVignette(aMsg.myActivate);
                break;
            case CameraEffect.CE_SPEED_PARTICLE:
                ActivateSpeedParticle(aMsg.myActivate);
                break;
            case CameraEffect.CE_CLEAR_ALL:
                myQueuedEffects.Clear();
                ActivateVignette(false);
                ActivateSpeedParticle(false);
                break;
            default:
                break;
        }
    }

    void ReceiveMessage(EventMessage aMsg)
    {
        if (aMsg.PMMessageType == PMMessageType.PM_CAMERA_EFFECTS)
        {
            // UserData must be a CameraEffectMsg; anything else makes this cast throw.
            CameraEffectMsg msg = (CameraEffectMsg)aMsg.UserData;
            if (msg.myWaittime > 0f)
            {
                myQueuedEffects.Add(msg);
            }
            else
            {
                HandleCameraEffectMessage(msg);
            }
        }
    }
}

/// <summary>
/// Asks for one effect to be turned on or off after myWaittime seconds; while it is queued, that
/// field is counted down on the object itself.
/// </summary>
public class CameraEffectMsg
{
    public float myWaittime;
    public bool myActivate;
    public CameraEffect myCameraEffect;

    public void SetWaittime(float aTime)
    {
        myWaittime = aTime;
    }
}
