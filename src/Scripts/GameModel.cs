/*
 * Instantiates a random entry from a model's variants. Instantiate keeps descending while the
 * chosen variant is itself a GameModel and returns the transform of the plain object it finally
 * copies; InstantiateCompound copies only one level and returns that copy's GameModel.
 */
using UnityEngine;

public class GameModel : MonoBehaviour {
	public Vector2 size;
	public Vector2 offset;
	public Vector2 origin;

	public GameObject[] variants;

	public static Transform Instantiate(Component prefab, out GameObject instance) {
		GameModel model = (GameModel)prefab;
		GameObject variant = model.GetVariant();
		GameModel variantModel = variant.GetComponent<GameModel>();
		if(null != variantModel) {
			return GameModel.Instantiate(variantModel, out instance);
		} else {
			instance = Instantiate(variant) as GameObject;
			return instance.transform;
		}
	}
	public static GameModel InstantiateCompound(Component prefab, out GameObject instance) {
		GameModel model = (GameModel)prefab;
		instance = model.InstantiateVariant();
		return instance.GetComponent<GameModel>();
	}
	public GameObject InstantiateVariant() {
		return Instantiate(GetVariant()) as GameObject;
	}
	GameObject GetVariant() {
		return variants[UnityEngine.Random.Range(0, variants.Length)];
	}
}
