/*
 * Screen kinds NONE, MASTER and SUB, with NONE as the default value 0.
 */
namespace HutongGames.PlayMaker.Actions
{
	internal enum VDGUI_Screens
	{
		NONE,

		MASTER,

		SUB
	}
}
