using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pages a horizontal ScrollRect: each active child of its content is a page. SetPage jumps to a page, LerpToPage
/// glides there at the given speed while _lerp is on; selectedIndex is the page shown or being glided to, and after
/// a drag by the player the page nearest the scroll position. onSelectionChange is raised when a page is set or glided
/// to, and when a drag moves the selection to another page.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollSnapRect : MonoBehaviour
{
	public bool _lerp;
	public Action onSelectionChange;

	private int _selectedIndex;
	public int selectedIndex
	{
		get
		{
			return _selectedIndex;
		}
	}

	private ScrollRect _scrollRect;
	private float _lerpTo;
	private float _lerpSpeed;
	private bool _isMoving;

	private ScrollRect scrollRect
	{
		get
		{
			if (_scrollRect == null)
			{
				_scrollRect = GetComponent<ScrollRect>();
				_scrollRect.onValueChanged.AddListener(OnScrolled);
			}
			return _scrollRect;
		}
	}

	private int pageCount
	{
		get
		{
			int count = 0;
			if (scrollRect.content != null)
			{
				foreach (Transform page in scrollRect.content)
				{
					if (page.gameObject.activeSelf)
					{
						count++;
					}
				}
			}
			return count;
		}
	}

	// Pages not known yet (no content) keep the index asked for.
	private int ClampPage(int page)
	{
		int count = pageCount;
		return count > 0 ? Mathf.Clamp(page, 0, count - 1) : Mathf.Max(page, 0);
	}

	private float GetPagePosition(int page)
	{
		int count = pageCount;
		return count > 1 ? (float)page / (count - 1) : 0f;
	}

	public void SetPage(int page)
	{
		_lerp = false;
		Select(ClampPage(page));
		MoveTo(GetPagePosition(_selectedIndex));
	}

	public void LerpToPage(int page, float speed)
	{
		Select(ClampPage(page));
		_lerpTo = GetPagePosition(_selectedIndex);
		_lerpSpeed = speed;
		_lerp = true;
	}

	private void Update()
	{
		if (!_lerp)
		{
			return;
		}
		float position = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, _lerpTo, Mathf.Clamp01(_lerpSpeed * Time.deltaTime));
		if (Mathf.Abs(position - _lerpTo) < 0.001f)
		{
			position = _lerpTo;
			_lerp = false;
		}
		MoveTo(position);
	}

	private void MoveTo(float position)
	{
		_isMoving = true;
		scrollRect.horizontalNormalizedPosition = position;
		_isMoving = false;
	}

	private void OnScrolled(Vector2 position)
	{
		if (_isMoving || _lerp)
		{
			return;
		}
		int count = pageCount;
		if (count > 1)
		{
			int page = Mathf.RoundToInt(Mathf.Clamp01(position.x) * (count - 1));
			if (page != _selectedIndex)
			{
				Select(page);
			}
		}
	}

	private void Select(int page)
	{
		_selectedIndex = page;
		if (onSelectionChange != null)
		{
			onSelectionChange();
		}
	}
}
