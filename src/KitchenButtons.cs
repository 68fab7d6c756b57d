using UnityEngine;

/// <summary>
/// An empty behaviour with no fields or logic of its own.
/// </summary>
public class KitchenButtons : MonoBehaviour 
{
	

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
}
