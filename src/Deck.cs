/*
 * Holds the queue of upcoming cards. Spawned or loaded Card objects are appended to a list, the
 * newest is tracked as lastCard, and index 0 is the card offered next. SpawnCard instantiates a
 * card off to the side with its collider off and plays the deck's "Flip Spawn" animation;
 * CallSpawnCard flips lastCard in, and Reset or RemoveCardFromDeck push it along pushDir. GetCards
 * and GetCardTypes serialise the queue as comma-led strings that LoadCard parses back. Init must
 * run before StartFlip so the Animator is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Deck : MonoBehaviour {
	[Header("Spawning Controls")]
	[Tooltip("How many Cards to spawn")]
	public int limit = 2;
	[Tooltip("Which direction to move newly spawned cards in")]
	public Vector3 pushDir = new Vector3(1.5f, 0, 0);
	public float pushDirCard2 = 2.5f;

	public SpriteRenderer body;
	[HideInInspector]
	public int count;

	private Animator anim;

	private List<Card> cards = new List<Card> ();
	private Card lastCard;

	private void Start(){
		Global.instance.themes.OnThemeSet += UpdateTheme;
	}

	private void OnDestroy(){
		Global.instance.themes.OnThemeSet -= UpdateTheme;
	}

	public void UpdateTheme(Theme theme){
		body.color = theme.CardBackColor;
	}

	public void Init(){
		anim = GetComponent<Animator> ();
	}
		
	public void StartFlip(){
		GameManager.instance.IsSpawnDeckAnimating = true;
		anim.Play ("Flip Spawn");
	}

	public void CallSpawnCard(){
		lastCard.SpawnFlip ();
	}

	public void Reset(){
		body.transform.localScale = Vector3.one;

		if(cards.Count < limit){
			PushCard (cards [0]);
			GameManager.instance.DeckSpawnCheck (this);
		}
	}

	public void RefreshCards(){
		foreach(Card card in cards){
			card.RefreshCard ();
		}
	}

	public void PushCard(Card card){
		lastCard.gameObject.GetComponent<BoxCollider2D> ().enabled = true;

		// Only lastCard is ever moved. If the card passed in is lastCard, its list index sets the
		// offset, otherwise the offset is 0; lastCard at index 1 moves 2 × pushDir = (3, 0, 0),
		// and any other card passed in moves lastCard by 1 × pushDir.
		float current = card == lastCard ? cards.IndexOf(lastCard) : 0;
		lastCard.Translate(pushDir * (current + 1));

		lastCard.ChangeOrder (lastCard.order);
	}

	/// <summary>
	/// Remove speicifed card out of deck
	/// Called when a card is being picked up from deck
	/// </summary>
	/// <param name="card"></param>
	public void RemoveCardFromDeck(Card card)
    {
        cards.Remove(card);
        PushCard(card);
    }

    public void SpawnCard(GameObject cardPrefab, int val) {
        SpawnCard(cardPrefab, val, LevelSystem.Instance.GetCardTypeToSpawn());
	}

	public void SpawnCard(GameObject cardPrefab, int val, CardType cardType){
		GameObject post = Instantiate (cardPrefab, transform.position, Quaternion.identity);

		lastCard = post.GetComponent<Card> ();
		lastCard.InitValue (val, this, cardType);

		cards.Add (lastCard);
		// Right after spawning the card is moved to x = 100, away from the deck position.
		post.transform.position = new Vector3 (100f, 1f, 1f);

		GameManager.instance.OnCardSpawn(lastCard.Type);

		post.GetComponent<BoxCollider2D> ().enabled = false;
		StartFlip ();
	}

	public void LoadCard(GameObject cardPrefab, string[] vals, int index, string[] types = null, int typeIndex = 1){
		GameObject post = Instantiate (cardPrefab, transform.position, Quaternion.identity);

		lastCard = post.GetComponent<Card> ();

		// Calculate card type for this card. We need to make sure we take backwards compatibility into account
		int cardType = -1;
		// Without a usable type entry, cardType stays -1 and is cast as is. A present but
		// unparsable entry gives 0, because TryParse zeroes its output on failure. typeIndex
		// defaults to 1 because the saved string's leading comma makes entry 0 empty.
		if (types != null && typeIndex >= 0 && typeIndex < types.Length)
			Int32.TryParse(types [typeIndex], out cardType);

		// Int32.Parse throws on the empty first entry that GetCards' leading comma produces, so
		// index must point past it.
		lastCard.InitValue (Int32.Parse(vals [index]), this, (CardType) cardType);

		cards.Add (lastCard);

		// The method recurses with the next indices until the list reaches limit. Earlier cards
		// are pushed, and only the final one loaded keeps its collider disabled.
		if (cards.Count < limit) {
			PushCard (lastCard);
			LoadCard (cardPrefab, vals, index + 1, types, typeIndex + 1);
		} else {
			post.GetComponent<BoxCollider2D> ().enabled = false;
		}
	}

	/*////////////////////////*/
	/*Clear Cards*/
	/*////////////////////////*/
	public void ClearCardsList(){
		cards.Clear ();
	}
	/*////////////////////////*/

	/*////////////////////////*/
	/*Discard Card*/
	/*////////////////////////*/
	public Transform Discard(){
		return cards [0].transform;
	}
	/*////////////////////////*/

	/*////////////////////////*/
	/*Gettrs*/
	/*////////////////////////*/
	public int GetCardValue(){
		if (lastCard != null) {
			return lastCard.value;
		} else {
			return 1;
		}
	}

	public Card GetNextCard(){
		// A deck with fewer than two cards reports no next card.
		if (cards == null || cards.Count < 2) {
			return null;
		} else {
			return cards [0];
		}
	}

	public string GetCards(){
		if (cards.Count > 0) {
			string temp = string.Empty;
			for (int i = 0; i < cards.Count; i++) {
				// Each value gets a leading comma, so values 2 and 4 give ",2,4"; an empty deck
				// gives "1".
				temp = temp + "," + cards [i].value;
			}
			return temp;
		} else {
			return "1";
		}
	}

	public string GetCardTypes()
	{
		if (cards.Count > 0) {
			string temp = string.Empty;
			for (int i = 0; i < cards.Count; i++) {
				temp = temp + "," + ((int)cards [i].Type);
			}
			return temp;
		} else {
			return ",-1,-1";
		}
	}
	/*////////////////////////*/
}
