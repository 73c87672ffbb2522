using UnityEngine;

/// <summary>
/// No members here.
/// </summary>
public class SpriteHelper : MonoBehaviour
{

}
