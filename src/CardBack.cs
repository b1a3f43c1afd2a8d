/*
 * Plays a removed card's back-face explosion and then swaps the card for the current theme's
 * explosion prefab. StartExplode sets the sorting order, stores the explosion color, tints the
 * back with the theme's card-back color and fires the Animator's "Explode" trigger. RemoveCard or
 * RemoveCard2048 then spawn the explosion, hand it explodeCol and destroy this object. explodeCol
 * is the state shared between the two steps, so StartExplode or SetExplodeColor must run first or
 * it keeps its default value.
 */
using UnityEngine;

public class CardBack : MonoBehaviour
{
	/*////////////////////////*/
	/*Local*/
	/*////////////////////////*/
	public SpriteRenderer cardBackSprite;
	public SpriteRenderer[] logo;
	[HideInInspector]
	public Color explodeCol;

	private Animator anim;
	private SpriteRenderer body;
	/*////////////////////////*/

	/*////////////////////////*/
	/*Start Explode*/
	/*////////////////////////*/
	public void StartExplode(int order, Color eCol)
	{
		anim = GetComponent<Animator> ();

		SetOrder (order);
		explodeCol = eCol;

		Theme theme = Global.instance.themes.GetCurrentTheme (); 
		cardBackSprite.color = theme.CardBackColor;
		anim.SetTrigger ("Explode");
	}

	public void SetExplodeColor(Color color){
		explodeCol = color;
	}

	public void SetOrder(int order){
		body = GetComponent<SpriteRenderer> ();
		body.sortingOrder = order;

		foreach(SpriteRenderer sprite in logo){
			// Logos sit one sorting step above the body so they draw over it, e.g. order 5 puts
			// the logos at 6.
			sprite.sortingOrder = order + 1;
		}
	}

	public void RemoveCard(){
		Theme theme = Global.instance.themes.GetCurrentTheme (); 

		GameObject explosion = Instantiate (theme.CardExplosion, transform.position, Quaternion.identity);
		Explosion explosionScript = explosion.GetComponent<Explosion> ();

		if (explosionScript != null)
			explosion.GetComponent<Explosion> ().Explode (explodeCol, false);

		Destroy(gameObject);
	}

	public void RemoveCard2048(){
		Theme theme = Global.instance.themes.GetCurrentTheme (); 

		bool mergeOnguiWithVisual = GameManager.instance.VFX2048MergeWithScore;

		GameObject post = Instantiate (theme.CardExplosion, transform.position, Quaternion.identity);
		post.GetComponent<Explosion> ().Explode (explodeCol, mergeOnguiWithVisual);

		// With the flag off, the multiplier animation is started directly from here.
		if (!mergeOnguiWithVisual)
			GameManager.instance.AnimateMultiplier ();
		
		Destroy (gameObject);
	}
}
