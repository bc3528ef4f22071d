/*
 * Drives the dress store page, where one preview character per UI cell shows a prop of the
 * selected show type and picking a cell dresses the main Character in that item. Awake builds the
 * preview objects and wires the DressPropStore callbacks. Init stores the player record and view,
 * starts the store with the login, sex and avatar, and resets the page. When the prop list
 * arrives, equipped props are applied to Character and the page is rebuilt through
 * OnShowIndexChanged, which selects the cell matching the worn item and calls
 * OnCellSelectedChanged. Purchase and operation results update the shared player record, its money
 * view and Character's avatar.
 */
using System;
using GameBase;
using GameBase.Avatar;
using System.Collections.Generic;
using Components;
using UnityEngine;

namespace Generic.Store
{
    public class DressScenes : MonoBehaviour, IStoreGUIListener
    {
        // 衣服离主镜头距离
        const float csDressLocalZ = 70f;
        /// <summary>
        /// Uniform scale for non-hair previews and for the selection effect; hair previews use
        /// csHairScale instead, chosen in getDressProductLocalScale.
        /// </summary>
        const float csGenericScale = 10f;
        const float csHairScale = 15f;

        public GameObject DressPrefab = null;
        public DressGUI DressUI = null;
        public GameObject SelectedEffectPrefab = null;

        public BaseCharacter Character = null;

        public DressPropStore m_DressPropStore = null;

        /// <summary>
        /// Local rotation given to every preview object and to the selection effect: tilted 10
        /// degrees about X and turned 180 degrees about Y.
        /// </summary>
        private Vector3 m_DressLocalEulerAngles = new Vector3(10f, 180f, 0f);

        private StorePlayerInfo m_ReferencePlayerInfoView = null;
        private TCharacterBase m_ReferencePlayerInfo = null;


        /// <summary>
        /// One preview character per DressUI cell, in cell order, so index i here is cell i in
        /// DressUI; filled once by createDressObjects and reused for every page.
        /// </summary>
        private List<BaseCharacter> m_DressObjects = new List<BaseCharacter>();
        private GameObject m_SelectedEffect = null;
        /// <summary>
        /// False until the first prop-list reply; that first reply fires InitCompletionEvents, and
        /// later replies clear the waiting indicator instead.
        /// </summary>
        private bool m_InitDone = false;
        /// <summary>
        /// Last value passed to SetIsVisible; avatars rebuilt afterwards copy it onto their
        /// SkinnedMeshRenderer so they follow the page's visibility.
        /// </summary>
        private bool m_PageVisible = true;

        public TOnInitCompletionEvents InitCompletionEvents = new TOnInitCompletionEvents();

        void Awake()
        {
            // Preview objects come from the cell count DressUI reports; createDressObjects returns
            // early once the list is filled, so repeated calls add nothing.
            createDressObjects();

            DressUI.SetDelegate(this);

            m_DressPropStore.buyDressResult = didReceivePurchaseResult;

            m_DressPropStore.getPropListAction = didReceivePropList;
            m_DressPropStore.operationResultAction = didReceiveOperatePropResult;
            m_DressPropStore.getPlayerCoinResultAction = onUpdateCoin;
        }

        /// <summary>
        /// onInitCompletion is added to InitCompletionEvents and is invoked with this game object
        /// when the first prop list arrives in didReceivePropList.
        /// </summary>
        public void Init(UnityEngine.Events.UnityAction<GameObject> onInitCompletion,
            StorePlayerInfo playerInfoView, TCharacterBase playerInfo, TLoginInfo loginInfo)
        {
            this.m_ReferencePlayerInfo = playerInfo;
            this.m_ReferencePlayerInfoView = playerInfoView;
            this.DressUI.SetReferencePlayerInfo(this.m_ReferencePlayerInfo);

            InitCompletionEvents.AddListener(onInitCompletion);

            // The store gets the player's sex and saved avatar before updateDressesConfig asks it
            // for data.
            m_DressPropStore.Init(loginInfo, this.m_ReferencePlayerInfo.m_Sex, this.m_ReferencePlayerInfo.m_Avatar);

            updateDressesConfig();
        }

