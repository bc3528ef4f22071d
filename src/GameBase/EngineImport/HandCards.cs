/*
 * Keeps a hand of cards as card numbers plus one card object per card, lays those objects out in a
 * fan, and tracks which cards are selected. Add and delete calls only change the lists and raise
 * m_Changed; the next Update then sorts the sprite list and recomputes every position in one pass,
 * so several changes in one frame cost a single layout. Selection is toggled by a mouse raycast in
 * testIsClicked or set from code through selectCards, and both paths keep each sprite's isSelected
 * flag in step with m_SelectedCardList. The class is its own comparer for the descending sort of
 * the sprite list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ChinesePokerAI;

namespace GameBase.EngineImport {
	/// <summary>
	/// 手牌纸片
	/// </summary>
	public class HandCards : MonoBehaviour, IComparer<BaseCardSprite> {
		#region 变量定义
		/// <summary>
		/// The prefab must carry a BaseCardSprite component, because createCardSprite casts the
		/// result of GetComponent to it and uses it at once.
		/// </summary>
		public GameObject m_CardPrefab; // 每个牌对象
		/// <summary>
		/// Step between neighbouring cards; the whole row spans Count times this vector and is
		/// shifted back by half of that so it sits around this object.
		/// </summary>
		public Vector3 m_CardOffset; // 牌与牌间的偏移
		protected TCardSortType m_CardSortType; // 牌排序方法
		/// <summary>
		/// Keeps insertion order; only m_CardSpritesList is reordered by sorting, so an index in
		/// one list is not an index in the other and each is searched separately.
		/// </summary>
		protected List<TCardNo> m_CardList = new List<TCardNo>(); // 留牌列表
		protected List<TCardNo> m_SelectedCardList = new List<TCardNo>(); // 已选中的牌
		protected List<BaseCardSprite> m_CardSpritesList = new List<BaseCardSprite>(); // 产生出来的留牌对象
		protected bool m_Changed = false; // 发生了变化
		/// <summary>
		/// When false, updateChanged leaves m_Changed set, so the pending sort and layout run once
		/// this is switched back on.
		/// </summary>
		protected bool m_IsCanUpdateChanged = true; // 是否允许内部自动更新改变
		public bool m_IsCanOperation = true; // 是否允许发牌上的操作
		/// <summary>
		/// Added to the world-space Y of this object to give the pivot the cards are rotated
		/// around; with -10 the pivot sits 10 units below the hand.
		/// </summary>
		public float m_CardRotationCenterOffsetY = -10.0f; // 卡片旋转中心Y位置偏移，感觉好看就行
		/// <summary>
		/// The fan's total angle grows by m_MaxCardRelativeAngleOffsetZ per card and is capped
		/// here: 4 cards give 1.5 × 4 = 6 degrees, 20 cards would give 30 and are cut to 24.
		/// </summary>
		public float m_AllCardRelativeAngleOffsetZ = 24.0f; // 所有留牌相对于中心轴的偏移角度
		public float m_MaxCardRelativeAngleOffsetZ = 1.5f; // 每张留牌相对于中心轴的偏移角度的最大值
		#endregion

		/// <summary>
		/// sortCards reorders the sprites only for cstDescUCardNo; for the other values it just
		/// lays them out again in their current order.
		/// </summary>
		public enum TCardSortType {
			cstNone,
			cstDescUCardCount, // 按牌点数多到少排序
			cstDescUCardNo, // 按牌号从大到小排序
		};

		#region 属性设置
		/// <summary>
		/// 总共有多少留牌
		/// </summary>
		public int cardCount {
			get { return m_CardList.Count; }
		}

		/// <summary>
		/// 是否允许内部自动更新改变
		/// </summary>
		public bool isCanUpdateChanged {
			get { return m_IsCanUpdateChanged; }
			set { m_IsCanUpdateChanged = value; }
		}

		/// <summary>
		/// 得到被选中的牌，这个不改变状态，不改变牌的位置，只返回被选中的是那些牌
		/// </summary>
		public TCardNo[] selectedCards {
			get {
				// Returns a new array sorted by descending card value, so the order does not
				// depend on the order in which cards were clicked, and callers can change it
				// freely.
				TCardNo[] cards = new TCardNo[m_SelectedCardList.Count];
				m_SelectedCardList.CopyTo(cards);
				sortCards(cards);
				return cards;
			}
			set {
				// Assigning replaces the whole selection: every card is unselected first, then
				// only the given cards that are in the hand are selected.
				selectCards(value);
			}
		}

		/// <summary>
		/// 被选中的牌的数量
		/// </summary>
		public int selectedCount {
			get { return m_SelectedCardList.Count; }
		}

		/// <summary>
		/// 剩下的牌
		/// </summary>
		public TCardNo[] remainCards {
			get {
				// A copy in insertion order, not in the sorted display order.
				TCardNo[] cards = new TCardNo[m_CardList.Count];
				m_CardList.CopyTo(cards);
				return cards;
			}
		}

		/// <summary>
		/// 牌排序方式
		/// </summary>
		public TCardSortType sortType {
			get {
				return m_CardSortType;
			}
			set {
				// Assigning the current value changes nothing; a new value is applied by the sort
				// and layout in the next Update.
				if (m_CardSortType != value) { // 排序模式不同，才重排
					m_CardSortType = value;
					m_Changed = true;
				}
			}
		}
		#endregion

		#region 设置卡片的位置
		/// <summary>
		/// 把现有的牌按要求排列位置 
		/// </summary>
		protected void resetCardsPosition() {
			// Example with m_CardOffset (1,0,0) and 4 cards: the start is (-2,0,0), so the cards
			// get local offsets -2, -1, 0 and 1; the fan angle is 6, so each step is -1.5 and the
			// cards are turned by 3, 1.5, 0 and -1.5 degrees.
			if (m_CardSpritesList.Count > 0) {
				// 计算共需要的横向长度
				Vector3 cardsLength = m_CardOffset * m_CardSpritesList.Count;

				Vector3 cardStartLocalPos = cardsLength * -0.5f; // 计算第一张牌所处的位置(相对父对象的中心位置的坐标)
				// The pivot is built in world space, so the Y offset is not turned with this
				// object's rotation.
				Vector3 centerOffset = this.transform.position + new Vector3(0f, m_CardRotationCenterOffsetY, 0f);

				float relativeOffsetAngle = m_MaxCardRelativeAngleOffsetZ * m_CardSpritesList.Count; // 所有牌相对于中心轴的偏移角度
				if (relativeOffsetAngle > m_AllCardRelativeAngleOffsetZ) {
					relativeOffsetAngle = m_AllCardRelativeAngleOffsetZ;
				}
				float perCardRelativeAngle = 0.0f; // 每张牌相对于中心轴的偏移角度
				float cardStartRelativeAngle = 0.0f; // 第一张留牌相对于中心轴的偏移角度

				bool isEnabledRotate = false;
				// Below 0.1 degree in total, for example when m_MaxCardRelativeAngleOffsetZ is 0,
				// no card is rotated and perCardRelativeAngle stays 0.
				if (Mathf.Abs(relativeOffsetAngle) >= 0.1f) { // 大于0.1度的话，就旋转每张牌
					isEnabledRotate = true;
					perCardRelativeAngle = -relativeOffsetAngle / m_CardSpritesList.Count;
					cardStartRelativeAngle = relativeOffsetAngle * 0.5f;
				}

				for (int i = 0; i < m_CardSpritesList.Count; i++) {
					BaseCardSprite cardSprite = m_CardSpritesList[i]; // 牌对象对应的脚本
					Transform cardTransform = cardSprite.transform; // 牌对象
					// Each card starts from a zero local pose, so calling the layout again does
					// not add to earlier rotations or offsets.
					cardTransform.localEulerAngles = Vector3.zero;
					cardTransform.localPosition = Vector3.zero;

					if (isEnabledRotate) {
						// RotateAround both moves and turns the card about the pivot, using this
						// object's forward axis.
						cardTransform.RotateAround(centerOffset, this.transform.forward, cardStartRelativeAngle + i * perCardRelativeAngle);
					}
					// The row offset is added to the rotated position in local space, so rotation
					// and spacing combine rather than replace each other.
					cardTransform.localPosition += cardStartLocalPos + i * m_CardOffset; // 然后把位置改变了
				}
			}
		}
		#endregion

		#region 各种辅助方法
		/// <summary>
		/// 按cardType属性的设置，排列留牌
		/// </summary>
		/// <param name="cst"></param>
		protected virtual void sortCards(TCardSortType cst) {
			// Also stores the type, so calling this with another value changes sortType without
			// raising m_Changed.
			m_CardSortType = cst;
			if (m_CardSortType == TCardSortType.cstNone) {
				// 不排序，什么也不做
			} else if (m_CardSortType == TCardSortType.cstDescUCardNo) { // 按牌大小倒序排序
				// Uses Compare below, which puts higher card values first.
				m_CardSpritesList.Sort(this);
			} else if (m_CardSortType == TCardSortType.cstDescUCardCount) {
			}
			resetCardsPosition(); // 重新设置卡片位置
		}
		#endregion

		/// <summary>
		/// 在留牌中寻找牌
		/// </summary>
		/// <param name="cardNo"></param>
		/// <returns></returns>
		protected int indexOf(TCardNo cardNo) {
			return m_CardList.IndexOf(cardNo);
		}

		/// <summary>
		/// 在留牌贴图中找牌的下标
		/// </summary>
		/// <param name="cardNo"></param>
		/// <returns></returns>
		protected int indexOfCardSprite(TCardNo cardNo) {
			// Linear search that returns the first sprite with this card number, or -1 when none
			// has it.
			for (int i = 0; i < m_CardSpritesList.Count; i++) {
				if (m_CardSpritesList[i].cardNo == cardNo)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// 获取对应的牌贴图对象
		/// </summary>
		/// <param name="cardNo"></param>
		/// <returns></returns>
		protected BaseCardSprite getCardSprite(TCardNo cardNo) {
			int pos = indexOfCardSprite(cardNo);
			if (pos != -1) {
				return m_CardSpritesList[pos];
			}
			return null;
		}

		/// <summary>
		/// 点击到了某张牌，没有isCanOperation属性不会检测到
		/// </summary>
		/// <param name="mousePos"></param>
		/// <param name="clickedCard"></param>
		/// <returns></returns>
		protected bool isCardClicked(Vector3 mousePos, out BaseCardSprite clickedCard) {
			clickedCard = null;
			// With operations switched off no ray is cast and the method reports no hit.
			if (m_IsCanOperation) {
				Ray ray = Camera.main.ScreenPointToRay(mousePos); // 根据鼠标的屏幕坐标生成一条射线
				RaycastHit hitInfo;
				// Casts up to 30 units and only against colliders on layer 9; the hit collider is
				// expected on a child of the card, since its parent is searched for the
				// BaseCardSprite.
				if (Physics.Raycast(ray, out hitInfo, 30.0f, (1 << 9))) {
					if (hitInfo.transform.parent != null) {
						clickedCard = (BaseCardSprite)hitInfo.transform.parent.gameObject.GetComponent(typeof(BaseCardSprite));
						// A hit on a card that does not belong to this hand, such as a clone or
						// another hand's card, is treated as no hit.
						if (m_CardSpritesList.IndexOf(clickedCard) == -1) {
							clickedCard = null;
						}
					}
				}
			}
			return clickedCard != null;
		}

		/// <summary>
		/// 根据card创建card的牌贴图
		/// </summary>
		/// <param name="card"></param>
		protected virtual void createCardSprite(TCardNo card) {
			m_CardList.Add(card);
			// The new card is created at this object's pose and given a zero local pose below; its
			// real place comes from the next layout.
			GameObject cardObj = (GameObject)GameObject.Instantiate(m_CardPrefab, transform.position, transform.rotation);
			BaseCardSprite cardSprite = (BaseCardSprite)cardObj.GetComponent(typeof(BaseCardSprite));
			cardSprite.cardNo = card;
			cardSprite.transform.parent = transform;
			cardSprite.transform.localScale = Vector3.one;
			cardSprite.transform.localEulerAngles = Vector3.zero;
			cardSprite.transform.localPosition = Vector3.zero;
			// Copies the flag at creation time; later changes to m_IsCanOperation are not pushed
			// to cards that already exist.
			cardSprite.isCanOperation = m_IsCanOperation;
			m_CardSpritesList.Add(cardSprite);
		}

		/// <summary>
		/// 更新Changed属性
		/// </summary>
		protected void updateChanged() {
			// Called from Update every frame; the flag is cleared before sorting so one pending
			// change causes exactly one sort and layout.
			if (m_IsCanUpdateChanged && m_Changed) {
				m_Changed = false;
				this.sortCards(m_CardSortType);
			}
		}

		// Use this for initialization
		void Start() {}

		void Update() {
			updateChanged();
		}

		/// <summary>
		/// 从大到小排序
		/// </summary>
		/// <param name="cardNo0"></param>
		/// <param name="cardNo1"></param>
		/// <returns></returns>
		public virtual int sortCompareIsLess(TCardNo cardNo0, TCardNo cardNo1) {
			// Maps both card numbers through CardsCommon.cardNoToUCardNo and returns the second
			// minus the first: values 5 and 3 give 3 - 5 = -2, so the card with value 5 sorts
			// first.
			TUCardNo no0 = CardsCommon.cardNoToUCardNo[(int)cardNo0];
			TUCardNo no1 = CardsCommon.cardNoToUCardNo[(int)cardNo1];
			return (int)no1 - (int)no0;
		}

		/// <summary>
		/// 自己排序，sortType为cstDescUCardNo时，用这个方法排序
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public int Compare(BaseCardSprite x, BaseCardSprite y) {
			return sortCompareIsLess(x.cardNo, y.cardNo);
		}

		/// <summary>
		/// 清空
		/// </summary>
		public virtual void clear() { // 先清理牌
			m_CardList.Clear(); // 清空牌
			m_SelectedCardList.Clear(); // 清空已选中的牌
			// Destroy removes the objects only at the end of the frame, so DetachChildren below
			// unparents them at once, together with any other children of this object.
			for (int i = 0; i < m_CardSpritesList.Count; i++) { // 释放牌
				GameObject.Destroy(m_CardSpritesList[i].gameObject);
			}
			m_CardSpritesList.Clear(); // 清空牌贴图
			transform.DetachChildren(); // 排除子对象
		}

		/// <summary>
		/// 添加一张牌
		/// </summary>
		/// <param name="card"></param>
		public void addCard(TCardNo card) { // 添加牌对象
			createCardSprite(card);
			m_Changed = true;
		}

		/// <summary>
		/// 添加一张牌贴图对象
		/// </summary>
		/// <param name="cardSprite"></param>
		public void addCardSprite(BaseCardSprite cardSprite) {
			if (cardSprite != null) {
				// Setting the parent keeps the card's world pose until the next layout moves it;
				// its selected state is carried into m_SelectedCardList.
				cardSprite.transform.parent = transform;
				m_CardList.Add(cardSprite.cardNo);
				cardSprite.isCanOperation = m_IsCanOperation;
				m_CardSpritesList.Add(cardSprite);
				if (cardSprite.isSelected) {
					m_SelectedCardList.Add(cardSprite.cardNo);
				}
				m_Changed = true;
			}
		}

		/// <summary>
		/// 添加一些牌贴图对象
		/// </summary>
		/// <param name="cardSprites"></param>
		public void addCardSprites(BaseCardSprite[] cardSprites) {
			if (cardSprites != null) {
				for (int i = 0; i < cardSprites.Length; i++) {
					addCardSprite(cardSprites[i]);
				}
			}
		}

		/// <summary>
		/// 添加一些牌
		/// </summary>
		/// <param name="cards"></param>
		public void addCards(TCardNo[] cards) {
			// A null array changes nothing and does not raise m_Changed.
			if (cards != null) {
				for (int i = 0; i < cards.Length; i++) {
					createCardSprite(cards[i]);
				}
				m_Changed = true;
			}
		}

		/// <summary>
		/// 删除一张牌
		/// </summary>
		/// <param name="cardNo"></param>
		/// <returns></returns>
		public virtual bool deleteCard(TCardNo cardNo) {
			// The card is looked up in m_CardList and its sprite is looked up again separately,
			// because sorting makes the two indexes differ.
			int pos = indexOf(cardNo);
			if (pos != -1) {
				m_CardList.RemoveAt(pos);
				int selectedPos = m_SelectedCardList.IndexOf(cardNo);
				if (selectedPos != -1) {
					m_SelectedCardList.RemoveAt(selectedPos);
				}
				int cardSpritePos = indexOfCardSprite(cardNo);
				GameObject.Destroy(m_CardSpritesList[cardSpritePos].gameObject);
				m_CardSpritesList.RemoveAt(cardSpritePos);
				m_Changed = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// 删除多张牌
		/// </summary>
		/// <param name="cards"></param>
		public void deleteCards(TCardNo[] cards) { // 删除牌对象
			for (int i = 0; i < cards.Length; i++) {
				// A card that is not in the hand is logged as an error and skipped; the remaining
				// cards are still deleted.
				if (!deleteCard(cards[i])) {
					TextLog.writeLine(TLogType.ltError, "FailedDeleteCards: " + cards[i].ToString());
				}
			}
			m_Changed = true;
		}

		/// <summary>
		/// 把牌给取消选中
		/// </summary>
		public void unselectCards() {
			m_SelectedCardList.Clear();
			for (int i = 0; i < m_CardSpritesList.Count; i++) {
				m_CardSpritesList[i].isSelected = false;
			}
		}

		/// <summary>
		/// 用鼠标测试是否点中了牌
		/// </summary>
		/// <param name="mousePos"></param>
		/// <param name="isSelected"></param>
		/// <returns></returns>
		public bool testIsClicked(Vector3 mousePos, out bool isSelected) { // 测试是否有牌被点击中
			isSelected = false;
			BaseCardSprite clickedCard;
			// Toggles the clicked card and returns true for any hit, whether it became selected or
			// unselected; isSelected reports the new state.
			if (isCardClicked(mousePos, out clickedCard)) { // 点击到牌上
				clickedCard.isSelected = !clickedCard.isSelected;
				if (clickedCard.isSelected) { // 有牌被选中
					isSelected = true;
					m_SelectedCardList.Add(clickedCard.cardNo); // 把被点击到，且被选中的牌添加到已选中牌队列里
				} else { // 有牌被取消选中了
					int pos = m_SelectedCardList.IndexOf(clickedCard.cardNo);
					m_SelectedCardList.RemoveAt(pos);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// 设置选中牌，这会先取消选择所有牌，再设置新的选择牌
		/// </summary>
		/// <param name="cards"></param>
		public void selectCards(TCardNo[] cards) {
			unselectCards();
			addSelectedCards(cards);
		}

		/// <summary>
		/// 添加选中的牌
		/// </summary>
		/// <param name="cards"></param>
		public virtual void addSelectedCards(TCardNo[] cards) {
			if (cards != null && cards.Length > 0) {
				for (int i = 0; i < cards.Length; i++) {
					// Cards that are not in the hand are skipped, and the Contains check keeps a
					// card from being listed twice when it is already selected.
					int cardSpritePos = indexOfCardSprite(cards[i]);
					if (cardSpritePos != -1) {
						m_CardSpritesList[cardSpritePos].isSelected = true;
						if (!m_SelectedCardList.Contains(cards[i])) {
							m_SelectedCardList.Add(cards[i]);
						}
					}
				}
			}
		}

		/// <summary>
		/// 把已选中的牌重新克隆一份，主要用来出牌,原来的牌还在这个HandCard中
		/// </summary>
		/// <returns></returns>
		public BaseCardSprite[] cloneSelectedSprites() {
			// The clones are separate objects at the same world pose, not parented to this hand
			// and not added to its lists; they come out in the hand's display order.
			BaseCardSprite[] cardSprites = new BaseCardSprite[selectedCount];
			int pos = 0;
			for (int i = 0; i < m_CardSpritesList.Count; i++) {
				BaseCardSprite sprite = m_CardSpritesList[i];
				if (sprite.isSelected) {
					GameObject cardObj = (GameObject)GameObject.Instantiate(sprite.gameObject,
					sprite.transform.position, sprite.transform.rotation);
					cardSprites[pos] = (BaseCardSprite)cardObj.GetComponent(typeof(BaseCardSprite));
					cardSprites[pos].isSelected = sprite.isSelected;
					cardSprites[pos].cardNo = sprite.cardNo;
					pos++;
				}
			}
			return cardSprites;
		}

		#region 一些静态函数
		/// <summary>
		/// 按大小倒序对牌进行排序
		/// </summary>
		/// <param name="cards"></param>
		public static void sortCards(TCardNo[] cards) {
			// Same descending order as sortCompareIsLess, but static and for plain card arrays
			// such as the one returned by selectedCards.
			Array.Sort(cards, delegate(TCardNo cardNo1, TCardNo cardNo2) {
				TUCardNo no0 = CardsCommon.cardNoToUCardNo[(int)cardNo1];
				TUCardNo no1 = CardsCommon.cardNoToUCardNo[(int)cardNo2];
				return (int)no1 - (int)no0;
			});
		}
		#endregion
	}

	#region 一些辅助类
	/// <summary>
	/// Src is saved and editable in the inspector, while Current is marked NonSerialized and lives
	/// only at run time.
	/// </summary>
	[Serializable]
	public class GUIRect {
		public Rect Src;
		[NonSerialized]
		public Rect Current;
	};
	#endregion
}
