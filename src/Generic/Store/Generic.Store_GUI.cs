/*
 * Store screen widgets that turn pointer input into index-based events for an IStoreGUIListener.
 * CellManager hit-tests the mouse against a fixed array of RectTransforms. It reports hover
 * changes, and it reports a selection only when press and release happen on the same valid cell.
 * CustomSpriteButton keeps a Toggle and its own selected flag in step and fires an event when it
 * becomes selected. DressGUI lays out prop cells and category buttons, shows prop details, and
 * runs the purchase flow: eligibility check, confirm popup, then a buy request to the listener
 * using the prop id carried in the popup tag.
 */
using System;
using UnityEngine;
using Components;
using GameBase;
using GameBase.EngineImport;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;



namespace Generic.Store
{
	/// <summary>
	/// Cell indexes come from screen-point hit tests against SelectableCells in array order, so the
	/// first matching rectangle wins where cells overlap.
	/// </summary>
	public class CellManager: MonoBehaviour
	{
		
		/// <summary>
		/// Only cells below this index can be selected; hover still works on every cell.
		/// </summary>
		protected int m_ValidCellCount;
		protected int m_SelectedCellIndex = -1;
		protected int m_DownCellIndex = -1;
		protected int m_LastHoverCellIndex = -1;
		public RectTransform[] SelectableCells;
		
		protected IStoreGUIListener m_Delegate;

		/// <summary>
		/// Passes a null camera to the hit test, which suits screen-space overlay canvases; returns
		/// -1 when the point is outside all cells.
		/// </summary>
		protected int getHoverCellIndex(Vector3 position)
		{
			for(int i = 0; i < SelectableCells.Length ; i ++)
			{
				RectTransform tr = SelectableCells[i];
				if(RectTransformUtility.RectangleContainsScreenPoint(tr,position,null))
					return i;					
			}
			return -1;
		}
		
		/// <summary>
		/// The delegate receives the new index first and the previous one second; repeated reports
		/// of the same index are dropped.
		/// </summary>
		protected void updateHoverCell(int hoverIndex)
		{
			if(hoverIndex != m_LastHoverCellIndex)
			{
				if(m_Delegate != null)
				{
					m_Delegate.OnCellHoverChanged(hoverIndex,m_LastHoverCellIndex);
				}
				m_LastHoverCellIndex = hoverIndex;
			}
		}
		
		public void OnPointerEnter(BaseEventData eventData)
		{
			int hoverIndex = getHoverCellIndex(Input.mousePosition);
			updateHoverCell(hoverIndex);
        }
		/// <summary>
		/// Remembers the pressed cell so OnPointerUp can require the release on that same cell.
		/// </summary>
		public void OnPointerDown(BaseEventData eventData)
		{
			m_DownCellIndex = getHoverCellIndex(Input.mousePosition);
			updateHoverCell(m_DownCellIndex);
        }
		
		public void OnPointerUp(BaseEventData eventData)
		{
			int hoverIndex = getHoverCellIndex(Input.mousePosition);
			updateHoverCell(hoverIndex);
			// A click counts only if press and release hit the same cell, the cell is below
			// m_ValidCellCount and it is not already selected.
			if(m_DownCellIndex == hoverIndex && hoverIndex >=0 && hoverIndex < m_ValidCellCount && m_SelectedCellIndex != hoverIndex)
			{
				
				m_SelectedCellIndex = hoverIndex;
				if(m_Delegate != null)
				{
					m_Delegate.OnCellSelectedChanged(m_SelectedCellIndex);
				}
			}
			// Reset so a later release without a fresh press never matches.
			m_DownCellIndex = -1;
		}
		/// <summary>
		/// Re-runs the hover test, so leaving all cells reports -1 while moving onto a neighbour
		/// reports that neighbour.
		/// </summary>
		public void OnPointerExit(BaseEventData eventData)
		{
			OnPointerEnter(eventData);
		}
		
		public void SetDelegate(IStoreGUIListener listener)
		{
			m_Delegate = listener;
        }
		
