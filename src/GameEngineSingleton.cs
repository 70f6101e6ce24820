using System;
using UnityEngine;

/// <summary>
/// One live component of type T for the whole game, kept across scene loads. It is created on
/// first use: from its prefab in Resources/Prefabs when there is one, else on a new GameObject.
/// </summary>
public class GameEngineSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	protected GameEngineSingleton()
	{
	}

	/// <summary>
	/// The live instance, created on first use. Inside T's own Awake it is already that instance.
	/// A destroyed instance counts as none.
	/// </summary>
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				Initialize();
			}
			return instance;
		}
	}

	public static void Initialize()
	{
		if (instance != null)
		{
			return;
		}

		// A T already in the scene (its Awake may be running right now) becomes the instance.
		instance = FindObjectOfType<T>();
		if (instance != null)
		{
			DontDestroyOnLoad(instance.gameObject);
			return;
		}

		PrefabAttribute attribute = (PrefabAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute));
		string prefabName = (attribute == null || string.IsNullOrEmpty(attribute.name)) ? typeof(T).Name : attribute.name;
		GameObject prefab = Resources.Load<GameObject>("Prefabs/" + prefabName);

		// The object is made inactive and the instance is set before activating it, so T's Awake
		// runs with Instance already returning it.
		GameObject go;
		if (prefab != null)
		{
			bool prefabActive = prefab.activeSelf;
			prefab.SetActive(false);
			go = (GameObject)Instantiate(prefab);
			prefab.SetActive(prefabActive);
			instance = go.GetComponent<T>();
		}
		else
		{
			go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			instance = go.AddComponent<T>();
		}

		DontDestroyOnLoad(go);
		go.SetActive(true);
	}
}
