/*
 * Gives each subclass T one shared instance: Awake registers the first object and destroys later
 * duplicates, and Instance searches the scene when none is registered, returning null if none
 * exists.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
	private static T s_instance;
	public static T Instance
    {
		get
        {
			if(s_instance == null)
            {
				s_instance = (T)FindObjectOfType(typeof(T));
			}
			return s_instance;
		}
	}

    public void DestroyInstance()
    {
        // Cleared first, so Instance stops returning the object being destroyed.
        s_instance = null;
        GameObject.Destroy(gameObject);
    }

	protected virtual void Awake()
    {
		//既にほかの人がインスタンスに入っている場合は終わり
		if(!CheckInstance())
        {
			Destroy(gameObject);
			return;
		}
	}
	
	protected bool CheckInstance()
    {
		if(s_instance == null)
        {
			s_instance = (T)this;
			return true;
		}
		else if(s_instance == this)
		{
			return true;
		}
		return false;
	}
}
