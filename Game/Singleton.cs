using UnityEngine;

/// <summary>
/// One shared instance of T, reachable from anywhere. Instance finds the scene's object named
/// after T, or makes one on first use.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _Instance;

	public static T Instance
	{
		get
		{
			if (_Instance == null)
			{
				GameObject holder = GameObject.Find(typeof(T).Name);
				if (holder == null)
				{
					holder = new GameObject(typeof(T).Name);
				}
				_Instance = holder.GetComponent<T>();
				if (_Instance == null)
				{
					_Instance = holder.AddComponent<T>();
				}
			}
			return _Instance;
		}
	}
}
