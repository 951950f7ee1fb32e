/*
 * Registers this object's PlayMaker FSM with the root singleton under myFlow during Awake.
 */
using UnityEngine;

public class AddFsmToRootsingelton : MonoBehaviour
{
	public GUI_FlowFsm myFlow;
	private void Awake()
	{
		RootSingleton.instance.SetPlayMakerFsm(myFlow, GetComponent<PlayMakerFSM>());
	}
}
