using UnityEngine;

using System;

/// <summary>
/// Interface that allows a component to advertise its base class.
/// Needed to ensure the appropriate lookup table for registered components is used
public interface IRegisteredComponent {
	
	/// Returns the actual base class
	Type GetRegisteredComponentBaseClassType();
}