		/// <summary>
		/// Each cell gets all four triggers, and every handler tests the mouse against all cells,
		/// not just the one that raised the event.
		/// </summary>
		public void InitLisenters()
		{
			for(int i = 0 ; i < SelectableCells.Length ; i ++)
			{
				
				UnityImport.AddUIEventTrigger(SelectableCells[i].gameObject,EventTriggerType.PointerEnter,OnPointerEnter);
				UnityImport.AddUIEventTrigger(SelectableCells[i].gameObject,EventTriggerType.PointerDown,OnPointerDown);
				UnityImport.AddUIEventTrigger(SelectableCells[i].gameObject,EventTriggerType.PointerUp,OnPointerUp);
				UnityImport.AddUIEventTrigger(SelectableCells[i].gameObject,EventTriggerType.PointerExit,OnPointerExit);
			}
		}
		
		
		/// <summary>
		/// Takes the screen rect's center and subtracts half the height, e.g. center y 120 with
		/// height 40 gives 100.
		/// </summary>
		public Vector2 GetCellBottomCenterScreenPosition(int index)
		{
			if(index >= 0 && index < CellCount)
			{
				RectTransform tr = SelectableCells[index];
				Rect rect = UnityImport.GetScreenRect(tr, null);
				Vector2 pos = rect.center;
				pos.y = pos.y - rect.height * 0.5f;
				return pos;
			}
			// Out-of-range indexes return Vector2.zero, which cannot be told apart from a cell
			// truly at the origin.
			return Vector2.zero;
		}
		
		public Vector2 GetCellScreenPosition(int index)
		{
			if(index >= 0 && index < CellCount)
			{
				RectTransform tr = SelectableCells[index];
				// Converts the cell's pivot world position with a null camera, so it is not the
				// same point as the bottom-center variant.
				return RectTransformUtility.WorldToScreenPoint(null,tr.position);
			}
			return Vector2.zero;
		}
		
		public RectTransform GetCell(int index)
		{
			if(index < 0 || index >= CellCount)
				return null;
			return SelectableCells[index];
		}
		
		public int CellCount
		{
			get
			{
				return SelectableCells == null ? 0 : SelectableCells.Length;
			}
		}
		
		public int SelectedCellIndex
		{
			get { return m_SelectedCellIndex;}
			// Setting this directly does not notify the delegate.
			set { m_SelectedCellIndex = value;}
		}
		
	}

	/// <summary>
	/// Needs a Toggle on the same GameObject; Awake throws if it is missing.
	/// </summary>
	public class CustomSpriteButton : MonoBehaviour
	{
		
		public Text TextCaption;

		[HideInInspector]
		public bool IsShowType = false;
		[HideInInspector]
		public int Flag = -1;
        

		[Serializable]
		public class TToggleSelectedEvents : UnityEvent<CustomSpriteButton> { }
		
		/// <summary>
		/// Raised with this button only when it changes to selected, never on deselection.
		/// </summary>
		public TToggleSelectedEvents SelectedEvents;
		
		
		
		private Toggle m_Toggle;
		private bool m_Selected = false;
		// Use this for initialization
		void Awake()
		{
			m_Toggle = gameObject.GetComponent<Toggle>();
			// Guarantees a listener can be attached even if the serialized event is null.
			if(m_Toggle.onValueChanged == null)
			{
				m_Toggle.onValueChanged = new Toggle.ToggleEvent();
			}
			m_Toggle.onValueChanged.AddListener(OnValueChanged);

		}
		
		public void SetCaption(string caption)
		{
			if(TextCaption != null)
			{
				TextCaption.text = caption;
			}
		}
		
		public void OnValueChanged(bool value)
		{
			Selected = value;
		}
		
		public bool Selected
		{
			get
			{
				return m_Selected;
			}
			set
			{
				// m_Selected is assigned before isOn, so the Toggle's change event re-enters with
				// an equal value and stops here instead of looping.
				if( m_Selected != value )
				{
					
					m_Selected = value;
					// Writing isOn only when it differs avoids raising the Toggle's event for a
					// state it already shows.
					if(m_Toggle.isOn != value)
					{
						m_Toggle.isOn = value;
					}
					
					if(SelectedEvents != null && m_Selected)
					{
						SelectedEvents.Invoke(this);
					}
				}
				
			}
		}
	}

