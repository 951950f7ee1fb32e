/*
 * Empty component with no fields or methods.
 */
using UnityEngine;
using PG;

public class GymManager : MonoBehaviour
{
}
