/*
 * Keeps one list of avatar dress shop entries that mixes plain dress items, items the server
 * offers for sale and items the player owns, and serves filtered, sorted views of it.
 * UpdateDressInfo first rebuilds the list from the reference avatars for the player's sex and
 * current outfit. UpdatePropData then folds in server props: a matching entry is replaced in place
 * by a TStoreOwnProp or TStoreSellProp wrapper that keeps the dress data but takes name, price and
 * life from the server. UpdateDressInfo and the merges set a dirty flag, and getDressPropList
 * recomputes equipped states and re-sorts only while that flag is set.
 */
using System;
using System.Collections.Generic;
using LitJson;
using GameBase;

namespace Generic.Store
{
	/// <summary>
	/// Base store entry built around a TDressAttribute. Category, sub type and resource key come
	/// from the avatar item and its extra config; the subclasses override display and price members
	/// but keep these.
	/// </summary>
	public class TDressProp
	{
		/// <summary>
		/// Always resets storeType to stDress, so the subclasses must call their own setter after
		/// this one, or the entry is sorted and routed as a plain dress.
		/// </summary>
		public void setDressInfo(TDressAttribute dressInfo)
		{
			m_DressInfo = dressInfo;
			m_storeType = TStoreCategory.stDress;
		}

		public string category
		{
			get
			{
				return this.m_DressInfo.m_item.type;
			}
		}

		public string subType
		{
			get
			{
				return this.m_DressInfo.m_extraInfo.sub_type;
			}
		}

		public virtual string id
		{
			get
			{
				return this.m_DressInfo.m_item.combineId;
			}
		}

		/// <summary>
		/// Unlike id, res is not overridden, so sell and owned entries still answer to the dress
		/// combineId. indexOfRes relies on this, while indexOfId matches the overridden id.
		/// </summary>
		public string res
		{
			get
			{
				return this.m_DressInfo.m_item.combineId;
			}
		}

		public virtual string name
		{
			get
			{
				return this.m_DressInfo.m_extraInfo.name;
			}
		}

		public virtual int level
		{
			get
			{
				return this.m_DressInfo.m_extraInfo.need_level;
			}
		}

		/// <summary>
		/// An equipped dress reports the time left on the worn item; any other status reports the
		/// configured validity time val_time.
		/// </summary>
		public virtual long life
		{
			get
			{
				if (this.m_OwnStatus == TOwnStatus.psEquipped)
				{
					return this.m_DressInfo.m_item.remainTime;
				}
				return (long)this.m_DressInfo.m_extraInfo.val_time;
			}
		}

		/// <summary>
		/// An equipped dress returns a zero price (0 coin, 0 money), so sortProps compares it as
		/// free; otherwise the sale price is used.
		/// </summary>
		public virtual TPrice price
		{
			get
			{
				if (this.m_OwnStatus != TOwnStatus.psEquipped)
				{
					return this.salePrice;
				}
				TPrice result = default(TPrice);
				result.coin = 0;
				result.money = 0;
				return result;
			}
		}

		/// <summary>
		/// Plain dresses are priced only in money: coin stays 0 and money is the configured price
		/// cast to int.
		/// </summary>
		public virtual TPrice salePrice
		{
			get
			{
				TPrice result = default(TPrice);
				result.coin = 0;
				result.money = (int)this.m_DressInfo.m_extraInfo.price;
				return result;
			}
		}

		public virtual string desc
		{
			get
			{
				return StoreMessages.csPropDefaultDesc;
			}
		}

		public virtual TOwnStatus status
		{
			get
			{
				return this.m_OwnStatus;
			}
			set
			{
				this.m_OwnStatus = value;
			}
		}

		/// <summary>
		/// A dress counts as expired only while it is equipped and has no time left; an unequipped
		/// dress with remainTime 0 is not expired.
		/// </summary>
		public virtual bool isExpired
		{
			get
			{
				return this.m_OwnStatus == TOwnStatus.psEquipped && this.m_DressInfo.m_item.remainTime == 0L;
			}
		}

