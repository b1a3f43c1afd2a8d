/*
 * Drives one card of a column-stacking merge game. The card holds an exponent value that is shown
 * as a power of two and drawn from the current theme. A drop onto another card is resolved either
 * as a merge or as a stack placement. In a merge, the calling card moves onto its target and plays
 * animator states; the grown card then calls CheckMergeAbove, which repeats the merge test against
 * the card it rests on, with a rising multiplier and animation speed. Cards are linked through
 * cardAbove, and they share per-column state through GameManager's lockCards, slots and ColumnSize
 * arrays. Once a value passes 10, the card goes to PopupManager, and Visualize2048 runs a DOTween
 * flip-and-zoom that ends in FlipCard2048.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Type decides which theme icon UpdateValue shows and how IncrementValue and CheckMergeCard treat
/// a merge; Wild matches any value and Bomby clears a column instead of merging.
/// </summary>
public enum CardType { Undo, Wild, Normal, Rocky, Bomby, Diamond }

public class Card : MonoBehaviour
{
    public float cardSpeed;
    public CardType Type;

    [Tooltip("Where to move the cards when putting them on top")]
    public Vector3 attachOffset;
    [Tooltip("What size to shrink the box to, used so that you need to have most of the card over another to place down")]
    public Vector2 boxSize;

    /// <summary>
    /// Stored as an exponent: 3 is displayed as 8 and scores TrueValue() of baseNumber to that
    /// power. Values of 0 or below skip all drawing in UpdateValue.
    /// </summary>
    public int value = 1;

    [Header("Animation Controls")]
    [Tooltip("How much the increase the anim speed for each card merged, note, some animations are longer and will not show too much change")]
    public float animSpeedUp = 0.4f;

    [Header("Explosion Controls")]
    public bool enableExplode = true;
    [Tooltip("How long to wait between each card when doing a Column clear")]
    public float clearWaitTime = 0.5f;

    [Header("Coding values, do not modify")]
    public ContactFilter2D collideLayers;
    public int baseNumber = 2;

    /// <summary>
    /// Base sorting order of the body renderer; ChangeOrder stores the given order plus 3, and the
    /// border and text are layered above it.
    /// </summary>
    public int order = 0;
    /// <summary>
    /// Position of this card within its column; SetColumnIndex mirrors it into
    /// GameManager.ColumnSize.
    /// </summary>
    public int Index = 0;
    /// <summary>
    /// Column index into GameManager's per-column arrays, or -1 while the card is not in a column;
    /// -1 also suppresses the hover glow.
    /// </summary>
    public int column = -1;

    [HideInInspector]
    public int multiplier = 1;

    /// <summary>
    /// Set by the card merging into this one, so that a Wild receiving card can take on that card's
    /// type in IncrementValue.
    /// </summary>
    public CardType MergingCardType = CardType.Normal;

    public SpriteRenderer cardDropGlow;
    public GameObject cardBack;
    public SpriteRenderer WildCardSprite;
    public SpriteRenderer PowerUpIcon;

    [HideInInspector]
    public bool activated = false;

    [HideInInspector]
    public Card cardAbove;

    public Deck spawnDeck;

    public SpriteRenderer body;
    public SpriteRenderer border;
    public TextMesh text;

    /// <summary>
    /// Target recorded in CheckMergeCard for PassToCardAbove, which tells it to shrink before this
    /// card is destroyed.
    /// </summary>
    Card passCard;

    int loseOrder = -10;

	/// <summary>
	/// Rest position that Reset snaps back to and Lerper moves toward; the placement and merge
	/// paths overwrite it.
	/// </summary>
	Vector3 defaultPosition;
    Animator anim;

    [Header("2048 Visualization")]
    public int Flips = 2;
    public float FlipTime = 1.0f;
    public float ZoomScale = 2.0f;
    public float ExplosionDelay = 1.0f;

    public bool isDragged = false;

    CurrencyManager m_currencyManager;

    void Awake()
    {
        // Captures the local position first, although later writes use world positions.
        defaultPosition = transform.localPosition;
        anim = GetComponent<Animator>();
    }

    void Start()
    {
        // GetManagers
        m_currencyManager = Global.instance.currencyManager;

        // Redraws whatever value was set in the inspector, after the managers are available.
        SetValue(value);
    }

    public void InitValue(int v, Deck d, CardType type = CardType.Normal)
    {
        // The name shows the displayed value, e.g. v = 3 gives "Card 8".
        gameObject.name = "Card " + Mathf.Pow(2, v).ToString();
        anim = GetComponent<Animator>();
        Type = type;
        SetValue(v);
        spawnDeck = d;
    }

    public void SetValue(int v)
    {
        value = v;
        UpdateValue();
        // Each value change also copies GameManager's current loseOrder.
        loseOrder = GameManager.instance.loseOrder;
    }

    /// <summary>
    /// Draws new random values up to 10 times to get one that differs from the current value; if
    /// every draw matches, the card keeps the same value.
    /// </summary>
    public void RefreshCard()
    {
        int newRandom;
        int tryToRefresh = 10;
        do
        {
            newRandom = GameManager.GetRandomCardValue();
            tryToRefresh--;
        } while (value == newRandom && tryToRefresh > 0);

        SetValue(newRandom);
    }

    public void SpawnFlip()
    {
        anim.Play("Card Flip Spawn");
    }

    public void SpawnDeckReset()
    {
        ResetAnim();
        if (spawnDeck != null)
        {
            spawnDeck.Reset();
        }
    }

    /// <summary>
    /// Sets the global animation flag before the move-up state, so the flag stays set until the
    /// merge chain ends in CheckMergeAbove or CheckMergeCard.
    /// </summary>
    public void StartMerge()
    {
        GameManager.instance.AnimationInProgress = true;
        anim.Play("Card Move Up");
    }

    /// <summary>
    /// Shrinks the merge target and then destroys this card; passCard must already have been set by
    /// CheckMergeCard.
    /// </summary>
    public void PassToCardAbove()
    {
        passCard.Meld();
        RemoveCard();
    }

    public void Meld()
    {
        if (anim != null)
        {
            anim.Play("Card Shrink");
        }
    }

    /// <summary>
    /// Raises the value and score through IncrementValue before playing the grow state.
    /// </summary>
    public void FinishMerge()
    {
        IncrementValue();
        anim.Play("Card Grow");
    }

    public void ResetAnim()
    {
        GameManager.instance.IsSpawnDeckAnimating = false;
        anim.Play("Card Idle");
    }

    /// <summary>
    /// Continues a merge chain down the stack. With multiplier 1 and animator speed 1, the next
    /// card gets multiplier 2 and speed 1.4 (with animSpeedUp 0.4), and this card goes back to 1
    /// and 1. With no card beneath, the column is unlocked and the game-over check runs. CheckFlip
    /// runs in either case.
    /// </summary>
    public void CheckMergeAbove()
    {
        if (cardAbove != null)
        {
            if (cardAbove.anim)
            {
                cardAbove.anim.speed = anim.speed + animSpeedUp;
            }
            cardAbove.multiplier = multiplier + 1;
            CheckMergeCard(cardAbove, false);
            multiplier = 1;
            if (anim)
            {
                anim.speed = 1f;
            }
        }
        else
        {
            GameManager.instance.lockCards[column] = false;
            GameManager.instance.AnimationInProgress = false;
            GameManager.instance.CheckGameOver();
        }
        CheckFlip();
    }

    public void GameOver()
    {
        StartFlipCard();
    }

    /// <summary>
    /// Above 10, the card beneath gets its collider back and loses its glow, and clearWaitTime is
    /// set to 0 so that any ClearRow started from this card does not wait.
    /// </summary>
    void CheckFlip()
    {
        if (value > 10)
        {
            if (cardAbove != null)
            {
				cardAbove.ReactivateBox();
				cardAbove.cardDropGlow.enabled = false;
			}
			clearWaitTime = 0;
            Singleton<PopupManager>.Instance.ShowVisual2048(this);
		}
    }

    /// <summary>
    /// Starts clearing the cards beneath, lifts this card to order 3, and locks the column. The
    /// Animator is disabled so that it cannot overwrite the tweened transform. The tween spins
    /// Flips full turns on Y while moving to the world origin and scaling by ZoomScale. On
    /// completion it snaps the pose, shakes for ExplosionDelay and then invokes FlipCard2048.
    /// </summary>
    public void Visualize2048()
    {
        if(cardAbove != null)
        {
            cardAbove.StartClearRow();
        }
        ChangeOrder(0);
        anim.enabled = false;
        GameManager.instance.lockCards[column] = true;
        transform.DORotate(new Vector3(0,Flips*360,0), FlipTime, RotateMode.FastBeyond360);
        transform.DOMove(Vector3.zero, FlipTime);
        transform.DOScale(transform.localScale.x * ZoomScale, FlipTime).OnComplete(()=> {
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            transform.DOShakeScale(ExplosionDelay, 0.1f, 2, 0, true);
            Invoke("FlipCard2048", ExplosionDelay);
        });
    }

    void StartFlipCard()
    {
        anim.Play("Card Flip");
    }

    /// <summary>
    /// Spawns an enlarged card back that explodes in this card's body colour and sort order. Above
    /// value 9, outside end-game, the column is unlocked and the multiplier raised before the card
    /// is destroyed.
    /// </summary>
    void FlipCard()
    {
        GameObject newFlip = Instantiate(cardBack, transform.position, Quaternion.identity);
        newFlip.transform.localScale = newFlip.transform.localScale * ZoomScale;
        CardBack cb = newFlip.GetComponent<CardBack>();
        cb.StartExplode(order, body.color);
		if (Global.instance != null)
		{
			Global.instance.vibration.Vibrate2048();
			Global.instance.sound.Merge2048();
		}
        if (value > 9 && !GameManager.instance.endGame)
        {
            GameManager.instance.lockCards[column] = false;
            GameManager.instance.IncrementMultiplier();
        }
        RemoveCard();
    }

    void FlipCard2048()
    {
        // Get Diamonds on 2048
        if(Global.UseAB(PlayerCohorts.InGameCurrency) || Global.UseAB(PlayerCohorts.ChallengesAndRewards))
        {
            m_currencyManager.GainDiamonds(m_currencyManager.m_diamondsOn2048);
            m_currencyManager.DiamondsVFX(m_currencyManager.m_diamondObj,m_currencyManager.m_diamondsOn2048, transform.position, m_currencyManager.m_transInGameScore.transform, false);
        }

        // The spawned card back copies this card's colour, order and current (zoomed) scale before
        // its own removal runs.
        GameObject newFlip = Instantiate(cardBack, transform.position, Quaternion.identity);
        CardBack cb = newFlip.GetComponent<CardBack>();
        cb.SetExplodeColor(body.color);
        cb.SetOrder(order);
        cb.transform.localScale = transform.localScale;
        cb.RemoveCard2048();
        if (Global.instance != null)
        {
            Global.instance.vibration.Vibrate2048();
            Global.instance.sound.Merge2048();
        }
        if (value > 9 && !GameManager.instance.endGame)
        {
            GameManager.instance.lockCards[column] = false;
            // The multiplier is raised here only when GameManager's VFX2048MergeWithScore is set,
            // unlike FlipCard.
            if(GameManager.instance.VFX2048MergeWithScore)
                GameManager.instance.IncrementMultiplier();
        }
        // Passing true notifies PopupManager before the destroy.
        RemoveCard(true);
    }

    public void StartClearRow()
    {
        StartCoroutine(ClearRow());
    }

    /// <summary>
    /// Walks down the stack one card per clearWaitTime. A card with an Animator flips and passes
    /// the clear on to its cardAbove; a card without one (such as a slot) only re-enables its
    /// collider and drops its glow, which ends the cascade.
    /// </summary>
    IEnumerator ClearRow()
    {
        yield return new WaitForSeconds(clearWaitTime);
        if (anim)
        {
            StartFlipCard();
            cardAbove.StartClearRow();
        }
        else
        {
            ReactivateBox();
            cardDropGlow.enabled = false;
        }
    }

    /// <summary>
    /// A multiplier above 1 spawns its marker first. The score uses the new value: value 4 with
    /// multiplier 2 becomes 5 and adds 32 × 2 = 64. At 12 or more, score, type and visuals are left
    /// unchanged.
    /// </summary>
    public void IncrementValue()
    {
        if(multiplier > 1)
        {
            GameManager.instance.SpawnMultiplier(multiplier, transform.position);
        }

        value++;

        if (value < 12)
        {
            GameManager.CheckHighestValue(value);
            GameManager.instance.ChangeScore(TrueValue() * multiplier);
            // Undo and Diamond effects are used up by a merge, so the result becomes Normal; a
            // Wild result takes the merging card's type instead.
            if (Type == CardType.Undo || MergingCardType == CardType.Undo || Type == CardType.Diamond || MergingCardType == CardType.Diamond)
            {
                Type = CardType.Normal;
            }
            if (Type == CardType.Wild)
            {
                Type = MergingCardType;
            }
            UpdateValue();
            ReactivateBox();
        }
    }

    public void UpdateTheme()
    {
        // Update the theme with the stored theme data
        Theme theme = Global.instance.themes.GetCurrentTheme();
        Theme dTheme = Global.instance.themes.GetDefaultTheme();
        if (border != null)
        {
            border.sprite = theme.CardBorderSprite;
            border.color = theme.CardBorderColor[0];
            // A per-value border colour is used only when the list has one entry per card value;
            // value 3 reads index 2. Otherwise every card uses entry 0.
            if(theme.CardBorderColor.Count == Global.cardsInDeck)
            {
                // Set a different color gradient if avaliable
                if (value > 0)
                {
                    border.color = theme.CardBorderColor[value - 1];
                }
            }
        }
        if (text != null)
        {
            if (theme.UseCustomFont)
            {
                text.font = theme.font;
                text.GetComponent<Renderer>().material = theme.font.material;
                text.color = theme.cardFontColor[0];
                if (theme.cardFontColor.Count == Global.cardsInDeck)
                {
                    if (value > 0)
                    {
                        text.color = theme.cardFontColor[value - 1];
                    }
                }
            }
            else
            {
                // Without a custom font, the default theme's font and its first font colour are
                // used.
                text.font = dTheme.font;
                text.GetComponent<Renderer>().material = dTheme.font.material;
                text.color = dTheme.cardFontColor[0];
            }
        }
        // SecondaryColor is the glow colour unless the theme supplies custom glows, which differ
        // for open slots (objects with a CardSlot) and for cards.
        cardDropGlow.color = theme.SecondaryColor;
        if (theme.UseCustomOuterglow)
        {
            if (GetComponent<CardSlot>())
            {
                cardDropGlow.color = theme.OpenSlotGlowColor;
                cardDropGlow.sprite = theme.OpenSlotGlowSprite;
            }
            else
            {
                cardDropGlow.color = theme.CardGlowColor;
                cardDropGlow.sprite = theme.CardGlowSprite;
            }
        }
    }

    /// <summary>
    /// Redraws the card from the current theme. A Wild card shows the wild icon with blank text.
    /// Otherwise colours and sprites are indexed by value - 1, and custom sprites force a white
    /// tint so the sprite is shown uncoloured.
    /// </summary>
    public void UpdateValue()
    {
        Theme theme = Global.instance.themes.GetCurrentTheme();
        if (value > 0)
        {
            if (Type == CardType.Wild)
            {
                body.sprite = theme.WildIcon;
                body.color = Color.white;
				text.text = " ";
			}
            else
            {
                int index = value - 1;
                body.color = theme.CardColors[index];
                body.sprite = theme.CardBody;
                if (theme.UseCustomSprites)
                {
                    body.sprite = theme.CardSprites[index];
                    body.color = Color.white;
                }
                else if (theme.UseCustomColors)
                {
                    body.color = theme.CardColors[index];
                }

                if (theme.UseCustomFont && theme.cardFontColor.Count == Global.cardsInDeck)
                {
                    text.color = theme.cardFontColor[value-1];
                }

                // The text shows 2 to the power of value whatever baseNumber is; the
                // ChineseNumbers cohort converts the same integer through
                // ChineseNumbers.GetString.
                float realValue = Mathf.Pow(2, value);
                if(Global.UseAB("ChineseNumbers"))
                {
                    text.text = ChineseNumbers.GetString((int)realValue);
                }
                else
                {
                    text.text = realValue.ToString();
                }
			}
            // Each type sets the power-up icon, and Normal clears it; a Wild card keeps whichever
            // icon it already had.
            if(Type == CardType.Normal)
            {
                PowerUpIcon.sprite = null;
            }
            if(Type == CardType.Undo)
            {
                PowerUpIcon.sprite = theme.UndoIcon;
            }
            if(Type == CardType.Rocky)
            {
                PowerUpIcon.sprite = theme.RockyIcon;
            }
            if(Type == CardType.Bomby)
            {
                PowerUpIcon.sprite = theme.BombyIcon;
            }
            if(Type == CardType.Diamond)
            {
                PowerUpIcon.sprite = theme.DiamondIcon;
            }
        }
	}

    /// <summary>
    /// Resolves this card landing on card. A merge happens on equal values, when the target is
    /// Wild, or when this card is Wild and the target has a positive value, so a Wild dropped on an
    /// empty slot (value 0) is placed instead.
    /// </summary>
    public void CheckMergeCard(Card card, bool animate)
    {
		if (card.value == value || card.Type == CardType.Wild || (Type == CardType.Wild && card.value > 0))
        {
			if (Global.instance != null)
			{
				Global.instance.vibration.VibrateMerge();
			}
			if (card.value == value)
			{
				Global.instance.sound.MergeDefault();
				Debug.Log("Played Card");
			}
            if(card.Type == CardType.Undo || Type == CardType.Undo)
            {
                Singleton<LevelSystem>.Instance.UndoSpawned = false;
                GameManager.instance.AddUndo();
            }
            if (card.Type == CardType.Wild)
            {
                // A Wild target copies this card's value so that the merge grows from it.
                card.value = value;
            }
            if (Type == CardType.Wild || card.Type == CardType.Wild)
            {
                Global.instance.sound.MergeWildCard();
            }

            // We got a Diamond, get Diamonds
            if (Type == CardType.Diamond || card.Type == CardType.Diamond)
            {
                m_currencyManager.GainDiamonds(m_currencyManager.m_diamondsOnDiamondCard);
                m_currencyManager.DiamondsVFX(m_currencyManager.m_diamondObj, m_currencyManager.m_diamondsOnDiamondCard, transform.position, m_currencyManager.m_transInGameScore.transform, false);
            }

            Theme theme = Global.instance.themes.GetCurrentTheme();
            // The colour is chosen before the branch so that both explosion kinds use this card's
            // value colour; value must be at least 1 here.
            Color color = theme.CardColors[value - 1];
            // A bomb merge takes the target's column if this card has none, spawns the explosion
            // 40 units along negative z from the bomb card, and hands the column to
            // GameManager.BombColumn instead of starting the merge animation.
            if (Type == CardType.Bomby || card.Type == CardType.Bomby)
            {
                if (column < 0)
                {
                    column = card.column;
                }
                transform.position = card.transform.position;
                if (GameManager.instance.PowerUpExplosions)
                {
                    Transform trans = Type == CardType.Bomby ? transform : card.transform;
                    GameObject newExplo = Instantiate(theme.BombExplosion, trans.position + Vector3.back * 40, Quaternion.identity);
                    Explosion expl = newExplo.GetComponent<Explosion>();
                    if (expl != null)
                    {
                        expl.Explode(color, false);
                    }
                }
                Global.instance.sound.BombSound();
                GameManager.instance.BombColumn(card.column);
            }
            else
            {
                // Records the target for PassToCardAbove and re-enables the collider of the card
                // this one sat on, then moves onto the target and starts the merge animation.
                passCard = card;
                ReactivateAboveBox();
                transform.position = card.transform.position;
                card.MergingCardType = Type;

                // Create explosions
                if (GameManager.instance.PowerUpExplosions)
                {
                    if(Type == CardType.Wild || card.Type == CardType.Wild)
                    {
                        GameObject newExplo = Instantiate(theme.WildCardExplosion, transform.position, Quaternion.identity);
                        Explosion expl = newExplo.GetComponent<Explosion>();
                        if (expl != null)
                        {
                            expl.Explode(color, false);
                        }
                    }
                }
                // The ordinary merge burst is skipped when this card is Wild or Bomby.
                if(GameManager.instance.MergeExplosions && Type != CardType.Wild && Type != CardType.Bomby)
                {
                    GameObject newExplo = Instantiate(theme.CardExplosion, transform.position, Quaternion.identity);
                    Explosion expl = newExplo.GetComponent<Explosion>();
                    if (expl != null)
                    {
                        expl.Explode(color, false);
                    }
                }

                StartMerge();
            }
            defaultPosition = card.defaultPosition;
        }
        else
        {
            // In a placement, this card sits on top of card, so the target's collider is switched
            // off to leave this card as the column's drop target.
            ReactivateAboveBox();
            // Placed card on another one
            cardAbove = card;
            card.DeactivateBox();
            if(cardAbove.tag != "Discard")
            {
				// Place on another card
				if (Global.instance != null)
				{
					Global.instance.vibration.VibrateNoMerge();
                    Global.instance.sound.NoMerge();
				}
                // Stacking onto a card puts this one 3 orders higher (target order 5 gives 8),
                // gives it the next column index and the shrunk collider, and makes it the
                // column's slot.
                UpdateOrder(card.order);
                column = card.column;
                SetColumnIndex(card.Index + 1);
				GetComponent<BoxCollider2D>().size = boxSize;
				GameManager.instance.slots[column] = transform;
			}
            else
            {
                // A card placed on the discard pile takes index 1 and order 0.
                SetColumnIndex(1);
                ChangeOrder(-3);
            }

            // The resting spot is the target's position plus the target's attachOffset, which
            // stacks each card at a fixed step.
            transform.position = card.transform.position + card.attachOffset;
			defaultPosition = transform.position;
            multiplier = 1;

            GameManager.instance.lockCards[column] = false;
            GameManager.instance.AnimationInProgress = false;
            GameManager.instance.CheckGameOver();

            if (animate)
            {
                anim.SetTrigger("Place");
            }
        }
    }

    /// <summary>
    /// A card with no column (-1) leaves Index and ColumnSize unchanged.
    /// </summary>
    public void SetColumnIndex(int index)
    {
        if(column < 0)
        {
            return;
        }
        Index = index;
        GameManager.instance.ColumnSize[column] = Index;
    }

    public void UpdateOrder(int o)
    {
        ChangeOrder(o);
    }

    /// <summary>
    /// Layers the parts: the body at o + 3, the border one above, and the text, icon and glow two
    /// above, so o = 0 gives 3, 4 and 5.
    /// </summary>
    public void ChangeOrder(int o)
    {
        order = o + 3;
        body.sortingOrder = order;
        border.sortingOrder = order + 1;
        text.GetComponent<MeshRenderer>().sortingOrder = order + 2;
        PowerUpIcon.sortingOrder = order + 2;
        cardDropGlow.sortingOrder = order + 2;
    }

    public void Activate()
    {
        activated = true;
        this.gameObject.layer = 8;
    }

    /// <summary>
    /// Returns a released card to its rest position. The card it sits on loses its glow, and it has
    /// its collider turned off unless the Dalmevan cohort check returns Cards2.
    /// </summary>
    public void Reset()
    {
        transform.position = defaultPosition;
        activated = false;
        cardDropGlow.enabled = false;
        if (cardAbove)
        {
            if(!Global.instance.enableDalmevanAB || DalmevanSauce.GetPlayerCohort() != "Cards2")
            {
                cardAbove.DeactivateBox();
            }
            cardAbove.cardDropGlow.enabled = false;
        }
    }

    public Deck GetSpawnDeck()
    {
        return spawnDeck;
    }

    public void DeactivateBox()
    {
        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<BoxCollider2D>().size = boxSize;
    }

    /// <summary>
    /// Re-enabling the collider also makes this card GameManager's slot for its column, so column
    /// must be valid here.
    /// </summary>
    public void ReactivateBox()
    {
        GetComponent<BoxCollider2D>().enabled = true;
        GameManager.instance.slots[column] = transform;
    }

    public void ReactivateAboveBox()
    {
        if(cardAbove != null)
        {
            cardAbove.ReactivateBox();
        }
    }

    /// <summary>
    /// baseNumber 2 and value 5 give 32; this value feeds the score in IncrementValue.
    /// </summary>
    public int TrueValue()
    {
        return (int)Mathf.Pow(baseNumber, value);
    }

    /// <summary>
    /// Shifts the rest position and starts a coroutine toward it. Each coroutine reads the shared
    /// field, so overlapping calls all steer to the latest target.
    /// </summary>
    public void Translate(Vector3 dir)
    {
        defaultPosition = defaultPosition + dir;
        StartCoroutine(Lerper(defaultPosition));
    }

    /// <summary>
    /// Each frame covers deltaTime × cardSpeed of the remaining distance, giving an easing
    /// approach. Movement pauses while the card is dragged, but the loop keeps running until the
    /// distance reaches float.Epsilon.
    /// </summary>
    IEnumerator Lerper(Vector3 targetPosition)
    {
        defaultPosition = targetPosition;
        while (Vector3.Distance(this.transform.position, defaultPosition) > float.Epsilon)
        {
            if (!isDragged)
            {
                this.transform.position = Vector3.Lerp(this.transform.position, defaultPosition, Time.deltaTime * cardSpeed);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public Vector3 GetDefaultPosition()
    {
        return defaultPosition;
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        // Only cards in a column glow and give feedback when something touches them.
        if (column != -1)
        {
            cardDropGlow.enabled = true;
            if (Global.instance != null)
            {
                Global.instance.vibration.VibrateOuterGlow();
                Global.instance.sound.OuterGlow();
            }
        }
    }

    public void DisableGlow()
    {
        cardDropGlow.enabled = false;
    }

    void OnCollisionExit2D(Collision2D col)
    {
        cardDropGlow.enabled = false;
    }

    /// <summary>
    /// Only the 2048 path passes true, so PopupManager learns of the card before it is destroyed.
    /// </summary>
    void RemoveCard(bool visual2048 = false)
    {
        if(visual2048)
        {
            Singleton<PopupManager>.Instance.OnComplete(this);
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Recursion runs through cardAbove and appends each card's value after the chain's string. The
    /// last card in the chain returns an empty string, so its own value is left out: bottom 3,
    /// middle 5, top 2 gives ",5,3".
    /// </summary>
    public string CollectColumn()
    {
        string info = string.Empty;
        if(cardAbove != null)
        {
            info = cardAbove.CollectColumn() + ',' + value;
        }
        return info;
    }

    /// <summary>
    /// Builds the same chain as CollectColumn, but with each card's Type as an integer.
    /// </summary>
    public string CollectColumnTypes()
    {
        string info = string.Empty;
        if(cardAbove != null)
        {
            info = cardAbove.CollectColumnTypes() + ',' + (int)Type;
        }
        return info;
    }
}
