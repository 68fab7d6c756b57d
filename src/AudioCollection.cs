/*
 * Two int-backed enums whose members take implicit values from zero, so Disabled and Clip are 0.
 */
using UnityEngine;
using System;

public enum AudioPickSubItemMode : int
{
	Disabled,
	Random,
	RandomNotSameTwice,
	Sequence,
	SequenceWithRandomStart,
	AllSimultaneously,
	TwoSimultaneously,
	StartLoopSequenceWithFirst
};

public enum AudioSubItemType : int
{
	Clip,
	Item
};
