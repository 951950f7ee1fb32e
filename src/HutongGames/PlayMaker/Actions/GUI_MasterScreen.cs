/*
 * Marks a state of the GUI flow as a master screen. A VDGUI_iTweenMove with usePreviousStateGameObject
 * that follows such a state tweens no object.
 */
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("JalnoVel GUI")]
	public class GUI_MasterScreen : FsmStateAction
	{
	}
}
