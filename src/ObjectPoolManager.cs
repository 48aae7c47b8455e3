using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the level's platforms: a recycled one is deactivated until it is spawned again.
/// </summary>
public class ObjectPoolManager {
	
	private static ObjectPoolManager instance;
	private List<GameObject> pool = new List<GameObject>();
	
	public static ObjectPoolManager Instance {
		get {
			if(instance == null){
				instance = new ObjectPoolManager();
			}
			return instance;
		}
	}
	
	public void AddObject(GameObject _obj){
		// Objects of an unloaded level are dropped.
		pool.RemoveAll(obj => obj == null);
		pool.Add(_obj);
	}
	
	public void RecycleObject(GameObject _obj){
		if(pool.Contains(_obj)){
			_obj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Answers false, leaving the object as it is, unless it is pooled and inactive.
	/// </summary>
	public bool SpawnObject(GameObject _obj){
		if(pool.Contains(_obj) && !_obj.activeSelf){
			_obj.SetActive(true);
			return true;
		}
		return false;
	}
}
