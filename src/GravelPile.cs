using UnityEngine;

/// <summary>
/// Marks a gravel pile, which GravelFlattener looks for. Declares no members.
/// </summary>
public class GravelPile : MonoBehaviour
{

}
