/*
 * Holds at most one animation tree. Before a new tree starts, the previous one is forced to its
 * end. The current tree gets time on every update and is dropped once it and all its steps have
 * ended.
 */
using UnityEngine;

namespace GameBase
{
    public class VAnimationCtrl
    {
        public VAnimationCtrl()
        {
        }
        ~VAnimationCtrl()
        {
        }

        public void runAnimation(AnimationBase newAnimation)
        {
            // Forces the old tree to finish first so its end state is applied before the new one
            // starts; a null argument just stops the current one.
            clearActive(true);
            if(newAnimation != null)
            {
                m_ActiveAnimation = newAnimation;
                m_ActiveAnimation.run();
            }
        }
        public void fastRunAnimation()
        {
            clearActive(true);
        }
        public void update(float deltaTimeS)
        {
            if(m_ActiveAnimation != null)
            {
                m_ActiveAnimation.update(deltaTimeS);
            }
            if(m_ActiveAnimation != null && m_ActiveAnimation.allEnded)
            {
                // No fastRun here, since every step in the tree has already ended.
                clearActive(false);
            }
        }

        private void clearActive(bool fastEnded)
        {
            if(m_ActiveAnimation != null)
            {
                if(fastEnded)
                {
                    m_ActiveAnimation.fastRun();
                }
            }
            m_ActiveAnimation = null;
        }

        AnimationBase m_ActiveAnimation;
    }
}
