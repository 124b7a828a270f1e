/*
 * Forwards clicks from child StoreItems to the assigned StoreManager.
 */
using UnityEngine;

public class StoreItemList : MonoBehaviour {

	public StoreManager storeManager;

	public void onItemClick(StoreItem item){
		storeManager.onItemClick(item);
	}
}
