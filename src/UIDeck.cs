/*
 * Builds the battle hand's on-screen card slots, one attack slot per m_attackCardPoint entry and
 * one enchant slot per m_enchantCardPoint entry, and keeps them in step with Work.handAttack and
 * Work.handEnchant through their clear, draw and drop events. A touch that starts on a filled slot
 * picks a card and may begin a drag. An accepted drop reports the card's serial number to the
 * callback given to SetAttackCallback or SetEnchantCallback, then drops the card from its hand.
 * Each frame Update merges the lock objects, the phase lock, control ownership and the recast
 * timer into one card lock and pushes it to every slot when it changes. Confused cards (buff id 7)
 * are reached through shuffled index tables, so touching one slot can pick up another slot's card.
 * Battle events are subscribed in Start and released in OnDestroy, while touch events follow
 * OnEnable and OnDisable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIDeck : MonoBehaviour
{
    /// <summary>
    /// Layout whose transform height anchors the touch threshold and which plays the turn banners
    /// in OnPhaseChanged.
    /// </summary>
    [SerializeField] LWFObjectEx m_layout;
    Transform m_layoutTrans;

    [SerializeField] UIControl m_control;

	[Header ("コマンド関連")]
    [SerializeField] Vector2[] m_attackCardPoint;
    [SerializeField] float m_attackCardDepth;
    [SerializeField] Vector2[] m_enchantCardPoint;
    [SerializeField] float m_enchantCardDepth;
    [SerializeField] Transform m_cardParent;
    [SerializeField] GameObject m_attackCardPrefab;
    [SerializeField] GameObject m_enchantCardPrefab;
    [SerializeField] LWFObjectEx m_autoPlay;

    UICommandAttack[]		m_attackCard;
    UICommandSkill[]		m_enchantCard;
    /// <summary>
    /// Per slot index, the slot whose card a touch there really picks up, or -1 for no redirect;
    /// rebuilt by SetRandom and patched when a card is used.
    /// </summary>
    int[]					m_attackRandom;
    int[]					m_enchantRandom;

    UICommandAttack			m_pickAttack;
    UICommandSkill			m_pickEnchant;

	/// <summary>
	/// Lock and Unlock register objects here; Update reads its isLocked each frame.
	/// </summary>
	LockObject				m_externalLock;
	/// <summary>
	/// True in every phase except PLAYER, set by OnPhaseChanged.
	/// </summary>
	bool					m_internalLock;
    /// <summary>
    /// Merged lock from the last Update, compared frame to frame so slot locks are pushed only on a
    /// change.
    /// </summary>
    bool                    m_cardLock;

    /// <summary>
    /// Seconds left before the cards unlock; set by Recast and counted down to zero in Update.
    /// </summary>
    float					m_recastTime;

    System.Action<int>      m_attackCallback;
    System.Action<int>      m_enchantCallback;

    [Header ("配布演出")]
    [SerializeField] float     m_appearStep;
    [SerializeField] float     m_appearScale;
    [SerializeField] float     m_appearTime;
    /// <summary>
    /// Height above the layout's position below which a touch start counts as touching this deck;
    /// also drawn as a gizmo line.
    /// </summary>
    [SerializeField] float     m_attackCardThreshold;
    [SerializeField] LWFObjectEx m_armsEmission;
    /// <summary>
    /// Counts draw runs since the last enemy phase; the arms emission plays only when it is zero.
    /// </summary>
    int m_armsDrawCounter;

    [Header ("その他")]
    [SerializeField] UIArmsView m_armsView;

    UIMenu m_menu;
    [SerializeField]
    bool m_isTutorial;

    // Use this for initialization
    void Awake()
    {
        // Created here, before Start runs, so Lock and Unlock calls made before this deck's Start
        // have a lock to go into.
        m_layoutTrans = m_layout.transform;
        m_externalLock = new LockObject();
        m_menu = GetComponent<UIMenu>();
    }

    void Start()
    {
        // 攻撃カードの生成 //
        m_attackCard = new UICommandAttack[m_attackCardPoint.Length];
        m_attackRandom = new int[m_attackCardPoint.Length];
        for (int i = 0; i < m_attackCardPoint.Length; i++)
        {
            // Each slot sits at the parent position plus its 2D offset, with the shared depth
            // added to z; the same point is stored as the slot's base point.
            Vector3 pos = m_cardParent.position;
            pos.x += m_attackCardPoint[i].x;
            pos.y += m_attackCardPoint[i].y;
            pos.z += m_attackCardDepth;
            m_attackCard[i] = Utility.Instantiate<UICommandAttack>(m_attackCardPrefab);
            m_attackCard[i].transform.parent = m_cardParent;
            m_attackCard[i].transform.position = pos;
            m_attackCard[i].Init(m_control);
            m_attackCard[i].SetBasePoint(pos);
            // -1 means a touch on this slot is not redirected.
            m_attackRandom[i] = -1;
        }

        m_enchantCard = new UICommandSkill[m_enchantCardPoint.Length];
        m_enchantRandom = new int[m_enchantCardPoint.Length];
        for (int i = 0; i < m_enchantCardPoint.Length; i++)
        {
            Vector3 pos = m_cardParent.position;
            pos.x += m_enchantCardPoint[i].x;
            pos.y += m_enchantCardPoint[i].y;
            pos.z += m_enchantCardDepth;
            m_enchantCard[i] = Utility.Instantiate<UICommandSkill>(m_enchantCardPrefab);
            m_enchantCard[i].transform.parent = m_cardParent;
            m_enchantCard[i].transform.position = pos;
            m_enchantCard[i].Init(m_control);
            m_enchantCard[i].SetBasePoint(pos);
            m_enchantRandom[i] = -1;
        }

        m_armsEmission.Load(m_armsEmission.lwfName, false);
        // When the emission ends, remove the handlers for arms_icn1 up to arms_icnN for N attack
        // slots, remove this handler too and hide the object until DrawAttackConcrete shows it
        // again.
        m_armsEmission.AddEventHandler("vanish", (m, b) =>
        {
            for (int i = 0; i < m_attackCard.Length; i++)
            {
                m_armsEmission.ClearMovieEventHandler("arms_icn" + (i + 1));
            }
            m_armsEmission.ClearEventHandler("vanish");
            m_armsEmission.gameObject.SetActive(false);
        });

        m_autoPlay.AddEventHandler("in_hit_btn_auto", (m,b) =>
        {
            // Hitting the auto-play indicator turns auto play off; the indicator's visibility
            // follows autoPlayChanged through OnAutoPlayChanged.
            Work.battleData.autoPlayFlag = false;
        });

        m_autoPlay.gameObject.SetActive (Work.battleData.autoPlayFlag);

        Work.handAttack.clear += OnHandAttackClear;
        Work.handAttack.draw += OnHandAttackDraw;
        Work.handAttack.drop += OnHandAttackDrop;

        Work.handEnchant.clear += OnHandEnchantClear;
        Work.handEnchant.draw += OnHandEnchantDraw;
        Work.handEnchant.drop += OnHandEnchantDrop;

        Work.battleData.phaseChanged += OnPhaseChanged;
        Work.battleData.stateChanged += OnStateChanged;
        Work.battleData.autoPlayChanged += OnAutoPlayChanged;

        // Run the handlers once by hand so the lock, banner and slots match a phase and hand that
        // were set before these subscriptions.
        OnPhaseChanged(Work.battleData.phase);
        OnHandAttackDraw();
        OnHandEnchantDraw();
    }
    void OnEnable()
    {
        // Touch handlers follow the enabled state, so a disabled deck ignores touches; disabling
        // also releases any UI touch claim.
        InputEvent.touchDown += TouchDown;
        InputEvent.touchUp += TouchUp;
    }
    void OnDisable()
    {
        InputEvent.touchDown -= TouchDown;
        InputEvent.touchUp -= TouchUp;
        Utility.UntouchUI(this);
    }
    void OnDestroy()
    {
        Work.battleData.autoPlayChanged -= OnAutoPlayChanged;
        Work.battleData.phaseChanged -= OnPhaseChanged;
        Work.battleData.stateChanged -= OnStateChanged;

        Work.handAttack.clear -= OnHandAttackClear;
        Work.handAttack.draw -= OnHandAttackDraw;
        Work.handAttack.drop -= OnHandAttackDrop;

        Work.handEnchant.clear -= OnHandEnchantClear;
        Work.handEnchant.draw -= OnHandEnchantDraw;
        Work.handEnchant.drop -= OnHandEnchantDrop;

        m_attackCallback = null;
        m_enchantCallback = null;
    }

    void Update()
    {
		// The recast timer never goes below zero.
		m_recastTime = Mathf.Max(0.0f, m_recastTime - Time.deltaTime);

        // In the tutorial the merged lock is not computed, so slot locks change only through the
        // lock methods such as attackCardLockUnit.
        if (!m_isTutorial)
        {
            bool islocked = m_cardLock;

            // Locked while any lock object is held, outside the player phase, while recasting, or
            // when a control exists without control; with no m_control that term is false.
            m_cardLock = m_externalLock.isLocked || m_internalLock || ((m_control) ? !m_control.hasControl : false) || m_recastTime > 0.0f;
            if (islocked != m_cardLock)
            {
                // Only on a change: set every slot's lock and drop both picks, so the arms view
                // clears and a card held when the lock engages is no longer the pick.
                Array.ForEach(m_attackCard, i => i.SetLock(m_cardLock));
                Array.ForEach(m_enchantCard, i => i.SetLock(m_cardLock));
                SetPickAttack(null);
                SetPickEnchant(null);
            }
        }

        if (InputEvent.IsTouchBegin)
        {
            // A touch that starts below the threshold line claims the UI for this deck through
            // Invoke with zero delay; the claim is released when the touch ends.
            Vector3 worldpos = UICamera.instance.ScreenToWorldPoint((Vector3)InputEvent.mousePosition);
			if (worldpos.y < m_layoutTrans.position.y + m_attackCardThreshold)
			{
				if(m_control == null || m_control.hasControl)
					Invoke("TouchUI", 0);
			}
		}
		else if (InputEvent.IsTouchEnded)
		{
			Utility.UntouchUI(this);
		}
	}

    void TouchUI()
    {
		Utility.TouchUI (this);
	}

    void OnDrawGizmosSelected()
    {
        // Editor aid: a horizontal line across the screen width at the threshold height Update
        // tests touches against.
        Transform trans = (m_layout) ? m_layout.transform : null;
        if (trans)
        {
            Vector3 pos = trans.position;
            pos.x = 0;
            pos.y += m_attackCardThreshold;
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(pos + Vector3.right * UIScreen.width, pos - Vector3.right * UIScreen.width);
        }
    }

    public void SetState()
    {
        // Resets every slot to Normal, rebuilds the confusion tables from the current buff ids and
        // refreshes the arms view.
        List<UICard> list = new List<UICard>(m_attackCard);
        list.AddRange(m_enchantCard);
        foreach (UICard card in list)
        {
            card.SetState(DeckState.Normal);
        }
        SetRandom();
        UpdateArmsView();
    }

    public void OnDeckStateChanged(DeckState state)
    {
        // Maps the deck state to the buff id written onto every card; any state not listed, Normal
        // included, gives 0.
        int buffid = 0;
        switch (state)
        {
            case DeckState.Ice: buffid = 3; break;
            case DeckState.Fire: buffid = 1; break;
            case DeckState.Dark: buffid = 2; break;
            case DeckState.Paralysis: buffid = 4; break;
            case DeckState.Confusion:
                buffid = 7;
                // SetState at the end rebuilds the tables again once every card carries id 7, so
                // confusion applies to the current hand.
                SetRandom();
                break;
        }
        List<UICard> list = new List<UICard>(m_attackCard);
        list.AddRange(m_enchantCard);
        foreach (UICard card in list)
        {
            // Empty slots have no data and are skipped.
            if (card.data != null)
                card.data.buff_id = buffid;
        }
        SetState();
    }

    public void AutoPlayerAttack()
    {
        // Takes the first usable attack card as fallback, then keeps scanning for one whose arms
        // type or attribute matches the player's last logged command and takes the first match.
        // Example: usable cards in slots 1 and 3, slot 3 matching, gives 3; with no match or no
        // log, 1. The fallback card itself is not compared against the log.
        int cardpoint = -1;
        CommandLogData log = Work.commandLog.GetLog(Work.myPlayer.userID);
        foreach (UICommandAttack card in m_attackCard)
        {
            if (card.data != null && !card.isStateLock())
            {
                if (cardpoint == -1)
                {
                    cardpoint = Array.IndexOf(m_attackCard, card);
                    continue;
                }
                if (log != null)
                {
                    if (log.armsType == card.data.armsType ||
                        log.attribute == card.data.attribute)
                    {
                        cardpoint = Array.IndexOf(m_attackCard, card);
                        break;
                    }
                }
            }
        }

        if (0 <= cardpoint)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_plyr_act_release", true, true, null);
            // Same table repair as DropAttackCard, then report and drop the chosen card; -1 means
            // no usable card, so nothing happens.
            int randomindex = Array.IndexOf(m_attackRandom, cardpoint);
            if (0 <= randomindex)
            {
                m_attackRandom[randomindex] = m_attackRandom[cardpoint];
                m_attackRandom[cardpoint] = -1;
            }
            if (m_attackCallback != null)
                m_attackCallback(m_attackCard[cardpoint].data.serialNo);

            Work.handAttack.Drop(m_attackCard[cardpoint].data);
        }
    }

    /// <summary>
    /// Ignored when the touch is on UI or a card is already picked, so only one card is held at a
    /// time.
    /// </summary>
    void TouchDown(InputEventData ev)
    {
        // UIをタッチしている //
        if (ev.touchUI || m_pickEnchant != null || m_pickAttack != null)
            return;

        DragCheck(ev.pos);
    }

    void TouchUp(InputEventData ev)
    {
        // An enchant card picked without starting a drag is released on touch up; a dragged one is
        // released by DropEnchantCard instead.
        if (m_pickEnchant != null && !m_pickEnchant.useSkill)
            SetPickEnchant(null);
    }

    void SetRandom()
    {
        // A slot enters the shuffle only when its card carries buff id 7; the others start at -1.
        // Example: three slots with 0 and 2 confused give [0,-1,2], which might shuffle to
        // [2,0,-1]: touching slot 0 grabs slot 2's card, slot 1 grabs slot 0's, slot 2 is not
        // redirected.
        for (int i = 0; i < m_attackRandom.Length; i++)
        {
            Card card = m_attackCard[i].data;
            m_attackRandom[i] = (card != null && card.buff_id == 7) ? i: -1;
        }
        for (int i = 0; i < m_enchantRandom.Length; i++)
        {
            Card card = m_enchantCard[i].data;
            m_enchantRandom[i] = (card != null && card.buff_id == 7) ? i : -1;
        }
        Shuffle(m_attackRandom);
        Shuffle(m_enchantRandom);
    }

    /// <summary>
    /// Swaps each position with a random position anywhere in the table, in place; -1 entries move
    /// as well.
    /// </summary>
    void Shuffle(int[] table)
    {
        int len = table.Length;
        for (int i = 0; i < len; i++)
        {
            int n = UnityEngine.Random.Range(0, len);
            int tmp = table[i];
            table[i] = table[n];
            table[n] = tmp;
        }
    }

    void DragCheck(Vector2 pos)
    {
        for (int i = 0; i < m_attackCard.Length; i++)
        {
            UICommandAttack card = m_attackCard[i];
            // The touched slot must be filled, draggable and under the finger; the card actually
            // dragged may belong to another slot through m_attackRandom.
            if (card.IsEmpty() || !card.canDrag || !card.Contains(pos)) continue;
            
            // ビンゴならそのカードが混乱していたらデータを入れ替える //
            if (0 <= m_attackRandom[i])
            {
                card = m_attackCard[m_attackRandom[i]];
            }
            SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_plyr_act_grab", true, true, null);

            // The drag reports its end to DropAttackCard.
            card.DragBegan(false, DropAttackCard);
            SetPickAttack(card);
            // Returning here skips the enchant loop, so an attack slot wins when both contain the
            // point.
            return;
        }

        for (int i = 0; i < m_enchantCard.Length; i++)
        {
            UICommandSkill card = m_enchantCard[i];
            // Unlike attack slots, a locked enchant slot is also skipped here.
            if (card.IsEmpty() || !card.canDrag || card.isLocked || !card.Contains(pos)) continue;

            if (0 <= m_enchantRandom[i])
            {
                card = m_enchantCard[m_enchantRandom[i]];
            }

            // Only a card whose skill can be used starts a drag; either way it becomes the pick,
            // which blocks further grabs until TouchUp or the drop clears it.
            if (card.useSkill)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_plyr_act_grab", true, true, null);

                card.DragBegan(false, DropEnchantCard);
            }

            SetPickEnchant(card);
            break;
        }
    }

    void OnPhaseChanged(BATTLE_PHASE phase)
    {
        // The internal lock is merged into the card lock on the next Update.
        m_internalLock = (phase != BATTLE_PHASE.PLAYER);

        string movie = string.Empty;
        switch (phase)
        {
            case BATTLE_PHASE.PLAYER:
                movie = "pc_turn";
                break;

			case BATTLE_PHASE.ENEMY:
			default:
                movie = "kyojin_turn";
                // Zeroing the counter makes the first draw of the next turn play the arms
                // emission.
                m_armsDrawCounter = 0;
                break;
        }
		if(!string.IsNullOrEmpty(movie))
		{
			m_layout.GotoAndPlayMovie("_root.edge_base_set", movie, false);
		}
	}
	void OnStateChanged(BATTLE_STATE state)
	{
	}

    void OnAutoPlayChanged(bool autoplay)
    {
        m_autoPlay.gameObject.SetActive(autoplay);
    }

    /// <summary>
    /// Every pick change refreshes the arms view.
    /// </summary>
    void SetPickAttack(UICommandAttack pickAttack)
    {
        m_pickAttack = pickAttack;
        UpdateArmsView();
    }

    void SetPickEnchant(UICommandSkill pickEnchant)
    {
        m_pickEnchant = pickEnchant;
        UpdateArmsView();
    }

    /// <summary>
    /// points must have at least as many entries as cards.
    /// </summary>
    void UpdateCardPoint(UICommandAttack[] cards, Transform[] points)
    {
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].MoveTo(points[i].position);
        }
    }

    void UpdateArmsView()
    {
        // An attack pick wins over an enchant pick; a pick whose buff id is 2, the id
        // OnDeckStateChanged gives Dark, gets no press callback. The callback reads the field when
        // pressed, so it shows whatever card is picked at that moment, and it stays on the card
        // until clearViewArms removes it.
        if (m_pickAttack && m_pickAttack.data.buff_id != 2)
        {
            m_pickAttack.pressCallback = () =>
            {
                m_armsView.SetEquip(m_pickAttack.equipData);
            };
        }
        else if (m_pickEnchant && m_pickEnchant.data.buff_id != 2)
        {
            m_pickEnchant.pressCallback = () =>
            {
                m_armsView.SetEquip(m_pickEnchant.equipData);
            };
        }
        else
        {
            // Reached with no pick or only Dark picks, so nothing is shown.
            m_armsView.Clear();
        }
    }

    void OnHandAttackClear(bool init)
    {
        foreach (UICommandAttack card in m_attackCard)
        {
            card.Clear();
        }
    }

    void OnHandAttackDraw()
    {
        // Restarting the named coroutine cancels a pending appear run; the new run recomputes
        // which cards lack a slot, so cards already placed are not placed twice.
        StopCoroutine("DrawAttackConcrete");
        StartCoroutine("DrawAttackConcrete");
    }

    /// <summary>
    /// Puts the cards the hand drew into the empty slots, one every m_appearStep seconds. The first
    /// draw of a player turn also plays the arms emission.
    /// </summary>
    System.Collections.IEnumerator DrawAttackConcrete()
    {
        // Post-increment: only the first run since the counter was zeroed shows the emission.
        if (m_armsDrawCounter++ == 0)
        {
            m_armsEmission.gameObject.SetActive(true);
            m_armsEmission.lwf.Init();
            m_armsEmission.lwf.rootMovie.Play();
        }
        foreach (Card card in NewCards(Work.handAttack, m_attackCard))
        {
            // The new-card list was taken once at the start of the run; each card fills the first
            // empty slot, and once none is left the rest are not shown.
            UICommandAttack slot = Array.Find(m_attackCard, i => i.IsEmpty());
            if (slot == null) break;
            slot.SetCard(card);
            slot.Appear(m_appearScale, m_appearTime);
            yield return new WaitForSeconds(m_appearStep);
        }
    }

    System.Collections.IEnumerator DrawEnchantConcrete()
    {
        // Same placement as DrawAttackConcrete, without the emission.
        foreach (Card card in NewCards(Work.handEnchant, m_enchantCard))
        {
            UICommandSkill slot = Array.Find(m_enchantCard, i => i.IsEmpty());
            if (slot == null) break;
            slot.SetCard(card);
            slot.Appear(m_appearScale, m_appearTime);
            yield return new WaitForSeconds(m_appearStep);
        }
    }

    /// <summary>
    /// The cards of the hand that no slot shows yet.
    /// </summary>
    static List<Card> NewCards(Hand hand, UICard[] slots)
    {
        // Slots are matched to cards by reference; the order follows hand.Inspect.
        List<Card> cards = new List<Card>();
        hand.Inspect(c => { if (Array.FindIndex(slots, i => i.data == c) < 0) cards.Add(c); });
        return cards;
    }

    void TraceMovie(LWFObjectEx layout, string movieName, Transform trans)
    {
        // On the movie event, the movie's position is converted to global coordinates through its
        // parent and trans is shown there with the y sign flipped.
        System.Action<LWF.Movie> handler = m =>
        {
            LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
            trans.gameObject.SetActive(true);
            Utility.SetLocalXY(trans, pos.x, -pos.y);
        };
        layout.AddMovieEventHandler(movieName, null, null, null, null, handler, null, null);
    }

    void OnHandAttackDrop(Card card)
	{
        // Only a slot showing this exact card is dropped; a card no slot shows is ignored.
        int i = Array.FindIndex(m_attackCard, i2 => i2.data == card);
        if (0 <= i)
        {
            m_attackCard[i].Drop();
        }
    }
    void DropAttackCard(UICommandAttack cardObj, bool isDrop, bool isFlicked)
    {
        // Ignores the end of a drag whose card is no longer the pick, such as one released when
        // the lock engaged.
        if (m_pickAttack != cardObj)
            return;

        // The pick is cleared before anything else, even when the drop is cancelled.
        SetPickAttack(null);
        Card card = cardObj.data;
        if (card == null)
        {
            Debug.LogWarning("AttackCardData is null");
            return ;
        }
        if (isDrop)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_plyr_act_release", true, true, null);
            int index = Array.IndexOf(m_attackCard, cardObj);
            if (0 <= index)
            {
                // Find the slot whose entry points at the used card, give it the used slot's own
                // entry, then clear the used slot's entry. Example: table [2,0,-1] and slot 2's
                // card used: slot 0 pointed at 2 and takes -1, giving [-1,0,-1].
                int randomindex = Array.IndexOf(m_attackRandom, index);
                if (0 <= randomindex)
                {
                    m_attackRandom[randomindex] = m_attackRandom[index];
                    m_attackRandom[index] = -1;
                }
            }

            // 実行命令 //
            if (m_attackCallback != null)
                m_attackCallback(card.serialNo);

            // The callback runs before the card leaves the hand.
            Work.handAttack.Drop(card);
        }
	}

    void OnHandEnchantClear(bool init)
    {
        foreach (UICommandSkill card in m_enchantCard)
        {
            card.Clear();
        }
    }

    void OnHandEnchantDraw()
    {
        StopCoroutine("DrawEnchantConcrete");
        StartCoroutine("DrawEnchantConcrete");
    }

    void OnHandEnchantDrop(Card card)
	{
        int i = Array.FindIndex(m_enchantCard, i2 => i2.data == card);
        if (0 <= i)
        {
            m_enchantCard[i].Drop();
        }
    }
    void DropEnchantCard(UICommandSkill cardObj, bool isDrop, bool isFlicked)
    {
        if (m_pickEnchant != cardObj)
            return;

        SetPickEnchant(null);
        Card card = cardObj.data;
        if (card == null)
        {
            Debug.LogWarning("EnchantCardData is null");
            return;
        }
        if (isDrop)
		{
            SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_plyr_act_release", true, true, null);
			int index = Array.IndexOf(m_enchantCard, cardObj);
			if(0 <= index)
			{
				// Same rewiring as for attack cards.
				int randomindex = Array.IndexOf(m_enchantRandom, index);
				if(0 <= randomindex)
				{
					m_enchantRandom[randomindex] = m_enchantRandom[index];
					m_enchantRandom[index] = -1;
				}
			}

            // Runs after the table rewiring and pick clearing; a card that cannot execute is
            // neither reported nor dropped.
            if (!cardObj.canExec)
                return;

            // 実行命令 //
            if (m_enchantCallback != null)
                m_enchantCallback(card.serialNo);

            Work.handEnchant.Drop(card);
        }
    }

    public void Lock (UnityEngine.Object lockObj)
    {
		// Takes effect on the next Update.
		m_externalLock.Lock(lockObj);
	}
	public void Unlock (UnityEngine.Object lockObj)
	{
		m_externalLock.Unlock(lockObj);
	}
	public void InpectLockObject(System.Action<UnityEngine.Object> func)
	{
		if (m_externalLock != null)
		{
			m_externalLock.Inspect(func);
		}
	}

    public bool isLocked
    {
        // Value from the last non-tutorial Update, not a live check.
        get { return (m_cardLock); }
    }
    public bool isInternalLocked
    {
        get { return (m_internalLock); }
    }

    /// <summary>
    /// カードのロックの状態を更新する
    /// </summary>
    public void UpdateDeckCardLock()
    {
        // Refreshes each slot from the current tension in the command log.
        Array.ForEach(m_attackCard, i => i.UpdateTension(Work.commandLog.tension, false, false));
        Array.ForEach(m_enchantCard, i => i.UpdateTension(Work.commandLog.tension, false, false));
    }

    /// <summary>
    /// デッキカードのテンションポイントを加算する
    /// </summary>
    /// <param name="tension"></param>
    public void AddDeckCardTension(int tension)
    {
        // Slots without a card are skipped.
        foreach(UICommandAttack attackCard in m_attackCard)
        {
            if (attackCard.data != null)
                attackCard.data.totaltension += tension;
        }

        foreach (UICommandSkill enchantCard in m_enchantCard)
        {
            if (enchantCard.data != null)
                enchantCard.data.totaltension += tension;
        }
    }

    /// <summary>
    /// デッキカードのテンションポイントをセットする
    /// </summary>
    /// <param name="tension"></param>
    public void SetDeckCardTension(int tension)
    {
        foreach (UICommandAttack attackCard in m_attackCard)
        {
            if (attackCard.data != null)
                attackCard.data.totaltension = tension;
        }

        foreach (UICommandSkill enchantCard in m_enchantCard)
        {
            if (enchantCard.data != null)
                enchantCard.data.totaltension = tension;
        }
    }

    /// <summary>
    /// 攻撃カードのロック
    /// </summary>
    /// <param name="point">配列オフセット</param>
    public void attackCardLockUnit(int point = -1)
    {
        // -1 means every slot; any other value indexes the array directly and must be in range.
        // Outside the tutorial, Update sets every slot's lock again whenever the merged lock
        // changes.
        if (point == -1)
            Array.ForEach(m_attackCard, i => i.SetLock(true));
        else
            m_attackCard[point].SetLock(true);
    }

    /// <summary>
    /// 攻撃カードのロックの解除
    /// </summary>
    /// <param name="point">配列オフセット</param>
    public void attackCardUnLockUnit(int point = -1)
    {
        if (point == -1)
            Array.ForEach(m_attackCard, i => i.SetLock(false));
        else
            m_attackCard[point].SetLock(false);
    }

    /// <summary>
    /// 魔法カードのロック
    /// </summary>
    /// <param name="point">配列オフセット</param>
    public void enchantCardLockUnit(int point = -1)
    {
        if (point == -1)
            Array.ForEach(m_enchantCard, i => i.SetLock(true));
        else
            m_enchantCard[point].SetLock(true);
    }

    /// <summary>
    /// 魔法カードのロックの解除
    /// </summary>
    /// <param name="point">配列オフセット</param>
    public void enchantCardUnLockUnit(int point = -1)
    {
        if (point == -1)
            Array.ForEach(m_enchantCard, i => i.SetLock(false));
        else
            m_enchantCard[point].SetLock(false);
    }

    public UIGuide makeAttackUIGuide(string label, int point)
    {
        UIGuide guide = UIGuide.Create(label, m_control, null);
        // The guide is placed at the slot's position; point must be a valid slot index.
        guide.transform.position = m_attackCard[point].transform.position;
        return guide;
    }

    public UIGuide makeEnchantUIGuide(string label, int point)
    {
        UIGuide guide = UIGuide.Create(label, m_control, null);
        guide.transform.position = m_enchantCard[point].transform.position;
        return guide;
    }

    /// <summary>
    /// 装備表示デリゲート外す
    /// </summary>
    public void clearViewArms()
    {
        // Removes the press callbacks UpdateArmsView installs.
        for (int i = 0; i != m_attackCard.Length; ++i)
        {
            m_attackCard[i].pressCallback = null;
        }
        for (int i = 0; i != m_enchantCard.Length; ++i)
        {
            m_enchantCard[i].pressCallback = null;
        }
    }
	
	public void Recast()
	{
		// Outside the tutorial, cards stay locked until this timer runs out.
		m_recastTime = Work.param.commandRecastTime;
	}

	public bool recasting
	{
		get{ return m_recastTime > 0.0f;}
	}

    /// <summary>
    /// 攻撃カードコールバック
    /// </summary>
    public void SetAttackCallback(System.Action<int> cb)
    {
        // Called with the card's serial number when an attack card is dropped or chosen by
        // AutoPlayerAttack; null reports nothing.
        m_attackCallback = cb;
    }

    /// <summary>
    /// 付与カードコールバック
    /// </summary>
    public void SetEnchantCallback(System.Action<int> cb)
    {
        // Called only when a dropped enchant card can execute.
        m_enchantCallback = cb;
    }
}
