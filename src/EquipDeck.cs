/*
 * Holds one equipment deck: a number, a name, ordered lists of arms and protectors, and an
 * EquipStyle. Import rebuilds the deck from a server result, resolving each serial through Work
 * and marking found items as equipped. The Change and Set methods keep each item's equiped flag in
 * step as it enters or leaves a list, and the serial and stat getters read the lists in their
 * current order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 装備選択中のデッキ情報
/// タイトルから継続プレイの場合は
/// プレイヤーインスタンスを参照して取得できます
/// </summary>
public class EquipDeck
{
	//----------------------------------------------
	// public const
	//----------------------------------------------
	public const string deckNoKey = "deck_no";

	//----------------------------------------------
	// public
	//----------------------------------------------
	public int deckNo = 0;
	public string name;
	public EquipStyle style;
	
	private List<EquipData> m_arms;
	private List<EquipData> m_protectors;

	public List<EquipData> arms { get { return m_arms; } }

	public List<EquipData> protectors { get { return m_protectors; } }

	//----------------------------------------------
	// constructor
	//----------------------------------------------
	public EquipDeck()
	{
		this.name = string.Empty;
		this.m_arms = new List<EquipData>();
		this.m_protectors = new List<EquipData>();
		this.style = new EquipStyle();
	}
	
	/// <summary>
	/// コピーコンストラクタ
	/// </summary>
	/// <param name='src'>
	/// コピー元
	/// </param>
	public EquipDeck(EquipDeck src)
	{
		this.deckNo = src.deckNo;
		this.name = src.name;
		// The lists are new, but they hold the same EquipData objects as src, so setting an item's
		// equiped flag through either deck affects both.
		this.m_arms = new List<EquipData>(src.m_arms);
		this.m_protectors = new List<EquipData>(src.m_protectors);
		this.style = new EquipStyle(src.style);
	}
	
	//----------------------------------------------
	// public method
	//----------------------------------------------
	/// <summary>
	/// copy to
	/// </summary>
	/// <param name='dst'>
	/// 値のコピー先デッキ
	/// </param>
	public void CopyTo(EquipDeck dst)
	{
		dst.deckNo = this.deckNo;
		dst.name = this.name;
		dst.m_arms = new List<EquipData>(this.m_arms);
		dst.m_protectors = new List<EquipData>(this.m_protectors);

		// style is copied into dst's existing EquipStyle, so dst.style must already exist; both
		// constructors create one.
		this.style.CopyTo(dst.style);
	}
	/// <summary>
	/// Clear
	/// </summary>
	public void Clear()
	{
		name = string.Empty;

		// Items are unequipped before the lists are emptied, since after Clear the deck no longer
		// reaches them.
		foreach (EquipData e in m_arms)
		{
			e.equiped = false;
		}

		foreach (EquipData e in m_protectors)
		{
			e.equiped = false;
		}

		this.m_arms.Clear();
		this.m_protectors.Clear();
		this.style.Clear();
	}

	/// <summary>
	/// サーバ問い合わせ結果からデッキ情報を設定する
	/// </summary>
	/// <param name='param'>
	/// 復元データ
	/// </param>
	public void Import(CommandResult param)
	{
		// Clear runs first so the previous items lose their equiped flag and the server lists are
		// appended to empty lists.
		Clear();

		foreach (ComValue v in param)
		{
			switch (v.Key)
			{
				case deckNoKey:
					this.deckNo = v.GetInt();
					break;

				case "name":
					this.name = v.GetString();
					break;

				case "arms_serial":
				case "arms":
					foreach (int n in v.GetIntArray())
					{
						// A zero serial is an empty slot: a blank EquipData of the matching type
						// is added so the slot keeps its position in the list.
						if (n == 0)
						{
							EquipData e = new EquipData();
							e.equipType = EquipType.Arms;
							e.equiped = true;

							this.m_arms.Add(e);
						}
						else
						{
							EquipData e = Work.GetArms(n);

							// An unknown serial is logged and skipped, so the list ends up shorter
							// than the server array and later slots move forward.
							if (e == null)
							{
								Debug.LogWarning("Arms not found." + n);
							}
							else
							{
								e.equiped = true;
								this.m_arms.Add(e);
							}
						}
					}
					break;

				case "protector_serial":
				case "protector":
					foreach (int n in v.GetIntArray())
					{
						if (n == 0)
						{
							EquipData e = new EquipData();
							e.equipType = EquipType.Protector;
							e.equiped = true;

							this.m_protectors.Add(e);
						}
						else
						{
							EquipData e = Work.GetProtector(n);
		
							if (e == null)
							{
								Debug.LogWarning("Protector not found." + n);
							}
							else
							{
								e.equiped = true;
								this.m_protectors.Add(e);
							}
						}
					}
					break;
					
				case "style":
					// The nested style value is handed to style.Import as a callback.
					v.Export(style.Import);
					break;
			}
		}
	}

	/// <summary>
	/// アームズ装備アバターソート
	/// </summary>
	public List<EquipData> SortArms()
	{
		// Builds a new list with every item whose equipID is nonzero first and the zero-ID items
		// after, each group keeping its order; for example [0, A, 0, B] becomes [A, B, 0, 0].
		List<EquipData> arms = new List<EquipData>();
		foreach(EquipData avater in m_arms)
		{
			if(avater.equipID != 0)
			{
				arms.Add(avater);
			}
		}
		foreach(EquipData avater in m_arms)
		{
			if(avater.equipID == 0)
			{
				arms.Add(avater);
			}
		}

		// m_arms is replaced, so a list obtained earlier through arms no longer reflects the deck.
		m_arms = arms;
		return m_arms;
	}

	/// <summary>
	/// プロテクター装備アバターソート
	/// </summary>
	public List<EquipData> SortProtector()
	{
		// Same reordering as SortArms, applied to protectors.
		List<EquipData> protectors = new List<EquipData>();
		foreach(EquipData protector in m_protectors)
		{
			if(protector.equipID != 0)
			{
				protectors.Add(protector);
			}
		}
		foreach(EquipData protector in m_protectors)
		{
			if(protector.equipID == 0)
			{
				protectors.Add(protector);
			}
		}

		m_protectors = protectors;
		return m_protectors;
	}


	/// <summary>
	/// Changes the arms.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="e">E.</param>
	public void ChangeArms(int index, EquipData e)
	{
		// Throws if index is outside the list. The old item is unequipped before the new one is
		// set, so passing the item already in that slot leaves it equipped.
		m_arms[index].equiped = false;

		m_arms[index] = e;
		m_arms[index].equiped = true;
	}
	/// <summary>
	/// Changes the protector.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="e">E.</param>
	public void ChangeProtector(int index, EquipData e)
	{
		// Same steps as the index form of ChangeArms, on the protector list.
		m_protectors[index].equiped = false;

		m_protectors[index] = e;
		m_protectors[index].equiped = true;
	}

	/// <summary>
	/// Changes the arms.
	/// </summary>
	/// <param name="src">Source.</param>
	/// <param name="e">E.</param>
	public void ChangeArms(EquipData src, EquipData e)
	{
		// Does nothing if src is not in the deck; otherwise the replacement is appended at the end
		// rather than put in src's position.
		if(m_arms.Contains(src))
		{
			m_arms.Remove(src);
			m_arms.Add(e);
			src.equiped = false;
			e.equiped = true;
		}
	}
	/// <summary>
	/// Changes the protector.
	/// </summary>
	/// <param name="src">Source.</param>
	/// <param name="e">E.</param>
	public void ChangeProtector(EquipData src, EquipData e)
	{
		if(m_protectors.Contains(src))
		{
			m_protectors.Remove(src);
			m_protectors.Add(e);
			src.equiped = false;
			e.equiped = true;
		}
	}

	/// <summary>
	/// アーム情報を設定する
	/// </summary>
	/// <param name='arms'>
	/// Arms.
	/// </param>
	public void SetArms(List<EquipData> arms)
	{
		//　現在装備しているものを削除する
		foreach (EquipData arm in m_arms)
		{
			arm.equiped = false;
		}
		// The deck keeps its own list object and copies the references from arms into it, so later
		// changes to the caller's list do not reach the deck.
		m_arms.Clear();

		foreach (EquipData equip in arms)
		{
			m_arms.Add(equip);
			equip.equiped = true;
		}
	}

	/// <summary>
	/// プロテクター情報を設定する
	/// </summary>
	/// <param name='protectors'>
	/// Protectors.
	/// </param>
	public void SetProtectors(List<EquipData> protectors)
	{
		//　現在装備しているものを削除する
		foreach (EquipData arm in m_protectors)
		{
			arm.equiped = false;
		}
		m_protectors.Clear();

		foreach (EquipData equip in protectors)
		{
			m_protectors.Add(equip);
			equip.equiped = true;
		}
	}

	/// <summary>
	/// アームズシリアル番号Listの取得
	/// </summary>
	/// <returns>
	/// アームズシリアル配列
	/// </returns>
	public int[] GetArmsSerials()
	{
		// One entry per slot in list order, including empty-slot placeholders, which give whatever
		// serialNo a new EquipData carries.
		int[] serials = new int[this.m_arms.Count];
		int index = 0;
		foreach (EquipData equip in this.m_arms)
		{
			serials[index++] = equip.serialNo;
		}

		return serials;
	}
	/// <summary>
	/// プロテクターシリアル番号Listの取得
	/// </summary>
	/// <returns>
	/// プロテクターシリアル配列
	/// </returns>
	public int[] GetProtectorSerials()
	{
		int[] serials = new int[this.m_protectors.Count];
		int index = 0;
		foreach (EquipData equip in this.m_protectors)
		{
			serials[index++] = equip.serialNo;
		}

		return serials;
	}
	/// <summary>
	/// 攻撃力
	/// </summary>
	/// <value>
	/// The offense.
	/// </value>
	public int offense
	{
		get
		{
			int attack = 0;

			// Offense comes only from arms and defense only from protectors.
			foreach (EquipData e in this.m_arms)
			{
				attack += e.attack;
			}

			return attack;
		}
	}
	/// <summary>
	/// 防御力
	/// </summary>
	/// <value>
	/// The defense.
	/// </value>
	public int defense
	{
		get
		{
			int dffense = 0;

			foreach (EquipData e in this.m_protectors)
			{
				dffense += e.defense;
			}

			return dffense;
		}
	}
	/// <summary>
	/// アームズコスト
	/// </summary>
	/// <value>
	/// The cost arms.
	/// </value>
	public int costArms
	{
		get
		{
			int cost = 0;

			foreach (EquipData e in this.m_arms)
			{
				cost += e.cost;
			}

			return cost;
		}
	}
	/// <summary>
	/// プロテクターコスト
	/// </summary>
	/// <value>
	/// The cost protector.
	/// </value>
	public int costProtector
	{
		get
		{
			int cost = 0;

			foreach (EquipData e in this.m_protectors)
			{
				cost += e.cost;
			}

			return cost;
		}
	}

	/// <summary>
	/// クリティカル率
	/// </summary>
	/// <value>
	/// The critical.
	/// </value>
	public int critical
	{
		get
		{
			int critical = 0;

			// Critical is summed over arms only; protectors add nothing.
			foreach (EquipData e in this.m_arms)
			{
				critical += e.critical;
			}

			return critical;
		}
	}

	/// <summary>
	/// スタイルを含んでいるか？
	/// </summary>
	/// <returns>
	/// スタイルのシリアルと一致するとtrue
	/// </returns>
	/// <param name='serial'>
	/// シリアルコード
	/// </param>
	public bool ConteinsStyle(int serial)
	{
		// True when serial matches the style's arms, body or head serial.
		return (style.ArmsSerial == serial || style.BodySerial == serial || style.HeadSerial == serial);
	}

}
