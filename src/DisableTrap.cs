/*
 * Writes the object's name to the debug log whenever this component is disabled.
 */
using UnityEngine;

public class DisableTrap : MonoBehaviour
{
	void OnDisable()
	{
		Global.DebugLog ("Disabled: " + name);
	}
}
