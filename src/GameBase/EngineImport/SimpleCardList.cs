using UnityEngine;
using System;
using System.Collections.Generic;
using ChinesePokerAI;

namespace GameBase.EngineImport {
	/// <summary>
	/// 简化通过的牌列表，方便对牌的操作
	/// </summary>
	public class SimpleCardList : MonoBehaviour {
		public GameObject m_CardPrefab;
		public Vector3 m_CardOffset;
		protected bool m_Changed = false;
		private bool m_IsCanOperation = false;
		protected List<TCardNo> m_CardList = new List<TCardNo>();
		[HideInInspector]
		public List<BaseCardSprite> m_CardSpritesList = new List<BaseCardSprite>();
		private const string SimpleCardListMoving = "SimpleCardListMoving"; // 玩家通过牌队列正在移动

		// Use this for initialization
		void Start() {}

		// Update is called once per frame
		void Update() {
			if (m_Changed) {
				m_Changed = false;
				resetPositions();
			}
		}

		/// <summary>
		/// 重置牌位置
		/// </summary>
		public void resetPositions() {
			for (int i = 0; i < m_CardSpritesList.Count; i++) {
				m_CardSpritesList[i].transform.localPosition = i * m_CardOffset;
			}
		}

		/// <summary>
		/// 根据下标寻找相应的图片对象
		/// </summary>
		/// <param name="idx"></param>
		/// <returns></returns>
		public BaseCardSprite getCardSprite(int idx) {
			if (idx >= 0 && idx < m_CardSpritesList.Count) {
				return m_CardSpritesList[idx];
			}
			return null;
		}

		/// <summary>
		/// 根据牌号找到牌的贴图对象
		/// </summary>
		/// <param name="cardNo"></param>
		/// <returns></returns>
		public BaseCardSprite getCardSprite(TCardNo cardNo) {
			int pos = indexOf(cardNo);
			return getCardSprite(pos);
		}

		/// <summary>
		/// 寻找牌
		/// </summary>
		/// <param name="cardNo"></param>
		/// <returns></returns>
		public int indexOf(TCardNo cardNo) {
			return m_CardList.IndexOf(cardNo);
		}

		/// <summary>
		/// 添加一张牌
		/// </summary>
		/// <param name="cardNo"></param>
		/// <returns></returns>
		public int addCard(TCardNo cardNo) { // 添加牌对象
			GameObject cardObj = (GameObject)GameObject.Instantiate(m_CardPrefab, transform.position, transform.rotation);
			BaseCardSprite cardSprite = (BaseCardSprite)cardObj.GetComponent(typeof(BaseCardSprite));
			cardSprite.cardNo = cardNo;
			cardSprite.transform.parent = transform;
			cardSprite.transform.localScale = Vector3.one;
			cardSprite.isCanOperation = m_IsCanOperation;
			cardObj.transform.localPosition = m_CardOffset * m_CardList.Count;
			m_CardSpritesList.Add(cardSprite);
			m_CardList.Add(cardNo);
			return m_CardList.Count - 1;
		}

		/// <summary>
		/// 添加一些牌
		/// </summary>
		/// <param name="cardNos"></param>
		public void addCards(TCardNo[] cardNos) {
			if (cardNos != null) {
				foreach (TCardNo card in cardNos) {
					addCard(card);
				}
			}
		}

		/// <summary>
		/// 删除一张牌
		/// </summary>
		/// <param name="cardNo"></param>
		/// <returns></returns>
		public bool deleteCard(TCardNo cardNo) {
			int pos = m_CardList.IndexOf(cardNo);
			return deleteCard(pos);
		}

		/// <summary>
		/// 删除一张牌
		/// </summary>
		/// <param name="idx"></param>
		/// <returns></returns>
		public bool deleteCard(int idx) {
			if (idx >= 0 && idx < m_CardSpritesList.Count) {
				m_CardList.RemoveAt(idx);
				GameObject.Destroy(m_CardSpritesList[idx].gameObject);
				m_CardSpritesList.RemoveAt(idx);
				m_Changed = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// 设置牌是否可以操作
		/// </summary>
		/// <param name="isCanOperation"></param>
		public void setIsCardListCanOperation(bool isCanOperation) {
			m_IsCanOperation = isCanOperation;
			for (int i = 0; i < m_CardSpritesList.Count; i++) {
				m_CardSpritesList[i].isCanOperation = isCanOperation;
			}
		}

		/// <summary>
		/// 清空折叠牌
		/// </summary>
		public void clear() {
			m_CardList.Clear();
			for (int i = 0; i < m_CardSpritesList.Count; i++) {
				GameObject.Destroy(m_CardSpritesList[i].gameObject);
			}
			m_CardSpritesList.Clear();
			transform.DetachChildren();
		}

		/// <summary>
		/// idx表示剩下的牌的下标
		/// </summary>
		/// <param name="idx"></param>
		/// <returns></returns>
		public Vector3 getCardWorldPosition(int idx) {
			Vector3 v = transform.TransformPoint(idx * m_CardOffset);
			return v;
		}

		/// <summary>
		/// idx表示剩下的牌的下标
		/// </summary>
		/// <param name="idx"></param>
		/// <returns></returns>
		public Vector3 getCardLocalPosition(int idx) {
			return idx * m_CardOffset;
		}

		/// <summary>
		/// 有多少张牌
		/// </summary>
		public int cardCount {
			get { return m_CardList.Count; }
		}
	}
}
