/*
 * Empty MonoBehaviour: it declares no members, so attaching it adds no behaviour.
 */
using UnityEngine;

public class GUI_Gym_Button : MonoBehaviour
{
}
