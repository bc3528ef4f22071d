/*
 * While the pointer is over this UI element, a coroutine polls every updateRate seconds and flips
 * each registered card list 180 degrees about Y when the mouse is horizontally within showBorder
 * screen pixels of it, flipping it back when the mouse moves away. m_TargetsStatus records which
 * lists are flipped, and leaving the element stops polling and unflips them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class CardListShower : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public float updateRate = .5f;
	public float showBorder;

	private Dictionary<CardListSprite, bool> m_TargetsStatus = new Dictionary<CardListSprite,bool>();
	private List<CardListSprite> m_Targets = new List<CardListSprite>();

	[SerializeField]
	private Vector3 mousePos;
	[SerializeField]
	private Vector3 targetPos;

	private Coroutine m_UpdateFunc;


	/// <summary>
	/// The dictionary check keeps the same list from being added twice.
	/// </summary>
	public void AddTarget(CardListSprite target)
	{
		if (m_TargetsStatus.ContainsKey(target))
		{
			return;
		}

		m_Targets.Add(target);
		m_TargetsStatus.Add(target,false);
	}

	public void RemoveTarget(CardListSprite target)
	{
		if(!m_TargetsStatus.ContainsKey(target))
		{
			return;
		}

		m_Targets.Remove(target);
		m_TargetsStatus.Remove(target);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (m_UpdateFunc == null)
		{
			m_UpdateFunc = StartCoroutine(UpdateList());
		}
		Debug.Log("CardListShower.ONPointerEnter");
		
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Only lists currently flipped are rotated back, so every list ends unflipped after exit.
		if (m_UpdateFunc != null)
		{
			StopCoroutine(m_UpdateFunc);
			m_UpdateFunc = null;
			foreach(CardListSprite target in m_Targets)
			{
				if(m_TargetsStatus[target])
				{
					RotateList(target);
					m_TargetsStatus[target] = false;
				}
			}
		}
		Debug.Log("CardListShower.ONPointerExit");
	}

	/// <summary>
	/// The rotation is relative, so a second call undoes the first; the status flag keeps the calls
	/// paired.
	/// </summary>
	private void RotateList(CardListSprite Target)
	{
		foreach (var item in Target.Cards)
		{
			item.transform.Rotate(0, 180, 0);
		}
	}

	private IEnumerator UpdateList()
	{
		while (true)
		{
			foreach (var target in m_Targets)
			{
				CheckCardList(target);
			}

			yield return new WaitForSeconds(updateRate);
		}
	}

	private void CheckCardList(CardListSprite Target)
	{

		mousePos = Input.mousePosition;
		targetPos = Camera.main.WorldToScreenPoint(Target.transform.position);
		// Only the x distance counts: with showBorder 50, a list at screen x 400 flips for a mouse
		// at x 430 but not at x 460.
		if (Mathf.Abs(targetPos.x - mousePos.x) <= showBorder)
		{
			if (m_TargetsStatus[Target] == false)
			{
				RotateList(Target);
				m_TargetsStatus[Target] = true;
			}
		}
		else
		{
			if (m_TargetsStatus[Target])
			{
				RotateList(Target);
				m_TargetsStatus[Target] = false;
			}
		}
	}
}
