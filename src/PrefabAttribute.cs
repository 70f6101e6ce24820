using System;

/// <summary>
/// Marks a singleton that is created from a prefab in Resources/Prefabs. The prefab is named after
/// the given name, or after the class when no name or an empty one is given.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class PrefabAttribute : Attribute
{
	public string name;

	public PrefabAttribute()
	{
	}

	public PrefabAttribute(string name)
	{
		this.name = name;
	}
}
