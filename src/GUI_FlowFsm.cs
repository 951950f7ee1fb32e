/*
 * The flow state machines of the menus and the match. Each one registers its PlayMakerFSM in
 * RootSingleton under its member (AddFsmToRootsingelton), and code sends events to it through
 * RootSingleton.GetPlayMakerFsm.
 */
public enum GUI_FlowFsm
{
	FSM_MAIN,
	FSM_TOPBAR,
	FSM_INGAME,
	FSM_BETTING,
	FSM_CHALLENGE_FRIEND,
	FSM_GAMEPLAY_TUTORIAL,
	FSM_INAPP_MANAGER
}
