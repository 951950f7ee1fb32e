/*
 * Defines a MonoBehaviour with an empty constructor and no other members.
 */
using UnityEngine;

public class DownloadObb : MonoBehaviour 
{
	public DownloadObb()
	{
	}
}
