/*
 * Manages one seat's card objects: the caught-card object (CatchCardObject), the hand object and a
 * pile of thrown cards on the table. A thrown pile either appears at once through
 * displayCardsDirectly, or through detachThrowedCards. That method moves the caught cards into a
 * new pile, builds one target transform per card and runs coroutinePlayingCards on the caller's
 * MonoBehaviour. throwedCardsParent and throwedCardsRunningFlag are shared by the public methods
 * and that coroutine. Clearing or replacing the pile while the flag is set leaves destruction of
 * the old pile to the coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameBase;
using GameBase.EngineImport;
using ChinesePokerAI;

#region struct TFlagCardsInfo
/// <summary>
/// Holds the combination of the last flagged play and whether it counted as exploded; reset returns
/// it to cbUnknown and false.
/// </summary>
public struct TFlagCardsInfo
{
    public TCardCombination comb;
    public bool isExploded;
    public void reset()
    {
        isExploded = false;
        comb = TCardCombination.cbUnknown;
    }
}
#endregion

/// <summary>
/// 负责玩家手中牌的管理（扑克牌模型）
/// </summary>
public class AvatarCards
{
    private const bool csNatureThrowing = true;
    public const float CardOffsetZ = -0.02f;
    public const string HandCardsParentName = "HandCards (Clone)";
    public const string ThrowCardsParentName = "ThrowCards (Clone)";
    public GameObject HandCardObject = null;
    public GameObject CatchCardObject = null;
    private GameObject litCardPrefab;
    private TSeatType seatType;

    /// <summary>
    /// The FlagCardsInfo property returns this struct by value, so callers get a copy and changes
    /// go through setFlagCardsInfo.
    /// </summary>
    private TFlagCardsInfo flagCardsInfo;

    /// <summary>
    /// Root of the current thrown pile, or null when there is none. The coroutine compares this
    /// field with its own pile every frame to notice that the pile was cleared or replaced.
    /// </summary>
    private GameObject throwedCardsParent = null;
    /// <summary>
    /// True while coroutinePlayingCards animates throwedCardsParent. While it is set,
    /// clearThrowedCards only drops the reference and the coroutine destroys the pile when it ends.
    /// </summary>
    private bool throwedCardsRunningFlag = false;

    public TFlagCardsInfo FlagCardsInfo
    {
        get { return flagCardsInfo; }
    }

    public AvatarCards(GameObject cardPrefab, TSeatType st)
    {
        flagCardsInfo.reset();
        litCardPrefab = cardPrefab;
        seatType = st;
    }

    #region FolderCardsThrown
    /// <summary>
    /// Accepts bounds in either order, so min 0.2 with max -0.2 still samples between -0.2 and 0.2.
    /// </summary>
    private float getRangeRandom(float min, float max)
    {
        if (min > max)
        {
            return UnityEngine.Random.Range(max, min);
        }
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// Picks one random per-axis step that is repeated count times, and shrinks it so the whole
    /// spread stays within plus or minus |maxTotal| on each axis. With one card or none the step is
    /// zero. Example: an x step of 0.1 over 5 cards totals 0.5; with maxTotal.x 0.3 the total is
    /// clamped to 0.3 and the step becomes 0.06.
    /// </summary>
    private Vector3 getValidRandVc3(Vector3 min, Vector3 max, int count, Vector3 maxTotal)
    {
        if (count <= 1)
        {
            return Vector3.zero;
        }
        Vector3 res = new Vector3(
            getRangeRandom(min.x, max.x),
            getRangeRandom(min.y, max.y),
            getRangeRandom(min.z, max.z));
        maxTotal = new Vector3(Mathf.Abs(maxTotal.x),
            Mathf.Abs(maxTotal.y),
            Mathf.Abs(maxTotal.z));
        Vector3 totalRand = res * count;
        Vector3 validTotal;
        validTotal.x = Mathf.Clamp(totalRand.x, -maxTotal.x, maxTotal.x);
        validTotal.y = Mathf.Clamp(totalRand.y, -maxTotal.y, maxTotal.y);
        validTotal.z = Mathf.Clamp(totalRand.z, -maxTotal.z, maxTotal.z);
        if (validTotal != totalRand)
        {
            res = validTotal / count;
        }

        return res;
    }

    /// <summary>
    /// True when any axis exceeds the threshold in magnitude. The coroutine uses it both to stop
    /// moving a single card and to end the whole glide.
    /// </summary>
    private bool isValidSpeed(Vector3 speed, float minValidVal)
    {
        minValidVal = Mathf.Abs(minValidVal);
        if (Mathf.Abs(speed.x) > minValidVal || Mathf.Abs(speed.y) > minValidVal || Mathf.Abs(speed.z) > minValidVal)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves every card under the current thrown pile and creates one empty target per card under
    /// targetsParent, in the same order. The coroutine then pairs card child i with target child i.
    /// Each target starts at targetTrans, keeps the card's y and z angles with x forced to 90, and
    /// then gets the shared fan offsets.
    /// </summary>
    private void resetThrowedTargets(Transform[] cardsTrans,
        CommonType.TThrowedCardsParams throwedParams,
        GameObject targetsParent, Transform targetTrans)
    {
        Vector3 cardOffset = getValidRandVc3(throwedParams.minRandOffset, throwedParams.maxRandOffset,
            cardsTrans.Length, throwedParams.maxTotalOffset);
        // Whatever z was drawn, each card sits 0.02 further along negative z than the one before
        // it.
        cardOffset.z = CardOffsetZ;
        // Starts at minus half the total spread, so 4 cards with an x step of 0.1 get offsets of
        // -0.2, -0.1, 0 and 0.1.
        Vector3 cardBeginOffset = -cardOffset * cardsTrans.Length * 0.5f;

        Vector3 cardAngleOffset = getValidRandVc3(throwedParams.minRandAngleOffset, throwedParams.maxRandAngleOffset,
            cardsTrans.Length, throwedParams.maxTotalAngleOffset);
        Vector3 cardBeginAngleOffset = -cardAngleOffset * cardsTrans.Length * 0.5f;

        for (int i = 0; i < cardsTrans.Length; i++)
        {
            cardsTrans[i].parent = throwedCardsParent.transform;
            GameObject dest = new GameObject();
            dest.transform.position = targetTrans.position;
            Vector3 destAngles = Vector3.zero;
            destAngles = cardsTrans[i].eulerAngles;
            destAngles.x = 90;
            dest.transform.eulerAngles = destAngles + cardBeginAngleOffset + i * cardAngleOffset;
            dest.transform.Translate(cardBeginOffset + i * cardOffset);
            dest.transform.parent = targetsParent.transform;
            dest.transform.localScale = targetTrans.localScale;
        }
    }

    /// <summary>
    /// Runs in two phases on the same cards. First every card is interpolated from its current
    /// local pose to its matching target over a fixed number of frames. Then some cards get a slide
    /// and spin that decay each frame until the leading speeds fade. Every loop also checks
    /// throwedCardsParent == cardsParent, so clearing or replacing the pile stops the animation at
    /// once.
    /// </summary>
    private IEnumerator coroutinePlayingCards(
        TPlayingAnimationParams playingParams,
        GameObject cardsParent, GameObject targetsParent, Vector3 validDestPos,
        float movingTimeS,
        float decOffsetA, float decAngleA)
    {
        int cardCount = cardsParent.transform.childCount;
        Vector3[] srcLocalPositions = new Vector3[cardCount];
        Vector3[] srcLocalScales = new Vector3[cardCount];
        Quaternion[] srcLocalRotations = new Quaternion[cardCount];
        Quaternion[] destLocalRotations = new Quaternion[cardCount];
        for (int i = 0; i < cardCount; i++)
        {
            Transform cardTran = cardsParent.transform.GetChild(i);
            srcLocalPositions[i] = cardTran.localPosition;
            srcLocalScales[i] = cardTran.localScale;
            srcLocalRotations[i] = cardTran.localRotation;
            Vector3 destAngle = UnityImport.getShortestDeltaDestAngles(cardTran.localEulerAngles,
                targetsParent.transform.GetChild(i).localEulerAngles);

            destLocalRotations[i] = Quaternion.Euler(destAngle);
        }

        // The step count comes from the smoothed frame time: 0.5 s at about 0.0167 s per frame
        // gives 30 steps.
        int count = Mathf.CeilToInt(movingTimeS / Time.smoothDeltaTime);
        float reciprocalCount = 1.0f / count;
        for (int i = 1; i <= count && cardCount > 0 && throwedCardsParent == cardsParent; i++)
        {
            float stepFactor = i * reciprocalCount;
            if (i == count) { stepFactor = 1.0f; }

            for (int idx = 0; idx < targetsParent.transform.childCount && throwedCardsParent == cardsParent; idx++)
            {
                Transform cardTran = cardsParent.transform.GetChild(idx);
                Transform targetTran = targetsParent.transform.GetChild(idx);
                cardTran.localRotation = Quaternion.Lerp(srcLocalRotations[idx],
                    destLocalRotations[idx],
                    2 * stepFactor);
                cardTran.localPosition = Vector3.Lerp(srcLocalPositions[idx],
                    targetTran.localPosition,
                    stepFactor);
                cardTran.localScale = Vector3.Lerp(srcLocalScales[idx],
                    targetTran.localScale,
                    stepFactor);
            }

            yield return new WaitForEndOfFrame();
        }
        // From here the position array is reused to hold per-card slide speeds, next to a new
        // array of spin speeds.
        Vector3[] srcLocalEluaAngles = new Vector3[cardCount];
        // Between 1 and the target count of cards move. Index 0 always gets the full movingSpeed
        // and rotationSpeed, and each later moving card is scaled by a further random factor of
        // 0.3 to 1, for example 1, 0.7, 0.35.
        int movingCount = UnityEngine.Random.Range(1, targetsParent.transform.childCount + 1);
        float maxReciprocal = 1.0f;
        for (int i = 0; i < targetsParent.transform.childCount && throwedCardsParent == cardsParent; i++)
        {
            if (i < movingCount)
            {
                srcLocalPositions[i] = playingParams.movingSpeed * maxReciprocal;
                srcLocalEluaAngles[i] = playingParams.rotationSpeed * maxReciprocal;

                maxReciprocal *= UnityEngine.Random.Range(0.3f, 1.0f);
            }
            else
            {
                srcLocalPositions[i] = Vector3.zero;
                srcLocalEluaAngles[i] = Vector3.zero;
            }
        }

        float minValidSpeed = 0.001f;
        float minValidAngle = 0.01f;
        // The glide ends once speed index 0, which always starts at full strength, falls below
        // both thresholds; smaller speeds may stop earlier on their own.
        while (throwedCardsParent == cardsParent
            && (isValidSpeed(srcLocalPositions[0], minValidSpeed)
            || isValidSpeed(srcLocalEluaAngles[0], minValidAngle)))
        {
            for (int i = 0; throwedCardsParent == cardsParent && i < cardCount; i++)
            {
                Transform cardTran = cardsParent.transform.GetChild(i);
                // Speed index i drives the child counted from the end, so the last child in the
                // pile gets the full speed.
                cardTran = cardsParent.transform.GetChild(cardCount - i - 1);
                if (isValidSpeed(srcLocalEluaAngles[i], minValidAngle))
                {
                    cardTran.Rotate(srcLocalEluaAngles[i]);
                    srcLocalEluaAngles[i] = decAngleA * srcLocalEluaAngles[i];
                }

                if (isValidSpeed(srcLocalPositions[i], minValidSpeed))
                {
                    cardTran.Translate(srcLocalPositions[i]);
                    srcLocalPositions[i] = decOffsetA * srcLocalPositions[i];
                }
            }
            yield return new WaitForEndOfFrame();
        }

        UnityEngine.Object.Destroy(targetsParent);
        // The targets are always removed. A pile that was replaced meanwhile belongs to this
        // coroutine, which destroys it; otherwise the pile stays and only the running flag is
        // cleared.
        if (throwedCardsParent != cardsParent)
        {
            UnityEngine.Object.Destroy(cardsParent);
        }
        else
        {
            throwedCardsRunningFlag = false;
        }

        yield return new WaitForEndOfFrame();
    }
    #endregion

    #region public function

    public void clearCatchedCards()
    {
        if (this.CatchCardObject != null)
        {
            GameObject.Destroy(this.CatchCardObject);
            this.CatchCardObject = null;
        }
    }

    /// <summary>
    /// While the animation runs the pile is not destroyed here; dropping the reference makes the
    /// coroutine destroy it at its next check.
    /// </summary>
    public void clearThrowedCards()
    {
        if (throwedCardsParent != null)
        {
            if (!throwedCardsRunningFlag)
            {
                GameObject.Destroy(throwedCardsParent);
            }

            throwedCardsParent = null;
        }
    }

    /// <summary>
    /// Builds a thrown pile instantly, without animation, using the same random fan rules as an
    /// animated throw; nothing is created for a null or empty card array.
    /// </summary>
    public void displayCardsDirectly(Transform targetTrans,
        TCardNo[] cards, CommonType.TThrowedCardsParams throwedParams)
    {
        throwedCardsRunningFlag = false;
        if (cards != null && cards.Length > 0)
        {
            throwedCardsParent = new GameObject(ThrowCardsParentName);
            throwedCardsParent.transform.position = targetTrans.position;
            throwedCardsParent.transform.rotation = Quaternion.identity;

            Vector3 cardOffset = getValidRandVc3(throwedParams.minRandOffset, throwedParams.maxRandOffset,
                cards.Length, throwedParams.maxTotalOffset);
            cardOffset.z = CardOffsetZ;
            // Spacing is divided by the target's x scale, so a target scaled by 2 halves the
            // random step.
            cardOffset /= targetTrans.localScale.x;
            Vector3 cardBeginOffset = -cardOffset * cards.Length * 0.5f;

            Vector3 cardAngleOffset = getValidRandVc3(throwedParams.minRandAngleOffset, throwedParams.maxRandAngleOffset,
                cards.Length, throwedParams.maxTotalAngleOffset);
            Vector3 cardBeginAngleOffset = -cardAngleOffset * cards.Length * 0.5f + targetTrans.eulerAngles;

            for (int i = 0; i < cards.Length; i++)
            {
                GameObject card = (GameObject)GameObject.Instantiate(litCardPrefab, targetTrans.position, Quaternion.identity);
                BaseCardSprite cardSprite = (BaseCardSprite)card.GetComponent(typeof(BaseCardSprite));
                cardSprite.cardNo = cards[i];
                cardSprite.isCanOperation = false;
                card.transform.eulerAngles = cardBeginAngleOffset + i * cardAngleOffset;
                card.transform.Translate(cardBeginOffset + i * cardOffset);
                card.transform.parent = throwedCardsParent.transform;
                card.transform.localScale = targetTrans.localScale;
            }
        }
    }

    /// <summary>
    /// Turns the caught cards into a thrown pile. For the local seat they are simply destroyed. For
    /// other seats they move into a new pile, take the prefab's material and are animated toward
    /// per-card targets by a coroutine started on sender, because this class is not a MonoBehaviour
    /// and cannot start one itself.
    /// </summary>
    public void detachThrowedCards(MonoBehaviour sender,
        Transform throwTrans, TPlayingAnimationParams playingParams,
        Transform targetTrans, float throwTimeS, CommonType.TThrowedCardsParams throwedParams)
    {
        GameObject srcTarget = this.CatchCardObject;
        this.CatchCardObject = null;

        if (throwTrans != null)
        {
            throwTrans.DetachChildren();
        }

        // Any previous pile is released first; if that pile is still animating, its own coroutine
        // destroys it.
        clearThrowedCards();
        if (srcTarget != null)
        {
            if (TSeatType.stSelf == this.seatType)
            {
                GameObject.Destroy(srcTarget);
            }
            else
            {
                throwedCardsParent = new GameObject(ThrowCardsParentName);
                throwedCardsParent.transform.position = targetTrans.position;

                Transform[] cardTrans = new Transform[srcTarget.transform.childCount];
                for (int i = 0; i < srcTarget.transform.childCount; i++)
                {
                    cardTrans[i] = srcTarget.transform.GetChild(i);
                    cardTrans[i].gameObject.layer = this.litCardPrefab.layer;
                    BaseCardSprite srcSprite = (BaseCardSprite)litCardPrefab.GetComponent(typeof(BaseCardSprite));
                    BaseCardSprite card = (BaseCardSprite)cardTrans[i].GetComponent(typeof(BaseCardSprite));
                    card.m_Mat = srcSprite.m_Mat;
                    card.updateCardMat();
                }
                // Children are detached before the old container is destroyed, so the cards
                // survive its destruction.
                srcTarget.transform.DetachChildren();
                GameObject.Destroy(srcTarget);

                // A clone of the target object is the parent of the per-card targets, and the
                // coroutine destroys it when it finishes.
                GameObject dest = (GameObject)GameObject.Instantiate(targetTrans.gameObject,
                    targetTrans.position, Quaternion.identity);

                resetThrowedTargets(cardTrans, throwedParams, dest, targetTrans);
                // Set before the coroutine starts, so a clearThrowedCards call during the
                // animation leaves destruction to the coroutine.
                throwedCardsRunningFlag = true;
                sender.StartCoroutine(coroutinePlayingCards(playingParams,
                    throwedCardsParent, dest, targetTrans.position, throwTimeS,
                    throwedParams.decelerationOffsetA, throwedParams.decelerationAngleA));
            }
        }
    }

    public void clearHandCards()
    {
        if (this.HandCardObject != null)
        {
            GameObject.Destroy(this.HandCardObject);
            this.HandCardObject = null;
        }
    }

    public void setFlagCardsInfo(TCardCombination comb, bool isBombExploed)
    {
        flagCardsInfo.comb = comb;
        flagCardsInfo.isExploded = isBombExploed;
    }
    #endregion

    #region static
    /// <summary>
    /// Builds a row of non-interactive cards centred on parentTrans, attaches it there and returns
    /// the new container. Returns null when cards are empty or the prefab or parent is missing.
    /// Each card is turned 180 degrees about the up axis and scaled by cardScale times
    /// chrTranParent's x scale, so cardScale 0.5 under a parent scaled 2 gives scale 1.
    /// </summary>
    public static GameObject createCatchedCards(Transform chrTranParent,
        GameObject cardPrefab, string cardsParentName, TCardNo[] cards,
        Transform parentTrans, float cardScale, Vector3 offset)
    {
        if (cards != null && cards.Length > 0
            && cardPrefab != null && parentTrans != null)
        {
            float localScale = 1.0f;
            if (chrTranParent != null)
            {
                localScale = chrTranParent.localScale.x;
            }

            GameObject dest = new GameObject(cardsParentName);
            dest.transform.position = parentTrans.position;
            dest.transform.rotation = Quaternion.identity;
            // Starts at minus half the row, so 3 cards with an x offset of 0.1 sit at -0.15, -0.05
            // and 0.05.
            Vector3 cardOffset = -offset * cards.Length * 0.5f;
            for (int i = 0; i < cards.Length; i++)
            {
                GameObject card = (GameObject)GameObject.Instantiate(
                    cardPrefab, dest.transform.position, dest.transform.rotation);
                BaseCardSprite cardSprite = (BaseCardSprite)card.GetComponent(typeof(BaseCardSprite));
                cardSprite.cardNo = cards[i];
                cardSprite.isCanOperation = false;
                card.transform.Rotate(Vector3.up, 180.0f);
                card.transform.position = dest.transform.position;
                card.transform.Translate(cardOffset + i * offset);
                card.transform.localScale = cardScale * Vector3.one * localScale;
                card.transform.parent = dest.transform;
            }

            // Zeroing the local pose after reparenting pins the row to parentTrans, so it follows
            // that transform from then on.
            dest.transform.parent = parentTrans;
            dest.transform.localEulerAngles = Vector3.zero;
            dest.transform.localPosition = Vector3.zero;

            return dest;
        }

        return null;
    }
    #endregion
}
