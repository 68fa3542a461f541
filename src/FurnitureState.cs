using UnityEngine;

/// <summary>
/// Holds only a selection flag. Nothing in these scripts sets or reads it.
/// </summary>
public class FurnitureState : MonoBehaviour
{
    public bool isSelected = false;
}
