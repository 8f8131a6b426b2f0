using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rebuilds the saved scene from GameManager.control.saveData and parents every restored object
/// under this object.
/// </summary>
public class EnvironmentLoader : MonoBehaviour {

	void Start(){
		// Registers itself on GameManager.control so the loader can be reached from there.
		GameManager.control.environmentLoader = this;
		Debug.Log(GameManager.control.loading + " on " + gameObject.name);
	}

	/// <summary>
	/// Each record's id indexes the matching prefab list, so an id outside that list throws and
	/// stops the rest of the load. Categories load in a fixed order, and loading is cleared only
	/// after all of them.
	/// </summary>
	public IEnumerator LoadScene(){
		foreach(ItemData itemData in GameManager.control.saveData.items){
			Item item = Instantiate(GameManager.control.itemPrefabs[itemData.id]).GetComponent<Item>();
			item.transform.position = new Vector3(itemData.posX, itemData.posY, itemData.posZ);
			// The four saved components are used as given, with no normalisation.
			item.transform.rotation = new Quaternion(itemData.rotX, itemData.rotY, itemData.rotZ, itemData.rotW);
			item.disabled = itemData.disabled;
			item.destroyOnPickup = itemData.destroyOnPickup;
			item.GetComponent<Item>().itemName = itemData.itemName;
			item.GetComponent<Item>().loaded = true;
			// Parenting happens after placement; SetParent keeps world position by default, so the
			// saved world coordinates hold.
			item.transform.SetParent(transform);
		}
		Debug.Log("Loaded Items");

		foreach(EnemyData enemyData in GameManager.control.saveData.enemies){
			Enemy enemy = Instantiate(GameManager.control.enemyPrefabs[enemyData.id]).GetComponent<Enemy>();
            enemy.dead = enemyData.dead;
            enemy.health = enemyData.health;
            enemy.loaded = true;
            // Only X scale carries the saved facing. For example, dirX -1 mirrors the enemy
            // horizontally, and Y and Z are reset to 1.
            enemy.transform.localScale = new Vector3(enemyData.dirX, 1, 1);
			enemy.transform.position = new Vector3(enemyData.posX, enemyData.posY, enemyData.posZ);
			enemy.transform.rotation = new Quaternion(enemyData.rotX, enemyData.rotY, enemyData.rotZ, enemyData.rotW);
			enemy.transform.SetParent(transform);
		}
		Debug.Log("Loaded Enemies");

		foreach(BossData bossData in GameManager.control.saveData.bosses){
			Boss boss = Instantiate(GameManager.control.bossPrefabs[bossData.id]).GetComponent<Boss>();
			boss.health = bossData.health;
			boss.GetComponent<Boss>().loaded = true;
			boss.transform.position = new Vector3(bossData.posX, bossData.posY, bossData.posZ);
			boss.transform.rotation = new Quaternion(bossData.rotX, bossData.rotY, bossData.rotZ, bossData.rotW);
			boss.transform.SetParent(transform);
		}
		Debug.Log("Loaded Bosses");

		foreach(ThrowableData throwableData in GameManager.control.saveData.throwables){
			Throwable throwable = Instantiate(GameManager.control.throwablePrefabs[throwableData.id]).GetComponent<Throwable>();
            throwable.loaded = true;
			throwable.transform.position = new Vector3(throwableData.posX, throwableData.posY, throwableData.posZ);
			throwable.transform.rotation = new Quaternion(throwableData.rotX, throwableData.rotY, throwableData.rotZ, throwableData.rotW);
			throwable.transform.SetParent(transform);
		}
		Debug.Log("Loaded Throwables");

		foreach(DestroyableData destroyableData in GameManager.control.saveData.destroyables){
			Destroyable destroyable = Instantiate(GameManager.control.destroyablePrefabs[destroyableData.id]).GetComponent<Destroyable>();
			destroyable.health = destroyableData.health;
			destroyable.loaded = true;
			destroyable.transform.position = new Vector3(destroyableData.posX, destroyableData.posY, destroyableData.posZ);
			destroyable.transform.rotation = new Quaternion(destroyableData.rotX, destroyableData.rotY, destroyableData.rotZ, destroyableData.rotW);
			destroyable.transform.SetParent(transform);
		}
		Debug.Log("Loaded Destroyables");

		foreach(ObjectData objectData in GameManager.control.saveData.instantiatedObjects){
			ObjectPos instantiated = Instantiate(GameManager.control.objectPrefabs[objectData.id]).GetComponent<ObjectPos>();
			instantiated.loaded = true;
			instantiated.transform.position = new Vector3(objectData.posX, objectData.posY, objectData.posZ);
			instantiated.transform.rotation = new Quaternion(objectData.rotX, objectData.rotY, objectData.rotZ, objectData.rotW);
			instantiated.transform.SetParent(transform);
		}
		Debug.Log("Loaded Instantiated Objects");
		// Waits until this frame has finished before clearing loading, so the new objects get a
		// frame while it is still true.
		yield return new WaitForEndOfFrame();
		GameManager.control.loading = false;
	}

}
