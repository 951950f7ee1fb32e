/*
 * What was being attempted when the connection failed: the login, the cloud-save sync, or the
 * tournament matchmaking. Carried to the no-connection popup in NoConnectionData.
 */
public enum NoConnectionTargetEnum
{
	LOGIN,
	SERVERSYNC,
	TOURNAMENT
}
