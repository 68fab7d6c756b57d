/*
 * Tags are fixed explicitly from 1 to 7, so no member uses 0.
 */
using UnityEngine;

using System;

namespace SimpleJSON {
	public enum JSONBinaryTag {
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
	}
}
