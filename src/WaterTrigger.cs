using UnityEngine;

/// <summary>
/// Marks the water entry of a swim track. It carries no behaviour of its own.
/// </summary>
public class WaterTrigger : MonoBehaviour {
}