		public virtual long rewardMoney
		{
			get
			{
				return 0L;
			}
		}

		public TDressAttribute DressInfo
		{
			get
			{
				return m_DressInfo;
			}
		}

		public TAvatarItem AvatarItem
		{
			get
			{
				return this.m_DressInfo.m_item;
			}
		}

		public TStoreCategory storeType
		{
			get
			{
				return this.m_storeType;
			}
		}

		private TDressAttribute m_DressInfo;

		protected TStoreCategory m_storeType;

		private TOwnStatus m_OwnStatus;
	}

	/// <summary>
	/// Entry for an item the server offers. Its status is the base field, isExpired is always false
	/// and salePrice equals price.
	/// </summary>
	public class TStoreSellProp : TDressProp
	{
		public void setSellInfo(TProp<TSellAttribute> prop)
		{
			m_storeType = TStoreCategory.stProp;
			m_sellProp = prop;
		}

		public override string name
		{
			get
			{
				return m_sellProp.name;
			}
		}

		public override string id
		{
			get
			{
				return this.m_sellProp.id;
			}
		}

		public override int level
		{
			get
			{
				return this.m_sellProp.attribute.level;
			}
		}

		public override long life
		{
			get
			{
				return this.m_sellProp.attribute.life;
			}
		}

		public override TPrice price
		{
			get
			{
				return this.m_sellProp.attribute.price;
			}
		}

		public override TPrice salePrice
		{
			get
			{
				return this.price;
			}
		}

		public override string desc
		{
			get
			{
				return this.m_sellProp.desc;
			}
		}

		public override bool isExpired
		{
			get
			{
				return false;
			}
		}

		public override long rewardMoney
		{
			get
			{
				return this.m_sellProp.attribute.rewardMoney;
			}
		}

		private TProp<TSellAttribute> m_sellProp;
	}

	/// <summary>
	/// Entry for an item the player owns. Status is read from the server attribute, and the entry
	/// is expired once life is 0 or below.
	/// </summary>
	public class TStoreOwnProp : TDressProp
	{
		public void setOwnInfo(TProp<TOwnAttribute> Prop)
		{
			m_storeType = TStoreCategory.stPlayerProp;
			m_ownProp = Prop;
		}

		public override string name
		{
			get
			{
				return m_ownProp.name;
			}
		}

		public override string id
		{
			get
			{
				return this.m_ownProp.id;
			}
		}

		public override int level
		{
			get
			{
				return this.m_ownProp.attribute.level;
			}
		}

		public override long life
		{
			get
			{
				return this.m_ownProp.attribute.life;
			}
		}

		public override TPrice price
		{
			get
			{
				return this.m_ownProp.attribute.price;
			}
		}

		public override TPrice salePrice
		{
			get
			{
				return this.m_ownProp.attribute.salePrice;
			}
		}

		public override string desc
		{
			get
			{
				return this.m_ownProp.desc;
			}
		}

		public override TOwnStatus status
		{
			get
			{
				return this.m_ownProp.attribute.status;
			}
		}

		public override bool isExpired
		{
			get
			{
				return m_ownProp.attribute.life <= 0L;
			}
		}

		private TProp<TOwnAttribute> m_ownProp;
	}

	public class TDressPropMgr
	{
		/// <summary>
		/// Applies pending changes lazily. With m_isChanged set, it first demotes dress entries
		/// superseded by an equipped owned item, then sorts m_PropData in place, and only then
		/// filters.
		/// </summary>
		public List<TDressProp> getDressPropList(string categories, string subType)
		{
			if (this.m_isChanged)
			{
				this.resetEquippedDressStatus();
				this.sortProps(this.m_PropData);
				this.m_isChanged = false;
			}
			return this.getStorePropsOnOffer(this.m_PropData, categories, subType);
		}

