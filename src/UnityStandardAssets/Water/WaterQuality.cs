using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityStandardAssets.Water
{
    /// <summary>
    /// Higher value means higher quality. Explicit numbers keep values fixed if members are
    /// reordered.
    /// </summary>
    public enum WaterQuality
    { // this enum defines levels of water quality
        High = 2,
        Medium = 1,
        Low = 0
    }
}