	/// <summary>
	/// Cells report clicks through PointerClick triggers; category buttons in ShowTypes are matched
	/// by the Flag index assigned in Awake.
	/// </summary>
	public class DressGUI : MonoBehaviour
	{
		
		protected int m_ValidCellCount;
		protected int m_SelectedCellIndex = -1;
		private int m_SelectedShowIndex = -1;

		public GameObject CellsRoot;
		public GameObject DetailRoot;
		public PropDetailView DetailInfoView;
		public CustomSpriteButton[] ShowTypes;
		
		public PropCellView[] Cells;

		protected IStoreGUIListener m_Delegate;
		private TCharacterBase m_ReferencePlayerInfo;

		
		// Use this for initialization
		void Awake ()
		{
			// Flag is each button's position in ShowTypes, which OnToogleShowTypeSelected turns
			// back into SelectedShowIndex.
			for(int i = 0; i < ShowTypes.Length ; i ++)
			{
				ShowTypes[i].Flag = i;
				ShowTypes[i].IsShowType = true;
			}
			
			initLisenters();
		}
		
		private void initLisenters()
		{
			for(int i = 0 ; i < Cells.Length ; i ++)
			{
				UnityImport.AddUIEventTrigger(Cells[i].gameObject,EventTriggerType.PointerClick,OnPointerClicked);
			}
		}
		
		/// <summary>
		/// Cells from count on are made non-interactable and cleared; every cell needs a Selectable
		/// component.
		/// </summary>
		public void SetValidCellCount(int count)
		{
			m_ValidCellCount = count;
			for(int i = 0; i < Cells.Length ; i ++)
			{
				Cells[i].gameObject.GetComponent<Selectable>().interactable = (i < count);
				if(i >= count)
				{
					Cells[i].Clear();
				}
			}
		}
		
		public void SetCellHint(int index,TDressProp prop)
		{
			// Writes a hint only to cells that are valid and exist in the array; other indexes are
			// ignored.
			if(index >= 0 && index < m_ValidCellCount && index < Cells.Length)
			{
				PropViewAdapterManager.Instance.UpdatePropCellInfo(Cells[index],prop);
			}
		}
		public void ClearCellHints()
		{
			for(int i = 0 ; i < Cells.Length ; i ++)
			{
				Cells[i].Clear();
			}
		}

		public void HideDetailInfos()
		{
			DetailInfoView.gameObject.SetActive(false);
		}

		public void SetShowTypes(string[] infos)
		{
			int total = infos == null ? 0 :infos.Length;
			int active = Mathf.Min(total,ShowTypes.Length);
			for(int i = 0 ; i < active ; i++)
			{
				ShowTypes[i].SetCaption(infos[i]);
				ShowTypes[i].gameObject.SetActive(true);
			}
			for(int i = active ; i < ShowTypes.Length ; i ++)
			{
				ShowTypes[i].gameObject.SetActive(false);
			}
		}

		public void OnToogleShowTypeSelected(CustomSpriteButton sender)
		{
			SelectedShowIndex = sender.Flag;
		}


		public void OnDressButtonPurchaseClicked()
		{
			TDressProp prop = DetailInfoView.PropInfo;
			string hint;
			// CanPurchase fills hint with the refusal reason; on success hint is replaced by the
			// purchase hint for the confirm box.
			if(PropViewAdapterManager.Instance.CanPurchase(m_ReferencePlayerInfo,prop,out hint))
			{
				string query = PropViewAdapterManager.Instance.GetPurchaseQuery(prop);
				hint = PropViewAdapterManager.Instance.GetPurchaseHint(prop);
				// The prop id travels in the popup tag, so OnPopupClosed can buy it without
				// keeping the detail view's state.
				ShowConfirmBox(query,hint,prop.id,TProductType.ptDress);
			}
			else
			{
				ShowBuyResult(false,hint);
			}

            
		}
		
		public void OnPopupClosed(StorePopup sender,bool isConfirm,TStorePopupTag tag)
		{
			if(isConfirm)
			{
				// Only confirmed popups lead to a buy request, using the id stored by
				// ShowConfirmBox.
				m_Delegate.RequestToBuyProduct(tag.stringTag);
			}
		}






