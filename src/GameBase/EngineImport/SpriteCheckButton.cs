/*
 * Adds a toggled checked state to a sprite button, shown by a second renderer. A touch released
 * inside the owner rect flips the state, updates the checked sprite, and then notifies
 * SpriteDelegate.
 */
using UnityEngine;

namespace GameBase.EngineImport
{
	public class SpriteCheckButton : SpriteButton {
		private	bool		isChecked = false;
		public	Sprite		CheckedSprite;
		public	SpriteRenderer	CheckedRenderer;

		protected override void Awake ()
		{
			base.Awake ();
			updateChecked ();
		}

		void updateChecked()
		{
			if( CheckedRenderer == null )
			{
				return;			
			}

			if( isChecked )
			{
				CheckedRenderer.sprite = CheckedSprite;
			}
			else
			{
				CheckedRenderer.sprite = null;
			}
		}

		public override void HandleTouchUp (Vector2 position)
		{			
			// The first sprite is restored on every release, whether or not the toggle fires.
			if(Sprites != null && Sprites.Length > 0)
			{
				mRenderer.sprite = Sprites[0];			
			}

			if(mTouchDown)
			{
				if (ownerRect.Contains (position)) 
				{
					isChecked = !isChecked; 
					updateChecked ();
					
					if (SpriteDelegate!=null)
					{
						SpriteDelegate.OnSpriteClicked(this);
					}			
				}
			}
			
			mTouchDown = false;
		}

		public bool IsChecked {
			get {
				return isChecked;
			}
			// Only a real change calls updateChecked, and SpriteDelegate is never notified from
			// here.
			set {
				if( isChecked != value )
				{
					isChecked = value;
					updateChecked();	
				}
			}
		}
	}
}
