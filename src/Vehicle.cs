/*
 * One garage entry: display name, model shown in the garage, purchase price and lock state.
 */
using UnityEngine;

[System.Serializable]
public struct Vehicle
{
    [SerializeField]
    public string Name;

    [SerializeField]
    public GameObject Model;

    [SerializeField]
    public int Price;

    [SerializeField]
    public bool IsLocked;
}
