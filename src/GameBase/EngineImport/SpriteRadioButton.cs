/*
 * Groups check buttons so that at most one is checked. Awake makes this object the delegate of
 * each button and gives each button its camera. A click or a CheckedIndex change sets checkedIndex
 * and then rewrites every button's IsChecked.
 */
using UnityEngine;

namespace GameBase.EngineImport {
	public class SpriteRadioButton : MonoBehaviour, ISpriteDelegate{

		public Camera		SpriteCamera = null;
		public	SpriteCheckButton[] RadioButtons;
		/// <summary>
		/// -1 means no button is checked, since no index matches it.
		/// </summary>
		private	int			checkedIndex = -1;

		void Awake()
		{
			if(RadioButtons != null && RadioButtons.Length > 0)
			{
				foreach(SpriteCheckButton rcb in RadioButtons)
				{
					rcb.SpriteDelegate = this;
					rcb.SpriteCamera = SpriteCamera;
				}				
			}
		
			upateRadioButtons ();
		}

		public void OnSpriteClicked(object sender)
		{
			if(RadioButtons != null && RadioButtons.Length > 0)
			{
				for(int i = 0; i < RadioButtons.Length; i++)
				{
					// Senders not in RadioButtons are ignored. Clicking the already checked button
					// keeps it checked: the button toggles itself off, then this re-checks it.
					if(sender == RadioButtons[i])
					{
						checkedIndex = i;
						upateRadioButtons();
						break;
					}
				}				
			}
		}

		void upateRadioButtons()
		{
			if(RadioButtons != null && RadioButtons.Length > 0)
			{
				for(int i = 0; i < RadioButtons.Length; i++)
				{
					RadioButtons[i].IsChecked = (i == checkedIndex);
				}				
			}
		}

		public int CheckedIndex 
		{
			set{
				if(checkedIndex != value)
				{
					checkedIndex = value;
					upateRadioButtons();
				}
			}
			
			get{
				return checkedIndex;
			}
		}
	
	}

}
