/*
 * Unity component that fronts the dress shop. It owns a TDressPropMgr, passes reads straight to
 * it, and sends purchases, equips and renewals through DressPropComm or DressStore. Each server
 * reply is merged into the manager before the matching public UnityAction is invoked, so code
 * reading getDressPropList from that callback already sees the new state. Init must run before
 * requestData so that the dress list exists before server props are merged.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using GameBase;

namespace Generic.Store
{
	[System.Serializable]
	public class TOperationResult
	{
		public bool succ;
		public string msg;
		public TPropMoneyChange remainMoney;
		public TProp<TOwnAttribute> old;
		public TProp<TOwnAttribute> now;
	}

	[System.Serializable]
	public class TQueryPlayerMoneyResult
	{
		public bool succ;
		public string msg;
		public long coin;
		public long money;

	}

	[System.Serializable]
	public class TQueryPropInfoResult
	{
		public bool succ;
		public string msg;
		public bool hasProp;
	}

	public class DressPropStore : MonoBehaviour
	{
		public DressPropComm m_DressPropComm;
		public DressStore m_DressStoreComm;

		TDressPropMgr m_DressPropMgr = new TDressPropMgr();

		/// <summary>
		/// Invoked on every reply, success or failure, without a null check, so these must be
		/// assigned before any request.
		/// </summary>
		public UnityAction<bool, string> getPropListAction;
		public UnityAction<TBuyDressResult> buyDressResult;
		public UnityAction<string, TOperationResult> operationResultAction;
		public UnityAction<string, TQueryPlayerMoneyResult> getPlayerCoinResultAction;

		/// <summary>
		/// Builds the dress list from the current outfit before any server data arrives, then
		/// passes login details to both communication components.
		/// </summary>
		public void Init(TLoginInfo info, TSex sex, TAvatarType ownerType)
		{
			m_DressPropMgr.UpdateDressInfo(sex, ownerType);

			string root = "http://prop.store.example/";
			string url = root + "json/invoke";
			string ssoUrl = "https://api.store.example/sso/json/invoke";
			string gameSign = TOnlineGameInfos.instance().gameSign;
			string gameClientVersion = TOnlineGameInfos.instance().clientVersion;
			m_DressPropComm.Init(url, ssoUrl, info.userName, info.password, gameSign, gameClientVersion);

			m_DressStoreComm.Init(info);
		}

		public List<TDressProp> getDressPropList(string categories, string subType)
		{
			return this.m_DressPropMgr.getDressPropList(categories, subType);
		}

		public bool IsOnOffer(string id)
		{
			return this.m_DressPropMgr.GetPropById(id) != null;
		}

		public TDressProp GetProp(TAvatarItem item)
		{
			return this.m_DressPropMgr.GetProp(item);
		}

		public TDressProp GetPropById(string id)
		{
			return this.m_DressPropMgr.GetPropById(id);
		}

		public List<TDressProp> getEquippedProps()
		{
			return this.m_DressPropMgr.getEquippedProps();
		}

		/// <summary>
		/// Each call also requests the player's money.
		/// </summary>
		public void requestData(bool isRefresh)
		{
			this.m_DressPropComm.GetProps(isRefresh, doReceivePropList);
			this.requestPlayerMoney();
		}

		public void requestPlayerMoney()
		{
			this.m_DressPropComm.getPlayerMoney(doReceivePlayerCoin);
		}

		private void doReceivePropList(bool isValid, string error, List<TBaseProp> props)
		{
			if (isValid)
			{
				this.m_DressPropMgr.UpdatePropData(props);
			}
			this.getPropListAction(isValid, error);
		}

		/// <summary>
		/// Chooses the request from storeType and status. Non-cloth dresses go to
		/// DressStore.BuyProduct; cloth dresses are equipped when psUnequipped and bought when
		/// psUnkown. Offers are bought, and owned items are renewed when expired or equipped when
		/// psUnequipped. Any other combination sends nothing.
		/// </summary>
		public void BuyProp(TDressProp prop)
		{
			if (prop.storeType == TStoreCategory.stDress)
			{
				if (!prop.category.strIsEqualIgnoreCase("cloth"))
				{
					this.m_DressStoreComm.BuyProduct(prop.id, doReceiveBuyDressResult);
				}
				else if (prop.status == TOwnStatus.psUnequipped)
				{
					GAImportBase.PropEquip(prop.id);
					this.m_DressPropComm.EquipProp(prop.id, doReceiveOperatePropResult);
				}
				else if (prop.status == TOwnStatus.psUnkown)
				{
					GAImportBase.BuyProp(prop.id);
					this.m_DressPropComm.BuyProp(prop.id, doReceiveOperatePropResult);
				}
			}
			else if (prop.storeType == TStoreCategory.stProp)
			{
				GAImportBase.BuyProp(prop.id);
				this.m_DressPropComm.BuyProp(prop.id, doReceiveOperatePropResult);
			}
			else if (prop.storeType == TStoreCategory.stPlayerProp)
			{
				if (prop.isExpired)
				{
					GAImportBase.PropRenewals(prop.id);
					this.m_DressPropComm.RenewalsProp(prop.id, doReceiveOperatePropResult);
				}
				else if (prop.status == TOwnStatus.psUnequipped)
				{
					GAImportBase.PropEquip(prop.id);
					this.m_DressPropComm.EquipProp(prop.id, doReceiveOperatePropResult);
				}
			}
		}

		private void doReceiveOperatePropResult(string error, TOperationResult result)
		{
			if (result != null && result.succ)
			{
				// An id equal to its res marks a plain dress, which is only marked equipped by
				// resource key; other props are merged as owned entries.
				if (result.now.id.strIsEqualIgnoreCase(result.now.attribute.res))
				{
					this.m_DressPropMgr.UpdateOwnDressInfo(result.now);
				}
				else
				{
					this.m_DressPropMgr.UpdateOwnInfo(result.now);
				}
				// A non-empty old id means a second prop changed as well, and it is merged as
				// owned too.
				if (!string.IsNullOrEmpty(result.old.id))
				{
					this.m_DressPropMgr.UpdateOwnInfo(result.old);
				}
			}
			this.operationResultAction(error, result);
		}

		private void doReceivePlayerCoin(string error, TQueryPlayerMoneyResult result)
		{
			getPlayerCoinResultAction(error, result);
		}

		void doReceiveBuyDressResult(TBuyDressResult result)
		{
			if (result.valid == true)
			{
				// Only a successful purchase marks the bought item as equipped with its remaining
				// time.
				this.m_DressPropMgr.UpdateOwnDressInfo(result.item);
			}
			buyDressResult(result);
		}
	}
}
