/*
 * Holds an integer points value on a GameObject, hidden from the inspector.
 */
using UnityEngine;

public class VehicleProps : MonoBehaviour
{
    [HideInInspector]
    public int points;

}
