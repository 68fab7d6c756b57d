using UnityEngine;

[DisallowMultipleComponent]
public class SetSortingLayer : MonoBehaviour
{
	public string sortLayer = "Foreground";

	// Use this for initialization
	void Start ()
	{
		// The renderers are checked in order and only the first match is set. The last branch
		// needs a renderer on the object.
		if(GetComponent<ParticleRenderer>())
		{
			GetComponent<ParticleRenderer>().sortingLayerName = sortLayer;
		}
		else if(GetComponent<ParticleSystem>())
		{
			GetComponent<ParticleSystem>().renderer.sortingLayerName = sortLayer;
		}
		else
		{
			//Everyone else, such as the bubbles on decorating
			renderer.sortingLayerName = sortLayer;
		}
	}
}
