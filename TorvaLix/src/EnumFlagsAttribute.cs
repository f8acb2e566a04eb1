using UnityEngine;

/// <summary>
/// Marks an enum field so that it can be treated as a bit mask.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute {}