		/// <summary>
		/// Builds a standalone equipped entry for an avatar item; the entry is not added to
		/// m_PropData.
		/// </summary>
		public static TDressProp GetDefaultGenericDressProp(TAvatarItem item)
		{
			TDressAttribute dressAttr = default(TDressAttribute);
			dressAttr.m_item = item;
			dressAttr.m_extraInfo = DressExtraConfigs.instance().getInfo(item);
			TDressProp dressProp = new TDressProp();
			dressProp.status = TOwnStatus.psEquipped;
			dressProp.setDressInfo(dressAttr);
			return dressProp;
		}

		/// <summary>
		/// Looks up by dress combineId through res, so sell and owned entries are also found by
		/// their dress key; returns null when nothing matches.
		/// </summary>
		public TDressProp GetProp(TAvatarItem item)
		{
			int index = this.indexOfRes(item.combineId, this.m_PropData);
			TDressProp result;
			if (index < 0)
			{
				result = null;
			}
			else
			{
				result = this.m_PropData[index];
			}
			return result;
		}

		public List<TDressProp> getEquippedProps()
		{
			return this.findEquippedProps(this.m_PropData);
		}

		/// <summary>
		/// Matches the overridden id with ==, so sell and owned entries are found by server prop id
		/// and plain dresses by combineId.
		/// </summary>
		public TDressProp GetPropById(string id)
		{
			int index = this.indexOfId(id, this.m_PropData);
			TDressProp result;
			if (index < 0)
			{
				result = null;
			}
			else
			{
				result = this.m_PropData[index];
			}
			return result;
		}

		/// <summary>
		/// Splits server props by dataTag into sell and own lists and deserializes each data string
		/// with LitJson into the matching attribute. Props with a null tag or any other tag are
		/// dropped.
		/// </summary>
		public void UpdatePropData(List<TBaseProp> props)
		{
			List<TProp<TSellAttribute>> sellProps = new List<TProp<TSellAttribute>>();
			List<TProp<TOwnAttribute>> ownProps = new List<TProp<TOwnAttribute>>();
			using (List<TBaseProp>.Enumerator enumerator = props.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TBaseProp baseProp = enumerator.Current;
					string dataTag = baseProp.dataTag;
					if (dataTag != null)
					{
						if (dataTag == csPropSellType)
						{
							TProp<TSellAttribute> sellProp = default(TProp<TSellAttribute>);
							sellProp.id = baseProp.id;
							sellProp.name = baseProp.name;
							sellProp.desc = baseProp.desc;
							sellProp.attribute = JsonMapper.ToObject<TSellAttribute>(baseProp.data);
							sellProps.Add(sellProp);
							continue;
						}
						if (dataTag == csPropOwnType)
						{
							TProp<TOwnAttribute> ownProp = default(TProp<TOwnAttribute>);
							ownProp.id = baseProp.id;
							ownProp.name = baseProp.name;
							ownProp.desc = baseProp.desc;
							ownProp.attribute = JsonMapper.ToObject<TOwnAttribute>(baseProp.data);
							ownProps.Add(ownProp);
							continue;
						}
					}
				}
			}
			// Owned props are merged first so that offers for items already owned can be
			// discarded. For each owned prop, the first sell prop with the same res is removed:
			// owning res A with offers for A and B leaves only B to merge.
			this.UpdateOwnInfo(ownProps);
			using (List<TProp<TOwnAttribute>>.Enumerator ownEnumerator = ownProps.GetEnumerator())
			{
				while (ownEnumerator.MoveNext())
				{
					TProp<TOwnAttribute> ownProp = ownEnumerator.Current;
					int index = this.indexOfSellProps(ownProp.attribute.res, sellProps);
					if (index >= 0)
					{
						sellProps.RemoveAt(index);
					}
				}
			}
			this.UpdateSellInfo(sellProps);
		}

