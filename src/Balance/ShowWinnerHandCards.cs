/*
 * Unity component that hides the winner title object and clears the winner hand card list when
 * RemoveWinnerHandCards is called.
 */
using UnityEngine;
using GameModel;

namespace Balance
{
	public class ShowWinnerHandCards : MonoBehaviour
	{
        public GameObject WinCardTitle;
        public ScripCardListSprite WinnerHandCards;

		void Start ()
		{
		
		}
		
		void Update ()
		{
		
		}

        public void RemoveWinnerHandCards()
        {
            WinCardTitle.gameObject.SetActive(false);
            WinnerHandCards.Clear(true);
        }
	}
}
