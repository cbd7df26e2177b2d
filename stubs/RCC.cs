// Stand-in for the RCC car asset, which can't be had here: the members the scripts use, with no
// driving and no physics. Cars reach checkpoints when the host says so.
using UnityEngine;

public class RCC_Camera : MonoBehaviour
{
    public GameObject playerCar;

    public void SetPlayerCar(GameObject player)
    {
        playerCar = player;
    }
}

public class RCC_CarControllerV3 : MonoBehaviour
{
    public float maxspeed;
}

public class RCC_AICarController : MonoBehaviour
{
    public Transform target;
}
