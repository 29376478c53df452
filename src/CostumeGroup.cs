/*
 * Integer codes 1 to 4 for the costume groups move, study, girls and limited.
 */
using System;

[Serializable]
public class CostumeGroup
{
    [NonSerialized]
    public const int Move = 1;
    [NonSerialized]
    public const int Study = 2;
    [NonSerialized]
    public const int Girls = 3;
    [NonSerialized]
    public const int Limited = 4;
}