        /// <summary>
        /// Only the preview at index auto-rotates; the old selection effect is destroyed, and for
        /// an index inside the list a new one is parented to that cell and moved down by a quarter
        /// of the cell's rect height, e.g. 50 units for a 200-high cell. An index of -1 leaves no
        /// effect and no rotating preview.
        /// </summary>
        private void resetSelectedCellIndex(int index)
        {
            for (int i = 0; i < m_DressObjects.Count; i++)
                m_DressObjects[i].isAutoChrRotation = (i == index);

            GameBase.EngineImport.UnityImport.freeAndNil(ref m_SelectedEffect);
            if (index >= 0 && index < m_DressObjects.Count)
            {
                var dressTransform = DressUI.GetCellRectTransform(index);
                m_SelectedEffect = Instantiate(SelectedEffectPrefab, dressTransform.position, dressTransform.rotation) as GameObject;
                m_SelectedEffect.transform.SetParent(dressTransform);
                m_SelectedEffect.transform.localPosition = Vector3.down * dressTransform.rect.size.y * 0.25f;
                m_SelectedEffect.transform.localEulerAngles = m_DressLocalEulerAngles;
                m_SelectedEffect.transform.localScale = Vector3.one * csGenericScale;
            }
        }

        private void initCharacter(BaseCharacter chr, bool isPlayingIdles)
        {
            if (chr != null)
                chr.Init(isPlayingIdles);
        }

        /// <summary>
        /// Maps DressUI.SelectedShowIndex to a category: indices below the cloth subtype count give
        /// "cloth", the next "hair", the one after "skin", any later one "cloth", and a negative
        /// index an empty string. With 4 subtypes, index 4 gives "hair" and 5 gives "skin".
        /// </summary>
        private string getSelectedShowTypeDressCategory()
        {
            if (DressUI.SelectedShowIndex < 0)
                return string.Empty;

            string[] subTypes = clothSubTypes(m_ReferencePlayerInfo.m_Sex);
            if (DressUI.SelectedShowIndex < subTypes.Length)
                return "cloth";

            int backgroundIndex = DressUI.SelectedShowIndex - subTypes.Length;
            string styleCategory = string.Empty;
            switch (backgroundIndex)
            {
                case 0:
                    styleCategory = "hair";
                    break;
                case 1:
                    styleCategory = "skin";
                    break;
                default:
                    styleCategory = "cloth";
                    break;
            }
            return styleCategory;
        }

        /// <summary>
        /// Instantiates DressPrefab under each cell's RectTransform with unit scale and the shared
        /// rotation and keeps its BaseCharacter; OnShowIndexChanged later sets the position and
        /// scale for the page.
        /// </summary>
        private void createDressObjects()
        {
            if (m_DressObjects.Count > 0)
                return;
            for (int i = 0; i < DressUI.CellCount; i++)
            {
                var dressTransform = DressUI.GetCellRectTransform(i);
                var renderer = Instantiate(DressPrefab, dressTransform.position, dressTransform.rotation) as GameObject;
                var chr = renderer.GetComponent<BaseCharacter>();
                renderer.transform.SetParent(dressTransform);
                renderer.transform.localScale = Vector3.one;
                renderer.transform.localEulerAngles = m_DressLocalEulerAngles;
                m_DressObjects.Add(chr);
            }
        }

        /// <summary>
        /// After Character rebuilds its avatar, the page visibility is copied onto the new renderer
        /// so the model follows the last SetIsVisible.
        /// </summary>
        private void createAvatar(TSex gender, TAvatarType avatar)
        {
            Character.createAvatar(gender, avatar);
            if (Character.refCharacter != null)
                Character.refCharacter.GetComponent<SkinnedMeshRenderer>().enabled = m_PageVisible;
        }

        /// <summary>
        /// Empties every preview and the cell hints; the preview objects themselves stay in the
        /// list for reuse.
        /// </summary>
        private void clearDressObjects()
        {
            foreach (BaseCharacter chr in m_DressObjects)
                chr.clearAll();
            DressUI.ClearCellHints();
        }

        private Vector3 getDressProductLocalScale()
        {
            if (getSelectedShowTypeDressCategory() == "hair")
                return csHairScale * Vector3.one;
            else
                return csGenericScale * Vector3.one;
        }

        /// <summary>
        /// Converts a screen point to a world point at depth z: the distance |cameraZ - z| is the
        /// screen depth for ScreenToWorldPoint, then the result's z is pinned to z. E.g. a camera
        /// at z -10 and z 70 give a depth of 80.
        /// </summary>
        private Vector3 getProductPosition(Vector2 screenPosition, float z)
        {
            var position = (Vector3)screenPosition;
            position.z = Mathf.Abs(Camera.main.transform.position.z - z);
            position = Camera.main.ScreenToWorldPoint(position);
            position.z = z;
            return position;
        }

        private void playDressUpAnimation()
        {
             if (Character != null)
                Character.PlayDressUpAnimation();
        }