		public void ShowBuyResult(bool isSuccess,string info)
		{
			if(isSuccess)
			{
				StorePopup.ShowSuccessBox(info,null,null);
			}
			else
			{
				StorePopup.ShowFailBox(info,null,null);
			}
		}
		public void ShowConfirmBox(string query,string hint,string flagId,TProductType productType)
		{
			TStorePopupTag tag = new TStorePopupTag();
			tag.stringTag = flagId;
			// The product type is stored as an int in the tag.
			tag.intTag = (int)productType;
			StorePopup.ShowConfirmBox(query,hint,OnPopupClosed,tag);
		}
		public void ShowErrorInfo(string err)
		{
			MessageBox.ShowMessage(err,null,null);
		}
		
		public void ShowDetail(TDressProp propInfo)
		{
			
			DetailInfoView.gameObject.SetActive(true);
			
			DetailInfoView.PropInfo = propInfo;
			PropViewAdapterManager.Instance.UpdatePropDetailInfo(DetailInfoView,propInfo);
			
			
		}
		
		public void SetReferencePlayerInfo(TCharacterBase chr)
		{
			m_ReferencePlayerInfo = chr;
		}

		/// <summary>
		/// Cells fade by CanvasGroup alpha and stop taking input without being deactivated, while
		/// the detail panel is switched off; CellsRoot must carry a CanvasGroup.
		/// </summary>
		public void SetIsVisible(bool visible)
		{
			CanvasGroup groupCell = CellsRoot.GetComponent<CanvasGroup>();
			groupCell.interactable = visible;
			groupCell.blocksRaycasts = visible;
			groupCell.alpha = visible ? 1 : 0;
			
			DetailRoot.SetActive(visible);
		}
		
		public int SelectedShowIndex
		{
			get { return m_SelectedShowIndex;}
			set
			{
				// The index is stored before the buttons are updated, so a button's SelectedEvents
				// calling back with the same index does nothing more.
				if(m_SelectedShowIndex != value)
				{
					m_SelectedShowIndex = value;
					
					for(int i = 0; i < ShowTypes.Length ; i ++)
					{
						// Selecting the matching button and clearing the rest keeps at most one
						// category shown as selected.
						ShowTypes[i].Selected = (value == i );
					}
					if(m_Delegate != null)
					{
						m_Delegate.OnShowIndexChanged(m_SelectedShowIndex);
					}
				}
				
			}
		}
		/// <summary>
		/// Matches the event's selected object against each cell, so a click counts only when the
		/// clicked cell is that selected object.
		/// </summary>
		protected int getHoverCellIndex(BaseEventData eventData)
		{
			for(int i = 0; i < Cells.Length ; i ++)
			{
				if(eventData.selectedObject == Cells[i].gameObject)
					return i;					
			}
			return -1;
		}
		public void OnPointerClicked(BaseEventData eventData)
		{
			int hoverIndex = getHoverCellIndex(eventData);
			
			// Same acceptance rule as CellManager without the press check: a valid,
			// not-already-selected cell.
			if(hoverIndex >=0 && hoverIndex < m_ValidCellCount && m_SelectedCellIndex != hoverIndex)
			{
				
				m_SelectedCellIndex = hoverIndex;
				if(m_Delegate != null)
				{
					m_Delegate.OnCellSelectedChanged(m_SelectedCellIndex);
				}
			}
		}
		
		public void SetDelegate(IStoreGUIListener listener)
		{
			m_Delegate = listener;
		}
		
		public RectTransform GetCellRectTransform(int index)
		{
			if(index < 0 || index >= CellCount)
				return null;
			// Goes through CellCount, so a null Cells array or an out-of-range index gives null.
			return Cells[index].gameObject.GetComponent<RectTransform>();
		}
		
		public int CellCount
		{
			get
			{
				return Cells == null ? 0 : Cells.Length;
			}
		}
		public int SelectedCellIndex
		{
			get { return m_SelectedCellIndex;}
			set { m_SelectedCellIndex = value;}
		}
	}
	
	
	


}
