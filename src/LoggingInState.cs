/*
 * Progress of a sign-in, sent boxed with PM_GUI_GC_LOGGING_IN_POPUP and PM_GUI_LOGGING_IN_POPUP
 * and unboxed by the receiver as int, so the enum keeps the default int base.
 */
public enum LoggingInState
{
	FAIL,
	SUCCESS,
	LOAD
}
