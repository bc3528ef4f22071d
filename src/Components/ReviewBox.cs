/*
 * Review prompt dialog. The close button and the review button both report to the IReviewDelegate
 * given to SetDelegate, passing this game object with false or true, and they do nothing while no
 * delegate is set. SetCamera and SetMessage set the Canvas camera and the prompt text.
 */
using GameBase;
using UnityEngine;
using UnityEngine.UI;

namespace Components {
    public class ReviewBox : MonoBehaviour {
        private const string csReviewBox = "ReviewBox";

        private IReviewDelegate reviewDelegate;

        public Text TextMessage;

        public void OnButtonCloseClicked() {
            if (reviewDelegate != null) {
                reviewDelegate.OnReviewButtonClick(gameObject, false);
            }
        }

        public void OnButtonReviewClicked() {
            if (reviewDelegate != null) {
                reviewDelegate.OnReviewButtonClick(gameObject, true);
            }
        }

        public void SetDelegate(IReviewDelegate reviewDelegate) {
            this.reviewDelegate = reviewDelegate;
        }

        public void SetCamera(Camera cam) {
            var canvas = gameObject.GetComponent<Canvas>();
            canvas.worldCamera = cam;
        }

        public void SetMessage(string reviewMsg) {
            TextMessage.text = reviewMsg;
        }
    }
}
