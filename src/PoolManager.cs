/*
 * Keeps one UniRx object pool per pooled tile or pickup type, and hands out and takes back
 * instances by their static type. Awake makes this component the shared Instance, builds the six
 * pools, and fills two tables keyed by the same six types: one maps to the pools and one to the
 * inspector prefabs. Each nested pool subclass creates new objects by cloning its prefab through
 * Instance, so Awake must run before any Get call. Callers pair Get<T> with a later Return<T> on
 * the same type.
 */
using UnityEngine;
using UniRx.Toolkit;
using System;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour {
	public UnitWall UnitWallPrefab;
	public UnitBreakable UnitBreakablePrefab;
	public UnitGondola UnitGondolaPrefab;
	public UnitComplexWall UnitComplexPrefab;
	public FloorController FloorControllerPrefab;
	public PowerupJump PowerupJumpPrefab;

	public static PoolManager Instance;

	ObjectPool<Poolable> unitWallPool;
	ObjectPool<Poolable> unitBreakablePool;
	ObjectPool<Poolable> unitGondolaPool;
	ObjectPool<Poolable> unitComplexPool;
	ObjectPool<Poolable> floorControllerPool;
	ObjectPool<Poolable> powerupJumpPool;

	Dictionary<Type, Poolable> typeDictionary = new Dictionary<Type, Poolable>();
	/// <summary>
	/// Pool lookup used by Get and Return, keyed by the generic type argument rather than the
	/// runtime type of the object.
	/// </summary>
	Dictionary<Type, ObjectPool<Poolable>> dictionary = new Dictionary<Type, ObjectPool<Poolable>>();

	void Awake(){		
		if (Instance == null) {
			Instance = this;
		} else {
			Destroy(this);
		}

		unitWallPool = new UnitWallPool ();		
		unitBreakablePool = new UnitBreakablePool ();
		unitGondolaPool = new UnitGondolaPool ();
		unitComplexPool = new UnitComplexPool ();
		floorControllerPool = new FloorControllerPool ();
		powerupJumpPool = new PowerupJumpPool ();

		dictionary.Add (typeof(UnitWall), unitWallPool);
		dictionary.Add (typeof(UnitBreakable), unitBreakablePool);
		dictionary.Add (typeof(UnitGondola), unitGondolaPool);
		dictionary.Add (typeof(UnitComplexWall), unitComplexPool);
		dictionary.Add (typeof(FloorController), floorControllerPool);
		dictionary.Add (typeof(PowerupJump), powerupJumpPool);

		typeDictionary.Add (typeof(UnitWall), UnitWallPrefab);
		typeDictionary.Add (typeof(UnitBreakable), UnitBreakablePrefab);
		typeDictionary.Add (typeof(UnitGondola), UnitGondolaPrefab);
		typeDictionary.Add (typeof(UnitComplexWall), UnitComplexPrefab);
		typeDictionary.Add (typeof(FloorController), FloorControllerPrefab);
		typeDictionary.Add (typeof(PowerupJump), PowerupJumpPrefab);
	}

	/// <summary>
	/// The key is typeof(T), so a UnitWall passed as a Poolable looks up Poolable. That type has no
	/// entry, so the log line is printed and the indexer then throws KeyNotFoundException.
	/// </summary>
	public void Return<T>(T controller) where T : Poolable{
		if (!dictionary.ContainsKey (typeof(T))) {
			Debug.Log ("DOES NOT CONTAIN KEY WITH TYPE: " + typeof(T));
		}
		dictionary[typeof(T)].Return (controller);
	}

	/// <summary>
	/// Rent reuses a returned instance if the pool holds one and otherwise calls the subclass's
	/// CreateInstance. UniRx activates the rented object's GameObject. The cast to T holds because
	/// each pool's prefab matches its key.
	/// </summary>
	public T Get<T>() where T : Poolable {
		return (T)dictionary[typeof(T)].Rent ();
	}

	/// <summary>
	/// When its pool is empty, this subclass clones the UnitWall prefab stored on the shared
	/// Instance; the other five nested pools do the same for their own prefabs.
	/// </summary>
	class UnitWallPool : ObjectPool<Poolable>{
		protected override Poolable CreateInstance(){
			return Instantiate (PoolManager.Instance.UnitWallPrefab);
		}
	}

	class UnitBreakablePool : ObjectPool<Poolable>{
		protected override Poolable CreateInstance(){
			return Instantiate (PoolManager.Instance.UnitBreakablePrefab);
		}
	}

	class UnitGondolaPool : ObjectPool<Poolable>{
		protected override Poolable CreateInstance(){
			return Instantiate (PoolManager.Instance.UnitGondolaPrefab);
		}
	}

	class UnitComplexPool : ObjectPool<Poolable>{
		protected override Poolable CreateInstance(){
			return Instantiate (PoolManager.Instance.UnitComplexPrefab);
		}
	}

	class FloorControllerPool : ObjectPool<Poolable>{
		protected override Poolable CreateInstance(){
			return Instantiate (PoolManager.Instance.FloorControllerPrefab);
		}
	}

	class PowerupJumpPool : ObjectPool<Poolable>{
		protected override Poolable CreateInstance(){
			return Instantiate (PoolManager.Instance.PowerupJumpPrefab);
		}
	}
}