        /// <summary>
        /// Any sex other than male gets the female subtype list.
        /// </summary>
        static private string[] clothSubTypes(TSex gender)
        {
            if (gender == TSex.sxMale)
                return TAvatarDefinitions.MaleClothSubTypes;
            else
                return TAvatarDefinitions.FemaleClothSubTypes;
        }

        /// <summary>
        /// The category comes from DressUI's selected show index while the cloth subtype comes from
        /// showTypeIndex; an index past the subtype list, as for hair or skin, passes an empty
        /// subtype.
        /// </summary>
        private List<TDressProp> getCurrentPageProps(int showTypeIndex)
        {
            string[] subTypes = clothSubTypes(m_ReferencePlayerInfo.m_Sex);
            string styleCategory = getSelectedShowTypeDressCategory();
            string clothSubType = showTypeIndex >= 0 && showTypeIndex < subTypes.Length ? subTypes[showTypeIndex] : string.Empty;
            return m_DressPropStore.getDressPropList(styleCategory, clothSubType);
        }

        /// <summary>
        /// Writes commodityInfo into Character's avatar for its category every time, but the change
        /// sound, model rebuild and idle restart happen only when it differs from the item already
        /// there; the dress-up animation plays only when isPurchased is false.
        /// </summary>
        private void directyChangeClothing(bool isPurchased, TAvatarItem commodityInfo)
        {
            var category = commodityInfo.type;

            var item = Character.refAvatarType.getAvatarItemByCategory(category);
            bool changed = !TAvatarItem.avatarIsEquals(item, commodityInfo);

            Character.refAvatarType.setAvatarItemByCategory(category, commodityInfo);

            if (changed)
            {
                StoreAudioSources.instance().playMyDressChanged();
                TAvatarType newAvatar = new TAvatarType();
                newAvatar.assign(Character.refAvatarType);
                createAvatar(Character.sex, newAvatar);
                if (!isPurchased)
                    playDressUpAnimation();
                initCharacter(Character, true);
            }
        }

        /// <summary>
        /// Applies visibility to the UI, every preview renderer, the selection effect and
        /// Character's renderer, and keeps the flag for avatars built later.
        /// </summary>
        public void SetIsVisible(bool visible)
        {
            m_PageVisible = visible;
            DressUI.SetIsVisible(visible);
            foreach (var chr in m_DressObjects)
            {
                if (chr.refCharacter != null)
                    chr.refCharacter.GetComponent<SkinnedMeshRenderer>().enabled = visible;
            }

            if (m_SelectedEffect != null)
                m_SelectedEffect.SetActive(visible);

            if (Character.refCharacter != null)
                Character.refCharacter.GetComponent<SkinnedMeshRenderer>().enabled = visible;
        }

        public void RefreshMoney()
        {
            m_DressPropStore.requestPlayerMoney();
        }

        /// <summary>
        /// Resets the page to the first show type: asks the store for data (answered in
        /// didReceivePropList), clears previews, sets the sex-specific show type names, rebuilds
        /// Character from the saved avatar and shows details for the item worn in the first
        /// category, as its store prop when on offer, else a default prop built from it.
        /// </summary>
        private void updateDressesConfig()
        {
            m_DressPropStore.requestData(true);

            DressUI.HideDetailInfos();
            clearDressObjects();
            string[] showTypes = (m_ReferencePlayerInfo.m_Sex == TSex.sxMale) ? Messages.csMaleDressTypes : Messages.csFemaleDressTypes;
            DressUI.SetShowTypes(showTypes);

            createAvatar(m_ReferencePlayerInfo.m_Sex, m_ReferencePlayerInfo.m_Avatar);
            initCharacter(Character, true);

            // Every preview object counts as a valid cell.
            DressUI.SetValidCellCount(m_DressObjects.Count);

            // Set before getSelectedShowTypeDressCategory below, so the category read is the one
            // for index 0.
            DressUI.SelectedShowIndex = 0;

            string styleCategory = getSelectedShowTypeDressCategory();
            TAvatarItem item = Character.refAvatarType.getAvatarItemByCategory(styleCategory);
            if (m_DressPropStore.IsOnOffer(item.combineId))
                DressUI.ShowDetail(m_DressPropStore.GetPropById(item.combineId));
            else
            {
                DressUI.ShowDetail(TDressPropMgr.GetDefaultGenericDressProp(item));
            }
        }


        #region IStoreUIListener Members

        // 收到错误
        public void didReceiveError(string  str)
        {
            MessageBox.ShowMessage(str, null, null);
        }

