/*
 * Builds each animation as a tree of steps. run starts a step and update feeds it time. Once a
 * step reports that it has ended, it starts all its children and hands them the time it did not
 * use. addNextAnimation chains a step after the current tail, while addSubAnimation hangs another
 * child off that same tail. fastRun forces a step and its whole subtree to their end state, and
 * subclasses supply the start, update and forced-end behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameBase
{
	public abstract class AnimationBase//多结点动画，链表，每个结点可以有自己的子结点，可以有多个子动画
	{
		protected abstract void doRunAnimation();
		/// <summary>
		/// started tells the override whether doRunAnimation already ran, so a step that never
		/// started can still set up its end state.
		/// </summary>
		protected abstract void doFastRunAnimation(bool started);
		/// <summary>
		/// The default step uses all the time it is given and ends on its first update, so a
		/// subclass that overrides only the start and fast-run hooks acts as an instant step.
		/// </summary>
		protected virtual bool doUpdateAnimation(float deltaTimeS, out float usedTimeS)
		{
			usedTimeS = deltaTimeS;
			return true;
		}
		private bool m_Started;
		private bool m_Ended;
		private bool m_SubsEnded;
		private bool m_AllEnded;
		private AnimationBase m_LastAnimation;
		private List<AnimationBase> m_AnimationList = new List<AnimationBase>();

		public AnimationBase()
        {
			init();
        }
		~AnimationBase()
		{
		}
		#region 属性
		public bool started
        {
			get
            {
				return m_Started;
            }
        }
		public bool ended
        {
			get
            {
				return m_Ended;
            }
        }
		public bool allEnded//即自己及所有结点均ended
        {
			get
            {
				if(!m_Ended)
                {
					return false;
                }
				// Caches a true result; nothing resets m_AllEnded after construction, so a
				// finished tree stays finished.
				if(m_AllEnded)
                {
					return true;
                }
				for(int i=0;i<m_AnimationList.Count;++i)
                {
					AnimationBase animation = m_AnimationList[i];
					if(!animation.allEnded)
                    {
						return false;
                    }
                }
				m_AllEnded = true;
				return true;
            }
        }
		#endregion

		#region 对外接口
		public void fastRun()//快速进行到播放尾声，用于强制停止动画播放的情况
        {
			if(!m_AllEnded)
            {
				if(!m_Ended)
                {
					m_Ended = true;
					// Passes the old started flag before setting it, so the override can tell
					// whether doRunAnimation ever ran.
					doFastRunAnimation(m_Started);
					m_Started = true;
                }
				if(!m_SubsEnded)
                {
					m_SubsEnded = true;
					fastRunSubAnimation();
                }
				m_AllEnded = true;
			}
		}
		public void run()//开始动画
		{
			// A step starts at most once, and after a fastRun m_Ended keeps it from starting.
			if (!m_Started && !m_Ended)
			{
				m_Started = true;
                doRunAnimation();
			}
		}
		public void update(float deltaTimeS)//对外接口函数，动画更新
        {
			//接收时间delta，并返回单结点动画耗费的时间，
			//如果未花费全部时间，则同步计算子节点动画的update(delatTimeS - xxx)
			if (deltaTimeS > 0f)
			{
				float usedTimeS;
				// Example: delta 0.5 and the step uses 0.2 and ends, so its children are started
				// and receive 0.3. If the step had ended earlier, usedTimeS is 0 and the children
				// get the full delta.
				if (updateSelf(deltaTimeS, out usedTimeS))
				{
					if(usedTimeS < deltaTimeS)
                    {
						updateSub(deltaTimeS - usedTimeS);
                    }
				}
			}
		}
		#endregion

		#region 动画数组管理
		public void addSubAnimation(AnimationBase animation)
		{
			// Adds to the tail, not to this node: after a.addNextAnimation(b),
			// a.addSubAnimation(c) makes c a child of b, so c starts when b ends.
			m_LastAnimation.m_AnimationList.Add(animation);
		}
		public void addNextAnimation(AnimationBase animation)
        {
			m_LastAnimation.addSubAnimation(animation);
			// Only this node's tail moves; the new step keeps itself as its own tail, so steps
			// chained through it are not seen here.
			m_LastAnimation = animation;
        }
		#endregion

		#region 内部计算方法及功能函数
		private bool updateSelf(float deltaTimeS, out float usedTimeS)
		{
			if(m_Started && !m_Ended)
            {
				bool ended = doUpdateAnimation(deltaTimeS, out usedTimeS);
				if (ended)
				{
					m_Ended = true;
                    // Starting the children here means they are already running when updateSub
                    // hands them the leftover time.
                    runSubAnimation();
				}
                return ended;
			}
			// A step that has not started returns false, so its children get no time. An ended
			// step returns true with zero used.
			usedTimeS = 0f;
			return m_Ended;
		}

		private void updateSub(float deltaTimeS)
		{
			if (deltaTimeS > 0f)
			{
				for (int i = 0; i < m_AnimationList.Count; ++i)
				{
					AnimationBase animation = m_AnimationList[i];
					animation.update(deltaTimeS);
				}
			}
		}
		
		private void runSubAnimation()
        {
			for (int i = 0; i < m_AnimationList.Count; ++i)
			{
				AnimationBase animation = m_AnimationList[i];
				animation.run();
			}
		}

		private void fastRunSubAnimation()
		{
			for (int i = 0; i < m_AnimationList.Count; ++i)
			{
				AnimationBase animation = m_AnimationList[i];
				animation.fastRun();
			}
		}
		
		private void clearSubAnimation()
        {
			for (int i = 0; i < m_AnimationList.Count; ++i)
			{
				AnimationBase animation = m_AnimationList[i];
				animation.fastRun();
				animation.clearSubAnimation();
			}
		}

		private void init()
        {
			m_Started = false;
			m_Ended = false;
			m_SubsEnded = false;
			m_AllEnded = false;
			m_LastAnimation = this;
		}
		#endregion
	}
}
