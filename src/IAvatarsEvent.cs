/*
 * Callbacks driven by avatar animation events, one per card or magic action; each gets the
 * AnimationEvent and the sender, and the magic-card show and hide callbacks also get parent
 * transforms.
 */
using UnityEngine;

public interface IAvatarsEvent
{
	void poseToPlayEvent(AnimationEvent catchEvt, object sender);

    void magicPlayingStartEvent(AnimationEvent evt, object sender);

    void magicShowCardEvent(AnimationEvent showingEvt, Transform[] magicCardParents, object sender);

    void magicHideCardEvent(AnimationEvent hidingEvt, Transform[] magicCardParents, object sender);

    void catchCards(AnimationEvent catchEvt, object sender);

    void throwCards(AnimationEvent throwEvt, object sender);

    void foldCards(AnimationEvent foldEvt, object sender);

    void discardEvent(AnimationEvent evt, object sender);
}