        // 收到购买
        public void didReceivePurchaseResult(TBuyDressResult result)
        {
            // Clears the waiting indicator shown by RequestToBuyProduct, whatever the outcome.
            Waiting.ClearInstance();

            if (result.valid)
            {
                m_ReferencePlayerInfo.m_Chip = result.remainMoney;
                m_ReferencePlayerInfoView.UpdateMoney(result.remainMoney);
                m_ReferencePlayerInfo.m_Avatar.setAvatarItemByCategory(result.item.type, result.item);
                var boughtProp = m_DressPropStore.GetPropById(result.item.combineId);
                GAImportBase.BuyDress(result.item.combineId, boughtProp.salePrice.money, false);
                // isPurchased true here, so no dress-up animation plays.
                directyChangeClothing(true, result.item);

                DressUI.ShowDetail(boughtProp);
            }
            DressUI.ShowBuyResult(result.valid, result.feedback);
        }

        /// <summary>
        /// Rebuilds previews for a show type: each of the first min(cells, props) previews gets an
        /// avatar holding only that prop's item in the current category, placed csDressLocalZ
        /// forward and scaled; cells past the prop count stay cleared. E.g. 8 cells and 5 props
        /// fill cells 0 to 4. The preview whose combineId matches Character's worn item, ignoring
        /// case, becomes the selection, or -1 if none.
        /// </summary>
        public void OnShowIndexChanged(int showIndex)
        {
            // create dresses
            clearDressObjects();
            var props = getCurrentPageProps(showIndex);
            int selectedIndex = -1;
            if (props.Count > 0)
            {
                TAvatarType newAvatar = new TAvatarType();
                string styleCategory = getSelectedShowTypeDressCategory();
                TAvatarItem currenItem = Character.refAvatarType.getAvatarItemByCategory(styleCategory);
                for (int i = 0; i < m_DressObjects.Count && i < props.Count; i++)
                {
                    var prop = props[i];
                    // Cleared for each cell so only this prop's item is set before createAvatar.
                    newAvatar.clear();
                    newAvatar.setAvatarItemByCategory(styleCategory, prop.AvatarItem);
                    DressUI.SetCellHint(i, prop);
                    m_DressObjects[i].transform.localPosition = Vector3.forward * csDressLocalZ;
                    m_DressObjects[i].transform.localScale = getDressProductLocalScale();
                    m_DressObjects[i].createAvatar(m_ReferencePlayerInfo.m_Sex, newAvatar);
                    if (m_DressObjects[i].refCharacter != null)
                        m_DressObjects[i].refCharacter.GetComponent<SkinnedMeshRenderer>().enabled = m_PageVisible;

                    initCharacter(m_DressObjects[i], false);
                    // Moves the preview vertically so its mesh bounds centre lands on the object's
                    // own position; x and z of the offset are zeroed. E.g. position y 0 and bounds
                    // centre y 12 move the object down 12.
                    if (m_DressObjects[i].refCharacter != null)
                    {
                        Vector3 objPosition = m_DressObjects[i].transform.position;
                        Vector3 commodityPosition = m_DressObjects[i].refCharacter.renderer.bounds.center;
                        Vector3 delta = objPosition - commodityPosition;
                        delta.x = delta.z = 0f;
                        m_DressObjects[i].transform.position += delta;
                    }

                    if (SysImport.strIsEqualIgnoreCase(currenItem.combineId, prop.AvatarItem.combineId))
                        selectedIndex = i;
                }
            }
            // The UI selection is set directly, and OnCellSelectedChanged is called here to apply
            // the effect and dressing for it; with -1 nothing is dressed.
            DressUI.SelectedCellIndex = selectedIndex;
            OnCellSelectedChanged(selectedIndex);
        }

        // 当cell有hover发生变化, hover能先于selected发生
        public void OnCellHoverChanged(int index, int prevHoverIndex)
        {
        }


        // 当cell selected发生索引, 在selected发生变化前
        // 如果index为-1表示取消对cell的选中
        public void OnCellSelectedChanged(int index)
        {
            // 产生效果
            resetSelectedCellIndex(index);

            // The item is read back from the preview's avatar, so it is the one OnShowIndexChanged
            // placed there; Character tries it on with the dress-up animation and details show its
            // store prop.
            if (index < m_DressObjects.Count && index >= 0)
            {
                string category = getSelectedShowTypeDressCategory();
                TAvatarItem item = m_DressObjects[index].refAvatarType.getAvatarItemByCategory(category);
                directyChangeClothing(false, item);
                DressUI.ShowDetail(m_DressPropStore.GetProp(item));
            }
        }
        #endregion

        #region IStoreDressGUIListener Members

