/*
 * Drives one row of the result screen: the player's info sprite and a win or idle animation, the
 * signed point and money changes, and an optional win sign. A money sign is placed to the left of
 * the money text after the text's width is measured.
 */
using UnityEngine;
using UnityEngine.UI;
using GameBase;

namespace BalanceScene
{
    public class PlayerBalanceInfo : MonoBehaviour
    {
        // 1 玩家信息， 显示玩家的名字，性别，积分等相关信息
        public RoomPlayerInfoSprite roomPlayerInfoSprite;
        // 2 玩家积分改变显示
        public Text changePoint;
        // 3 玩家金钱改变显示
        public Text changeMoney;

        public Text winCardSign;

        public string changePointStyle;

        public RectTransform MoneySign;


        // 更新玩家信息
        public void UpdatePlayerInfo(TCharacterBase chr, bool isWinner)
        {
            roomPlayerInfoSprite.UpdateInfo(chr);
            // The character model is moved back to its local origin before the animation is
            // chosen.
            roomPlayerInfoSprite.Character.refCharacter.transform.localPosition = Vector3.zero;
            // 是否赢家
            if (isWinner)
            {
                PlayWinerAnimation(roomPlayerInfoSprite.Character);
            }
            else
            {
                PlayIdleAnimation(roomPlayerInfoSprite.Character);
            }
        }

        private string FormatNumSign(int value)
        {
            // Custom format with positive, negative and zero sections: 5 gives +5, -5 gives -5 and
            // 0 gives +0.
            return value.ToString("+#;-#;+0");
        }

        // 更新玩家积分的改变
        public void UpdateChangePoint(int value)
        {
            // changePointStyle must be a format string with a {0} slot for the signed value.
            changePoint.text = string.Format(changePointStyle, FormatNumSign(value));
        }

        private void ResetMoneySignPos(RectTransform trans)
        {
            TextGenerationSettings settings = changeMoney.GetGenerationSettings(changeMoney.rectTransform.rect.size);

            float width = changeMoney.cachedTextGeneratorForLayout.GetPreferredWidth(changeMoney.text, settings);
            // Places the sign 50 units further left than half the text width from the text's x, so
            // x 100 and width 60 give 20.
            MoneySign.localPosition = new Vector3(trans.localPosition.x - width * 0.5f - 50f, MoneySign.localPosition.y, MoneySign.localPosition.z);
        }

        // 更新玩家金钱的改变
        public void UpdateChangeMoney(int value)
        {
            changeMoney.text = FormatNumSign(value);

            ResetMoneySignPos(changeMoney.rectTransform);
        }

        private void PlayIdleAnimation(CombineCharacter character)
        {
            if (!character.isValid)
            {
                return;
            }

            // Uses the first name in LandlordAvatarsCfgs.AvatarAnimations with a 0.1 fade, where
            // the win animation uses win with 0.5.
            AnimationClip animation = character.refCharacterCfg.getRandomAnimation(character.IsRobot, LandlordAvatarsCfgs.AvatarAnimations[0]);


            character.crossFadeQueued(animation, 0.1f);
        }

        public void PlayWinerAnimation(CombineCharacter character)
        {
            if (!character.isValid)
            {
                return;
            }

            AnimationClip animation = character.refCharacterCfg.getRandomAnimation(character.IsRobot, "win");

            character.crossFadeQueued(animation, 0.5f);
        }

        public void ShowWinCardSign(string s)
        {
            // With no winCardSign nothing happens; otherwise its parent object is shown as well.
            if (winCardSign != null)
            {
                winCardSign.text = s;
                winCardSign.transform.parent.gameObject.SetActive(true);
            }
        }

        public void UpdatePlayerMoney(long changeMoney, bool isAnim)
        {
            roomPlayerInfoSprite.AddMoney(changeMoney, isAnim);
        }
    }


}
