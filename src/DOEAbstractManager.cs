using UnityEngine;

/// <summary>
/// Base of the managers that drive DOTween executables (DOEExecutable): each executable names the
/// manager it belongs to as its Source.
/// </summary>
public abstract class DOEAbstractManager : MonoBehaviour
{
}
