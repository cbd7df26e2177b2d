using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A trigger on the track. A pick by the player's car counts toward the win; any car's pick hides
/// it and tells the listeners, which move the race on to the next checkpoint.
/// </summary>
public class Checkpoint : MonoBehaviour
{
    public UnityEvent OnCheckpointPicked = new UnityEvent();

    private void OnTriggerEnter(Collider other)
    {
        // A car with an RCC_AICarController on it or its parents is a rival.
        if (other.GetComponentInParent<RCC_AICarController>() == null)
        {
            GameplayManager.Instance._playerPickedCheckpoints++;
        }

        // Hidden, so it is picked once.
        gameObject.SetActive(false);
        OnCheckpointPicked.Invoke();
    }
}