        /// <summary>
        /// Shows a waiting indicator that a later store callback clears; with no store assigned
        /// nothing is sent.
        /// </summary>
        public void RequestToBuyProduct(string productIdentifer)
        {
            if (GameBase.TextLog.canWriteLog(TLogType.ltAssert))
                GameBase.TextLog.writeLineWithParams(TLogType.ltAssert, "RequestToBuyProduct: {0}", productIdentifer);

            if (m_DressPropStore != null)
            {
                Waiting.CreateInstance("正在处理您的订单，请稍候...");
                m_DressPropStore.BuyProp(m_DressPropStore.GetPropById(productIdentifer));
            }
        }

        #endregion


        /// <summary>
        /// Reply to RefreshMoney: an error is logged and shown and stops here; otherwise coin and
        /// money go to the player record and its view. Null data with no error changes nothing.
        /// </summary>
        private void onUpdateCoin(string error, TQueryPlayerMoneyResult data)
        {
            if (!string.IsNullOrEmpty(error))
            {
                TextLog.writeLine(TLogType.ltError, "onUpdateCoin: " + error);
                MessageBox.ShowMessage(error, null, null);
                return;
            }

            if (data != null)
            {
                m_ReferencePlayerInfo.m_Gold = data.coin;
                m_ReferencePlayerInfo.m_Chip = data.money;
                m_ReferencePlayerInfoView.UpdateMoney(data.money);
                m_ReferencePlayerInfoView.UpdateGold(data.coin);
            }
        }

        /// <summary>
        /// The first reply, even one with an error, completes init and fires InitCompletionEvents;
        /// later replies only clear the waiting indicator. For a valid list, equipped props are
        /// layered over a copy of Character's avatar before the current page is rebuilt.
        /// </summary>
        private void didReceivePropList(bool isValid, string error)
        {
            if (m_InitDone)
                Waiting.ClearInstance();
            else
            {
                m_InitDone = true;
                InitCompletionEvents.Invoke(this.gameObject);
            }

            if (!string.IsNullOrEmpty(error))
            {
                TextLog.writeLine(TLogType.ltError, "didReceivePropList: " + error);
                MessageBox.ShowMessage(error, null, null);
                return;
            }

            if (isValid)
            {
                var equipProps = m_DressPropStore.getEquippedProps();
                if (equipProps != null && equipProps.Count > 0)
                {
                    TAvatarType newAvatar = new TAvatarType();
                    newAvatar.assign(Character.refAvatarType);
                    foreach (var prop in equipProps)
                        newAvatar.setAvatarItemByCategory(prop.AvatarItem.type, prop.AvatarItem);

                    Character.updateAvatar(newAvatar, false);
                }
                OnShowIndexChanged(DressUI.SelectedShowIndex);
            }
        }

        /// <summary>
        /// Writes both balances to the player record, then shows them from that record.
        /// </summary>
        private void updatePlayerMoney(TPropMoneyChange remainMoney)
        {
            m_ReferencePlayerInfo.m_Gold = remainMoney.currentCoin;
            m_ReferencePlayerInfo.m_Chip = remainMoney.currentMoney;

            this.m_ReferencePlayerInfoView.UpdateGold(m_ReferencePlayerInfo.m_Gold);
            this.m_ReferencePlayerInfoView.UpdateMoney(m_ReferencePlayerInfo.m_Chip);
        }

        /// <summary>
        /// On success the page is rebuilt, then the prop named by result.now.id goes into the saved
        /// avatar and onto Character without the dress-up animation, its details are shown and both
        /// balances updated; an error is logged and shown and nothing else changes.
        /// </summary>
        private void didReceiveOperatePropResult(string error, TOperationResult result)
        {
            Waiting.ClearInstance();
            if (!string.IsNullOrEmpty(error))
            {
                TextLog.writeLine(TLogType.ltError, "didReceiveOperatePropResult: " + error);
                MessageBox.ShowMessage(error, null, null);
                return;
            }

            if (result != null)
            {
                this.DressUI.ShowBuyResult(result.succ, result.msg);
                if (result.succ)
                {
                    // Cell hints and previews are rebuilt from the store's current prop list
                    // before the new item is applied.
                    OnShowIndexChanged(DressUI.SelectedShowIndex);
                    TDressProp propInfo = m_DressPropStore.GetPropById(result.now.id);
                    m_ReferencePlayerInfo.m_Avatar.setAvatarItemByCategory(propInfo.AvatarItem.type, propInfo.AvatarItem);
                    directyChangeClothing(true, propInfo.AvatarItem);

                    DressUI.ShowDetail(propInfo);

                    updatePlayerMoney(result.remainMoney);
                }
            }
        }
    }
}