		/// <summary>
		/// Rebuilds the list from scratch and discards merged sell and owned entries, so
		/// UpdatePropData must run again afterwards. Only reference avatars that pass the
		/// SilverDressStore support check are listed.
		/// </summary>
		public void UpdateDressInfo(TSex sex, TAvatarType ownerType)
		{
			this.m_PropData.Clear();
			this.m_Sex = sex;
			foreach (string category in TAvatarDefinitions.MeshCategories)
			{
				TAvatarItem equippedItem = ownerType.getAvatarItemByCategory(category);
				List<TAvatarItem> referenceAvatars = GameBase.Avatar.TCharacterCategories.getReferenceAvatars(sex, category);
				if (referenceAvatars != null)
				{
					if (referenceAvatars.Count > 0)
					{
						for (int i = 0; i < referenceAvatars.Count; i++)
						{
							bool isSupportedDress = DressConfigsUtil.getIsSupportedDress(referenceAvatars[i], "SilverDressStore");
							if (!isSupportedDress)
							{
								continue;
							}
							TDressAttribute dressAttr = default(TDressAttribute);
							dressAttr.m_item = referenceAvatars[i];
							dressAttr.m_extraInfo = DressExtraConfigs.instance().getInfo(referenceAvatars[i]);
							// The entry whose combineId matches what is worn in this category
							// takes over its remaining time and is marked equipped; all others
							// start as psUnkown.
							bool isEquipped = equippedItem.combineId.strIsEqualIgnoreCase(dressAttr.m_item.combineId);
							if (isEquipped)
								dressAttr.m_item.remainTime = equippedItem.remainTime;
							TDressProp dressProp = new TDressProp();
							dressProp.status = (isEquipped ? TOwnStatus.psEquipped : TOwnStatus.psUnkown);
							dressProp.setDressInfo(dressAttr);
							this.m_PropData.Add(dressProp);
						}
					}
				}
			}
			this.m_isChanged = true;
		}

		/// <summary>
		/// Synthesizes dress data for a server resource that has no reference avatar. It is typed
		/// as cloth with the first sub type for the sex, and the item gets only what
		/// parseCombineAvatarKey fills in from combineId.
		/// </summary>
		private static TDressAttribute createDressAttribute(string combineId, TSex sex)
		{
			string[] subTypes = (sex != TSex.sxMale) ? TAvatarDefinitions.FemaleClothSubTypes : TAvatarDefinitions.MaleClothSubTypes;
			TDressAttribute result = default(TDressAttribute);
			result.m_item.type = "cloth";
			result.m_extraInfo = new DressExtraInfo();
			result.m_extraInfo.sub_type = subTypes[0];
			TAvatarDefinitions.parseCombineAvatarKey(combineId, ref result.m_item);
			return result;
		}

