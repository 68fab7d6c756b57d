using UnityEngine;


/// Any component that may have it own scene object and/or be accessible from spagetti code.
internal interface ISingletonMonoBehaviour {

	/// An actual instance in a scene exists of this component.
	bool isSingletonObject { get; }
}
