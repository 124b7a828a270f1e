/*
 * One shop entry: init shows a sprite and price, keeps the sprite name as the item's id, and swaps
 * to the owned button when asked; a press is passed up to the enclosing StoreItemList.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreItem : MonoBehaviour {

	public Text priceTxt;
	public Image img;
	
	private string id;
	private string type;
	private int price;

	public GameObject buyBtn;
	public GameObject ownedBtn;

	private void Start(){
		// SetParent keeps world scale by default, which can change localScale once the item is
		// moved under a list, so it is set back to one here.
		transform.GetComponent<RectTransform>().localScale = Vector3.one;
	}

	public void init(Sprite sp, int pr, string ty, bool owned){
		// The sprite name is the id that StoreManager looks for in, and appends to, the saved
		// comma-separated ownership string.
		id = sp.name;
		img.sprite = sp;
		priceTxt.text = pr.ToString();
		price = pr;
		type = ty;
		if (owned) {
			setOwned();	
		}
	}

	public void onItemPressed(){
		GetComponentInParent<StoreItemList>().onItemClick(this);
	}

	public void setOwned(){
		buyBtn.SetActive(false);
		ownedBtn.SetActive(true);
	}

	public string getId(){return id;}	
	public string getType(){return type;}	
	public int getPrice(){return price;}
}
