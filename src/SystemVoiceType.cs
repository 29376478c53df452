/*
 * Names the seven system voice situations as indices 0 to 6. Count sizes each HeroinMetadata voice
 * array and bounds the loops that fill it.
 */
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]
public class SystemVoiceType {
    
	#region = Constants =====================================
    
    [NonSerialized] public const int MY_MENU = 0;
    [NonSerialized] public const int ACTION = 1;
    [NonSerialized] public const int RESULT_GOOD = 2;
    [NonSerialized] public const int RESULT_NORMAL = 3;
    [NonSerialized] public const int RESULT_BAD = 4;
    [NonSerialized] public const int POWER_EMPTY = 5;
    [NonSerialized] public const int PRESENT = 6;
    [NonSerialized] public const int Count = 7;

	#endregion	// Constants
}