		private void UpdateSellInfo(List<TProp<TSellAttribute>> props)
		{
			using (List<TProp<TSellAttribute>>.Enumerator enumerator = props.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TProp<TSellAttribute> prop = enumerator.Current;
					TStoreSellProp sellProp = new TStoreSellProp();
					// Sell props are matched against the entry id, not res. A hit replaces that
					// entry in place and keeps its dress data; a miss appends a new entry
					// synthesized with m_Sex.
					int index = this.indexOfId(prop.attribute.res, this.m_PropData);
					if (index >= 0)
					{
						TDressProp dressProp = this.m_PropData[index];
						// setDressInfo must run before setSellInfo, because it resets storeType to
						// stDress.
						sellProp.setDressInfo(dressProp.DressInfo);
						sellProp.setSellInfo(prop);
						this.m_PropData[index] = sellProp;
					}
					else
					{
						sellProp.setDressInfo(TDressPropMgr.createDressAttribute(prop.attribute.res, m_Sex));
						sellProp.setSellInfo(prop);
						this.m_PropData.Add(sellProp);
					}
				}
			}
			this.m_isChanged = true;
		}

		private void UpdateOwnInfo(List<TProp<TOwnAttribute>> props)
		{
			using (List<TProp<TOwnAttribute>>.Enumerator enumerator = props.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TProp<TOwnAttribute> newProp = enumerator.Current;
					this.UpdateOwnInfo(newProp);
				}
			}
			this.m_isChanged = true;
		}

		/// <summary>
		/// Removes only the first stProp entry with the same res; owned and plain dress entries are
		/// left alone.
		/// </summary>
		private void removeSellProp(TProp<TOwnAttribute> prop)
		{
			int index = this.indexOfSellProps(prop.attribute.res, this.m_PropData);
			if (index >= 0)
			{
				this.m_PropData.RemoveAt(index);
			}
		}

		/// <summary>
		/// For each equipped owned item, marks the first equipped plain dress of the same category
		/// as psUnequipped, so an owned item worn in a category wins over the dress marked equipped
		/// there.
		/// </summary>
		private void resetEquippedDressStatus()
		{
			List<TDressProp> equippedProps = this.findEquippedProps(this.m_PropData);
			using (List<TDressProp>.Enumerator enumerator = equippedProps.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TDressProp equippedProp = enumerator.Current;
					int index = this.indexOfEquippedDress(equippedProp.category, this.m_PropData);
					if (index >= 0)
					{
						TDressProp dressProp = this.m_PropData[index];
						dressProp.status = TOwnStatus.psUnequipped;
					}
				}
			}
		}

		/// <summary>
		/// The entry with the same res is replaced by an owned wrapper that keeps its dress data,
		/// or a new entry is appended. After that, any separate sell entry for that res is removed.
		/// </summary>
		public void UpdateOwnInfo(TProp<TOwnAttribute> newProp)
		{
			TStoreOwnProp ownProp = new TStoreOwnProp();
			int index = this.indexOfRes(newProp.attribute.res, this.m_PropData);
			if (index >= 0)
			{
				TDressProp dressProp = this.m_PropData[index];
				ownProp.setDressInfo(dressProp.DressInfo);
				ownProp.setOwnInfo(newProp);
				this.m_PropData[index] = ownProp;
			}
			else
			{
				ownProp.setDressInfo(TDressPropMgr.createDressAttribute(newProp.attribute.res, m_Sex));
				ownProp.setOwnInfo(newProp);
				this.m_PropData.Add(ownProp);
			}
			this.removeSellProp(newProp);
			this.m_isChanged = true;
		}

		/// <summary>
		/// Used when the owned prop's id is the resource key itself; its life becomes the remaining
		/// time.
		/// </summary>
		public void UpdateOwnDressInfo(TProp<TOwnAttribute> prop)
		{
			this.resetDressInfo(prop.id, prop.attribute.life);
		}

		public void UpdateOwnDressInfo(TAvatarItem item)
		{
			this.resetDressInfo(item.combineId, item.remainTime);
		}

		/// <summary>
		/// Marks the entry for resId as worn. Every plain dress of its category is reset to
		/// psUnkown first, then the target gets the new remaining time and psEquipped. Does nothing
		/// when resId is not listed.
		/// </summary>
		private void resetDressInfo(string resId, long remainTime)
		{
			int index = this.indexOfRes(resId, this.m_PropData);
			if (index < 0)
				return;
			TDressProp dressProp = this.m_PropData[index];
			using (List<TDressProp>.Enumerator enumerator = this.m_PropData.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TDressProp otherProp = enumerator.Current;
					if (otherProp.storeType == TStoreCategory.stDress)
					{
						if (otherProp.category.strIsEqualIgnoreCase(dressProp.category))
						{
							otherProp.status = TOwnStatus.psUnkown;
						}
					}
				}
			}
			// DressInfo hands back a copy of the struct, so the edited copy has to be written back
			// through setDressInfo.
			TDressAttribute dressInfo = dressProp.DressInfo;
			dressInfo.m_item.remainTime = remainTime;
			dressProp.status = TOwnStatus.psEquipped;
			dressProp.setDressInfo(dressInfo);
		}

		/// <summary>
		/// Orders by coin, then by money, and returns the raw difference. For example, coin 0,
		/// money 50 against coin 0, money 30 gives 20, so the first sorts after the second.
		/// </summary>
		private static int comparePrice(TPrice price1, TPrice price2)
		{
			int result;
			if (price1.coin == price2.coin && price1.money == price2.money)
			{
				result = 0;
			}
			else if (price1.coin == price2.coin)
			{
				result = price1.money - price2.money;
			}
			else
			{
				result = price1.coin - price2.coin;
			}
			return result;
		}

		private void sortProps(List<TDressProp> storeProps)
		{
			// Groups by storeType value first. Within a group, plain dresses and entries with
			// equal status sort by ascending price; other entries sort by status value. List.Sort
			// is not stable, so ties may reorder.
			storeProps.Sort((TDressProp x, TDressProp y) => (x.storeType != y.storeType) ? ((int)x.storeType - (int)y.storeType) : ((x.storeType == TStoreCategory.stDress || y.storeType == TStoreCategory.stDress || x.status == y.status) ? TDressPropMgr.comparePrice(x.price, y.price) : ((int)x.status - (int)y.status)));
		}

		private int indexOfId(string id, List<TDressProp> props)
		{
			return props.FindIndex(delegate(TDressProp prop)
			{
				return prop.id == id;
			});
		}

		private int indexOfRes(string resId, List<TDressProp> props)
		{
			return props.FindIndex(delegate(TDressProp prop)
			{
				return prop.res.strIsEqualIgnoreCase(resId);
			});
		}

		/// <summary>
		/// Finds the first plain dress entry of the category that is currently marked equipped.
		/// </summary>
		private int indexOfEquippedDress(string category, List<TDressProp> props)
		{
			return props.FindIndex(delegate(TDressProp prop)
			{
				return prop.category.strIsEqualIgnoreCase(category) && prop.storeType == TStoreCategory.stDress && prop.status == TOwnStatus.psEquipped;
			});
		}

		private int indexOfSellProps(string resId, List<TProp<TSellAttribute>> props)
		{
			return props.FindIndex(delegate(TProp<TSellAttribute> prop)
			{
				return prop.attribute.res.strIsEqualIgnoreCase(resId);
			});
		}

		/// <summary>
		/// Like indexOfRes, but matches only stProp entries.
		/// </summary>
		private int indexOfSellProps(string resId, List<TDressProp> props)
		{
			return props.FindIndex(delegate(TDressProp prop)
			{
				return prop.res.strIsEqualIgnoreCase(resId) && prop.storeType == TStoreCategory.stProp;
			});
		}

		private List<TDressProp> findEquippedProps(List<TDressProp> props)
		{
			// Collects only owned stPlayerProp entries whose status is psEquipped; plain dresses
			// are not included.
			return props.FindAll((TDressProp prop) => prop.storeType == TStoreCategory.stPlayerProp && prop.status == TOwnStatus.psEquipped);
		}

		/// <summary>
		/// A null or empty category returns everything. Otherwise the category must match, and
		/// subType narrows the result only when it is non-empty. FindAll returns a new list.
		/// </summary>
		private List<TDressProp> getStorePropsOnOffer(List<TDressProp> storeProps, string category, string subType)
		{
			return storeProps.FindAll(delegate(TDressProp prop)
			{
				if (!string.IsNullOrEmpty(category))
				{
					bool isSameCategory = prop.category.strIsEqualIgnoreCase(category);
					return isSameCategory && (string.IsNullOrEmpty(subType) || prop.subType.strIsEqualIgnoreCase(subType));
				}
				return true;
			});
		}

		/// <summary>
		/// dataTag values that mark a server prop as an offer or as owned by the player.
		/// </summary>
		private const string csPropSellType = "wuxing-sell";

		private const string csPropOwnType = "wuxing-own";

		/// <summary>
		/// Set by UpdateDressInfo and the merge methods; cleared by getDressPropList after
		/// re-sorting.
		/// </summary>
		private bool m_isChanged;

		/// <summary>
		/// Single list holding all three kinds of entry, told apart by storeType.
		/// </summary>
		private List<TDressProp> m_PropData = new List<TDressProp>();

		/// <summary>
		/// Set by UpdateDressInfo and used to pick sub types when entries have to be synthesized.
		/// </summary>
		private TSex m_Sex;
	}
}
