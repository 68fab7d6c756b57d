using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// Finds a descendant of any depth by name, inactive ones too; null when there is none.
	/// </summary>
	public static GameObject FindChild(this GameObject parent, string name)
	{
		foreach (Transform child in parent.transform)
		{
			if (child.name == name)
				return child.gameObject;
			GameObject found = child.gameObject.FindChild(name);
			if (found != null)
				return found;
		}
		return null;
	}
}
