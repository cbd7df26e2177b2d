/*
 * Names the three spatial axes, X, Y and Z, as an enum.
 */
using UnityEngine;

public enum Axis
{
    X,
    Y,
    Z
}
