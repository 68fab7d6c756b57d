/*
 * A MonoBehaviour with one public Finish method, whose body is empty.
 */
using UnityEngine;

public class ToolHUDInFinish : MonoBehaviour 
{
	public void Finish()
	{
	}
}
