using System;

/// <summary>
/// A string that differs per platform; nothing reads it here.
/// </summary>
[Serializable]
public class PlatformSpecificString
{
}
