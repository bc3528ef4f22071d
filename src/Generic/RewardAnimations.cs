/*
 * Fills a reward display: a treasure box textured by the money reward and an avatar preview of a
 * dress reward. Either init overload stores its inputs and then refreshes money first, then
 * avatar. The money-only overload clears the item, so the avatar is only emptied.
 */
using System;
using UnityEngine;

using GameBase;
using GameBase.Avatar;

namespace Generic {
	namespace NPC {
		public class RewardAnimations : MonoBehaviour {
			
			public GameObject m_TreasureBox;
			public GameObject m_Box;
			public GameObject[] m_ChipPrefabs;
			public Material[] m_GoldMaterials;

			public Transform m_AvatarRoot;
			
			public Transform m_AvatarParent;
			public GameObject m_AvatarPrefab;
			public Vector3 AvatarLocalScale;
			
			private BaseCharacter m_Avatar;
			private TMoneyReward m_MoneyReward;
			
			private TAvatarItem m_AvatarItem;
			private TSex m_Sex = TSex.sxUnknown;
			
			/// <summary>
			/// Gold uses the gold materials; any other money type is cast to an index into
			/// m_ChipPrefabs, and that chip's materials are used. Every renderer of the box gets a
			/// random one of them. No money destroys the box.
			/// </summary>
			void updateMoneyReward() {
				if(m_MoneyReward.money > 0)
				{
					Material[] materials = null;
					if (m_MoneyReward.isGold)
					{
						materials = m_GoldMaterials;
					}
					else
					{
						int index = (int)m_MoneyReward.moneyType;
                        materials = m_ChipPrefabs[index].GetComponent<SingleChip>().m_Mats;
					}

					if (materials == null || materials.Length <= 0) {
						return;
					}
	
					MeshRenderer[] renderers = m_TreasureBox.GetComponentsInChildren<MeshRenderer>();
					foreach (MeshRenderer renderer in renderers) {
						int index = UnityEngine.Random.Range(0, materials.Length);
						renderer.sharedMaterial = materials[index];
						renderer.gameObject.SetActive(m_MoneyReward.money > 0);
					}
					m_Box.SetActive(m_MoneyReward.money > 0);
				}
				else
				{
					Destroy(m_TreasureBox);
				}
			}
			
			void updateAvatarReward()
			{
                // The avatar object is created on the first call under m_AvatarParent, in its
                // layer, and reused afterward.
                if (m_Avatar == null)
				{
					GameObject drawer = (GameObject)Instantiate(m_AvatarPrefab, Vector3.zero, Quaternion.identity);
					drawer.transform.parent = m_AvatarParent;
					drawer.transform.rotation = Quaternion.identity;
					drawer.transform.localPosition = Vector3.zero;
					drawer.transform.localScale = AvatarLocalScale;
					drawer.layer = m_AvatarParent.gameObject.layer;
					m_Avatar = drawer.GetComponent<BaseCharacter>();
				}
				
				m_Avatar.clearAll();
				if (!m_AvatarItem.isEmpty())
				{
                    Vector3 vLocal;
					// Without a money box the avatar root is moved to x 0, centring the dress.
					if(m_MoneyReward.money <=0)
					{
                        vLocal = this.m_AvatarRoot.localPosition;
                        vLocal.x = 0;
                        this.m_AvatarRoot.localPosition = vLocal;
					}
					TAvatarType avatarType = new TAvatarType();
					avatarType.clear();
					avatarType.setAvatarItemByCategory(m_AvatarItem.type, m_AvatarItem);
					m_Avatar.createAvatar (m_Sex, avatarType);
					m_Avatar.Init (false);
					m_Avatar.transform.parent.animation.Play();
					m_Avatar.isAutoChrRotation = true; // 服饰每次旋转后恢复

    			}
			}

			public void init(TMoneyReward moneyReward, TAvatarItem avatarItem, TSex sx)
			{
				m_MoneyReward = moneyReward;
				m_AvatarItem = avatarItem;
				m_Sex = sx;
                TextLog.writeLineWithParams(TLogType.ltAssert, "moneyType: {0}; dressId: {1}", moneyReward.moneyType, avatarItem.combineId);

				updateMoneyReward();
				updateAvatarReward();
			}
			
			public void init(TMoneyReward moneyReward) {
				m_MoneyReward = moneyReward;
				m_AvatarItem.clear();
				m_Sex = TSex.sxFemale;
				
				updateMoneyReward();
				updateAvatarReward();
			}
		}
	}
}
